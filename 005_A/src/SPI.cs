/*
 * Assembly-wide WIE slot that holds its default value until some code assigns it.
 */
namespace A
{
	internal 	sealed 	class 	SPI 
	{ 
		internal static 	WIE 	I;
	}
}
