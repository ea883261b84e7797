/*
 * Copies video and music items from a source library's non-smart playlists to a target device and
 * keeps a running byte total of what is queued. I() builds one DEP entry per video or music item
 * and adds its size to hn, which LL reports. DL() first calls PrepareTarget, which runs Z() and
 * then an install-media task; it calls TransferMedia only when hk.BL is still clear afterwards.
 * TransferMedia walks each source playlist, picks or creates a target playlist, copies items one
 * at a time (optionally in batches), and then either commits or rejects the target's pending
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using WMM.Device;

namespace A
{
    [DesignerCategory("Code")]
    public partial class LEP : CYP
    {
        /// <summary>
        /// Set from the NL of the target's master playlist, whether it was found in the collection
        /// or created during a transfer.
        /// </summary>
        private object masterPlaylistKey;
        /// <summary>
        /// Sum of the sizes of target items whose DI equals 4, recomputed by Z() and exposed
        /// through WL.
        /// </summary>
        private long existingMediaSize;
        /// <summary>
        /// Keyed by the source item's NL and holding the NAP created on the target; TransferMedia
        /// may replace it with UDS.I.
        /// </summary>
        private Dictionary<object, NAP> copiedItems = new Dictionary<object, NAP>();

        public LEP(int I, YMP Z, YMP DL, NYP LL)
            : base(I, Z, DL, LL) {
            // Fixes this operation's kind as media before the base class runs it.
            hm = HZN.Media;
        }

        protected override void I() {
            PL = RCR.I(JKP.I(17256), JKP.I(17289));
            int itemCount = 0;
            // Entry indexes continue one past hc, so the first DEP gets hc + 1 and each later
            // entry the next number.
            int nextIndex = hc + 1;
            foreach (RAP playlist in hi.HL.HZ) {
                if (playlist.Category != HNP.Smart) {
                    // Smart playlists are skipped here and in TransferMedia, so both passes see
                    // the same set of playlists.
                    foreach (NAP item in playlist.IG) {
                        RKQ kind = item.WY;
                        if (kind == RKQ.Video || kind == RKQ.Music) {
                            DEP entry = new DEP(this, nextIndex++, item.DW + '.' + item.HL, hc, item);
                            // hn is added to and never reset in this method, so LL reports the
                            // total from every call so far.
                            hn += item.WW;
                            PL.Add(entry);
                            itemCount++;
                        }
                    }
                }
            }
            PL = itemCount;
        }

        public override bool DL() {
            // PrepareTarget ends by checking hk.BL, and DL checks the same flag again so that no
            // copying starts once it is set.
            PrepareTarget();
            if (hk.BL) {
                return false;
            }
            TransferMedia();
            return true;
        }

        public override void Z() {
            PL = FYP.Z;
            PJP drive = RCP.I(hj.HL);
            if (drive != null) {
                SJP action = SJP.InstallMedia;
                // The FUT variant of the install action is chosen whenever hk.VL is set;
                // PrepareTarget uses the same rule.
                if (hk.VL) {
                    action = SJP.InstallMediaFUT;
                }
                hl = drive.NW(action, null, AFP.I);
                if (hl != null) {
                    ((WMM.Device.IAsyncTaskEvents)hl).StepChanged += new WMM.Device.IAsyncTaskStepEventHandler(PL);
                    hl.VB();
                    hl = JFP.I;
                }
            }
            // Reset before summing so that repeated calls do not add to an earlier total.
            existingMediaSize = 0L;
            if (hk.VL) {
                XAP target = hj.HL;
                // A target that is not in the SYNC state is synchronised first, so that the sizes
                // summed below come from its current contents.
                if (target.SyncState != EIN.SYNC) {
                    VEP.I(JKP.I(12661));
                    hl = target.I(null, JKP.I(17302));
                    hl.VB();
                    hl = JFP.I;
                }
                foreach (RAP playlist in target.HZ) {
                    foreach (NAP item in playlist.IG) {
                        if (item.DI == (WMM.Device.MediaCategoryType)4) {
                            existingMediaSize = existingMediaSize + item.WW;
                        }
                    }
                }
            }
            PL = FYP.DL;
        }

        private void PrepareTarget() {
            // Runs Z() in full, including its size scan, before a second install task is started
            // through XW with the same action.
            Z();
            PL = FYP.Z;
            PJP drive = RCP.I(hj.HL);
            if (drive != null) {
                SJP action;
                if (hk.VL) {
                    action = SJP.InstallMediaFUT;
                } else {
                    action = SJP.InstallMedia;
                }
                hl = drive.XW(action, null, JKP.I(17302));
                if (hl != null) {
                    hl.VB();
                }
                hl = JFP.I;
            }
            // When hk.BL is set, PL stays at FYP.Z rather than moving on to FYP.DL.
            if (hk.BL) {
                return;
            }
            PL = FYP.DL;
        }

        /// <summary>
        /// Returns the first playlist whose RH matches and whose title is equal ignoring case; a
        /// null collection gives null.
        /// </summary>
        private static AJP FindPlaylist(HJP playlists, AJP wanted) {
            if (playlists != null) {
                foreach (AJP candidate in playlists) {
                    if (candidate.RH == wanted.RH) {
                        if (string.Compare(candidate.Title, wanted.Title, true) == 0) {
                            return candidate;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on the title alone, ignoring case; with duplicate titles the first one
        /// enumerated wins.
        /// </summary>
        private static AJP FindPlaylist(HJP playlists, RAP wanted) {
            if (playlists != null) {
                foreach (AJP candidate in playlists) {
                    if (string.Compare(candidate.Title, wanted.Title, true) == 0) {
                        return candidate;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Has no null guard, so categories must not be null; with no match it returns null.
        /// </summary>
        private static LAP FindCategory(QAP categories, HNP category) {
            foreach (LAP candidate in categories) {
                if (candidate.Category == category) {
                    return candidate;
                }
            }
            return null;
        }

        private NAP CopyToPlaylist(UXP item, RAP playlist, bool batched) {
            string sourcePath = item.AL;
            string targetPath = sourcePath;
            // When bit 8 of the target's TW is set, a source file that XEP.I rejects for the
            // target's JW is marked failed without anything being created.
            if (((int)hj.HL.TW & 8) == 8) {
                if (!XEP.I(hj.HL.JW, sourcePath)) {
                    hp.DL = RCR.I(JKP.I(15535), JKP.I(17317));
                    hp.Z = TYP.QL;
                    return null;
                }
            }
            targetPath = XEP.I(playlist, targetPath);
            // A null result from the creation call marks the item failed and is returned to the
            // caller; only a created copy is passed to PL for the actual transfer.
            NAP copy = playlist.IG.Z(targetPath, item.LW, item.QW, item.BW);
            if (copy != null) {
                PL(item, copy, sourcePath, targetPath, hi.HL, hj.HL, false, batched);
            } else {
                hp.Z = TYP.QL;
            }
            return copy;
        }

        /// <summary>
        /// Copies every non-smart source playlist into a matching target playlist, then commits the
        /// target's library changes in the finally block once every playlist was copied and discards
        /// them otherwise, so an early return or exception still leaves the target library settled.
        /// </summary>
        private void TransferMedia() {
            PL = FYP.LL;
            XAP source = hi.HL;
            XAP target = hj.HL;
            string targetRoot = LXP.I(hj.QW);
            string sourcePrefix = hi.QW.QA.WL;
            // Batching is wanted only when bit 4 of WL is set, and it is kept only when GUP.I
            // returns something other than ZUP.I.
            bool useBatch = ((int)target.WL & 4) == 4;
            LRN batch = ZUP.I;
            if (useBatch) {
                batch = GUP.I(target);
                useBatch = !(batch == ZUP.I);
            }
            bool sourceUsesPaths = ((int)source.TW & 1) == 1;
            bool targetUsesPaths = ((int)target.TW & 1) == 1;
            bool specialAsPlain = ((int)target.TW & 32) == 32;
            bool tracksCopies = ((int)hj.HL.TW & 16) == 16;
            if (!tracksCopies) {
                copiedItems = UDS.I;
            }
            RAP masterPlaylist = DLS.I;
            foreach (RAP playlist in target.HZ) {
                if (playlist.Category == HNP.Master) {
                    masterPlaylist = playlist;
                    masterPlaylistKey = ((RJP)playlist).NL;
                    break;
                }
            }
            bool inBatch = false;
            // 100 is the default flush size; an open batch replaces it with batch.BM.
            int batchSize = 100;
            if (useBatch) {
                batchSize = batch.BM;
                inBatch = batch.OM();
            }
            int batchCount = 0;
            // position indexes PL and moves forward once per source item, including items whose
            // type is not copied.
            int position = base.SL;
            bool specialCopied = false;
            bool finished = false;
            try {
                foreach (RAP sourcePlaylist in source.HZ) {
                    if (sourcePlaylist.Category != HNP.Smart) {
                        RAP targetPlaylist = DLS.I;
                        string title = sourcePlaylist.Title;
                        string targetTitle = title;
                        // Example: with sourcePrefix "Music\" and TL "Music\Rock", targetTitle
                        // becomes "Rock"; without a prefix, a null TL or a TL lacking the prefix,
                        // the plain Title is used.
                        if (sourceUsesPaths) {
                            targetTitle = ((ANP)sourcePlaylist).TL;
                            if (targetTitle != null) {
                                if (!string.IsNullOrEmpty(sourcePrefix)) {
                                    if (targetTitle.StartsWith(sourcePrefix)) {
                                        targetTitle = targetTitle.Remove(0, sourcePrefix.Length);
                                    } else {
                                        targetTitle = title;
                                    }
                                } else {
                                    targetTitle = title;
                                }
                            } else {
                                targetTitle = title;
                            }
                        }
                        if (targetUsesPaths) {
                            targetTitle = hj.JW.KL.I(targetRoot, targetTitle);
                            // A combined path that starts with JKP.I(17350) is discarded in favour
                            // of the source playlist's own title.
                            if (targetTitle.StartsWith(JKP.I(17350), StringComparison.CurrentCultureIgnoreCase)) {
                                targetTitle = sourcePlaylist.Title;
                            }
                        }
                        // Podcasts go to the collection's RG unless bit 32 of TW makes them plain;
                        // path-based targets are looked up by title; any other target puts
                        // everything into the master playlist.
                        if (sourcePlaylist.Category == HNP.Podcast && !specialAsPlain) {
                            targetPlaylist = target.HZ.RG;
                        } else if (targetUsesPaths) {
                            targetPlaylist = XEP.I(hj, title, targetTitle);
                        } else {
                            targetPlaylist = masterPlaylist;
                        }
                        if (targetPlaylist == null) {
                            HNP category = sourcePlaylist.Category;
                            string newTitle = targetTitle;
                            targetPlaylist = target.HZ.Z(newTitle, category);
                            // A master playlist created here becomes the destination for later
                            // playlists that fall through to masterPlaylist.
                            if (masterPlaylist == null && category == HNP.Master) {
                                masterPlaylist = targetPlaylist;
                                masterPlaylistKey = ((RJP)targetPlaylist).NL;
                            }
                        }
                        if (targetPlaylist != null) {
                            if (targetPlaylist.WY == RKQ.Device && !inBatch) {
                                hl = ((WRN)targetPlaylist).LL(null, AFP.I);
                                if (hl != null) {
                                    // A failed device task sets FYP.BL and returns; finished stays
                                    // false, so the finally block rejects every pending change.
                                    if (!hl.VB()) {
                                        PL = FYP.BL;
                                        return;
                                    }
                                }
                            }
                            hl = JFP.I;
                            foreach (NAP item in sourcePlaylist.IG) {
                                if (hk.BL) {
                                    return;
                                }
                                hp = NUP.I(PL[position]);
                                hp.Z = inBatch;
                                hp.Z = TYP.DL;
                                WMM.Device.MediaType type = item.LW;
                                switch (type) {
                                    case (WMM.Device.MediaType)0:
                                    case (WMM.Device.MediaType)4: {
                                        // Type 4 shares this branch with type 0, and type 2
                                        // reaches it through the goto when special items are
                                        // treated as plain.
                                        NAP copy = CopyToPlaylist(item, targetPlaylist, inBatch);
                                        batchCount++;
                                        if (copy != null && copiedItems != null) {
                                            try {
                                                // Dictionary.Add throws on a repeated key; the empty
                                                // catch keeps the first copy recorded for that
                                                // source item.
                                                copiedItems.Add(((RJP)item).NL, copy);
                                            } catch {
                                            }
                                        }
                                        break;
                                    }
                                    case (WMM.Device.MediaType)2: {
                                        if (!specialAsPlain) {
                                            specialCopied = true;
                                            // Special items are handed to PL(item) and flag
                                            // specialCopied, which adds a second commit on GL in
                                            // the finally block.
                                            PL(item);
                                        } else {
                                            goto case (WMM.Device.MediaType)0;
                                        }
                                        break;
                                    }
                                    default: {
                                        hp.Z = TYP.QL;
                                        break;
                                    }
                                }
                                // Outside a batch, an item whose status reads TYP.VL calls PL(1,
                                // true) straight away.
                                if (!inBatch && hp.Z == TYP.VL) {
                                    PL(1, true);
                                }
                                position++;
                                if (hk.BL) {
                                    return;
                                }
                                // Example: with batchSize 100, the 100th counted copy commits the
                                // batch through SM, resets the count and opens a new batch with
                                // OM().
                                if (inBatch && batchSize > 0 && batchCount >= batchSize) {
                                    hl = batch.SM(null, AFP.I);
                                    hl.VB();
                                    hl = JFP.I;
                                    batchCount = 0;
                                    inBatch = batch.OM();
                                }
                            }
                        }
                    }
                }
                if (tracksCopies) {
                    PL(inBatch);
                }
                finished = true;
            } finally {
                // Only after a full pass, and only when the low two bits of WL equal exactly 1, does
                // the target get an explicit sync commit; a value of 3 falls through to the batch path.
                if (finished && ((int)hj.HL.WL & 3) == 1) {
                    XJN commit = ((DRN)hj.HL).LL(new WMM.Device.SyncCompletedHandler(PL), null, AFP.I);
                    if (commit != null) {
                        hl = commit;
                        if (commit.VB()) {
                            PL = FYP.QL;
                        }
                        hl = JFP.I;
                    } else {
                        PL = FYP.QL;
                    }
                    if (specialCopied) {
                        commit = ((DRN)hj.GL).LL(null, null, AFP.I);
                        if (commit != null) {
                            commit.VB();
                        }
                    }
                } else if (finished) {
                    PL = FYP.QL;
                }
                if (inBatch) {
                    if (hk.BL) {
                        // A pending batch is dropped with PM() when hk.BL is set and otherwise
                        // committed through SM.
                        batch.PM();
                    } else {
                        hl = batch.SM(null, AFP.I);
                        hl.VB();
                        hl = JFP.I;
                    }
                }
                // Any final state other than FYP.QL, such as a cancelled pass, a failed device
                // task or a commit whose VB returned false, rejects changes to the playlist
                // collection, to each playlist's items and to LR when present.
                if (PL != FYP.QL) {
                    EUP.I(hj.HL.HZ).RejectChanges();
                    foreach (RAP playlist in hj.HL.HZ) {
                        EUP.I(playlist.IG).RejectChanges();
                    }
                    SKQ library = EUP.I(hj.HL.LR);
                    if (library != null) {
                        library.RejectChanges();
                    }
                }
            }
        }

        private UXP CopyToCategory(UXP item, LAP category, bool batched) {
            if (item != null) {
                // Zero-length items are refused with an error message before any path work.
                if (item.WW == 0L) {
                    hp.DL = RCR.I(JKP.I(15488), JKP.I(17007));
                    hp.Z = TYP.QL;
                    return null;
                }
            }
            if (hj.GL != null) {
                HIN device = hj.GL;
                if (device.SyncState != EIN.SYNC) {
                    VEP.I(JKP.I(17421));
                    hl = device.I(null, AFP.I);
                    hl.VB();
                    hl = JFP.I;
                }
            }
            string sourcePath = item.AL;
            string targetPath = sourcePath;
            // The source keeps its own path only when bit 1 of TW is set on both sides; otherwise
            // the path is rebuilt from DW and HL.
            bool targetUsesPaths = ((int)hj.GL.TW & 1) == 1;
            bool sourceUsesPaths = ((int)hi.GL.TW & 1) == 1;
            bool bothUsePaths = sourceUsesPaths && targetUsesPaths;
            if (!bothUsePaths) {
                targetPath = item.DW + JKP.I(10991) + item.HL;
            }
            bool needsConversion = !XEP.I(hj.GL.JW, sourcePath);
            if (needsConversion) {
                // Example: "a.wma" with a FormatExt of "mp3" becomes "a.mp3", since
                // Path.ChangeExtension adds the missing dot.
                targetPath = Path.ChangeExtension(targetPath, hj.GL.AW.FormatExt);
            }
            targetPath = KEN.I(targetPath, '_');
            targetPath = XEP.I(category, targetPath);
            UXP copy = category.IG.Z(targetPath, item.DI);
            if (copy != null) {
                // needsConversion is passed on so that PL can convert the file, unlike
                // CopyToPlaylist, which always passes false.
                PL(item, copy, sourcePath, targetPath, hi.GL, hj.GL, needsConversion, batched);
            } else {
                hp.Z = TYP.QL;
            }
            return copy;
        }

        public override long LL {
            get {
                return hn;
            }
        }

        public override long WL {
            get {
                // Holds only the value from the last Z() call and stays 0 when hk.VL was clear at
                // that time.
                return existingMediaSize;
            }
        }
    }
}
