/*
 * Assembly-wide EventHandler slot, null until assigned; since delegates combine, += can stack
 * several handlers on it.
 */
namespace A
{
	internal 	sealed 	class 	ZPI 
	{ 
		internal static 	System . EventHandler 	I;
	}
}
