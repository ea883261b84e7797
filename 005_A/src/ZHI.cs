/*
 * Copies each item of hl.QB.GE into hm.QB.GE as one step of a transfer built on SII. Z prepares
 * the data source of hm.QB in a mode chosen by hn.FB before the base runs, and AB runs YB and then
 * the copy loop. Items are saved one by one when the target has SaveItem, or in one bulk save when
 * it has SaveAll without SaveItem.
 */
using System;
using System.ComponentModel;
using MobileTrans.UI;
using WMM.Device;

namespace A
{
	[DesignerCategory("Code")]
	public class ZHI : SII
	{
		public ZHI(int index, CBI source, CBI target, GII events) : base(index, source, target, events)
		{
			hp = TransferContent.kTransferContent_Calllog;
		}

		protected override void I()
		{
			Name = BJN.I(MKI.I(13362), MKI.I(13399));
			Weight = hl.QB == null ? 0 : hl.QB.GE.Count;
		}

		public override void Z()
		{
			HB = TII.Z;
			NBI dataSource = KMI.I(hm.QB);
			if (dataSource != null)
			{
				OBI mode = OBI.Merge;
				if (hn.FB)
				{
					mode = OBI.Replace;
				}
				ho = dataSource.ZB(mode, null, NLI.I);
				if (ho != null)
				{
					ho.StepChanged += OnTaskStep;
					ho.BE();
					ho = MLI.I;
				}
			}
			base.Z();
		}

		public override bool AB()
		{
			return CopyMedia();
		}

		private bool CopyMedia()
		{
			HB = TII.Z;
			NBI dataSource = KMI.I(hm.QB);
			if (dataSource != null)
			{
				OBI mode;
				if (hn.FB)
				{
					mode = OBI.Replace;
				}
				else
				{
					mode = OBI.Merge;
				}
				ho = dataSource.YB(mode, null, NLI.I);
				if (ho != null)
				{
					ho.BE();
				}
				ho = MLI.I;
			}
			HB = TII.AB;
			if (hn.EB) return false;

			HB = TII.BB;
			bool saveItems = (hm.QB.GE.BB & DHK.SaveItem) == DHK.SaveItem;
			foreach (object obj in hl.QB.GE)
			{
				AZH item = TNI.I(obj);
				if (hn.EB || (!hm.FC.CD || !hl.FC.CD))
				{
					HB = TII.EB;
					return false;
				}
				// Each new item is built from the source item's JP, OP, PM and WT.
				AZH newItem = hm.QB.GE.I(item.JP, item.OP, item.PM, item.WT);
				BJI.I(MKI.I(13418));
				if (saveItems)
				{
					ho = newItem.AB((SyncItemCompletedHandler)null, NLI.I);
					bool saved = ho.BE();
					ho = MLI.I;
					if (saved)
					{
						AddCompleted(1, true);
					}
				}
				// Progress is raised after every item with a percentage argument of 0.
				GB(this, new ProgressChangedEventArgs(0, this));
			}
			// A bulk save that succeeds counts all hl.QB.GE.Count items at once; with any other
			// flag combination the step simply ends as DB.
			if ((hm.QB.GE.BB & (DHK.SaveAll | DHK.SaveItem)) == DHK.SaveAll)
			{
				AGK operation = hm.QB.GE.AB(new SyncCompletedHandler(OnSyncCompleted), NLI.I);
				ho = operation;
				if (operation != null && operation.BE())
				{
					AddCompleted(hl.QB.GE.Count, true);
					HB = TII.DB;
				}
				ho = MLI.I;
			}
			else
			{
				HB = TII.DB;
			}
			return true;
		}
	}
}
