/*
 * Holds nine public boolean flags with no behavior of their own.
 */
namespace A
{
	public class FGI
	{
		public bool I;

		public bool Z;

		public bool AB;

		public bool BB;

		public bool CB;

		public bool DB;

		public bool EB;

		public bool FB;

		public bool GB;

		public FGI()
		{
		}
	}
}
