/*
 * Holds eight per-kind loaders for one device, tracks which kinds the user has ticked, and reports
 * each loader's count to listeners. SelectControl(bool) and ReloadMusic copy the device into a
 * local and, when its FC.CD is true, start the loaders' StartWatchInstallStatus on a new task so
 * the caller returns at once. InitializeOptions wires each loader's CountReady to a handler that
 * raises ControlSelected with a DgarationEventArgs carrying this object, the device, the loader's
 * kind and its count. The SaveChecked flags set through SelectControl(kind, value), together with
 * each loader's IsReady and Count, feed AllLoaded, CurrentSaveDataBlock and the option getters the
 * dispatcher reads.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using A;
using MobileTrans.UI;
using System.Collections.Generic; // List<>
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace MobileTrans
{
	public partial class AppleScriptHrefVersion : NSObject
	{
		/// <summary>
		/// Assigned in the constructor; the dispatcher's Find matches controllers against it
		/// through UIStateMessages.
		/// </summary>
		private CBI device;

		private MusicInstaller contactsOption;

		private PhotoInstaller messagesOption;

		private BookmarkInstaller callLogsOption;

		private VideoInstaller calendarOption;

		private ContactsInstaller photosOption;

		private CalendarInstaller musicOption;

		private VoicemailInstaller videosOption;

		private MessageInstaller appsOption;

		private bool loading;

		private bool alertVisible;

		/// <summary>
		/// Holds the sheet shown by debug_app_bug_listener while it runs; that method clears it
		/// before and after.
		/// </summary>
		private NSAlert alert;

		public Transface UI;

		private delegate int DialogResultHandler ();

		public AppleScriptHrefVersion (CBI device, Transface ui)
		{
			loading = false;
			this.device = device;
			UI = ui;
			// UI is assigned first because InitializeOptions passes it to every loader's
			// constructor; swapping these lines would give each loader a null UI.
			InitializeOptions ();
		}

		/// <summary>
		/// Raised synchronously on whichever thread a loader fires CountReady; the dispatcher's
		/// handler moves its own work to the main thread.
		/// </summary>
		public event EventHandler ControlSelected;

		/// <summary>
		/// Does nothing when the device is null or its FC.CD is false. Otherwise one task runs all
		/// eight watch calls in sequence, so a slow loader delays those after it but not the
		/// caller.
		/// </summary>
		public void SelectControl (bool enabled)
		{
			Console.WriteLine ("Thread: {0}", Thread.CurrentThread.ManagedThreadId.ToString ());
			using (new NSAutoreleasePool ()) {
				CBI current = device;
				if (current != null) {
					if (current.FC.CD) {
						TaskFactory factory = new TaskFactory ();
						factory.StartNew (() => {
							Console.WriteLine ("Thread2: {0}", Thread.CurrentThread.ManagedThreadId.ToString ());
							modifyBugState (current, enabled);
						});
					}
				}
			}
		}

		/// <summary>
		/// Runs on the task started by SelectControl, in the order contacts, messages, apps, call
		/// logs, calendar, photos, music, videos; an exception from one call stops the calls after
		/// it.
		/// </summary>
		private void modifyBugState (CBI currentDevice, bool enabled)
		{
			Console.WriteLine ("modifyBugState");
			contactsOption.StartWatchInstallStatus (currentDevice, enabled);
			messagesOption.StartWatchInstallStatus (currentDevice, enabled);
			appsOption.StartWatchInstallStatus (currentDevice, enabled);
			callLogsOption.StartWatchInstallStatus (currentDevice, enabled);
			calendarOption.StartWatchInstallStatus (currentDevice, enabled);
			photosOption.StartWatchInstallStatus (currentDevice, enabled);
			musicOption.StartWatchInstallStatus (currentDevice, enabled);
			videosOption.StartWatchInstallStatus (currentDevice, enabled);
			Console.WriteLine ("modifyBugState end");
		}

		/// <summary>
		/// Restarts only the music watch, under the same null and FC.CD checks as SelectControl;
		/// the dispatcher marks the music item Loading before calling this.
		/// </summary>
		public void ReloadMusic (bool enabled)
		{
			using (new NSAutoreleasePool ()) {
				CBI current = device;
				if (current != null) {
					if (current.FC.CD) {
						TaskFactory factory = new TaskFactory ();
						factory.StartNew (() => {
							musicOption.StartWatchInstallStatus (current, enabled);
						});
					}
				}
			}
		}

		/// <summary>
		/// When the loader is ready with at least one item, the label is MKI.I(7768) if ticked or
		/// MKI.I(6654) if not; otherwise it is MKI.I(945). For example, IsReady true with Count 0
		/// gives the third label. The label is format argument 0 and the name is argument 1.
		/// </summary>
		private string FormatItemTitle (string name, DataInstaller option)
		{
			string format = MKI.I (7755);
			string label;
			if (option.IsReady && option.Count > 0) {
				label = !option.SaveChecked ? MKI.I (6654) : MKI.I (7768);
			} else {
				label = MKI.I (945);
			}
			return string.Format (format, label, name);
		}

		/// <summary>
		/// Calls Reset on all eight loaders; the dispatcher's ResetItems calls this on the main
		/// thread.
		/// </summary>
		public void ResetAll ()
		{
			calendarOption.Reset ();
			contactsOption.Reset ();
			appsOption.Reset ();
			messagesOption.Reset ();
			callLogsOption.Reset ();
			photosOption.Reset ();
			musicOption.Reset ();
			videosOption.Reset ();
		}

		/// <summary>
		/// Sets SaveChecked on the loader for the given kind; a kind outside this chain changes
		/// nothing. The dispatcher reaches it through SetOptionChecked, for example to untick the
		/// calendar kind when UpdateItem refuses Videos.
		/// </summary>
		public void SelectControl (TransferContent index, bool val)
		{
			if (index == TransferContent.kTransferContent_Contacts) {
				contactsOption.SaveChecked = val;
			} else if (index == TransferContent.kTransferContent_Application) {
				appsOption.SaveChecked = val;
			} else if (index == TransferContent.kTransferContent_SMS) {
				messagesOption.SaveChecked = val;
			} else if (index == TransferContent.kTransferContent_Calllog) {
				callLogsOption.SaveChecked = val;
			} else if (index == TransferContent.kTransfercontent_Calendar) {
				calendarOption.SaveChecked = val;
			} else if (index == TransferContent.kTransferContent_Picture) {
				photosOption.SaveChecked = val;
			} else if (index == TransferContent.kTransferContent_Music) {
				musicOption.SaveChecked = val;
			} else if (index == TransferContent.kTransferContent_Video) {
				videosOption.SaveChecked = val;
			}
		}

		public CBI UIStateMessages {
			get {
				return device;
			}
		}

		/// <summary>
		/// True only when all eight loaders report IsReady; a single unready loader keeps the
		/// dispatcher's CanStart false.
		/// </summary>
		public bool AllLoaded {
			get {
				bool loaded;
				if (contactsOption.IsReady && (appsOption.IsReady && messagesOption.IsReady) && (callLogsOption.IsReady && calendarOption.IsReady) && photosOption.IsReady && musicOption.IsReady) {
					loaded = videosOption.IsReady;
				} else {
					loaded = false;
				}
				return loaded;
			}
		}

		public MusicInstaller ContactsOption {
			get {
				return contactsOption;
			}
		}

		public MessageInstaller AppsOption {
			get {
				return appsOption;
			}
		}

		public PhotoInstaller MessagesOption {
			get {
				return messagesOption;
			}
		}

		public BookmarkInstaller CallLogsOption {
			get {
				return callLogsOption;
			}
		}

		public VideoInstaller CalendarOption {
			get {
				return calendarOption;
			}
		}

		public ContactsInstaller PhotosOption {
			get {
				return photosOption;
			}
		}

		public CalendarInstaller MusicOption {
			get {
				return musicOption;
			}
		}

		public VoicemailInstaller VideosOption {
			get {
				return videosOption;
			}
		}

		/// <summary>
		/// True only when the contactsOption loader is ready, ticked and holds at least one item;
		/// the dispatcher's SourceContactsSelected returns this value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool CurrentSaveDataBlock {
			get {
				bool selected;
				if (contactsOption.IsReady && contactsOption.SaveChecked) {
					selected = contactsOption.Count > 0;
				} else {
					selected = false;
				}
				return selected;
			}
		}

		/// <summary>
		/// The listener builds and shows an NSAlert, so it runs on the main thread;
		/// InvokeOnMainThread waits for it, which holds the raising thread until the sheet closes.
		/// </summary>
		private void showDialog (object sender, DeviceStateEventArgs e)
		{
			base.InvokeOnMainThread (new NSAction (() => debug_app_bug_listener (sender, e)));
		}

		private void debug_app_bug_listener (object sender, DeviceStateEventArgs e)
		{
			int result = 0;
			string deviceName = e.Device.SC.DisplayName;
			int value = e.State;
			bool enabled = e.Enabled;
			alert = null;
			// The masks are tested in this order, so a state that matches both shows only the
			// first alert. A sheet appears only when e.Enabled is true; with no sheet, result
			// stays 0.
			if ((value & 65537) == 65537) {
				if (enabled) {
					alert = UI.CommonAlertWithString (TransferAlertID.kTransferAlertID_CloseiTunesTip, deviceName);
					result = alert.RunSheetModal (UI.ConnectWindow);
				}
			} else if ((value & 65538) == 65538) {
				if (enabled) {
					alert = UI.CommonAlertWithString (TransferAlertID.kTransferAlertID_CloseiCloud, deviceName);
					result = alert.RunSheetModal (UI.ConnectWindow);
				}
			}
			// Only a sheet result of 1 launches the application named by MKI.I(2936); any other
			// result leaves things as they are.
			if (result == 1) {
				NSWorkspace.SharedWorkspace.LaunchApplication (MKI.I (2936));
			}
			alert = null;
		}

		/// <summary>
		/// Each change handler reports its loader's current Count under the matching
		/// TransferContent kind and passes the device as Sender, so the dispatcher can tell which
		/// device changed. The event is copied to a local first, so a listener removed between the
		/// null check and the call cannot cause a NullReferenceException.
		/// </summary>
		private void OnVideosChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, TransferContent.kTransferContent_Video, videosOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnContactsChanged (object sender, EventArgs e)
		{
			System.Console.WriteLine("port002");
			EventArgs eventArgs = new DgarationEventArgs (this, device, TransferContent.kTransferContent_Contacts, contactsOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnAppsChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, TransferContent.kTransferContent_Application, appsOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnMessagesChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, TransferContent.kTransferContent_SMS, messagesOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnCallLogsChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, TransferContent.kTransferContent_Calllog, callLogsOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnCalendarChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, TransferContent.kTransfercontent_Calendar, calendarOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnPhotosChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, TransferContent.kTransferContent_Picture, photosOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnMusicChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, TransferContent.kTransferContent_Music, musicOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		/// <summary>
		/// One loader per kind, each reporting its count through the matching change handler.
		/// </summary>
		private void InitializeOptions ()
		{
			(contactsOption = new MusicInstaller (UI)).CountReady += OnContactsChanged;
			(messagesOption = new PhotoInstaller (UI)).CountReady += OnMessagesChanged;
			(callLogsOption = new BookmarkInstaller (UI)).CountReady += OnCallLogsChanged;
			(calendarOption = new VideoInstaller (UI)).CountReady += OnCalendarChanged;
			(photosOption = new ContactsInstaller (UI)).CountReady += OnPhotosChanged;
			(musicOption = new CalendarInstaller (UI)).CountReady += OnMusicChanged;
			(videosOption = new VoicemailInstaller (UI)).CountReady += OnVideosChanged;
			(appsOption = new MessageInstaller (UI)).CountReady += OnAppsChanged;
		}
	}
}
