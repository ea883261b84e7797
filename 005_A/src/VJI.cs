namespace A
{
	/// <summary>
	/// Event handler delegate whose argument type is InstallErrorEventArgs.
	/// </summary>
	public 	delegate 	void 	VJI(object sender, InstallErrorEventArgs e);
}
