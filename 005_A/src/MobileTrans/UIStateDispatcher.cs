using System;
using System.Collections;
using MonoMac.Foundation;
using Helper;
using MonoMac.AppKit;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.ComponentModel;

namespace MobileTrans
{
	/// <summary>
	/// Orders backup entries newest first: y is compared against x, so a later ModifiedDate sorts
	/// ahead of an earlier one.
	/// </summary>
	internal class Datestamper : IComparer<DateableQueueStampCreater>
	{
		public int Compare (DateableQueueStampCreater x, DateableQueueStampCreater y)
		{
			DateTime date = y.Message.ModifiedDate;
			return date.CompareTo (x.Message.ModifiedDate);
		}
	}

	/// <summary>
	/// List entry for one backup record, holding the display name in RunStateString and a relative
	/// or absolute date in TimeStampString.
	/// </summary>
	public class DateableQueueStampCreater : ListItemBase
	{
		private BackupRecord msg;

		private ConnectedDevice usmessage;

		public string RunStateString;

		public string TimeStampString;

		private Color textColor = Color.FromArgb (119, 119, 119);

		public DateableQueueStampCreater ()
		{
		}

		/// <summary>
		/// The type argument picks how much of FileHeaderType is shown; a type matching none of the
		/// branches leaves RunStateString null.
		/// </summary>
		public DateableQueueStampCreater (BackupRecord data, StringValueExplicitType type) : this()
		{
			if (type == StringValueExplicitType.Identity) {
				// Trims the last underscore and the nine characters before it, but only when the
				// cut point is past index 0; shorter names fall back to the bare file name so
				// Substring never gets a zero or negative length.
				if (data.FileHeaderType.Contains (StringTable.Get (3616)) && data.FileHeaderType.LastIndexOf ('_') - 9 > 0) {
					RunStateString = data.FileHeaderType.Substring (0, data.FileHeaderType.LastIndexOf ('_') - 9);
				} else {
					RunStateString = Path.GetFileNameWithoutExtension (data.FileHeaderType);
				}
			} else if (type == StringValueExplicitType.Name) {
				RunStateString = Path.GetFileNameWithoutExtension (data.FileHeaderType);
			} else if (type == StringValueExplicitType.FullName) {
				RunStateString = data.FileHeaderType;
			}
			this.msg = data;
			this.usmessage = data.UIStateMessages;
			bool value = VectorHelper.ValidateSource (usmessage);
			// The text argument is not read; the stamp is always built from the record's
			// ModifiedDate.
			TimeStampString = Strings (data.DateText);
		}

		/// <summary>
		/// Same-day records show the time of day; records up to 30 days old show a day count; older
		/// or future-dated records show the short date.
		/// </summary>
		private string Strings (string text)
		{
			string result = string.Empty;
			CultureInfo culture = CultureInfo.CurrentCulture;
			DateTime reference = msg.ModifiedDate;
			if (DateHandling.AreDatesEqual (reference.Date, DateTime.Now.Date)) {
				result = reference.ToString (culture.DateTimeFormat.LongTimePattern);
			} else {
				int daysDiff = DateCalculation.Difference (DateTime.Now, reference).Days;
				if (daysDiff <= 30) {
					// A record from yesterday evening can be less than 24 hours old and give 0
					// days, so it is shown as 1 rather than 0.
					if (daysDiff == 0) {
						daysDiff = 1;
					}
					// A negative count means the date is in the future, and those fall through to
					// the short date.
					if (daysDiff > 0) {
						result = daysDiff.ToString ();
					} else {
						result = reference.ToString (culture.DateTimeFormat.ShortDatePattern);
					}
				} else {
					result = reference.ToString (culture.DateTimeFormat.ShortDatePattern);
				}
			}
			return result;
		}

		public ConnectedDevice UIStateMessages {
			get {
				return  usmessage;
			}
		}

		public BackupRecord Message {
			get {
				return  msg;
			}
		}
	}

	/// <summary>
	/// Carries which option changed (ControlType), for which device (Sender), and its count at the
	/// time of the change.
	/// </summary>
	public class DgarationEventArgs : EventArgs
	{
		private object caller;

		private object sender;

		private UIControlType kind;

		private int value;

		public DgarationEventArgs (object caller, object sender, UIControlType kind, int value)
		{
			this.caller = caller;
			this.sender = sender;
			this.kind = kind;
			this.value = value;
		}

		public object Caller {
			get {
				return  caller;
			}
		}

		public object Sender {
			get {
				return  sender;
			}
		}

		public UIControlType ControlType {
			get {
				return  kind;
			}
		}

		public int StateValue {
			get {
				return  value;
			}
		}
	}

	/// <summary>
	/// Keeps one AppleScriptHrefVersion per source device and turns their option states into the
	/// transfer window's item states.
	/// </summary>
	public class UIStateDispatcher : NSObject, ITransferStateProvider
	{
		private static object syncRoot = new object ();

		private ConnectedDevice source;

		private ConnectedDevice target;

		private List<AppleScriptHrefVersion> controllers;

		public TransferViewController UI;

		private EventHandler controlSelectedHandler;

		private ContentCapability sourceCapabilities;

		private ContentCapability targetCapabilities;

		public event EventHandler StateChanged;

		public UIStateDispatcher ()
		{
			controllers = new List<AppleScriptHrefVersion> ();
			InitializeHandlers ();
		}

		private void OnStateChanged (EventArgs e)
		{
			EventHandler handler = StateChanged;
			if (handler != null) {
				handler (this, e);
			}
		}

		/// <summary>
		/// Decides whether one content kind can be offered and pushes its state, count and checkbox
		/// to the UI; source must be set before this is called because its platform is read first.
		/// </summary>
		private void UpdateItem (ContentCapability capability, UIControlType kind, ContentOption option)
		{
			bool available = false;
			DevicePlatform platform = source.Info.Platform;
			PlatformOverride platformOverride = PlatformOverrides.Find (source.Info);
			if (platformOverride != null) {
				platform = platformOverride.Platform;
			}
			if (Source != null && Target != null) {
				// With both phones present, the kind must be in both capability sets.
				available = (TargetCapabilities & capability & (SourceCapabilities & capability)) == capability;
			} else if (Source != null) {
				if (option.Status != null) {
					if ((option.Status.Access & AccessRights.Read) == AccessRights.Read) {
						available = (SourceCapabilities & capability) == capability;
					}
				}
			}
			// With no account for the target, contacts are disabled, but a loaded count is still
			// shown.
			if (Target != null && capability == ContentCapability.Contacts) {
				AccountRecord account = AccountStore.Find (Target.AccountId);
				if (account == null) {
					Console.WriteLine (StringTable.Get (7848));
					available = false;
					if (option.IsLoaded) {
						if (option.Count >= 0) {
							UI.SetItemCount (kind, option.Count);
						}
					}
				}
			}
			if (Source != null && Target != null && capability == ContentCapability.Calendar && available) {
				bool writable;
				// Calendar copies only between phones of the same platform, or to a target with
				// platform Any, and need write access on both sides; otherwise the saved check is
				// cleared too.
				if ((platform == Target.Info.Platform || Target.Info.Platform == DevicePlatform.Any) && (Source.Features.Access & AccessRights.Write) == AccessRights.Write) {
					writable = (Target.Features.Storage.Access & AccessRights.Write) == AccessRights.Write;
				} else {
					writable = false;
				}
				available = writable;
				if (!available) {
					SetOptionChecked (UIControlType.Calendar, available);
				}
			} else if (Source != null && capability == ContentCapability.Calendar) {
				if (available) {
					available = (Source.Features.Access & AccessRights.Write) == AccessRights.Write;
					if (!available) {
						SetOptionChecked (UIControlType.Calendar, available);
					}
				}
			}
			if (Target != null && capability == ContentCapability.CallLogs) {
				if (available) {
					available = (Target.Services.Telephony.Access & AccessRights.Write) != 0;
				}
			}
			// Every disabled item is also unchecked, so no unavailable kind stays selected.
			if (!available) {
				UI.SetItemState (kind, ItemState.Disabled);
				UI.SetItemChecked (kind, false);
			} else if (option.IsLoaded && option.Count >= 0) {
				UI.SetItemCount (kind, option.Count);
				UI.SetItemState (kind, ItemState.Ready);
				// An item with a zero count, or with no target yet, is shown as ready but cannot
				// be checked.
				if (option.Count > 0 && target != null) {
					UI.SetItemEnabled (kind, true);
					UI.SetItemChecked (kind, option.SaveChecked);
				} else {
					UI.SetItemEnabled (kind, false);
					UI.SetItemChecked (kind, false);
				}
				if (option.Status != null) {
					// Failed replaces Ready after the count has been set, so the count stays
					// visible.
					if (option.Status.SyncState == SyncStatus.Failed) {
						UI.SetItemState (kind, ItemState.Failed);
					}
				}
			}
		}

		/// <summary>
		/// Refreshes all eight kinds from the current source's controller; does nothing without a
		/// UI or a controller.
		/// </summary>
		private void RefreshItems (EventArgs e)
		{
			if (UI != null) {
				AppleScriptHrefVersion controller = Find (this.Source);
				if (controller != null) {
					UpdateItem (ContentCapability.Contacts, UIControlType.Contacts, controller.ContactsOption);
					UpdateItem (ContentCapability.Apps, UIControlType.Apps, controller.AppsOption);
					UpdateItem (ContentCapability.Calendar, UIControlType.Calendar, controller.CalendarOption);
					UpdateItem (ContentCapability.CallLogs, UIControlType.CallLogs, controller.CallLogsOption);
					UpdateItem (ContentCapability.Messages, UIControlType.Messages, controller.MessagesOption);
					UpdateItem (ContentCapability.Photos, UIControlType.Photos, controller.PhotosOption);
					UpdateItem (ContentCapability.Music, UIControlType.Music, controller.MusicOption);
					UpdateItem (ContentCapability.Videos, UIControlType.Videos, controller.VideosOption);
				}
			}
		}

		public void InitializeHandlers ()
		{
			controlSelectedHandler = new EventHandler (OnControlSelected);
		}

		public ConnectedDevice Source {
			get {
				return source;
			}
			// Setting a source clears the cached capabilities so they are read from the new
			// device. A controller is added once per device and never removed, so switching back
			// reuses its loaded options.
			set {
				source = value;
				SourceCapabilities = ContentCapability.None;
				lock (syncRoot) {
					if (value != null) {
						AppleScriptHrefVersion existing = Find (value);
						if (existing == null) {
							// UI is passed as it is now; a UI assigned later does not reach
							// controllers already created.
							AppleScriptHrefVersion controller = new AppleScriptHrefVersion (value, UI);
							controller.ControlSelected += controlSelectedHandler;
							controllers.Add (controller);
						}
					}
				}
			}
		}

		public ConnectedDevice Target {
			get {
				return target;
			}
			set {
				// Clearing the cache first makes the next read take the new target's capabilities.
				TargetCapabilities = ContentCapability.None;
				target = value;
			}
		}

		public ContentCapability SourceCapabilities {
			get {
				// None serves as "not yet read", so a device that reports None is asked again on
				// every read.
				if (sourceCapabilities == ContentCapability.None) {
					if (Source != null) {
						sourceCapabilities = Source.Capabilities;
					}
				}
				return sourceCapabilities;
			}
			set {
				sourceCapabilities = value;
			}
		}

		public ContentCapability TargetCapabilities {
			get {
				if (targetCapabilities == ContentCapability.None) {
					if (Target != null) {
						targetCapabilities = Target.Capabilities;
					}
				}
				return targetCapabilities;
			}
			set {
				targetCapabilities = value;
			}
		}

		private bool IsTargetConnected ()
		{
			ConnectedDevice device = Target;
			return device != null && device.Connection.IsConnected;
		}

		public void SetTransferMode (TransferMode mode)
		{
		}

		/// <summary>
		/// Returns an empty selection unless both phones and a source controller exist. A kind is
		/// chosen only if checked, non-empty and supported by the target.
		/// </summary>
		public TransferSelection GetSelection ()
		{
			TransferSelection empty = new TransferSelection ();
			if (Source == null) {
				return empty;
			}
			if (Target == null) {
				return empty;
			}
			AppleScriptHrefVersion controller = Find (Source);
			if (controller == null) {
				return empty;
			}
			TransferSelection selection = new TransferSelection ();
			selection.Calendar = controller.CalendarOption.SaveChecked && (controller.CalendarOption.Count > 0 && (TargetCapabilities & ContentCapability.Calendar) == ContentCapability.Calendar);
			selection.Apps = controller.AppsOption.SaveChecked && (controller.AppsOption.Count > 0 && (TargetCapabilities & ContentCapability.Apps) == ContentCapability.Apps);
			selection.Contacts = controller.ContactsOption.SaveChecked && (controller.ContactsOption.Count > 0 && (TargetCapabilities & ContentCapability.Contacts) == ContentCapability.Contacts);
			selection.CallLogs = controller.CallLogsOption.SaveChecked && (controller.CallLogsOption.Count > 0 && (TargetCapabilities & ContentCapability.CallLogs) == ContentCapability.CallLogs);
			selection.Messages = controller.MessagesOption.SaveChecked && (controller.MessagesOption.Count > 0 && (TargetCapabilities & ContentCapability.Messages) == ContentCapability.Messages);
			selection.Music = controller.MusicOption.SaveChecked && (controller.MusicOption.Count > 0 && (TargetCapabilities & ContentCapability.Music) == ContentCapability.Music);
			selection.Videos = controller.VideosOption.SaveChecked && (controller.VideosOption.Count > 0 && (TargetCapabilities & ContentCapability.Videos) == ContentCapability.Videos);
			selection.Photos = controller.PhotosOption.SaveChecked && (controller.PhotosOption.Count > 0 && (TargetCapabilities & ContentCapability.Photos) == ContentCapability.Photos);
			// These repeat the contacts and call log checks of UpdateItem, so a checked item that
			// the target cannot take is still dropped.
			if (Target != null) {
				AccountRecord account = AccountStore.Find (Target.AccountId);
				if (account == null) {
					selection.Contacts = false;
				}
			}
			if (Target != null) {
				bool writable = (Target.Services.Telephony.Access & AccessRights.Write) != 0;
				if (!writable) {
					selection.CallLogs = false;
				}
			}
			return selection;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool CanStart {
			get {
				bool result = false;
				bool loaded = false;
				AppleScriptHrefVersion controller = Find (Source);
				if (controller != null) {
					loaded = controller.AllLoaded;
				}
				result = loaded && IsTargetConnected ();
				return result;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool HasSelection {
			get {
				bool result = false;
				AppleScriptHrefVersion controller = Find (Source);
				if (controller != null) {
					result |= controller.CalendarOption.SaveChecked && (controller.CalendarOption.Count > 0 && (TargetCapabilities & ContentCapability.Calendar) == ContentCapability.Calendar);
					result |= controller.AppsOption.SaveChecked && (controller.AppsOption.Count > 0 && (TargetCapabilities & ContentCapability.Apps) == ContentCapability.Apps);
					result |= controller.MessagesOption.SaveChecked && (controller.MessagesOption.Count > 0 && (TargetCapabilities & ContentCapability.Messages) == ContentCapability.Messages);
					result |= controller.MusicOption.SaveChecked && (controller.MusicOption.Count > 0 && (TargetCapabilities & ContentCapability.Music) == ContentCapability.Music);
					result |= controller.VideosOption.SaveChecked && (controller.VideosOption.Count > 0 && (TargetCapabilities & ContentCapability.Videos) == ContentCapability.Videos);
					result |= controller.PhotosOption.SaveChecked && (controller.PhotosOption.Count > 0 && (TargetCapabilities & ContentCapability.Photos) == ContentCapability.Photos);
					if (Target != null) {
						AccountRecord account = AccountStore.Find (Target.AccountId);
						if (account != null) {
							result |= controller.ContactsOption.SaveChecked && (controller.ContactsOption.Count > 0 && (TargetCapabilities & ContentCapability.Contacts) == ContentCapability.Contacts);
						}
					} else {
						result |= controller.ContactsOption.SaveChecked && (controller.ContactsOption.Count > 0 && (TargetCapabilities & ContentCapability.Contacts) == ContentCapability.Contacts);
					}
					if (Target != null) {
						bool writable = (Target.Services.Telephony.Access & AccessRights.Write) != 0;
						if (writable) {
							result |= controller.CallLogsOption.SaveChecked && (controller.CallLogsOption.Count > 0 && (TargetCapabilities & ContentCapability.CallLogs) == ContentCapability.CallLogs);
						}
					} else {
						result |= controller.CallLogsOption.SaveChecked && (controller.CallLogsOption.Count > 0 && (TargetCapabilities & ContentCapability.CallLogs) == ContentCapability.CallLogs);
					}
				}
				return result;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool SourceContactsSelected {
			get {
				bool result = false;
				foreach (AppleScriptHrefVersion controller in controllers) {
					if (controller.UIStateMessages == Source) {
						result = controller.CurrentSaveDataBlock;
						break;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// The device argument is ignored; this always loads for the current source, and only while
		/// it is connected. The items are marked as loading before loading starts.
		/// </summary>
		public void LoadSource (ConnectedDevice device, bool enabled)
		{
			using (new NSAutoreleasePool ()) {
				ConnectedDevice current = this.Source;
				if (current != null) {
					if (current.Connection.IsConnected) {
						base.InvokeOnMainThread (new NSAction (MarkAllLoading));
						AppleScriptHrefVersion controller = Find (this.Source);
						if (controller == null) {
							return;
						}
						controller.SelectControl (enabled);
					}
				}
			}
		}

		public void ReloadMusic (ConnectedDevice device, bool enabled)
		{
			using (new NSAutoreleasePool ()) {
				ConnectedDevice current = this.Source;
				if (current != null) {
					if (current.Connection.IsConnected) {
						base.InvokeOnMainThread (new NSAction (MarkMusicLoading));
						AppleScriptHrefVersion controller = Find (this.Source);
						if (controller != null) {
							controller.ReloadMusic (false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches by reference, so a different ConnectedDevice object for the same phone is not
		/// found.
		/// </summary>
		public AppleScriptHrefVersion Find (ConnectedDevice device)
		{
			AppleScriptHrefVersion result = null;
			if (device == null) {
				return result;
			}
			foreach (AppleScriptHrefVersion controller in controllers) {
				if (controller.UIStateMessages == device) {
					result = controller;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Runs on the main thread, because it updates the window.
		/// </summary>
		public void ResetItems (bool resetOptions)
		{
			base.InvokeOnMainThread (new NSAction (() => {
				UI.SetItemState (UIControlType.Contacts, ItemState.None);
				UI.SetItemState (UIControlType.Apps, ItemState.None);
				UI.SetItemState (UIControlType.Messages, ItemState.None);
				UI.SetItemState (UIControlType.CallLogs, ItemState.None);
				UI.SetItemState (UIControlType.Calendar, ItemState.None);
				UI.SetItemState (UIControlType.Photos, ItemState.None);
				UI.SetItemState (UIControlType.Music, ItemState.None);
				UI.SetItemState (UIControlType.Videos, ItemState.None);
				if (resetOptions) {
					AppleScriptHrefVersion sourceController = Find (Source);
					if (sourceController != null) {
						sourceController.ResetAll ();
					}
					AppleScriptHrefVersion targetController = Find (Target);
					if (targetController != null) {
						targetController.ResetAll ();
					}
				}
			}));
		}

		public void SetOptionChecked (UIControlType kind, bool value)
		{
			AppleScriptHrefVersion controller = Find (this.Source);
			if (controller != null) {
				controller.SelectControl (kind, value);
			}
		}

		/// <summary>
		/// Ignores changes from phones that are neither the source nor the target. The refresh is
		/// queued rather than run directly because option events can arrive on worker threads.
		/// </summary>
		private void OnControlSelected (object sender, EventArgs args)
		{
			Console.WriteLine (StringTable.Get (7992));
			DgarationEventArgs e = (DgarationEventArgs)args;
			if (e.Sender != (object)this.Source) {
				if (e.Sender != (object)this.Target) {
					return;
				}
			}
			Console.WriteLine (StringTable.Get (8053) + e.ControlType.ToString ());
			base.BeginInvokeOnMainThread (new NSAction (Refresh));
		}

		private void MarkAllLoading ()
		{
			UI.SetItemState (UIControlType.Contacts, ItemState.Loading);
			UI.SetItemState (UIControlType.Messages, ItemState.Loading);
			UI.SetItemState (UIControlType.Apps, ItemState.Loading);
			UI.SetItemState (UIControlType.CallLogs, ItemState.Loading);
			UI.SetItemState (UIControlType.Calendar, ItemState.Loading);
			UI.SetItemState (UIControlType.Photos, ItemState.Loading);
			UI.SetItemState (UIControlType.Music, ItemState.Loading);
			UI.SetItemState (UIControlType.Videos, ItemState.Loading);
		}

		private void MarkMusicLoading ()
		{
			UI.SetItemState (UIControlType.Music, ItemState.Loading);
		}

		/// <summary>
		/// StateChanged is raised only after all options are loaded and the target is connected.
		/// </summary>
		private void Refresh ()
		{
			if (UI != null) {
				RefreshItems (EventArgs.Empty);
				if (CanStart) {
					OnStateChanged (EventArgs.Empty);
				}
			}
		}
	}
}
