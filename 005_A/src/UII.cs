using System.ComponentModel;
using WMM.Device;

namespace A
{
	/// <summary>
	/// Base of the file and app tasks: one item per file, hs is the item being copied, and file
	/// contents go from the source store to the target store.
	/// </summary>
	[DesignerCategory("Code")]
	public abstract class UII : SII
	{
		protected WII hs;

		public UII(int id, CBI source, CBI target, GII owner)
			: base(id, source, target, owner)
		{
		}

		protected internal void OnItemProgress(object sender, ProgressChangedEventArgs e)
		{
			GB(this, new ProgressChangedEventArgs(e.ProgressPercentage, hs));
		}

		/// <summary>
		/// Writes the source file's contents into the target file, converted when the target cannot
		/// take the source format. Inside a batch the write is only queued, and its result arrives
		/// through OnItemCompleted when the batch commits.
		/// </summary>
		protected bool CopyContent(JXH source, JXH target, string sourceName, string targetName, VGK sourceStore, VGK targetStore, bool convert, bool inBatch)
		{
			WII item = hs;
			AGK operation = target.GB(new NTB(source, convert), new SyncCompletedHandler(OnItemCompleted), item);
			if (operation == null)
			{
				item.Z = MII.DB;
				return false;
			}
			if (inBatch)
			{
				return true;
			}
			ho = operation;
			((BGK)operation).EE += new ProgressChangedEventHandler(OnItemProgress);
			bool copied = operation.BE();
			ho = MLI.I;
			item.Z = copied ? MII.FB : MII.DB;
			return copied;
		}

		protected void OnItemCompleted(object sender, SyncCompletedEventArgs e)
		{
			LII item = VNI.I(((BaseAsyncTaskCompletedEventArgs)e).UserState);
			if (item == null)
			{
				return;
			}
			item.Z = StateOf(e.Result);
			// A queued write is counted only here, once its batch has committed it.
			if (item.IsAsync && item.Z == MII.FB)
			{
				AddCompleted(1, true);
			}
		}
	}
}
