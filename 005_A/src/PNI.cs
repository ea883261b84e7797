/*
 * Assembly-wide FHK slot that holds its default value until some code assigns it.
 */
namespace A
{
	internal 	sealed 	class 	PNI 
	{ 
		internal static 	FHK 	I;
	}
}
