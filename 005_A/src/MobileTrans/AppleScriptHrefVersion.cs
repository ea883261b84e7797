using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Collections.Generic; // List<>
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

namespace MobileTrans
{
	public partial class AppleScriptHrefVersion : NSObject
	{
		private ConnectedDevice device;

		private ContactsOption contactsOption;

		private MessagesOption messagesOption;

		private CallLogsOption callLogsOption;

		private CalendarOption calendarOption;

		private PhotosOption photosOption;

		private MusicOption musicOption;

		private VideosOption videosOption;

		private AppsOption appsOption;

		private bool loading;

		private bool alertVisible;

		private NSAlert alert;

		public TransferViewController UI;

		private delegate int DialogResultHandler ();

		/// <summary>
		/// Holds the eight content options of one device and reports their changes through
		/// ControlSelected.
		/// </summary>
		public AppleScriptHrefVersion (ConnectedDevice device, TransferViewController ui)
		{
			loading = false;
			this.device = device;
			UI = ui;
			InitializeOptions ();
		}

		public event EventHandler ControlSelected;

		/// <summary>
		/// Loading runs on a worker task so the caller is not blocked. The connection is checked
		/// once here, not again inside the task.
		/// </summary>
		public void SelectControl (bool enabled)
		{
			Console.WriteLine ("Thread: {0}", Thread.CurrentThread.ManagedThreadId.ToString ());
			using (new NSAutoreleasePool ()) {
				ConnectedDevice current = device;
				if (current != null) {
					if (current.Connection.IsConnected) {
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
		/// Loads the options one after another on the same thread; each load finishing raises its
		/// own change event.
		/// </summary>
		private void modifyBugState (ConnectedDevice currentDevice, bool enabled)
		{
			Console.WriteLine ("modifyBugState");
			contactsOption.Load (currentDevice, enabled);
			messagesOption.Load (currentDevice, enabled);
			appsOption.Load (currentDevice, enabled);
			callLogsOption.Load (currentDevice, enabled);
			calendarOption.Load (currentDevice, enabled);
			photosOption.Load (currentDevice, enabled);
			musicOption.Load (currentDevice, enabled);
			videosOption.Load (currentDevice, enabled);
			Console.WriteLine ("modifyBugState end");
		}

		public void ReloadMusic (bool enabled)
		{
			using (new NSAutoreleasePool ()) {
				ConnectedDevice current = device;
				if (current != null) {
					if (current.Connection.IsConnected) {
						TaskFactory factory = new TaskFactory ();
						factory.StartNew (() => {
							musicOption.Load (current, enabled);
						});
					}
				}
			}
		}

		/// <summary>
		/// A checked or unchecked label is shown only once the option has loaded with items;
		/// otherwise a third label is used.
		/// </summary>
		private string FormatItemTitle (string name, ContentOption option)
		{
			string format = StringTable.Get (7755);
			string label;
			if (option.IsLoaded && option.Count > 0) {
				label = !option.SaveChecked ? StringTable.Get (6654) : StringTable.Get (7768);
			} else {
				label = StringTable.Get (945);
			}
			return string.Format (format, label, name);
		}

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
		/// Control types not listed here are ignored.
		/// </summary>
		public void SelectControl (UIControlType index, bool val)
		{
			if (index == UIControlType.Contacts) {
				contactsOption.SaveChecked = val;
			} else if (index == UIControlType.Apps) {
				appsOption.SaveChecked = val;
			} else if (index == UIControlType.Messages) {
				messagesOption.SaveChecked = val;
			} else if (index == UIControlType.CallLogs) {
				callLogsOption.SaveChecked = val;
			} else if (index == UIControlType.Calendar) {
				calendarOption.SaveChecked = val;
			} else if (index == UIControlType.Photos) {
				photosOption.SaveChecked = val;
			} else if (index == UIControlType.Music) {
				musicOption.SaveChecked = val;
			} else if (index == UIControlType.Videos) {
				videosOption.SaveChecked = val;
			}
		}

		public ConnectedDevice UIStateMessages {
			get {
				return device;
			}
		}

		/// <summary>
		/// True only when all eight options have loaded, and CanStart depends on it.
		/// </summary>
		public bool AllLoaded {
			get {
				bool loaded;
				if (contactsOption.IsLoaded && (appsOption.IsLoaded && messagesOption.IsLoaded) && (callLogsOption.IsLoaded && calendarOption.IsLoaded) && photosOption.IsLoaded && musicOption.IsLoaded) {
					loaded = videosOption.IsLoaded;
				} else {
					loaded = false;
				}
				return loaded;
			}
		}

		public ContactsOption ContactsOption {
			get {
				return contactsOption;
			}
		}

		public AppsOption AppsOption {
			get {
				return appsOption;
			}
		}

		public MessagesOption MessagesOption {
			get {
				return messagesOption;
			}
		}

		public CallLogsOption CallLogsOption {
			get {
				return callLogsOption;
			}
		}

		public CalendarOption CalendarOption {
			get {
				return calendarOption;
			}
		}

		public PhotosOption PhotosOption {
			get {
				return photosOption;
			}
		}

		public MusicOption MusicOption {
			get {
				return musicOption;
			}
		}

		public VideosOption VideosOption {
			get {
				return videosOption;
			}
		}

		/// <summary>
		/// True only when contacts are loaded, checked and non-empty.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool CurrentSaveDataBlock {
			get {
				bool selected;
				if (contactsOption.IsLoaded && contactsOption.SaveChecked) {
					selected = contactsOption.Count > 0;
				} else {
					selected = false;
				}
				return selected;
			}
		}

		/// <summary>
		/// Alerts are shown as sheets and must run on the main thread.
		/// </summary>
		private void showDialog (object sender, DeviceStateEventArgs e)
		{
			base.InvokeOnMainThread (new NSAction (() => debug_app_bug_listener (sender, e)));
		}

		private void debug_app_bug_listener (object sender, DeviceStateEventArgs e)
		{
			int result = 0;
			string deviceName = e.Device.Info.DisplayName;
			int value = e.State;
			bool enabled = e.Enabled;
			alert = null;
			// The flags are tested in order, so a state with both bits set shows only the first
			// alert. A disabled state shows nothing.
			if ((value & 65537) == 65537) {
				if (enabled) {
					alert = UI.CreateAlert (AlertKind.PermissionRequired, deviceName);
					result = alert.RunSheetModal (UI.ConnectWindow);
				}
			} else if ((value & 65538) == 65538) {
				if (enabled) {
					alert = UI.CreateAlert (AlertKind.SettingsRequired, deviceName);
					result = alert.RunSheetModal (UI.ConnectWindow);
				}
			}
			// The application is opened only when the sheet returns 1.
			if (result == 1) {
				NSWorkspace.SharedWorkspace.LaunchApplication (StringTable.Get (2936));
			}
			alert = null;
		}

		/// <summary>
		/// Each handler builds its event with the device as Sender, which is what
		/// UIStateDispatcher.OnControlSelected uses to filter.
		/// </summary>
		private void OnVideosChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, UIControlType.Videos, videosOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnContactsChanged (object sender, EventArgs e)
		{
			System.Console.WriteLine("port002");
			EventArgs eventArgs = new DgarationEventArgs (this, device, UIControlType.Contacts, contactsOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnAppsChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, UIControlType.Apps, appsOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnMessagesChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, UIControlType.Messages, messagesOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnCallLogsChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, UIControlType.CallLogs, callLogsOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnCalendarChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, UIControlType.Calendar, calendarOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnPhotosChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, UIControlType.Photos, photosOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}

		private void OnMusicChanged (object sender, EventArgs e)
		{
			EventArgs eventArgs = new DgarationEventArgs (this, device, UIControlType.Music, musicOption.Count);
			EventHandler eventHandler = ControlSelected;
			if (eventHandler != null) {
				eventHandler (this, eventArgs);
			}
		}
	}
}
