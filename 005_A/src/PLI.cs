/*
 * Assembly-wide NSError slot; it stays null until some code records an error.
 */
namespace A
{
	internal 	sealed 	class 	PLI 
	{ 
		internal static 	MonoMac . Foundation . NSError 	I;
	}
}
