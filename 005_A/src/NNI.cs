/*
 * Assembly-wide LCI slot that holds its default value until some code assigns it.
 */
namespace A
{
	internal 	sealed 	class 	NNI 
	{ 
		internal static 	LCI 	I;
	}
}
