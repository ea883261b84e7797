/*
 * Assembly-wide CDI slot that holds its default value until some code assigns it.
 */
namespace A
{
	internal 	sealed 	class 	OPI 
	{ 
		internal static 	CDI 	I;
	}
}
