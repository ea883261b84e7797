/*
 * Builds the per-device settings model for moving data between two devices, plus the list items
 * that show stored backups. BackupItemView turns a BackupItem into a title and a relative date
 * text, and BackupComparer orders those views newest first. DeviceSettingsView owns eight category
 * views for one device and raises SettingValueChanged with a BackupTooltipArgs whenever one of
 * them reports a change. DeviceSettingsManager keeps one DeviceSettingsView per device and tracks
 * the current iOS and iCloud devices. It handles those change events by recomputing every
 * category's state on the main thread and pushing it to Handler, then raising SettingsLoaded once
 * everything is ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Timer = System.Threading.Timer;

using MobileDevice;
using Transface;

namespace MobileTrans
{
	/// <summary>
	/// Used to sort backup views with the most recently modified backup first.
	/// </summary>
	class BackupComparer : IComparer<BackupItemView>
	{
		public BackupComparer ()
		{
		}

		/// <summary>
		/// The arguments are deliberately swapped (y against x) so the order is descending. For
		/// example, a backup modified on day 10 sorts before one modified on day 3.
		/// </summary>
		public int Compare(BackupItemView x, BackupItemView y)
		{
			return y.Item.DateModified.CompareTo (x.Item.DateModified);
		}
	}


	/// <summary>
	/// Holds the display text for one backup: title depends on the chosen ordering and subTitle
	/// comes from format. It also keeps the backup and its device for later lookups.
	/// </summary>
	public class BackupItemView : BackupBaseView
	{
		/// <summary>
		/// An opaque mid-grey (all three channels 119).
		/// </summary>
		Color blackColor = Color.FromArgb (119, 119, 119);
		private BackupItem currentItem;
		private YMP currentDevice;
		public string title;
		public string subTitle;

		public BackupItemView () : base ()
		{
		}

		/// <summary>
		/// The title is chosen per ordering type. For any other BackupViewOrderType value the
		/// switch matches nothing, so title stays null.
		/// </summary>
		public BackupItemView (BackupItem backup, BackupViewOrderType type) : this ()
		{
			switch (type) {
			case BackupViewOrderType.Name:
				// When the name contains the JKP.I(3693) text, the title ends nine characters
				// before the last underscore. For example, if the last '_' is at index 16,
				// Substring(0, 7) keeps the first seven characters. Otherwise the title is the
				// name without its extension.
				title = backup.Name.Contains (JKP.I (3693)) ? backup.Name.Substring (0, backup.Name.LastIndexOf ('_') - 9) : Path.GetFileNameWithoutExtension (backup.Name);
				break;
			case BackupViewOrderType.Category:
				title = Path.GetFileNameWithoutExtension (backup.Name);
				break;
			case BackupViewOrderType.Num:
				title = backup.Name;
				break;
			}

			currentItem = backup;
			currentDevice = backup.Device;

			// The subtitle is computed once here, so it does not change as time passes after the
			// view is built.
			subTitle = format (backup.DateModified);
		}

		/// <summary>
		/// Picks one of three forms: a long time string when XCP.I accepts the date as today, a
		/// bare day count for up to 30 days, and the culture's short date otherwise.
		/// </summary>
		private string format(DateTime date) {
			string dateStr = string.Empty;
			System.Globalization.CultureInfo currentCultureInfo = System.Globalization.CultureInfo.CurrentCulture;
			if (XCP.I (date.Date, DateTime.Now.Date)) {
				dateStr = date.ToString (currentCultureInfo.DateTimeFormat.LongTimePattern);
			} else {
				// Only the Days component of the value returned by WFP.I is used, so hours and
				// minutes are dropped.
				int dayNum = WFP.I (DateTime.Now, date).Days;
				if (dayNum <= 30) {
					// A count of 0 on a date that was not accepted as today is raised to 1, so the
					// text never shows "0".
					if (dayNum == 0) {
						dayNum = 1;
					}
					// Negative counts (dayNum < 0) still pass the <= 30 test and end up here,
					// where they fall back to the short date. For example, -2 gives the
					// ShortDatePattern text, while 5 gives "5".
					if (dayNum > 0) {
						dateStr = dayNum.ToString () ;
					} else
						dateStr = date.ToString (currentCultureInfo.DateTimeFormat.ShortDatePattern);
				} else {
					dateStr = date.ToString (currentCultureInfo.DateTimeFormat.ShortDatePattern);
				}
			}
			return dateStr;
		}

		public YMP Device {
			get {
				return currentDevice;
			}
		}

		public BackupItem Item {
			get {
				return currentItem;
			}
		}
	}

	/// <summary>
	/// Event payload for a setting change: who raised it, which device, which category, and that
	/// category's current Number.
	/// </summary>
	public class BackupTooltipArgs : EventArgs
	{
		private object sender;
		private object device;
		private HZN type;
		private int val;

		public BackupTooltipArgs( object _sender, object _device, HZN _type, int _val )
		{
			sender = _sender;
			device = _device;
			type = _type;
			val = _val;
		}

		public object Sender
		{
			get{
				return sender;
			}
		}
		public object Device
		{
			get{
				return device;
			}
		}
		public HZN OpType
		{
			get{
				return type;
			}
		}
		/// <summary>
		/// Filled by the DeviceSettingsView handlers with the matching category view's Number at
		/// the moment the event is raised.
		/// </summary>
		public int BackupNumber
		{
			get{
				return val;
			}
		}
	}

	public partial class DeviceSettingsView : NSObject
	{
		private YMP device;
		private VKP callLogView;
		private WKP contactsView;
		private PKP messagesView;
		private OKP iBookView;
		private SKP callHistoryView;
		private XKP notesView;
		private QKP voiceMemoView;
		private BKP audioBooksView;
		/// <summary>
		/// Set to false in the constructor before init runs.
		/// </summary>
		private bool isClosing;

		private bool isAlert;
		private NSAlert currentAlert;
		public MZN Handler;

		/// <summary>
		/// Backing delegate for SettingValueChanged. The handlers copy it to a local before
		/// invoking it.
		/// </summary>
		private EventHandler _settingValueChangedHandler;

		public DeviceSettingsView (YMP device, MZN _handler)
		{
			isClosing = false;
			this.device = device;
			Handler = _handler;
			init ();
		}

		/// <summary>
		/// Custom accessors that update the delegate without locks. Each iteration combines or
		/// removes the handler against a snapshot, and CompareExchange stores the result only if
		/// the field still holds that snapshot. Otherwise the loop retries with the newer value, so
		/// concurrent subscribers are not lost.
		/// </summary>
		public event EventHandler SettingValueChanged {

			add {
				EventHandler leftInternal = _settingValueChangedHandler;
				EventHandler comparand;
				do {
					comparand = leftInternal;
					leftInternal = System.Threading.Interlocked.CompareExchange (ref _settingValueChangedHandler,  (EventHandler)Delegate.Combine(comparand, value),  leftInternal);
				} while ((object)leftInternal != (object)comparand);
			}

			remove {
				EventHandler leftInternal = _settingValueChangedHandler;
				EventHandler comparand;
				do {
					comparand = leftInternal;
					leftInternal = System.Threading.Interlocked.CompareExchange (ref _settingValueChangedHandler,  (EventHandler)Delegate.Remove(comparand, value),  leftInternal);
				} while ((object)leftInternal != (object)comparand);
			}
		}

		/// <summary>
		/// Passes the same device and flag to all eight category views one after another, between
		/// two log lines. It is meant to run off the main thread (see ChangeEnabled).
		/// </summary>
		private void ChangeImageWithEnable(YMP _device, bool _enabled) {
			Console.WriteLine (JKP.I (7730));
			contactsView.LL (_device, _enabled);
			voiceMemoView.LL (_device, _enabled);
			audioBooksView.LL (_device, _enabled);
			callLogView.LL (_device, _enabled);
			iBookView.LL (_device, _enabled);
			messagesView.LL (_device, _enabled);
			callHistoryView.LL (_device, _enabled);
			notesView.LL (_device, _enabled);
			Console.WriteLine (JKP.I (7775));
		}

		/// <summary>
		/// Returns at once and does the per-category work on a TaskFactory task, but only when a
		/// device is set and its VW.VQ is true.
		/// </summary>
		public void ChangeEnabled(bool _enabled) {
			Console.WriteLine (JKP.I (7673), Thread.CurrentThread.ManagedThreadId.ToString ());
			using (new NSAutoreleasePool ()) {
				// The field is copied to a local so the task and the check use the same device
				// even if the field is replaced meanwhile.
				YMP current = device;
				if (null != current && current.VW.VQ) {
					TaskFactory factory = new TaskFactory ();
					factory.StartNew (() => {
						Console.WriteLine (JKP.I (21448), Thread.CurrentThread.ManagedThreadId.ToString ());
						ChangeImageWithEnable (current, _enabled);
					});
				}
			}
		}

		public void ChangeCallHistoryEnabled(bool _enabled) {
			using (new NSAutoreleasePool ()) {
				YMP current = device;
				if (null != current && current.VW.VQ) {
					TaskFactory factory = new TaskFactory ();
					factory.StartNew (() => callHistoryView.LL (current, _enabled));
				}
			}
		}

		/// <summary>
		/// The status text is JKP.I(913) unless the view is loaded with a positive Number. In that
		/// case it becomes JKP.I(6715) or JKP.I(7829), depending on SaveChecked. It then goes into
		/// the format string as argument 0, with str as argument 1.
		/// </summary>
		private string formatStatus (string str, LKP itemView) {
			string format = JKP.I (7816);
			string status;
			if (itemView.IsLoaded) {
				if (itemView.Number > 0) {
					if (!itemView.SaveChecked) {
						status = JKP.I (6715);
					} else {
						status = JKP.I (7829);
					}
				} else {
					status = JKP.I (913);
				}
			} else {
				status = JKP.I (913);
			}

			return string.Format (format, status, str);
		}

		/// <summary>
		/// Calls OL on each of the eight category views.
		/// </summary>
		public void ResetItems() {
			iBookView.OL ();
			contactsView.OL ();
			audioBooksView.OL ();
			voiceMemoView.OL ();
			callLogView.OL ();
			messagesView.OL ();
			callHistoryView.OL ();
			notesView.OL ();
		}

		/// <summary>
		/// Routes the flag to the single matching category view. An HZN value outside these eight
		/// is ignored.
		/// </summary>
		public void SetSaveChecked(HZN type, bool state) {
			if (type == HZN.Contacts) {
				contactsView.SaveChecked = state;
			} else if (type == HZN.AudioBooks) {
				audioBooksView.SaveChecked = state;
			} else if (type == HZN.VoiceMemo) {
				voiceMemoView.SaveChecked = state;
			} else if (type == HZN.CallLog) {
				callLogView.SaveChecked = state;
			} else if (type == HZN.IBook) {
				iBookView.SaveChecked = state;
			} else if (type == HZN.Messages) {
				messagesView.SaveChecked = state;
			} else if (type == HZN.CallHistory) {
				callHistoryView.SaveChecked = state;
			} else if (type == HZN.Notes) {
				notesView.SaveChecked = state;
			}
		}

		public YMP Device
		{
			get {
				return device;
			}
		}

		/// <summary>
		/// True only when all eight category views report IsLoaded. DeviceSettingsManager.IsReady
		/// depends on this.
		/// </summary>
		public bool AllLoaded {
			get {
				return contactsView.IsLoaded &&
				audioBooksView.IsLoaded &&
				voiceMemoView.IsLoaded &&
				callLogView.IsLoaded &&
				iBookView.IsLoaded &&
				messagesView.IsLoaded &&
				callHistoryView.IsLoaded &&
				notesView.IsLoaded;
			}
		}

		public WKP Contacts
		{
			get {
				return contactsView;
			}
		}
		public PKP Messages
		{
			get {
				return messagesView;
			}
		}
		public VKP CallLog
		{
			get {
				return callLogView;
			}
		}
		public SKP CallHistory
		{
			get {
				return callHistoryView;
			}
		}
		public XKP Notes
		{
			get {
				return notesView;
			}
		}
		public OKP IBook
		{
			get {
				return iBookView;
			}
		}
		public QKP VoiceMemo
		{
			get {
				return voiceMemoView;
			}
		}
		public BKP AudioBooks
		{
			get {
				return audioBooksView;
			}
		}

		/// <summary>
		/// True only for a loaded contacts view that is checked and has at least one entry.
		/// </summary>
		[System.ComponentModel.Browsable (false)]
		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public bool SaveContacts {
			get {
				return contactsView.IsLoaded && contactsView.SaveChecked && contactsView.Number > 0;
			}
		}

		/// <summary>
		/// Handles CEP events by moving the work to the main thread, since secondHandler shows a
		/// sheet on Handler.ConnectWindow.
		/// </summary>
		private void firstHandler(object sender, CEP arges) {
			this.InvokeOnMainThread (new NSAction (() => secondHandler (sender, arges)));
		}

		/// <summary>
		/// Shows at most one warning sheet, chosen by which mask is fully present in State. The
		/// 65537 test is checked first, so it wins when both masks match. No sheet appears when
		/// ShowAlert is false.
		/// </summary>
		private void secondHandler(object sender, CEP arges) {
			int result = 0;
			string deviceName = arges.I.AW.DisplayName;
			int state = arges.State;
			bool showAlert = arges.ShowAlert;
			currentAlert = null;
			if ((state & 65537) == 65537) {
				if (showAlert) {
					currentAlert = Handler.YL (FZN.SyncEnabledWarning, deviceName);
					result = currentAlert.RunSheetModal (Handler.ConnectWindow);
				}
			} else if ((state & 65538) == 65538) {
				if (showAlert) {
					currentAlert = Handler.YL (FZN.SyncChangedWarning, deviceName);
					result = currentAlert.RunSheetModal (Handler.ConnectWindow);
				}
			}
			// Only a sheet result of 1 launches the application named by JKP.I(2900). If no sheet
			// was shown, result stays 0.
			if (result == 1) {
				NSWorkspace.SharedWorkspace.LaunchApplication (JKP.I (2900));
			}
			currentAlert = null;
		}

		/// <summary>
		/// This and the seven similar handlers below differ only in the HZN category and the view
		/// whose Number is sent.
		/// </summary>
		private void NotesValueChangedHandler(object sender, EventArgs arges)
		{
			EventArgs agres = new BackupTooltipArgs (this, device, HZN.Notes, notesView.Number);
			// The delegate is read into a local so that a concurrent removal cannot make it null
			// between the check and the call.
			EventHandler dlg = _settingValueChangedHandler;
			if (null != dlg) {
				dlg (this, agres);
			}
		}
		private void AudioBookValueChangedHandler(object sender, EventArgs arges)
		{
			EventArgs agres = new BackupTooltipArgs (this, device, HZN.AudioBooks, audioBooksView.Number);
			EventHandler dlg = _settingValueChangedHandler;
			if (null != dlg) {
				dlg (this, agres);
			}
		}
		private void headler(object sender, EventArgs arges)
		{
			EventArgs agres = new BackupTooltipArgs (this, device, HZN.Contacts, contactsView.Number);
			EventHandler dlg = _settingValueChangedHandler;
			if (null != dlg) {
				dlg (this, agres);
			}
		}
		private void TipsHandle(object sender, EventArgs arges)
		{
			EventArgs agres = new BackupTooltipArgs (this, device, HZN.VoiceMemo, voiceMemoView.Number);
			EventHandler dlg = _settingValueChangedHandler;
			if (null != dlg) {
				dlg (this, agres);
			}
		}
		private void CallLogValueChangedHandler(object sender, EventArgs arges)
		{
			EventArgs agres = new BackupTooltipArgs (this, device, HZN.CallLog, callLogView.Number);
			EventHandler dlg = _settingValueChangedHandler;
			if (null != dlg) {
				dlg (this, agres);
			}
		}
		private void looperHandler(object sender, EventArgs arges)
		{
			EventArgs agres = new BackupTooltipArgs (this, device, HZN.IBook, iBookView.Number);
			EventHandler dlg = _settingValueChangedHandler;
			if (null != dlg) {
				dlg (this, agres);
			}
		}
		private void logHandler(object sender, EventArgs arges)
		{
			EventArgs agres = new BackupTooltipArgs (this, device, HZN.Messages, messagesView.Number);
			EventHandler dlg = _settingValueChangedHandler;
			if (null != dlg) {
				dlg (this, agres);
			}
		}
		private void callHistoryHeadler(object sender, EventArgs arges)
		{
			EventArgs agres = new BackupTooltipArgs (this, device, HZN.CallHistory, callHistoryView.Number);
			EventHandler dlg = _settingValueChangedHandler;
			if (null != dlg) {
				dlg (this, agres);
			}
		}
	}

	/// <summary>
	/// Tracks the current iOS and iCloud devices and keeps one DeviceSettingsView per iOS device
	/// seen. It turns the views' counts and flags, plus both devices' product types, into
	/// per-category calls on Handler, and tells subscribers when settings are loaded.
	/// </summary>
	public class DeviceSettingsManager : NSObject, IZP
	{
		private YMP iOSDevice;
		private YMP iCloudDevice;
		/// <summary>
		/// Entries are only added, by the IOSDevice setter. They are looked up by device through
		/// FindView.
		/// </summary>
		private List<DeviceSettingsView> items;
		public MZN Handler;
		private EventHandler settingValueChangedHandler;
		
		private KMP iOSProductType;
		private KMP iCloudProductType;
		private EventHandler callHistoryHandler;
		/// <summary>
		/// Static, so it is shared by every manager instance.
		/// </summary>
		private static object syncLock = new object ();
		public DeviceSettingsManager() {
			items = new List<DeviceSettingsView> ();
			// Must run before IOSDevice is assigned, because the setter subscribes
			// settingValueChangedHandler to each new view.
			init ();
		}

		private void OnSettingsLoaded(EventArgs args) {
			EventHandler dlg = callHistoryHandler;
			if (null != dlg) {
				dlg (this, args);
			}
		}

		/// <summary>
		/// Works out whether one category is enabled and reports it through Handler. When both
		/// devices are present, both product types must contain all bits of type; for example, iOS
		/// Contacts|Notes against iCloud Contacts only disables Notes. With only iOS present, bit 1
		/// of info.DL.DL must also be set.
		/// </summary>
		private void UpdateState(KMP type, HZN key, LKP info) {
			bool enabled = false;
			// The OS type starts from the device's AW.PH and is replaced by OH when MCP.I returns
			// a block. It is used only in the IBook check below.
			HOB osType = iOSDevice.AW.PH;
			SXP block = MCP.I (iOSDevice.AW);
			if (null != block) {
				osType = block.OH;
			}
			if (null != iOSDevice && null != iCloudDevice) {
				enabled = (IOSProductType & type) == type && (ICloudProductType & type) == type;
			} else if( null != iOSDevice && null != info.DL) {
				if (((int)info.DL.DL & 1) == 1) {
					enabled = (IOSProductType & type) == type;
				}
			}

			// For Contacts, a null RCP.I result forces the category off. The count is still sent
			// through FW when the view is loaded and its Number is zero or more.
			if (null != iCloudDevice && type == KMP.Contacts) {
				PJP iosInfo = RCP.I (iCloudDevice.BW);
				if (null == iosInfo) {
					enabled = false;
					if (info.IsLoaded) {
						if (0 <= info.Number) {
							Handler.FW(key, info.Number);
						}
					}
				}
			}

			// IBook additionally needs matching OS types (or an iCloud type of HOB.Unknown) and
			// bit 2 set on both sides. A failed check also clears the saved IBook selection, so it
			// cannot be transferred later.
			if ((null != iOSDevice && null != iCloudDevice) && type == KMP.IBook && enabled) {
				enabled = (osType == iCloudDevice.AW.PH || iCloudDevice.AW.PH == HOB.Unknown)
					&& (((int)((XNP)iOSDevice.JL).TW & 2) == 2)
					&& (((int)((HIN)iCloudDevice.JL.OA).DL & 2) == 2);
				if (!enabled) {
					SetSaveChecked (HZN.IBook, enabled);
				}
			} else if ((null != iOSDevice) && type == KMP.IBook) {
				if (enabled) {
					enabled = (((int)((XNP)iOSDevice.JL).TW & 2) == 2);
					if (!enabled) {
						SetSaveChecked (HZN.IBook, enabled);
					}
				}
			}

			// CallLog with an iCloud device stays enabled only while bit 2 of
			// iCloudDevice.KL.TB.DL is set. GetTransferItems and HasTransferItems use the same
			// test.
			if (null != iCloudDevice && KMP.CallLog == type) {
				if (enabled) {
					enabled = (0 != ((int)((HIN)iCloudDevice.KL.TB).DL & 2));
				}
			}

			// Handler gets GZN.Disabled and EW false. An enabled category whose view is not
			// loaded, or whose Number is negative, gets no calls at all.
			if (!enabled) {
				Handler.CW (key, GZN.Disabled);
				Handler.EW (key, false);
			} else {
				// A positive Number with an iCloud device present makes KW true and sends the
				// user's SaveChecked through EW. A Number of 0, or no iCloud device, sends false
				// to both.
				if (info.IsLoaded && 0 <= info.Number) {
					Handler.FW (key, info.Number);
					Handler.CW (key, GZN.Ready);
					if (0 < info.Number && null != iCloudDevice) {
						Handler.KW (key, true);
						Handler.EW (key, info.SaveChecked);
					} else {
						Handler.KW (key, false);
						Handler.EW (key, false);
					}

					// A sync state of Enabled replaces the Ready state just sent with GZN.Syncing.
					if (null != info.DL) {
						if( EIN.Enabled == info.DL.SyncState ){
							Handler.CW (key, GZN.Syncing);
						}
					}
				}
			}
		}

		/// <summary>
		/// Does nothing without a Handler or a view for the current iOS device. Otherwise it runs
		/// UpdateState for all eight categories in a fixed order.
		/// </summary>
		private void UpdateStates(EventArgs args) {
			if (null != Handler) {
				DeviceSettingsView dicView = FindView (IOSDevice);
				if (null != dicView) {
					UpdateState (KMP.Contacts, HZN.Contacts, dicView.Contacts);
					UpdateState (KMP.AudioBooks, HZN.AudioBooks, dicView.AudioBooks);
					UpdateState (KMP.IBook, HZN.IBook, dicView.IBook);
					UpdateState (KMP.CallLog, HZN.CallLog, dicView.CallLog);
					UpdateState (KMP.VoiceMemo, HZN.VoiceMemo, dicView.VoiceMemo);
					UpdateState (KMP.Messages, HZN.Messages, dicView.Messages);
					UpdateState (KMP.CallHistory, HZN.CallHistory, dicView.CallHistory);
					UpdateState (KMP.Notes, HZN.Notes, dicView.Notes);
				}
			}
		}
		

		public void init() {
			settingValueChangedHandler = SettingValueChangedHandle;
		}

		/// <summary>
		/// Assigning a device clears the cached product type so the getter reads it again. It also
		/// creates and subscribes a view the first time that device is seen, so later assignments
		/// of the same device reuse it.
		/// </summary>
		public YMP IOSDevice {
			set {
				iOSDevice = value;
				IOSProductType = 0;
				// The lock makes the find-then-add step atomic between concurrent setters, so at
				// most one view is created per device.
				lock (syncLock) {
					if (null != value) {
						DeviceSettingsView item = FindView (value);
						if (null == item) {
							DeviceSettingsView itemView = new DeviceSettingsView (value, Handler);
							itemView.SettingValueChanged+= settingValueChangedHandler;
							items.Add (itemView);
						}
					}
				}
			}
			get {
				return iOSDevice;
			}
		}

		public YMP ICloudDevice {
			set {
				iCloudDevice = value;
				ICloudProductType = 0;
			}
			get {
				return iCloudDevice;
			}
		}

		/// <summary>
		/// Lazily cached: 0 means not read yet, so the getter reloads it from IOSDevice.PL. If PL
		/// itself is 0, it is read again on every access.
		/// </summary>
		public KMP IOSProductType {
			get {
				if (iOSProductType == 0) {
					if (null != IOSDevice) {
						iOSProductType = IOSDevice.PL;
					}
				}
				return iOSProductType;
			}
			set {
				iOSProductType = value;
			}
		}

		public KMP ICloudProductType {
			get {
				if (iCloudProductType == 0) {
					if (null != ICloudDevice) {
						iCloudProductType = ICloudDevice.PL;
					}
				}
				return iCloudProductType;
			}
			set {
				iCloudProductType = value;
			}
		}

		private bool ICloudDeviceConnected() {
			var z = ICloudDevice;
			return z != null && z.VW.VQ;
		}

		public void RemoveDevice (WGN udid)
		{
		}

		/// <summary>
		/// Returns an empty NZP when either device or the iOS view is missing. Otherwise each flag
		/// requires SaveChecked, a positive Number, and the category's bit in the iCloud product
		/// type.
		/// </summary>
		public NZP GetTransferItems() {
			NZP result = new NZP ();
			if (null == IOSDevice) {
				return result;
			}
			if (null == ICloudDevice) {
				return result;
			}
			DeviceSettingsView item = FindView (IOSDevice);
			if (null == item) {
				return result;
			}
			
			NZP transferItems = new NZP ();
			transferItems.WL = item.IBook.SaveChecked && (0 < item.IBook.Number) && (KMP.IBook == (ICloudProductType & KMP.IBook));
			transferItems.Z = item.AudioBooks.SaveChecked && (0 < item.AudioBooks.Number) && (KMP.AudioBooks == (ICloudProductType & KMP.AudioBooks));
			transferItems.I = item.Contacts.SaveChecked && (0 < item.Contacts.Number) && (KMP.Contacts == (ICloudProductType & KMP.Contacts));
			transferItems.LL = item.CallLog.SaveChecked && (0 < item.CallLog.Number) && (KMP.CallLog == (ICloudProductType & KMP.CallLog));
			transferItems.DL = item.VoiceMemo.SaveChecked && (0 < item.VoiceMemo.Number) && (KMP.VoiceMemo == (ICloudProductType & KMP.VoiceMemo));
			transferItems.BL = item.CallHistory.SaveChecked && (0 < item.CallHistory.Number) && (KMP.CallHistory == (ICloudProductType & KMP.CallHistory));
			transferItems.VL = item.Notes.SaveChecked && (0 < item.Notes.Number) && (KMP.Notes == (ICloudProductType & KMP.Notes));
			transferItems.QL = item.Messages.SaveChecked && (0 < item.Messages.Number) && (KMP.Messages == (ICloudProductType & KMP.Messages));
			// Mirrors UpdateState: Contacts cannot be transferred when RCP.I finds nothing for the
			// iCloud device.
			if (null != ICloudDevice) {
				PJP iosInfo = RCP.I (ICloudDevice.BW);
				if (null == iosInfo) {
					transferItems.I = false;
				}
			}
			// CallLog is cleared when bit 2 of the iCloud device's KL.TB.DL is zero.
			if (null != ICloudDevice) {
				bool iCloudIsLimit = !(0 == ((int)((HIN)ICloudDevice.KL.TB).DL & 2));
				if(!iCloudIsLimit){
					transferItems.LL = false;
				}
			}
			return transferItems;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool IsReady
		{
			get{
				bool enabled = false;
				bool iOSSettingSave = false;
				DeviceSettingsView item = FindView (iOSDevice);
				if (null != item) {
					iOSSettingSave = item.AllLoaded;
				}
				enabled = iOSSettingSave && ICloudDeviceConnected ();
				return enabled;
			}
		}

		/// <summary>
		/// ORs the same per-category conditions as GetTransferItems. In the branches that use
		/// tempValue (always false), Contacts or CallLog cannot make the result true, which matches
		/// the cases GetTransferItems clears.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool HasTransferItems {
			get {
				bool enabled = false;
				bool tempValue = false;
				DeviceSettingsView item = FindView (iOSDevice);
				if (null != item) {
					enabled |= item.IBook.SaveChecked && (0 < item.IBook.Number) && (KMP.IBook == (ICloudProductType & KMP.IBook));
					enabled |= item.AudioBooks.SaveChecked && (0 < item.AudioBooks.Number) && (KMP.AudioBooks == (ICloudProductType & KMP.AudioBooks));
					enabled |= item.VoiceMemo.SaveChecked && (0 < item.VoiceMemo.Number) && (KMP.VoiceMemo == (ICloudProductType & KMP.VoiceMemo));
					enabled |= item.CallHistory.SaveChecked && (0 < item.CallHistory.Number) && (KMP.CallHistory == (ICloudProductType & KMP.CallHistory));
					enabled |= item.Notes.SaveChecked && (0 < item.Notes.Number) && (KMP.Notes == (ICloudProductType & KMP.Notes));
					enabled |= item.Messages.SaveChecked && (0 < item.Messages.Number) && (KMP.Messages == (ICloudProductType & KMP.Messages));

					if (null != ICloudDevice) {
						PJP iosInfo = RCP.I (ICloudDevice.BW);
						if (null == iosInfo) {
							enabled |= item.Contacts.SaveChecked && (0 < item.Contacts.Number) && tempValue;
						} else {
							enabled |= item.Contacts.SaveChecked && (0 < item.Contacts.Number) && (KMP.Contacts == (ICloudProductType & KMP.Contacts));	
						}
					} else {
						enabled |= item.Contacts.SaveChecked && (0 < item.Contacts.Number) && (KMP.Contacts == (ICloudProductType & KMP.Contacts));
					}
					
					if (null != ICloudDevice) {
						bool iCloudIsLimit = !(0 == ((int)((HIN)ICloudDevice.KL.TB).DL & 2));
						if(iCloudIsLimit){
							enabled |= item.CallLog.SaveChecked && (0 < item.CallLog.Number) && (KMP.CallLog == (ICloudProductType & KMP.CallLog));
						} else {
							enabled |= item.CallLog.SaveChecked && (0 < item.CallLog.Number) && tempValue;
						}
					} else {
						enabled |= item.CallLog.SaveChecked && (0 < item.CallLog.Number) && (KMP.CallLog == (ICloudProductType & KMP.CallLog));
					}
				}
				return enabled;
			}
		}

		/// <summary>
		/// Reads SaveContacts from the first view whose device is the current iOS device, or gives
		/// false if there is none.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool SaveContacts {
			get{
				bool saveContacts = false;
				foreach(DeviceSettingsView view in items)
				{
					if (view.Device == this.IOSDevice) {
						saveContacts = view.SaveContacts;
						break;
					}
				}
				return saveContacts;
			}
		}

		/// <summary>
		/// Acts on the current IOSDevice. It marks all eight categories as loading on the main
		/// thread, then lets the view start its background refresh. It does nothing when the
		/// device's VW.VQ is false.
		/// </summary>
		public void ChangeEnabled(YMP _device, bool _enabled)
		{
			using (new NSAutoreleasePool ()) {
				YMP device = this.IOSDevice;
				if(null != device){
					if (device.VW.VQ) {
						this.InvokeOnMainThread (new NSAction (SetLoadingState));
						DeviceSettingsView item = FindView (this.IOSDevice);
						if (null == item) {
							return;
						}
						item.ChangeEnabled (_enabled);
					}
				}
			}
		}

		public void ChangeCallHistoryEnabled(YMP _device, bool _enabled)
		{
			using (new NSAutoreleasePool ()) {
				YMP device = IOSDevice;
				if(null != device){
					if (device.VW.VQ) {
						this.InvokeOnMainThread (new NSAction (SetCallHistoryLoadingState));
						DeviceSettingsView item = FindView (this.IOSDevice);
						if (null != item) {
							item.ChangeCallHistoryEnabled (false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Linear search with ==. A null device gives null without scanning.
		/// </summary>
		public DeviceSettingsView FindView(YMP device) {
			DeviceSettingsView viewItem = null;
			if (null == device) {
				return viewItem;
			}
			foreach( DeviceSettingsView item in items) {
				if (item.Device == device) {
					viewItem = item;
					break;
				}
			}
			return viewItem;
		}

		/// <summary>
		/// The whole reset runs on the main thread. All eight categories go back to GZN.None, and
		/// when _saveChecked is true the views of both devices are reset as well.
		/// </summary>
		public void ResetStates(bool _saveChecked) {
			NSAction method = () => {
				Handler.CW (HZN.Contacts, GZN.None);
				Handler.CW (HZN.AudioBooks, GZN.None);
				Handler.CW (HZN.VoiceMemo, GZN.None);
				Handler.CW (HZN.CallLog, GZN.None);
				Handler.CW (HZN.IBook, GZN.None);
				Handler.CW (HZN.Messages, GZN.None);
				Handler.CW (HZN.CallHistory, GZN.None);
				Handler.CW (HZN.Notes, GZN.None);
				if( _saveChecked ){
					DeviceSettingsView item = FindView (iOSDevice);
					if( null != item){
						item.ResetItems ();
					}
					DeviceSettingsView itemView = FindView (iCloudDevice);
					if (null != itemView) {
						itemView.ResetItems ();
					}
				}
			};
			this.InvokeOnMainThread (new NSAction (method));
		}

		public void SetSaveChecked(HZN type, bool _saveChecked) {
			DeviceSettingsView item = FindView (iOSDevice);
			if( null != item){
				item.SetSaveChecked (type, _saveChecked);
			}
		}

		public event EventHandler SettingsLoaded {
			add {
				EventHandler leftInternal = callHistoryHandler;
				EventHandler comparand;
				do {
					comparand = leftInternal;
					leftInternal = System.Threading.Interlocked.CompareExchange (ref callHistoryHandler,  (EventHandler)Delegate.Combine(comparand, value),  leftInternal);
				} while ((object)leftInternal != (object)comparand);
			}

			remove {
				EventHandler leftInternal = callHistoryHandler;
				EventHandler comparand;
				do {
					comparand = leftInternal;
					leftInternal = System.Threading.Interlocked.CompareExchange (ref callHistoryHandler,  (EventHandler)Delegate.Remove(comparand, value),  leftInternal);
				} while ((object)leftInternal != (object)comparand);
			}
		}

		/// <summary>
		/// Events from views of devices other than the current pair are ignored.
		/// BeginInvokeOnMainThread queues the refresh without blocking the thread that raised the
		/// change.
		/// </summary>
		private void SettingValueChangedHandle(object sender, EventArgs args){
			BackupTooltipArgs arges = args as BackupTooltipArgs;
			if( arges.Device != (object)IOSDevice && arges.Device != (object)ICloudDevice ){
				return;	
			}
			this.BeginInvokeOnMainThread (new NSAction (RefreshStates));
		}

		private void SetLoadingState() {
			Handler.CW (HZN.Contacts, GZN.Loading);
			Handler.CW (HZN.VoiceMemo, GZN.Loading);
			Handler.CW (HZN.AudioBooks, GZN.Loading);
			Handler.CW (HZN.CallLog, GZN.Loading);
			Handler.CW (HZN.IBook, GZN.Loading);
			Handler.CW (HZN.Messages, GZN.Loading);
			Handler.CW (HZN.CallHistory, GZN.Loading);
			Handler.CW (HZN.Notes, GZN.Loading);
		}
		
		private void SetCallHistoryLoadingState() {
			Handler.CW (HZN.CallHistory, GZN.Loading);
		}
		/// <summary>
		/// Pushes fresh states for all categories. It raises SettingsLoaded only once every
		/// category is loaded and the iCloud device is connected, so listeners may see it after
		/// several refreshes.
		/// </summary>
		private void RefreshStates()
		{
			if (null != Handler) {
				UpdateStates (System.EventArgs.Empty);
				if (IsReady) {
					OnSettingsLoaded (System.EventArgs.Empty);
				}
			}
		}
	}
}
