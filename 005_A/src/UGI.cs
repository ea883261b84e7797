namespace A
{
	/// <summary>
	/// Row for one backup in the restore list: its name, its size as text, and the backup itself.
	/// </summary>
	public class UGI : KGI
	{
		private XVH backup;

		public string ck;

		public string cl;

		public UGI(XVH backup, TGI source)
		{
			this.backup = backup;
			this.ck = backup.Name;
			this.cl = FJI.BB(backup.Size, 1000L);
		}

		public XVH Z
		{
			get
			{
				return this.backup;
			}
		}

		public CBI I
		{
			get
			{
				return this.backup.PS;
			}
		}
	}
}
