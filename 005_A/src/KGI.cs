namespace A
{
	/// <summary>
	/// Read-only access to device information.
	/// </summary>
	internal 	interface 	KGI 
	{ 
		/// <summary>The device information</summary>
		CBI I 
		{ 
			get;
		} 
	}
}
