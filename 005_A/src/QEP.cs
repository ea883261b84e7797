/*
 * Copies groups of items, with their attachments, from hi.TL to hj.TL and reports sizes, progress
 * and state through the base class. Z syncs both sides and measures their sizes, which LL and WL
 * return. DL runs Prepare and then CopyGroups, which walks the source groups from last to first
 * and rebuilds each group and item on the target. When the target offers a transaction, CopyGroups
 * queues saves into it and commits in batches. The completion callbacks set base.PL to FYP states
 * and reject target changes on failure, and they share lastProgress and inTransaction with the
 * progress handlers.
 */
namespace A
{
    using I;
    using IOSDevice;
    using MonoMac.Foundation;
    using PhoneX;
    using PhoneX.QB2;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using X;
    using Z;
    using Z.VL;
    using Z.Z;
    using WMM.Device;

    /// <summary>
    /// The fields below are written by CopyGroups and read by the task callbacks it registers, so
    /// their values carry over between the loop and those handlers.
    /// </summary>
    [DesignerCategory("Code")]
    public class QEP : KYP
    {
        /// <summary>
        /// Last scaled progress value reported. Both progress handlers pass only the difference
        /// from it, so the base counter grows by the real increment each time.
        /// </summary>
        private int lastProgress;
        /// <summary>
        /// While this is set after the whole-collection save, CopyGroups repeats that save and
        /// clears it before the next pass.
        /// </summary>
        private bool retrySave;
        /// <summary>
        /// Filled by Z through CalculateSize only when hk.VL is set; WL returns it.
        /// </summary>
        private long targetSize;
        /// <summary>
        /// Holds the result of the latest transaction.OM() call. While it is true, saves are
        /// created but not run with VB, and HandleSaveProgress reports nothing.
        /// </summary>
        private bool inTransaction;
        /// <summary>
        /// True only when a transaction reports a batch size of zero or less. Without a transaction
        /// batchSize stays 1, so this stays false.
        /// </summary>
        private bool reportTaskProgress;
        /// <summary>
        /// The task most recently started by BL or Z. VL calls DL on whatever it holds, and it is
        /// set back to JFP.I after each run.
        /// </summary>
        private XJN currentTask;

        public QEP(int index, YMP source, YMP target, NYP options) : base(index, source, target, options)
        {
            this.hm = HZN.WW;
        }

        protected override void I()
        {
            base.PL = RCR.I(JKP.I(0x4452), JKP.I(0x446F));
            // When hi.TL is null, zero is assigned.
            base.PL = (this.hi.TL != null) ? this.hi.TL.UR : 0;
        }

        public override void BL()
        {
            // If there is no PJP for hj.TL, nothing is started.
            PJP pjp = RCP.I(this.hj.TL);
            if (pjp != null)
            {
                this.currentTask = pjp.NW(SJP.PL, null, AFP.I);
                if (this.currentTask != null)
                {
                    // The handler is attached before VB runs the task, so the base class receives
                    // the task's step events.
                    this.currentTask.StepChanged += new WMM.Device.IAsyncTaskStepEventHandler(base.PL);
                    this.currentTask.VB();
                    this.currentTask = JFP.I;
                }
            }
        }

        /// <summary>
        /// This short-circuits, so CopyGroups runs only when Prepare returns true and hk.BL is
        /// still false. Prepare returns false only when hk.BL is already set before the source
        /// sync.
        /// </summary>
        public override bool DL() =>
            ((this.Prepare() && !this.hk.BL) && this.CopyGroups());

        public override void VL()
        {
            // The base class is handled first, and then the current task, if there is one, gets
            // DL.
            base.VL();
            if (this.currentTask != null)
            {
                this.currentTask.DL();
            }
        }

        public override void Z()
        {
            // FYP.Z marks the start of preparation, and FYP.DL at the end marks it done. The end
            // state is reached only if hk.BL stays false.
            base.PL = FYP.Z;
            PJP pjp = RCP.I(this.hj.TL);
            if (pjp != null)
            {
                // When hk.VL is set the mode is SJP.SL, otherwise SJP.KL. Prepare chooses its mode
                // the same way.
                SJP syncMode = !this.hk.VL ? SJP.KL : SJP.SL;
                this.currentTask = pjp.NW(syncMode, null, AFP.I);
                if (this.currentTask != null)
                {
                    this.currentTask.StepChanged += new WMM.Device.IAsyncTaskStepEventHandler(base.PL);
                    this.currentTask.VB();
                    this.currentTask = JFP.I;
                }
            }
            if (!this.hk.BL && (this.hi.TL != null))
            {
                // Only a source collection whose SyncState is not EIN.DL is refreshed here.
                if (this.hi.TL.OG.SyncState != EIN.DL)
                {
                    if (this.hk.BL)
                    {
                        return;
                    }
                    XTP xtp = NLS.I(this.hi.TL.OG);
                    if (xtp != null)
                    {
                        // The storage task runs only when RM.WL is set or RM.Z is zero. Otherwise
                        // the source collection is left as it is.
                        if ((xtp.RM.WL || (xtp.RM.Z == 0)))
                        {
                            this.currentTask = xtp.MM(null, AFP.I);
                            if (this.currentTask != null)
                            {
                                // This cast expects the task returned by MM to be an NJN, since
                                // progress is read through its UB event.
                                NJN ojn = (NJN) this.currentTask;
                                ojn.UB += new System.ComponentModel.ProgressChangedEventHandler(base.PL);
                                this.currentTask.VB();
                            }
                            this.currentTask = JFP.I;
                        }
                    }
                    else
                    {
                        VEP.I(JKP.I(0x448A));
                        this.currentTask = this.hi.TL.OG.I(null, AFP.I);
                        NJN njn2 = (NJN) this.currentTask;
                        njn2.UB += new System.ComponentModel.ProgressChangedEventHandler(base.PL);
                        this.currentTask.VB();
                        this.currentTask = JFP.I;
                    }
                }
            }
            if (!this.hk.BL)
            {
                // The source size goes into hn, which LL returns.
                this.CalculateSize(this.hi, ref this.hn);
                if (this.hk.VL)
                {
                    // The target's storage is refreshed first unless its PH is HOB.DL, so that the
                    // size read next reflects it.
                    if (this.hj.VW.DB.PH != HOB.DL)
                    {
                        XTP xtp2 = NLS.I(this.hj.TL.OG);
                        if ((xtp2 != null) && (xtp2.RM.WL || (xtp2.RM.Z == 0)))
                        {
                            this.currentTask = xtp2.MM(null, AFP.I);
                            if (this.currentTask != null)
                            {
                                NJN njn3 = (NJN) this.currentTask;
                                njn3.UB += new System.ComponentModel.ProgressChangedEventHandler(base.PL);
                                this.currentTask.StepChanged += new WMM.Device.IAsyncTaskStepEventHandler(base.PL);
                                this.currentTask.VB();
                            }
                            this.currentTask = JFP.I;
                        }
                    }
                    this.CalculateSize(this.hj, ref this.targetSize);
                }
                base.PL = FYP.DL;
            }
        }

        public override long LL
        {
            get => 
                this.hn;
        }

        /// <summary>
        /// Sets total to a byte count for device. It prefers the storage figure RM.I and falls back
        /// to summing attachment sizes, and it swallows every exception, so on failure total keeps
        /// whatever was added so far.
        /// </summary>
        private void CalculateSize(YMP device, ref long total)
        {
            try
            {
                // total is cleared first, so a ref value passed in never adds to the result.
                total = 0L;
                XTP storage = NLS.I(device.TL.OG);
                if (storage != null)
                {
                    // Storage info whose RM.WL is set is ignored, which leads to the fallback
                    // below.
                    if (!storage.RM.WL)
                    {
                        total += storage.RM.I;
                    }
                }
                // The fallback runs when there is no storage info, when it is ignored, or when
                // RM.I is zero.
                if (total == 0L)
                {
                    // The walk locks the collection's SyncRoot so its groups are read under that
                    // lock.
                    lock (device.TL.OG.SyncRoot)
                    {
                        foreach (FAP group in device.TL.OG)
                        {
                            try
                            {
                                foreach (DTP item in group.IG)
                                {
                                    if (item.XG != null)
                                    {
                                        if (item.XG.Count > 0)
                                        {
                                            try
                                            {
                                                foreach (WTP attachment in item.XG)
                                                {
                                                    // For example, attachments of WW 100 and 250 add
                                                    // 350. An attachment that is not an FXP throws
                                                    // inside the inner try, which skips the rest of that
                                                    // item's attachments but keeps what was added.
                                                    total += ((FXP) attachment).WW;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Brings the source collection up to date when its SyncState is not EIN.DL, then runs the
        /// XW task on the target's PJP. It returns false only if hk.BL is set before the source
        /// sync; in every other case it returns true, whatever the tasks report.
        /// </summary>
        private bool Prepare()
        {
            bool flag = true;
            if (this.hi.TL != null)
            {
                if (this.hi.TL.OG.SyncState != EIN.DL)
                {
                    if (this.hk.BL)
                    {
                        return false;
                    }
                    base.PL = FYP.Z;
                    VEP.I(JKP.I(0x448A));
                    this.currentTask = this.hi.TL.OG.I(null, AFP.I);
                    NJN njn2 = (NJN) this.currentTask;
                    njn2.UB += new System.ComponentModel.ProgressChangedEventHandler(base.PL);
                    this.currentTask.VB();
                    this.currentTask = JFP.I;
                    base.PL = FYP.DL;
                }
            }
            PJP pjp = RCP.I(this.hj.TL);
            if (pjp != null)
            {
                SJP syncMode = !this.hk.VL ? SJP.KL : SJP.SL;
                // The target task is kept in hl while it runs and is then reset to JFP.I.
                this.hl = pjp.XW(syncMode, null, AFP.I);
                if (this.hl != null)
                {
                    NJN njn3 = (NJN) this.hl;
                    njn3.UB += new System.ComponentModel.ProgressChangedEventHandler(base.PL);
                    this.hl.StepChanged += new WMM.Device.IAsyncTaskStepEventHandler(base.PL);
                    this.hl.VB();
                }
                this.hl = JFP.I;
            }
            base.PL = FYP.DL;
            return flag;
        }

        /// <summary>
        /// Recreates every source group and item on the target and saves them either one by one or
        /// through a transaction in batches. It returns false as soon as hk.BL is seen, and true or
        /// the whole-collection save result otherwise. The finally block commits or rolls back an
        /// open transaction on every exit, early returns included.
        /// </summary>
        private bool CopyGroups()
        {
            bool flag = true;
            int itemCount = 0;
            base.PL = FYP.LL;
            ZAP source = this.hi.TL;
            ZAP target = this.hj.TL;
            KAP targetGroups = this.hj.TL.OG;
            // A placeholder item is added to each new group only when the target's AW.PH is
            // HOB.QL.
            bool addPlaceholder = this.hj.AW.PH == HOB.QL;
            // A source whose AW.PH is HOB.OL has its SL visibility turned into VL on the target.
            bool sourceIsOL = this.hi.AW.PH == HOB.OL;
            UIN capabilities = target.OG.WL;
            // The UIN.QL flag means the target saves each group and item separately. The UIN.OL
            // flag means it can offer a transaction.
            bool saveEachItem = (capabilities & UIN.QL) == UIN.QL;
            bool useTransaction = (capabilities & UIN.OL) == UIN.OL;
            bool warned = false;
            LRN transaction = ZUP.I;
            if (useTransaction)
            {
                transaction = GUP.I(target);
                // ZUP.I means no transaction, so getting it back from GUP turns transactional mode
                // off.
                useTransaction = transaction != ZUP.I;
            }
            int batchSize = 1;
            if (useTransaction)
            {
                // OM opens the transaction and tells whether it is active. BM sets how many
                // pending saves may build up before a commit.
                this.inTransaction = transaction.OM();
                batchSize = transaction.BM;
            }
            int pendingCount = 0;
            this.reportTaskProgress = batchSize <= 0;
            try
            {
                // Source groups are visited from the last index down to zero.
                for (int index = source.OG.Count - 1; index >= 0; index--)
                {
                    if (this.hk.BL)
                    {
                        return false;
                    }
                    FAP sourceGroup = source.OG[index];
                    // An unsynced source group's items are loaded before they are read.
                    if (sourceGroup.IG.SyncState != EIN.DL)
                    {
                        VEP.I(JKP.I(0x44ED));
                        this.hl = sourceGroup.IG.I(null, AFP.I);
                        this.hl.VB();
                        this.hl = JFP.I;
                    }
                    if (this.hk.BL)
                    {
                        return false;
                    }
                    string[] accounts = sourceGroup.MJ;
                    string[] targetAccounts;
                    // For example, a null array, an empty array or an empty first account all give
                    // the single default account, while ["a","b"] is passed on unchanged.
                    if ((accounts == null) || (accounts.Length == 0) || string.IsNullOrEmpty(accounts[0]))
                    {
                        targetAccounts = new string[] { JKP.I(0x453C) };
                    }
                    else
                    {
                        targetAccounts = accounts;
                    }
                    FAP targetGroup = targetGroups.Z(sourceGroup.NL, targetAccounts, sourceGroup.WJ);
                    if ((capabilities & UIN.QL) == UIN.QL)
                    {
                        this.hl = targetGroup.LL(null, AFP.I);
                        // Inside a transaction the save is only created, so it goes into the open
                        // transaction instead of running now.
                        if (!this.inTransaction)
                        {
                            this.hl.VB();
                        }
                        this.hl = JFP.I;
                    }
                    // pendingCount counts the group and each item as one pending change each.
                    pendingCount++;
                    foreach (DTP sourceItem in sourceGroup.IG)
                    {
                        if (this.hk.BL)
                        {
                            return false;
                        }
                        string account = sourceItem.CM;
                        if (string.IsNullOrEmpty(account))
                        {
                            // If the source group has no accounts, the item's own empty account is
                            // kept.
                            account = ((accounts == null) || (accounts.Length <= 0)) ? sourceItem.CM : accounts[0];
                        }
                        itemCount++;
                        DTP targetItem = targetGroup.IG.Z(sourceItem.LJ, account, sourceItem.DJ);
                        VTP visibility = sourceItem.QJ;
                        // Only the SL value is mapped; any other visibility is copied as it is.
                        if (sourceIsOL && (visibility == VTP.SL))
                        {
                            visibility = VTP.VL;
                        }
                        targetItem.QJ = visibility;
                        targetItem.PJ = sourceItem.PJ;
                        targetItem.WJ = sourceItem.WJ;
                        targetItem.UM = sourceItem.UM;
                        // Target attachments are created before the item is saved, but their
                        // contents are copied only after the saving below.
                        Dictionary<WTP, WTP> attachments = this.CreateAttachments(sourceItem, targetItem, this.inTransaction);
                        pendingCount++;
                        if (saveEachItem)
                        {
                            VEP.I(JKP.I(0x4547));
                            this.hl = targetItem.LL(null, AFP.I);
                            if (!this.inTransaction)
                            {
                                // A failed save warns only once per run, and only for items of
                                // kind LTP.PL. Errors from showing the warning are ignored.
                                if (!this.hl.VB() && !warned)
                                {
                                    try
                                    {
                                        if (sourceItem.LJ == LTP.PL)
                                        {
                                            warned = true;
                                            OEP.LL(JKP.I(0x4590), JKP.I(0x4590));
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            // Progress moves by one step for each saved item.
                            base.PL(1, true);
                            base.OL(this, new ProgressChangedEventArgs(base.SL, this));
                            this.hl = JFP.I;
                        }
                        if (attachments != null)
                        {
                            if (attachments.Count > 0)
                            {
                                // Before attachment contents are copied, the pending batch is
                                // committed and a new transaction is opened, so the item exists on
                                // the target first.
                                if ((this.inTransaction && (pendingCount > 0)) && (batchSize > 0))
                                {
                                    this.hl = transaction.SM(new WMM.Device.SyncCompletedHandler(this.OnBatchCommitted), AFP.I);
                                    if (this.hl != null)
                                    {
                                        this.hl.VB();
                                    }
                                    this.hl = JFP.I;
                                    pendingCount = 0;
                                    this.inTransaction = transaction.OM();
                                }
                                this.CopyAttachments(sourceItem, targetItem, this.inTransaction, attachments);
                            }
                        }
                        // With batchSize 10, a commit happens when pendingCount reaches 12. Each
                        // commit resets the count to zero and opens the next transaction.
                        if (((this.inTransaction && (batchSize > 0)) && (pendingCount >= (batchSize + 2))))
                        {
                            this.hl = transaction.SM(new WMM.Device.SyncCompletedHandler(this.OnBatchCommitted), AFP.I);
                            if (this.hl != null)
                            {
                                this.hl.VB();
                            }
                            this.hl = JFP.I;
                            pendingCount = 0;
                            this.inTransaction = transaction.OM();
                        }
                    }
                    // A placeholder is added only when the target's VW.NQ is not GUQ.VL and the
                    // new group's WY is not RKQ.PL.
                    if (addPlaceholder && (this.hj.VW.NQ != GUQ.VL))
                    {
                        if (targetGroup.WY != RKQ.PL)
                        {
                            string placeholderAccount = ((accounts != null) && (accounts.Length > 0)) ? accounts[0] : string.Empty;
                            DTP placeholder = targetGroup.IG.Z(LTP.KL, placeholderAccount, JKP.I(0x45AF));
                            this.hl = placeholder.LL(null, AFP.I);
                            if (!this.inTransaction)
                            {
                                this.hl.VB();
                            }
                            this.hl = JFP.I;
                            pendingCount++;
                            // The placeholder is saved, changed by FG, and saved again, so it
                            // counts as two pending changes.
                            placeholder.FG();
                            this.hl = placeholder.LL(null, AFP.I);
                            if (this.hl != null)
                            {
                                if (!this.inTransaction)
                                {
                                    this.hl.VB();
                                }
                                this.hl = JFP.I;
                            }
                            pendingCount++;
                            // Unlike the item path, this commit happens once pendingCount reaches
                            // batchSize itself, without the +2.
                            if ((this.inTransaction && (batchSize > 0)) && (pendingCount >= batchSize))
                            {
                                this.hl = transaction.SM(new WMM.Device.SyncCompletedHandler(this.OnBatchCommitted), AFP.I);
                                if (this.hl != null)
                                {
                                    this.hl.VB();
                                }
                                this.hl = JFP.I;
                                pendingCount = 0;
                                this.inTransaction = transaction.OM();
                            }
                        }
                    }
                }
                // The collection is saved as a whole only when UIN.PL is set and UIN.QL is not.
                // Inside a transaction the save is created but not run here, and flag keeps its
                // value.
                if ((capabilities & (UIN.PL | UIN.QL)) == UIN.PL)
                {
                    while (true)
                    {
                        VEP.I(JKP.I(0x4547));
                        this.hl = this.hj.TL.OG.LL(new WMM.Device.SyncCompletedHandler(this.OnSaveCompleted), AFP.I);
                        this.hl.StepChanged += new WMM.Device.IAsyncTaskStepEventHandler(this.OnSaveStepChanged);
                        if (!this.inTransaction)
                        {
                            NJN njn = (NJN) this.hl;
                            njn.UB += new System.ComponentModel.ProgressChangedEventHandler(this.OnSaveProgressChanged);
                            flag = this.hl.VB();
                            this.hl = JFP.I;
                        }
                        // retrySave is read after the save has run, so a handler that sets it
                        // causes one more pass.
                        if (!this.retrySave)
                        {
                            break;
                        }
                        this.retrySave = false;
                    }
                }
            }
            finally
            {
                // This runs on every exit from the try, early returns included. When hk.BL is set
                // the transaction is dropped with PM and the target's changes are rejected;
                // otherwise the final commit runs.
                if (this.inTransaction)
                {
                    if (this.hk.BL)
                    {
                        transaction.PM();
                        EUP.I(this.hj.TL.OG).RejectChanges();
                    }
                    else
                    {
                        this.hl = transaction.SM(new WMM.Device.SyncCompletedHandler(this.OnFinalCommitCompleted), AFP.I);
                        NJN njn2 = (NJN) this.hl;
                        njn2.UB += new System.ComponentModel.ProgressChangedEventHandler(this.OnTaskProgressChanged);
                        this.hl.VB();
                        this.hl = JFP.I;
                    }
                }
            }
            // A failure that a callback recorded as FYP.BL is kept; any other state becomes
            // FYP.QL. Early returns skip this step.
            if (base.PL != FYP.BL)
            {
                base.PL = FYP.QL;
            }
            return flag;
        }

        /// <summary>
        /// Any result other than PRN.WW marks the job as FYP.BL and rejects the target collection's
        /// changes.
        /// </summary>
        private void OnBatchCommitted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            if (e.Result != PRN.WW)
            {
                base.PL = FYP.BL;
                EUP.I(this.hj.TL.OG).RejectChanges();
            }
        }

        /// <summary>
        /// Success sets FYP.QL. Any other result sets FYP.BL and rejects the target's changes.
        /// </summary>
        private void OnFinalCommitCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            if (e.Result == PRN.WW)
            {
                base.PL = FYP.QL;
            }
            else
            {
                base.PL = FYP.BL;
                EUP.I(this.hj.TL.OG).RejectChanges();
            }
        }

        /// <summary>
        /// Reports progress only when reportTaskProgress is set. It scales the base total by the
        /// task's percentage and passes on only the gain since lastProgress.
        /// </summary>
        private void OnTaskProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.reportTaskProgress)
            {
                // For example, a base PL of 200 at 30 percent gives 60. With lastProgress at 40,
                // the base is advanced by 20.
                int num = (base.PL * e.ProgressPercentage) / 100;
                base.PL(num - this.lastProgress, true);
                this.lastProgress = num;
                base.OL(this, new ProgressChangedEventArgs(base.SL, this));
            }
        }

        private void OnSaveCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            // A PRN.DL result with a non-zero ErrorCode is handed to OnSaveFailed on the main
            // thread through InvokeOnMainThread. Success sets FYP.QL only outside a transaction.
            if ((e.Result == PRN.DL) && (e.ErrorCode != 0))
            {
                base.InvokeOnMainThread(new NSAction(() => this.OnSaveFailed(sender, e)));
                return;
            }
            if ((e.Result == PRN.WW) && !this.inTransaction)
            {
                base.PL = FYP.QL;
            }
        }

        private void OnSaveFailed(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            if (e.Result == PRN.DL)
            {
                base.PL = FYP.BL;
                // The extra base call with hj.VW.DB.VQ happens only when XLS.I returns something
                // for the error.
                if (XLS.I(e.Error) != null)
                {
                    base.PL(FZN.VL, this.hj.VW.DB.VQ);
                }
            }
        }

        private void OnSaveStepChanged(object sender, NAN e)
        {
            this.HandleSaveStep(sender, e);
        }

        /// <summary>
        /// Only the step whose name matches the one fixed string changes hk.OL. A JJN.I status sets
        /// a message, and any other status clears it.
        /// </summary>
        private void HandleSaveStep(object sender, NAN e)
        {
            string stepName = e.Name;
            if (stepName == JKP.I(0x45CA))
            {
                if (e.Status == JJN.I)
                {
                    this.hk.OL = RCR.I(JKP.I(0x45D7), JKP.I(0x460E));
                }
                else
                {
                    this.hk.OL = string.Empty;
                }
            }
        }

        private void OnSaveProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.HandleSaveProgress(sender, e);
        }

        /// <summary>
        /// Uses the same scaling as OnTaskProgressChanged and shares lastProgress with it, but
        /// stays silent while inTransaction is true.
        /// </summary>
        private void HandleSaveProgress(object sender, ProgressChangedEventArgs e)
        {
            if (!this.inTransaction)
            {
                int num = (base.PL * e.ProgressPercentage) / 100;
                base.PL(num - this.lastProgress, true);
                this.lastProgress = num;
                base.OL(this, new ProgressChangedEventArgs(base.SL, this));
            }
        }

        public override long WL
        {
            get => 
                this.targetSize;
        }

        /// <summary>
        /// Creates a target attachment for each source attachment and returns a map from source to
        /// copy for the ones whose contents still need copying. It returns null when the item has
        /// none. A failure on one attachment is logged, and the loop goes on with the next.
        /// </summary>
        private Dictionary<WTP, WTP> CreateAttachments(DTP sourceItem, DTP targetItem, bool transactional)
        {
            if (((sourceItem.XG == null) || (sourceItem.XG.Count == 0)))
            {
                return null;
            }
            Dictionary<WTP, WTP> dictionary = new Dictionary<WTP, WTP>();
            foreach (WTP attachment in sourceItem.XG)
            {
                try
                {
                    // Attachments whose ZL equals this fixed value are skipped entirely.
                    if (string.Equals(attachment.ZL, JKP.I(0x46AC)))
                    {
                        continue;
                    }
                    string fileName = attachment.AL;
                    // A name without an extension gets one derived from ZL by YKN.DL. A name that
                    // already has one, or an empty name, is kept as it is.
                    if (!string.IsNullOrEmpty(fileName) && string.IsNullOrEmpty(Path.GetExtension(fileName)))
                    {
                        string ext = YKN.DL(attachment.ZL);
                        if (!string.IsNullOrEmpty(ext))
                        {
                            fileName = NFP.I(fileName, JKP.I(0x2AEF), ext);
                        }
                    }
                    string name = KEN.I(fileName, ' ');
                    WTP copy;
                    // Copies with an empty name or of MediaType.Contacts are created but left out
                    // of the map, so their contents are not copied later.
                    if (string.IsNullOrEmpty(name) || (((FXP) attachment).LW == MediaType.Contacts))
                    {
                        copy = targetItem.XG.Z(((FXP) attachment).DW, name, attachment.ZL, ((FXP) attachment).LW);
                    }
                    else
                    {
                        copy = targetItem.XG.Z(((FXP) attachment).DW, name, attachment.ZL, ((FXP) attachment).LW);
                        dictionary.Add(attachment, copy);
                    }
                    // When RUP returns a QRN for the copy, CQ is applied to it with the source
                    // attachment.
                    QRN qrn = RUP.I(copy);
                    if (qrn != null)
                    {
                        qrn.CQ(attachment);
                    }
                }
                catch (Exception exception)
                {
                    JKN.Z(JKP.I(0x46CD), exception);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Copies each mapped attachment's contents. A copy that fails is removed from the target
        /// item.
        /// </summary>
        protected void CopyAttachments(DTP sourceItem, DTP targetItem, bool transactional, Dictionary<WTP, WTP> attachments)
        {
            bool flag = true;
            if (attachments != null)
            {
                foreach (KeyValuePair<WTP, WTP> pair in attachments)
                {
                    WTP key = pair.Key;
                    WTP copy = pair.Value;
                    flag = this.CopyAttachment(key, copy, transactional);
                    if (!flag)
                    {
                        targetItem.XG.UI(copy);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without copying when hk.SL is not set, so CopyAttachments then removes the
        /// target copy. It also returns false when hk.BL is set or an exception is thrown, and
        /// otherwise returns the result of the copy task's VB.
        /// </summary>
        protected bool CopyAttachment(CXP source, CXP target, bool transactional)
        {
            if (!this.hk.SL)
            {
                return false;
            }
            Stream stream = SLS.I;
            try
            {
                QRN qrn = RUP.I(target);
                if (qrn != null)
                {
                    qrn.CQ(source);
                }
                if (this.hk.BL)
                {
                    return false;
                }
                KSP ksp = new KSP(source, false);
                // The stream travels as the task's user state so that OnAttachmentCopied can close
                // it.
                this.hl = target.KL(ksp, new WMM.Device.SyncCompletedHandler(this.OnAttachmentCopied), stream);
                bool flag = this.hl.VB();
                return flag;
            }
            catch (Exception exception)
            {
                JKN.Z(JKP.I(0x470A), exception);
                return false;
            }
        }

        /// <summary>
        /// Closes the stream that CopyAttachment passed as UserState, if it is a Stream.
        /// </summary>
        private void OnAttachmentCopied(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            Stream stream = e.UserState as Stream;
            if (stream != null)
            {
                stream.Close();
            }
        }
    }
}
