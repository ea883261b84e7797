/*
 * Assembly-wide string slot; it stays null, not empty, until some code assigns it.
 */
namespace A
{
	internal 	sealed 	class 	OKI 
	{ 
		internal static 	string 	I;
	}
}
