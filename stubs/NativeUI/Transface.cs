// Stand-in for the native Transface class of the interface library (its windows, panels, alerts and
// progress views), drawn on the console: each call from the program prints one line, and each typed
// command does what a person does in those windows by sending the matching TransfaceDelegate
// selector to the window's delegate. Enum arguments arrive as their raw numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Standin.NativeUI
{
	[NativeClass ("Transface")]
	class TransfaceNative : NativePeer
	{
		static TransfaceNative current;
		static readonly string [] Sides = { "source", "target" };
		static readonly string [] Modes = { "select", "phone", "restore", "backup", "erase" };
		static readonly string [] RestoreSources = { "none", "app", "blackberry", "itunes", "music", "icloud", "onedrive" };
		static readonly string [] Contents = { "contacts", "messages", "calllog", "apps", "photos", "music", "videos", "calendar" };
		static readonly string [] PhoneStates = { "no phone", "connecting", "connection failed", "connected", "Windows phone" };
		static readonly string [] ContentStates = { "waiting", "loading", "loading failed", "loaded", "not supported" };
		static readonly string [] TaskStates = { "unknown", "waiting", "transferring", "failed", "succeeded", "copying", "about to start" };
		static readonly string [] GroupStates = { "unknown", "waiting", "transferring", "finished", "loading", "loaded", "synchronizing", "failed" };
		static readonly string [] TransferStates = { "unknown", "normal", "phone disconnected", "succeeded", "iOS phone restarting", "will cancel", "cancelling", "cancelled", "waiting for the iOS passcode" };
		static readonly string [] WipeStates = { "none", "erasing", "waiting", "succeeded", "failed" };
		static readonly string [] Results = { "succeeded", "failed", "stopped" };
		static readonly string [] Alerts = { "", "Stop the transfer?", "Set this program as the default SMS application", "Set the previous default SMS application back",
			"iOS music privacy error", "Find My iPhone is on", "The iOS backup is encrypted", "Not enough space on the phone", "Turn iCloud off",
			"Install iTunes", "Transfer succeeded", "Allow access on the iOS 7 phone", "Reading iOS music failed", "Passcode kept off",
			"Allow installs from unknown sources", "Allow reinstalling the application", "iTunes database error", "iTunes CDB error",
			"Not enough disk space", "Passcode kept off for the message transfer", "The iTunes backup is encrypted", "The BlackBerry backup is encrypted",
			"Close iTunes", "Not enough space for the backup", "Trial: fifth device", "Trial: sixth device, limit reached",
			"The erase needs iTunes 10.7 or later", "The Android phone's internal storage", "Go to the erase page", "The phone was disconnected",
			"Erase: Find My iPhone is on", "Erase: passcode kept off", "Erase: the backup is encrypted", "Passcode kept off while loading messages",
			"The transfer needs iTunes 11.4 or later", "The licence's device count is reached", "The licence has expired", "Allow access on the iOS 11 phone" };

		readonly Dictionary<string, NSWindow> windows = new Dictionary<string, NSWindow> ();
		readonly Dictionary<int, int> finished = new Dictionary<int, int> ();
		NSObject transDelegate;
		NSObject collectDelegate;
		NSArray devices = new NSArray ();
		NSArray restoreData = new NSArray ();
		// The folder shown on a backup restore page, kept between starts; the page hands it to the
		// program, which lists the backups there.
		string searchPath {
			get { return NSUserDefaults.StandardUserDefaults.StringForKey ("BackupSearchPath") ?? ""; }
			set { NSUserDefaults.StandardUserDefaults.SetString (value, "BackupSearchPath"); }
		}
		NSArray iCloudBackups = new NSArray ();
		// The kinds whose last shown state is not supported, and those shown disabled: their
		// checkboxes cannot be clicked.
		readonly HashSet<int> unsupported = new HashSet<int> (), disabled = new HashSet<int> ();

		static void Mark (HashSet<int> kinds, int content, bool on)
		{
			if (on)
				kinds.Add (content);
			else
				kinds.Remove (content);
		}

		public TransfaceNative ()
		{
			current = this;
		}

		NSWindow Window (string title)
		{
			lock (windows) {
				if (!windows.TryGetValue (title, out var w))
					windows [title] = w = new NSWindow (title);
				return w;
			}
		}

		static string Name (string [] names, long value, long first = 0)
		{
			long i = value - first;
			return i >= 0 && i < names.Length ? names [i] : value.ToString ();
		}

		static string Side (int id) => Name (Sides, id);

		static string Content (int bits)
		{
			var kinds = Enumerable.Range (0, Contents.Length).Where (i => (bits & (1 << i)) != 0).Select (i => Contents [i]);
			return bits == 0 ? "none" : string.Join ("+", kinds);
		}

		static string Row (NSObject item)
		{
			if (item is NSDictionary d)
				return string.Join (", ", d.Keys.Select (k => d.ObjectForKey (k)?.ToString ()));
			return item?.ToString ();
		}

		static void PrintList (string title, NSArray items)
		{
			Screen.Print (title + ": " + (items?.Count ?? 0));
			if (items == null)
				return;
			int n = 1;
			foreach (var item in items.Items)
				Screen.Print ("  " + (n++) + ") " + Row (item));
		}

		static NSAlert Alert (string text, params object [] buttons)
		{
			var alert = new NSAlert { MessageText = text };
			for (int i = 0; i + 1 < buttons.Length; i += 2)
				alert.AddButton ((string) buttons [i], (int) buttons [i + 1]);
			return alert;
		}

		static NSAlert AlertFor (int id, string detail)
		{
			return Alert (Name (Alerts, id) + (string.IsNullOrEmpty (detail) ? "" : " (" + detail + ")"), "OK", 1, "Cancel", 0);
		}

		// The program's calls.

		[Export ("setDelegate:")]
		void SetDelegate (NSObject value) => transDelegate = value;

		[Export ("setCollectDelegate:")]
		void SetCollectDelegate (NSObject value) => collectDelegate = value;

		[Export ("connectWindow")]
		NSWindow ConnectWindow () => Window ("Connect");

		[Export ("transferWindow")]
		NSWindow TransferWindow () => Window ("Transfer");

		[Export ("feedbackWindow")]
		NSWindow FeedbackWindow () => Window ("Feedback");

		[Export ("androidAuthorizeTipWindow")]
		NSWindow AndroidAuthorizeTipWindow () => Window ("Allow USB debugging on the Android phone");

		[Export ("androidRecommendationWindow")]
		NSWindow AndroidRecommendationWindow () => Window ("Android recommendation");

		[Export ("androidReconnectTipWindow")]
		NSWindow AndroidReconnectTipWindow () => Window ("Reconnect the Android phone");

		[Export ("iosRecommendationWindow")]
		NSWindow IosRecommendationWindow () => Window ("iOS recommendation");

		[Export ("usbDebugTipWindow")]
		NSWindow UsbDebugTipWindow () => Window ("Turn on USB debugging");

		[Export ("LGPTPWindow")]
		NSWindow LGPTPWindow () => Window ("Set the LG phone to PTP");

		[Export ("InstallDeamonWindow")]
		NSWindow InstallDeamonWindow () => Window ("Installing the helper on the phone");

		[Export ("mobileDidChangeConnectCount:")]
		void ConnectCount (int count) => Screen.Print ("phones connected: " + count);

		[Export ("setFlipEnabled:")]
		void FlipEnabled (bool on) => Screen.Print ("swap: " + (on ? "enabled" : "disabled"));

		[Export ("setTransferEnabled:")]
		void TransferEnabled (bool on) => Screen.Print ("start: " + (on ? "enabled" : "disabled"));

		[Export ("destionationDidChangeClearState:")]
		void ClearState (bool on) => Screen.Print ("clear the target first: " + (on ? "on" : "off"));

		[Export ("mobile:didChangeName:")]
		void MobileName (int id, string name) => Screen.Print (Side (id) + " phone: " + name);

		[Export ("mobile:didChangeState:")]
		void MobileState (int id, int state) => Screen.Print (Side (id) + " state: " + Name (PhoneStates, state));

		[Export ("mobile:didChangeConnectProgress:")]
		void MobileProgress (int id, float progress) => Screen.Print (Side (id) + " connecting: " + (int) (progress * 100) + "%");

		[Export ("mobile:didChangeIcon:")]
		void MobileIcon (int id, NSImage icon) => Screen.Print (Side (id) + " picture: " + icon?.Name);

		[Export ("mobile:didChangeTotalCapacity:")]
		void MobileCapacity (int id, long capacity) => Screen.Print (Side (id) + " capacity: " + capacity + " bytes");

		[Export ("content:didChangeState:")]
		void ContentState (int content, int state)
		{
			Mark (unsupported, content, state == 4);
			Screen.Print (Content (content) + ": " + Name (ContentStates, state));
		}

		[Export ("content:didChangeItemCount:")]
		void ContentCount (int content, int count) => Screen.Print (Content (content) + ": " + count + " items");

		[Export ("content:didChangeEnable:")]
		void ContentEnable (int content, bool on)
		{
			Mark (disabled, content, !on);
			Screen.Print (Content (content) + ": " + (on ? "enabled" : "disabled"));
		}

		[Export ("content:didChangeCheckState:")]
		void ContentCheck (int content, bool on) => Screen.Print (Content (content) + ": " + (on ? "ticked" : "not ticked"));

		[Export ("modeChanged:restore:")]
		void ModeChanged (int mode, int source) => Screen.Print ("mode: " + Name (Modes, mode, -1) + (source >= 0 ? " from " + Name (RestoreSources, source, -1) : ""));

		[Export ("transferWillStart:")]
		void TransferWillStart (int mode) => Screen.Print ("window 'Transfer' is set up for: " + Name (Modes, mode, -1));

		[Export ("addTransferGroup:forContent:itemCount:")]
		void AddGroup (int group, int content, int count) => Screen.Print ("transfer group " + group + ": " + Content (content) + ", " + count + " items");

		[Export ("addTransferTask:title:inGroup:")]
		void AddTask (int task, string title, int group) => Screen.Print ("transfer task " + task + " in group " + group + ": " + title);

		[Export ("transferDidStart")]
		void TransferDidStart () => Screen.Print ("transfer: started");

		[Export ("transferProgressDidChanged:")]
		void TransferProgress (float progress) => Screen.Print ("transfer: " + (int) (progress * 100) + "%");

		[Export ("transferStateDidChanged:")]
		void TransferState (int state) => Screen.Print ("transfer: " + Name (TransferStates, state, -1));

		[Export ("addGroupFinishItemCount:")]
		void AddGroupFinished (int group)
		{
			int done;
			lock (finished)
				finished [group] = done = (finished.TryGetValue (group, out var n) ? n : 0) + 1;
			Screen.Print ("transfer group " + group + ": " + done + " items done");
		}

		[Export ("group:didChangeFinishItemCount:")]
		void GroupFinished (int group, int done)
		{
			lock (finished)
				finished [group] = done;
			Screen.Print ("transfer group " + group + ": " + done + " items done");
		}

		[Export ("task:didFailWithErrorCode:")]
		void TaskFailCode (int task, int code) => Screen.Print ("transfer task " + task + ": failed (error " + code + ")");

		[Export ("task:didFailWithErrorDescription:")]
		void TaskFailText (int task, string text) => Screen.Print ("transfer task " + task + ": failed: " + text);

		[Export ("displayChildItem:")]
		void DisplayChildItem (bool on) => Screen.Print ("window 'Transfer': single items " + (on ? "shown" : "hidden"));

		[Export ("mobile:didInstallDeamon:")]
		void InstallDeamon (int id, bool installed) => Screen.Print (Side (id) + " helper app: " + (installed ? "installed" : "not installed"));

		/// <summary>The driver window: 1 for a phone on the network, 0 for one on a cable.</summary>
		[Export ("displayiOSRecoveryModeView:")]
		NSWindow DriverWindow (int mode) => Window (mode == 1 ? "Install the driver (network)" : "Install the driver (cable)");

		[Export ("group:didChangeState:")]
		void GroupState (int group, int state) => Screen.Print ("transfer group " + group + ": " + Name (GroupStates, state, -1));

		[Export ("task:didChangeState:")]
		void TaskState (int task, int state) => Screen.Print ("transfer task " + task + ": " + Name (TaskStates, state, -1));

		[Export ("task:didChangeTransferProgress:")]
		void TaskProgress (int task, float progress) => Screen.Print ("transfer task " + task + ": " + (int) (progress * 100) + "%");

		[Export ("clearDataAlert:withPhone:")]
		NSAlert ClearDataAlert (NSArray contents, string phone)
		{
			return Alert ("Clear " + string.Join (", ", contents.Items.Select (c => c.ToString ())) + " on " + phone + " before copying?", "Clear", 1, "Cancel", 0);
		}

		[Export ("confirmContentAlert:destinationPhone:")]
		NSAlert ConfirmContentAlert (string source, string target)
		{
			return Alert ("The data on " + target + " will be cleared before copying from " + source + ".", "Continue", 1, "Cancel", 0);
		}

		[Export ("commonAlert:")]
		NSAlert CommonAlert (int id) => AlertFor (id, null);

		[Export ("commonAlert:withString:")]
		NSAlert CommonAlertWithString (int id, string text) => AlertFor (id, text);

		[Export ("runWAFLimitAlert:")]
		void RunLimitAlert (int id) => AlertFor (id, null).RunModal ();

		[Export ("setRestoreData:")]
		void SetRestoreData (NSArray data)
		{
			restoreData = data ?? new NSArray ();
			PrintList ("backups", restoreData);
		}

		[Export ("setiTunesMusicSelectSize:")]
		void MusicSize (string size) => Screen.Print ("selected: " + size);

		[Export ("decryptBackupFileResult:")]
		void DecryptResult (bool ok) => Screen.Print ("backup decryption: " + (ok ? "succeeded" : "failed"));

		[Export ("passWordFromiOSBackupEncryWindow")]
		string BackupPassword ()
		{
			Screen.Print ("window 'Encrypted backup' asks for the backup password (type it)");
			return MainLoop.ReadLine ();
		}

		[Export ("getBlackBerryPasswordWithAccount:withPIN:")]
		void BlackBerryPassword (string account, string pin)
		{
			Screen.Print ("window 'BlackBerry 10 backup' asks for the password of " + account + " (PIN " + pin + "): type bbkey <account> <password> [<secret key>]");
		}

		[Export ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:")]
		void BlackBerryResult (int code, bool valid, string key)
		{
			Screen.Print ("BlackBerry 10 backup: " + (valid ? "password accepted" : code == 0 ? "opened" : "refused (code " + code + ")"));
		}

		[Export ("showBlackBerryGuide")]
		void BlackBerryGuide () => Screen.Print ("window 'BlackBerry guide' opens: back the BlackBerry phone up, then restore from the backup");

		[Export ("iCloudLoginResult:")]
		void ICloudLogin (int result) => Screen.Print ("iCloud sign-in: " + Name (new [] { "signed in", "refused", "timed out" }, result));

		[Export ("ParseiCloudBackupInfoResult:Fileinfos:")]
		void ICloudBackups (int result, NSArray infos)
		{
			iCloudBackups = infos ?? new NSArray ();
			Screen.Print ("iCloud backup list: " + Name (new [] { "read", "failed", "no backup" }, result));
			PrintList ("iCloud backups", iCloudBackups);
		}

		[Export ("iCloudDownloadProgress:size:")]
		void ICloudProgress (long done, long size) => Screen.Print ("iCloud download: " + done + " of " + size);

		[Export ("iCloudDownloadResult:")]
		void ICloudDownload (int result) => Screen.Print ("iCloud download: " + Name (Results, result));

		[Export ("openConfirmWipeWindow")]
		void OpenConfirmWipe () => Screen.Print ("window 'Erase' is ready: type erase start");

		[Export ("openWipeWindowForSE")]
		void OpenWipe () => Screen.Print ("window 'Erase' shows the progress");

		[Export ("transferTaskForSE:status:progress:taskID:")]
		void WipeTask (int step, int status, int progress, int task) => Screen.Print ("erase step " + step + ": " + Name (WipeStates, status) + " " + progress + "%");

		[Export ("wipeDeviceWillRestart")]
		void WipeRestart () => Screen.Print ("erase: the phone restarts");

		/// <summary>0 = clean up again, 1 = done.</summary>
		[Export ("openRestoreWindow")]
		int OpenRestoreWindow () => Alert ("The phone is being set up again after the erase.", "Again", 0, "Done", 1).RunModal ();

		[Export ("showAboutPanel")]
		void About () => Screen.Print ("window 'About' opens: version " + NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleVersion"));

		[Export ("initializeFeedback:userEmail:")]
		void Feedback (NSArray logs, string email)
		{
			Screen.Print ("window 'Feedback': " + (logs?.Count ?? 0) + " logs attached" + (string.IsNullOrEmpty (email) ? "" : ", from " + email));
		}

		[Export ("registVerifyThread")]
		NSThread VerifyThread () => new NSThread ();

		[Export ("isAuth")]
		bool IsAuth () => A.AccountAuthority.IsAuthorized;

		[Export ("authStatus:")]
		int AuthStatus (string deviceId) => A.AccountAuthority.Status (deviceId);

		[Export ("authWithDeviceid:")]
		int AuthWithDeviceId (string deviceId) => A.AccountAuthority.Status (deviceId);

		[Export ("memberEmail")]
		string MemberEmail () => A.AccountAuthority.MemberEmail;

		/// <summary>The trial's device limit is the count the delegate keeps.</summary>
		[Export ("transferLimitTimes")]
		int TransferLimitTimes () => Runtime.Result<int> (Ask ("oldLimitCount"));

		// What a person does: each command sends a delegate selector.

		object Ask (string selector, params object [] args)
		{
			return Send (transDelegate, selector, args);
		}

		void Do (string command, string selector, params object [] args)
		{
			Send (collectDelegate, "collect:key:type:", "Connect", command, 0);
			Send (transDelegate, selector, args);
		}

		static int Index (string [] names, string word, int first = 0)
		{
			int i = Array.IndexOf (names, word);
			if (i < 0)
				throw new ArgumentException ("'" + word + "' is not one of: " + string.Join (", ", names.Skip (first < 0 ? 1 : 0)));
			return i + first;
		}

		static NSObject Pick (NSArray list, string number, string what)
		{
			if (!int.TryParse (number, out var n) || list == null || n < 1 || n > list.Count)
				throw new ArgumentException ("no " + what + " " + number + " (" + (list?.Count ?? 0) + " listed)");
			return list [n - 1];
		}

		static void Command (string name, string help, Action<TransfaceNative, string []> action)
		{
			Screen.Command (name, help, line => {
				var ui = current;
				if (ui == null || ui.transDelegate == null) {
					Screen.Print (name + ": the connect window is not open");
					return;
				}
				try {
					action (ui, line.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
				} catch (ArgumentException e) {
					Screen.Print (name + ": " + e.Message);
				} catch (IndexOutOfRangeException) {
					Screen.Print (name + ": " + help);
				}
			});
		}

		static TransfaceNative ()
		{
			Command ("mode", "phone|restore|backup|erase [app|blackberry|itunes|music|icloud|onedrive]: open a mode page", (ui, a) => {
				int mode = Index (Modes, a [0], -1);
				int source = a.Length > 1 ? Index (RestoreSources, a [1], -1) : -1;
				ui.Do ("mode", "enterTransModePage:restore:", mode, source);
				if (mode == 2)
					Screen.Print ("backup folder: " + ui.Ask ("getBackupDirPath"));
				if (mode == 1 && source <= 3)
					ui.Do ("mode", "addBlackBerryBackupSearchPath:", new NSString (ui.searchPath));
			});
			Command ("back", "leave the mode page", (ui, a) => ui.Do ("back", "exitTranModePage"));
			Command ("restore", "app|blackberry|itunes|music|icloud|onedrive: choose where to restore from", (ui, a) => {
				int source = Index (RestoreSources, a [0], -1);
				ui.Do ("restore", "changeRestoreMode:", source);
				if (source == 4 && Runtime.Result<bool> (ui.Ask ("checkLocaliCloudPackage")))
					PrintList ("iCloud backups", ui.iCloudBackups = (ui.Ask ("perDownloadedICloudBackupInfos") as NSArray) ?? new NSArray ());
			});
			Command ("phones", "list the phones that can be picked", (ui, a) => {
				ui.devices = (ui.Ask ("getDevices") as NSArray) ?? new NSArray ();
				PrintList ("phones", ui.devices);
			});
			Command ("pick", "source|target <n>: put phone n of 'phones' on that side", (ui, a) => ui.Do ("pick", "changeConnectDevice:forType:", Pick (ui.devices, a [1], "phone"), Index (Sides, a [0])));
			Command ("retry", "source|target: connect that side's phone again", (ui, a) => ui.Do ("retry", "retryConnectDevice:", Index (Sides, a [0])));
			Command ("stop", "source|target: stop connecting that side's phone", (ui, a) => ui.Do ("stop", "stopConnectDevice:", Index (Sides, a [0])));
			Command ("replace", "pick another target phone", (ui, a) => ui.Do ("replace", "randomReplaceMobile"));
			Command ("reload", "read the phones again", (ui, a) => ui.Do ("reload", "forceReloadDevice"));
			Command ("usbtip", "show the USB debugging tip again", (ui, a) => ui.Do ("usbtip", "AndroidUSBDebugShowAgain"));
			Command ("reboot", "restart the iOS phone", (ui, a) => ui.Do ("reboot", "rebootiOSdevice"));
			Command ("supported", "open the list of supported phones", (ui, a) => ui.Do ("supported", "readSupportedList"));
			Command ("swap", "swap source and target", (ui, a) => ui.Do ("swap", "swapSourceAndDestination"));
			Command ("clear", "on|off: clear the target before copying", (ui, a) => ui.Do ("clear", "setClearDestination:", a [0] == "on"));
			Command ("tick", "<kind> [off]: choose a kind of content (" + string.Join (", ", Contents) + ")", (ui, a) => {
				int content = 1 << Index (Contents, a [0], 0);
				if (ui.unsupported.Contains (content) || ui.disabled.Contains (content))
					Screen.Print ("tick: " + a [0] + " is not available and cannot be ticked");
				else
					ui.Do ("tick", "setContent:isTransfer:", content, a.Length < 2 || a [1] != "off");
			});
			Command ("start", "start the transfer", (ui, a) => {
				if (Runtime.Result<int> (ui.Ask ("getisDeviceLimit")) == 0)
					ui.Do ("start", "startTransfer");
				else
					Screen.Print ("start: refused, the trial's device limit is reached");
			});
			Command ("cancel", "cancel the transfer", (ui, a) => ui.Do ("cancel", "cancelTransfer"));
			Command ("done", "close the finished transfer", (ui, a) => ui.Do ("done", "endTransfer"));
			Command ("choose", "<n>: restore from backup n", (ui, a) => ui.Do ("choose", "changeSelectRestore:", Pick (ui.restoreData, a [0], "backup")));
			Command ("delete", "<n>: delete backup n", (ui, a) => ui.Do ("delete", "deleteBackupFile:", Pick (ui.restoreData, a [0], "backup")));
			Command ("decrypt", "<n>: decrypt downloaded iCloud backup n", (ui, a) => ui.Do ("decrypt", "decryptBackupFile:", Pick (ui.iCloudBackups, a [0], "iCloud backup")));
			Command ("music", "<n> [<n> ...]: choose songs of the list", (ui, a) =>
				ui.Do ("music", "changeiTunesMusicSelects:", NSArray.FromObjects (a.Select (n => Pick (ui.restoreData, n, "song")).ToArray ())));
			Command ("bbpath", "<folder>: look for BlackBerry backups there", (ui, a) => ui.Do ("bbpath", "addBlackBerryBackupSearchPath:", new NSString (ui.searchPath = string.Join (" ", a))));
			Command ("bbkey", "<account> <password> [<secret key>]: open the BlackBerry 10 backup", (ui, a) =>
				ui.Do ("bbkey", "sendBlackBerry10KeyWithAccount:Password:orSecretKey:", a [0], a [1], a.Length > 2 ? a [2] : null));
			Command ("bbcancel", "stop opening the BlackBerry 10 backup", (ui, a) => ui.Do ("bbcancel", "cancelBB10BackupDecrypt"));
			Command ("onedrive", "<token>: use the OneDrive backup", (ui, a) => ui.Do ("onedrive", "changeoneDriveBackup:", new NSString (a [0])));
			Command ("icloud", "login <apple id> <password> | logout | list | select|download|stop|delete <n>: iCloud backups", (ui, a) => {
				switch (a [0]) {
				case "login": ui.Do ("icloud", "iCloudLogin:password:", new NSString (a [1]), new NSString (a [2])); break;
				case "logout": ui.Do ("icloud", "iCloudSignOut"); break;
				case "list": ui.Do ("icloud", "ParseiCloudBackupInfo"); break;
				case "select": ui.Do ("icloud", "selectiCloudBackup:", Pick (ui.iCloudBackups, a [1], "iCloud backup")); break;
				case "download": ui.Do ("icloud", "iCloudBackupDownload:", Pick (ui.iCloudBackups, a [1], "iCloud backup")); break;
				case "stop": ui.Do ("icloud", "canceliCloudDownload:", Pick (ui.iCloudBackups, a [1], "iCloud backup")); break;
				case "delete": ui.Do ("icloud", "deleteiCloudBackup:", Pick (ui.iCloudBackups, a [1], "iCloud backup")); break;
				default: throw new ArgumentException ("unknown action '" + a [0] + "'");
				}
			});
			Command ("erase", "prepare [<n>] | start | stop: erase the source phone", (ui, a) => {
				switch (a [0]) {
				case "prepare": ui.Do ("erase", "prepareWipeData:", a.Length > 1 ? int.Parse (a [1]) : 0); break;
				case "start": ui.Do ("erase", "startWipeData"); break;
				case "stop": ui.Do ("erase", "stopWipeData"); break;
				default: throw new ArgumentException ("unknown action '" + a [0] + "'");
				}
			});
			Command ("register", "open the registration window", (ui, a) => ui.Do ("register", "showRegistedSheet"));
			Command ("trialregister", "register from the trial", (ui, a) => ui.Do ("trialregister", "trialRegist"));
			Command ("limits", "[clean]: the trial's used devices (clean forgets them)", (ui, a) => {
				if (a.Length > 0 && a [0] == "clean") {
					ui.Do ("limits", "cleanLimitDevices");
					return;
				}
				Screen.Print ("trial limit: " + ui.Ask ("oldLimitCount") + " devices, used by " + ui.Ask ("oldlimitEmail"));
				PrintList ("used devices", ui.Ask ("oldlimitDevices") as NSArray);
			});
			Command ("close", "[connect|transfer|feedback|...]: close a window (closing 'connect' quits)", (ui, a) => {
				var title = a.Length == 0 ? "Connect" : string.Join (" ", a);
				NSWindow w;
				lock (ui.windows)
					w = ui.windows.Where (x => x.Key.StartsWith (title, StringComparison.OrdinalIgnoreCase) && x.Value.IsVisible).Select (x => x.Value).FirstOrDefault ();
				if (w == null)
					throw new ArgumentException ("no open window '" + title + "'");
				w.Close ();
			});
		}
	}
}
