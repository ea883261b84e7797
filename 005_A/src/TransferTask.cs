/*
 * Single unit of work inside a TransferJob. It keeps an id, a name, a category, a tag and a TYP
 * state, can cancel its current operation, and passes progress and completion counts to its job.
 * Each State change and each Message assignment raises the static StateChanged event shared by all
 * tasks. The event carries the task id, its state and its IsAsync flag. The class has no base
 * class, so main-thread work goes through the job's InvokeOnMainThread.
 */
using A;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
namespace A {
	public class TransferTask
	{
		private int id;
		private string name;
		private int category;
		private TYP state;
		private string message;
		private object tag;
		private string detail;
		private bool isAsync;
		protected TransferJob job;
		protected XJN operation;
		/// <summary>
		/// Static, so one subscriber hears state changes from every task and tells them apart by
		/// TaskId in the event data.
		/// </summary>
		private static MYP stateChanged;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]

		private bool progressFinished;
		public TransferTask (TransferJob job, int id, string name, int category, object tag)
		{
			this.job = job;
			this.id = id;
			// A null name is stored as an empty string, so Name and Title do not return null.
			if ((name == null)) {
				this.name = System.String.@Empty;
			} else {
				this.name = name;
			}
			this.category = category;
			this.state = TYP.I;
			this.tag = tag;
			this.ProgressFinished = false;
		}
		public static event MYP StateChanged {
		// Uses the same compare-and-swap subscription pattern as TransferJob.ProgressChanged.
		add {
			MYP eventHandler = stateChanged;
			MYP eventHandler2;
			do {
				eventHandler2 = eventHandler;
				eventHandler = Interlocked.CompareExchange<MYP>(ref stateChanged, (MYP)YDS.I(Delegate.Combine(eventHandler2, value)), eventHandler);
			} while ((eventHandler != eventHandler2));
		}
		remove {
			MYP eventHandler = stateChanged;
			MYP eventHandler2;
			do {
				eventHandler2 = eventHandler;
				eventHandler = Interlocked.CompareExchange<MYP>(ref stateChanged, (MYP)YDS.I(Delegate.Remove(eventHandler2, value)), eventHandler);
			} while ((eventHandler != eventHandler2));
		}
		}
			public virtual void Cancel ()
		{
			XJN current = this.operation;
			if ((current != null)) {
				current.DL();
			}
		}
		public void AddCompleted (int count, bool accumulate = true)
		{
			this.job.AddCompleted(count, accumulate);
		}
		/// <summary>
		/// Progress is raised on the job with the job as sender, so ProgressChanged subscribers see
		/// the job whatever sender is passed here.
		/// </summary>
		protected void ReportProgress (object sender, ProgressChangedEventArgs e)
		{
			this.job.RaiseProgressChanged(this.job, e);
		}
		public void RunOnMainThread (NSAction action)
		{
			this.job.InvokeOnMainThread(action);
		}
		private void RaiseStateChanged ()
		{
			MYP eventHandler = TransferTask.stateChanged;
			if ((eventHandler != null)) {
				eventHandler(this, new TaskStatusEventArgs(this.Id, this.state, this.IsAsync)); }
		}
		private void OnDetailChanged ()
		{
		}
		public void ReportProgress (int percent)
		{
			this.ReportProgress(this, new ProgressChangedEventArgs(percent, this));
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public TYP State {
			get {
				return this.state;
			}
			set {
				// State raises StateChanged only on a real change, whereas Message raises it on
				// every assignment, even with the same text.
				if ((this.state != value)) {
					this.state = value;
					this.RaiseStateChanged();
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string Detail {
			get {
				return this.detail;
			}
			set {
				if (XFP.I(this.detail, value)) {
					this.detail = value;
					this.OnDetailChanged();
				}
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public string Message {
			get {
				return this.message;
			}
			set {
				this.message = value;
				this.RaiseStateChanged();
			}
		}					
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public object Tag {
			get {
				return this.tag;
			}
			set {
				this.tag = value;
			}
		}
		public string Name {
			get {
				return this.name;
			}
		}
		public int Id {
			get {
				return this.id;
			}
		}
		public string Title {
			get {
				return this.name;
			}
		}
		public int Category {
			get {
				return this.category;
			}
		}
		public bool ProgressFinished {
			get {
				return this.progressFinished;
			}
			set {
				this.progressFinished = value;
			}
		}
		public bool IsAsync {
			get {
				return this.isAsync;
			}
			set {
				this.isAsync = value;
			}
		}
	}
}
