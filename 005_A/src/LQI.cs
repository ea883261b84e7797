/*
 * Assembly-wide byte array slot; it stays null until some code assigns an array.
 */
namespace A
{
	internal 	sealed 	class 	LQI 
	{ 
		internal static 	byte [ ] 	I;
	}
}
