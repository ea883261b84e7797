/*
 * Acts as the Cocoa application delegate for a device-transfer app. At launch it cleans old log,
 * backup and temp folders, loads settings and tracing, and builds the window controller and its
 * delegates. It then restores saved app state and sets up the updater and registration. After that
 * it either shows a registration sheet or verifies an existing authorization, and then shows the
 * main window. Shared fields tie the steps together: GB creates myWinController and filemanager,
 * myAppState is wired into appWnd and mainWndDelegate, and regInfo carries the registration
 * checks. Launch order matters because later steps read objects that earlier steps create.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

using MonoMac.Foundation;
using MonoMac.AppKit;
using System.Drawing;
using System.Timers;
using MonoMac.ObjCRuntime;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Text;
using MobileTrans;
using MobileTrans.UI;
using Product.Registration;

namespace A
{
	/// <summary>
	/// Exposed to the Objective-C runtime under the name AppDelegate.
	/// </summary>
	[Register ("AppDelegate")]
    public class TFI : NSApplicationDelegate
	{
		#region Private Variables

        /// <summary>
        /// Saved application state. ReloadAppState replaces it with a new instance, so anything
        /// holding the old one must be rewired, which ReloadAppState does for appWnd and
        /// mainWndDelegate.
        /// </summary>
        AIJ myAppState;
        
		/// <summary>
		/// Registration window controller created in InitAppState. Several menu actions check it
		/// for null because it does not exist before then.
		/// </summary>
		RegisterCtl appWnd;
        /// <summary>
        /// Updater created in InitUpdater with this object as its delegate, so it receives the
        /// exported updater callbacks below.
        /// </summary>
        OJK myUpdate;

        // registration
		WIE regInfo;
		/// <summary>
		/// Main window controller created in GB. Most methods dereference it, so GB must run before
		/// them.
		/// </summary>
		Transface myWinController;
		/// <summary>
		/// Main window delegate built around filemanager in GB. InitAppState and ReloadAppState
		/// give it the current myAppState through YC.
		/// </summary>
		QFI mainWndDelegate;
		
		/// <summary>
		/// Receives the order-front place through CB and BB, set by I(FunctionOrderFrontPlace) and
		/// Z(FunctionOrderFrontPlace).
		/// </summary>
		RFI mainWndCollectDelegate;
		/// <summary>
		/// Becomes true once ShowMainWindow has run, and stops the main window from being handed to
		/// filemanager a second time.
		/// </summary>
		private bool isResigtWndClosed = false;
        /// <summary>
        /// Settings object shared statically. InitTrace reads it through a cast to GMK, and
        /// InitSettings also stores it in TransPreferences.Instance.
        /// </summary>
        public static TransPreferences o;

		/// <summary>
		/// Created in GB and given the main window controller by ShowMainWindow.
		/// </summary>
		MobileTransController filemanager;

        /// <summary>
        /// Kept so that ApplicationShouldTerminateAfterLastWindowClosed can detach the same
        /// listener that InitTrace attached.
        /// </summary>
        private static TextWriterTraceListener traceListener;

        #endregion

		private static string logTag = "N/A";

		/// <summary>
		/// Runs before FinishedLaunching, so the single-instance check happens before any folder is
		/// cleaned or any window is built.
		/// </summary>
		public override void WillFinishLaunching (NSNotification notification)
		{
            TransUtils.RunOneInstance();
		}

        // 	Called automatically by the system after the app has launched
        public override void FinishedLaunching (NSObject notification)
		{
            NJI.I(new OFI());
            LJI.I(new PFI());
            // Every cleanup path below is built from this folder.
            string appDataPath = GMK.Z;
            string logPath = System.IO.Path.Combine(appDataPath, "Log");
            // The old log and Backup folders are removed on every launch, the Backup folder only
            // after MoveBackupFolders has moved its subfolders. Failures are ignored by
            // DeleteFolder.
            DeleteFolder(logPath);
            string backupPath = System.IO.Path.Combine(appDataPath, "Backup");
            // MoveBackupFolders returns true when Backup2 is missing or has no subfolders, or when
            // its script exits with 0. Only when it returns false is Backup2 deleted outright.
            if (!MoveBackupFolders(appDataPath))
            {
                string backup2Path = System.IO.Path.Combine(appDataPath, "Backup2");
                DeleteFolder(backup2Path);
            }
            DeleteFolder(backupPath);
            // ClearTempFolder returns true when its folder is absent or has no subfolders, or when
            // its script succeeds. The second temp folder is deleted only when it returns false.
            if (!ClearTempFolder(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DrFoneTool"), "itunes_ws_tmp"))
                DeleteFolder(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Dr.Fone iTunes"));

            // InitSettings must run before InitTrace, which reads the static settings object o,
            // and before UpDate, which reads TransPreferences.Instance.
            InitSettings();
            // Reset before any path that may show the main window, so the body of ShowMainWindow
            // runs at most once.
            isResigtWndClosed = false;
            
            // Runs before GB; it works only on the main menu and bundle values, not on
            // myWinController.
            InitMenus();
            TunesUtils.CloseiTunesAutoSync();
            ApplyOsDefaults();
            InitTrace();
            // Must precede InitAppState, which writes into mainWndDelegate, and the window calls
            // further down, which use myWinController.
            GB();
            // Must run before the registration branch below, which uses appWnd.
            InitAppState();
            InitUpdater();
            // Creates regInfo, which VerifyInItOwnThread and I(XIE, string) use, so verification
            // must not start before this call.
            InitRegistration();
            LogEnvironment();

            // The connect window is centred and brought forward, then recorded as appWnd's first
            // window.
            myWinController.ConnectWindow.Center();
            
			myWinController.ConnectWindow.MakeKeyAndOrderFront (this);
			 
			appWnd.FirstWindow = myWinController.ConnectWindow;

            // Paired with JJI.Z in ApplicationShouldTerminateAfterLastWindowClosed.
            JJI.I();

            // Sets the connect window title from the bundle before any sheet appears.
            Z();


            // oh is false when there is no window controller or the controller reports no
            // authorization. In that case the registration sheet opens; otherwise verification
            // starts with the succeeded window type.
            if (!this.oh())
            {
                // Records GetStarted as the order-front place in both BB and CB of the collect
                // delegate before the sheet is shown.
                Z(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_GetStarted);

                this.I(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_GetStarted);

                // Closing either the registration window or the launch window calls I(object,
                // EventArgs). That handler shows the main window if it is still needed, refreshes
                // the title and clears IsForlaunch.
                appWnd.RegWnd.WillClose += new EventHandler(this.I);
                appWnd.LaunchWnd.WillClose += new EventHandler(this.I);
                appWnd.IsForlaunch = true;
                appWnd.ShowRegisterSheet(this);
            }
            else
            {
                // Does not block launch: the verification is performed on another thread without
                // waiting for it.
                this.VerifyRegistration(YIE.RegSucceeded);
            }

            // Shows the main window now unless a close handler has already done so.
            if (!isResigtWndClosed)
            {
                ShowMainWindow();
            }
            // Each launch starts with the copy flag off, so the menu actions record the
            // before-copy place until something sets it.
            IsCopyBtnClicked = false;

        }
        



        /// <summary>
        /// Writes one localized environment line to the log. Any exception is swallowed so that
        /// logging never stops launch.
        /// </summary>
        private void LogEnvironment()
        {
            try
            {
                GKI environment = GKI.ka;

                GKI.Z(logTag, "on environment localized ", MKI.I(641), ZJK.CB);

            }
            catch (Exception)
            {
            }
        }

        #region Properties

		/// <summary>
		/// Returns false when the window controller does not exist yet, so any call before GB reads
		/// as unauthorized.
		/// </summary>
		public bool oh()
		{
			if (myWinController != null)
                return myWinController.isAuth();
			return false;
		}

		/// <summary>
		/// Forwards the device id to authStatus, and returns 0 when there is no controller.
		/// </summary>
		public int I(NSString di)
		{
			if (myWinController != null)
				return myWinController.authStatus(di);
			return 0;
		}

		/// <summary>
		/// Forwards the device id to authWithDeviceid, and returns 0 when there is no controller.
		/// </summary>
		public int Z(NSString di)
		{
			if (myWinController != null)
                return myWinController.authWithDeviceid(di);
			return 0;
		}

		/// <summary>
		/// Returns null when no app state is loaded.
		/// </summary>
		public string oi()
		{
			if (myAppState != null)
                return myAppState.EB();
			return null;
		}

		/// <summary>
		/// Close handler for the registration and launch windows. ShowMainWindow is guarded by
		/// isResigtWndClosed, so repeated closes show the main window only once.
		/// </summary>
		public void I(object sender, EventArgs e)
		{
			if (isResigtWndClosed == false)
			{
				ShowMainWindow();
			}
            this.Z();
            appWnd.IsForlaunch = false;
		}

		/// <summary>
		/// Handler for the notification observed in InitAppState. It does nothing.
		/// </summary>
		public void I(NSNotification notification)
		{
		}

        /// <summary>
        /// Decides whether the Order and Register menu actions record the before-copy place or the
        /// after-copy place.
        /// </summary>
        public bool IsCopyBtnClicked { get; set; }

        /// <summary>
        /// Performs the selector named by MKI.I(664) on the thread returned by RegistVerifyThread,
        /// passing the window type boxed in an NSNumber. The false argument means the caller does
        /// not wait for it to finish.
        /// </summary>
        private void VerifyRegistration(YIE windowType)
		{
            PerformSelector(new Selector(MKI.I(664)), myWinController.RegistVerifyThread(), new NSNumber((int)windowType), false);
		}
		[Export ("_VerifyInItOwnThread:")]
		private void VerifyInItOwnThread(NSNumber wndType)
		{
			// Reverses the boxing done in VerifyRegistration.
			YIE myWindowType = (YIE)wndType.IntValue;
            string ads = ((NSString)NSBundle.MainBundle.ObjectForInfoDictionary(MKI.I(707))).ToString();
            string btrim = ((NSString)NSBundle.MainBundle.ObjectForInfoDictionary(MKI.I(714))).ToString();
            // The panel id is resolved in this order. First comes app state EB, used when AB()
            // holds or when EB and GB are both non-null; otherwise the default here is kept. If
            // the result is still null, the saved PanelId default is used, but it falls back to
            // this default again when StartDateData is missing or empty. The last fallback is an
            // empty string.
            string panelId = OKI.I;

			if (myAppState != null)
			{
                if (myAppState.AB() || (myAppState.EB() != null && myAppState.GB() != null))
                {
                    panelId = myAppState.EB();
				}
			}

			if (panelId == null)
			{
				panelId = NSUserDefaults.StandardUserDefaults.StringForKey("PanelId");
                NSData myEmData = NSUserDefaults.StandardUserDefaults.DataForKey("StartDateData");
				if (myEmData == null || myEmData.Length == 0)
					panelId = OKI.I;
			}

			// Ensures regInfo.DB never receives a null panel id.
			if (panelId == null)
				panelId = string.Empty;


            regInfo.DB(ads, btrim, panelId, MKI.I(777), myWindowType);
		}

        /// <summary>
        /// Handles a registration result. PID1 shows a warning marked as not successful. Succeded
        /// removes the saved PanelId and StartDateData, resets user defaults, rebuilds app state,
        /// calls regInfo.CB with an empty string and shows the success warning. Every result
        /// refreshes the title.
        /// </summary>
        public void I(XIE regRet, string sec_info)
		{
            if (regRet == XIE.PID1)
			{
                TransUtils.WarnRegistration(sec_info, false);
			}
            else if (regRet == XIE.Succeded)
			{
				// With these keys removed, a later VerifyInItOwnThread can no longer fall back to
				// the saved panel id.
				NSUserDefaults.StandardUserDefaults.RemoveObject("PanelId");
				NSUserDefaults.StandardUserDefaults.RemoveObject("StartDateData");
				NSUserDefaults.ResetStandardUserDefaults();
				ReloadAppState();
				
				regInfo.CB(string.Empty);
                TransUtils.WarnRegistration(sec_info, true);
			}
			this.Z();
		}

        /// <summary>
        /// Sets the connect window title from a bundle Info value. It is skipped before GB has
        /// created the controller.
        /// </summary>
        public void Z()
        {
            if (myWinController != null)
            {
                myWinController.ConnectWindow.Title = (string)(NSString)NSBundle.MainBundle.ObjectForInfoDictionary(MKI.I(788));
            }
        }
		#endregion

        #region Window Event Handlers
		
		// Show Main window once.
		private void ShowMainWindow ()
		{
			// The flag is set after the check whether or not the body ran, so every later call
			// does nothing.
			if (!isResigtWndClosed)
			{
                filemanager.SetMainWindow(myWinController);
			}
			isResigtWndClosed = true;
		}
		
		/// <summary>
		/// Sheet-end callback: it stops the application's current modal loop and ignores returnCode
		/// and contextInfo.
		/// </summary>
		[Export ("RegistWndDidEndSheet:returnCode:contextInfo:")]
		public void I(NSWindow sheet, int returnCode, nint contextInfo)
		{		
			NSApplication.SharedApplication.StopModal();
		}
		
		/// <summary>
		/// Refreshes the registration window's state, then runs it modally through filemanager.
		/// </summary>
		public void BB()
		{		
			AppWindow.UpdateState();
			filemanager.RunModal(AppWindow.RegWnd);		
		}
        #endregion

        #region Common

        /// <summary>
        /// Needs mainWndDelegate from GB. It loads saved state for the current bundle version and
        /// creates appWnd with that state as its delegate. It also subscribes to a notification
        /// handled by I(NSNotification).
        /// </summary>
        private void InitAppState()
		{
            myAppState = new AIJ();
			
			// Read application state saved in last running.
            NSObject nsstringAppVer = NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleVersion");
            // The bundle version is passed with an empty second argument; ReloadAppState makes the
            // same call.
            myAppState.DB(nsstringAppVer.ToString(), string.Empty);


            appWnd = new RegisterCtl();
			appWnd.Delegate = (NSObject)myAppState;
            mainWndDelegate.YC = myAppState;
            NSObject handle = NSNotificationCenter.DefaultCenter.AddObserver((NSString)MKI.I(851), x => I(x));

		}

		/// <summary>
		/// Used after a successful registration. It builds a fresh AIJ for the bundle version and
		/// hands it to appWnd and mainWndDelegate, so both see the same object as myAppState.
		/// </summary>
		private void ReloadAppState()
		{
            myAppState = ELI.I;
            myAppState = new AIJ();
            NSObject NSStringAppVer = NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleVersion");
            bool get = myAppState.DB(NSStringAppVer.ToString(), string.Empty);
            appWnd.Delegate = (NSObject)myAppState;
            mainWndDelegate.YC = myAppState;
		}

		private void InitUpdater()
		{
            myUpdate = new OJK();
            myUpdate.Delegate = (NSObject)this;
            NSObject value = NSBundle.MainBundle.ObjectForInfoDictionary("TGPanelName");
			
			// Automatic checks are turned on only when the TGPanelName bundle value equals
			// MKI.I(945). InitMenus uses the same test to show the check-update item.
			if (String.Compare (value.ToString(), MKI.I(945)) == 0)
                myUpdate.AutomaticallyChecksForUpdates = true;
			else
                myUpdate.AutomaticallyChecksForUpdates = false;

            // 86400 seconds is 24 × 60 × 60.
            myUpdate.UpdateCheckInterval = 86400;   // Check once per day
		}
		// Invoked just before being installed
		[Export ("updater:willInstallUpdate:")]
		private void UpdaterWillInstallUpdate(OJK updater, NSObject item)
		{
            // Both updater callbacks call AutoSaveUpdateReserve; the result is not used.
            bool ret = TransUtils.AutoSaveUpdateReserve();
		}
		
		[Export ("updaterWillRelaunchApplication:")]
		private void UpdaterWillRelaunchApplication(OJK updater)
		{
            bool ret = TransUtils.AutoSaveUpdateReserve();
		}
		
		/// <summary>
		/// Creates regInfo and sets its DataCollectPID from bundle key MKI.I(707), or from
		/// MKI.I(948) when that key gives null. It then registers regInfo with CJI, sets the check
		/// delegate, calls EB, and finally records launch statistics through UpDate.
		/// </summary>
		private void InitRegistration()
		{
            regInfo = new WIE();
            string dpid = (string)(NSString)NSBundle.MainBundle.InfoDictionary.ObjectForKey(NSObject.FromObject(MKI.I(707)));
			if (dpid == null)
				dpid = MKI.I(948);
            regInfo.DataCollectPID = dpid;

            CJI.I(regInfo);
			regInfo.RegCheckDelegate = new SFI();
            regInfo.EB();
            UpDate();
		}

		/// <summary>
		/// Builds the main window controller, filemanager and the two delegates, then attaches the
		/// delegates to the controller. Must run before InitAppState and before any window access.
		/// </summary>
		public void GB()
		{
            myWinController = new Transface();
			filemanager = new MobileTransController();

            mainWndDelegate = new QFI(filemanager);
            mainWndCollectDelegate = new RFI();

            myWinController.Delegate = (TransfaceDelegate)mainWndDelegate;
            myWinController.CollectDelegate = mainWndCollectDelegate;
		}
		
		public RegisterCtl AppWindow
        {
            get { return appWnd; }
		}



        /// <summary>
        /// Stores the place in CB. ClickOrderMenuItem sets only this one.
        /// </summary>
        public void I(FunctionOrderFrontPlace window )
        {
            mainWndCollectDelegate.CB = window;
        }



        /// <summary>
        /// Stores the place in BB. Callers that open the registration sheet set this one as well as
        /// CB.
        /// </summary>
        public void Z(FunctionOrderFrontPlace resigte)
        {
            FunctionOrderFrontPlace resign;
            resign = resigte;
            mainWndCollectDelegate.BB = resign;
        }

        /// <summary>
        /// Deletes a folder and everything in it if the folder exists. Any IO or permission error
        /// is swallowed, so launch cleanup never fails here.
        /// </summary>
        private static void DeleteFolder(string path)
        {
            // Delete folder
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            catch (System.Exception)
            {
            }
        }

		// Clear a temporary folder when the application starts
        private bool ClearTempFolder(string tempPath, string dirpath)
		{
			// Returns true, meaning there is nothing to clear, when the folder is missing or has
			// no subfolders. Loose files alone do not trigger the script.
			string delPath = System.IO.Path.Combine(tempPath, dirpath);
			// If direcotry does not exist, don't clear.
			if (System.IO.Directory.Exists(delPath) == false)
				return true;
			// If directory is empty do not clear.
			if (System.IO.Directory.GetDirectories(delPath).Length == 0)
				return true;

            string commandName = "/bin/sh";
			// This helper folder is created inside tempPath, which is also the working directory,
			// so the script's relative cd reaches it.
			string cmdPath = System.IO.Path.Combine(tempPath, "Dr.Fone_Temp");
			if (System.IO.Directory.Exists(cmdPath) == false)
				System.IO.Directory.CreateDirectory(cmdPath);

			string cmdArguments = "";
			// Runs a shell command from inside the "Dr.Fone_Temp" folder. It moves the named
			// folder out of the parent as "DrFone.Backup" and then removes what the parent holds
			// with rm -rf. The process exit code is taken as the result, so 0 means success.
			cmdArguments = string.Format("-c 'cd Dr.Fone_Temp && mv \"../{0}\" DrFone.Backup && rm -rf ../*'"
							,dirpath);
			try
			{
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(commandName, cmdArguments);
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                startInfo.WorkingDirectory = tempPath;
                startInfo.UseShellExecute = true;
                using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(startInfo))
                {
					// WaitForExit blocks the launch thread until the script ends, so this cleanup
					// finishes before settings are loaded.
					p.WaitForExit();
					int ExitCode = p.ExitCode;
					
					VPK.I("ExitCode:" + ExitCode.ToString(), UPK.Debug);
					
					return (ExitCode==0);
                }
			}
			catch (Exception e)
			{
				// Any failure to start the script or wait for it returns false, which makes the
				// caller delete the other temp folder. cmdPath is removed here and again in
				// finally, each time only if it still exists.
				if (System.IO.Directory.Exists(cmdPath))
					System.IO.Directory.Delete(cmdPath);
				VPK.I("Clean androidcomm_ws_tmp folder:" + e.Message, UPK.Debug);
				return false;
			}
			finally
			{
				if (System.IO.Directory.Exists(cmdPath))
					System.IO.Directory.Delete(cmdPath);
			}
        }

        /// <summary>
        /// Returns true without running anything when Backup2 is absent or has no subfolders.
        /// Otherwise the result is whether the script exits with 0, and an exception gives false.
        /// </summary>
        private bool MoveBackupFolders(string path)
        {
            // If direcotry does not exist, don't clear.
            string delPath = System.IO.Path.Combine(path, "Backup2");
            if (System.IO.Directory.Exists(delPath) == false)
                return true;
            // If directory is empty do not clear.
            if (System.IO.Directory.GetDirectories(delPath).Length == 0)
                return true;

            string cmdArguments = "";
            const string commandName = "/bin/sh";
            // Helper folder the script changes into, created under path, which is also the working
            // directory.
            string cmdPath = System.IO.Path.Combine(path, "Dr.Fone_Temp");
            if (System.IO.Directory.Exists(cmdPath) == false)
                System.IO.Directory.CreateDirectory(cmdPath);

            // The counter xx counts the subfolders in the for loop. Each subfolder of ../Backup
            // is moved to BackupTmp<n>, its inner Backup folder becomes Backup<n>, and the
            // temporary folder is removed. With three subfolders this gives Backup1, Backup2 and
            // Backup3.
            cmdArguments = string.Format("-c 'cd Dr.Fone_Temp && xx=0 && for a in ../Backup/*; do [ -d \"$a\" ] || continue; xx=$((xx+1)); mv \"$a\" BackupTmp$xx && mv BackupTmp$xx/Backup Backup$xx && rm -rf BackupTmp$xx; done'");
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(commandName, cmdArguments);
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                startInfo.WorkingDirectory = path;
                startInfo.UseShellExecute = true;
                using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(startInfo))
                {
                    p.WaitForExit();
                    int ExitCode = p.ExitCode;

                    VPK.I("ExitCode:" + ExitCode.ToString(), UPK.Debug);

                    return (ExitCode == 0);
                }
            }
            catch (Exception e)
            {
                VPK.I("Clean androidcomm_ws_tmp folder:" + e.Message, UPK.Debug);
                return false;
            }
        }
  		#endregion

		#region UpDate
		// Collect Data
		private void UpDate()
		{
			// Collect User Information.
			string key0 = "OperatingSystem";
			// The OperatingSystem key receives today's date as MM/dd/yyyy in the current culture.
			DateTime imp_day = DateTime.Now;
			string value = imp_day.ToString("MM/dd/yyyy");
			CJI.Z(key0, value);
			
			string key1 = "WeekDay";
			DateTime imp_week = DateTime.Today;
			DayOfWeek week = imp_week.DayOfWeek;
			CJI.Z(key1, week.ToString());
			
			string key2 = "Time";
			DateTime imp_time = DateTime.Now;
			CJI.Z(key2 , imp_time.ToString("HH:mm:ss"));

			DateTime start_time = TransPreferences.Instance.Preferences.FirstStartTime;
			DateTime last_time = TransPreferences.Instance.Preferences.LastStartTime;
			// UsedTime is the number of whole days between FirstStartTime and LastStartTime; a gap
			// of 3 days and 5 hours gives 3. FirstStartTime is overwritten with LastStartTime at
			// the end, so the next run measures from this run's last start.
			TimeSpan imp_sub = last_time.Subtract(start_time);
			int value_m = imp_sub.Days;
			CJI.Z("UsedTime", value_m.ToString());

			string key4t = "InstalledTime";
			DateTime install_day = start_time;
			// Uses the invariant culture, unlike the other MM/dd/yyyy calls, so the separator here
			// is always a slash.
			CJI.Z(key4t , install_day.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture));

			string key4 = "TransDate";
			string valueitem = "";
			DateTime imp_today = DateTime.Today;
			// The TransDate value is the date and the WeekOfYear result separated by a tab.
			valueitem = string.Format("{0}\t{1}",imp_today.ToString("MM/dd/yyyy"), WeekOfYear(DateTime.Today));
			CJI.Z(key4 , valueitem);

			// Collect User transfer info.
			if (TransPreferences.Instance.Preferences.FirstLaunch == false)
			{
				// When this is not the first launch, TransDate is recorded a second time with the
				// same value.
				string key5 = "TransDate";
				string value5item = "";
				DateTime imp_today2 = DateTime.Today;
				value5item = string.Format("{0}\t{1}",imp_today2.ToString("MM/dd/yyyy"), WeekOfYear(DateTime.Today));
				CJI.Z(key5 , value5item);
			}
			
			// The run count grows by one per launch and picks a TransType bucket: 2 is Growth, 3–5
			// Rejoin, 6–10 Interested, 11–20 Active, 21–30 Often, and above 30 Fanatical. A count
			// of 1 sets nothing. For example, a stored 6 becomes 7, which gives Interested.
			int tot_num = TransPreferences.Instance.Preferences.RunTimeCount;
			tot_num ++;
			TransPreferences.Instance.Preferences.RunTimeCount = tot_num;
			if (tot_num == 2)
				CJI.BB("TransType", "Growth");
			else if (tot_num>2 && tot_num<6)
				CJI.BB("TransType", "Rejoin");
			else if (tot_num > 5 && tot_num < 11)
				CJI.BB("TransType", "Interested");
			else if (tot_num > 10 && tot_num < 21)
				CJI.BB("TransType", "Active");
			else if (tot_num > 20 && tot_num < 31)
				CJI.BB("TransType", "Often");
			else if (tot_num > 30)
				CJI.BB("TransType", "Fanatical");	

			CJI.Z("TransTime", tot_num.ToString());
			TransPreferences.Instance.Preferences.FirstStartTime = TransPreferences.Instance.Preferences.LastStartTime;
		}
		
		/// <summary>
		/// Week number in which weeks turn over on Monday and 1 January is always in week 1;
		/// dayOfWeek runs from 0 for Sunday to 6 for Saturday. If 1 January is a Monday (1), day 1
		/// gives (1+1-2)/7+1 = 1 and day 8 gives 7/7+1 = 2. If it is a Sunday (0), day 1 gives
		/// -1/7+1 = 1 because integer division truncates toward zero, and day 9, the second Monday,
		/// gives 7/7+1 = 2.
		/// </summary>
		private int WeekOfYear(DateTime d)
		{
			string first = d.Year.ToString() + "-01-01";
			DateTime dFirst = System.Convert.ToDateTime(first);
			int dayOfWeek  = (int)dFirst.DayOfWeek;
			int week = (d.DayOfYear + dayOfWeek-2) / 7 + 1;
			return week;
		}
        #endregion

        /// <summary>
        /// Brings the transfer window forward, then fills it with LB's fixed sample groups and
        /// tasks.
        /// </summary>
        public void IB()
        {
            //configure main window
            myWinController.TransferWindow.MakeKeyAndOrderFront(this);

            LB();
        }

        // Menu Configuration
        #region Menu Configuration

        public void JB()
        {
            // add main menu buttons
            myWinController.ChangeMobileName(MobileIdentifier.kMobileIdentifier_Source, MKI.I(1585));
            myWinController.ChangeMobileName(MobileIdentifier.kMobileIdentifier_Target, MKI.I(1608));

            myWinController.ChangeMobileIcon(MobileIdentifier.kMobileIdentifier_Source, NSImage.ImageNamed(MKI.I(1631)));
            // These are fixed sample values. The source goes from Welcome to ConnectFailed, and
            // the target goes from Connecting at 0.3 progress to ConnectSucceed. The connect count
            // is set to 3.
            myWinController.ChangeMobileState(MobileIdentifier.kMobileIdentifier_Source, MobileState.kMobileState_Welcome);
            myWinController.ChangeMobileState(MobileIdentifier.kMobileIdentifier_Target, MobileState.kMobileState_Connecting);
            myWinController.ChangeMobileConnectProgress(MobileIdentifier.kMobileIdentifier_Target, 0.3F);

            myWinController.ChangeMobileState(MobileIdentifier.kMobileIdentifier_Source, MobileState.kMobileState_ConnectFailed);
            myWinController.ChangeMobileState(MobileIdentifier.kMobileIdentifier_Target, MobileState.kMobileState_ConnectSucceed);

            myWinController.ChangeMobieConnectCount(3);
        }
        /// <summary>
        /// Sets a fixed sample state for each content type and item counts for Application, Picture
        /// and Music. It then disables Picture and checks Music.
        /// </summary>
        public void KB()
        {
            myWinController.SetContentState(TransferContent.kTransferContent_None, TransferContentState.kTransferContentState_Welcome);
            myWinController.SetContentState(TransferContent.kTransferContent_Contacts, TransferContentState.kTransferContentState_Loading);
            myWinController.SetContentState(TransferContent.kTransferContent_SMS, TransferContentState.kTransferContentState_LoadFailed);
            myWinController.SetContentState(TransferContent.kTransferContent_Calllog, TransferContentState.kTransferContentState_LoadSucceed);
            myWinController.SetContentState(TransferContent.kTransferContent_Application, TransferContentState.kTransferContentState_NotSupport);
            myWinController.SetContentItemCount(TransferContent.kTransferContent_Application, 31);
            myWinController.SetContentState(TransferContent.kTransferContent_Picture, TransferContentState.kTransferContentState_LoadSucceed);
            myWinController.SetContentState(TransferContent.kTransferContent_Music, TransferContentState.kTransferContentState_LoadSucceed);
            myWinController.SetContentItemCount(TransferContent.kTransferContent_Picture, 25);
            myWinController.SetContentItemCount(TransferContent.kTransferContent_Music, 15);
            myWinController.SetContentEnable(TransferContent.kTransferContent_Picture, false);
            myWinController.SetContentEnable(TransferContent.kTransferContent_Music, true);
            myWinController.SetContentChecked(TransferContent.kTransferContent_Music, true);
        }

        /// <summary>
        /// Groups and tasks are added between TransferWillStart and TransferDidStart. The third
        /// argument of AddTransferTask is a group id from AddTransferGroup: tasks 1000–1005 go to
        /// group 1, 2000–2001 to group 16, and 3000–3008 to group 2.
        /// </summary>
        public void LB()
        {
            myWinController.TransferWillStart(TransMode.kTransMode_Select);

            // add file types to transfer window
            myWinController.AddTransferGroup(1, TransferContent.kTransferContent_None, 1); // start new group for certain data type row
            myWinController.AddTransferTask(1000, "WebSite Cookies", 1);
            myWinController.AddTransferTask(1001, "Wallpaper", 1);
            myWinController.AddTransferTask(1002, "Ringtones", 1);
            myWinController.AddTransferTask(1003, "Fonts", 1);
            myWinController.AddTransferTask(1004, "Firmware Dictionary", 1);
            myWinController.AddTransferTask(1005, "Passwords", 1);

            myWinController.AddTransferGroup(16, TransferContent.kTransferContent_Application, 2); // start new group for certain data type row
            myWinController.AddTransferTask(2000, "Music", 16);
            myWinController.AddTransferTask(2001, "Playlist", 16);

            myWinController.AddTransferGroup(2, TransferContent.kTransferContent_Contacts, 2); // start new group for certain data type row
            myWinController.AddTransferTask(3000, "Software", 2);
            myWinController.AddTransferTask(3001, "WhatsApp", 2);
            myWinController.AddTransferTask(3002, "App Data", 2);
            myWinController.AddTransferTask(3003, "Photos ", 2);
            myWinController.AddTransferTask(3004, "Video", 2);
            myWinController.AddTransferTask(3005, "Audiobooks", 2);
            myWinController.AddTransferTask(3006, "Voice Memos", 2);
            myWinController.AddTransferTask(3007, "Voicemail", 2);
            myWinController.AddTransferTask(3008, "Podcast", 2);

            myWinController.TransferDidStart();

            // configure transfer window
            myWinController.TransferWindow.MakeKeyAndOrderFront(this);

            myWinController.SetTransferProgress(0.5F);

            myWinController.SetTaskState(1000, TransferTaskState.kTransferTaskState_Unknown);
            myWinController.SetTaskState(2000, TransferTaskState.kTransferTaskState_Waiting);
            myWinController.SetTaskState(2001, TransferTaskState.kTransferTaskState_Transfering);
            myWinController.SetTaskState(3000, TransferTaskState.kTransferTaskState_TransferFailed);

            // Task 2000 was set to Waiting above; here it gets 0.32 progress and is then set to
            // Transfering.
            myWinController.SetTaskProgress(2000, 0.32F);
            myWinController.SetTaskState(2000, TransferTaskState.kTransferTaskState_Transfering);

            myWinController.SetGroupState(16, TransferGroupState.kTransferGroupState_Unknown);

        }

        /// <summary>
        /// Sets three pairs of texts on regInfo, so it needs regInfo from InitRegistration.
        /// </summary>
        private void ConfigureRegistrationTexts()
        {
            regInfo.Z(MKI.I(1803), MKI.I(1824));
            regInfo.I(MKI.I(1839), MKI.I(1860));
            regInfo.AB(MKI.I(1875), MKI.I(1912));
        }
		#endregion

        #region Startup Settings
        private void ApplyOsDefaults()
        {
            int majorVersion = TransUtils.MacOSXVersionMajor();
            int minorVersion = TransUtils.MacOSXVersionMinor();
            // The setting is written only on version 10.7 or later, which includes every major
            // version above 10 whatever its minor version.
            if (majorVersion >= 10)
            {
                if (majorVersion > 10 || minorVersion >= 7)
                {
                    NSUserDefaults.StandardUserDefaults.SetString(MKI.I(2368), MKI.I(2395));
                }
            }
        }

        /// <summary>
        /// Makes sure the data folder exists and names the settings file after ZJK.I's file name
        /// with the extension replaced. It copies from sourcePath only when settingsPath is missing
        /// and sourcePath exists, then creates the shared settings object.
        /// </summary>
        private void InitSettings()
        {
            string dataPath = GMK.Z;
            if (!Directory.Exists(dataPath))
                Directory.CreateDirectory(dataPath);

            string settingsName = System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(ZJK.I), MKI.I(2361));
            string settingsPath = System.IO.Path.Combine(dataPath, settingsName);
            string sourcePath = System.IO.Path.Combine(GMK.Z, settingsName);
            if (!File.Exists(settingsPath) && File.Exists(sourcePath))
                File.Copy(sourcePath, settingsPath);

            TUD productType = TUD.MobileTrans;
            // Stored in both o and TransPreferences.Instance. Other code reads the settings through
            // either one.
            o = new TransPreferences(settingsPath, productType, 1125, MKI.I(641), MKI.I(641));
            TransPreferences.Instance = o;
            HQC.I = productType;
        }

        /// <summary>
        /// Reads o, so InitSettings must run first. The log file is dropped when it is larger than
        /// 3145728 bytes, which is 3 × 1024 × 1024. When DebugLog or TraceLog is off, the matching
        /// listeners are cleared, but the file listener is added afterwards, so trace output still
        /// reaches the log file.
        /// </summary>
        private static void InitTrace()
        {
            string logPath = ok();
            DeleteFileIfLarger(logPath, 3145728L);
            if (!((GMK)o).AB.DebugLog)
                System.Diagnostics.Debug.Listeners.Clear();
            if (!((GMK)o).AB.TraceLog)
                Trace.Listeners.Clear();
            // AutoFlush writes each trace call straight through to the file.
            Trace.AutoFlush = true;
            traceListener = new TextWriterTraceListener(logPath);
            traceListener.TraceOutputOptions = traceListener.TraceOutputOptions | TraceOptions.DateTime;
            Trace.Listeners.Add(traceListener);
            BJI.I(string.Format(MKI.I(2203), ZJK.BB, MKI.I(2280)));
        }

        /// <summary>
        /// Does nothing for an empty path or a missing file. Errors while reading the size or
        /// deleting are swallowed.
        /// </summary>
        private static void DeleteFileIfLarger(string filePath, long maxLength)
        {
            if (filePath.Length > 0)
            {
                if (File.Exists(filePath))
                {
                    try
                    {
                        FileInfo info = new FileInfo(filePath);
                        long length = info.Length;
                        if (length > maxLength)
                            File.Delete(filePath);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the MD5 of the file's bytes as one string, with each byte formatted by the
        /// format from MKI.I(2291). Any failure prints a message and returns an empty string.
        /// </summary>
        private string GetFileMd5(string filePath)
        {
            try
            {
                FileStream file = new FileStream(filePath, FileMode.Open);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString(MKI.I(2291)));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(MKI.I(2296) + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Detaches the file listener and calls JJI.Z to match JJI.I at launch. It returns true, so
        /// the app quits when its last window closes.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            if (traceListener != null)
                Trace.Listeners.Remove(traceListener);
            JJI.Z();
            return true;
        }
        #endregion

        #region Log Paths
        /// <summary>
        /// Climbs three directory levels from the application base directory and appends a name. If
        /// BaseDirectory ends with a separator, the first GetDirectoryName call only strips that
        /// separator.
        /// </summary>
        public static string oj()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            for (int i = 0; i < 3; i++)
            {
                baseDir = System.IO.Path.GetDirectoryName(baseDir);
            }
            return System.IO.Path.Combine(baseDir, MKI.I(2152));
        }

        /// <summary>
        /// Log file path inside GMK.Z, named after GMK.Z's own last segment plus a suffix. For a
        /// folder ending in Data, the file is Data plus the suffix, inside that folder. InitTrace
        /// writes to it and the feedback action attaches it.
        /// </summary>
        public static string ok()
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(GMK.Z);
            return System.IO.Path.Combine(GMK.Z, name + MKI.I(2187));
        }

        /// <summary>
        /// Uses the same naming as ok with a different suffix.
        /// </summary>
        public static string om()
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(GMK.Z);
            return System.IO.Path.Combine(GMK.Z, name + MKI.I(2196));
        }

        public void OB()
        {
            filemanager.ReloadSourceContent();
        }
        #endregion

        #region CheckingDepurtEquipment

        /// <summary>
        /// Toggles the auto-sync setting twice and prints the state after each step, so it ends
        /// where it started. If auto-sync was open, it is closed and then opened again; if it was
        /// closed, it is opened and then closed again.
        /// </summary>
        private void CheckSystemSupport()
        {
            bool bCheck = TunesUtils.IsiTunesAutoSyncOpened();

            Console.WriteLine(string.Format("ret: {0}", bCheck));

            if (bCheck)
            {
                TunesUtils.CloseiTunesAutoSync();
                bCheck = TunesUtils.IsiTunesAutoSyncOpened();

                Console.WriteLine(string.Format(MKI.I(1996), bCheck));

                TunesUtils.OpeniTunesAutoSync();
                bCheck = TunesUtils.IsiTunesAutoSyncOpened();

                Console.WriteLine(string.Format(MKI.I(2075), bCheck));
            }
            else
            {
                TunesUtils.OpeniTunesAutoSync();
                bCheck = TunesUtils.IsiTunesAutoSyncOpened();

                Console.WriteLine(string.Format(MKI.I(2075), bCheck));

                TunesUtils.CloseiTunesAutoSync();
                bCheck = TunesUtils.IsiTunesAutoSyncOpened();

                Console.WriteLine(string.Format(MKI.I(1996), bCheck));
            }
        }

        #endregion

        #region main windows

        /// <summary>
        /// Depth-first search of a menu for the first leaf item whose Action equals action and
        /// whose Target equals target; a null target matches any target. Items with a submenu are
        /// searched recursively instead of being matched themselves. Returns null when nothing
        /// matches.
        /// </summary>
        private NSMenuItem Replaced(NSMenu menu, NSObject target, Selector action)
        {
            NSMenuItem[] childItems = menu.ItemArray();
            for (int i = 0; i < menu.ItemArray().Length; i++)
            {
                NSMenuItem item = childItems[i];
                if (item.HasSubmenu == false)
                {
                    if (item.Target == target || target == null)
                    {
                        if (item.Action == action)
                        {
                            return item;
                        }
                    }
                }
                else
                {
                    NSMenuItem got = this.Replaced(item.Submenu, target, action);
                    if (got != null)
                    {
                        return got;
                    }
                }
            }
            return null;
        }


		/// <summary>
		/// Replaces each title with its localized string from the main bundle and recurses into
		/// submenus. When no translation exists, LocalizedString returns the key, so the title
		/// stays the same.
		/// </summary>
		private void ChangeMenuLanguage (NSMenu menu)
		{
			if (menu.Title != null)
				menu.Title = NSBundle.MainBundle.LocalizedString (menu.Title, string.Empty);
			for (int i = 0; i < menu.Count; i++)
			{
				NSMenuItem item = menu.ItemAt (i);

				item.Title = NSBundle.MainBundle.LocalizedString (item.Title, string.Empty);				
			
				if (item.HasSubmenu)
					ChangeMenuLanguage (item.Submenu);
			}		
		}
        
        /// <summary>
        /// Finds the about, help, quit and check-update items by selector and target, and sets the
        /// first three titles from localized format strings with the product name. The check-update
        /// item is shown only for the TGPanelName value MKI.I(945). After localizing the whole
        /// menu, it hides one more item unless the bundle value equals MKI.I(948), then titles the
        /// application menu.
        /// </summary>
        private void InitMenus()
        {
            NSString ProductName = (NSString)NSBundle.MainBundle.ObjectForInfoDictionary(MKI.I(788));
            NSMenuItem abouto = Replaced(NSApplication.SharedApplication.MainMenu, this, new Selector(MKI.I(2434)));
            NSMenuItem help = Replaced(NSApplication.SharedApplication.MainMenu, null, new Selector(MKI.I(2473)));
            NSMenuItem quit = Replaced(NSApplication.SharedApplication.MainMenu, NSApplication.SharedApplication, new Selector(MKI.I(2484)));
            NSMenuItem checkupdate = Replaced(NSApplication.SharedApplication.MainMenu, this, new Selector(MKI.I(2505)));
            abouto.Title = string.Format(NSBundle.MainBundle.LocalizedString(MKI.I(2556), string.Empty), ProductName);
            help.Title = string.Format(NSBundle.MainBundle.LocalizedString(MKI.I(2575), string.Empty), ProductName);
            quit.Title = string.Format(NSBundle.MainBundle.LocalizedString(MKI.I(2592), string.Empty), ProductName);

            NSObject panelname = NSBundle.MainBundle.ObjectForInfoDictionary("TGPanelName");
            if (string.Compare(panelname.ToString(), MKI.I(945)) == 0)
            {
                checkupdate.Hidden = false;
            }
            else
            {
                checkupdate.Hidden = true;
            }

            // Runs after the formatted titles are set, so those titles also pass through
            // LocalizedString.
            ChangeMenuLanguage(NSApplication.SharedApplication.MainMenu);


            NSMenuItem  gg = Replaced(NSApplication.SharedApplication.MainMenu, this, new Selector(MKI.I(2609)));
            string AppName = ((NSString)NSBundle.MainBundle.ObjectForInfoDictionary(MKI.I(707))).ToString();
            string NoBranding = MKI.I(948);
            if (AppName != null && gg != null)
            {
                if (!AppName.Equals(NoBranding))
                {
                    gg.Hidden = true;
                }
            }
         
            // Set after localization, so the application menu keeps the plain product name.
            NSApplication.SharedApplication.MainMenu.ItemAt(0).Title = (string)ProductName;
            NSApplication.SharedApplication.MainMenu.ItemAt(0).Submenu.Title = (string)ProductName;
        }

        /// <summary>
        /// Reads the Info value stored under key pp and opens it with the shared workspace only
        /// when UKI.I accepts it against TKI.I. The menu actions pass the keys DF0 to DF3.
        /// </summary>
        public void Z(string pp)
        {
            NSString kl = (NSString)NSBundle.MainBundle.ObjectForInfoDictionary(pp);
            if (UKI.I(kl, TKI.I))
            {
                NSUrl url = new NSUrl((string)kl);
                if (url != null)
                {
                    NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl((string)kl));
                }
            }
        }

        #endregion

        #region extern
        
        // ------------------------External Implemention ------------------------
        [Export("isAppstoreProduct")]
        public bool ol()
        {
            // Answers the exported isAppstoreProduct query with false.
            return false;
        }
		
        /// <summary>
        /// Exported data-collection hooks with empty bodies; both arguments are ignored.
        /// </summary>
        [Export("commIncreaseDataCollect:key:")]
        public void TB(nint num1, nint num2)
        {
			
        }

        [Export("autoCreatedIncreaseDataCollect:key:")]
        public void UB(nint num1, nint num2)
        {
			
        }
        #endregion

        #region Action
		/// <summary>
		/// About menu action. It does nothing until GB has created the controller.
		/// </summary>
		[Action ("clickAboutMenuItem:")]
        private void ClickAboutMenuItem(NSObject sender)
        {
            if (myWinController != null)
            {
                myWinController.ShowAboutPanel();
            }
		}

        [Action("clickBecomeTwitterFansMenuItem:")]
        private void ClickBecomeTwitterFansMenuItem(NSObject sender)
		{
			Z("DF0");
		}

		[Action("clickCheckUpdateMenuItem:")]
        private void ClickCheckUpdateMenuItem(NSObject sender)
		{
            // Saves the update reserve before handing the sender to the updater, as the updater
            // callbacks also do.
            if (myUpdate != null)
            {
                TransUtils.AutoSaveUpdateReserve();
                myUpdate.Z(sender);
            }
		}

		[Action("clickFAQMenuItem:")]
        private void ClickFaqMenuItem(NSObject sender)
		{
            if (appWnd != null)
            {
                appWnd.ClickSupportURL(sender);

            }
		}

		/// <summary>
		/// Builds the attachment list from the ok log, the oj path, and iBackupLog.txt in each
		/// subfolder of GMK.Z whose name has 36 or more characters; shorter names are skipped. The
		/// email defaults to OKI.I and is replaced by the controller's member email before the
		/// feedback window opens.
		/// </summary>
		[Action("clickFeedbackMenuItem:")]
        private void ClickFeedbackMenuItem(NSObject sender)
		{
            if (myWinController != null)
            {
				NSMutableArray atts = new NSMutableArray();
				string backupLogPath = ok();
				if (backupLogPath != null)
				{
					atts.Add (new NSString(backupLogPath));
				}

				string sLogPath = oj();
				if (sLogPath != null)
				{
					atts.Add (new NSString(sLogPath));
				}

				DirectoryInfo folder = new DirectoryInfo(GMK.Z);
				DirectoryInfo[] backs = folder.GetDirectories();
				for (int i=0;i<backs.Length;i++)
				{
					DirectoryInfo sub = backs[i];
					if (sub.Name.Length<36)
						continue;
					string iBackupLogPath = System.IO.Path.Combine(sub.FullName, "iBackupLog.txt");
					if (NSFileManager.DefaultManager.FileExists(iBackupLogPath))
					{
						atts.Add (new NSString(iBackupLogPath));
					}
				}
				string strEmail = OKI.I;
				if (myWinController != null)
					strEmail = myWinController.memberEmail();
                myWinController.InitializeFeedback(atts, strEmail);

                myWinController.FeedbackWindow.MakeKeyAndOrderFront(sender);
            }
		}

		[Action("clickLiveChatMenuItem:")]
        private void ClickLiveChatMenuItem(NSObject sender)
		{
			// Records a data-collection pair through CJI.BB before opening the URL stored under
			// DF1.
			CJI.BB(MKI.I(2744), MKI.I(2777));
            Z("DF1");
		}

		[Action("clickOnlineHelpMenuItem:")]
        private void ClickOnlineHelpMenuItem(NSObject sender)
		{
            if (appWnd != null)
            {
                appWnd.ClickHelpOnlineURL(sender);
            }
		}

		[Action("clickOrderMenuItem:")]
        private void ClickOrderMenuItem(NSObject sender)
		{
            if (appWnd != null)
            {
                // IsCopyBtnClicked selects which order-front place is recorded before the window opens. It
                // is reset to false on each launch.
                if (IsCopyBtnClicked)
                    I(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_MainMenuAfterCopy);
                else
                    I(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_MainMenuBeforeCopy);
                appWnd.ClickBuyURL(sender);
            }
		}

        [Action("clickPreferencesMenuItem:")]
        private void ClickPreferencesMenuItem(NSObject sender)
        {

        }

		/// <summary>
		/// Records the same place in both CB and BB, after-copy or before-copy depending on
		/// IsCopyBtnClicked, then shows the registration sheet.
		/// </summary>
		[Action("clickRegisterMenuItem:")]
        private void ClickRegisterMenuItem(NSObject sender)
        {
            if (IsCopyBtnClicked)
            {
                I(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_MainMenuAfterCopy);
                Z(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_MainMenuAfterCopy);

            }
            else
            {
                I(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_MainMenuBeforeCopy);
                Z(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_MainMenuBeforeCopy);
            }
            appWnd.ShowRegisterSheet(this);
        }

        /// <summary>
        /// Shows the registration sheet without recording any order-front place.
        /// </summary>
        public void VB()
        {
            appWnd.ShowRegisterSheet(this);
        }

		[Action("clickReviewMenuItem:")]
        private void ClickReviewMenuItem(NSObject sender)
		{
			Z("DF2");
		}

		[Action ("clickViewFacebookMenuItem:")]
        private void ClickViewFacebookMenuItem(NSObject sender)
		{
			Z("DF3");
		}
        #endregion
    }
}
