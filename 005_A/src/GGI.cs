using MobileTrans.UI;

namespace A
{
	/// <summary>
	/// Contract for loading backup device data. Loading is started through EB, and DB raises an
	/// event on success.
	/// </summary>
	internal 	interface 	GGI
	{ 
		/// <summary>The libfunfun</summary>
		CBI  Source 
		{ 
			get;
			set;
		} 

		/// <summary>The backup_dev</summary>
		CBI  Target 
		{ 
			get;
			set;
		} 

		/// <summary>Ises the load data sync.</summary>
		bool  CanStart 
		{ 
			// These status flags are read-only. Only the implementing class changes them.
			get;
		} 

		/// <summary>Ises the contains info.</summary>
		bool  HasSelection 
		{ 
			get;
		} 

		/// <summary>Ises the load data success.</summary>
		bool  SourceContactsSelected 
		{ 
			get;
		} 
		/// <summary>Occurs when [load data success].</summary>
		event System.EventHandler  StateChanged;
		/// <summary>Futures the load data.</summary>
		void  ResetItems(bool I);

		/// <summary>Adds the and load backup dev.</summary>
		/// <param name="info">The information.</param>
		/// <param name="isCloud">if set to <c>true</c> [is cloud].</param>
		void  LoadSource(CBI I, bool Z);
		/// <summary>
		/// Takes a single parameter with no shown meaning, so its meaning rests with the
		/// implementation.
		/// </summary>
		void  SetTransferMode(TransMode I);

		/// <summary>Connects the test.</summary>
		FGI  GetSelection();

		/// <summary>Connects the specified info.</summary>
		/// <param name="info">The information.</param>
		/// <param name="isCloud">if set to <c>true</c> [is cloud].</param>
		void  SetOptionChecked(TransferContent I, bool Z);
	} 
}
