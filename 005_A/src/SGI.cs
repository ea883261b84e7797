namespace A
{
	using System.Collections.Generic;

	/// <summary>
	/// Orders restore rows newest backup first.
	/// </summary>
	public class SGI : IComparer<UGI>
	{
		public int Compare(UGI x, UGI y)
		{
			return y.Z.Date.CompareTo(x.Z.Date);
		}
	}
}
