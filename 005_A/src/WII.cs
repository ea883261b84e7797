namespace A
{
	/// <summary>
	/// An item of a file or app task (UII). ht and hu count the install attempts planned and made.
	/// </summary>
	public class WII : LII
	{
		public int ht;

		public int hu;

		public WII(UII job, int id, string name, int category, object tag)
			: base(job, id, name, category, tag)
		{
		}
	}
}
