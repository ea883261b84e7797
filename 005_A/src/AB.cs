/*
 * Runs, for one data category per subclass, the install or update work a device's data needs
 * before it can be counted, and then publishes the item count. A caller passes the device to
 * StartWatchInstallStatus: the base clears per-device state, and the subclass calls NeedInstall.
 * NeedInstall either counts at once through UpdateCount or starts an async task whose completion
 * callback reaches UpdateCount and OnSyncCompleted. UpdateCount sets state TJI.AB, and
 * UpdatePanelStatus then raises CountReady. Task step events are moved to the main thread, where
 * they can prompt the user, and the calendar and voicemail subclasses report sync errors through
 * InstallError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using WMM.Device;
using MobileTrans.UI;
namespace A
{
	/// <summary>
	/// Carries the device, the error code and whether the calendar path failed; RaiseError creates
	/// it only for a nonzero code, and the values are fixed at construction.
	/// </summary>
	public class InstallErrorEventArgs : EventArgs
	{
		private CBI device;

		private int errorCode;

		private bool isCalendar;

		public InstallErrorEventArgs (CBI device, int errorCode, bool isCalendar)
		{
			this.device = device;
			this.errorCode = errorCode;
			this.isCalendar = isCalendar;
		}

		public CBI Device {
			get {
				return device;
			}
		}

		public int ErrorCode {
			get {
				return errorCode;
			}
		}

		public bool IsCalendar {
			get {
				return isCalendar;
			}
		}
	}

	/// <summary>
	/// Subclasses supply DataType, Syncable and UpdateCount, while this class holds the device, the
	/// running task and the state that IsReady reads. An override of UpdateCount must call
	/// base.UpdateCount to reach TJI.AB and then UpdatePanelStatus so that CountReady fires.
	/// </summary>
	public class DataInstaller : NSObject
	{
		private string name;

		private int count;

		/// <summary>
		/// Goes to TJI.I on reset or a new device, to TJI.Z while a task runs, and to TJI.AB once a
		/// count is known; NeedInstall starts no second task while it is TJI.Z.
		/// </summary>
		private TJI state;

		protected CBI device;

		/// <summary>
		/// Kept so CancelTask can stop it; set to null by CancelTask and after each BE() call in
		/// OnUpdateCompleted and PhotoInstaller.UpdateCount.
		/// </summary>
		protected AGK task;

		protected string message;

		/// <summary>
		/// Set by RaiseError the first time it reports, so InstallError fires at most once while it
		/// stays true.
		/// </summary>
		protected bool errorReported;

		protected int errorCode;

		private IBI supportedTypes;

		protected Transface controller;

		public event EventHandler CountReady = ZPI.I;

		public event VJI InstallError = AQI.I;

		public DataInstaller (Transface controller)
		{
			this.controller = controller;
			// Reset runs here so the installer starts with count 0, state TJI.I and SupportedTypes
			// read afresh from the first device.
			Reset ();
		}

		public void CancelTask ()
		{
			// Copies the field first so that the null check and the AB() call act on the same
			// task.
			AGK current = this.task;
			if (current != null) {
				current.AB ();
				this.task = null;
			}
		}

		public void Reset ()
		{
			CancelTask ();
			Count = 0;
			state = TJI.I;
			SaveChecked = true;
			// None makes the SupportedTypes getter read device.DB again on the next access.
			SupportedTypes = IBI.None;
		}

		/// <summary>
		/// Called by the Count getter whenever the count is 0 or less; the base does nothing, so
		/// Count stays 0 unless an override fills it.
		/// </summary>
		public virtual void RefreshCount ()
		{
		}

		public IBI SupportedTypes {
			get {
				// Reads device.DB lazily and caches it; the cache is cleared only by Reset or the
				// setter, and while no device is set the getter returns None.
				bool flag = this.supportedTypes == IBI.None && this.device != null;
				if (flag) {
					this.supportedTypes = this.device.DB;
				}
				return this.supportedTypes;
			}
			set {
				this.supportedTypes = value;
			}
		}

		public virtual IBI DataType {
			get {
				return IBI.None;
			}
		}

		public virtual VGK Syncable {
			get {
				return null;
			}
		}

		/// <summary>
		/// When a different device arrives, the old count, message and state are dropped so the
		/// subclass counts again; the same device keeps them. Only the overrides use the update
		/// flag.
		/// </summary>
		public virtual void StartWatchInstallStatus (CBI box, bool update)
		{
			Console.WriteLine ("{0}.StartWatchInstallStatus: {1} -> {2}, WatchInstall: {3}, IsAsk: {4}");
			bool flag = box == device;
			if (!flag) {
				Count = 0;
				message = null;
				device = box;
				state = TJI.I;
			}
		}

		/// <summary>
		/// Returns true when this installer handles the work itself, either by counting at once or
		/// by starting a task. Returns false when the category does not apply or an exception is
		/// thrown, and the overrides then mark themselves ready directly.
		/// </summary>
		protected virtual bool NeedInstall (bool update)
		{
			VGK syncable = this.Syncable;
			bool result = false;
			try {
				// All must hold: a syncable exists, a device is set, SupportedTypes holds every
				// bit of DataType, and bit 1 of syncable.CB is set. With DataType 4 and
				// SupportedTypes 6, 6 & 4 = 4 passes; with SupportedTypes 2 the result is 0 and
				// the category is skipped.
				bool flag = syncable != null && this.device != null && ((this.SupportedTypes & this.DataType) == this.DataType) && ((int)syncable.CB & 1) == 1;
				if (flag) {
					result = true;
					OEI app = NPI.I (syncable);
					if (!update) {
						// Without update, no task is needed when there is no app and the syncable
						// is already Synced, or when the app's WO.CB is false. Counting then
						// happens at once and true is still returned, since UpdateCount has
						// already marked the installer ready.
						bool noNeed = (app == null && syncable.SyncState == ZGK.Synced) || (app != null && !app.WO.CB);
						if (noNeed) {
							Console.WriteLine ("{0} NO Need instll - Status: {1}, box: {2}", 
							                   syncable.GetType ().Name, syncable.SyncState, this.device.SC.DisplayName);
							this.UpdateCount (syncable);
							return result;
						}
					}
					
					// While a task is already running nothing new starts and true is returned,
					// leaving that task's callback to finish the work.
					if (this.state != TJI.Z) {
						Console.WriteLine ("{0} StartInstall - IInstalling, Status: {1}, box: {2}", 
						                   syncable.GetType ().Name, syncable.SyncState, this.device.SC.DisplayName);
						this.state = TJI.Z;
						// With an app, update picks an Update task ending in OnUpdateCompleted,
						// otherwise an Install task ending in OnInstallCompleted. Without an app
						// the update flag is ignored and an install is started.
						if (app != null) {
							if (update) {
								Console.WriteLine ("{0} StartInstall - APP UPDATE, {1}, box: {2}", 
								                   syncable.GetType ().Name, syncable.SyncState, this.device.SC.DisplayName);
								this.task = VTB.I (app, YGK.Update, new SyncCompletedHandler (this.OnUpdateCompleted), syncable);
							}
							else {
								Console.WriteLine ("{0} StartInstall - APP Install, Status: {1}, box: {2}", 
								                   syncable.GetType ().Name, syncable.SyncState, this.device.SC.DisplayName);
								this.task = VTB.I (app, YGK.Install, new SyncCompletedHandler (this.OnInstallCompleted), syncable);
							}
						}
						else {
							Console.WriteLine ("{0} StartInstall - InstallSyncable , Status: {1}, box: {2}", 
							                   syncable.GetType ().Name, syncable.SyncState, this.device.SC.DisplayName);
							this.task = YPK.I (syncable, YGK.Install, new SyncCompletedHandler (this.OnInstallCompleted), syncable);
						}
						// Removing before adding attaches OnStepChanged to this task exactly once.
						if (this.task != null) {
							((IAsyncTaskEvents)this.task).StepChanged -= this.OnStepChanged;
							((IAsyncTaskEvents)this.task).StepChanged += this.OnStepChanged;
						}
						Console.WriteLine ("{0} AsyncTask Installed ,  Status: {1}, box: {2}", 
						                   syncable.GetType ().Name, syncable.SyncState, this.device.SC.DisplayName);
					}
				}
				else {
					Console.WriteLine ("NeedInstall syncable: {0}, box: {1}", syncable, this.device);
				}
			}
			catch {
				Console.WriteLine ("NeedInstall impossible syncable: {0}, box: {1}", syncable, this.device);
				result = false;
			}
			return result;
		}

		protected void OnStepChanged (object sender, MHK e)
		{
			// Step events are handled on the main thread because HandleStep may show a sheet or
			// ask the controller for input.
			this.InvokeOnMainThread (new NSAction (() => this.HandleStep (sender, e)));
		}

		protected void HandleStep (object sender, MHK e)
		{		
			// Marked handled before the name checks, so steps with other names are acknowledged
			// with no further action.
			e.Handled = true;
			string stepName = e.Name;
			if (stepName != null) {
				// For this step the controller is asked for text: a non-empty answer goes back in
				// UserValue, and an empty or null one cancels the step.
				if (stepName == "ContinueOrStop") {
					string text = this.controller.PassWordFromiOSBackupEncryWindow ();
					if (!string.IsNullOrEmpty (text)) {
						e.UserValue = text;
					}
					else {
						e.Cancel = true;
					}
				}
				else if (stepName == "GivenFamilyName") {
					// The alert is shown only while this step is in the Waiting status; any other
					// status passes silently.
					if (e.Status == FGK.Waiting) {
						this.ShowAlert (TransferAlertID.kTransferAlertID_iOS7Authorization, null);
					}
				}
			}
		}

		public EGI ShowAlert (TransferAlertID kind, string text)
		{
			NSAlert alert = this.controller.CommonAlert (kind);
			// RunSheetModal blocks until the sheet closes, and its integer result is cast to EGI
			// for the caller.
			EGI result = (EGI)alert.RunSheetModal (this.controller.TransferWindow);
			return result;
		}

		protected void OnUpdateCompleted (object sender, SyncCompletedEventArgs e)
		{
			// After an update the syncable is reloaded with OnInstallCompleted as its callback,
			// and the task sits in this.task during BE() so CancelTask can reach it. With no
			// syncable, completion is handled at once.
			VGK syncable = this.Syncable;
			if (syncable != null) {
				AGK loadTask = syncable.Z (new SyncCompletedHandler (this.OnInstallCompleted), syncable);
				this.task = loadTask;
				loadTask.BE ();
				this.task = null;
			}
			else {
				this.OnInstallCompleted (sender, e);
			}
		}

		private void OnInstallCompleted (object sender, SyncCompletedEventArgs e)
		{
			Console.WriteLine ("{0} SyncCompleted install completed", this.device);
			// The pool drains Cocoa objects autoreleased while the count is updated and events are
			// raised.
			using (new NSAutoreleasePool ()) {
				this.HandleInstallCompleted (sender, e);
			}
		}

		private void HandleInstallCompleted (object sender, SyncCompletedEventArgs e)
		{
			// Completions that arrive with no device set are ignored. UserState carries the
			// syncable given when the task was created, and XPI.I must return non-null for the
			// count to be updated.
			if (this.device != null) {
				VGK syncable = XPI.I (e.UserState);
				if (syncable != null) {
					this.UpdateCount (syncable);
					this.OnSyncCompleted (syncable, e);
				}
			}
		}

		protected virtual void OnSyncCompleted (VGK syncable, SyncCompletedEventArgs e)
		{
		}

		protected virtual void UpdateCount (VGK syncable)
		{
			// Assigns the field directly, bypassing the State setter, so nothing is raised here;
			// the overrides call UpdatePanelStatus themselves afterwards.
			this.state = TJI.AB;
		}

		protected void UpdatePanelStatus ()
		{
			// The log reads device.SC, so this needs a device to be set; CountReady is raised only
			// in state TJI.AB, so calling it earlier does nothing else.
			Console.WriteLine ("{0}.UpdatePanelStatus: state: {1}, box: {2}", this.name, this.state, this.device.SC.DisplayName);
			if (this.state == TJI.AB) {
				EventHandler handler = this.CountReady;
				if (handler != null) {
					handler (this, EventArgs.Empty);
				}
			}
		}

		protected void OnStateChanged (EventArgs e)
		{
			this.UpdatePanelStatus ();
		}

		protected bool RaiseError (CBI box, bool isCalendar)
		{
			// Returns whether errorCode is nonzero; only the first failure raises InstallError,
			// and later ones just return true while errorReported stays set.
			bool failed = this.errorCode != 0;
			if (failed) {
				if (!this.errorReported) {
					this.errorReported = true;
					VJI handler = this.InstallError;
					if (handler != null) {
						handler (this, new InstallErrorEventArgs (box, this.errorCode, isCalendar));
					}
				}
			}
			return failed;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Name {
			get {
				return this.name;
			}
			set {
				if (value != this.name) {
					this.name = value;
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TJI State {
			get {
				return this.state;
			}
			set {
				// Only a real change runs OnStateChanged, which reaches UpdatePanelStatus and may
				// raise CountReady.
				if (value != this.state) {
					this.state = value;
					this.OnStateChanged (EventArgs.Empty);
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Count {
			get {
				// A count of 0 or less triggers RefreshCount on every read, so a category with no
				// items asks again each time.
				if (this.count <= 0) {
					this.RefreshCount ();
				}
				return this.count;
			}
			set {
				this.count = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Message {
			get {
				return this.message;
			}
			set {
				if (value != this.message) {
					this.message = value;
				}
			}
		}

		[Browsable(false)]
		public bool IsReady {
			get {
				return this.state == TJI.AB;
			}
		}

		public bool SaveChecked { get; set; }
	}

	public class MusicInstaller : DataInstaller
	{
		public MusicInstaller (Transface controller) : base (controller)
		{
			Name = "Music";
		}

		public override IBI DataType {
			get {
				return IBI.Music;
			}
		}

		public override VGK Syncable {
			get {
				if (this.device != null) {
					return this.device.EC;
				}
				return null;
			}
		}

		/// <summary>
		/// When NeedInstall returns false the installer is marked ready with the count it has.
		/// Setting State raises CountReady only on a change, so the explicit UpdatePanelStatus also
		/// covers a state that was already TJI.AB; the other subclasses follow the same pattern.
		/// </summary>
		public override void StartWatchInstallStatus (CBI box, bool update)
		{
			base.StartWatchInstallStatus (box, update);
			if (!this.NeedInstall (update)) {
				this.State = TJI.AB;
				this.UpdatePanelStatus ();
			}
		}

		/// <summary>
		/// Prefers the device's EC list and falls back to the syncable passed in; any exception
		/// while reading makes the count 0, and the installer is still marked ready.
		/// </summary>
		protected override void UpdateCount (VGK syncable)
		{
			try {
				if (this.device != null) {
					Count = this.device.EC.KQ.Count;
				}
				else if (syncable != null) {
					Count = BQI.I (syncable).KQ.Count;
				}
			}
			catch {
				Count = 0;
			}
			base.UpdateCount (syncable);
			Console.WriteLine ("MusicCountGot - musicCount: {0}", this.Count);
			this.UpdatePanelStatus ();
		}
	}

	public class PhotoInstaller : DataInstaller
	{
		public PhotoInstaller (Transface controller) : base (controller)
		{
			Name = "Photo";
		}

		public override IBI DataType {
			get {
				return IBI.Photos;
			}
		}

		public override VGK Syncable {
			get {
				if (this.device != null && this.device.KB != null) {
					return this.device.KB.DBB;
				}
				return null;
			}
		}

		public override void StartWatchInstallStatus (CBI box, bool update)
		{
			base.StartWatchInstallStatus (box, update);
			// Without a KB container there is nothing to install, so the installer is ready at
			// once; box must not be null here.
			if (box.KB != null) {
				if (!this.NeedInstall (update)) {
					this.State = TJI.AB;
					this.UpdatePanelStatus ();
				}
			}
			else {
				this.State = TJI.AB;
				this.UpdatePanelStatus ();
			}
		}

		protected override void UpdateCount (VGK syncable)
		{
			if (this.device == null) {
				return;
			}
			// Without an app, the items of DBB are copied into an array first, so the loop walks a
			// fixed snapshot while loads run. Each item whose HBB is None or Outdated is loaded
			// through BE() one at a time.
			OEI app = NPI.I (this.device.KB.DBB);
			if (app == null) {
				BEI[] array = CQI.I (this.device.KB.DBB.Count);
				this.device.KB.DBB.CopyTo (array, 0);
				for (int i = 0; (nuint)i < DQI.I (array); i++) {
					BEI item = array [i];
					if (item.HBB.SyncState == ZGK.None || item.HBB.SyncState == ZGK.Outdated) {
						AGK loadTask = item.HBB.Z ((SyncCompletedHandler)null, NLI.I);
						if (loadTask != null) {
							this.task = loadTask;
							loadTask.BE ();
							this.task = null;
							// The device is checked again after each load; if it is null, the
							// method returns without counting or marking ready.
							if (this.device == null) {
								return;
							}
						}
					}
				}
			}
			// The count comes from the app when there is one, otherwise from KB.PO after the loads
			// above.
			if (app != null) {
				this.Count = app.WO.Z;
			}
			else {
				this.Count = this.device.KB.PO;
			}
			base.UpdateCount (syncable);
			Console.WriteLine ("DCIMCountGot - photoCount: {0}", this.Count);
			this.UpdatePanelStatus ();
		}
	}

	public class VideoInstaller : DataInstaller
	{
		public VideoInstaller (Transface controller) : base (controller)
		{
			Name = "Video";
		}

		public override IBI DataType {
			get {
				return IBI.Videos;
			}
		}

		public override VGK Syncable {
			get {
				if (this.device != null) {
					return this.device.PB;
				}
				return null;
			}
		}

		public override void StartWatchInstallStatus (CBI box, bool update)
		{
			base.StartWatchInstallStatus (box, update);
			if (box.PB != null) {
				if (!this.NeedInstall (update)) {
					this.State = TJI.AB;
					this.UpdatePanelStatus ();
				}
			}
			else {
				this.State = TJI.AB;
				this.UpdatePanelStatus ();
			}
		}

		protected override void UpdateCount (VGK syncable)
		{
			try {
				if (this.device != null) {
					// Count changes only when both PB and its LD list exist, so otherwise the
					// earlier value is kept; an exception sets it to 0.
					if (this.device.PB != null && this.device.PB.LD != null) {
						Count = this.device.PB.LD.Count;
					}
				}
				else if (syncable != null) {
					Count = EQI.I (syncable).LD.Count;
				}
			}
			catch {
				Count = 0;
			}
			base.UpdateCount (syncable);
			Console.WriteLine ("videoCountGot - videoCount: {0}", this.Count);
			this.UpdatePanelStatus ();
		}
	}

	public class BookmarkInstaller : DataInstaller
	{
		public BookmarkInstaller (Transface controller) : base (controller)
		{
			Name = "Bookmark";
		}

		public override IBI DataType {
			get {
				return IBI.Bookmarks;
			}
		}

		public override VGK Syncable {
			get {
				if (this.device != null && this.device.QB != null) {
					return this.device.QB.GE;
				}
				return null;
			}
		}

		public override void StartWatchInstallStatus (CBI box, bool update)
		{
			base.StartWatchInstallStatus (box, update);
			if (box.QB != null) {
				if (!this.NeedInstall (update)) {
					this.State = TJI.AB;
					this.UpdatePanelStatus ();
				}
			}
			else {
				this.State = TJI.AB;
				this.UpdatePanelStatus ();
			}
		}

		protected override void UpdateCount (VGK syncable)
		{
			if (this.device != null && this.device.QB != null) {
				this.Count = this.device.QB.GE.Count;
			}
			base.UpdateCount (syncable);
			Console.WriteLine ("BookmarkCountGot - bookmarkCount: {0}", this.Count);
			this.UpdatePanelStatus ();
		}

		/// <summary>
		/// Reached from the Count getter when the count is 0 or less. It counts again only once the
		/// installer is ready, so reads during an install keep returning 0.
		/// </summary>
		public override void RefreshCount ()
		{
			if (this.device != null && this.device.QB != null) {
				if (this.State == TJI.AB) {
					this.Count = this.device.QB.GE.Count;
				}
			}
		}
	}

	public class MessageInstaller : DataInstaller
	{
		public MessageInstaller (Transface controller) : base (controller)
		{
			base.Name = "Message";
		}

		public override IBI DataType {
			get {
				return IBI.Messages;
			}
		}

		public override VGK Syncable {
			get {
				if (this.device != null && this.device.IB != null) {
					return this.device.IB.MS;
				}
				return null;
			}
		}

		/// <summary>
		/// Counts items whose FD is false and whose ED lacks bit 4: ED 3 is counted, while ED 5 is
		/// skipped since 5 &amp; 4 = 4. Callers must make sure device and IB are set.
		/// </summary>
		private void CountMessages ()
		{
			int num = 0;
			foreach (HYH item in this.device.IB.MS) {
				if (!item.FD && ((int)item.ED & 4) != 4) {
					num++;
				}
			}
			base.Count = num;
		}

		public override void StartWatchInstallStatus (CBI box, bool update)
		{
			base.StartWatchInstallStatus (box, update);
			// The install path runs only when IB exists and bit 2 of IC is set: IC 6 passes, IC 4
			// does not. Otherwise the installer is ready at once. Here device equals box, because
			// the base has just stored it or it was already the same.
			if (box.IB != null && ((int)this.device.IB.IC & 2) == 2) {
				if (!this.NeedInstall (update)) {
					base.State = TJI.AB;
					this.UpdatePanelStatus ();
				}
				return;
			}
			base.State = TJI.AB;
			this.UpdatePanelStatus ();
		}

		protected override void UpdateCount (VGK syncable)
		{
			if (this.device != null && this.device.IB != null) {
				// Without bit 2 of IC the count is not computed again and keeps its previous
				// value.
				if (((int)this.device.IB.IC & 2) == 2) {
					this.CountMessages ();
				}
			}
			base.UpdateCount (syncable);
			Console.WriteLine ("MessageCountGot - messgaesCount: {0}", this.Count);
			this.UpdatePanelStatus ();
		}

		public override void RefreshCount ()
		{
			if (this.device != null && this.device.IB != null) {
				if (this.State == TJI.AB) {
					this.CountMessages ();
				}
			}
		}
	}

	public class ContactsInstaller : DataInstaller
	{
		private int lastErrorCode;

		public ContactsInstaller (Transface controller) : base (controller)
		{
			Name = "Contacts";
		}

		public override IBI DataType {
			get {
				return IBI.Contacts;
			}
		}

		public override VGK Syncable {
			get {
				if (this.device != null) {
					return this.device.LB;
				}
				return null;
			}
		}

		public override void StartWatchInstallStatus (CBI box, bool update)
		{
			base.StartWatchInstallStatus (box, update);
			if (!this.NeedInstall (update)) {
				this.State = TJI.AB;
				this.UpdatePanelStatus ();
			}
		}

		protected override void UpdateCount (VGK syncable)
		{
			// Counts phone and email entries, not contacts: a person with two phones and one email
			// adds 3, while Group and Deleted entries add nothing. device and its LB must be set.
			int num = 0;
			foreach (QDI contact in this.device.LB.MW) {
				if (contact.Category != EYH.Group && contact.Category != EYH.Deleted) {
					foreach (MDI entry in contact.HBB) {
						IWH entryType = entry.FAB;
						if (entryType == IWH.Phone || entryType == IWH.Email) {
							num++;
						}
					}
				}
			}
			this.Count = num;
			base.UpdateCount (syncable);
			Console.WriteLine ("ContactsCountGot - contactsCount: {0}", this.Count);
			this.UpdatePanelStatus ();
		}

		protected void OnContactsSyncCompleted (object sender, SyncCompletedEventArgs e)
		{
			this.lastErrorCode = e.ErrorCode;
		}

		/// <summary>
		/// Takes LB.VN instead of counting entries again, and only once the installer is ready.
		/// </summary>
		public override void RefreshCount ()
		{
			if (this.device != null && this.device.LB != null) {
				if (this.State == TJI.AB) {
					this.Count = this.device.LB.VN;
				}
			}
		}
	}

	public class CalendarInstaller : DataInstaller
	{
		public CalendarInstaller (Transface controller) : base (controller)
		{
			Name = "Calendar";
		}

		public override IBI DataType {
			get {
				return IBI.Calendars;
			}
		}

		public override VGK Syncable {
			get {
				if (this.device != null) {
					return this.device.MB;
				}
				return null;
			}
		}

		public override void StartWatchInstallStatus (CBI box, bool update)
		{
			base.StartWatchInstallStatus (box, update);
			if (!this.NeedInstall (update)) {
				this.State = TJI.AB;
				this.UpdatePanelStatus ();
			}
		}

		protected override void UpdateCount (VGK syncable)
		{
			if (this.device != null) {
				this.Count = this.device.MB.JN.Count;
			}
			base.UpdateCount (syncable);
			Console.WriteLine ("CalendarCountGot - calendarCount: {0}", this.Count);
			this.UpdatePanelStatus ();
		}

		/// <summary>
		/// The sync error code is copied and passed to RaiseError with isCalendar true only when
		/// the device's SC.KU is TUD.IOS; a zero code raises nothing.
		/// </summary>
		protected override void OnSyncCompleted (VGK syncable, SyncCompletedEventArgs e)
		{
			base.OnSyncCompleted (syncable, e);
			if (this.device.SC.KU == TUD.IOS) {
				this.errorCode = e.ErrorCode;
				this.RaiseError (this.device, true);
			}
		}

		public override void RefreshCount ()
		{
			if (this.device != null && this.device.MB != null) {
				if (this.State == TJI.AB) {
					this.Count = this.device.MB.JN.Count;
				}
			}
		}
	}

	public class VoicemailInstaller : DataInstaller
	{
		public VoicemailInstaller (Transface controller) : base (controller)
		{
			Name = "Voicemail";
		}

		public override IBI DataType {
			get {
				return IBI.Voicemail;
			}
		}

		public override VGK Syncable {
			get {
				if (this.device != null) {
					return this.device.NB;
				}
				return null;
			}
		}

		public override void StartWatchInstallStatus (CBI box, bool update)
		{
			base.StartWatchInstallStatus (box, update);
			if (!this.NeedInstall (update)) {
				this.State = TJI.AB;
				this.UpdatePanelStatus ();
			}
		}

		protected override void UpdateCount (VGK syncable)
		{
			// NB is read without a null check, so this relies on the device having it.
			this.Count = this.device.NB.NM;
			base.UpdateCount (syncable);
			Console.WriteLine ("VoicemailCountGot - voicemailCount: {0}", this.Count);
			this.UpdatePanelStatus ();
		}

		/// <summary>
		/// Same as the calendar path but with isCalendar false, so handlers can tell the two apart.
		/// </summary>
		protected override void OnSyncCompleted (VGK syncable, SyncCompletedEventArgs e)
		{
			base.OnSyncCompleted (syncable, e);
			if (this.device.SC.KU == TUD.IOS) {
				this.errorCode = e.ErrorCode;
				this.RaiseError (this.device, false);
			}
		}

		public override void RefreshCount ()
		{
			if (this.device != null && this.device.NB != null) {
				if (this.State == TJI.AB) {
					this.Count = this.device.NB.NM;
				}
			}
		}
	}
}
