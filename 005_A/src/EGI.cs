namespace A
{
	/// <summary>
	/// Values are explicit and not in sequence. Negative values are in the -1000 range, and -1
	/// through 2 are separate.
	/// </summary>
	public 	enum 	EGI
	{ 
		/// <summary>The I constant.</summary>
		I = -1000, 

		/// <summary>The Z constant.</summary>
		Z = -1001, 

		/// <summary>The AB constant.</summary>
		AB = -1002, 

		/// <summary>The BB constant.</summary>
		BB = -1, 

		/// <summary>The CB constant.</summary>
		CB = 0, 

		/// <summary>The DB constant.</summary>
		DB = 1, 

		/// <summary>The EB constant.</summary>
		EB = 2, 
	} 
}
