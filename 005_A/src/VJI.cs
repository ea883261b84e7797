namespace A
{
	/// <summary>
	/// Event handler delegate whose argument type is UJI.
	/// </summary>
	public 	delegate 	void 	VJI(object sender, UJI e);
}
