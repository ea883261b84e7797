using System;
using A;
using MobileTrans.UI;
using WMM.Device;

namespace A
{
    /// <summary>
    /// hl is the source and hm the target. hn.FB selects the full driver sync mode and the target
    /// size count, and hn.EB stops AB and TransferFiles part way.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("Code")]
    public class AJI : UII
    {
        /// <summary>
        /// Sum of QB over every file in every target collection. Z fills it only when hn.FB is set,
        /// and otherwise leaves it at 0; CB returns it.
        /// </summary>
        private long targetSize;

        /// <summary>
        /// The base class stores index, source, target and owner. The only work here is setting hp
        /// to the video content kind.
        /// </summary>
        public AJI(int index, CBI source, CBI target, GII owner)
            : base(index, source, target, owner)
        {
            hp = TransferContent.kTransferContent_Video;
        }

        /// <summary>
        /// Weight takes the source library's NM count. Items gets one WII per file in each
        /// non-music collection, and every listed file's QB is added to hq.
        /// </summary>
        protected override void I() 
        {
            Name = BJN.I(MKI.I(18989), MKI.I(15749));

            // A null source library gives a count of 0 and no items.
            Weight = hl.NB == null ? 0 : hl.NB.NM;
            if (hl.NB == null)
            {
                return;
            }

            // Item numbers start one past hf, so with hf = 0 the first item is numbered 1. hf
            // itself is also handed to every item.
            var itemIndex = hf + 1;
            foreach (var collectionObject in hl.NB.MW)
            {
                var collection = KPI.I(collectionObject);
                // TransferFiles skips music collections too, so its item index stays aligned with
                // the items built here.
                if (collection.Category != EYH.Music)
                {
                    foreach (var fileObject in collection.HBB)
                    {
                        var file = RPI.I(fileObject);
                        WII item = new WII(this, itemIndex++, QKI.I(file.Title, '.', file.MB), hf, file);

                        hq += file.QB;

                        Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// HB is TII.Z while the driver sync and size count run, and TII.AB afterwards. A null
        /// driver skips the sync but still lets the size count run.
        /// </summary>
        public override void Z()
        {
            HB = TII.Z;

            var driver = KMI.I(hm.NB);
            if (driver != null)
            {
                OBI syncMode = OBI.DEVICE_PARTIAL_DRIVER;
                // With hn.FB the driver task runs in full mode; otherwise it runs in partial mode.
                if (hn.FB)
                {
                    syncMode = OBI.DEVICE_FULL_DRIVER;
                }

                ho = driver.ZB(syncMode, null, NLI.I);
                if (ho != null)
                {
                    // The step handler is attached before BE runs the task, so OnTaskStep sees
                    // every step. ho is cleared once BE returns.
                    ho.StepChanged += new IAsyncTaskStepEventHandler(OnTaskStep);
                    bool synced = ho.BE();
                    ho = null;
                }
            }

            // calculator size
            targetSize = 0;
            if (hn.FB)
            {
                var target = hm.NB;
                // A target whose SyncState is not DRIVER_SYNCED first runs its own Z task to
                // completion. Only then are its files summed.
                if (target != null && target.SyncState != ZGK.DRIVER_SYNCED)
                {
                    BJI.I(MKI.I(18094));
                    ho = target.Z(null, NLI.I);
                    ho.BE();
                    ho = null;
                }

                // A null target library leaves the size at 0.
                if (target != null)
                {
                    foreach (var collectionObject in target.MW)
                    {
                        var collection = KPI.I(collectionObject);
                        foreach (var fileObject in collection.HBB)
                        {
                            var file = RPI.I(fileObject);
                            // Music collections are counted here too, unlike in I. So CB covers
                            // the whole target library.
                            targetSize += file.QB;
                        }
                    }
                }
            }

            HB = TII.AB;
        }

        /// <summary>
        /// Uses the same full or partial mode rule as Z, but starts the driver's YB task instead of
        /// ZB and waits on it through BE. HB goes from TII.Z to TII.AB around the call.
        /// </summary>
        private void PrepareTarget()
        {
            HB = TII.Z;
            BJI.I(MKI.I(19022));

            long currentSize = CB;

            var driver = KMI.I(hm.NB);
            if (driver != null)
            {
                OBI syncMode;
                if (hn.FB)
                {
                    syncMode = OBI.DEVICE_FULL_DRIVER;
                }
                else
                {
                    syncMode = OBI.DEVICE_PARTIAL_DRIVER;
                }

                ho = driver.YB(syncMode, null, NLI.I);
                if (ho != null)
                {
                    bool prepared = ho.BE();
                }
                ho = null;
            }
            HB = TII.AB;
        }

        /// <summary>
        /// Returns false only when hn.EB is set once PrepareTarget has finished. Otherwise it
        /// returns true whatever happened to the individual copies, because TransferFiles reports
        /// nothing back.
        /// </summary>
        public override bool AB()
        {
            PrepareTarget();

            if (hn.EB)
            {
                return false;
            }

            TransferFiles();

            return true;
        }

        /// <summary>
        /// Builds the target name in four steps. It starts from the source KB, which is kept only
        /// when both libraries have the SELECTION_1 flag; otherwise it is Title + MKI.I(11321) +
        /// MB. Next, the extension is swapped when conversion is needed. Then RPK.Z is applied with
        /// '_', and finally the name is made unique in the collection. For example, "clip.avi" on a
        /// target whose GC list lacks "avi" and whose FormatExt is "mp4" becomes "clip.mp4". On
        /// success the new LXH entry is returned; a failed CopyContent returns null.
        /// </summary>
        private LXH CopyFile(LXH sourceFile, CDI targetCollection, bool inBatch)
        {
            string sourceName = sourceFile.KB;
            string targetName = sourceName;

            bool targetIsCollection = 0 != (hm.NB.IC & EXH.SELECTION_1);
            bool sourceIsCollection = 0 != (hl.NB.IC & EXH.SELECTION_1);
            bool bothAreCollections = sourceIsCollection && targetIsCollection;
            if (!bothAreCollections)
            {
                targetName = sourceFile.Title + MKI.I(11321) + sourceFile.MB;
            }

            // FJI.I(string[], string) checks the source name's extension against the target's GC
            // list. A miss means conversion, and the ChangeExtension call below replaces the
            // extension.
            bool convert = !FJI.I(hm.NB.GC, sourceName);
            if (convert)
            {
                targetName = System.IO.Path.ChangeExtension(targetName, hm.NB.HC.FormatExt);
            }

            targetName = RPK.Z(targetName, '_');

            // If "clip.mp4" is already in the collection (compared case-insensitively), FJI.qd is
            // applied until the name is free.
            targetName = FJI.I(targetCollection, targetName);

            LXH targetFile = targetCollection.HBB.I(targetName, sourceFile.RM);
            if (targetFile != null)
            {
                if (!CopyContent(sourceFile, targetFile, sourceName, targetName, hl.NB, hm.NB, convert, inBatch))
                {
                    return null;
                }
            }
            else
            {
                // hs is the item TransferFiles set just before this call. A failure to create the
                // entry therefore marks that item MII.DB, and null is returned.
                hs.Z = MII.DB;
            }

            return targetFile;
        }

        /// <summary>
        /// Walks the source collections in order and copies each file into a chosen or newly
        /// created target collection. Each file is paired with Items[itemIndex]. HB is TII.BB
        /// during the copy. The finally block sets HB to TII.DB only when the closing commit or
        /// sync succeeds, and rolls back the target's changes otherwise.
        /// </summary>
        private void TransferFiles()
        {
            HB = TII.BB;

            var source = hl.NB;
            var target = hm.NB;

            string targetRoot = XTB.I(hm.CC);
            string sourceRoot = hl.CC.UQ.CB;

            // Batching needs both the SaveInBatches flag on the target and a batch from QNI.I that
            // differs from PNI.I.
            bool useBatch = 0 != (target.BB & DHK.SaveInBatches);
            FHK batch = PNI.I;
            if (useBatch)
            {
                batch = QNI.I(target);
                useBatch = batch != PNI.I;
            }

            bool sourceIsCollection = 0 != (source.IC & EXH.SELECTION_1);
            bool targetIsCollection = 0 != (target.IC & EXH.SELECTION_1);
            bool bothAreCollections = sourceIsCollection && targetIsCollection;

            // The first Photo collection on the target, found once up front. It is where files go
            // when the target lacks the SELECTION_1 flag and the source collection is not IOS.
            CDI photoCollection = OPI.I;
            object photoTag = 0;
            foreach (var collectionObject in target.MW)
            {
                var collection = KPI.I(collectionObject);
                if (collection.Category == EYH.Photo)
                {
                    photoCollection = collection;
                    photoTag = collection.TB;
                    break;
                }
            }

            bool inBatch = false;
            // The count of 10 matters only while inBatch is true. With batching it is replaced by
            // batch.XE.
            int batchSize = 10;
            if (useBatch)
            {
                batchSize = batch.XE;
                // TE opens a batch, and its result decides whether the copies start in batch mode.
                inBatch = batch.TE();
            }
            int batchCount = 0;

            // itemIndex starts at base.IB and runs across all source collections, so each
            // collection's files are matched to their items in order.
            int itemIndex = base.IB;

            try
            {
                foreach (var sourceObject in source.MW)
                {
                    var sourceCollection = KPI.I(sourceObject);
                    // Music collections have no items (see I), so they are not copied either.
                    if (sourceCollection.Category == EYH.Music)
                    {
                        continue;
                    }

                    CDI targetCollection = OPI.I;

                    string title = sourceCollection.Title;
                    string targetTitle = title;

                    // When the source path starts with sourceRoot, the root is stripped. For
                    // example, sourceRoot "/media" and LB "/media/trip" give "/trip". Otherwise
                    // the collection title is kept.
                    if (sourceIsCollection)
                    {
                        string collectionPath = sourceCollection.LB;
                        if (collectionPath != null && !string.IsNullOrEmpty(sourceRoot))
                        {
                            if (collectionPath.StartsWith(sourceRoot))
                            {
                                targetTitle = collectionPath.Remove(0, sourceRoot.Length);
                            }
                        }
                    }

                    if (targetIsCollection)
                    {
                        // When the combined title starts with MKI.I(18023), ignoring case, it
                        // falls back to the source collection title, or to MKI.I(19101) if that
                        // title is empty.
                        targetTitle = hm.RC.LB.I(targetRoot, targetTitle);
                        if (targetTitle.StartsWith(MKI.I(18023), System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            targetTitle = sourceCollection.Title;
                            if (string.IsNullOrEmpty(targetTitle))
                            {
                                targetTitle = MKI.I(19101);
                            }
                        }
                    }

                    // IOS collections always go to the target's IBB collection. Otherwise a
                    // SELECTION_1 target is searched by title or path through FJI.qi, and any
                    // other target uses the photo collection. When all of these give null, a
                    // collection is created under targetTitle with the source category.
                    if (sourceCollection.Category == EYH.IOS)
                    {
                        targetCollection = target.MW.IBB;
                    }
                    else
                        if (targetIsCollection)
                    {
                        targetCollection = FJI.qi(hm, title, targetTitle);
                    }
                    else
                    {
                        targetCollection = photoCollection;
                    }

                    if (targetCollection == null)
                    {
                        var category = sourceCollection.Category;
                        var collectionTitle = targetTitle;
                        targetCollection = target.MW.I(collectionTitle, category);
                    }

                    if (targetCollection != null)
                    {
                        // A collection with pending modifications is saved through an AB task
                        // before files are added. In batch mode that task is created but BE is not
                        // called here.
                        if (targetCollection.FAB == IWH.MODIFIED)
                        {
                            ho = targetCollection.AB(null, NLI.I);
                            // When the modified collection fails to save outside a batch, every
                            // item of the collection is marked MII.DB and the loop over source
                            // collections stops.
                            if (ho != null && !inBatch)
                            {
                                if (!ho.BE())
                                {
                                    foreach (var fileObject in sourceCollection.HBB)
                                    {
                                        var file = PPI.I(fileObject);

                                        if (hn.EB)
                                        {
                                            return;
                                        }

                                        if (itemIndex >= Items.Count)
                                        {
                                            break;
                                        }
                                        hs = INI.I(Items[itemIndex++]);
                                        hs.Z = MII.DB;
                                    }
                                    break;
                                }
                            }
                        }

                        ho = null;
                    }

                    foreach (var fileObject in sourceCollection.HBB)
                    {
                        if (hn.EB)
                        {
                            return;
                        }

                        // Stops once every item is used.
                        if (itemIndex >= Items.Count)
                        {
                            break;
                        }
                        // hs is set before CopyFile runs, so CopyFile can mark this same item as
                        // failed.
                        hs = INI.I(Items[itemIndex]);

                        // IsAsync follows the batch mode, so items copied inside a batch are
                        // flagged as asynchronous.
                        hs.IsAsync = inBatch;

                        hs.Z = MII.AB;

                        LXH sourceFile = QPI.I(fileObject);
                        LXH copiedFile = CopyFile(sourceFile, targetCollection, inBatch);

                        // Outside a batch, each successful copy counts as one completed file
                        // straight away. Files copied inside a batch are not counted here.
                        if (!inBatch && copiedFile != null)
                        {
                            AddCompleted(1, true);
                        }

                        // The counters advance even when CopyFile returned null, so later files
                        // still line up with their own items.
                        batchCount++;
                        itemIndex++;

                        if (hn.EB)
                        {
                            return;
                        }

                        // With batchSize 10, the batch is committed after the 10th, 20th and later
                        // files, and TE opens the next one. If TE returns false, the remaining
                        // files are copied outside a batch.
                        if (inBatch)
                        {
                            if (batchCount >= batchSize)
                            {
                                ho = AQK.I(batch, null, NLI.I);
                                ho.BE();
                                ho = null;
                                batchCount = 0;
                                inBatch = batch.TE();
                            }
                        }
                    }
                }
            }
            finally
            {
                // The finally block runs on cancel, on error and on normal end: an open batch is
                // dropped with UE on cancel and committed otherwise, a committed batch ending in
                // TII.DB.
                if (inBatch)
                {
                    if (hn.EB)
                    {
                        batch.UE();
                    }
                    else
                    {
                        ho = AQK.I(batch, null, NLI.I);
                        if (ho.BE())
                        {
                            HB = TII.DB;
                        }
                        ho = null;
                        batchCount = 0;
                    }
                }
                else
                    if (!hn.EB)
                {
                    // When SaveAll is set without SaveItem, the target runs one whole-library
                    // sync, and HB becomes TII.DB only if it succeeds. A null sync task counts as
                    // done, and any other flag mix ends in TII.DB directly.
                    if ((target.BB & (DHK.SaveAll | DHK.SaveItem)) == DHK.SaveAll)
                    {
                        AGK syncTask = target.AB(new SyncCompletedHandler(OnSyncCompleted), null, NLI.I);
                        if (syncTask != null)
                        {
                            ho = syncTask;
                            if (syncTask.BE())
                            {
                                HB = TII.DB;
                            }
                            ho = null;
                        }
                        else
                        {
                            HB = TII.DB;
                        }
                    }
                    else
                        HB = TII.DB;
                }

                // Any state other than TII.DB discards pending changes on the target's collection
                // list and on each collection's files. This covers a stop via hn.EB outside a
                // batch, where HB is still TII.BB.
                if (HB != TII.DB)
                {

                    target.MW.RejectChanges();

                    foreach (var collectionObject in target.MW)
                    {
                        var collection = KPI.I(collectionObject);

                        collection.HBB.RejectChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Total bytes of the listed source files, as summed by I.
        /// </summary>
        public override long BB
        {
            get
            {
                return hq;
            }
        }

        /// <summary>
        /// Bytes already on the target, as counted by Z.
        /// </summary>
        public override long CB
        {
            get
            {
                return targetSize;
            }
        }
    }
}
