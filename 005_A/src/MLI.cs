/*
 * Assembly-wide AGK slot; GKI's report loop stores this value as its worker reference once the
 * queue drains.
 */
namespace A
{
	internal 	sealed 	class 	MLI 
	{ 
		internal static 	AGK 	I;
	}
}
