/*
 * Copies the items of hl.PB.LD, with the groups from hl.PB.MD they belong to, into hm.PB as one
 * step of a transfer built on SII. Z prepares the data source of hm.PB in merge or replace mode,
 * chosen by hn.FB, and then hands over to the base. AB first runs the sync task of hl.PB when it
 * is not synchronized, then runs YB on the target's data source, then calls CopyContacts.
 * CopyContacts sorts the source items by group title, creates any groups the target lacks, and
 * saves the items one at a time, in batches through options, or in a bulk save at the end. Status
 * flows back through HB, AddCompleted and the three save handlers.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using MobileTrans.UI;
using WMM.Device;

namespace A
{
	[DesignerCategory("Code")]
	internal class YHI : SII
	{
		public YHI(int index, CBI source, CBI target, GII events) : base(index, source, target, events)
		{
			hp = TransferContent.kTransfercontent_Calendar;
		}

		protected override void I()
		{
			Name = BJN.I(MKI.I(13139), MKI.I(13178));
			// Weight is the item count of hl.PB.LD, or zero when PB is null; OnContactsSaved later
			// raises the completed count up to this value.
			Weight = hl.PB == null ? 0 : hl.PB.LD.Count;
		}

		public override void Z()
		{
			HB = TII.Z;
			// When KMI.I returns null, preparation is skipped and only base.Z runs.
			NBI dataSource = KMI.I(hm.PB);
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
					// ho holds the task in flight and is set back to MLI.I once BE() returns.
					ho.StepChanged += OnTaskStep;
					ho.BE();
					ho = MLI.I;
				}
			}
			base.Z();
		}

		public override bool AB()
		{
			HB = TII.Z;
			if (hl.PB != null)
			{
				// The source runs its own task to completion before the copy loop reads hl.PB.LD
				// and hl.PB.MD.
				if (hl.PB.SyncState != ZGK.Synchronized)
				{
					BJI.I(MKI.I(13195));
					ho = hl.PB.Z(null, NLI.I);
					ho.BE();
					ho = MLI.I;
				}
			}
			// hn.EB is checked between phases; a true value ends the step with false.
			if (hn.EB) return false;

			NBI dataSource = KMI.I(hm.PB);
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
			// HB moves through TII.Z, AB and BB, and ends at DB or EB.
			HB = TII.AB;
			if (hn.EB) return false;

			return CopyContacts();
		}

		private bool CopyContacts()
		{
			HB = TII.BB;
			bool success = true;
			DHK sourceInfo = hm.PB.BB;
			// Batching needs both the SaveInBatches flag and batch options other than PNI.I;
			// without them, batchSize stays 100 but is never used.
			bool batchSupported = (sourceInfo & DHK.SaveInBatches) == DHK.SaveInBatches;
			FHK options = QNI.I(hm.PB);
			batchSupported = batchSupported && !ReferenceEquals(options, PNI.I);
			bool saveItems = (sourceInfo & DHK.SaveItem) == DHK.SaveItem;
			int batchCount = 0;
			int batchSize = 100;
			bool batching = false;
			if (batchSupported)
			{
				batchSize = options.XE;
				// TE() decides whether batching starts, and it is asked again after each full
				// batch, so batching can stop partway through.
				batching = options.TE();
			}

			try
			{
				// Only the first source group with a given title is kept, so items of a later
				// group with the same title land in the first group's list.
				Dictionary<NYH, List<SYH>> contactsByGroup = new Dictionary<NYH, List<SYH>>();
				Dictionary<string, NYH> sourceGroups = new Dictionary<string, NYH>();
				foreach (NYH group in hl.PB.MD)
				{
					if (!sourceGroups.ContainsKey(group.Title))
					{
						sourceGroups.Add(group.Title, group);
						contactsByGroup.Add(group, new List<SYH>());
					}
				}
				foreach (SYH contact in hl.PB.LD)
				{
					// The copy stops with EB status when cancel is requested or when either side's
					// FC.CD is false.
					if (hn.EB || (!hm.FC.CD || !hl.FC.CD))
					{
						HB = TII.EB;
						return false;
					}
					// Items for which SNI.I returns true, for ET against FT plus one second, are
					// left out of the copy.
					if (SNI.I(contact.ET, contact.FT.AddSeconds(1.0)))
					{
						continue;
					}
					string groupTitle = contact.KT;
					// An item with no title of its own takes the title of the group that OD finds
					// by its JT; a title that matches no source group throws, and the catch turns
					// that into failure.
					if (string.IsNullOrEmpty(groupTitle))
					{
						groupTitle = hl.PB.MD.OD(contact.JT).Title;
					}
					contactsByGroup[sourceGroups[groupTitle]].Add(contact);
				}
				if (success)
				{
					Dictionary<string, NYH> targetGroups = new Dictionary<string, NYH>();
					foreach (NYH group in hm.PB.MD)
					{
						if (targetGroups.ContainsKey(group.Title))
						{
							// A duplicate title in the target is only logged, and the first group
							// with that title receives the items.
							Console.WriteLine(ILI.I(MKI.I(13264), group.Title, MKI.I(13313)));
						}
						else
						{
							targetGroups.Add(group.Title, group);
						}
					}
					foreach (KeyValuePair<NYH, List<SYH>> keyValuePair in contactsByGroup)
					{
						int groupId = 0;
						NYH existingGroup;
						// groupId stays 0 for an empty source group with no matching title in the
						// target.
						if (targetGroups.TryGetValue(keyValuePair.Key.Title, out existingGroup))
						{
							groupId = existingGroup.TB;
						}
						else if (keyValuePair.Value.Count > 0)
						{
							NYH newGroup = hm.PB.MD.I();
							// When the new group supports HHK, ND copies the source group into it;
							// otherwise only Title, MG and NG are copied.
							HHK cloneable = KNI.I(newGroup);
							if (cloneable != null)
							{
								cloneable.ND(keyValuePair.Key);
							}
							else
							{
								newGroup.Title = keyValuePair.Key.Title;
								newGroup.MG = keyValuePair.Key.MG;
								newGroup.NG = keyValuePair.Key.NG;
							}
							if (saveItems)
							{
								AGK groupOperation = newGroup.AB((SyncItemCompletedHandler)null, NLI.I);
								// In batch mode the group's save task is not run here but left for
								// the batch commit.
								if (!batching && groupOperation != null)
								{
									groupOperation.BE();
								}
							}
							groupId = newGroup.TB;
						}
						foreach (SYH sourceContact in keyValuePair.Value)
						{
							if (hn.EB || (!hm.FC.CD || !hl.FC.CD))
							{
								HB = TII.EB;
								return false;
							}
							SYH newContact = hm.PB.LD.I();
							HHK cloneable = KNI.I(newContact);
							if (cloneable != null)
							{
								cloneable.ND(sourceContact);
							}
							// JT is set after cloning, so the item points to the target group id
							// and not the source one.
							newContact.JT = groupId;
							if (saveItems)
							{
								ho = newContact.AB(new SyncItemCompletedHandler(OnContactSaved), NLI.I);
								if (!batching && ho != null)
								{
									ho.BE();
									ho = MLI.I;
								}
							}
							if (batching)
							{
								batchCount++;
							}
							// With batchSize 100, the 100th item commits through AQK.I, batchCount
							// goes back to 0 and TE() is asked again; a batchSize of 0 or less
							// never commits inside the loop.
							if (batching && batchSize > 0 && batchCount >= batchSize)
							{
								ho = AQK.I(options, (SyncCompletedHandler)null, NLI.I);
								ho.BE();
								ho = MLI.I;
								batchCount = 0;
								batching = options.TE();
							}
						}
					}
					// When items were not saved one by one and no batch is open, the groups and
					// then all items are saved in bulk, and the result of the item save sets
					// success and HB.
					if (!batching && (sourceInfo & DHK.SaveItem) != DHK.SaveItem)
					{
						ho = hm.PB.MD.AB((SyncCompletedHandler)null, NLI.I);
						if (ho != null)
						{
							ho.BE();
							ho = MLI.I;
						}
						ho = hm.PB.LD.AB(new SyncCompletedHandler(OnContactsSaved), new SyncItemCompletedHandler(OnContactSaved), NLI.I);
						if (ho != null)
						{
							if (ho.BE())
							{
								HB = TII.DB;
								success = true;
							}
							else
							{
								HB = TII.EB;
								success = false;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ZKI.I(MKI.I(13264), ex.ToString()));
				HB = TII.EB;
				success = false;
			}
			finally
			{
				// The finally block commits the last partial batch even after an early return or
				// an exception, but discards it through options.UE() when cancel was requested. A copy
				// that an exception ended stays failed.
				if (batching)
				{
					if (hn.EB)
					{
						options.UE();
					}
					else
					{
						ho = AQK.I(options, new SyncCompletedHandler(OnBatchSaved), NLI.I);
						if (ho != null)
						{
							// If AQK.I returns null, success and HB keep their earlier values.
							if (ho.BE() && success)
							{
								HB = TII.DB;
								success = true;
							}
							else
							{
								HB = TII.EB;
								success = false;
							}
						}
					}
				}
			}
			return success;
		}

		private void OnContactsSaved(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == IHK.Synchronized)
			{
				// With Weight 50 and IB 20, a successful bulk save adds the remaining 30 at once.
				if (IB < Weight)
				{
					AddCompleted(Weight - IB, true);
				}
			}
		}

		private void OnContactSaved(object sender, SyncItemCompletedEventArgs e)
		{
			if (e.Result == IHK.Synchronized)
			{
				AddCompleted(1, true);
			}
			// Progress is raised for every item result, synchronized or not, with IB as the
			// percentage argument.
			GB(this, new ProgressChangedEventArgs(IB, this));
		}

		private void OnBatchSaved(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == IHK.Synchronized)
			{
				HB = TII.DB;
				return;
			}
			HB = TII.EB;
			// When a batch fails, pending changes in both the group and item collections of hm.PB
			// are rolled back.
			hm.PB.MD.RejectChanges();
			hm.PB.LD.RejectChanges();
		}
	}
}
