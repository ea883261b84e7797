/*
 * Assembly-wide object slot, null until assigned; GKI passes it as the fourth argument to ITK.VF.
 */
namespace A
{
	internal 	sealed 	class 	NLI 
	{ 
		internal static 	object 	I;
	}
}
