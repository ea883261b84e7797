using System;

namespace A
{
	/// <summary>
	/// One item of a content task (a contact, a file, an app). Every state change is raised on one
	/// static event shared by all items, so handlers tell items apart by id.
	/// </summary>
	public class LII
	{
		private readonly int id;
		private readonly string name;
		private readonly int category;
		private MII state;
		private string message;

		public LII(SII job, int id, string name, int category, object tag)
		{
			this.id = id;
			this.name = name ?? string.Empty;
			this.category = category;
			Tag = tag;
		}

		public static event JII StateChanged;

		public int Id
		{
			get { return id; }
		}

		public string Title
		{
			get { return name; }
		}

		/// <summary>The id of the task (the group in the transfer window) that holds the item.</summary>
		public int Category
		{
			get { return category; }
		}

		public object Tag { get; set; }

		public bool IsAsync { get; set; }

		public bool ProgressFinished { get; set; }

		public MII Z
		{
			get { return state; }
			set
			{
				if (state != value)
				{
					state = value;
					RaiseStateChanged();
				}
			}
		}

		/// <summary>Raises the event on every assignment, even of the same text.</summary>
		public string Message
		{
			get { return message; }
			set
			{
				message = value;
				RaiseStateChanged();
			}
		}

		private void RaiseStateChanged()
		{
			JII handler = StateChanged;
			if (handler != null)
			{
				handler(this, new KII(id, state, IsAsync));
			}
		}
	}
}
