/*
 * Wraps an LVG item as a selectable entry owned by a CBI, keeping its name in bf and, when sizes
 * are shown, a formatted total size in bg. Setting selection through Z(bool) stores the flag,
 * forwards it to JVG.I with the item's MVG array, and raises SelectionChanged with an MGI.
 */
namespace A
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Threading;

	[ToolboxItem(false)]
	public class LGI : KGI
	{
		private LVG item;

		private bool showsSize;

		private bool selected;

		private EventHandler<MGI> selectionChanged;

		private CBI owner;

		public string bf;

		public string bg;

		public event EventHandler<MGI> SelectionChanged
		{
			// Subscribers are added and removed without a lock: the compare-exchange repeats until
			// no other thread changed the delegate between the read and the write.
			add
			{
				EventHandler<MGI> eventHandler = this.selectionChanged;
				EventHandler<MGI> eventHandler1 = eventHandler;
				do
				{
					eventHandler = eventHandler1;
					eventHandler1 = Interlocked.CompareExchange<EventHandler<MGI>>(ref this.selectionChanged, (EventHandler<MGI>)Delegate.Combine(eventHandler, value), eventHandler);
				}
				while (!object.ReferenceEquals(eventHandler1, eventHandler));
			}
			remove
			{
				EventHandler<MGI> eventHandler = this.selectionChanged;
				EventHandler<MGI> eventHandler1 = eventHandler;
				do
				{
					eventHandler = eventHandler1;
					eventHandler1 = Interlocked.CompareExchange<EventHandler<MGI>>(ref this.selectionChanged, (EventHandler<MGI>)Delegate.Remove(eventHandler, value), eventHandler);
				}
				while (!object.ReferenceEquals(eventHandler1, eventHandler));
			}
		}

		public LGI(CBI owner, LVG item, bool showsSize)
		{
			this.owner = owner;
			this.item = item;
			this.showsSize = showsSize;
			this.bf = item.Name;
			if (showsSize)
			{
				this.bg = FJI.BB(this.GetTotalSize(), 1000L);
			}
		}

		public void Z(bool? value)
		{
		}

		public void Z(bool value)
		{
			this.selected = value;
			JVG.I(value, this.item.I);
			// Copying the delegate first keeps the null check and the call on the same value if a
			// subscriber leaves meanwhile.
			EventHandler<MGI> handler = this.selectionChanged;
			if (handler != null)
			{
				handler(this, new MGI(value, this.item));
			}
		}

		public void Z()
		{
		}

		public bool ShowsSize
		{
			get
			{
				return this.showsSize;
			}
		}

		public CBI I
		{
			get
			{
				return this.owner;
			}
		}

		public LVG Item
		{
			get
			{
				return this.item;
			}
		}

		public bool AB
		{
			get
			{
				return this.selected;
			}
		}

		public void Z(long value)
		{

		}

		private long GetTotalSize()
		{
			long total = (long)0;
			if (this.item.I != null)
			{
				MVG[] parts = this.item.I;
				for (int j = 0; j < (int)QLI.I(parts); j++)
				{
					total = total + parts[j].I;
				}
			}
			return total;
		}
	}
}
