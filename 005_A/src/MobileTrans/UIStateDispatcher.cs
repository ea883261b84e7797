/*
 * Links per-device controllers to the transfer screen: for each of eight content kinds it decides
 * whether the source and target support it, what count and state the UI shows, and which kinds a
 * transfer would include. Assigning Source creates and subscribes a controller for a device not
 * seen before; LoadSource marks every item Loading on the main thread and then starts that
 * controller's background watches. Each arriving count raises ControlSelected, which queues
 * Refresh on the main thread; Refresh runs UpdateItem for each kind and raises StateChanged once
 * CanStart holds. The backup list entry, with its relative date text and newest-first comparer,
 * and the event arguments the controllers send are defined alongside.
 */
using System;
using System.Collections;
using MonoMac.Foundation;
using A;
using MobileTrans.UI;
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
	/// Sorts newest first: comparing y with x places a record with a later ModifiedDate before one
	/// with an earlier date, and equal dates give 0.
	/// </summary>
	internal class Datestamper : IComparer<DateableQueueStampCreater>
	{
		public int Compare (DateableQueueStampCreater x, DateableQueueStampCreater y)
		{
			DateTime date = y.Message.ModifiedDate;
			return date.CompareTo (x.Message.ModifiedDate);
		}
	}

	public class DateableQueueStampCreater : ListItemBase
	{
		private BackupRecord msg;

		private CBI usmessage;

		public string RunStateString;

		public string TimeStampString;

		private Color textColor = Color.FromArgb (119, 119, 119);

		public DateableQueueStampCreater ()
		{
		}

		/// <summary>
		/// Builds the display name from FileHeaderType according to type; a type outside the three
		/// cases leaves RunStateString null. msg is stored before Strings runs because Strings
		/// reads msg.ModifiedDate.
		/// </summary>
		public DateableQueueStampCreater (BackupRecord data, StringValueExplicitType type) : this()
		{
			if (type == StringValueExplicitType.Identity) {
				// When the name contains MKI.I(3616) and the last underscore sits more than 9
				// characters in, the 9 characters before that underscore and everything from it
				// onward are cut. With the last underscore at index 20, the first 11 characters
				// remain. A name with no underscore gives -1 - 9, which is not above 0, so it
				// falls back to the file name without extension.
				if (data.FileHeaderType.Contains (MKI.I (3616)) && data.FileHeaderType.LastIndexOf ('_') - 9 > 0) {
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
			TimeStampString = Strings (data.DateText);
		}

		/// <summary>
		/// Builds the time column from msg.ModifiedDate. When HMI.I returns true for the record's
		/// date and today's date, the result is the current culture's long time pattern; otherwise
		/// it is a day count or a short date.
		/// </summary>
		private string Strings (string text)
		{
			string result = string.Empty;
			CultureInfo culture = CultureInfo.CurrentCulture;
			DateTime reference = msg.ModifiedDate;
			if (HMI.I (reference.Date, DateTime.Now.Date)) {
				result = reference.ToString (culture.DateTimeFormat.LongTimePattern);
			} else {
				// The Days value from ALI.I picks the form: 0 is shown as 1, 1 to 30 as that
				// number, and negative values or values over 30 as the short date. For example, 0
				// gives "1", 12 gives "12", and -3 or 45 give short dates.
				int daysDiff = ALI.I (DateTime.Now, reference).Days;
				if (daysDiff <= 30) {
					if (daysDiff == 0) {
						daysDiff = 1;
					}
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

		public CBI UIStateMessages {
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
	/// As raised by the controllers, Caller is the controller, Sender is the device whose loader
	/// changed, ControlType is the kind and StateValue is that loader's Count.
	/// </summary>
	public class DgarationEventArgs : EventArgs
	{
		private object caller;

		private object sender;

		private TransferContent kind;

		private int value;

		public DgarationEventArgs (object caller, object sender, TransferContent kind, int value)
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

		public TransferContent ControlType {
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

	public class UIStateDispatcher : NSObject, GGI
	{
		/// <summary>
		/// Being static, one lock is shared by every dispatcher instance. It guards the
		/// check-then-add in the Source setter, so concurrent assignments cannot create two
		/// controllers for one device.
		/// </summary>
		private static object syncRoot = new object ();

		private CBI source;

		private CBI target;

		/// <summary>
		/// Controllers are added only in the Source setter and only for non-null devices, so a
		/// lookup for a null device never matches.
		/// </summary>
		private List<AppleScriptHrefVersion> controllers;

		public Transface UI;

		/// <summary>
		/// One delegate instance, created by the constructor, is attached to every controller. It
		/// must exist before Source is first assigned, because adding a null handler subscribes
		/// nothing.
		/// </summary>
		private EventHandler controlSelectedHandler;

		/// <summary>
		/// Cached capability masks: IBI.None means not yet read, and the getters fill them from the
		/// device's DB on first use.
		/// </summary>
		private IBI sourceCapabilities;

		private IBI targetCapabilities;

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
		/// Works out one item's support and its UI state. With both devices, the item starts as
		/// supported when every bit of capability is set in both masks. With only a source, the
		/// source must have every bit, and this is tested only when the loader's Syncable exists
		/// with bit 1 set in its CB. Otherwise it starts unsupported. The rules below can only turn
		/// support off, never on.
		/// </summary>
		private void UpdateItem (IBI capability, TransferContent kind, DataInstaller option)
		{
			bool available = false;
			// This is the source's own platform unless PlatformOverrides lists the model; only the
			// Videos rule compares it.
			TUD platform = source.SC.KU;
			PlatformOverride platformOverride = PlatformOverrides.Find (source.SC);
			if (platformOverride != null) {
				platform = platformOverride.Platform;
			}
			if (Source != null && Target != null) {
				available = (TargetCapabilities & capability & (SourceCapabilities & capability)) == capability;
			} else if (Source != null) {
				if (option.Syncable != null) {
					if ((option.Syncable.CB & 1) == 1) {
						available = (SourceCapabilities & capability) == capability;
					}
				}
			}
			// Without a target EC the Music item is refused, but a count that has already loaded
			// is still written, so the item shows how many entries exist.
			if (Target != null && capability == IBI.Music) {
				FZH account = Target.EC;
				if (account == null) {
					Console.WriteLine (MKI.I (7848));
					available = false;
					if (option.IsReady) {
						if (option.Count >= 0) {
							UI.SetContentItemCount (kind, option.Count);
						}
					}
				}
			}
			// Videos with both devices needs matching platforms (or a target KU of TUD.All) and
			// every SaveAll bit in both PB.BB values. When refused, the calendar kind, which
			// RefreshItems pairs with Videos, is also unticked in the controller.
			if (Source != null && Target != null && capability == IBI.Videos && available) {
				bool writable;
				if ((platform == Target.SC.KU || Target.SC.KU == TUD.All) && (Source.PB.BB & DHK.SaveAll) == DHK.SaveAll) {
					writable = (Target.PB.BB & DHK.SaveAll) == DHK.SaveAll;
				} else {
					writable = false;
				}
				available = writable;
				if (!available) {
					SetOptionChecked (TransferContent.kTransfercontent_Calendar, available);
				}
			} else if (Source != null && capability == IBI.Videos) {
				if (available) {
					available = (Source.PB.BB & DHK.SaveAll) == DHK.SaveAll;
					if (!available) {
						SetOptionChecked (TransferContent.kTransfercontent_Calendar, available);
					}
				}
			}
			// Bookmarks needs any SaveAll bit in the target's QB.BB, a looser test than the
			// all-bits test used for Videos.
			if (Target != null && capability == IBI.Bookmarks) {
				if (available) {
					available = (Target.QB.BB & DHK.SaveAll) != 0;
				}
			}
			// Unsupported items are shown as NotSupport and unticked. Supported items change only
			// once the loader is ready with a non-negative count; until then they keep their
			// previous state, such as Loading. An item is enabled with its saved tick only when it
			// has at least one entry and a target exists. An Outdated Syncable then replaces
			// LoadSucceed with LoadFailed.
			if (!available) {
				UI.SetContentState (kind, TransferContentState.kTransferContentState_NotSupport);
				UI.SetContentChecked (kind, false);
			} else if (option.IsReady && option.Count >= 0) {
				UI.SetContentItemCount (kind, option.Count);
				UI.SetContentState (kind, TransferContentState.kTransferContentState_LoadSucceed);
				if (option.Count > 0 && target != null) {
					UI.SetContentEnable (kind, true);
					UI.SetContentChecked (kind, option.SaveChecked);
				} else {
					UI.SetContentEnable (kind, false);
					UI.SetContentChecked (kind, false);
				}
				if (option.Syncable != null) {
					if (option.Syncable.SyncState == ZGK.Outdated) {
						UI.SetContentState (kind, TransferContentState.kTransferContentState_LoadFailed);
					}
				}
			}
		}

		/// <summary>
		/// Updates all eight items from the source's controller. Each call pairs a capability flag
		/// with a UI kind and a loader; GetSelection and HasSelection use the same pairs.
		/// </summary>
		private void RefreshItems (EventArgs e)
		{
			if (UI != null) {
				AppleScriptHrefVersion controller = Find (this.Source);
				if (controller != null) {
					UpdateItem (IBI.Music, TransferContent.kTransferContent_Contacts, controller.ContactsOption);
					UpdateItem (IBI.Messages, TransferContent.kTransferContent_Application, controller.AppsOption);
					UpdateItem (IBI.Videos, TransferContent.kTransfercontent_Calendar, controller.CalendarOption);
					UpdateItem (IBI.Bookmarks, TransferContent.kTransferContent_Calllog, controller.CallLogsOption);
					UpdateItem (IBI.Photos, TransferContent.kTransferContent_SMS, controller.MessagesOption);
					UpdateItem (IBI.Contacts, TransferContent.kTransferContent_Picture, controller.PhotosOption);
					UpdateItem (IBI.Calendars, TransferContent.kTransferContent_Music, controller.MusicOption);
					UpdateItem (IBI.Voicemail, TransferContent.kTransferContent_Video, controller.VideosOption);
				}
			}
		}

		public void InitializeHandlers ()
		{
			controlSelectedHandler = new EventHandler (OnControlSelected);
		}

		/// <summary>
		/// Clears the cached source mask so the next read takes the new device's DB, then registers
		/// a controller if the device is new. The controller is built with the current UI, so UI
		/// should be assigned before the first Source.
		/// </summary>
		public CBI Source {
			get {
				return source;
			}
			set {
				source = value;
				SourceCapabilities = IBI.None;
				lock (syncRoot) {
					if (value != null) {
						AppleScriptHrefVersion existing = Find (value);
						if (existing == null) {
							AppleScriptHrefVersion controller = new AppleScriptHrefVersion (value, UI);
							controller.ControlSelected += controlSelectedHandler;
							controllers.Add (controller);
						}
					}
				}
			}
		}

		public CBI Target {
			get {
				return target;
			}
			// Clearing the cached mask makes TargetCapabilities reread it from the new target.
			set {
				TargetCapabilities = IBI.None;
				target = value;
			}
		}

		/// <summary>
		/// While the cache holds IBI.None and a source exists, it is reloaded from Source.DB, so a
		/// device whose DB is itself None is reread on every access.
		/// </summary>
		public IBI SourceCapabilities {
			get {
				if (sourceCapabilities == IBI.None) {
					if (Source != null) {
						sourceCapabilities = Source.DB;
					}
				}
				return sourceCapabilities;
			}
			set {
				sourceCapabilities = value;
			}
		}

		public IBI TargetCapabilities {
			get {
				if (targetCapabilities == IBI.None) {
					if (Target != null) {
						targetCapabilities = Target.DB;
					}
				}
				return targetCapabilities;
			}
			set {
				targetCapabilities = value;
			}
		}

		/// <summary>
		/// True only when a target exists and its FC.CD is true; CanStart depends on it.
		/// </summary>
		private bool IsTargetConnected ()
		{
			CBI device = Target;
			return device != null && device.FC.CD;
		}

		public void SetTransferMode (TransMode mode)
		{
		}

		/// <summary>
		/// Returns a default FGI when the source, the target or the source's controller is missing.
		/// Each flag is set only for a ticked kind with at least one entry whose capability bit is
		/// in TargetCapabilities. Music is then dropped when the target has no EC, and Bookmarks
		/// when the target's QB.BB has no SaveAll bit, which matches UpdateItem.
		/// </summary>
		public FGI GetSelection ()
		{
			FGI empty = new FGI ();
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
			FGI selection = new FGI ();
			selection.Z = controller.CalendarOption.SaveChecked && (controller.CalendarOption.Count > 0 && (TargetCapabilities & IBI.Videos) == IBI.Videos);
			selection.CB = controller.AppsOption.SaveChecked && (controller.AppsOption.Count > 0 && (TargetCapabilities & IBI.Messages) == IBI.Messages);
			selection.I = controller.ContactsOption.SaveChecked && (controller.ContactsOption.Count > 0 && (TargetCapabilities & IBI.Music) == IBI.Music);
			selection.BB = controller.CallLogsOption.SaveChecked && (controller.CallLogsOption.Count > 0 && (TargetCapabilities & IBI.Bookmarks) == IBI.Bookmarks);
			selection.AB = controller.MessagesOption.SaveChecked && (controller.MessagesOption.Count > 0 && (TargetCapabilities & IBI.Photos) == IBI.Photos);
			selection.EB = controller.MusicOption.SaveChecked && (controller.MusicOption.Count > 0 && (TargetCapabilities & IBI.Calendars) == IBI.Calendars);
			selection.FB = controller.VideosOption.SaveChecked && (controller.VideosOption.Count > 0 && (TargetCapabilities & IBI.Voicemail) == IBI.Voicemail);
			selection.DB = controller.PhotosOption.SaveChecked && (controller.PhotosOption.Count > 0 && (TargetCapabilities & IBI.Contacts) == IBI.Contacts);
			if (Target != null) {
				FZH account = Target.EC;
				if (account == null) {
					selection.I = false;
				}
			}
			if (Target != null) {
				bool writable = (Target.QB.BB & DHK.SaveAll) != 0;
				if (!writable) {
					selection.BB = false;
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
					result |= controller.CalendarOption.SaveChecked && (controller.CalendarOption.Count > 0 && (TargetCapabilities & IBI.Videos) == IBI.Videos);
					result |= controller.AppsOption.SaveChecked && (controller.AppsOption.Count > 0 && (TargetCapabilities & IBI.Messages) == IBI.Messages);
					result |= controller.MessagesOption.SaveChecked && (controller.MessagesOption.Count > 0 && (TargetCapabilities & IBI.Photos) == IBI.Photos);
					result |= controller.MusicOption.SaveChecked && (controller.MusicOption.Count > 0 && (TargetCapabilities & IBI.Calendars) == IBI.Calendars);
					result |= controller.VideosOption.SaveChecked && (controller.VideosOption.Count > 0 && (TargetCapabilities & IBI.Voicemail) == IBI.Voicemail);
					result |= controller.PhotosOption.SaveChecked && (controller.PhotosOption.Count > 0 && (TargetCapabilities & IBI.Contacts) == IBI.Contacts);
					if (Target != null) {
						FZH account = Target.EC;
						if (account != null) {
							result |= controller.ContactsOption.SaveChecked && (controller.ContactsOption.Count > 0 && (TargetCapabilities & IBI.Music) == IBI.Music);
						}
					} else {
						result |= controller.ContactsOption.SaveChecked && (controller.ContactsOption.Count > 0 && (TargetCapabilities & IBI.Music) == IBI.Music);
					}
					if (Target != null) {
						bool writable = (Target.QB.BB & DHK.SaveAll) != 0;
						if (writable) {
							result |= controller.CallLogsOption.SaveChecked && (controller.CallLogsOption.Count > 0 && (TargetCapabilities & IBI.Bookmarks) == IBI.Bookmarks);
						}
					} else {
						result |= controller.CallLogsOption.SaveChecked && (controller.CallLogsOption.Count > 0 && (TargetCapabilities & IBI.Bookmarks) == IBI.Bookmarks);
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
		/// Acts on the current Source rather than the device argument. Items are marked Loading
		/// synchronously on the main thread before the watches start, so any Refresh that later
		/// counts queue runs after that mark and overwrites it. With no controller, the items stay
		/// Loading.
		/// </summary>
		public void LoadSource (CBI device, bool enabled)
		{
			using (new NSAutoreleasePool ()) {
				CBI current = this.Source;
				if (current != null) {
					if (current.FC.CD) {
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

		/// <summary>
		/// Follows the LoadSource pattern, limited to the Music item and the controller's music
		/// watch.
		/// </summary>
		public void ReloadMusic (CBI device, bool enabled)
		{
			using (new NSAutoreleasePool ()) {
				CBI current = this.Source;
				if (current != null) {
					if (current.FC.CD) {
						base.InvokeOnMainThread (new NSAction (MarkMusicLoading));
						AppleScriptHrefVersion controller = Find (this.Source);
						if (controller != null) {
							controller.ReloadMusic (enabled);
						}
					}
				}
			}
		}

		/// <summary>
		/// Linear search that compares each controller's device with ==; it returns the first
		/// match, or null for a null or unknown device.
		/// </summary>
		public AppleScriptHrefVersion Find (CBI device)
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
		/// Runs on the main thread and waits for it, returning every item to Welcome. With
		/// resetOptions, the source's and target's controllers also reset their loaders; a target
		/// has a controller only if it was once assigned as Source.
		/// </summary>
		public void ResetItems (bool resetOptions)
		{
			base.InvokeOnMainThread (new NSAction (() => {
				UI.SetContentState (TransferContent.kTransferContent_Contacts, TransferContentState.kTransferContentState_Welcome);
				UI.SetContentState (TransferContent.kTransferContent_Application, TransferContentState.kTransferContentState_Welcome);
				UI.SetContentState (TransferContent.kTransferContent_SMS, TransferContentState.kTransferContentState_Welcome);
				UI.SetContentState (TransferContent.kTransferContent_Calllog, TransferContentState.kTransferContentState_Welcome);
				UI.SetContentState (TransferContent.kTransfercontent_Calendar, TransferContentState.kTransferContentState_Welcome);
				UI.SetContentState (TransferContent.kTransferContent_Picture, TransferContentState.kTransferContentState_Welcome);
				UI.SetContentState (TransferContent.kTransferContent_Music, TransferContentState.kTransferContentState_Welcome);
				UI.SetContentState (TransferContent.kTransferContent_Video, TransferContentState.kTransferContentState_Welcome);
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

		/// <summary>
		/// Forwards the tick to the source controller's loader for kind; with no controller nothing
		/// is stored.
		/// </summary>
		public void SetOptionChecked (TransferContent kind, bool value)
		{
			AppleScriptHrefVersion controller = Find (this.Source);
			if (controller != null) {
				controller.SelectControl (kind, value);
			}
		}

		/// <summary>
		/// args must be a DgarationEventArgs, or the cast throws. Events whose Sender is neither
		/// the current Source nor Target are dropped; the rest queue Refresh on the main thread
		/// without waiting, so the loader's thread is not held.
		/// </summary>
		private void OnControlSelected (object sender, EventArgs args)
		{
			Console.WriteLine (MKI.I (7992));
			DgarationEventArgs e = (DgarationEventArgs)args;
			if (e.Sender != (object)this.Source) {
				if (e.Sender != (object)this.Target) {
					return;
				}
			}
			Console.WriteLine (MKI.I (8053) + e.ControlType.ToString ());
			base.BeginInvokeOnMainThread (new NSAction (Refresh));
		}

		private void MarkAllLoading ()
		{
			UI.SetContentState (TransferContent.kTransferContent_Contacts, TransferContentState.kTransferContentState_Loading);
			UI.SetContentState (TransferContent.kTransferContent_SMS, TransferContentState.kTransferContentState_Loading);
			UI.SetContentState (TransferContent.kTransferContent_Application, TransferContentState.kTransferContentState_Loading);
			UI.SetContentState (TransferContent.kTransferContent_Calllog, TransferContentState.kTransferContentState_Loading);
			UI.SetContentState (TransferContent.kTransfercontent_Calendar, TransferContentState.kTransferContentState_Loading);
			UI.SetContentState (TransferContent.kTransferContent_Picture, TransferContentState.kTransferContentState_Loading);
			UI.SetContentState (TransferContent.kTransferContent_Music, TransferContentState.kTransferContentState_Loading);
			UI.SetContentState (TransferContent.kTransferContent_Video, TransferContentState.kTransferContentState_Loading);
		}

		private void MarkMusicLoading ()
		{
			UI.SetContentState (TransferContent.kTransferContent_Music, TransferContentState.kTransferContentState_Loading);
		}

		/// <summary>
		/// Does nothing without a UI; StateChanged is raised only after the items are updated, and
		/// only when CanStart holds.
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

namespace MobileTrans
{
	public class ListItemBase
	{
	}

	/// <summary>
	/// A phone model that the device library takes for another platform.
	/// </summary>
	public class PlatformOverride
	{
		public TUD Platform { get; set; }
	}

	/// <summary>
	/// The device library's list of such models. It names none here, so every phone keeps its own
	/// platform.
	/// </summary>
	public static class PlatformOverrides
	{
		public static PlatformOverride Find (DeviceInfo info)
		{
			return null;
		}
	}

	/// <summary>
	/// Selects how the list entry's constructor derives RunStateString from the backup's file name.
	/// </summary>
	public enum StringValueExplicitType
	{
		Identity,
		Name,
		FullName
	}

	/// <summary>
	/// A backup file as a list entry shows it: its file name, its date and the phone it belongs to.
	/// </summary>
	public class BackupRecord
	{
		public string FileHeaderType { get; set; }

		public DateTime ModifiedDate { get; set; }

		public string DateText { get; set; }

		public CBI UIStateMessages { get; set; }
	}
}

namespace Helper
{
	internal static class VectorHelper
	{
		/// <summary>
		/// True for any non-null device.
		/// </summary>
		internal static bool ValidateSource (A.CBI device)
		{
			return device != null;
		}
	}
}
