/*
 * Copies media items from a source device library (hl) to a target (hm) as one transfer step, with
 * one WII task per item. I() builds the task list and totals the sizes. AB() then runs
 * PrepareTarget, which calls Z to sync the target, and then TransferItems, which copies folder by
 * folder, optionally in batches. TransferItems sends some items to the target's second library
 * (NB), recreates albums, and finally commits or rolls back the target's changes. The methods
 * share hs (the task being worked), ho (the pending async operation, reset to MLI.I after each
 * wait) and copiedItems. I() must run before TransferItems, which looks up tasks in Items by
 * position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MobileTrans.UI;
using WMM.Device;

namespace A
{
	[DesignerCategory("Code")]
	public partial class XII : UII
	{
		/// <summary>
		/// TB key of the target folder with category 1, whether found or created in TransferItems.
		/// </summary>
		private object mainFolderKey;
		/// <summary>
		/// Sum of QB over target items whose RM is 4; Z recomputes it only when hn.FB is set, and
		/// CB exposes it.
		/// </summary>
		private long targetCategorySize;
		/// <summary>
		/// Maps a source item's TB key to the item created for it on the target; HB(bool) reads it
		/// to fill albums.
		/// </summary>
		private Dictionary<object, MDI> copiedItems = new Dictionary<object, MDI>();
		public XII(int I, CBI Z, CBI AB, GII BB) : base(I, Z, AB, BB)
		{
		    this.hp = (TransferContent)16;
		}
		/// <summary>
		/// Adds one task per copyable source item, adds its QB to hq (returned by BB), and sets
		/// Weight to the number of tasks.
		/// </summary>
		protected override void I()
		{
			((SII)this).Name = BJN.I(MKI.I(17935), MKI.I(15736));
			int count = 0;
			// Task numbers continue after hf; for example, with hf = 3 the first task gets 4.
			int nextIndex = this.hf + 1;
			foreach (QDI folder in this.hl.LB.MW)
			{
				// Folders of category 8 or 6 are skipped; TransferItems applies the same filter,
				// so its task counter meets these tasks in the same order.
				if (folder.Category != (EYH)8 && folder.Category != (EYH)6)
			    {
			        foreach (MDI item in folder.HBB)
			        {
			            var state = ((FWH)item).FAB;
			            if (state == (IWH)2 || state == (IWH)16)
			            {
			                // The task label is title, a dot and MB; for example, title "Song"
			                // with MB "mp3" gives "Song.mp3".
			                var task = new WII(this, nextIndex++, ((GXH)item).Title + '.' + ((JXH)item).MB, this.hf, item);
			                this.hq += ((IXH)item).QB;
			                ((SII)this).Items.Add(task);
			                count++;
			            }
			        }
			    }
			}
			((SII)this).Weight = count;
		}
		/// <summary>
		/// Returns false only when hn.EB is set after preparation; in that case no item is copied.
		/// </summary>
		public override bool AB()
		{
			this.PrepareTarget();
			if (this.hn.EB)
			{
				return false;
			}
			this.TransferItems();
			return true;
		}
		/// <summary>
		/// Syncs the target through the syncer KMI.I returns (with step events forwarded to
		/// OnTaskStep), then, when hn.FB is set, measures the target's category-4 items; HB moves
		/// from TII.Z to TII.AB.
		/// </summary>
		public override void Z()
		{
			((SII)this).HB = TII.Z;
			var syncer = KMI.I(this.hm.LB);
			if (syncer != null)
			{
			    OBI mode = (OBI)1;
			    // Mode 3 replaces mode 1 when hn.FB is set; PrepareTarget picks the mode the same
			    // way.
			    if (this.hn.FB)
			    {
			        mode = (OBI)3;
			    }
			    this.ho = syncer.ZB(mode, (WMM.Device.SyncCompletedHandler)null, NLI.I);
			    if (this.ho != null)
			    {
			        ((WMM.Device.IAsyncTaskEvents)this.ho).StepChanged += new WMM.Device.IAsyncTaskStepEventHandler(((SII)this).OnTaskStep);
			        this.ho.BE();
			        // Each wait is followed by resetting ho to MLI.I, so ho only names an
			        // operation while one is running.
			        this.ho = MLI.I;
			    }
			}
			this.targetCategorySize = 0L;
			if (this.hn.FB)
			{
				var device = this.hm.LB;
				// A target not in sync state 2 is synced first, so the size sum below reads its
				// current contents.
				if (device.SyncState != (ZGK)2)
				{
					BJI.I(MKI.I(12991));
					this.ho = device.Z((WMM.Device.SyncCompletedHandler)null, (object)MKI.I(17968));
					this.ho.BE();
					this.ho = MLI.I;
				}
			    foreach (QDI folder in device.MW)
			    {
			        foreach (MDI item in folder.HBB)
			        {
			            if (((LXH)item).RM == (WMM.Device.MediaCategoryType)4)
			            {
			                this.targetCategorySize += ((IXH)item).QB;
			            }
			        }
			    }
			}
			((SII)this).HB = TII.AB;
		}
		/// <summary>
		/// Runs Z first, then starts YB on the same syncer with the same mode and waits for it.
		/// </summary>
		private void PrepareTarget()
		{
			this.Z();
			((SII)this).HB = TII.Z;
			var syncer = KMI.I(this.hm.LB);
			if (syncer != null)
			{
			    OBI mode;
			    if (this.hn.FB)
			    {
			        mode = (OBI)3;
			    }
			    else
			    {
			        mode = (OBI)1;
			    }
			    this.ho = syncer.YB(mode, (WMM.Device.SyncCompletedHandler)null, (object)MKI.I(17968));
			    if (this.ho != null)
			    {
			        this.ho.BE();
			    }
			    this.ho = MLI.I;
			}
			// When hn.EB is set, HB stays at TII.Z, and AB returns false on the same flag.
			if (this.hn.EB)
			{
				return;
			}
			((SII)this).HB = TII.AB;
		}
		/// <summary>
		/// Returns the first entry with the same QU and a case-insensitive equal title, or null for
		/// a null list or no match; wanted must not be null.
		/// </summary>
		private static FCI FindEntry(HCI entries, FCI wanted)
		{
			if (entries != null)
			{
			    foreach (FCI entry in entries)
			    {
			        if (entry.QU == wanted.QU)
			        {
			            if (string.Compare(((GXH)entry).Title, ((GXH)wanted).Title, true) == 0)
			            {
			                return entry;
			            }
			        }
			    }
			}
			return null;
		}
		/// <summary>
		/// Returns the first entry whose title equals the folder's title, ignoring case, or null.
		/// </summary>
		private static FCI FindEntryByTitle(HCI entries, QDI folder)
		{
		    if (entries != null)
		    {
		        foreach (FCI entry in entries)
		        {
		            if (string.Compare(((GXH)entry).Title, ((GXH)folder).Title, true) == 0)
		            {
		                return entry;
		            }
		        }
		    }
		    return null;
		}
		/// <summary>
		/// Returns the first folder of the given category, or null; folders must not be null.
		/// </summary>
		private static CDI FindFolderByCategory(EDI folders, EYH category)
		{
			foreach (CDI folder in folders)
			{
				if (folder.Category == category)
				{
					return folder;
				}
			}
			return null;
		}
	    /// <summary>
	    /// Creates the target item for one source item and starts its content copy; returns null
	    /// and marks the task MII.DB when the format cannot be used or creation fails.
	    /// </summary>
	    private MDI CopyItem(LXH item, QDI targetFolder, bool batchActive)
		{
			var path = item.KB;
			var extension = ((JXH)item).MB;
			var info = API.I(item);
			// When bit 1 of OEB is set and IF(3) yields a source, its path and extension replace
			// the item's own.
			if (info != null && ((int)info.OEB & 1) == 1)
			{
			    var source = info.IF((ODI)3);
			    if (source != null)
			    {
			        path = XRK.I(source);
			        extension = XRK.AB(source);
			    }
			}
			var targetName = path;
			// Conversion is needed when TTB.I rejects the path for the target device.
			var convert = !TTB.I(this.hm.LB, path);
			if (convert)
			{
			    if (ZQI.Z(extension))
			    {
			        var format = this.hm.LB.HC;
			        var formatExtension = string.Empty;
			        if (format != null)
			        {
			            formatExtension = format.FormatExt;
			        }
			        // With no format extension from the device, a fixed fallback from MKI is used.
			        if (string.IsNullOrEmpty(formatExtension))
			        {
			            formatExtension = MKI.I(17983);
			        }
			        targetName = RPK.I(targetName, formatExtension);
			    }
			    else
			    {
			        // When bit 8 of the target's IC is set, an unconvertible item fails; otherwise
			        // it is copied unchanged.
			        if (((int)this.hm.LB.IC & 8) == 8)
			        {
			            this.hs.Message = BJN.I(MKI.I(16214), MKI.I(17990));
			            ((LII)this.hs).Z = MII.DB;
			            return null;
			        }
			        convert = false;
			    }
			}
			targetName = FJI.I(targetFolder, targetName);
			var created = targetFolder.HBB.I(targetName, ((IXH)item).PB, ((HXH)item).RB, ((HXH)item).SB);
			if (created != null)
			{
			    this.CopyContent(item, created, path, targetName, this.hl.LB, this.hm.LB, convert, batchActive);
			}
			else
			{
				((LII)this.hs).Z = MII.DB;
			}
			return created;
		}
		/// <summary>
		/// Copies every eligible source item and records its task outcome; the finally block sets
		/// the final HB, committing or rejecting target changes.
		/// </summary>
		private void TransferItems()
		{
			((SII)this).HB = TII.BB;
			LDI source = this.hl.LB;
			var target = this.hm.LB;
			var producer = XTB.I(this.hm.CC);
			var prefix = this.hl.CC.UQ.CB;
			// Batching needs bit 4 of the target's BB and a batch that QNI.I returns other than
			// PNI.I.
			var batchSupported = ((int)target.BB & 4) == 4;
			var batch = PNI.I;
			if (batchSupported)
			{
				batch = QNI.I(target);
				batchSupported = !(batch == PNI.I);
			}
			var sourceHasFolders = ((int)source.IC & 1) == 1;
			var targetHasFolders = ((int)target.IC & 1) == 1;
			var keepAsFiles = ((int)target.IC & 32) == 32;
			var targetHasPlaylists = ((int)this.hm.LB.IC & 16) == 16;
			// When bit 16 of IC is clear, copiedItems is replaced; HB(bool) runs only when that
			// bit is set.
			if (!targetHasPlaylists)
			{
				this.copiedItems = DPI.I;
			}
			var defaultFolder = EPI.I;
			foreach (QDI folder in target.MW)
			{
				if (folder.Category == (EYH)1)
				{
					defaultFolder = folder;
					this.mainFolderKey = folder.TB;
					break;
				}
			}
			var batchActive = false;
			// 100 is the flush size without a batch; when batching, batch.XE replaces it.
			int batchSize = 100;
			if (batchSupported)
			{
				batchSize = batch.XE;
				batchActive = batch.TE();
			}
			int batchCount = 0;
			// Items are read by position from base.IB onward, one step per copyable item.
			int taskIndex = base.IB;
			bool secondaryLibraryUsed = false;
			try
			{
				foreach (QDI sourceFolder in source.MW)
				{
					if (sourceFolder.Category != (EYH)8 && sourceFolder.Category != (EYH)6)
					{
						var targetFolder = EPI.I;
						var title = ((GXH)sourceFolder).Title;
						var folderName = title;
						// The folder path loses the prefix when it starts with it, for example
						// "/media/Music" with prefix "/media/" gives "Music"; a null path or
						// non-matching prefix falls back to the title.
						if (sourceHasFolders)
						{
						    folderName = ((CYH)sourceFolder).LB;
						    if (folderName != null && !string.IsNullOrEmpty(prefix) && folderName.StartsWith(prefix))
						    {
						        folderName = folderName.Remove(0, prefix.Length);
						    }
						    else
						    {
						        folderName = title;
						    }
						}
						if (targetHasFolders)
						{
							folderName = this.hm.RC.LB.I(producer, folderName);
							// A mapped name starting with a fixed MKI string falls back to the
							// source folder title.
							if (folderName.StartsWith(MKI.I(18023), StringComparison.CurrentCultureIgnoreCase))
							{
							    folderName = ((GXH)sourceFolder).Title;
							}
						}
						// Category-2 folders go to target.MW.IBB unless bit 32 of IC keeps them as
						// files.
						if (sourceFolder.Category == (EYH)2 && !keepAsFiles)
						{
						    targetFolder = target.MW.IBB;
						}
						else if (targetHasFolders)
						{
							targetFolder = FJI.I(this.hm, title, folderName);
						}
						else
						{
							targetFolder = defaultFolder;
						}
						// A missing target folder is created; a new category-1 folder becomes the
						// default when none was found.
						if (targetFolder == null)
						{
							var category = sourceFolder.Category;
							var name = folderName;
							targetFolder = target.MW.I(name, category);
							if (defaultFolder == null && category == (EYH)1)
							{
								defaultFolder = targetFolder;
								this.mainFolderKey = targetFolder.TB;
							}
						}
						if (targetFolder != null)
						{
							// A folder in state 4 is synced first when not batching; a failed sync
							// ends with TII.EB and the finally block rejects changes.
							if (targetFolder.FAB == (IWH)4 && !batchActive)
							{
								this.ho = targetFolder.AB((WMM.Device.SyncItemCompletedHandler)null, NLI.I);
								if (this.ho != null && !this.ho.BE())
								{
									((SII)this).HB = TII.EB;
									return;
								}
							}
							this.ho = MLI.I;
						    foreach (MDI item in sourceFolder.HBB)
						    {
						        if (this.hn.EB)
						        {
						            return;
						        }
						        var state = ((FWH)item).FAB;
						        if (state != (IWH)2 && state != (IWH)16)
						        {
						            continue;
						        }
						        // hs must be set before the copy, since CopyItem and
						        // CopyToSecondaryLibrary write the outcome into it.
						        this.hs = (WII)((SII)this).Items[taskIndex];
						        ((LII)this.hs).IsAsync = batchActive;
						        ((LII)this.hs).Z = MII.AB;
						        var mediaType = ((IXH)item).PB;
						        // Media type 2 goes to the second library unless bit 32 is set;
						        // types 0, 4 and 2 are copied; any other type fails its task.
						        if (mediaType == (WMM.Device.MediaType)2 && !keepAsFiles)
						        {
						            secondaryLibraryUsed = true;
						            this.HB((LXH)item);
						        }
						        else if (mediaType == (WMM.Device.MediaType)0 || mediaType == (WMM.Device.MediaType)4 || mediaType == (WMM.Device.MediaType)2)
						        {
						            var copied = this.CopyItem((LXH)item, targetFolder, batchActive);
						            batchCount++;
						            // A duplicate TB key makes Add throw; the catch keeps the
						            // first mapping and the run continues.
						            if (copied != null && this.copiedItems != null)
						            {
						                try
						                {
						                    this.copiedItems.Add(item.TB, copied);
						                }
						                catch
						                {
						                }
						            }
						        }
						        else
						        {
						            ((LII)this.hs).Z = MII.DB;
						        }
						        // Without batching, a task already at MII.FB counts as done
						        // immediately.
						        if (!batchActive)
						        {
						            if (((LII)this.hs).Z == MII.FB)
						            {
						                ((SII)this).AddCompleted(1, true);
						            }
						        }
						        taskIndex++;
						        if (this.hn.EB)
						        {
						            return;
						        }
						        // With batchSize 100, the 100th copy flushes the batch, resets the
						        // count and asks TE again whether batching continues.
						        if (batchActive && batchSize > 0 && batchCount >= batchSize)
						        {
						            this.ho = AQK.I(batch, (WMM.Device.SyncCompletedHandler)null, NLI.I);
						            this.ho.BE();
						            this.ho = MLI.I;
						            batchCount = 0;
						            batchActive = batch.TE();
						        }
						    }
						}
					}
				}
				if (targetHasPlaylists)
				{
					this.HB(batchActive);
				}
			}
			finally
			{
			    // The target commit runs when bit 1 of BB is set and bit 2 is clear; then HB
			    // becomes TII.DB if the commit succeeds or none is returned.
			    if (((int)this.hm.LB.BB & 3) == 1)
			    {
			        var commit = this.hm.LB.AB(new WMM.Device.SyncCompletedHandler(((SII)this).OnSyncCompleted), (WMM.Device.SyncItemCompletedHandler)null, NLI.I);
			        if (commit != null)
			        {
			            this.ho = commit;
			            if (commit.BE())
			            {
			                ((SII)this).HB = TII.DB;
			            }
			            this.ho = MLI.I;
			        }
			        else
			        {
			            ((SII)this).HB = TII.DB;
			        }
			        if (secondaryLibraryUsed)
			        {
			            commit = this.hm.NB.AB((WMM.Device.SyncCompletedHandler)null, (WMM.Device.SyncItemCompletedHandler)null, NLI.I);
			            if (commit != null)
			            {
			                commit.BE();
			            }
			        }
			    }
			    else if (!batchActive)
			    {
			        ((SII)this).HB = TII.DB;
			    }
			    if (batchActive)
			    {
			        if (this.hn.EB)
			        {
			            // A cancelled run discards the open batch; otherwise the remaining items
			            // in it are committed, and the commit ends the run in TII.DB unless the
			            // target commit above decides it.
			            batch.UE();
			        }
			        else
			        {
			            this.ho = AQK.I(batch, (WMM.Device.SyncCompletedHandler)null, NLI.I);
			            if (this.ho.BE() && ((int)this.hm.LB.BB & 3) != 1)
			            {
			                ((SII)this).HB = TII.DB;
			            }
			            this.ho = MLI.I;
			        }
			    }
			    // Any end other than TII.DB, including stop, failure or TII.EB, rejects pending
			    // changes on target folders, their items and TN.
			    if (((SII)this).HB != TII.DB)
			    {
			        this.hm.LB.MW.RejectChanges();
			        foreach (QDI folder in this.hm.LB.MW)
			        {
			            folder.HBB.RejectChanges();
			        }
			        var tracks = this.hm.LB.TN;
			        if (tracks != null)
			        {
			            tracks.RejectChanges();
			        }
			    }
			}
		}
		/// <summary>
		/// Copies one item into the target's second library, converting its format when needed, and
		/// returns the created item or null.
		/// </summary>
		private LXH CopyToSecondaryLibrary(LXH item, CDI targetFolder, bool batchActive)
		{
			if (item != null)
			{
				// Items of size 0 fail with a message instead of being copied.
				if (item.QB == 0L)
				{
				    this.hs.Message = BJN.I(MKI.I(16167), MKI.I(17686));
				    ((LII)this.hs).Z = MII.DB;
				    return null;
				}
			}
			if (this.hm.NB != null)
			{
				if (this.hm.NB.SyncState != (ZGK)2)
				{
					BJI.I(MKI.I(18094));
					this.ho = this.hm.NB.Z((WMM.Device.SyncCompletedHandler)null, NLI.I);
					this.ho.BE();
					this.ho = MLI.I;
				}
			}
			var path = item.KB;
			var targetName = path;
			var targetHasFolders = ((int)this.hm.NB.IC & 1) == 1;
			var sourceHasFolders = ((int)this.hl.NB.IC & 1) == 1;
			var bothHaveFolders = sourceHasFolders && targetHasFolders;
			// Unless both libraries support folders, the target name is rebuilt from title and
			// extension.
			if (!bothHaveFolders)
			{
				targetName = ILI.I(((GXH)item).Title, MKI.I(11321), ((JXH)item).MB);
			}
			// Conversion applies when FJI.I rejects the path for NB's GC, and the name then takes
			// NB's format extension.
			var convert = !FJI.I(this.hm.NB.GC, path);
			if (convert)
			{
				targetName = System.IO.Path.ChangeExtension(targetName, this.hm.NB.HC.FormatExt);
			}
			targetName = RPK.Z(targetName, '_');
			targetName = FJI.I(targetFolder, targetName);
			var created = targetFolder.HBB.I(targetName, item.RM);
			if (created != null)
			{
				this.CopyContent(item, created, path, targetName, this.hl.NB, this.hm.NB, convert, batchActive);
			}
			else
			{
				((LII)this.hs).Z = MII.DB;
			}
			return created;
		}
		/// <summary>
		/// An item that the target keeps in its second library goes to that library's photo folder,
		/// or to its default folder when it has none.
		/// </summary>
		private void HB(LXH item)
		{
			var folder = FindFolderByCategory(this.hm.NB.MW, EYH.Photo);
			if (folder == null)
			{
				folder = this.hm.NB.MW.IBB;
			}
			// These copies never join the batch; TransferItems commits NB in its finally block
			// when secondaryLibraryUsed is set.
			this.CopyToSecondaryLibrary(item, folder, false);
		}
		/// <summary>
		/// Recreates the source albums on the target, each with the copied items that belong to it.
		/// An album matching one on the target by kind and title is filled, not made again.
		/// </summary>
		private void HB(bool batchActive)
		{
			var sourceAlbums = this.hl.LB.TN;
			var targetAlbums = this.hm.LB.TN;
			// With no album list on either side, albums are skipped.
			if (sourceAlbums == null || targetAlbums == null)
			{
				return;
			}
			foreach (FCI album in sourceAlbums)
			{
				if (this.hn.EB)
				{
					return;
				}
				// A target album of the same kind and title is reused; otherwise one is created.
				var match = FindEntry(targetAlbums, album);
				if (match == null)
				{
					match = targetAlbums.I(((GXH)album).Title, album.QU);
				}
				foreach (OCI member in album.HBB)
				{
					MDI copied;
					// Only members whose source item was copied in this run are added, by the new
					// target item's TB.
					if (member.KL != null && this.copiedItems.TryGetValue(member.KL, out copied))
					{
						match.HBB.I(copied.TB);
					}
				}
			}
		}
		/// <summary>
		/// Total QB of the queued items, summed in I().
		/// </summary>
		public override long BB
		{
			get
			{
				return this.hq;
			}
		}
		/// <summary>
		/// Value computed by Z, 0 when hn.FB was not set.
		/// </summary>
		public override long CB
		{
			get
			{
				return this.targetCategorySize;
			}
		}
	}
}
