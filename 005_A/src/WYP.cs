/*
 * Copies calendar data (HZN.Calendar) from hi.EL to hj.EL. DL first finishes the source's own sync
 * if it is not EIN.Completed, then loads the target and hands off to TransferItems. TransferItems
 * groups the source items by their folder's DW name and finds or creates a matching target folder
 * for each group. It then creates copies that point at that folder's NL id. Saving happens per
 * item, in committed batches inside a transaction from GUP.I, or as one bulk save of folders and
 * then items, and the three handlers at the end update progress and state as those saves finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using WMM.Device;

namespace A {
    [DesignerCategory("Code")]
    internal class WYP : KYP {
        public WYP(int index,YMP source,YMP target,NYP context) : base(index,source,target,context) {
            hm = HZN.Calendar;
        }

        protected override void I() {
            base.PL = RCR.I(JKP.I(12809),JKP.I(12848));
            base.PL = (hi.EL==null) ? 0 : hi.EL.KQ.Count;
        }

        public override void Z() {
            base.PL = FYP.Z;
            PJP loader = RCP.I(hj.EL);
            if(loader!=null) {
                SJP mode = SJP.Normal;
                if(hk.VL) {
                    mode = SJP.Full;
                }
                hl = loader.NW(mode,null,AFP.I);
                if(hl!=null) {
                    ((IAsyncTaskEvents)hl).StepChanged += new IAsyncTaskStepEventHandler(base.PL);
                    hl.VB();
                    hl = JFP.I;
                }
            }
            base.Z();
        }

        public override Boolean DL() {
            base.PL = FYP.Z;
            if(hi.EL!=null) {
                // The source must be fully synced before it is read, so an incomplete source is
                // synced here and waited on through VB.
                if(((HIN)hi.EL).SyncState!=EIN.Completed) {
                    VEP.I(JKP.I(12865));
                    hl = ((HIN)hi.EL).I(null,AFP.I);
                    hl.VB();
                    hl = JFP.I;
                }
            }
            // Cancellation is checked both before and after loading so a cancelled run never
            // starts copying.
            if(hk.BL) return false;
            PJP loader = RCP.I(hj.EL);
            if(loader!=null) {
                SJP mode;
                if(hk.VL) {
                    mode = SJP.Full;
                } else {
                    mode = SJP.Normal;
                }
                hl = loader.XW(mode,null,AFP.I);
                if(hl!=null) {
                    hl.VB();
                }
                hl = JFP.I;
            }
            base.PL = FYP.DL;
            if(hk.BL) return false;
            return TransferItems();
        }

        private Boolean TransferItems() {
            base.PL = FYP.LL;
            Boolean result = true;
            UIN flags = ((CIN)hj.EL).WL;
            Boolean useTransaction = (flags & UIN.Transaction)==UIN.Transaction;
            LRN transaction = GUP.I(hj.EL);
            // A transaction is used only when the Transaction flag is set and GUP.I returns
            // something other than ZUP.I.
            useTransaction = useTransaction && !(transaction==ZUP.I);
            Boolean saveEach = (flags & UIN.ItemCommit)==UIN.ItemCommit;
            Int32 pending = 0;
            // Without a transaction, batchSize keeps 100 but is never used, because batching needs
            // inTransaction.
            Int32 batchSize = 100;
            Boolean inTransaction = false;
            if(useTransaction) {
                batchSize = transaction.BM;
                // inTransaction follows what OM returns, so if OM returns false every save below
                // runs right away instead.
                inTransaction = transaction.OM();
            }
            try {
                Dictionary<XIP,List<JIP>> groups = new Dictionary<XIP,List<JIP>>();
                Dictionary<String,XIP> sourceFolders = new Dictionary<String,XIP>();
                foreach(XIP folder in hi.EL.FQ) {
                    // When two source folders share a DW name, only the first is kept and all
                    // items with that name go into its group.
                    if(!sourceFolders.ContainsKey(((NIP)folder).DW)) {
                        sourceFolders.Add(((NIP)folder).DW,folder);
                        groups.Add(folder,new List<JIP>());
                    }
                }
                foreach(JIP item in hi.EL.KQ) {
                    if(hk.BL || !hj.VW.VQ || !hi.VW.VQ) {
                        base.PL = FYP.BL;
                        return false;
                    }
                    DateTime start = ((MIP)item).OT;
                    DateTime end = ((MIP)item).PT;
                    // KUP.I is given the end moved one second later, and items it matches are
                    // skipped and never copied.
                    if(KUP.I(start,end.AddSeconds(1))) continue;
                    String folderName = ((MIP)item).MT;
                    if(String.IsNullOrEmpty(folderName)) {
                        // Items with no MT name take the DW of the source folder found by UQ with
                        // their RT id.
                        folderName = ((NIP)hi.EL.FQ.UQ(((MIP)item).RT)).DW;
                    }
                    // The indexer throws KeyNotFoundException if the name matches no source
                    // folder's DW.
                    groups[sourceFolders[folderName]].Add(item);
                }
                if(result) {
                    Dictionary<String,XIP> targetFolders = new Dictionary<String,XIP>();
                    foreach(XIP folder in hj.EL.FQ) {
                        if(!targetFolders.ContainsKey(((NIP)folder).DW)) {
                            targetFolders.Add(((NIP)folder).DW,folder);
                        }
                    }
                    foreach(KeyValuePair<XIP,List<JIP>> group in groups) {
                        Int32 folderId = 0;
                        XIP existing;
                        // A target folder is matched by DW name only, and its NL id is reused so
                        // no duplicate folder is made.
                        if(targetFolders.TryGetValue(((NIP)group.Key).DW,out existing)) {
                            folderId = ((XJP)existing).NL;
                        }
                        else if(group.Value.Count>0) {
                            XIP created = hj.EL.FQ.Z();
                            QRN request = RUP.I(created);
                            // When RUP.I gives no request, only DW, MV and JV are copied by hand.
                            if(request!=null) request.CQ(group.Key);
                            else {
                                ((NIP)created).DW = ((NIP)group.Key).DW;
                                ((NIP)created).MV = ((NIP)group.Key).MV;
                                ((NIP)created).JV = ((NIP)group.Key).JV;
                            }
                            if(saveEach) {
                                XJN task = ((WRN)created).LL(null,AFP.I);
                                // Inside a transaction the save task is made but not run here,
                                // since the commit writes it.
                                if(!inTransaction && task!=null) {
                                    task.VB();
                                }
                            }
                            folderId = ((XJP)created).NL;
                        }
                        foreach(JIP item in group.Value) {
                            if(hk.BL || !hj.VW.VQ || !hi.VW.VQ) {
                                base.PL = FYP.BL;
                                return false;
                            }
                            JIP copy = hj.EL.KQ.Z();
                            QRN request = RUP.I(copy);
                            if(request!=null) request.CQ(item);
                            ((MIP)copy).RT = folderId;
                            if(saveEach) {
                                hl = ((WRN)copy).LL(new SyncItemCompletedHandler(OnItemSaved),AFP.I);
                                if(!inTransaction && hl!=null) {
                                    hl.VB();
                                    hl = JFP.I;
                                }
                            }
                            if(inTransaction) pending++;
                            // For example, with batchSize 100 the transaction is committed after
                            // items 100, 200 and so on, and a new one is opened each time. A
                            // batchSize of 0 or less means a single commit in finally.
                            if(inTransaction && batchSize>0 && pending>=batchSize)
                            {
                                hl = transaction.SM(null,AFP.I);
                                hl.VB();
                                hl = JFP.I;
                                pending = 0;
                                inTransaction = transaction.OM();
                            }
                        }
                    }
                    // With a transaction in use, or with ItemCommit set, no bulk save is made,
                    // because the commit or the per-item saves have already written everything.
                    if(!useTransaction && (flags & UIN.ItemCommit)!=UIN.ItemCommit) {
                        // Folders are saved before items, so items refer to folders that are
                        // already stored.
                        hl = ((FIN)hj.EL.FQ).LL(null,AFP.I);
                        if(hl!=null) {
                            hl.VB();
                            hl = JFP.I;
                        }
                        hl = ((DRN)hj.EL.KQ).LL(new SyncCompletedHandler(OnItemsSaved),new SyncItemCompletedHandler(OnItemSaved),AFP.I);
                        if(hl != null) {
                            if (hl.VB()) {
                                base.PL = FYP.QL;
                                result = true;
                            } else {
                                base.PL = FYP.BL;
                                result = false;
                            }
                        }
                    }
                }
            } finally {
                // This also runs after the early return false on abort. The returned value stays
                // false, but a commit still happens unless hk.BL is set, in which case PM is
                // called instead.
                if(inTransaction) {
                    if(hk.BL) {
                        transaction.PM();
                    }
                    else {
                        hl = transaction.SM(new SyncCompletedHandler(OnTransactionCommitted),AFP.I);
                        if(hl!=null) {
                            if(hl.VB()) {
                                base.PL = FYP.QL;
                                result = true;
                            } else {
                                base.PL = FYP.BL;
                                result = false;
                            }
                        }
                    }
                }
            }
            return result;
        }

        void OnItemsSaved(Object sender,SyncCompletedEventArgs e) {
            if(e.Result==PRN.Success) {
                // Moves progress up to base.PL. For example, with base.PL 50 and base.SL 30, it
                // adds 20, so items the per-item handler did not count are still included.
                if(base.SL<base.PL) {
                    base.PL(base.PL-base.SL,true);
                }
            }
        }

        void OnItemSaved(Object sender,SyncItemCompletedEventArgs e) {
            if(e.Result==PRN.Success) {
                base.PL(1,true);
            }
            // Progress is raised for every finished item, whether it succeeded or not.
            base.OL(this,new ProgressChangedEventArgs(base.SL,this));
        }

        void OnTransactionCommitted(Object sender,SyncCompletedEventArgs e) {
            if(e.Result==PRN.Success) {
                base.PL = FYP.QL;
            } else {
                base.PL = FYP.BL;
                // On a failed commit, pending changes in the target folder and item tables are
                // rejected.
                EUP.I(hj.EL.FQ).RejectChanges();
                EUP.I(hj.EL.KQ).RejectChanges();
            }
        }
    }
}
