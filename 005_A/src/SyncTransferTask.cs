/*
 * Runs one sync from a source to a target and reports its progress and outcome. When backupFirst
 * is set, PrepareSource first gets a file, either by reusing a path from the source or by running
 * an operation that writes one, and then extracts it. Transfer wraps either that file or the
 * source itself as a sync source and starts the target's sync operation, which reports back
 * through OnSyncCompleted. totalSteps and finishedSteps are shared by PrepareSource, Transfer and
 * both progress handlers to turn each sub-operation's percentage into one overall figure. In async
 * mode the sync source stays in syncSource until completion or abort calls ReleaseSource.
 */
using A;
using MonoMac.Foundation;
using System;
using System.ComponentModel;
using System.IO;
namespace A {
	public partial class SyncTransferTask : TransferTask
	{
		/// <summary>
		/// Transfer resets these to 0 and 1, PrepareSource adds one or two steps when backupFirst
		/// is set, and each finished sub-operation increments finishedSteps.
		/// </summary>
		internal int totalSteps;
		internal int finishedSteps;
		private KDN syncSource;
		public SyncTransferTask (TransferJob job, int id, string name, int category, object tag) : base(job, id, name, category, tag)
		{
		}
		/// <summary>
		/// Returns false only when the EL operation's VB call fails. A failed extraction still
		/// returns true, with backupFile set to the unextracted path. backupFile stays null when
		/// backupFirst is false, which makes Transfer sync from the source directly.
		/// </summary>
		private bool PrepareSource (NYP owner, YMP sourceDevice, CXP source, string backupName, XNP backupOptions, XNP extractOptions, bool backupFirst, out string backupFile)
		{
			backupFile = null;
			bool result;
			if (backupFirst) {
				string text = System.String.@Empty;
				this.totalSteps++;
				// When source.JL is QNP.WL, an existing file at source.TL is reused and only the
				// extraction step is counted. Otherwise a second step covers writing the file
				// first.
				if (source.JL == QNP.WL) {
					string tl = source.TL;
					if (!System.String.IsNullOrEmpty(tl) && File.Exists(tl)) {
						text = tl;
					}
				} else {
					this.totalSteps++;
					text = XEP.pw(owner.LL, backupName);
					// Stored in this.operation so that Cancel, which calls DL on the current
					// operation, can reach it while VB runs.
					this.operation = source.EL(HDN.BW(text), null, AFP.I);
					((NJN)this.operation).UB += new ProgressChangedEventHandler(this.OnBackupProgress);
					if ((!this.operation.VB())) {
						this.operation = JFP.I;
						base.State = TYP.QL;
						base.Message = RCR.I(JKP.I(15488), JKP.I(17007));
						result = false;
						return result;
					}
					// Each sub-operation is replaced by JFP.I once it ends, so a later Cancel no
					// longer targets it.
					this.operation = JFP.I;
					this.finishedSteps++;
				}
				base.State = TYP.LL;
				TNS tNS = SyncTransferTask.Z(source, text, extractOptions);
				((KMN)tNS).UB += new ProgressChangedEventHandler(this.OnBackupProgress);
				this.operation = tNS;
				if ((((KMN)tNS).VB())) {
					this.finishedSteps++;
					backupFile = tNS.YV;
				} else {
					backupFile = text;
					this.operation = JFP.I;
					result = true;
					return result;
				}
				this.operation = JFP.I;
			}
			result = true;
			return result;
		}
		public bool Transfer (NYP owner, YMP sourceDevice, YMP targetDevice, CXP source, CXP target, string backupName, string targetName, XNP backupOptions, XNP extractOptions, bool backupFirst, bool isAsync)
		{
			if (((owner != null && !owner.SL))) {
				Console.WriteLine(JKP.I(17030));
				VEP.I(string.Format(JKP.I(17030), BFP.I(0)));
				base.State = TYP.QL;
				return false;
			}
			KDN kDN = KDS.I;
			try {
				base.State = TYP.DL;
				QRN dispatcher = RUP.I(target);
				if ((dispatcher != null)) {
					dispatcher.CQ(source);
				}
				this.finishedSteps = 0;
				this.totalSteps = 1;
				string text;
				if ((!this.PrepareSource(owner, sourceDevice, source, backupName, backupOptions, extractOptions, backupFirst, out text))) {
					return false;
				}
				// A prepared file that exists on disk is used first; otherwise a KSP over the
				// source itself becomes the sync source.
				if ((text != null && !System.String.IsNullOrEmpty(text) && File.Exists(text))) {
					kDN = new XDN(text);
				} else {
					kDN = new KSP(source, false);
				}
				// Checked after the possibly long preparation, so the target's sync is not started
				// once owner.BL is set; false is returned in both modes.
				if ((owner.BL)) {
					if (isAsync) {
						// Kept and marked cancelled, so that finally releases it.
						this.syncSource = kDN;
						base.State = TYP.BL;
					}
					return false;
				}
				if ((kDN != null)) {
					if (isAsync) {
						this.syncSource = kDN;
					}
					// KL starts the sync with OnSyncCompleted as its completion callback. In async
					// mode Transfer returns right after this, leaving the operation running.
					this.operation = target.KL(kDN, new WMM.Device.SyncCompletedHandler(this.OnSyncCompleted), AFP.I);
					if ((this.operation != null)) {
						((NJN)this.operation).UB += new ProgressChangedEventHandler(this.OnTransferProgress);
					}
					// In sync mode VB is called here. The method's result then depends on State
					// being TYP.VL, which only HandleSyncCompleted sets in this class.
					if ((!isAsync)) {
						if ((this.operation != null)) {
							this.operation.VB();
						}
						this.finishedSteps++;
						this.operation = JFP.I;
					}
				} else {
					this.ReleaseSource();
					base.State = TYP.QL;
					base.Message = RCR.I(JKP.I(15488), JKP.I(17007));
				}
			}
			catch (Exception ex) {
				base.State = TYP.QL;
				base.Message = ex.Message;
				JKN.Z(JKP.I(17111), ex);
			}
			finally {
				// In sync mode the source goes to IDN.I here and target.KG is called unless State
				// is TYP.VL. In async mode cleanup happens here only for TYP.QL or TYP.BL;
				// otherwise it is left to OnSyncCompleted.
				if ((!isAsync)) {
					if ((kDN != null)) {
						IDN.I(kDN);
					}
					if (base.State != TYP.VL) {
						((IKQ)target).KG();
					}
				} else {
					if ((base.State == TYP.QL || base.State == TYP.BL)) {
						((IKQ)target).KG();
						this.OnAborted();
						this.ReleaseSource();
					}
				}
			}
			// Sync mode succeeds only at TYP.VL. Async mode succeeds when the sync was started and
			// the state is neither TYP.QL nor TYP.BL.
			if ((!isAsync)) {
				return (base.State == TYP.VL);
			}
			return base.State != TYP.QL && base.State != TYP.BL;
		}
		public void OnBackupProgress (object sender, ProgressChangedEventArgs e)
		{
			// Example: with totalSteps 3 and finishedSteps 1, a sub-operation at 50 percent gives
			// (100 + 50) / 3 = 50 overall; integer division rounds down.
			int num = (this.finishedSteps * 100 + e.ProgressPercentage) / this.totalSteps;
			this.ReportProgress(this, new ProgressChangedEventArgs(num, this));
		}
		protected void OnTransferProgress (object sender, ProgressChangedEventArgs e)
		{
			// For async tasks, the first transfer progress moves the state to TYP.WL, which raises
			// StateChanged once.
			if ((base.IsAsync)) {
				base.State = TYP.WL;
			}
			int num = (this.finishedSteps * 100 + e.ProgressPercentage) / this.totalSteps;
			this.ReportProgress(this, new ProgressChangedEventArgs(num, this));
		}
		public override void Cancel ()
		{
			base.Cancel();
		}
		internal void OnSyncCompleted (object sender, WMM.Device.SyncCompletedEventArgs e)
		{
			// The source is released on the callback's own thread, and only the state handling is
			// moved to the main thread.
			this.ReleaseSource();
			this.RunOnMainThread(delegate {
				this.HandleSyncCompleted(sender, e);
			});
		}
		private void HandleSyncCompleted (object sender, WMM.Device.SyncCompletedEventArgs e)
		{
			switch (e.Result) {
			case PRN.Z:
				this.ReportProgress(this, new ProgressChangedEventArgs(100, this));
				base.State = TYP.VL;
				break;
			case PRN.WL:
				base.State = TYP.BL;
				break;
			case PRN.DL:
			case PRN.LL:
			default:
				base.State = TYP.QL;
				base.Message = ((WMM.Device.AsyncTaskCompletedEventArgs)e).ErrorText;
				Console.WriteLine(JKP.I(17154) + ((WMM.Device.AsyncTaskCompletedEventArgs)e).ErrorText + JKP.I(17221) + ((WMM.Device.AsyncTaskCompletedEventArgs)e).ErrorCode);
				break;
			}
			if ((e.Result != PRN.Z)) {
				FDS.I(base.Tag).KG();
			}
			// Async tasks report one completed item to the job here, since Transfer returned
			// before the sync ended.
			if ((base.IsAsync)) {
				base.AddCompleted(1);
			}
		}
		private void OnAborted ()
		{
		}
		/// <summary>
		/// Called from Transfer's finally block, from its null-source branch and from
		/// OnSyncCompleted; syncSource is reset to KDS.I only after a dispose.
		/// </summary>
		private void ReleaseSource ()
		{
			IDisposable disposable = WUP.I(this.syncSource);
			if ((disposable != null)) {
				disposable.Dispose();
				this.syncSource = KDS.I;
			}
		}
		/// <summary>
		/// Uses the same extraction factory Z that PrepareSource uses, but with an empty path
		/// instead of a prepared file.
		/// </summary>
		public static TNS CreateExtraction (CXP source, XNP options)
		{
			return SyncTransferTask.Z(source, System.String.@Empty, options);
		}
	}
}
