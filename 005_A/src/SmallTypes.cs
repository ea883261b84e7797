namespace A
{
	/// <summary>A change of an item's state (LII), told to the JII handlers.</summary>
	public class KII : System.EventArgs
	{
		public KII(int itemId, MII state, bool isAsync)
		{
			ItemId = itemId;
			State = state;
			IsAsync = isAsync;
		}

		public int ItemId { get; }

		public MII State { get; }

		public bool IsAsync { get; }
	}

	// Types that the program names only in its typed-null holders and cast helpers; none of their
	// members is used.
	internal class NQI
	{
	}

	internal class EBI
	{
	}

	internal class JCI
	{
	}

	internal class VGI
	{
	}
}
