/*
 * Assembly-wide Stream slot; it stays null until some code assigns it, and any code in the
 * assembly can replace it.
 */
namespace A
{
	internal 	sealed 	class 	BPI 
	{ 
		internal static 	System.IO.Stream 	I;
	}
}
