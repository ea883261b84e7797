using MobileTrans.UI;

namespace A
{
	/// <summary>
	/// Backup and restore contract. Z reports whether the given byte count fits, and AB receives
	/// progress as a pair of counts.
	/// </summary>
	public 	interface 	GII 
	{ 
		/// <summary>The F b_ iphon e_ found</summary>
		bool FB 
		{ 
			get;
		} 

		/// <summary>The restor e_ using</summary>
		HII CB 
		{ 
			get;
		} 

		/// <summary>The I sbackup</summary>
		bool DB 
		{ 
			get;
		} 

		/// <summary>The I nbackup</summary>
		bool EB 
		{ 
			get;
		} 

		/// <summary>Gets or sets the backup_ path.</summary>
		/// <value>The backup_ path.</value>
		string GB 
		{ 
			get;
			set;
		} 

		/// <summary>The backu p_ info</summary>
		Transface HB 
		{ 
			get;
		} 

		/// <summary>The I s_ backu p_ data_ ready</summary>
		bool IB 
		{ 
			get;
		} 

		/// <summary>Connects the and read backup.</summary>
		void  I();

		/// <summary>Chekcs the has enough space.</summary>
		/// <param name="k">The k.</param>
		bool  Z(long I);

		/// <summary>Updates the progress.</summary>
		/// <param name="progress">The progress.</param>
		/// <param name="total">The total.</param>
		void  AB(int I, int Z);
	} 
}
