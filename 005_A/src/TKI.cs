/*
 * Assembly-wide NSString slot; it stays null until some code assigns a string.
 */
namespace A
{
	internal 	sealed 	class 	TKI 
	{ 
		internal static 	MonoMac . Foundation . NSString 	I;
	}
}
