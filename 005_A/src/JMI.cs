/*
 * Assembly-wide AppleScriptHrefVersion slot that holds its default value until some code assigns
 * it.
 */
namespace A
{
	internal 	sealed 	class 	JMI 
	{ 
		internal static 	MobileTrans.AppleScriptHrefVersion 	I;
	}
}
