/*
 * Event data for a selection change: whether the LVG item is now selected, as raised by LGI.
 */
namespace A
{
	using System;

	public class MGI : EventArgs
	{
		private LVG item;

		private bool selected;

		public MGI(bool selected, LVG item)
		{
			this.selected = selected;
			this.item = item;
		}

		public LVG I
		{
			get
			{
				return this.item;
			}
		}

		public bool Selected
		{
			get
			{
				return this.selected;
			}
		}
	}
}
