namespace A
{
	public 	enum 	VFI
	{ 
		/// <summary>The I constant.</summary>
		I = 0, 

		/// <summary>The Z constant.</summary>
		Z = 1, 
	} 
}
