namespace A
{
	/// <summary>
	/// The Description attribute values can be read at run time as names. Changing them changes
	/// those names.
	/// </summary>
	public 	enum 	TGI
	{ 
		/// <summary>The I NF_ transbackup constant.</summary>
		[ System . ComponentModel . Description ( "INF_TransBackup" )]
		I = 0, 

		/// <summary>The Z nf_ blackberry back up constant.</summary>
		[ System . ComponentModel . Description ( "INF_BlackBerryBackup" )]
		Z = 1, 

		/// <summary>The AB nf_ itunesbackup constant.</summary>
		[ System . ComponentModel . Description ( "INF_iTunesBackup" )]
		AB = 2, 

		/// <summary>The BB itune sm usic constant.</summary>
		[ System . ComponentModel . Description ( "iTunesMusic" )]
		BB = 3, 

		/// <summary>The CB mobilego constant.</summary>
		[ System . ComponentModel . Description ( "MobileGo" )]
		CB = 4, 

		/// <summary>The DB I cloud constant.</summary>
		[ System . ComponentModel . Description ( "iCloud" )]
		DB = 5, 

		/// <summary>The EB one drive constant.</summary>
		[ System . ComponentModel . Description ( "oneDrive" )]
		EB = 6, 
	} 
}
