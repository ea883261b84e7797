namespace A
{
	/// <summary>
	/// Values are implicit, from 0 to 4.
	/// </summary>
	public 	enum 	IGI
	{ 
		/// <summary>The I constant.</summary>
		I, 

		/// <summary>The Z constant.</summary>
		Z, 

		/// <summary>The AB constant.</summary>
		AB, 

		/// <summary>The BB constant.</summary>
		BB, 

		/// <summary>The CB constant.</summary>
		CB, 
	} 
}
