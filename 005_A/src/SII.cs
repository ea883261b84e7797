using System.Collections.Generic;
using System.ComponentModel;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MobileTrans.UI;
using WMM.Device;

namespace A
{
	/// <summary>
	/// Base of the content tasks of a phone-to-phone transfer: the phone pair, the owning session,
	/// the running device operation, the items, counts and state shown in the transfer window.
	/// </summary>
	[DesignerCategory("Code")]
	public abstract class SII : NSObject
	{
		private string name;
		private int total;
		private int completed;
		private TII state;
		private IList<LII> items;
		protected internal int hf;
		protected CBI hl;
		protected CBI hm;
		protected GII hn;
		protected AGK ho;
		protected internal long hq;

		public event ProgressChangedEventHandler ProgressChanged;

		public SII(int id, CBI source, CBI target, GII owner)
		{
			items = new List<LII>();
			hf = id;
			hl = source;
			hm = target;
			hn = owner;
			// Runs before the subclass constructor body, so an override sees only the base fields.
			I();
		}

		public TransferContent hp { get; protected set; }

		public string Name
		{
			get { return name; }
			protected internal set { name = value ?? string.Empty; }
		}

		public int Weight
		{
			get { return total; }
			protected internal set { total = value; }
		}

		public int IB
		{
			get { return completed; }
		}

		public IList<LII> Items
		{
			get { return items; }
		}

		/// <summary>
		/// A failed task (TII.EB) keeps that state. Each change is shown as the group state.
		/// </summary>
		public TII HB
		{
			get { return state; }
			set
			{
				if (state != value && state != TII.EB)
				{
					state = value;
					InvokeOnMainThread(ShowState);
				}
			}
		}

		public virtual long BB
		{
			get { return 0L; }
		}

		public virtual long CB
		{
			get { return 0L; }
		}

		protected virtual void I()
		{
		}

		public virtual void Z()
		{
		}

		public virtual bool AB()
		{
			return false;
		}

		public virtual void FB()
		{
			AGK operation = ho;
			if (operation != null)
			{
				operation.AB();
			}
		}

		public virtual void EB()
		{
		}

		/// <summary>
		/// Counts of zero or less are dropped. The owner always hears of the count; with accumulate
		/// false this task's own count stays as it is.
		/// </summary>
		public void AddCompleted(int count, bool accumulate)
		{
			if (count > 0)
			{
				if (accumulate)
				{
					completed += count;
				}
				if (hn != null)
				{
					hn.AB(hf, count);
				}
			}
		}

		protected void GB(object sender, ProgressChangedEventArgs e)
		{
			ProgressChangedEventHandler handler = ProgressChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Shows the alert as a sheet on the transfer window and waits for the answer, so it has to
		/// run on the main thread. The message is not shown.
		/// </summary>
		protected int ShowAlert(TransferAlertID kind, string message)
		{
			NSAlert alert = hn.HB.CommonAlert(kind);
			return alert.RunSheetModal(hn.HB.TransferWindow);
		}

		protected void DispatchToMain(SyncCompletedHandler handler, object sender, SyncCompletedEventArgs e)
		{
			InvokeOnMainThread(() => handler(sender, e));
		}

		/// <summary>
		/// Progress of a device load or preparation; it is not shown, the task reports its own
		/// progress through GB.
		/// </summary>
		protected internal void OnTaskProgress(object sender, ProgressChangedEventArgs e)
		{
		}

		/// <summary>
		/// A started device step becomes the session's progress tag.
		/// </summary>
		protected internal void OnTaskStep(object sender, MHK e)
		{
			if (e.Status == FGK.Started && hn != null)
			{
				hn.GB = e.Name;
			}
		}

		/// <summary>
		/// A whole-store save decides the state of every item that has not already failed.
		/// </summary>
		protected internal void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
		{
			MII result = StateOf(e.Result);
			foreach (LII item in items)
			{
				item.IsAsync = true;
				if (item.Z != MII.DB && item.Z != MII.EB)
				{
					item.Z = result;
				}
			}
		}

		/// <summary>The item state that a write's result gives.</summary>
		protected static MII StateOf(IHK result)
		{
			switch (result)
			{
			case IHK.I:
				return MII.FB;
			case IHK.Z:
				return MII.EB;
			default:
				return MII.DB;
			}
		}

		private void ShowState()
		{
			if (hn == null || hn.HB == null)
			{
				return;
			}
			switch (state)
			{
			case TII.I:
				hn.HB.SetGroupState(hf, TransferGroupState.kTransferGroupState_Waiting);
				break;
			case TII.Z:
				hn.HB.SetGroupState(hf, TransferGroupState.kTransferGroupState_Loading);
				break;
			case TII.AB:
				hn.HB.SetGroupState(hf, TransferGroupState.kTransferGroupState_Loaded);
				break;
			case TII.BB:
				hn.HB.SetGroupState(hf, TransferGroupState.kTransferGroupState_Transfering);
				break;
			case TII.CB:
				hn.HB.SetGroupState(hf, TransferGroupState.kTransferGroupState_Synchroning);
				break;
			case TII.DB:
				hn.HB.SetGroupState(hf, TransferGroupState.kTransferGroupState_Finished);
				break;
			case TII.EB:
				hn.HB.SetGroupState(hf, TransferGroupState.kTransferGroupState_Failed);
				break;
			}
		}
	}
}
