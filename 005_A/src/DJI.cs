/*
 * Enum with a single member whose value is zero, so default(DJI) equals I.
 */
namespace A
{
	internal 	enum 	DJI
	{ 
		I = 0, 
	} 
}
