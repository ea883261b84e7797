/*
 * Assembly-wide NSWindow slot; it stays null until some code assigns a window.
 */
namespace A
{
	internal 	sealed 	class 	LLI 
	{ 
		internal static 	MonoMac . AppKit . NSWindow 	I;
	}
}
