namespace A
{
	/// <summary>
	/// Assembly-wide NSAlert slot; it stays null until some code assigns an alert.
	/// </summary>
	internal 	sealed 	class 	FLI 
	{ 
		internal static 	MonoMac . AppKit . NSAlert 	I;
	}
}
