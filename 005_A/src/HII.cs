namespace A
{
	/// <summary>
	/// Values run from 0 to 4 and are explicit. Keep them fixed if they are stored.
	/// </summary>
	public 	enum 	HII
	{ 
		I = 0, 

		Z = 1, 

		AB = 2, 

		BB = 3, 

		CB = 4, 
	} 
}
