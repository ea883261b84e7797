// Stand-in for the device library's product setting: the product that drives the library, set once
// at start.
namespace A
{
	public static class HQC
	{
		public static TUD I { get; set; }
	}
}
