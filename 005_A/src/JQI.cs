/*
 * Assembly-wide MemoryStream slot; it stays null until some code assigns a stream.
 */
namespace A
{
	internal 	sealed 	class 	JQI 
	{ 
		internal static 	System . IO . MemoryStream 	I;
	}
}
