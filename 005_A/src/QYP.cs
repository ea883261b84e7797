/*
 * Copies the items of hi.KL into hj.KL for HZN.CallLog. Z loads the target through the loader from
 * RCP.I, sends its step events to PL, and then calls base.Z. DL loads the target again and creates
 * one target item per source item. Items are saved one at a time when the target's flags include
 * UIN.ItemCommit, or all at once afterwards when only UIN.Bulk is set.
 */
using System;
using System.ComponentModel;
using WMM.Device;

namespace A {
    [DesignerCategory("Code")]
    public class QYP: KYP {
        public QYP(int index,YMP source,YMP target,NYP context) : base(index,source,target,context) {
            hm = HZN.CallLog;
        }

        protected override void I() {
            base.PL = RCR.I(JKP.I(12934),JKP.I(12971));
            // The total is the source item count, or 0 when hi.KL is null.
            base.PL = (hi.KL==null) ? 0 : hi.KL.TB.Count;
        }

        public override void Z() {
            base.PL = FYP.Z;
            PJP loader = RCP.I(hj.KL);
            if(loader!=null) {
                SJP mode = SJP.Normal;
                if(hk.VL) {
                    mode = SJP.Full;
                }
                hl = loader.NW(mode,null,AFP.I);
                if(hl!=null) {
                    ((IAsyncTaskEvents)hl).StepChanged += new IAsyncTaskStepEventHandler(PL);
                    // hl holds a task only while its VB runs and is set back to JFP.I afterwards.
                    hl.VB();
                    hl = JFP.I;
                }
            }
            base.Z();
        }

        public override Boolean DL() {
            return TransferItems();
        }

        private Boolean TransferItems() {
            base.PL = FYP.Z;
            PJP loader = RCP.I(hj.KL);
            SJP mode;
            if(loader!=null) {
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
            // A cancellation seen after loading returns false before any item is copied.
            if(hk.BL) return false;
            base.PL = FYP.LL;
            Boolean saveEach = (((CIN)hj.KL.TB).WL & UIN.ItemCommit)==UIN.ItemCommit;
            YIP source = hi.KL;
            if(source!=null) foreach(FIP item in source.TB) {
                // Stops with FYP.BL on cancellation or when either side's VW.VQ is false, and
                // items created so far stay in the target.
                if(hk.BL || !hj.VW.VQ || !hi.VW.VQ) {
                    base.PL = FYP.BL;
                    return false;
                }
                // Only CM, WJ, FN and FT are copied into the new target item.
                FIP created = hj.KL.TB.Z(item.CM,item.WJ,item.FN,item.FT);
                VEP.I(JKP.I(12990));
                if(saveEach) {
                    hl = ((WRN)created).LL(null,AFP.I);
                    Boolean saved = hl.VB();
                    hl = JFP.I;
                    if(saved) {
                        PL(1,true);
                    }
                }
                base.OL(this,new ProgressChangedEventArgs(0,this));
            }
            // Both bits are kept by the mask, so Bulk alone matches and Bulk|ItemCommit does not,
            // because those items were already saved one by one.
            if((((CIN)hj.KL.TB).WL & (UIN.Bulk|UIN.ItemCommit))==UIN.Bulk) {
                XJN task = ((FIN)hj.KL.TB).LL(new SyncCompletedHandler(PL),AFP.I);
                hl = task;
				if (task != null) {
					if (task.VB()) {
						// On success the whole source count is added at once, or 0 when the source
						// is null.
						PL((source==null) ? 0 : source.TB.Count,true);
						base.PL = FYP.QL;
					}
				}
                hl = JFP.I;
            } else {
                base.PL = FYP.QL;
            }
            // Returns true even when the bulk save fails, in which case base.PL stays at FYP.LL
            // instead of reaching FYP.QL.
            return true;
        }
    }
}
