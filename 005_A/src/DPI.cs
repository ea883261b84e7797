/*
 * Assembly-wide dictionary slot, null until created; keys are matched by their own Equals and
 * GetHashCode.
 */
namespace A
{
	internal 	sealed 	class 	DPI 
	{ 
		internal static 	System.Collections.Generic.Dictionary < object , MDI > 	I;
	}
}
