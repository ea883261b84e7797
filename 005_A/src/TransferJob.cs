/*
 * Base job that several transfer variants build on. It holds the source and target devices, the
 * owner, a list of TransferTask objects and the current operation. It passes completed-item counts
 * to the owner and raises task progress as its own ProgressChanged event. It also maps a sync
 * result onto the tasks. Status changes update the owner's PL view on the main thread.
 * HandleDeviceRequest answers named device requests, either by asking the owner's PL for a value
 * or by showing sheet alerts, and it cancels the request when the answer is declined. Validate,
 * Prepare and Run are virtual hooks for subclasses.
 */
using A;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
namespace A {
	public class TransferJob : NSObject
	{
		protected int id;
		private string title;
		private IList<TransferTask> tasks;
		private int totalCount;
		private int completedCount;
		private FYP status;
		protected YMP sourceDevice;
		protected YMP targetDevice;
		protected NYP owner;
		protected XJN operation;
		protected HZN kind;
		protected long processedSize;
		private ProgressChangedEventHandler progressChanged;
		public TransferJob (int id, YMP sourceDevice, YMP targetDevice, NYP owner)
		{
			this.kind = HZN.I;
			this.tasks = new List<TransferTask>();
			this.id = id;
			this.sourceDevice = sourceDevice;
			this.targetDevice = targetDevice;
			this.owner = owner;
			this.processedSize = 0L;
			// Initialize is virtual and runs at the end of the base constructor, so an override
			// runs before any derived constructor body.
			this.Initialize();
		}
		public event ProgressChangedEventHandler ProgressChanged {
			// Compare-and-swap loop: the combined delegate is stored only if the field still holds
			// the value read, otherwise it retries, so concurrent subscribers are not lost.
			add {
				ProgressChangedEventHandler eventHandler = this.progressChanged;
				ProgressChangedEventHandler eventHandler2;
				do {
					eventHandler2 = eventHandler;
					eventHandler = Interlocked.CompareExchange<ProgressChangedEventHandler>(ref this.progressChanged, (ProgressChangedEventHandler)EDS.I(Delegate.Combine(eventHandler2, value)), eventHandler);
				} while ((eventHandler != eventHandler2));
			}
			remove {
				ProgressChangedEventHandler eventHandler = this.progressChanged;
				ProgressChangedEventHandler eventHandler2;
				do {
					eventHandler2 = eventHandler;
					eventHandler = Interlocked.CompareExchange<ProgressChangedEventHandler>(ref this.progressChanged, (ProgressChangedEventHandler)EDS.I(Delegate.Remove(eventHandler2, value)), eventHandler);
				} while ((eventHandler != eventHandler2));
			}
		}
		protected virtual void Initialize ()
		{
		}
		/// <summary>
		/// Both DispatchToMain and PostToMain overloads run the handler through InvokeOnMainThread
		/// and do the same thing.
		/// </summary>
		public void DispatchToMain (ProgressChangedEventHandler handler, object sender, ProgressChangedEventArgs e)
		{
			this.InvokeOnMainThread(delegate {
				handler(sender, e);
			});
		}
		public void DispatchToMain (WMM.Device.SyncCompletedHandler handler, object sender, WMM.Device.SyncCompletedEventArgs e)
		{
			this.InvokeOnMainThread(delegate {
				handler(sender, e);
			});
		}
		public void PostToMain (ProgressChangedEventHandler handler, object sender, ProgressChangedEventArgs e)
		{
			this.InvokeOnMainThread(delegate {
				handler(sender, e);
			});
		}
		public void PostToMain (WMM.Device.SyncCompletedHandler handler, object sender, WMM.Device.SyncCompletedEventArgs e)
		{
			this.InvokeOnMainThread(delegate {
				handler(sender, e);
			});
		}
		/// <summary>
		/// Sets the completed count back to zero and tells the owner of the negated count.
		/// AddCompleted drops values that are not positive, so it is not used here.
		/// </summary>
		protected void ResetCompleted ()
		{
			int num = -this.completedCount;
			this.completedCount = 0;
			this.OnCompleted(num);
		}
		/// <summary>
		/// Counts of zero or less are ignored. With accumulate false, the owner is told the count
		/// but completedCount is unchanged. Example: AddCompleted(2) on a count of 3 makes 5 and
		/// reports 2.
		/// </summary>
		public void AddCompleted (int count, bool accumulate = true)
		{
			if ((count > 0)) {
				if (accumulate) {
					this.completedCount += count; }
				this.OnCompleted(count);
			}
		}
		private void OnCountsChanged ()
		{
		}
		protected virtual void OnCompleted (int count)
		{
			if ((this.owner != null)) {
				// The owner receives the change in count, not the running total.
				this.owner.DL(this.id, count); }
		}
		protected void OnTaskProgress (object sender, ProgressChangedEventArgs e)
		{
		}
		protected void OnTaskProgressChanged (object sender, ProgressChangedEventArgs e)
		{
		}
		public virtual bool Validate ()
		{
			return false;
		}
		public virtual void Prepare ()
		{
		}
		/// <summary>
		/// PRN.Z maps to TYP.VL, PRN.WL to TYP.BL and any other result to TYP.QL. Tasks already in
		/// TYP.QL or TYP.BL keep their state.
		/// </summary>
		protected void OnSyncCompleted (object sender, WMM.Device.SyncCompletedEventArgs e)
		{
			TYP newState;
			PRN result = e.Result;
			switch (result) {
			case PRN.Z:
				newState = TYP.VL;
				break;
			case PRN.WL:
				newState = TYP.BL;
				break;
			case PRN.DL:
			case PRN.LL:
				newState = TYP.QL;
				break;
			default:
				newState = TYP.QL;
				break;
			}
			foreach (TransferTask current in this.Tasks) {
				// IsAsync is set before State so that the StateChanged event raised by the State
				// setter already carries true.
				current.IsAsync = true;
				if ((current.State != TYP.QL)) {
					if (((current.State != TYP.BL))) {
						current.State = newState; } } }
		}
		protected void OnDeviceRequest (object sender, NAN e)
		{
			// Moved to the main thread because the handler shows AppKit sheets and can close the
			// transfer window.
			this.InvokeOnMainThread(new NSAction(delegate {
				this.HandleDeviceRequest(sender, e);
			}));
		}
		protected void HandleDeviceRequest (object sender, NAN e)
		{
			// Marked handled before the name is checked, so unrecognised or null names also count
			// as handled.
			e.Handled = true;
			XZP answer;
			string name = e.Name;
			if ((name != null)) {
				// An empty value from PL.ZW cancels the request and calls owner.I instead of
				// supplying a value.
				if (LCP.I(name, JKP.I(16331))) {
					string text = this.owner.PL.ZW();
					if (!System.String.IsNullOrEmpty(text)) {
						e.UserValue = text;
					} else {
						((CMN)e).Cancel = true;
						this.owner.I();
					}
				} else if (LCP.I(name, JKP.I(16366))) {
					if ((((XAN)e).Status == JJN.DL)) {
						this.ShowAlert(FZN.BL, JKP.I(16457));
					}
				} else if (LCP.I(name, JKP.I(16407))) {
					// The prompt depends on whether Status is FYP.Z. An answer below 1 cancels the
					// request, calls owner.I and closes the transfer window.
					if ((this.Status == FYP.Z)) {
						answer = this.ShowPendingPrompt();
					} else {
						answer = this.ShowActivePrompt();
					}
					if ((int)answer < 1) {
						((CMN)e).Cancel = true;
						this.owner.I();
						this.owner.PL.TransferWindow.Close();
					}
				} else if (LCP.I(name, JKP.I(16432))) {
					answer = this.ShowAlert(FZN.QL, RCR.I(JKP.I(16516), JKP.I(16591)));
					if ((int)answer < 1) {
						((CMN)e).Cancel = true;
						this.owner.I();
					}
				}
			}
		}
		/// <summary>
		/// Runs the alert from the owner's PL as a sheet on its transfer window and returns the
		/// modal response cast to XZP; callers treat values below 1 as declining.
		/// </summary>
		public XZP ShowAlert (FZN kind, string message)
		{
			NSAlert nSAlert = this.owner.PL.GL(kind);
			return (XZP)nSAlert.RunSheetModal(this.owner.PL.TransferWindow);
		}
		private XZP ShowPendingPrompt ()
		{
			string text = RCR.I(JKP.I(16696), JKP.I(16731));
			return this.ShowAlert(FZN.DL, text);
		}
		private XZP ShowActivePrompt ()
		{
			string text = RCR.I(JKP.I(16877), JKP.I(16920));
			return this.ShowAlert(FZN.LL, text);
		}
		/// <summary>
		/// Stops the job's own operation first, then each task, and each task calls DL on its
		/// current operation.
		/// </summary>
		public virtual void Cancel ()
		{
			XJN current = this.operation;
			if ((current != null)) {
				current.DL();
			}
			foreach (TransferTask task in this.Tasks) {
				task.Cancel();
			}
		}
		internal void RaiseProgressChanged (object sender, ProgressChangedEventArgs e)
		{
			this.OnProgressChanged(sender, e);
		}
		/// <summary>
		/// The field is copied to a local before the null check, so a handler removed on another
		/// thread between the check and the call cannot cause a null invocation.
		/// </summary>
		protected virtual void OnProgressChanged (object sender, ProgressChangedEventArgs e)
		{
			ProgressChangedEventHandler progressChangedEventHandler = this.progressChanged;
			if ((progressChangedEventHandler != null)) {
				progressChangedEventHandler(sender, e); }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int TotalCount {
			get {
				return this.totalCount;
			}
			set {
				// Assigning the current value does nothing; OnCountsChanged runs only on a real
				// change.
				if ((this.totalCount != value)) {
					this.totalCount = value;
					this.OnCountsChanged();
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int CompletedCount {
			get {
				return this.completedCount;
			}
			set {
				if ((this.completedCount != value)) {
					this.completedCount = value;
					this.OnCountsChanged();
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string Title {
			get {
				return this.title;
			}
			set {
				if (XFP.I(this.title, value)) {
					this.title = value;
				}
			}
		}
		public int Id {
			get {
				return this.id;
			}
		}
		/// <summary>
		/// Maps each of seven FYP values to its own KZN value for the owner's PL view; any other
		/// status leaves the view unchanged.
		/// </summary>
		private void UpdateStatusView ()
		{
			switch (this.status) {
			case FYP.I:
				this.owner.PL.LQ(this.Id, KZN.I);
				break;
			case FYP.LL:
				this.owner.PL.LQ(this.Id, KZN.Z);
				break;
			case FYP.DL:
				this.owner.PL.LQ(this.Id, KZN.WL);
				break;
			case FYP.QL:
				this.owner.PL.LQ(this.Id, KZN.DL);
				break;
			case FYP.Z:
				this.owner.PL.LQ(this.Id, KZN.LL);
				break;
			case FYP.WL:
				this.owner.PL.LQ(this.Id, KZN.QL);
				break;
			case FYP.BL:
				this.owner.PL.LQ(this.Id, KZN.BL);
				break;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public FYP Status {
			get {
				return this.status;
			}
			set {
				// Once Status is FYP.BL it can no longer change. Each accepted change queues the
				// view update onto the main thread.
				if ((this.status != value && this.status != FYP.BL)) {
					this.status = value;
					this.InvokeOnMainThread(new NSAction(this.OnStatusChanged));
				}
			}
		}
		public virtual void Run ()
		{
		}
		public virtual long TotalSize {
			get {
				return 0L;
			}
		}
		public virtual long CurrentSize {
			get {
				return 0L;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IList<TransferTask> Tasks {
			get {
				return this.tasks;
			}
		}
		public HZN Kind {
			get {
				return this.kind;
			}
		}
		public long ProcessedSize {
			get {
				return this.processedSize;
			}
		}
		private void OnStatusChanged ()
		{
			this.UpdateStatusView();
		}
	}
}
