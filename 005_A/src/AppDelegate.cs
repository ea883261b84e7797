/*
 * Acts as the Cocoa application delegate. On launch it clears leftover backup and temp folders,
 * running an external cleanup tool when a raw folder holds subfolders. It then loads settings and
 * trace logging, builds the window manager, registration objects, updater and data collector, and
 * shows the connect window. Launch order matters because later steps read what earlier ones
 * create: AppSettings and KEP.I from InitSettings, windowDelegate from LoadUserInterface,
 * registerManager from LoadUpdateUserInterface and dataCollector from LoadWindowTemplates.
 * registerManager and windowDelegate share registerInfo, which is rebuilt when a serial is
 * malformed. Menu actions route to the window manager, register manager or updater and tag
 * statistics sources through collectDelegate.
 */
using System;
using System.IO;
using System.Linq;
using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Diagnostics;

using System.Runtime.InteropServices;
using System.Globalization;

using MonoMac.ObjCRuntime;
using MonoMac.CoreGraphics;
using MonoMac.CoreFoundation;

namespace A
{
	[Register ("AppDelegate")]
	public class AppDelegate:NSApplicationDelegate
	{
		/// <summary>
		/// LoadUpdateUserInterface and ResetRegistrationInfo each create this and hand the same
		/// instance to registerManager.Delegate and windowDelegate.UW, so replacing it must update
		/// both.
		/// </summary>
		private TWX registerInfo;
		private LQX registerManager;
		private EGN updater;
		private OIB dataCollector;
		private MZN windowManager;
		private EHP windowDelegate;
		private KHP collectDelegate;
		/// <summary>
		/// Set by InitSettings and mirrored into KEP.I; InitTraceLog casts it to OZW, so it must be
		/// assigned before that runs.
		/// </summary>
		public static KEP AppSettings;
		private TGP registrationController;
		/// <summary>
		/// Guards ShowRegistrationFormView so the registration form is requested through it at most
		/// once per launch; FinishedLaunching resets it to false.
		/// </summary>
		private bool isRegistrationShown;
		/// <summary>
		/// Chooses the statistics source the order and register menu actions record (LGN._Forth
		/// when true, LGN.Third when false); cleared at the end of launch.
		/// </summary>
		public bool IsCopyBtnClicked {get;set;}

		//constructors
		public AppDelegate ()
		{

		}
		#region 初始化
		/// <summary>
		/// Runs AZN.I before FinishedLaunching does any setup.
		/// </summary>
		public override void WillFinishLaunching (NSNotification notification)
		{
			AZN.I ();
		}
		
		public override void FinishedLaunching (NSObject notification)
		{
			// Installs GHP and YHP instances through HEP.I and AEP.I before any directory is
			// touched.
			HEP.I (new GHP ());
			AEP.I (new YHP ());
			string directory = OZW.Z;

			// Drops folders left under OZW.Z by an earlier run, including a Cleanup_Backup folder
			// that RemoveInvaildBackUp leaves behind; DeleteDirectory swallows errors.
			DeleteDirectory (Path.Combine (directory, "Cleanup_Backup"));
			DeleteDirectory (Path.Combine (directory, "data"));
			// When the external cleanup of OZW.Z/raw fails or exits non-zero, the whole raw folder
			// is removed instead; a missing or empty raw folder counts as success and is kept.
			if (!RemoveInvaildBackUp (directory)) {
				DeleteDirectory (Path.Combine (directory, "raw"));
			}
			// Same fallback for the temp area: a failed cleanup of the temp raw folder removes the
			// CleanWipe folder under the system temp path.
			if (!CleanIncompleteUp (Path.Combine (Path.GetTempPath (), "com.ixrerio.MobileTrans"), "raw")) {
				DeleteDirectory (Path.Combine (Path.GetTempPath (), "CleanWipe"));
			}
			
			// Settings must load before InitTraceLog and DateStatistics, which read AppSettings
			// and KEP.I.
			InitSettings ();
			isRegistrationShown = false;
			
			RegisterMenuTitle ();
			JZN.I ();
			ApplySystemDefaults ();
			InitTraceLog ();
			
			// LoadUserInterface must come before LoadUpdateUserInterface, which writes to
			// windowDelegate; LoadWindowTemplates creates dataCollector, which the verification
			// thread started below uses.
			LoadUserInterface ();
			LoadUpdateUserInterface ();
			LoadUpdater ();
			LoadWindowTemplates ();
			
			// connect window
			windowManager.ConnectWindow.Center ();
			windowManager.ConnectWindow.MakeKeyAndOrderFront (this);
			// registerManager exists only after LoadUpdateUserInterface, so this assignment must
			// follow it.
			registerManager.FirstWindow = windowManager.ConnectWindow;
			MEP.I ();
			UpdateApplicationWinTitle ();
			
			// Unless windowManager.XW reports a start from the register window, both statistics
			// sources are tagged 0, both register-manager windows get HandleWillClose, and the
			// register manager is shown for launch; otherwise verification statistics start on the
			// window manager's thread.
			if (!IsFromRegWnd ()) {
				SendWhereIsFromStatistics (0);
				SendFromWhereStaticstics (0);
				registerManager.RegWnd.WillClose += HandleWillClose;
				registerManager.LaunchWnd.WillClose += HandleWillClose;
				registerManager.IsForlaunch = true;
				registerManager.TL (this);
			} else {
				VerifyAndStatisticsInitialize (SIB.L);
			}
			
			// ShowRegistrationFormView sets isRegistrationShown, so whichever of this call or
			// HandleWillClose runs first shows the form and the other does nothing.
			if (!isRegistrationShown) {
				ShowRegistrationFormView ();
			}
			IsCopyBtnClicked = false;
			
		}
		
		public bool IsFromRegWnd ()
		{
			// Before LoadUserInterface creates the window manager this returns false;
			// ShowFromRegWindow and ShowInfoView likewise return 0.
			if (windowManager != null) {
				return windowManager.XW ();
			}
			return false;
		}
		
		public int ShowFromRegWindow (NSString info)
		{
			if (windowManager != null) {
				return windowManager.LL (info);
			}
			return 0;
		}
		
		public int ShowInfoView (NSString info)
		{
			if (windowManager != null) {
				return windowManager.WL (info);
			}
			return 0;
		}
		
		
		
		public string GetVersionName ()
		{
			// Null until LoadUpdateUserInterface creates registerInfo.
			if (registerInfo != null) {
				return registerInfo.BL ();
			}
			return null;
		}
		
		
		/// <summary>
		/// Attached to RegWnd and LaunchWnd during launch; after either closes it shows the
		/// registration form if still pending, refreshes the title and clears IsForlaunch.
		/// </summary>
		public void HandleWillClose (object sender, EventArgs e)
		{
			if (!isRegistrationShown) {
				ShowRegistrationFormView ();
			}
			UpdateApplicationWinTitle ();
			registerManager.IsForlaunch = false;
		}

		/// <summary>
		/// Observer registered for UpdaterWindowDidClose in LoadUpdateUserInterface; its body takes
		/// no action.
		/// </summary>
		public void HandleWindowWillClose (NSNotification notification)
		{
		}

		private void VerifyAndStatisticsInitialize (SIB type)
		{
			// Invokes _VerifyInItOwnThread on the thread returned by windowManager.GW without
			// waiting; the enum travels as an NSNumber because the selector takes an Objective-C
			// object.
			PerformSelector (new Selector ("_VerifyInItOwnThread:"), windowManager.GW (), new NSNumber (((int)type)), false);
		}
		
		[Export ("_VerifyInItOwnThread:")]
		private void _VerifyInItOwnThread (NSNumber type)
		{
			// Converts the int sent by VerifyAndStatisticsInitialize back to SIB.
			SIB t = (SIB)type.IntValue;
			string name = NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleName").ToString ();
			string version = NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleShortVersionString").ToString ();
			// Product id priority: TKP.I by default; registerInfo.BL when DL() is true or both BL
			// and OL are non-null; if still null, the stored serial, but only when ProductInfo
			// data is present and non-empty; empty string last. Example: no registerInfo, TKP.I
			// null, serial stored but ProductInfo empty gives TKP.I, so null, then empty.
			string productId = TKP.I;
			if (registerInfo != null) {
				if (registerInfo.DL () || (registerInfo.BL () != null && registerInfo.OL () != null)) {
					productId = registerInfo.BL ();
				}
			}	
			if (productId == null) {
				productId = NSUserDefaults.StandardUserDefaults.StringForKey ("serial");
				NSData data = NSUserDefaults.StandardUserDefaults.DataForKey ("ProductInfo");
				if (data == null || data.Length == 0) {
					productId = TKP.I;
				}
			}
			if (productId == null) {
				productId = String.Empty;
			}
			// Reports bundle name, short version and the chosen product id to the data collector.
			bool registered = dataCollector.QL (name, version, productId, "0", t);
		}
		#endregion
		
		//when the authorization format is incorrect , we need to show  the Reg window;
		public void CheckRegCode (PIB errorCode, string productID)
		{
			// PID_MIN and unlisted codes change nothing but the window title, which every path
			// refreshes after the switch.
			switch (errorCode) {
			case PIB.PID_MIN:
				{
					break;
				}
			
			case PIB.PID_EVALUATE:
				{
					// Evaluation codes pass the product id to AZN.I with false; the invalid-format
					// case uses true.
					AZN.I (productID, false);
					break;
				}
			
			
			case PIB.PID_FORMAT_INVALID:
				{
					// Clears the serial and ProductInfo defaults that _VerifyInItOwnThread reads,
					// so its stored-serial fallback yields TKP.I, then rebuilds registerInfo and
					// passes an empty string to dataCollector.WL.
					NSUserDefaults.StandardUserDefaults.RemoveObject ("serial");
					NSUserDefaults.StandardUserDefaults.RemoveObject ("ProductInfo");
					NSUserDefaults.ResetStandardUserDefaults ();
					ResetRegistrationInfo ();
					dataCollector.WL (string.Empty);
					AZN.I (productID, true);
					break;
				}
			
			
			default:
				break;
			}
			UpdateApplicationWinTitle ();
		}
		
		public void UpdateApplicationWinTitle ()
		{
			if (windowManager != null) {
				// Title is the bundle name passed through YKP.I and FKP.I, the same expression
				// LoadWindowTemplates uses for the collector id.
				windowManager.ConnectWindow.Title = FKP.I (YKP.I (NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleName")));
			}
		}
		
		#region delegate
		
		private void ShowRegistrationFormView ()
		{
			if (!isRegistrationShown) {
				registrationController.HL (windowManager);
			}
			// The flag is set even when HL is skipped, so repeated calls change nothing.
			isRegistrationShown = true;
		}

		/// <summary>
		/// Exported under a sheet end selector; ending the sheet ends the running application modal
		/// session with StopModal.
		/// </summary>
		[Export ("RegistWndDidEndSheet:returnCode:contextInfo:")]
		public void HandleDidendEndsheet (NSWindow sheet, int returnCode, nint context)
		{
			NSApplication.SharedApplication.StopModal ();
		}
		
		#endregion
		
		/// <summary>
		/// Asks the register manager to run HL, then shows the registration controller against its
		/// RegWnd rather than the window manager used at launch.
		/// </summary>
		public void VerifyRegistation ()
		{
			UpdateManager.HL ();
			registrationController.HL (UpdateManager.RegWnd);
		}

		#region setup

		
		private void LoadUpdateUserInterface ()
		{
			
			registerInfo = new TWX ();
			var objectllString = NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleLongVersionString");
			// Seeds registerInfo with the bundle's long version string; the Info.plist must define
			// CFBundleLongVersionString because ToString is called on the result directly.
			registerInfo.QL (objectllString.ToString (), string.Empty);
			registerManager = new LQX ();
			// registerManager and windowDelegate share this registerInfo; windowDelegate must
			// already exist, so LoadUserInterface runs first.
			registerManager.Delegate = registerInfo;
			windowDelegate.UW = registerInfo;

			NSNotificationCenter.DefaultCenter.AddObserver ("UpdaterWindowDidClose", HandleWindowWillClose);

		}

		/// <summary>
		/// Builds a fresh registerInfo the same way as LoadUpdateUserInterface but keeps the
		/// existing registerManager, so its windows, FirstWindow and WillClose handlers stay in
		/// place.
		/// </summary>
		private void ResetRegistrationInfo ()
		{
			registerInfo = new TWX ();
			var objectllString = NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleLongVersionString");
			registerInfo.QL (objectllString.ToString (), string.Empty);
			registerManager.Delegate = registerInfo;
			windowDelegate.UW = registerInfo;
		}

		private void LoadUpdater ()
		{
			updater = new EGN ();
			updater.Delegate = this;
			var isAppstoreBuild = NSBundle.MainBundle.ObjectForInfoDictionary ("IsAppstoreBuild");
			// Automatic update checks are on only when IsAppstoreBuild is exactly the
			// case-sensitive string NO; any other value turns them off. RegisterMenuTitle uses the
			// same test to show the update menu item.
			if (string.Compare (isAppstoreBuild.ToString (), "NO") == 0) {
				updater.AutomaticallyChecksForUpdates = true;
			} else {
				updater.AutomaticallyChecksForUpdates = false;
			}
			// 86400 is 24 × 60 × 60.
			updater.UpdateCheckInterval = 86400;
		}

		/// <summary>
		/// Updater delegate callbacks exported by selector; before an install and before relaunch
		/// both call AZN.I.
		/// </summary>
		[Export ("updater:willInstallUpdate:")]
		private void UpdaterWillInstallUpdate (EGN sender, NSObject update)
		{
			AZN.I ();
		}

		[Export ("updaterWillRelaunchApplication:")]
		private void UpdaterWillRelaunchApplication (EGN sender)
		{
			bool result = AZN.I ();
		}
		
		private void LoadWindowTemplates ()
		{
			dataCollector = new OIB ();
			// Collector id is built from the bundle name; a fixed product name is used when the
			// conversion yields null.
			var dataCollectPID =FKP.I(YKP.I(NSBundle.MainBundle.InfoDictionary.ObjectForKey(new NSString("CFBundleName"))));
			
			if (dataCollectPID == null) {
				dataCollectPID = "MobileTrans";
			}
			dataCollector.DataCollectPID =dataCollectPID;
			// The collector is handed to OEP before its delegate is set and BL runs;
			// DateStatistics reports through OEP, so it comes after.
			OEP.I (dataCollector);
			dataCollector.RegCheckDelegate = new FHP ();
			dataCollector.BL ();
			DateStatistics ();
		}
		
		public void LoadUserInterface ()
		{
			windowManager = new MZN ();
			registrationController = new TGP ();
			// windowDelegate wraps registrationController, and the window manager references both
			// delegates, so they are reachable through windowManager as well as through these
			// fields.
			windowDelegate = new EHP (registrationController);
			collectDelegate = new KHP ();
			windowManager.Delegate = windowDelegate;
			windowManager.CollectDelegate = collectDelegate;
		}
		public LQX UpdateManager {
			get {
				return registerManager;
			}
		}
		
		public void SendFromWhereStaticstics (LGN fromwhere)
		{
			// These setters only store the source on collectDelegate; nothing is sent here.
			collectDelegate.WL = fromwhere;
		}
		public void SendWhereIsFromStatistics (LGN where)
		{
			collectDelegate.LL = where;
		}
		
		static void DeleteDirectory (string regMethodFolder)
		{
			// Recursively removes the folder if present; any I/O or permission exception is
			// ignored, so callers get no failure signal.
			try {
				if (System.IO.Directory.Exists (regMethodFolder)) {
					System.IO.Directory.Delete (regMethodFolder, true);
				}
			} catch (Exception) {
			}
		}
		
		//delete all incomplete up folder in raw folder
		private bool CleanIncompleteUp (string tempFolderPath, string raw)
		{
			//path of folder which contains incomplete up
			string incompleteUpPath = Path.Combine (tempFolderPath, raw);
			// A missing raw folder, or one with no subdirectories, needs no work and counts as
			// success; loose files alone do not start the tool.
			if (!Directory.Exists (incompleteUpPath)) {
				return true;
			}
			if (Directory.GetDirectories (incompleteUpPath).Length == 0) {
				return true;
			}
			string fileName = "CleanComponent";
			// Cleanup_Backup is created beside raw in the tool's working directory and removed
			// again in the catch and finally blocks.
			string cleanupFolder = Path.Combine (tempFolderPath, "Cleanup_Backup");
			if (!Directory.Exists (cleanupFolder)) {
				System.IO.Directory.CreateDirectory (cleanupFolder);
			}
			// With raw as the folder name the argument is -raw.
			string arguments = string.Format ("-{0}", raw);
			try {
				ProcessStartInfo processInfo = new ProcessStartInfo (fileName, arguments);
				processInfo.CreateNoWindow = true;// no window build
				processInfo.WindowStyle = ProcessWindowStyle.Hidden;
				processInfo.WorkingDirectory = tempFolderPath;
				processInfo.UseShellExecute = true;
				// Blocks launch until CleanComponent exits; exit code 0 maps to true and any other
				// code to false, while a failure to start or wait is logged and returns false.
				using (Process cleanupProcess = Process.Start (processInfo)) {
					cleanupProcess.WaitForExit ();
					var nExitCode = cleanupProcess.ExitCode;
					JKN.I (string.Concat ("Cleanup exit code: ", nExitCode.ToString ()), MKN.Info);
					
					return nExitCode == 0 ? true : false;
				}
			} catch (Exception ex) {
				if (System.IO.Directory.Exists (cleanupFolder)) {
					System.IO.Directory.Delete (cleanupFolder);
				}

				JKN.I (string.Concat ("Cleanup failed: ", ex.Message), MKN.Info);
				return false;
			} finally {
				if (System.IO.Directory.Exists (cleanupFolder)) {
					System.IO.Directory.Delete (cleanupFolder);
				}
			}
		}
		
		private bool RemoveInvaildBackUp (string tempFolderPath)
		{
			//path of folder which containe inaviable backup
			string incompleteUpPath = Path.Combine (tempFolderPath, "raw");
			// Same flow as CleanIncompleteUp against OZW.Z/raw, but passes -all with BFP.I(0) in
			// quotes and leaves Cleanup_Backup in place; FinishedLaunching deletes it on the next
			// launch.
			if (!Directory.Exists (incompleteUpPath)) {
				return true;
			}
			if (Directory.GetDirectories (incompleteUpPath).Length == 0) {
				return true;
			}
			
			string fileName = "CleanComponent";
			
			string cleanupFolder = Path.Combine (tempFolderPath, "Cleanup_Backup");
			if (!Directory.Exists (cleanupFolder)) {
				System.IO.Directory.CreateDirectory (cleanupFolder);
			}
			
			string arguments = string.Format ("-all '{0}' ", BFP.I (0));
			try {
				ProcessStartInfo processInfo = new ProcessStartInfo (fileName, arguments);
				processInfo.CreateNoWindow = true;// no window build
				processInfo.WindowStyle = ProcessWindowStyle.Hidden;
				processInfo.WorkingDirectory = tempFolderPath;
				processInfo.UseShellExecute = true;
				using (Process cleanupProcess = Process.Start (processInfo)) {
					cleanupProcess.WaitForExit ();
					var nExitCode = cleanupProcess.ExitCode;
					JKN.I (string.Concat ("Cleanup exit code: ", nExitCode.ToString ()), MKN.Info);
					return nExitCode == 0 ? true : false;
				}
			} catch (Exception ex) {
				JKN.I (string.Concat ("Cleanup failed: ", ex.Message), MKN.Info);

				return false;
			} 
		}
		//datastatistics for useage days
		private void DateStatistics ()
		{
			//send statistics about useing app
			{
				// Reports the open timestamp, the weekday name from DayOfWeek (for example Monday)
				// and the two-digit hour 00 to 23.
				var key = "MobileTransOpenAppDate";
				var date = DateTime.Now;
				OEP.Z (key, date.ToString ("yyyy-MM-dd HH:mm:ss"));
			}
			{
				var key = "MobileTransOpenAppWeek";
				var week = DateTime.Today.DayOfWeek;
				OEP.Z (key, week.ToString ());
			}
			{
				var key = "MobileTransOpenAppTime";
				var date = DateTime.Now;
				OEP.Z (key, date.ToString ("HH"));
			}
			
			{

				DateTime day = KEP.I.Z.Z;
				DateTime date2 = KEP.I.Z.DL;
				// Whole days between the two stored values; Days truncates, so 36 hours gives 1.
				int d = ((date2 - day).Days);
				
				OEP.Z ("MobileTransOpenAppInterval", d.ToString ());

				OEP.Z ("MobileTransOpenAppFirstDate", day.ToString ("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
				// Today's date followed by a dash and the week number from GetWeekOfYear, e.g. a
				// day in week 2 ends in -2.
				OEP.Z ("MobileTransOpenAppNowDate", string.Format ("{0}-{1}", DateTime.Today.ToString ("yyyy-MM-dd"), GetWeekOfYear (System.DateTime.Today)));
				
				// The second-date key is sent only while KEP.I.Z.LL is false.
				if (!KEP.I.Z.LL) {
					OEP.Z ("MobileTransOpenApptwonddate", string.Format ("{0}-{1}", DateTime.Today.ToString ("yyyy-MM-dd"), GetWeekOfYear (System.DateTime.Today)));
				}
				
				int usingTime = KEP.I.Z.DL;

				// The persisted counter is incremented before bucketing, so a stored 5 becomes 6
				// and reports 6-10; a result of 1 or less matches no case and sends no bucket,
				// while the raw count is still sent below.
				usingTime++;
				KEP.I.Z.DL = usingTime;

				switch (usingTime) {
				case 2:
					OEP.LL ("MobileTransOpenAppUsedTime", "1-2");
					break;
				case int _ when 2 < usingTime && usingTime < 6:
					OEP.LL ("MobileTransOpenAppUsedTime", "3-5");
					break;
				case int _ when 5 < usingTime && usingTime < 11:
					OEP.LL ("MobileTransOpenAppUsedTime", "6-10");
					break;
				case int _ when 10 < usingTime && usingTime < 21:
					OEP.LL ("MobileTransOpenAppUsedTime", "11-20");
					break;
				case int _ when 20 < usingTime && usingTime < 31:
					OEP.LL ("MobileTransOpenAppUsedTime", "21-30");
					break;
				case int _ when 30 < usingTime:
					OEP.LL ("MobileTransOpenAppUsedTime", "30+");
					break;
				}

				OEP.Z ("MobileTransOpenAppUsedTimes", usingTime.ToString ());

				KEP.I.Z.Z = KEP.I.Z.DL;
				
			}
		}
		
		private int GetWeekOfYear (DateTime time)
		{
			string showYear = string.Concat (time.Year.ToString (), "-1-1");
			
			// Convert.ToDateTime parses the year-1-1 text with the current culture.
			DateTime FirstDayOfYear = Convert.ToDateTime (showYear);
			int intFirstDayOfYear = (int)FirstDayOfYear.DayOfWeek;
			
			// Weeks count from the weekday of the year's first day (Sunday 0 to Saturday 6). With
			// the year starting on Wednesday (3), day 10 gives (10+3−2)/7+1 = 2 and day 1 gives 1;
			// integer division truncates toward zero, so a Sunday start on day 1 gives (−1)/7+1 =
			// 1.
			int weekOfYear = (time.DayOfYear + intFirstDayOfYear - 2) / 7 + 1;
			return weekOfYear;
		}
		
		#endregion
		//show export window
		public void ShowExportWindow ()
		{
				// Brings the transfer window forward before IntExportWindow fills it.
				windowManager.TransferWindow.MakeKeyAndOrderFront (this);
				IntExportWindow ();
		}

		public void InitWindowsShowingStyles ()
		{
			//toolbar item setting
			windowManager.NL (TZN.Copy, "transfer");
			windowManager.NL (TZN.BackUp, "backup");
			windowManager.SL (TZN.Copy, NSImage.ImageNamed ("MobileBackup#Toolbar_Transfer_Normal.tif"));

			// IL is called twice per toolbar item; the later values En_Backup and En_Restore are
			// applied last.
			windowManager.IL (TZN.Copy, ZZN.Backup);
			windowManager.IL (TZN.BackUp, ZZN.Ios);

			windowManager.PL (TZN.BackUp, 0.3f);
			windowManager.IL (TZN.Copy, ZZN.En_Backup);
			windowManager.IL (TZN.BackUp, ZZN.En_Restore);

			windowManager.OL (3);
		}

		public void InitBackUpWindow ()
		{
			//backup method type
			//itunes backup
			windowManager.CW (HZN.ItunesBackUp, GZN._First);
			//phone backup
			windowManager.CW (HZN.PhoneBackUp, GZN.Second);
			//cloud backup
			windowManager.CW (HZN.PackageBackUp, GZN.Third);
			windowManager.CW (HZN.DevicesystemBackUp, GZN.Fourth);
			
			windowManager.CW (HZN.ItunesReStore, GZN.Fifth);
			windowManager.FW (HZN.ItunesReStore, 31);
			windowManager.CW (HZN.PhoneReStore, GZN.Fourth);
			windowManager.CW (HZN.WXBACKUPReStore, GZN.Fourth);
			//line break
			windowManager.FW (HZN.PhoneReStore, 25);
			windowManager.FW (HZN.WXBACKUPReStore, 15);
			windowManager.KW (HZN.PhoneReStore, false);
			windowManager.KW (HZN.WXBACKUPReStore, true);
			windowManager.EW (HZN.WXBACKUPReStore, true);
		}
		
		public void IntExportWindow ()
		{
			// Groups are added with Z(groupId, type, n) and items with DL(itemId, title, groupId);
			// each DL's last argument repeats a group id, so items 1000 to 1005 go under 1, 2000
			// and 2001 under 16, 3000 to 3008 under 2, each after its group's Z call.
			windowManager.TQ (WGN.Default);
			windowManager.Z (1, HZN.ItunesBackUp, 1);
			windowManager.DL (1000, "Item1000", 1);
			windowManager.DL (1001, "Item1001", 1);
			windowManager.DL (1002, "Item1002", 1);
			windowManager.DL (1003, "Item1003", 1);
			windowManager.DL (1004, "Item1004", 1);
			windowManager.DL (1005, "Item1005", 1);
			windowManager.Z (16, HZN.ItunesReStore, 2);
			windowManager.DL (2000, "Item2000", 16);
			windowManager.DL (2001, "Item2001", 16);
			windowManager.Z (2, HZN.PhoneBackUp, 2);
			windowManager.DL (3000, "Item3000", 2);
			windowManager.DL (3001, "Item3001", 2);
			windowManager.DL (3002, "Item3002", 2);
			windowManager.DL (3003, "Item3003", 2);
			windowManager.DL (3004, "Item3004", 2);
			windowManager.DL (3005, "Item3005", 2);
			windowManager.DL (3006, "Item3006", 2);
			windowManager.DL (3007, "Item3007", 2);
			windowManager.DL (3008, "Item3008", 2);
			// MQ runs once after every group and item is added, before the window is shown and
			// item states are set.
			windowManager.MQ ();
			windowManager.TransferWindow.MakeKeyAndOrderFront (this);
			windowManager.NQ (0.5f);
			// State calls apply in order: item 2000 is set Checked, given 0.32 through PQ, then
			// set Unchecked, which is its final state.
			windowManager.SQ (1000, YZN.Normal);
			windowManager.SQ (2000, YZN.Checked);
			windowManager.SQ (2001, YZN.Unchecked);
			windowManager.SQ (3000, YZN.Disabled);
			windowManager.PQ (2000, 0.32f);
			windowManager.SQ (2000, YZN.Unchecked);
			windowManager.LQ (16, KZN.Expanded);
		}

		public override bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender)
		{
			// Calls MEP.Z and returns true, so closing the last window quits the application.
			MEP.Z ();
			return true;
		}

		private static void DeleteFileIfTooLarge (string filePath, long maxLength)
		{
			// Deletes only when the file is strictly larger than maxLength bytes; an empty path or
			// missing file is skipped and exceptions are ignored.
			if (filePath.Length > 0) {
				if (File.Exists (filePath)) {
					try {
						var fileInfo = new FileInfo (filePath);
						if (fileInfo.Length > maxLength) {
							File.Delete (filePath);
						}
					} catch {
					}
				}
			}
		}

		public static string GetRawFilePath ()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			// Three GetDirectoryName calls; when the base directory ends with a separator the
			// first only strips it, e.g. /p/q/r/ to /p/q/r to /p/q to /p, giving /p/raw.log.
			for (int i = 0; i < 3; i++) {
				folder = Path.GetDirectoryName (folder);
			}
			return Path.Combine (folder, "raw.log");
		}

		public static string GetLogFilePath ()
		{
			// The log is named after the last segment of OZW.Z, e.g. folder /u/Data yields
			// /u/Data/Data.log; GetExtraLogFilePath yields Data_error.log in the same folder.
			string name = Path.GetFileNameWithoutExtension (OZW.Z);
			return Path.Combine (OZW.Z, string.Concat (name, ".log"));
		}

		public static string GetExtraLogFilePath ()
		{
			string name = Path.GetFileNameWithoutExtension (OZW.Z);
			return Path.Combine (OZW.Z, string.Concat (name, "_error.log"));
		}

		public void UpdateRegistrationView ()
		{
			registrationController.VW ();
		}

		private static void InitTraceLog ()
		{
			string logFilePath = GetLogFilePath ();
			// The log is deleted once it exceeds 3145728 bytes (3 × 1024 × 1024), so size is
			// capped at launch, not during a run.
			DeleteFileIfTooLarge (logFilePath, 3145728L);
			// Settings flags decide whether existing Debug and Trace listeners stay; the file
			// listener below is added to Trace either way, so trace output reaches the log.
			if (!((OZW)AppSettings).DL.DL) {
				Debug.Listeners.Clear ();
			}
			if (!((OZW)AppSettings).DL.Z) {
				Trace.Listeners.Clear ();
			}
			// AutoFlush writes each trace entry to the file immediately.
			Trace.AutoFlush = true;
			var listener = new TextWriterTraceListener (logFilePath);
			listener.TraceOutputOptions |= TraceOptions.DateTime;
			Trace.Listeners.Add (listener);
			VEP.I (string.Format ("{0} {1}", OYN.LL, "started"));
		}

		private void InitSettings ()
		{
			string folder = OZW.Z;
			if (!Directory.Exists (folder)) {
				Directory.CreateDirectory (folder);
			}
			// The settings file is named after OYN.I with its extension changed, e.g. App.exe
			// becomes App.config.
			string fileName = Path.ChangeExtension (Path.GetFileName (OYN.I), "config");
			string settingsPath = Path.Combine (folder, fileName);
			string defaultPath = Path.Combine (OZW.Z, fileName);
			if (!File.Exists (settingsPath)) {
				if (File.Exists (defaultPath)) {
					File.Copy (defaultPath, settingsPath);
				}
			}
			HOB product = HOB.MobileTrans;
			AppSettings = new KEP (settingsPath, product, 1125, "Settings", "Settings");
			// KEP.I and JSB.I are static; DateStatistics reads settings through KEP.I.
			KEP.I = AppSettings;
			JSB.I = product;
		}

		private void ApplySystemDefaults ()
		{
			int majorVersion = AZN.Z ();
			int minorVersion = AZN.DL ();
			// Version 10.7 or later qualifies: later 10.x releases and every release with a major
			// number above 10.
			if (majorVersion > 10 || (majorVersion == 10 && minorVersion >= 7)) {
				NSUserDefaults.StandardUserDefaults.SetString ("YES", "SystemDefaultsApplied");
			}
		}

		private NSMenuItem FindMenuItem (NSMenu menu, NSObject target, Selector action)
		{
			// Depth-first search in menu order: items with submenus are only descended into, never
			// matched; a null target matches any target; the first item with the action wins,
			// otherwise null.
			NSMenuItem[] items = menu.ItemArray ();
			for (int i = 0; i < items.Length; i++) {
				NSMenuItem item = items [i];
				if (!item.HasSubmenu) {
					if (item.Target == target || target == null) {
						if (item.Action == action) {
							return item;
						}
					}
				} else {
					NSMenuItem found = FindMenuItem (item.Submenu, target, action);
					if (found != null) {
						return found;
					}
				}
			}
			return null;
		}

		private void Translation (NSMenu menu)
		{
			if (menu.Title != null) {
				menu.Title = NSBundle.MainBundle.LocalizedString (menu.Title, string.Empty);
			}
			for (int i = 0; i < menu.Count; i++) {
				NSMenuItem item = menu.ItemAt (i);
				item.Title = NSBundle.MainBundle.LocalizedString (item.Title, string.Empty);
				if (item.HasSubmenu) {
					Translation (item.Submenu);
				}
			}
		}
		
		private void RegisterMenuTitle ()
		{
			//set up main menu title names
			var name = YKP.I(NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleName"));
			
			var bundle = NSBundle.MainBundle;
			var aboutMenuItem = FindMenuItem (NSApplication.SharedApplication.MainMenu, this, new Selector ("clickAboutMenuItem:"));
			var quitMenuItem = FindMenuItem (NSApplication.SharedApplication.MainMenu, null, new Selector ("terminate:"));
			var hideMenuItem = FindMenuItem (NSApplication.SharedApplication.MainMenu, NSApplication.SharedApplication, new Selector ("hide:"));
			var updateMenItem = FindMenuItem (NSApplication.SharedApplication.MainMenu, this, new Selector ("clickCheckUpdateMenuItem:"));

			// The about, quit, hide and update items must exist in the main menu because their
			// lookups are used directly; the social-link item below is checked for null.
			aboutMenuItem.Title = string.Format (NSBundle.MainBundle.LocalizedString ("About {0}", string.Empty), name);
			quitMenuItem.Title = string.Format (NSBundle.MainBundle.LocalizedString ("Quit {0}", string.Empty), name);
			hideMenuItem.Title = string.Format (NSBundle.MainBundle.LocalizedString ("Hide {0}", string.Empty), name);
			var isAppstoreBuild = NSBundle.MainBundle.ObjectForInfoDictionary ("IsAppstoreBuild");
			if (string.Compare (isAppstoreBuild.ToString(), "NO") == 0) {
				updateMenItem.Hidden = false;	
			} else {
				updateMenItem.Hidden = true;	
			}

			// Translation runs after the formatted titles are set, so they pass through
			// LocalizedString again; a title with no table entry comes back unchanged.
			Translation (NSApplication.SharedApplication.MainMenu);
			
			var twitterFansMenu = FindMenuItem (NSApplication.SharedApplication.MainMenu, this, new Selector ("clickBecomeTwitterFansMenuItem:"));
			
			var bundleName = NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleName").ToString ();
			
			var productName = "MobileTrans";
            // The social-link item is hidden when the bundle name differs from the fixed product
            // name.
            if (bundleName != null && twitterFansMenu != null && !bundleName.Equals(productName))
            {
                twitterFansMenu.Hidden = true;
            }
			
			// Set after Translation, so the application menu title is not localized again.
			NSApplication.SharedApplication.MainMenu.ItemAt (0).Title = FKP.I(name);
			NSApplication.SharedApplication.MainMenu.ItemAt (0).Submenu.Title = FKP.I(name);
		
		}

		//show
		public void GoToUrlAddress (string key)
		{
			var name = YKP.I (NSBundle.MainBundle.ObjectForInfoDictionary (key));
			// The URL is opened only when KKP.I accepts the converted Info.plist value.
			if (KKP.I (name, EKP.I)) {
				var url = new NSUrl (name.ToString ());
				
				if (url != null) {
					NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (name.ToString ()));
				}
			}
		}

		[Export ("isAppstoreProduct")]
		public bool isAppstoreProduct ()
		{
			// Returns false unconditionally, without reading IsAppstoreBuild.
			return false;
		}
		
		[Export ("commIncreaseDataCollect:key:")]
		public void commIncreaseDataCollect (nint value, nint key)
		{
			
		}
		
		[Export ("autoCreatedIncreaseDataCollect:key:")]
		public void autoCreatedIncreaseDataCollect (nint value, nint key)
		{
			
		}

		#region Actions
		
		[Action ("clickAboutMenuItem:")]
		void clickAboutMenuItem (NSObject sender)
		{
			if (windowManager != null) {
				windowManager.IQ ();
			}
		}
		
		[Action ("clickBecomeTwitterFansMenuItem:")]
		void clickBecomeTwitterFansMenuItem (NSObject sender)
		{
			GoToUrlAddress ("OfficialTwitter");
		}
		
		[Action ("clickCheckUpdateMenuItem:")]
		void clickCheckUpdateMenuItem (NSObject sender)
		{
			// Does nothing before LoadUpdater has created the updater.
			if (updater != null) {
				AZN.I ();
				
				updater.Z (sender);
			}
		}
		
		[Action ("clickFAQMenuItem:")]
		void clickFAQMenuItem (NSObject sender)
		{
			if (registerManager != null) {
				registerManager.QL(sender);
			}
		}
		
		[Action ("clickFeedbackMenuItem:")]
		void clickFeedbackMenuItem (NSObject sender)
		{
			if (windowManager != null) {
				// Open FeedBackWindow and set attach files info
				var attachFiles = new NSMutableArray ();
				// Attachments are the main log, raw.log from GetRawFilePath, and
				// ProductInformation.xml from each subfolder of OZW.Z whose name has at least 36
				// characters and which contains that file.
				var logFilePath = GetLogFilePath (); //log file
				if (logFilePath != null) {
					attachFiles.Add (new NSString (logFilePath));
				}
				var rawFilePath = GetRawFilePath (); //raw file
				if (rawFilePath != null) {
					attachFiles.Add (new NSString (rawFilePath));
				}
				var rawpath = OZW.Z;
				var directoryInfo = new DirectoryInfo (rawpath);
				var directoryInfoArray = directoryInfo.GetDirectories ();
				foreach (var subFolder in directoryInfoArray) {
					if (subFolder.Name.Length < 36) {
						
					} else {
						//there is xml info in the backup folder;
					
						var messageIosPath = Path.Combine (subFolder.FullName, "ProductInformation.xml");
						if (NSFileManager.DefaultManager.FileExists (messageIosPath)) {
							attachFiles.Add (new NSString (messageIosPath));
						}
					}
				}
				// TKP.I is the fallback message; the window manager's IW result replaces it.
				string mailMessage = TKP.I;
				if (windowManager != null) {
					mailMessage = windowManager.IW ();
				}
				windowManager.PW ((NSArray)attachFiles, mailMessage);
				windowManager.FeedbackWindow.MakeKeyAndOrderFront (sender);
			}
		}

		[Action ("clickLiveChatMenuItem:")]
		void clickLiveChatMenuItem (NSObject sender)
		{
			// Records the contact channel before opening the service URL.
			OEP.LL ("MobileTransContactUs", "LiveChat");
		
			GoToUrlAddress ("OfficialOnlineService");
		}
		
		[Action ("clickOnlineHelpMenuItem:")]
		void clickOnlineHelpMenuItem (NSObject sender)
		{
			if (registerManager != null) {
				registerManager.DL (sender);
			}
		}
		
		[Action ("clickOrderMenuItem:")]
		void clickOrderMenuItem (NSObject sender)
		{ 
			if ((registerManager != null)) {
				// The request source is tagged _Forth after the copy button was clicked, else
				// Third; the register action also sets the where-from source the same way.
				if (IsCopyBtnClicked) {
					SendFromWhereStaticstics (LGN._Forth);
				} else {
					SendFromWhereStaticstics (LGN.Third);
				}
				registerManager.I(sender);
			
			}
		}

		[Action ("clickPreferencesMenuItem:")]
		void clickPreferencesMenuItem (NSObject sender)
		{
		}
		
		[Action ("clickRegisterMenuItem:")]
		void clickRegisterMenuItem (NSObject sender)
		{

			if (IsCopyBtnClicked) {
				SendFromWhereStaticstics (LGN._Forth);
				SendWhereIsFromStatistics (LGN._Forth);
			} else {
				SendFromWhereStaticstics (LGN.Third);
				SendWhereIsFromStatistics (LGN.Third);
			}
				
			registerManager.TL (this);
		}
		
		public void ShowRegisterWindow ()
		{
			// Shows the register window without recording a statistics source.
			registerManager.TL (this);
		}
		
		
		[Action ("clickReviewMenuItem:")]
		void clickReviewMenuItem (NSObject sender)
		{
			GoToUrlAddress ("OfficialAppstore");
		}
		
		[Action ("clickViewFacebookMenuItem:")]
		void clickViewFacebookMenuItem (NSObject sender)
		{
			GoToUrlAddress ("OfficialFacebook");
		}
		
		#endregion
	}
}
