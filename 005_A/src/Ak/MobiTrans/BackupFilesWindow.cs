/*
 * Drives a restore screen. It loads the rows for the chosen TGI source and hands them to the NGI
 * listener as NSArray rows of NSDictionary values, each carrying its position as an id string. UI
 * requests arrive as public methods and Notification handlers that parse that id back into an
 * index into m_BackupFiles or m_DeviceDataSource. Long work runs either as delegate BeginInvoke
 * calls on pool threads or as tasks started through m_BackupFileContext and EZB.I, and their
 * completion callbacks turn results into listener calls. An id is only meaningful against the list
 * that produced it, so any reload renumbers the rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MobileDevice;
using MobileTrans.UI;
using A;

namespace Ak.MobiTrans
{
    /// <summary>
    /// Back end of the restore screen. It keeps the chosen backup source, the listed backups or
    /// devices and the per-file check states, and reports every outcome to the
    /// NGI set in RestoreAgentListener. Every Notify helper does nothing while no
    /// listener is set.
    /// </summary>
    public class BackupFilesWindow : MonoMac.Foundation.NSObject, HGI
    {
        private string m_DeviceUDID;
        /// <summary>
        /// Current device or opened backup. Assign it through the DeviceInfo property so the
        /// initialization events follow it. HGI.Status reports IGI.AB whenever it is non-null.
        /// </summary>
        private CBI m_DeviceInfo;
        /// <summary>
        /// Chooses which loader LoadBackupSources runs and which alert texts apply.
        /// OnBackupInfosLoaded compares it with the source captured at load time to drop results
        /// that arrive after a switch.
        /// </summary>
        private TGI m_BackupSource;
        /// <summary>
        /// Set by SwitchDeviceChoice only when the chosen row is a UGI, and cleared by
        /// SwitchBackupSource. DecodeBackup and IsBackupLocked read it.
        /// </summary>
        private XVH m_SelectedBackupInfo;
        /// <summary>
        /// Written by FetchDevices on a pool thread and read by LoadDeviceBackups once that work
        /// completes.
        /// </summary>
        private KVG m_DevicesObtainResult;
        /// <summary>
        /// Positions in this array are the id values of the rows built by GetDeviceList and
        /// OnBackupObtainCompleted. Each Notification handler indexes it with a parsed id.
        /// </summary>
        private KJE[] m_BackupFiles;
        private NGI m_RestoreAgent;
        /// <summary>
        /// Filled inside the loader delegates, so it is written on pool threads.
        /// </summary>
        private XVH[] m_BackupInfos;
        /// <summary>
        /// Running decode task. OnDecodeCompleted clears it, so a later CancelDecode no longer
        /// calls AB on a finished task.
        /// </summary>
        private AGK m_DecodeTask;
        /// <summary>
        /// True from NotificationProceedDecode until NotificationStopDecode. While it is false,
        /// OnBackupRestoreCompleted reports DownloadBackup_Abort instead of the task's own outcome.
        /// </summary>
        private bool m_DecryptMessageSMS;
        private VME m_iChoiceForMobileSMS;
        private DeviceType m_DeviceType = DeviceType.DT_Undefined;
        /// <summary>
        /// Entries of the list currently shown. The index in this list equals the id sent in each
        /// row. It holds UGI entries for backup sources and LGI entries for TGI.BB.
        /// </summary>
        private List<KGI> m_DeviceDataSource = new List<KGI>();
        /// <summary>
        /// Per-file check state for TGI.BB device entries. It is handed to JVG.Z after each change
        /// so the selection is applied outside this class.
        /// </summary>
        private Dictionary<MVG, bool> m_BackupFileStates = new Dictionary<MVG, bool>();
        /// <summary>
        /// Starts the obtain, restore, decode and extract tasks. Each task reports back through the
        /// SyncCompletedHandler passed to it.
        /// </summary>
        private MME m_BackupFileContext = MME.EB;
        private AOL m_BackupScanner = new AOL();

        public BackupFilesWindow() : base()
        {
        }

        /// <summary>
        /// OnBackupRestoreEnd compares these codes with args.ErrorCode: 0x5f6 (1526) maps to
        /// RequestTimeout and 0x5fa (1530) maps to Error.
        /// </summary>
        private const int MRE_CorruptAIT = 0x5f6;
        private const int MRE_CorruptAD = 0x5fa;

        /// <summary>
        /// These attributes hide the property from the designer's property grid and keep it out of
        /// designer serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DeviceType DeviceType {
            get {
                return m_DeviceType;
            }
            set {
                m_DeviceType = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DeviceUDID {
            get {
                return m_DeviceUDID;
            }
            set {
                m_DeviceUDID = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CBI DeviceInfo {
            get {
                return m_DeviceInfo;
            }
            set {
                // Unhooks the old device first so its initialization events no longer reach this
                // object after it is replaced.
                if (m_DeviceInfo != null) {
                    ((UVD)m_DeviceInfo.FC).HasInitialized -= DeviceInfo_Initialized;
                    ((UVD)m_DeviceInfo.FC).InitializeFail -= iDevice_InitializeFail;
                }

                m_DeviceInfo = value;

                if (m_DeviceInfo != null) {
                    ((UVD)m_DeviceInfo.FC).HasInitialized += DeviceInfo_Initialized;
                    ((UVD)m_DeviceInfo.FC).InitializeFail += iDevice_InitializeFail;
                }

                if(m_DeviceInfo!=null)
                {
                    // PNB.I is called for the new device's FC; its result is discarded.
                    bool retval = PNB.I(m_DeviceInfo.FC);
                }
                
                // Raised on every assignment, including null, TLI.I and the value already held, so
                // subscribers see every reset.
                RestoreAgentConnectDevice_method(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Re-raises the device's failure as this object's event, with this object as sender.
        /// Subscribers added through HGI.Disconnected receive it too.
        /// </summary>
        private void iDevice_InitializeFail(object sender, System.EventArgs e) {
            RestoreAgentInitializeFail?.Invoke(this, e);
        }

        /// <summary>
        /// Re-raises the device's success event with this object as sender; HGI.Connected
        /// subscribers receive it.
        /// </summary>
        private void DeviceInfo_Initialized(object sender, System.EventArgs e) {
            RestoreAgentInitializeSuccess?.Invoke(this, e);
        }

        //---------------------------------------------------------------------------------------------
        // Delegate Expose
        //---------------------------------------------------------------------------------------------

        public event System.EventHandler RestoreAgentConnectDevice;
        /// <summary>
        /// The HGI Connected and Disconnected events add and remove handlers on these two events
        /// directly, so both routes reach the same subscriber list.
        /// </summary>
        public event System.EventHandler RestoreAgentInitializeSuccess;
        public event System.EventHandler RestoreAgentInitializeFail;

        public event System.EventHandler<BackfileChangedEventArgs> RestoreAgentSelectedBackupFileChanged;
        public event System.EventHandler RestoreAgentRefreshBackupFiles;

        public void DeviceSwitched(CBI oldDevice, CBI newDevice) {
        }

        // In restore mode the engine is the controller's source slot: the backup it opens is the
        // source device, ready once it is open.
        private string m_Title;

        /// <summary>
        /// Derived only from whether a device is set; the setter ignores its value.
        /// </summary>
        IGI HGI.Status {
            get { return m_DeviceInfo != null ? IGI.AB : IGI.I; }
            set { }
        }

        string HGI.Title {
            get { return m_Title; }
            set { m_Title = value; }
        }

        /// <summary>
        /// Goes through the DeviceInfo property so event rewiring and RestoreAgentConnectDevice
        /// happen for interface callers too.
        /// </summary>
        CBI HGI.Device {
            get { return DeviceInfo; }
            set { DeviceInfo = value; }
        }

        event System.EventHandler HGI.DeviceChanged {
            add { RestoreAgentConnectDevice += value; }
            remove { RestoreAgentConnectDevice -= value; }
        }

        event System.EventHandler HGI.Connected {
            add { RestoreAgentInitializeSuccess += value; }
            remove { RestoreAgentInitializeSuccess -= value; }
        }

        event System.EventHandler HGI.Disconnected {
            add { RestoreAgentInitializeFail += value; }
            remove { RestoreAgentInitializeFail -= value; }
        }

        void HGI.SelectDevice(CBI I, CBI Z) {
            DeviceSwitched(I, Z);
        }

        /// <summary>
        /// Every Notify helper and callback calls into this listener only after a null check, so
        /// results arriving while it is unset are dropped.
        /// </summary>
        public NGI RestoreAgentListener {
            get {
                return m_RestoreAgent;
            }
            set {
                m_RestoreAgent = value;
            }
        }

        /// <summary>
        /// Proceeds only when a device is set and its FC.CD is true; otherwise the listener
        /// receives OnContentCleared. The pool drains Objective-C objects autoreleased during the
        /// call.
        /// </summary>
        public void ProceedToRestore(bool bBackup) {
            using (var pool = new NSAutoreleasePool()) {
                CBI deviceInfo = m_DeviceInfo;
                if (deviceInfo != null && deviceInfo.FC.CD) {
                    NotifyProceed(bBackup);
                    return;
                }
                GoBackWArrow();
            }
        }

        private void RestoreAgentRefreshBackupFiles_method(System.EventArgs e) {
            // Copying the handler to a local keeps it from changing between the null check and the
            // call.
            System.EventHandler handler = RestoreAgentRefreshBackupFiles;
            if (null != handler)
                handler(this, e);
        }

        private void RestoreAgentConnectDevice_method(System.EventArgs e) {
            System.EventHandler handler = RestoreAgentConnectDevice;
            if (null != handler)
                handler(this, e);
        }

        /// <summary>
        /// Only shows an alert; nothing is raised. The title depends on the source and the body on
        /// bBackup, e.g. TGI.AB with false gives title MKI.I(5718) and body MKI.I(5763). Sources
        /// other than TGI.Z and TGI.AB show nothing.
        /// </summary>
        private void RestoreAgentInitializeFail_method(bool bBackup) {
            string strContent = string.Empty;
            if (m_BackupSource == TGI.Z) {
                if (bBackup) {
                    strContent = MKI.I(5606);
                }
                else {
                    strContent = MKI.I(5659);
                }
                CJI.BB(MKI.I(5606), strContent);
            }
            if (m_BackupSource == TGI.AB) {
                if (bBackup) {
                    strContent = MKI.I(5718);
                }
                else {
                    strContent = MKI.I(5763);
                }
                CJI.BB(MKI.I(5718), strContent);
            }
        }

        /// <summary>
        /// With no userInfo it resets to TLI.I and sends the listener back. Otherwise the
        /// MKI.I(5851) value must parse as an integer, and it selects that row through
        /// SwitchDeviceChoice.
        /// </summary>
        public void PostInitializeWindows(NSDictionary userInfo) {
            Console.WriteLine(MKI.I(5814));
            if (userInfo == null)
            {
                DeviceInfo = TLI.I;
                GoBackWArrow();
                return;
            }
            NSString key = new NSString(MKI.I(5851));
            int id = int.Parse(((object)userInfo.ObjectForKey(key)).ToString());
            SwitchDeviceChoice(id);
        }

        public void StartRestore(string deviceId, string password) {
            // The outcome arrives in OnBackupRestoreEnd, which maps it to a LogoinAuthResult for
            // the listener.
            m_BackupFileContext.I(new WMM.Device.SyncCompletedHandler(OnBackupRestoreEnd), null, deviceId, password);
        }

        public void GoBackWList() {
            GoBackWArrow();
        }

        public void ObtainBackupFiles() {
            // The task's result arrives in OnBackupObtainCompleted, which builds the rows and
            // sends them through OnTransferItems.
            VME task = m_BackupFileContext.Z(new WMM.Device.SyncCompletedHandler(OnBackupObtainCompleted), null);
        }

        /// <summary>
        /// Reads the context's current DB array and stores it in m_BackupFiles, so later ids index
        /// this same array. Rows use the same six keys as OnBackupObtainCompleted, but the state
        /// column is always MKI.I(5927). When DB is null, an empty array is returned.
        /// </summary>
        public NSArray GetDeviceList()
        {
            NSMutableArray deviceList = new NSMutableArray();
            m_BackupFiles = m_BackupFileContext.DB;
            if (m_BackupFiles != null) {
                int fileId = 0;
                foreach (KJE backup in m_BackupFiles)
                {
                    object[] objs = new object[6];
                    objs[0] = fileId.ToString();
                    objs[1] = backup.BackupDevice;
                    objs[2] = backup.Date.ToString(MKI.I(5888));
                    objs[3] = backup.Name;
                    objs[4] = MKI.I(5927);
                    objs[5] = backup.Size.ToString();

                    NSString[] keys = new NSString[6];
                    keys[0] = new NSString(MKI.I(5930));
                    keys[1] = new NSString(MKI.I(5977));
                    keys[2] = new NSString(MKI.I(6028));
                    keys[3] = new NSString(MKI.I(6079));
                    keys[4] = new NSString(MKI.I(6130));
                    keys[5] = new NSString(MKI.I(6183));

                    deviceList.Add(NSDictionary.FromObjectsAndKeys(objs, keys));
                    fileId++;
                }
            }

            return deviceList;
        }

        /// <summary>
        /// Scans the context's DB array and returns true at the first entry whose State is AJE.BE.
        /// Null entries are skipped, and a null array gives false.
        /// </summary>
        public bool IsEncryptedSomeDeivce()
        {
            KJE[] backFiles = m_BackupFileContext.DB;
            if (backFiles != null) {
                foreach (KJE backup in backFiles) {
                    if (backup != null) {
                        if (backup.State == AJE.BE) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void NotificationProceedDecode(NSDictionary userInfo) {
            // Without a loaded list, only a log line is written. An id at or beyond the array
            // length is ignored without a message.
            if (m_BackupFiles != null) {
                NSString key = new NSString(MKI.I(5930));
                int id = int.Parse(((object)userInfo.ObjectForKey(key)).ToString());
                if (m_BackupFiles.Length > id) {
                    KJE backup = m_BackupFiles[id];
                    m_iChoiceForMobileSMS = m_BackupFileContext.AB(backup, new WMM.Device.SyncCompletedHandler(OnBackupRestoreCompleted), null);
                    // Removing the handler before adding it means the returned task carries this
                    // handler once, even if it was already subscribed.
                    m_iChoiceForMobileSMS.ProgressChanged -= new ProgressChangedEventHandler(IOSBackupRestoreTask_ProgressChanged);
                    m_iChoiceForMobileSMS.ProgressChanged += new ProgressChangedEventHandler(IOSBackupRestoreTask_ProgressChanged);
                    // Set after the task starts. OnBackupRestoreCompleted reads it to tell a
                    // finished decode from a stopped one.
                    m_DecryptMessageSMS = true;
                }
            }
            else {
                Console.WriteLine(MKI.I(6234));
            }
        }

        /// <summary>
        /// Clearing the flag before cancelling makes the cancelled task's completion report
        /// DownloadBackup_Abort. A second call does nothing.
        /// </summary>
        public void NotificationStopDecode(NSDictionary userInfo) {
            if (m_DecryptMessageSMS) {
                m_DecryptMessageSMS = false;
                if (m_iChoiceForMobileSMS != null) {
                    m_iChoiceForMobileSMS.Cancel();
                    m_iChoiceForMobileSMS = null;
                }
            }
        }

        /// <summary>
        /// The result arrives in OnExtractBackupItemCompleted and is passed on as a bool through
        /// OnTransferBusy.
        /// </summary>
        public void NotificationExtractBackupItem(NSDictionary userInfo) {
            Console.WriteLine(MKI.I(6319));
            if (m_BackupFiles != null) {
                NSString key = new NSString(MKI.I(5930));
                int id = int.Parse(((object)userInfo.ObjectForKey(key)).ToString());
                if (m_BackupFiles.Length > id) {
                    KJE backup = m_BackupFiles[id];
                    VME task = m_BackupFileContext.BB(backup, new WMM.Device.SyncCompletedHandler(OnExtractBackupItemCompleted), null);
                }
            }
            else {
                Console.WriteLine(MKI.I(6354));
            }
        }

        /// <summary>
        /// Calls Terminate on the chosen entry. It logs one message for an out-of-range id and
        /// another when no list is loaded.
        /// </summary>
        public void NotificationCancelDencrypt(NSDictionary userInfo) {
            if (m_BackupFiles != null) {
                NSString key = new NSString(MKI.I(5930));
                int id = int.Parse(((object)userInfo.ObjectForKey(key)).ToString());
                if (m_BackupFiles.Length > id) {
                    KJE backup = m_BackupFiles[id];
                    backup.Terminate();
                }
                else {
                    Console.WriteLine(MKI.I(6433));
                }
            }
            else      {
                Console.WriteLine(MKI.I(6506));
            }
        }

        /// <summary>
        /// With a valid id, the row's KJE is cast to XVH, its PS becomes the current device, and
        /// the listener reloads. A null userInfo instead resets to TLI.I and goes back. Nothing
        /// happens while m_BackupFiles is null.
        /// </summary>
        public void NotificationObtainSelectedBackupItem(NSDictionary userInfo) {
            Console.WriteLine(MKI.I(6587));
            if (m_BackupFiles != null) {
                if (userInfo != null)
                {
                    NSString key = new NSString(MKI.I(5930));
                    int id = int.Parse(((object)userInfo.ObjectForKey(key)).ToString());
                    if (m_BackupFiles.Length > id) {
                        KJE backupFile = m_BackupFiles[id];
                        DeviceInfo = ((XVH)backupFile).PS;
                        DeviceType = DeviceType.DT_Undefined;
                        NotifyDeviceSelected();
                    }
                    else {
                        Console.WriteLine(MKI.I(6433));
                    }
                }
                else {
                    DeviceInfo = TLI.I;
                    GoBackWArrow();
                }
            }
        }

        /// <summary>
        /// Success maps to OK, code 0x5f6 maps to RequestTimeout, and 0x5fa and every other failure
        /// stay Error.
        /// </summary>
        private void OnBackupRestoreEnd(object sender, WMM.Device.SyncCompletedEventArgs args) {
            LogoinAuthResult result = LogoinAuthResult.LogoinAuth_Error;
            if (args.Result == IHK.I) {
                result = LogoinAuthResult.LogoinAuth_OK;
            }
            else if (MRE_CorruptAD == args.ErrorCode) {
                result = LogoinAuthResult.LogoinAuth_Error;
            }
            else if (MRE_CorruptAIT == args.ErrorCode) {
                result = LogoinAuthResult.LogoinAuth_RequestTimeout;
            }

            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnTransferStatus(this, result);
            }
        }

        /// <summary>
        /// UserState must be a string of the form done/total, e.g. "3/10" becomes
        /// OnTransferProgress(3, 10). A value that splits into any other number of parts is
        /// ignored.
        /// </summary>
        private void IOSBackupRestoreTask_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            if (m_RestoreAgent != null) {
                string userState = (string)e.UserState;
                string[] very = userState.Split('/');
                if (very.Length == 2) {
                    m_RestoreAgent.OnTransferProgress(this, System.Convert.ToInt32(very[0]), System.Convert.ToInt32(very[1]));
                }
            }
        }

        /// <summary>
        /// Success or Fail comes from the task result, but while m_DecryptMessageSMS is false the
        /// report becomes Abort regardless.
        /// </summary>
        private void OnBackupRestoreCompleted(object sender, WMM.Device.SyncCompletedEventArgs args) {
            DownloadBackupResult result = DownloadBackupResult.DownloadBackup_Fail;
            if (args.Result == IHK.I) {
                result = DownloadBackupResult.DownloadBackup_Success;
            }

            if (m_RestoreAgent != null) {
                if (!m_DecryptMessageSMS) {
                    result = DownloadBackupResult.DownloadBackup_Abort;
                }

                m_RestoreAgent.OnTransferStep(this, result);
            }
        }

        private void OnExtractBackupItemCompleted(object sender, WMM.Device.SyncCompletedEventArgs args) {
            bool retval = false;
            if (args.Result == IHK.I) {
                retval = true;
            }

            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnTransferBusy(this, retval);
            }
        }

        /// <summary>
        /// On failure an empty list is sent with ParseBackupInfo_Fail. On success a null or empty
        /// UserState array gives ParseBackupInfo_NoBackup with no rows. Each row's id is its
        /// position in the stored m_BackupFiles.
        /// </summary>
        private void OnBackupObtainCompleted(object sender, WMM.Device.SyncCompletedEventArgs args) {
            NSMutableArray backupFileList = new NSMutableArray();
            ParseBackupInfoResult result = ParseBackupInfoResult.ParseBackupInfo_Fail;
            if (args.Result == IHK.I) {
                result = ParseBackupInfoResult.ParseBackupInfo_Success;
                m_BackupFiles = (KJE[])((WMM.Device.BaseAsyncTaskCompletedEventArgs)args).UserState;
                if (m_BackupFiles == null || m_BackupFiles.Length <= 0) {
                    result = ParseBackupInfoResult.ParseBackupInfo_NoBackup;
                }

                int fileId = 0;
                foreach (KJE backup in m_BackupFiles ?? new KJE[0]) {
                    // AJE.AE and any state other than BE and CE keep the text MKI.I(945). BE uses
                    // MKI.I(5927) and CE uses MKI.I(6654).
                    string backState = MKI.I(945);
                    if (backup.State == AJE.AE) {
                        backState = MKI.I(945);
                    }
                    else if (backup.State == AJE.BE) {
                        backState = MKI.I(5927);
                    }
                    else if (backup.State == AJE.CE) {
                        backState = MKI.I(6654);
                    }

                    object[] objs = new object[6];
                    objs[0] = fileId.ToString();
                    objs[1] = backup.BackupDevice;
                    objs[2] = backup.Date.ToString(MKI.I(5888));
                    objs[3] = backup.Name;
                    objs[4] = backState;
                    objs[5] = backup.Size.ToString();

                    NSString[] keys = new NSString[6];
                    keys[0] = new NSString(MKI.I(5930));
                    keys[1] = new NSString(MKI.I(5977));
                    keys[2] = new NSString(MKI.I(6028));
                    keys[3] = new NSString(MKI.I(6079));
                    keys[4] = new NSString(MKI.I(6130));
                    keys[5] = new NSString(MKI.I(6183));

                    backupFileList.Add(NSDictionary.FromObjectsAndKeys(objs, keys));
                    fileId++;
                }
            }

            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnTransferItems(this, result, backupFileList);
            }
        }

        /// <summary>
        /// The path is passed through AOL.I before the scanner opens it. A null result resets to
        /// TLI.I and returns the listener to the previous view.
        /// </summary>
        public void OpenBackupPath(string path) {
            string backupPath = AOL.I(path);
            CBI deviceInfo = m_BackupScanner.Open(backupPath);
            if (deviceInfo == null) {
                DeviceInfo = TLI.I;
                GoBackWArrow();
                return;
            }
            DeviceInfo = deviceInfo;
            NotifyDeviceSelected();
            // DeviceType is reset after the listener has already reloaded, so the listener still
            // sees the earlier value during OnContentReloaded.
            DeviceType = DeviceType.DT_Undefined;
        }

        /// <summary>
        /// A non-null key selects the EZB.I.I overload that takes the key and has no verification
        /// step. Otherwise the password overload also reports through OnDecodeVerified before
        /// completion.
        /// </summary>
        public void DecodeBackup(string account, string password, string key) {
            TJC backupInfo = m_SelectedBackupInfo as TJC;
            if (key != null) {
                m_DecodeTask = EZB.I.I(backupInfo, key, new WMM.Device.SyncCompletedHandler(OnDecodeCompleted), this);
            }
            else {
                m_DecodeTask = EZB.I.I(password, backupInfo, new System.EventHandler(OnDecodeVerified), new WMM.Device.SyncCompletedHandler(OnDecodeCompleted), this);
            }
            DeviceType = DeviceType.DT_Undefined;
        }

        /// <summary>
        /// Resets the device and goes back even when no decode is running.
        /// </summary>
        public void CancelDecode() {
            if (m_DecodeTask != null) {
                m_DecodeTask.AB();
            }
            DeviceInfo = TLI.I;
            GoBackWArrow();
        }

        /// <summary>
        /// Reports the verification stage as error code 0, bSucceed true and an empty message; the
        /// final report comes later from OnDecodeCompleted.
        /// </summary>
        public void OnDecodeVerified(object sender, System.EventArgs e) {
            NotifyDecodeResult(0, true, string.Empty);
        }

        /// <summary>
        /// Clears the task first so CancelDecode no longer targets it. On success it sends
        /// OnContentReset(true) with SyncResult as the message. The closing OnResult passes the
        /// task's error code with bSucceed false, which separates it from the verification report.
        /// </summary>
        public void OnDecodeCompleted(object sender, WMM.Device.SyncCompletedEventArgs args) {
            string message = string.Empty;
            m_DecodeTask = null;
            if (args.Result == IHK.I) {
                if (args.SyncResult != null) {
                    message = System.Convert.ToString(args.SyncResult);
                }
                NotifyDecrypted(true);
                DeviceType = DeviceType.DT_Undefined;
            }
            NotifyDecodeResult(args.ErrorCode, false, message);
        }

        /// <summary>
        /// Passes the source whose backup is locked through OnFailed; SwitchDeviceChoice calls this
        /// when the selected backup's QS is true.
        /// </summary>
        private void NotifyPasswordRequired(TGI source) {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnFailed(this, source);
            }
        }

        /// <summary>
        /// Sent through OnFinished when the process checked by IsSourceAppRunning is found; an
        /// empty list always follows it.
        /// </summary>
        private void NotifySourceAppRunning() {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnFinished(this);
            }
        }

        private void NotifyDeviceListChanged(NSArray deviceList) {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnItemsLoaded(this, deviceList);
            }
        }

        private void NotifyDeviceSelected() {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnContentReloaded(this);
            }
        }

        private void NotifyDecrypted(bool bSucceed) {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnContentReset(this, bSucceed);
            }
        }

        /// <summary>
        /// Sends OnContentCleared. Every path that resets DeviceInfo to TLI.I calls it, as does
        /// ProceedToRestore when the device is not ready.
        /// </summary>
        private void GoBackWArrow()
        {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnContentCleared(this);
            }
        }

        /// <summary>
        /// OnContentRefreshed receives bBackup unchanged from ProceedToRestore; SelectDevices
        /// always passes false.
        /// </summary>
        private void NotifyProceed(bool bBackup) {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnContentRefreshed(this, bBackup);
            }
        }

        /// <summary>
        /// Sends the two TJC values to OnMessage when a TGI.Z backup needs a device PIN before it
        /// can be selected.
        /// </summary>
        private void NotifyRequestDevicePin(string deviceId, string devicePin) {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnMessage(this, deviceId, devicePin);
            }
        }

        private void NotifyDecodeResult(int errorCode, bool bSucceed, string message) {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnResult(this, errorCode, bSucceed, message);
            }
        }

        /// <summary>
        /// Ids at or beyond the list size and null entries are ignored. For an LGI entry
        /// m_SelectedBackupInfo keeps its previous value, since only UGI entries replace it.
        /// </summary>
        private void SwitchDeviceChoice(int id) {
            if (m_DeviceDataSource.Count > id) {
                KGI item = m_DeviceDataSource[id];
                if (item != null) {
                    DeviceInfo = item.I;
                    DeviceType = DeviceType.DT_Undefined;
                    if ((m_DeviceDataSource[id] as UGI) != null) {
                        m_SelectedBackupInfo = (m_DeviceDataSource[id] as UGI).Z;
                    }
                    TJC backupInfo = m_SelectedBackupInfo as TJC;
                    if (m_BackupSource == TGI.Z || m_BackupSource == TGI.AB) {
                        // A locked TGI.Z or TGI.AB backup reports the password need, resets the
                        // device, goes back and shows the alert with bBackup true. An unlocked one
                        // shows the alert with false before selecting.
                        if (m_SelectedBackupInfo.QS) {
                            NotifyPasswordRequired(m_BackupSource);
                            DeviceInfo = TLI.I;
                            GoBackWArrow();
                            RestoreAgentInitializeFail_method(true);
                        }
                        else {
                            RestoreAgentInitializeFail_method(false);
                            // For a TGI.Z TJC backup, selection happens when OAB is false or when
                            // both OAB and PAB are true. OAB true with PAB false asks for the
                            // device PIN instead.
                            if (m_BackupSource == TGI.Z && backupInfo != null) {
                                if (!backupInfo.OAB) {
                                    NotifyDeviceSelected();
                                }
                                else if (backupInfo.PAB) {
                                    NotifyDeviceSelected();
                                }
                                else {
                                    NotifyRequestDevicePin(backupInfo.BlackBerryId, backupInfo.DevicePin);
                                }
                            }
                            else {
                                NotifyDeviceSelected();
                            }
                        }
                    }
                    else {
                        NotifyDeviceSelected();
                    }
                }
            }
        }

        /// <summary>
        /// A count above zero and a count of zero pick different texts. Sources other than TGI.Z
        /// and TGI.AB leave the title empty, so no alert is shown. For TGI.AB it is called inside
        /// the loader delegate, on a pool thread.
        /// </summary>
        private void ShowBackupCountAlert(int count) {
            string strContent = string.Empty;
            string strTitle = string.Empty;
            TGI source = m_BackupSource;
            if (source == TGI.Z) {
                strTitle = MKI.I(6657);
                if (count > 0) {
                    strContent = MKI.I(6704);
                }
                else {
                    strContent = MKI.I(6757);
                }
            }
            else if (source == TGI.AB) {
                strTitle = MKI.I(6816);
                if (count > 0) {
                    strContent = MKI.I(6855);
                }
                else {
                    strContent = MKI.I(6900);
                }
            }
            if (!string.IsNullOrEmpty(strTitle) && !string.IsNullOrEmpty(strContent)) {
                CJI.BB(strTitle, strContent);
            }
        }

        /// <summary>
        /// TGI.I, Z and AB load backup lists; TGI.BB fetches devices; DB and EB just publish an
        /// empty list; any other value does nothing.
        /// </summary>
        private void LoadBackupSources() {
            switch (m_BackupSource) {
                case TGI.I:
                case TGI.Z:
                case TGI.AB:
                    LoadBackupInfos();
                    break;
                case TGI.BB:
                    m_BackupFileStates.Clear();
                    if (IsSourceAppRunning()) {
                        NotifySourceAppRunning();
                        NotifyDeviceListChanged(new NSArray());
                    }
                    else {
                        System.Threading.WaitCallback callback = new System.Threading.WaitCallback(FetchDevices);
                        // FetchDevices runs on a pool thread through BeginInvoke, and
                        // OnFetchDevicesCompleted continues on that thread once it returns.
                        callback.BeginInvoke(null, new System.AsyncCallback(OnFetchDevicesCompleted), null);
                    }
                    break;
                case TGI.DB:
                    NotifyDeviceListChanged(new NSArray());
                    break;
                case TGI.EB:
                    NotifyDeviceListChanged(new NSArray());
                    break;
            }
        }

        /// <summary>
        /// TGI.Z asks EZB.I to load first and continues in OnBlackBerryBackupsLoaded. Other sources
        /// run a delegate on a pool thread. The source and the list it fills travel as the async
        /// state so OnBackupInfosLoaded can check for staleness.
        /// </summary>
        private void LoadBackupInfos() {
            List<XVH> backupInfos = new List<XVH>();
            TGI source = m_BackupSource;
            if (source == TGI.Z) {
                EZB.I.I(new WMM.Device.SyncCompletedHandler(OnBlackBerryBackupsLoaded), null);
            }
            else {
                IAsyncResult asyncResult = new Action<TGI>(type => {
                    if (type == TGI.I) {
                        m_BackupInfos = TZ.I();
                    }
                    else if (type == TGI.AB) {
                        m_BackupInfos = JVG.I();
                        ShowBackupCountAlert(m_BackupInfos != null ? m_BackupInfos.Length : 0);
                    }
                    if (m_BackupInfos != null) {
                        backupInfos.AddRange(m_BackupInfos);
                    }
                }).BeginInvoke(source, new AsyncCallback(OnBackupInfosLoaded), new KeyValuePair<TGI, List<XVH>>(source, backupInfos));
            }
        }

        /// <summary>
        /// Reads m_BackupSource when the load completes rather than when it was requested, then
        /// collects EZB.I.Backups on a pool thread into the same completion as the other sources.
        /// </summary>
        public void OnBlackBerryBackupsLoaded(object sender, WMM.Device.SyncCompletedEventArgs args) {
            List<XVH> backupInfos = new List<XVH>();
            TGI source = m_BackupSource;
            IAsyncResult asyncResult = new Action<TGI>(type => {
                m_BackupInfos = EZB.I.Backups;
                if (m_BackupInfos != null) {
                    backupInfos.AddRange(m_BackupInfos);
                }
            }).BeginInvoke(source, new AsyncCallback(OnBackupInfosLoaded), new KeyValuePair<TGI, List<XVH>>(source, backupInfos));
        }

        private void OnBackupInfosLoaded(IAsyncResult asyncResult) {
            KeyValuePair<TGI, List<XVH>> state = (KeyValuePair<TGI, List<XVH>>)asyncResult.AsyncState;
            List<XVH> backupInfos = state.Value;
            lock (MKI.I(6951)) {
                // If the source changed after the load started, the results are dropped so a slow
                // load cannot overwrite the newer source's list.
                if (BackupSource == state.Key) {
                    m_DeviceDataSource.RemoveRange(0, m_DeviceDataSource.Count);
                    List<UGI> items = new List<UGI>();
                    if (backupInfos != null) {
                        foreach (XVH backupInfo in backupInfos) {
                            if (m_BackupSource == TGI.AB) {
                                // TGI.AB backups whose LJL.BE is null or empty are left out of the
                                // list.
                                if (((LJL)backupInfo).BE == null || ((LJL)backupInfo).BE == string.Empty) {
                                    continue;
                                }
                            }
                            UGI item = new UGI(backupInfo, m_BackupSource);
                            items.Add(item);
                        }
                        // Sorting before numbering makes each row's id equal its position in
                        // m_DeviceDataSource. For example, three TGI.AB backups with one empty BE
                        // yield rows "0" and "1".
                        items.Sort(new SGI());

                        NSMutableArray deviceList = new NSMutableArray();
                        int index = 0;
                        foreach (UGI item in items) {
                            m_DeviceDataSource.Add(item);

                            object[] objs = new object[4];
                            objs[0] = item.ck;
                            objs[1] = item.cl;
                            objs[2] = index.ToString();
                            objs[3] = item.Z.OS;

                            NSString[] keys = new NSString[4];
                            keys[0] = new NSString(MKI.I(6976));
                            keys[1] = new NSString(MKI.I(7019));
                            keys[2] = new NSString(MKI.I(5851));
                            keys[3] = new NSString(MKI.I(7072));

                            deviceList.Add(NSDictionary.FromObjectsAndKeys(objs, keys));
                            index++;
                        }
                        NotifyDeviceListChanged(deviceList);
                    }
                    else {
                        NotifyDeviceListChanged(new NSMutableArray());
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the TGI.BB list. One LGI is created per entry reported by YLI.I, and only the
        /// first is built with true as its third argument. The detail column is the file count, or
        /// bg when ShowsSize is set. Every file of entry 0 starts checked and is handed to JVG.Z.
        /// </summary>
        private void LoadDeviceBackups() {
            DeviceInfo = m_DevicesObtainResult.Device;
            m_DeviceType = DeviceType.DT_Undefined;
            NotifyDeviceSelected();
            m_BackupFileStates.Clear();
            m_DeviceDataSource.RemoveRange(0, m_DeviceDataSource.Count);
            NSMutableArray deviceList = new NSMutableArray();
            if (m_DevicesObtainResult.I != null && YLI.I(m_DevicesObtainResult.I) > 0) {
                for (int index = 0; index < (int)YLI.I(m_DevicesObtainResult.I); index++) {
                    LGI device = new LGI(m_DevicesObtainResult.Device, m_DevicesObtainResult.I[index], index == 0);
                    m_DeviceDataSource.Add(device);
                    int count = device.Item.I.Length;
                    string detail = count.ToString();
                    if (device.ShowsSize) {
                        detail = device.bg;
                    }

                    object[] objs = new object[3];
                    objs[0] = device.bf;
                    objs[1] = detail;
                    objs[2] = index.ToString();

                    NSString[] keys = new NSString[3];
                    keys[0] = new NSString(MKI.I(6976));
                    keys[1] = new NSString(MKI.I(7019));
                    keys[2] = new NSString(MKI.I(5851));

                    deviceList.Add(NSDictionary.FromObjectsAndKeys(objs, keys));
                }
                NotifyDeviceListChanged(deviceList);
                foreach (MVG file in m_DevicesObtainResult.I[0].I) {
                    // Dictionary.Add requires the first entry's files to be distinct keys.
                    m_BackupFileStates.Add(file, true);
                }
                JVG.Z(m_BackupFileStates);
            }
            else {
                // With no devices, a placeholder entry is added and shown on the main thread
                // before the first entry is chosen below.
                InvokeOnMainThread(() => {
                    LGI device = new LGI(m_DevicesObtainResult.Device, new LVG(-1L, MKI.I(22290), HQI.I(0)), true);
                    m_DeviceDataSource.Add(device);

                    object[] objs = new object[3];
                    objs[0] = MKI.I(22290);
                    objs[1] = MKI.I(945);
                    objs[2] = MKI.I(945);

                    NSString[] keys = new NSString[3];
                    keys[0] = new NSString(MKI.I(6976));
                    keys[1] = new NSString(MKI.I(7019));
                    keys[2] = new NSString(MKI.I(5851));

                    deviceList.Add(NSDictionary.FromObjectsAndKeys(objs, keys));
                    NotifyDeviceListChanged(deviceList);
                });
            }
            // The first row is chosen after either branch, so the device view opens on entry 0 or
            // on the placeholder.
            SwitchDeviceChoice(0);
        }

        /// <summary>
        /// Runs on the pool thread that ran FetchDevices. Results are ignored if the user has
        /// switched away from TGI.BB meanwhile.
        /// </summary>
        private void OnFetchDevicesCompleted(IAsyncResult asyncResult) {
            if (BackupSource == TGI.BB) {
                LoadDeviceBackups();
            }
        }

        private void FetchDevices(object state) {
            m_DevicesObtainResult = JVG.Music();
        }

        private void NotifySelectionBegin() {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnPaused(this);
            }
        }

        private void NotifySelectionSummary(int count, long size) {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnItemProgress(this, count, size);
            }
        }

        private void NotifySelectionItemBegin() {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnItemStarted(this);
            }
        }

        private void NotifySelectionItemEnd() {
            if (m_RestoreAgent != null) {
                m_RestoreAgent.OnItemFinished(this);
            }
        }

        /// <summary>
        /// First every LGI is unmarked and every file is set false. Then each selected row is
        /// marked and its files checked. Checked files are then totalled, e.g. two checked files of
        /// 100 and 250 give count 2 and size 350. Every entry is cast to LGI, so this applies to
        /// the TGI.BB list.
        /// </summary>
        public void SelectDevices(NSArray selection) {
            int count = 0;
            long size = 0L;
            NotifySelectionBegin();
            foreach (KGI item in m_DeviceDataSource) {
                LGI device = (LGI)item;
                device.Z(false);
                foreach (MVG file in device.Item.I) {
                    m_BackupFileStates[file] = false;
                }
            }

            for (int index = 0; index < selection.Count; index++) {
                NSString key = new NSString(MKI.I(5851));
                NSDictionary info = new NSDictionary(selection.ValueAt((uint)index));
                int id = int.Parse(((object)info.ObjectForKey(key)).ToString());
                LGI device = m_DeviceDataSource[id] as LGI;
                device.Z(true);
                NotifySelectionItemBegin();
                if (device != null) {
                    SetBackupFilesChecked(device, true);
                }
                NotifySelectionItemEnd();
            }

            foreach (KeyValuePair<MVG, bool> pair in m_BackupFileStates) {
                if (pair.Value) {
                    count++;
                    size += pair.Key.I;
                }
            }
            NotifySelectionSummary(count, size);
            // The final states reach JVG.Z before ProceedToRestore, so they are in place before
            // the listener proceeds.
            JVG.Z(m_BackupFileStates);
            ProceedToRestore(false);
        }

        private void SetBackupFilesChecked(LGI device, bool bChecked) {
            if (device.ShowsSize) {
                Dictionary<MVG, bool> states = new Dictionary<MVG, bool>();
                foreach (KeyValuePair<MVG, bool> pair in m_BackupFileStates) {
                    states.Add(pair.Key, bChecked);
                }
                m_BackupFileStates.Clear();
                m_BackupFileStates = states;
            }
            else {
                foreach (MVG file in device.Item.I) {
                    bool bShared = false;
                    foreach (KGI item in m_DeviceDataSource) {
                        LGI other = (LGI)item;
                        if (!object.ReferenceEquals(other, device)) {
                            if (!object.ReferenceEquals(other, m_DeviceDataSource[0])) {
                                if (other.AB) {
                                    foreach (MVG otherFile in other.Item.I) {
                                        if (otherFile.I == file.I) {
                                            bShared = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (bShared) {
                            break;
                        }
                    }
                    if (!bShared) {
                        m_BackupFileStates[file] = bChecked;
                    }
                }
            }
        }

        /// <summary>
        /// Selects the row, calls GF on its backup, removes it and shows an alert. Rows are then
        /// rebuilt with fresh ids, so after deleting id 1 of three, old id 2 becomes 1. Non-UGI
        /// rows are neither deleted nor rebuilt.
        /// </summary>
        public void NotificationDeleteBackup(NSDictionary userInfo) {
            Console.WriteLine(MKI.I(7125));
            if (userInfo == null) {
                return;
            }
            NSString key = new NSString(MKI.I(5851));
            int id = int.Parse(((object)userInfo.ObjectForKey(key)).ToString());
            SwitchDeviceChoice(id);
            UGI item = m_DeviceDataSource[id] as UGI;
            if (item != null) {
                ((MJL)item.Z).GF();
                m_DeviceDataSource.RemoveAt(id);
                CJI.BB(MKI.I(7162), MKI.I(7195));

                NSMutableArray deviceList = new NSMutableArray();
                int index = 0;
                foreach (KGI entry in m_DeviceDataSource) {
                    UGI backupItem = entry as UGI;

                    object[] objs = new object[4];
                    objs[0] = backupItem.ck;
                    objs[1] = backupItem.cl;
                    objs[2] = index.ToString();
                    objs[3] = backupItem.Z.OS;

                    NSString[] keys = new NSString[4];
                    keys[0] = new NSString(MKI.I(6976));
                    keys[1] = new NSString(MKI.I(7019));
                    keys[2] = new NSString(MKI.I(5851));
                    keys[3] = new NSString(MKI.I(7072));

                    deviceList.Add(NSDictionary.FromObjectsAndKeys(objs, keys));
                    index++;
                }
                NotifyDeviceListChanged(deviceList);
            }
        }

        /// <summary>
        /// The path is kept in the shared preferences before reloading, so the loaders for the
        /// current source can read it.
        /// </summary>
        public void SetBackupPath(string path) {
            TransPreferences.Instance.AB.DB = path;
            LoadBackupSources();
        }

        /// <summary>
        /// A null or empty path counts as valid; any other path is valid only when FJI.Z accepts
        /// it.
        /// </summary>
        public bool IsValidPath(string path) {
            bool retval = true;
            if (!string.IsNullOrEmpty(path)) {
                if (!FJI.Z(path)) {
                    retval = false;
                }
            }
            return retval;
        }

        public TGI BackupSource {
            get {
                return m_BackupSource;
            }
            set {
                m_BackupSource = value;
            }
        }

        /// <summary>
        /// False when no backup is selected; otherwise it follows the backup's QS, the same flag
        /// SwitchDeviceChoice checks before asking for a password.
        /// </summary>
        public bool IsBackupLocked {
            get {
                return m_SelectedBackupInfo != null && m_SelectedBackupInfo.QS;
            }
        }

        /// <summary>
        /// The body text depends on the source and on bRefreshed, and the title only on bRefreshed.
        /// TGI.DB, TGI.EB and other values leave the body empty, so no alert appears.
        /// </summary>
        public void ShowRefreshAlert(bool bRefreshed) {
            string strContent = string.Empty;
            switch (m_BackupSource) {
                case TGI.Z:
                    if (bRefreshed) {
                        strContent = MKI.I(7230);
                    }
                    else {
                        strContent = MKI.I(7277);
                    }
                    break;
                case TGI.AB:
                    if (bRefreshed) {
                        strContent = MKI.I(7320);
                    }
                    else {
                        strContent = MKI.I(7367);
                    }
                    break;
                case TGI.BB:
                    if (bRefreshed) {
                        strContent = MKI.I(7410);
                    }
                    else {
                        strContent = MKI.I(7445);
                    }
                    break;
                case TGI.I:
                    if (bRefreshed) {
                        strContent = MKI.I(7476);
                    }
                    else {
                        strContent = MKI.I(7525);
                    }
                    break;
            }

            string strTitle = string.Empty;
            if (!string.IsNullOrEmpty(strContent)) {
                if (bRefreshed) {
                    strTitle = MKI.I(7570);
                }
                else {
                    strTitle = MKI.I(7591);
                }
                CJI.BB(strTitle, strContent);
            }
        }

        /// <summary>
        /// Only an AR_OK reply reloads the list and shows the refreshed alert.
        /// </summary>
        public void ReplayDidReceiveResponse(AlertReply reply) {
            if (reply != AlertReply.AR_OK) {
                return;
            }

            LoadBackupSources();
            ShowRefreshAlert(true);
        }

        /// <summary>
        /// Choosing the current source does nothing. Otherwise KTB.Z runs for the old device, the
        /// device and backup selection are reset and the listener reloads. BackupSource is set
        /// before loading so the stale-result check compares against the new source.
        /// </summary>
        public void SwitchBackupSource(TGI source) {
            if (source != m_BackupSource) {
                if (m_DeviceInfo != null) {
                    bool retval = KTB.Z(m_DeviceInfo);
                }
                DeviceInfo = TLI.I;
                m_SelectedBackupInfo = null;
                NotifyDeviceSelected();
                BackupSource = source;
                // For TGI.BB with the process running, the alert and the load are skipped and an
                // empty list is published instead.
                if (source == TGI.BB && IsSourceAppRunning()) {
                    NotifySourceAppRunning();
                    NotifyDeviceListChanged(new NSArray());
                    return;
                }
                LoadBackupSources();
                ShowRefreshAlert(false);
            }
        }

        /// <summary>
        /// True when at least one process with that name exists. Each returned Process is disposed
        /// to release its handle before returning.
        /// </summary>
        private bool IsSourceAppRunning() {
            bool retval = false;
            Process[] processes = Process.GetProcessesByName(MKI.I(2936));
            if (processes != null) {
                if (processes.Length > 0) {
                    retval = true;
                }
                foreach (Process process in processes) {
                    process.Dispose();
                }
            }
            return retval;
        }
    }
}
