namespace A
{
	public 	enum 	UFI
	{ 
		/// <summary>The I constant.</summary>
		I = 0, 

		/// <summary>The Z constant.</summary>
		Z = 1, 
	} 
}
