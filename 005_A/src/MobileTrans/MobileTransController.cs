/*
 * Coordinates a two-slot device transfer window made of two DeviceController panels, a
 * UIStateDispatcher for the content lists and a BackupFilesWindow engine that becomes the source
 * slot in restore mode. The constructor only builds these objects. SetMainWindow must come next,
 * because it sets the window and the sourceSlot and destinationSlot fields that most methods
 * dereference, subscribes to slot and XHE.I events, and places devices that are already connected.
 * Most device events are posted to the main thread, where HandleDeviceConnected,
 * HandleDeviceDisconnected and AssignDevices fill or empty the slots by mode; slot events then
 * reload content and recompute the start button. OnStartClicked runs registration, limit and clear
 * checks before handing both devices and the selected options to a DeviceToDeviceMediator.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.AppKit;

using WMM;
using WMM.Device;
using A;
using MobileTrans.UI;
using Ak.MobiTrans;
using Product.Registration;

namespace MobileTrans {
    /// <summary>
    /// No member takes a lock. Most device and slot handlers reach the window through
    /// BeginInvokeOnMainThread or InvokeOnMainThread, which come from the NSObject base, while a
    /// few set fields directly on the thread that raised the event.
    /// </summary>
    public class MobileTransController : MonoMac.AppKit.NSWindowDelegate, NGI {
        /// <summary>
        /// The left panel. Initialize gives it role VFI.I and SetMainWindow makes it the first
        /// source slot. SwapDevices may later move it into the destination slot, so code that needs
        /// the current role should go through sourceSlot and destinationSlot rather than this
        /// field.
        /// </summary>
        private DeviceController leftPanel;

        /// <summary>
        /// The right panel, with role VFI.Z at start and the first destination slot.
        /// ReloadActivePanel tests its IsAndroidAuthorizing directly, whichever slot it fills at
        /// the time.
        /// </summary>
        private DeviceController rightPanel;

        /// <summary>
        /// Holds the source, the target and the checked content options. LoadContent and
        /// ClearContent set its Source and Target before each call, and its StateChanged event
        /// drives UpdateStartButton through OnContentChanged.
        /// </summary>
        private UIStateDispatcher contentSelection;

        /// <summary>
        /// Restore and record engine. In restore mode SetMode casts it to HGI and makes it the
        /// source slot. Every record method below forwards to it only while mode is restore.
        /// </summary>
        private BackupFilesWindow transferEngine;

        /// <summary>
        /// Current source: a panel, or transferEngine in restore mode. It is null until
        /// SetMainWindow runs, and methods that dereference it rely on that call having come first.
        /// </summary>
        private HGI sourceSlot;

        /// <summary>
        /// Current destination. It starts as rightPanel and changes only through SwapDevices.
        /// </summary>
        private HGI destinationSlot;

        /// <summary>
        /// Devices whose FC raised FWD.Z without Cancel after a start (see OnSyncStateChanged).
        /// LoadContent removes a device from the list the next time that device is the source and
        /// forces one full reload for it.
        /// </summary>
        private List<CBI> devicesToReload = new List<CBI>();

        /// <summary>
        /// Set only when the register sheet comes back with trial chosen; read through IsTrial.
        /// </summary>
        private bool isTrial;

        /// <summary>
        /// Null until SetMainWindow. Several handlers check it before use because device events can
        /// arrive earlier.
        /// </summary>
        private Transface mainWindow;

        /// <summary>
        /// The mediator of the latest start. A new one replaces it on each start, and StopTransfer
        /// drops it after Stop.
        /// </summary>
        private DeviceToDeviceMediator transferJob;

        /// <summary>
        /// True only after SetClearBeforeCopy was confirmed. It is reset whenever the destination
        /// leaves by disconnect or swap, so a confirmed clear never carries over to another device.
        /// GetTransferOptions copies it into options.GB.
        /// </summary>
        private bool clearBeforeCopy;

        /// <summary>
        /// The count shown in the window: connected devices minus those of kind TUD.IQ, and in
        /// erase mode HandleDeviceConnected also subtracts TUD.EQ devices. For example, three
        /// connected devices with one IQ give 2, and the flip control is enabled while the count is
        /// above zero.
        /// </summary>
        private int deviceCount;

        /// <summary>
        /// Created lazily on the first start by an unregistered user with a non-IQ destination, and
        /// reused for later starts.
        /// </summary>
        private RegisterCtl registerWindow;

        /// <summary>
        /// Delegate built together with registerWindow and given the bundle value read in
        /// OnStartClicked.
        /// </summary>
        private AIJ registerDelegate;

        /// <summary>
        /// Current page mode. It holds the enum's default value until SetMode is called.
        /// </summary>
        private TransMode mode;

        /// <summary>
        /// Erase task. OnWipeContinue releases any previous one and creates a new one. While it
        /// waits for a reconnect, disconnects are ignored for a TUD.AQ source, and a matching
        /// reconnect is handed back to it.
        /// </summary>
        private WipeDeviceController wipeTask;

        /// <summary>
        /// Device to restore into the source slot in erase mode. AssignDevices consumes it when it
        /// meets its first non-EQ candidate.
        /// </summary>
        private CBI pendingSource;

        /// <summary>
        /// Prevents the guide from showing again for each further TUD.IQ connection in phone mode.
        /// It is cleared once no such connection remains.
        /// </summary>
        private bool specialDeviceNotified;

        /// <summary>
        /// True for the duration of OnStartClicked, so CheckSpecialConnections does not show the
        /// guide during the start flow. Every early return in that method resets it.
        /// </summary>
        private bool isStarting;

        /// <summary>
        /// Logs and builds the panels but wires no events; SetMainWindow must follow before any
        /// device event is handled.
        /// </summary>
        public MobileTransController() {
            this.deviceCount = 0;
            System.Console.WriteLine(MKI.I(10729));
            this.Initialize();
        }

        public event System.EventHandler Changed;

        /// <summary>
        /// Detaches first, so calling this twice never subscribes a handler twice; a double
        /// subscription would run each handler once per subscription.
        /// </summary>
        private void AttachSlotEvents() {
            this.DetachSlotEvents();
            if (this.sourceSlot != null) {
                this.sourceSlot.DeviceChanged += this.OnSourceReset;
                this.sourceSlot.Connected += this.OnSourceLoaded;
                this.sourceSlot.Disconnected += this.OnSourceUnloaded;
            }

            if (this.contentSelection != null) {
                this.contentSelection.StateChanged += this.OnContentChanged;
            }

            if (this.destinationSlot != null) {
                this.destinationSlot.DeviceChanged += this.OnDestinationReset;
                this.destinationSlot.Connected += this.OnDestinationLoaded;
                this.destinationSlot.Disconnected += this.OnDestinationUnloaded;
            }
        }

        /// <summary>
        /// Removing a handler that was never added does nothing in C#, so this is harmless before
        /// the first attach. It must run while the fields still point at the old slots, which is
        /// why SetMode calls it before reassigning sourceSlot.
        /// </summary>
        private void DetachSlotEvents() {
            if (this.contentSelection != null) {
                this.contentSelection.StateChanged -= this.OnContentChanged;
            }

            if (this.sourceSlot != null) {
                this.sourceSlot.DeviceChanged -= this.OnSourceReset;
                this.sourceSlot.Connected -= this.OnSourceLoaded;
                this.sourceSlot.Disconnected -= this.OnSourceUnloaded;
            }

            if (this.destinationSlot != null) {
                this.destinationSlot.DeviceChanged -= this.OnDestinationReset;
                this.destinationSlot.Connected -= this.OnDestinationLoaded;
                this.destinationSlot.Disconnected -= this.OnDestinationUnloaded;
            }
        }

        /// <summary>
        /// Creates the objects but leaves the slot fields null. The roles VFI.I and VFI.Z set here
        /// are the same ones SwapDevices later gives to whichever panel ends up as source and
        /// destination.
        /// </summary>
        private void Initialize() {
            this.leftPanel = new DeviceController();
            this.rightPanel = new DeviceController();
            this.contentSelection = new UIStateDispatcher();
            this.transferEngine = new BackupFilesWindow();
            // Hands the engine this controller as its listener.
            this.transferEngine.RestoreAgentListener = this;
            this.leftPanel.Role = VFI.I;
            this.rightPanel.Role = VFI.Z;
        }

        /// <summary>
        /// Takes over the main window from the application delegate: the panels are the slots, and
        /// device arrivals and window closes come here from now on.
        /// </summary>
        public void SetMainWindow(Transface window) {
            this.mainWindow = window;
            this.sourceSlot = this.leftPanel;
            this.destinationSlot = this.rightPanel;
            this.leftPanel.m_windowController = window;
            this.rightPanel.m_windowController = window;
            this.contentSelection.UI = window;
            // Events are attached only after both slot fields are set, because AttachSlotEvents
            // skips a null slot.
            this.AttachSlotEvents();
            // Each tip window's close goes to OnWindowWillClose, which ends it as a sheet. That
            // handler terminates the application only for ConnectWindow.
            foreach (NSWindow tip in new NSWindow[] { window.ConnectWindow, window.AndroidAuthorizeTipWindow, window.AndroidRecommendationWindow,
                window.iOSRecommendationWindow, window.USBDebugTipWindow, window.AndroidReconnectTipWindow, window.LGPTPWindow, window.InstallDeamonWindow }) {
                tip.WillClose += this.OnWindowWillClose;
            }

            // These events can come from any thread. The connect, disconnect and connection-added
            // handlers post their work to the main thread; the connection-removed handler only
            // updates a flag on the calling thread.
            XHE.I.DeviceConnected += this.OnDeviceConnected;
            XHE.I.DeviceDisconnected += this.OnDeviceDisconnected;
            XHE.I.ConnectionAdded += this.OnConnectionAdded;
            XHE.I.ConnectionRemoved += this.OnConnectionRemoved;
            // Fills the slots from devices that were connected before this call.
            this.AssignDevices();
        }

        /// <summary>
        /// Entering a mode page empties both slots, so AssignDevices fills them the way the new mode
        /// wants.
        /// </summary>
        public void SetMode(TransMode mode) {
            // Both slots are emptied before the source can be rebound, so the panel that stops
            // being the source also drops its device.
            this.mode = mode;
            this.sourceSlot.Device = TLI.I;
            this.destinationSlot.Device = TLI.I;
            // In restore mode the source is the backup that the restore engine opens.
            HGI source = mode == TransMode.kTransMode_Restore ? (HGI)this.transferEngine : this.leftPanel;
            // Rebinding happens only when the source object actually changes, which keeps exactly
            // one set of handlers. Switching from phone to restore swaps leftPanel for
            // transferEngine; restore to restore leaves the subscriptions alone.
            if (source != this.sourceSlot) {
                this.DetachSlotEvents();
                this.sourceSlot = source;
                this.AttachSlotEvents();
            }

            this.AssignDevices();
        }

        /// <summary>
        /// Maps each RestoreMode to a TGI value. Any kind not listed, including FromMobileTrans,
        /// gives TGI.I.
        /// </summary>
        public TGI ToTransferMode(RestoreMode kind) {
            TGI transferMode = TGI.I;
            if (kind == RestoreMode.kRestoreMode_FromMobileTrans) {
                transferMode = TGI.I;
            } else if (kind == RestoreMode.kRestoreMode_FromBlackBerry) {
                transferMode = TGI.Z;
            } else if (kind == RestoreMode.kRestoreMode_FromiTunesBackup) {
                transferMode = TGI.AB;
            } else if (kind == RestoreMode.kRestoreMode_FromiTunesMusic) {
                transferMode = TGI.BB;
            } else if (kind == RestoreMode.kRestoreMode_FromiCloud) {
                transferMode = TGI.DB;
            } else if (kind == RestoreMode.kRestoreMode_FromOneDriver) {
                transferMode = TGI.EB;
            } else {
                transferMode = TGI.I;
            }

            return transferMode;
        }

        /// <summary>
        /// Sets the engine's BackupSource property directly, while SelectTransferMode calls
        /// SwitchBackupSource instead; both use the same mapping.
        /// </summary>
        public void SetTransferMode(RestoreMode kind) {
            this.transferEngine.BackupSource = this.ToTransferMode(kind);
        }

        public void SelectTransferMode(RestoreMode kind) {
            TGI transferMode = this.ToTransferMode(kind);
            this.transferEngine.SwitchBackupSource(transferMode);
        }

        /// <summary>
        /// Clears the content while keeping the selection, gives the record to the engine, and
        /// refreshes the start button because the source contents have changed.
        /// </summary>
        public void OpenRecord(NSDictionary record) {
            this.ClearContent(true);
            this.transferEngine.PostInitializeWindows(record);
            this.UpdateStartButton();
        }

        /// <summary>
        /// Acts only in restore mode. When UKI.I(account, TKI.I) holds, account and password are
        /// passed as strings; otherwise the account is null and the password is OKI.I.
        /// </summary>
        public void SignIn(NSString account, NSString password) {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.transferEngine.StartRestore(UKI.I(account, TKI.I) ? account.ToString() : null,
                    UKI.I(account, TKI.I) ? password.ToString() : OKI.I);
            }
        }

        /// <summary>
        /// Outside restore mode this does nothing.
        /// </summary>
        public void SignOut() {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.transferEngine.GoBackWList();
            }
        }

        /// <summary>
        /// This record method and the three that follow forward one dictionary to one engine
        /// notification each and do nothing outside restore mode.
        /// </summary>
        public void SelectRecord(NSDictionary record) {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.transferEngine.NotificationProceedDecode(record);
            }
        }

        public void DeleteRecord(NSDictionary record) {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.transferEngine.NotificationStopDecode(record);
            }
        }

        public void DownloadRecord(NSDictionary record) {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.transferEngine.NotificationExtractBackupItem(record);
            }
        }

        public void RenameRecord(NSDictionary record) {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.transferEngine.NotificationCancelDencrypt(record);
            }
        }

        /// <summary>
        /// The only record method that also clears content (keeping the selection) and refreshes
        /// the start button, because the loaded record changes what the source offers.
        /// </summary>
        public void LoadRecord(NSDictionary record) {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.ClearContent(true);
                this.transferEngine.NotificationObtainSelectedBackupItem(record);
                this.UpdateStartButton();
            }
        }

        /// <summary>
        /// Outside restore mode this returns an empty array, not null, so callers can read its
        /// count without a check.
        /// </summary>
        public NSArray GetRecords() {
            if (this.mode == TransMode.kTransMode_Restore) {
                return this.transferEngine.GetDeviceList();
            }

            return new NSArray();
        }

        /// <summary>
        /// Answers from the engine's IsEncryptedSomeDeivce in restore mode and false in every other
        /// mode.
        /// </summary>
        public bool IsSignedIn() {
            if (this.mode == TransMode.kTransMode_Restore) {
                return this.transferEngine.IsEncryptedSomeDeivce();
            }

            return false;
        }

        public void RefreshRecords() {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.transferEngine.ObtainBackupFiles();
            }
        }

        /// <summary>
        /// This callback and the four after it post the window update with BeginInvokeOnMainThread
        /// and return at once; the arguments are captured in the closure.
        /// </summary>
        public void OnTransferStatus(BackupFilesWindow engine, LogoinAuthResult status) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.iCloudLoginResult(status));
        }

        public void OnTransferProgress(BackupFilesWindow engine, long current, long total) {
            // Both longs are cast to int for the window. In the default unchecked context a value
            // above int.MaxValue does not fit and is truncated.
            base.BeginInvokeOnMainThread(() => this.mainWindow.iCloudDownloadProgress((int)current, (int)total));
        }

        public void OnTransferStep(BackupFilesWindow engine, DownloadBackupResult step) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.iCloudDownloadResult(step));
        }

        public void OnTransferItems(BackupFilesWindow engine, ParseBackupInfoResult kind, NSArray items) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.ParseiCloudBackupInfoResult(kind, items));
        }

        public void OnTransferBusy(BackupFilesWindow engine, bool busy) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.decryptBackupFileResult(busy));
        }

        /// <summary>
        /// Returns the preference folder only in backup mode with a destination device present;
        /// otherwise it returns an empty NSString, never null.
        /// </summary>
        public NSString GetBackupFolder() {
            if (this.mode == TransMode.kTransMode_Backup) {
                if (this.destinationSlot.Device != null) {
                    return new NSString(((GMK)TransPreferences.Instance).AB.AB);
                }
            }

            return new NSString(string.Empty);
        }

        /// <summary>
        /// In restore mode the name opens a backup path, or OKI.I when the UKI.I test fails. In
        /// phone or backup mode a name that passes is turned into a string through VKI.I and AOL.I
        /// and stored in UC of the record that DNI.I gives for the source device; content is then
        /// cleared and force-reloaded so the new value shows. Other modes ignore the name.
        /// </summary>
        public void SetName(NSString name) {
            if (this.mode == TransMode.kTransMode_Restore) {
                this.transferEngine.OpenBackupPath(UKI.I(name, TKI.I) ? name.ToString() : OKI.I);
                this.UpdateStartButton();
            } else if (this.mode == TransMode.kTransMode_Phone || this.mode == TransMode.kTransMode_Backup) {
                if (UKI.I(name, TKI.I)) {
                    string value = AOL.I(VKI.I(name));
                    ZNL record = DNI.I(this.sourceSlot.Device);
                    record.UC = value;
                    this.ClearContent(true);
                    this.LoadContent(true);
                    this.UpdateStartButton();
                }
            }
        }

        /// <summary>
        /// Passes the three strings to DecodeBackup in the same order.
        /// </summary>
        public void SetAccountInfo(string first, string second, string third) {
            this.transferEngine.DecodeBackup(first, second, third);
        }

        public void CancelRequest() {
            this.transferEngine.CancelDecode();
        }

        /// <summary>
        /// Handles the destination first, then the source. For each device, AC is called with FWD.Z
        /// and BE is called on its result, but only when FC.FD is YVD.IQ and FC.GD is ZVD.IQ; an
        /// empty slot is skipped.
        /// </summary>
        public void ReloadDevices() {
            CBI device = this.destinationSlot.Device;
            if (device != null) {
                if (device.FC.FD == YVD.IQ) {
                    if (device.FC.GD == ZVD.IQ) {
                        device.FC.AC(FWD.Z, null, NLI.I).BE();
                    }
                }
            }

            device = this.sourceSlot.Device;
            if (device != null) {
                if (device.FC.FD == YVD.IQ) {
                    if (device.FC.GD == ZVD.IQ) {
                        device.FC.AC(FWD.Z, null, NLI.I).BE();
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects the right panel while it is authorizing and the left panel otherwise. It
        /// tests the panels, not the slots, so a swap does not change which panel is checked.
        /// </summary>
        public void ReloadActivePanel() {
            if (this.rightPanel.IsAndroidAuthorizing) {
                this.rightPanel.Disconnect();
            } else {
                this.leftPanel.Disconnect();
            }
        }

        /// <summary>
        /// Matches each connected device's FC.DE.TB against the info value stored under
        /// MKI.I(8325), using ZLI.I. GetSelectableDevices writes TB under that same key, so an
        /// entry taken from that list selects its device. The loop does not stop at the first
        /// match; every match is applied.
        /// </summary>
        public void SelectDevice(NSDictionary info, MobileIdentifier side) {
            CBI[] devices = XHE.I.BB();
            for (int i = 0; i < devices.Length; i++) {
                CBI device = devices[i];
                NSString key = new NSString(MKI.I(8325));
                if (ZLI.I(device.FC.DE.TB, info.ObjectForKey(key)
                    .ToString())) {
                    // Source side in phone or backup mode. Content is cleared without keeping the
                    // selection because the source changes. In backup mode the destination is set
                    // to TZ.I(device) before the source, in the same order AssignDevices uses.
                    if (side == MobileIdentifier.kMobileIdentifier_Source) {
                        if (this.mode == TransMode.kTransMode_Phone || this.mode == TransMode.kTransMode_Backup) {
                            this.ClearContent(false);
                            if (this.mode == TransMode.kTransMode_Backup) {
                                this.destinationSlot.Device = TZ.I(device);
                            }

                            this.sourceSlot.Device = device;
                            this.LoadContent(false);
                            this.UpdateDevicePair(this.destinationSlot.Device, this.sourceSlot.Device);
                        } else if (this.mode == TransMode.kTransMode_Erase) {
                            // In erase mode only the source changes; the destination is left as it
                            // is.
                            this.ClearContent(false);
                            this.sourceSlot.Device = device;
                            this.LoadContent(false);
                            this.UpdateDevicePair(this.destinationSlot.Device, this.sourceSlot.Device);
                        } else {
                            // A source pick in any other mode is only logged.
                            System.Console.WriteLine(MKI.I(8330));
                        }
                    } else if (this.mode == TransMode.kTransMode_Phone || this.mode == TransMode.kTransMode_Restore) {
                        // Target picks take effect only in phone and restore modes. The source
                        // stays in place, and content reloads for the new pair without a forced
                        // reload.
                        this.destinationSlot.Device = device;
                        this.LoadContent(false);
                        this.UpdateDevicePair(device, this.sourceSlot.Device);
                    } else {
                        System.Console.WriteLine(MKI.I(8369));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the picker list as dictionaries holding the display name under MKI.I(8404) and
        /// FC.DE.TB under MKI.I(8325). It returns null in select mode and an empty array when every
        /// device is filtered out.
        /// </summary>
        public NSArray GetSelectableDevices() {
            if (this.mode != TransMode.kTransMode_Select) {
                CBI[] devices = XHE.I.BB();
                NSMutableArray result = new NSMutableArray();
                for (int i = 0; i < devices.Length; i++) {
                    CBI device = devices[i];
                    // TUD.IQ devices are never offered, and erase mode also leaves out TUD.EQ
                    // devices.
                    if (device.SC.KU == TUD.IQ) {
                        continue;
                    }

                    if (this.mode == TransMode.kTransMode_Erase && device.SC.KU == TUD.EQ) {
                        continue;
                    }

                    // Devices already in a slot are dropped: both slots in phone mode, the source
                    // in backup and erase modes, and the destination in restore mode.
                    if (this.mode == TransMode.kTransMode_Phone) {
                        if (this.sourceSlot.Device == device) {
                            continue;
                        }

                        if (this.destinationSlot.Device == device) {
                            continue;
                        }
                    } else if (this.mode == TransMode.kTransMode_Backup || this.mode == TransMode.kTransMode_Erase) {
                        if (this.sourceSlot.Device == device) {
                            continue;
                        }
                    } else if (this.mode == TransMode.kTransMode_Restore && this.destinationSlot.Device == device) {
                        continue;
                    }

                    // Values and keys line up by index, so slot 0 pairs the display name with its
                    // key and slot 1 pairs TB with its key.
                    object[] values = CLI.I(2);
                    values[0] = device.SC.DisplayName;
                    values[1] = device.FC.DE.TB;
                    object[] keys = CLI.I(2);
                    keys[0] = MKI.I(8404);
                    keys[1] = MKI.I(8325);
                    result.Add(NSDictionary.FromObjectsAndKeys(values, keys));
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// The path goes through VKI.I before it reaches the engine.
        /// </summary>
        public void SetBackupFile(NSString path) {
            this.transferEngine.SetBackupPath(VKI.I(path));
        }

        /// <summary>
        /// Passes the dictionary to the engine's NotificationDeleteBackup, then refreshes the start
        /// button.
        /// </summary>
        public void ChooseBackup(NSDictionary backup) {
            this.transferEngine.NotificationDeleteBackup(backup);
            this.UpdateStartButton();
        }

        public void SetRecordItems(NSArray items) {
            this.transferEngine.SelectDevices(items);
        }

        /// <summary>
        /// The check is handed to the main thread, like the window that it may show.
        /// </summary>
        private void OnConnectionAdded(LVD connection) {
            // Only connections whose SUD.KU is TUD.IQ are acted on; a null connection or any other
            // kind is ignored.
            if (connection != null) {
                if (((SUD)connection).KU == TUD.IQ) {
                    base.BeginInvokeOnMainThread(() => this.CheckSpecialConnections(NLI.I));
                }
            }
        }

        /// <summary>
        /// Runs on the calling thread. The notified flag is cleared only when no other TUD.IQ
        /// connection remains. The removed connection is passed as the exception because it may
        /// still be listed, and once the flag is clear the next such connection can show the guide
        /// again.
        /// </summary>
        private void OnConnectionRemoved(LVD connection) {
            if (connection != null) {
                if (((SUD)connection).KU == TUD.IQ) {
                    if (!this.HasSpecialConnection(connection)) {
                        this.specialDeviceNotified = false;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the guide at most once per run of TUD.IQ connections, only in phone mode and never
        /// while OnStartClicked is running. The flag is set before the window check, so a missing
        /// window still counts as notified.
        /// </summary>
        private void CheckSpecialConnections(object state) {
            if (this.mode == TransMode.kTransMode_Phone) {
                if (!this.isStarting && !this.specialDeviceNotified) {
                    if (this.HasSpecialConnection(CNI.I)) {
                        this.specialDeviceNotified = true;
                        if (this.mainWindow != null) {
                            this.mainWindow.showBlackBerryGuide();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans IQC.I for any connection of kind TUD.IQ other than except and stops at the first
        /// hit. An empty IQC.I gives false.
        /// </summary>
        private bool HasSpecialConnection(LVD except) {
            bool result = false;
            foreach (LVD connection in IQC.I) {
                if (connection != except) {
                    if (((SUD)connection).KU == TUD.IQ) {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Devices that already sit in a slot are ignored; the rest is handed to the main thread, as
        /// the slots and the window are, so the connect callback returns quickly.
        /// </summary>
        private void OnDeviceConnected(CBI device) {
            System.Console.WriteLine(ZKI.I(MKI.I(8427), device.SC.SerialNumber));
            if (this.destinationSlot.Device != device) {
                if (this.sourceSlot.Device != device) {
                    base.BeginInvokeOnMainThread(() => this.HandleDeviceConnected(device));
                }
            }
        }

        /// <summary>
        /// Unlike connect, every disconnect is posted, because the slot checks happen in
        /// HandleDeviceDisconnected.
        /// </summary>
        private void OnDeviceDisconnected(CBI device) {
            System.Console.WriteLine(MKI.I(8468));
            base.BeginInvokeOnMainThread(() => this.HandleDeviceDisconnected(device));
        }

        /// <summary>
        /// Runs on the main thread. A TUD.IQ device only brings up the guide and takes no slot. Any
        /// other device that is not already in a slot is placed by mode, and then the shown count
        /// is recomputed. Any exception is dropped without logging, which leaves the slots as far
        /// as they had got.
        /// </summary>
        private void HandleDeviceConnected(object state) {
            CBI device = VMI.I(state);
            if (device.SC.KU == TUD.IQ) {
                if (this.mainWindow != null) {
                    this.mainWindow.showBlackBerryGuide();
                }
            } else if (this.destinationSlot.Device != device) {
                // The slot checks are repeated from OnDeviceConnected because the slots can change
                // between posting and running.
                if (this.sourceSlot.Device != device) {
                    try {
                        System.Console.WriteLine(ZKI.I(MKI.I(8505), device.SC.SerialNumber));
                        // Phone mode fills the destination first and then the source; a device
                        // that arrives while both are full is left unplaced.
                        if (this.mode == TransMode.kTransMode_Phone) {
                            if (this.destinationSlot.Device == null) {
                                this.destinationSlot.Device = device;
                            } else if (this.sourceSlot.Device == null) {
                                this.sourceSlot.Device = device;
                            }
                        } else if (this.mode == TransMode.kTransMode_Backup) {
                            // Backup mode takes only a device that finds the source empty, and
                            // sets the destination to TZ.I of it; later devices get no slot.
                            if (this.sourceSlot.Device == null) {
                                this.sourceSlot.Device = device;
                                this.destinationSlot.Device = TZ.I(device);
                            }
                        } else if (this.mode == TransMode.kTransMode_Restore) {
                            // Restore mode only fills an empty destination, since the source is
                            // the engine.
                            if (this.destinationSlot.Device == null) {
                                this.destinationSlot.Device = device;
                            }
                        } else if (this.mode == TransMode.kTransMode_Erase) {
                            // Erase mode ignores TUD.EQ devices. While the wipe task waits for a
                            // reconnect and a source exists, a TUD.AQ device whose lower-cased
                            // FC.DE.XX equals the source's is put back into the source slot and
                            // handed to the task. Any device arriving in that state returns
                            // without touching the slots or the count.
                            if (device.SC.KU != TUD.EQ) {
                                if (this.wipeTask != null) {
                                    if (this.wipeTask.IsWaitingForReconnect()) {
                                        if (this.sourceSlot.Device != null) {
                                            if (device.SC.KU == TUD.AQ) {
                                                KTB.I(device);
                                                ((VGK)device.SC)
                                                    .Z(null, NLI.I)
                                                    .BE();
                                                if (ZLI.I(device.FC.DE.XX.ToLower(),
                                                    this.sourceSlot.Device.FC.DE.XX.ToLower())) {
                                                    this.sourceSlot.Device = device;
                                                    this.wipeTask.Setup(device, this.mainWindow, WipeLevel.TotalWipe);
                                                    this.wipeTask.OnDeviceReconnected(this, System.EventArgs.Empty);
                                                }
                                            }
                                        }

                                        // Returning here skips the count update, so the shown
                                        // count stays as it was during the wait.
                                        return;
                                    }
                                }

                                if (this.sourceSlot.Device == null) {
                                    this.sourceSlot.Device = device;
                                }
                            }
                        }

                        // Starts from all connected devices and subtracts one for each TUD.IQ
                        // device; for example, three connected with one IQ give 2.
                        this.deviceCount = XHE.I.Count;
                        foreach (CBI connected in XHE.I) {
                            if (connected.SC.KU == TUD.IQ) {
                                this.deviceCount--;
                                System.Console.WriteLine(MKI.I(8550));
                            }
                        }

                        System.Console.WriteLine(MKI.I(8633), this.deviceCount);
                        if (this.mainWindow != null) {
                            // Erase mode also subtracts TUD.EQ devices, but only when a window
                            // exists. With three connected, one IQ and one EQ, the window shows 1
                            // and flipping stays enabled.
                            if (this.mode == TransMode.kTransMode_Erase) {
                                foreach (CBI connected in XHE.I) {
                                    if (connected.SC.KU == TUD.EQ) {
                                        this.deviceCount--;
                                        System.Console.WriteLine(MKI.I(8700));
                                    }
                                }
                            }

                            this.mainWindow.ChangeMobieConnectCount(this.deviceCount);
                            this.mainWindow.ChangeFlipEnabled(this.deviceCount > 0);
                        }
                    } catch (System.Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// While the wipe task waits for a reconnect and the source is TUD.AQ, every disconnect is
        /// ignored, so the source slot keeps the device the wipe expects back. A failure in this
        /// check is dropped and handling goes on.
        /// </summary>
        private void HandleDeviceDisconnected(object state) {
            CBI device = VMI.I(state);
            System.Console.WriteLine(MKI.I(8803));
            try {
                if (this.sourceSlot != null) {
                    if (this.sourceSlot.Device != null) {
                        if (this.sourceSlot.Device.SC.KU == TUD.AQ) {
                            if (this.wipeTask != null) {
                                if (this.wipeTask.IsWaitingForReconnect()) {
                                    return;
                                }
                            }
                        }
                    }
                }
            } catch {
            }

            try {
                // Empties whichever slot held the device and the matching side of
                // contentSelection. Losing the destination also resets clearBeforeCopy and the
                // window's clear state, so a clear confirmed for one device is never applied to
                // the next.
                if (this.sourceSlot.Device == device) {
                    this.sourceSlot.Device = TLI.I;
                    this.contentSelection.Source = TLI.I;
                } else if (this.destinationSlot.Device == device) {
                    this.destinationSlot.Device = TLI.I;
                    this.contentSelection.Target = TLI.I;
                    this.clearBeforeCopy = false;
                    this.mainWindow.ChangeDestinationClearState(false);
                }

                // AssignDevices then refills empty slots from the devices that remain and
                // recomputes deviceCount without TUD.IQ entries; that value replaces this raw
                // count before it is logged and shown.
                this.deviceCount = XHE.I.Count;
                this.AssignDevices();
                // The wipe task is told about every handled disconnect, not only about its own
                // device.
                if (this.wipeTask != null) {
                    this.wipeTask.OnDeviceRemoved();
                }

                System.Console.WriteLine(MKI.I(8844), this.deviceCount);
                if (this.mainWindow != null) {
                    this.mainWindow.ChangeMobieConnectCount(this.deviceCount);
                    this.mainWindow.ChangeFlipEnabled(this.deviceCount > 0);
                }
            } catch (System.Exception) {
            }
        }

        private void UpdateDevicePair(CBI destination, CBI source) {
        }

        /// <summary>
        /// Fills empty slots from the connected devices according to mode and refreshes the shown
        /// count. TUD.IQ devices are never placed, and each one found brings up the guide. A slot
        /// that already holds a device keeps it, and in most branches a slot only takes a device
        /// while its Status is IGI.I.
        /// </summary>
        public void AssignDevices() {
            CBI[] devices = XHE.I.BB();
            List<CBI> candidates = new List<CBI>();
            for (int i = 0; i < devices.Length; i++) {
                CBI device = devices[i];
                if (device.SC.KU != TUD.IQ) {
                    candidates.Add(device);
                } else if (this.mainWindow != null) {
                    this.mainWindow.showBlackBerryGuide();
                }
            }

            CBI[] available = candidates.ToArray();
            // More than two placeable devices means some cannot get a slot; in phone mode each
            // device left over is reported with its manufacturer and model through CJI.Z.
            bool reportModels = available.Length > 2;
            this.deviceCount = XHE.I.Count;
            foreach (CBI connected in XHE.I) {
                if (connected.SC.KU == TUD.IQ) {
                    this.deviceCount--;
                    System.Console.WriteLine(MKI.I(8550));
                }
            }

            if (this.mainWindow != null) {
                this.mainWindow.ChangeMobieConnectCount(this.deviceCount);
                this.mainWindow.ChangeFlipEnabled(this.deviceCount > 0);
            }

            for (int i = 0; i < available.Length; i++) {
                CBI device = available[i];
                // Phone mode skips TUD.DQ devices. A device goes to the destination when the
                // destination is IGI.I and empty, the device is not the source, and it is not a
                // TUD.BQ device while the source is still empty. Otherwise it can take an empty
                // IGI.I source. Example: with both slots empty, a BQ device goes to the source and
                // the destination waits for the next device.
                if (this.mode == TransMode.kTransMode_Phone) {
                    if (device.SC.KU != TUD.DQ) {
                        if (this.destinationSlot.Status == IGI.I) {
                            bool skip = this.sourceSlot.Device == null && device.SC.KU == TUD.BQ;
                            if (!skip && this.sourceSlot.Device != device) {
                                if (this.destinationSlot.Device == null) {
                                    this.destinationSlot.Device = device;
                                    continue;
                                }
                            }
                        }

                        if (this.sourceSlot.Status == IGI.I && this.destinationSlot.Device != device) {
                            if (this.sourceSlot.Device == null) {
                                this.sourceSlot.Device = device;
                                continue;
                            }
                        }

                        // Reached only when the device took neither slot.
                        if (reportModels) {
                            CJI.Z(MKI.I(8907),
                                ILI.I(device.SC.Manufacturer, MKI.I(3616), device.SC.Model));
                        }
                    }
                } else if (this.mode == TransMode.kTransMode_Backup) {
                    // Backup mode places the first device into an empty source, sets the
                    // destination to TZ.I of it with status IGI.AB (which UpdateStartButton counts
                    // as ready), and stops the loop.
                    if (this.sourceSlot.Status == IGI.I) {
                        if (this.sourceSlot.Device == null) {
                            this.sourceSlot.Device = device;
                            this.UpdateDevicePair(this.destinationSlot.Device, this.sourceSlot.Device);
                            if (this.sourceSlot.Device != null) {
                                this.destinationSlot.Device = TZ.I(this.sourceSlot.Device);
                                this.destinationSlot.Status = IGI.AB;
                            }

                            break;
                        }
                    }
                } else if (this.mode == TransMode.kTransMode_Restore) {
                    // Restore mode puts the first device into an empty IGI.I destination and stops
                    // the loop.
                    if (this.destinationSlot.Status == IGI.I && this.destinationSlot.Device == null) {
                        this.destinationSlot.Device = device;
                        this.UpdateDevicePair(device, this.sourceSlot.Device);
                        break;
                    }
                } else if (this.mode == TransMode.kTransMode_Erase) {
                    // A pending source left by OnStartClicked takes priority and is consumed on
                    // the first non-EQ device, whatever the slot status. Otherwise the first
                    // non-EQ device fills an empty IGI.I source.
                    if (device.SC.KU != TUD.EQ) {
                        if (this.pendingSource != null) {
                            this.sourceSlot.Device = this.pendingSource;
                            this.pendingSource = TLI.I;
                            break;
                        }

                        if (this.sourceSlot.Status == IGI.I && this.sourceSlot.Device == null) {
                            this.sourceSlot.Device = device;
                            this.UpdateDevicePair(this.destinationSlot.Device, this.sourceSlot.Device);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A source listed in devicesToReload forces a full reload once and is removed from the
        /// list. contentSelection then gets the current pair and loads using the destination
        /// device.
        /// </summary>
        private void LoadContent(bool forceReload) {
            if (this.devicesToReload.Contains(this.sourceSlot.Device)) {
                forceReload = true;
                this.devicesToReload.Remove(this.sourceSlot.Device);
            }

            if (this.contentSelection != null) {
                this.contentSelection.Source = this.sourceSlot.Device;
                this.contentSelection.Target = this.destinationSlot.Device;
                this.contentSelection.LoadSource(this.destinationSlot.Device, forceReload);
            }
        }

        /// <summary>
        /// Reloads only the destination's music list, through ReloadMusic.
        /// </summary>
        private void ReloadDestinationContent(bool reload) {
            if (this.contentSelection != null) {
                this.contentSelection.ReloadMusic(this.destinationSlot.Device, reload);
            }
        }

        /// <summary>
        /// The pair is set only for the duration of ResetItems and then reset to TLI.I on both
        /// sides, so contentSelection holds no devices until the next LoadContent. keepSelection is
        /// passed on unchanged, and afterwards VPK.I is called with MKI.I(8930) and 16.
        /// </summary>
        private void ClearContent(bool keepSelection) {
            if (this.contentSelection != null) {
                this.contentSelection.Source = this.sourceSlot.Device;
                this.contentSelection.Target = this.destinationSlot.Device;
                this.contentSelection.ResetItems(keepSelection);
                this.contentSelection.Source = TLI.I;
                this.contentSelection.Target = TLI.I;
                VPK.I(MKI.I(8930), (UPK)16);
            }
        }

        /// <summary>
        /// Start is enabled only when contentSelection.CanStart holds, both slot statuses are
        /// IGI.AB or IGI.CB, and something is selected. Example: source IGI.AB, destination IGI.CB
        /// and a selection enable it, while a destination in IGI.I disables it whatever is
        /// selected. Without a window nothing is shown.
        /// </summary>
        private void UpdateStartButton() {
            bool bothReady;
            if (this.contentSelection.CanStart) {
                if (this.sourceSlot.Status == IGI.AB || this.sourceSlot.Status == IGI.CB) {
                    bothReady = (this.destinationSlot.Status == IGI.AB || this.destinationSlot.Status == IGI.CB);
                } else {
                    bothReady = false;
                }
            } else {
                bothReady = false;
            }

            bool canStart = bothReady;
            if (canStart) {
                bool hasContent = this.contentSelection.HasSelection;
                canStart &= hasContent;
            }

            if (this.mainWindow != null) {
                this.mainWindow.ChangeStartCopyEnabled(canStart);
            }
        }

        /// <summary>
        /// A device change that leaves the source empty clears the lists; a change to another
        /// device does nothing here.
        /// </summary>
        private void OnSourceReset(object sender, System.EventArgs e) {
            if (this.sourceSlot.Device == null) {
                this.ClearContent(false);
            }
        }

        /// <summary>
        /// InvokeOnMainThread waits for the refresh to run, which RefreshAfterSourceLoaded skips in
        /// erase mode. In erase mode a loaded source enables start at once, and Z is called on its
        /// CC with OnSourceSyncCompleted as completion handler so the capacity can be reported.
        /// </summary>
        private void OnSourceLoaded(object sender, System.EventArgs e) {
            base.InvokeOnMainThread(this.RefreshAfterSourceLoaded);
            if (this.mode == TransMode.kTransMode_Erase) {
                if (this.sourceSlot.Device != null) {
                    this.UpdateDevicePair(this.destinationSlot.Device, this.sourceSlot.Device);
                    this.mainWindow.ChangeStartCopyEnabled(true);
                    ((VGK)this.sourceSlot.Device.CC).Z(new SyncCompletedHandler(this.OnSourceSyncCompleted), NLI.I);
                }
            }
        }

        /// <summary>
        /// For TUD.CQ sources whose version is below 4.4, the VQ count is added to the UQ total; for
        /// example 3.5 adds it and 4.5 does not. Errors are swallowed.
        /// </summary>
        private void OnSourceSyncCompleted(object sender, SyncCompletedEventArgs e) {
            try {
                if (this.mode == TransMode.kTransMode_Erase && this.sourceSlot.Device != null) {
                    VEI contacts = this.sourceSlot.Device.CC;
                    long total = contacts.UQ.I;
                    if (this.sourceSlot.Device.SC.KU == TUD.CQ) {
                        if (this.sourceSlot.Device.SC.IU < new System.Version(4, 4)) {
                            // A missing VQ adds nothing to the total.
                            total += ((contacts.VQ != null) ? contacts.VQ.I : 0L);
                        }
                    }

                    this.mainWindow.ChangeMobileTotalCapacity(MobileIdentifier.kMobileIdentifier_Source, total);
                }
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Posts the clear and returns without waiting; in erase mode start is disabled at once on
        /// the calling thread.
        /// </summary>
        private void OnSourceUnloaded(object sender, System.EventArgs e) {
            base.BeginInvokeOnMainThread(this.ClearAfterSourceUnloaded);
            if (this.mode == TransMode.kTransMode_Erase) {
                if (this.sourceSlot.Device != null) {
                    this.mainWindow.ChangeStartCopyEnabled(false);
                }
            }
        }

        private void OnDestinationLoaded(object sender, System.EventArgs e) {
            System.Console.WriteLine(MKI.I(8969));
            base.InvokeOnMainThread(this.RefreshAfterDestinationLoaded);
        }

        /// <summary>
        /// The start button update runs synchronously before the refill below. In backup mode the
        /// destination is rebuilt from the source through TZ.I, or cleared to TLI.I when there is
        /// no source.
        /// </summary>
        private void OnDestinationUnloaded(object sender, System.EventArgs e) {
            base.InvokeOnMainThread(this.UpdateAfterDestinationUnloaded);
            if (this.mode == TransMode.kTransMode_Backup) {
                if (this.sourceSlot.Device != null) {
                    this.destinationSlot.Device = TZ.I(this.sourceSlot.Device);
                } else {
                    this.destinationSlot.Device = TLI.I;
                }
            }
        }

        private void OnDestinationReset(object sender, System.EventArgs e) {
            base.InvokeOnMainThread(this.RefreshAfterDestinationReset);
        }

        private void OnContentChanged(object sender, System.EventArgs e) {
            base.InvokeOnMainThread(this.UpdateAfterContentChanged);
        }

        /// <summary>
        /// Exchanges the source and destination objects and moves each set of handlers to the
        /// object now in that role, so source handlers always follow the source. Roles are given by
        /// position, both panels refresh, and content reloads for the new direction. A pending
        /// clear is dropped because it was confirmed for the old destination.
        /// </summary>
        private void SwapDevices(object state) {
            System.Console.WriteLine(MKI.I(9006));
            HGI oldSource = this.sourceSlot;
            HGI oldDestination = this.destinationSlot;
            this.sourceSlot = oldDestination;
            this.destinationSlot = oldSource;
            oldSource.DeviceChanged -= this.OnSourceReset;
            oldSource.Connected -= this.OnSourceLoaded;
            oldSource.Disconnected -= this.OnSourceUnloaded;
            this.sourceSlot.DeviceChanged += this.OnSourceReset;
            this.sourceSlot.Connected += this.OnSourceLoaded;
            this.sourceSlot.Disconnected += this.OnSourceUnloaded;
            oldDestination.DeviceChanged -= this.OnDestinationReset;
            oldDestination.Connected -= this.OnDestinationLoaded;
            oldDestination.Disconnected -= this.OnDestinationUnloaded;
            this.destinationSlot.DeviceChanged += this.OnDestinationReset;
            this.destinationSlot.Connected += this.OnDestinationLoaded;
            this.destinationSlot.Disconnected += this.OnDestinationUnloaded;
            DeviceController sourcePanel = YMI.I(this.sourceSlot);
            DeviceController destinationPanel = YMI.I(this.destinationSlot);
            sourcePanel.Role = VFI.I;
            destinationPanel.Role = VFI.Z;
            sourcePanel.Refresh();
            destinationPanel.Refresh();
            this.ClearContent(false);
            this.LoadContent(false);
            this.UpdateStartButton();
            this.clearBeforeCopy = false;
            this.mainWindow.ChangeDestinationClearState(this.clearBeforeCopy);
        }

        /// <summary>
        /// Turning clearing on asks for confirmation when the current options would clear
        /// something, and an answer of 1 confirms. With nothing to clear the request is accepted
        /// without a sheet, and turning it off needs no sheet. The window always receives the
        /// result, so a declined sheet reports false.
        /// </summary>
        public void SetClearBeforeCopy(bool clear) {
            bool confirmed = false;
            if (clear) {
                NSArray items = this.GetClearItems();
                if (items.Count > 0u) {
                    string displayName = this.destinationSlot.Device.SC.DisplayName;
                    NSAlert alert = this.mainWindow.ClearDataAlert(items, displayName);
                    int answer = alert.RunSheetModal(this.mainWindow.ConnectWindow);
                    if (answer == 1) {
                        confirmed = true;
                    }
                } else {
                    confirmed = clear;
                }
            }

            this.clearBeforeCopy = confirmed;
            this.mainWindow.ChangeDestinationClearState(confirmed);
        }

        /// <summary>
        /// Posts the swap so it runs on the main thread after the click handler returns.
        /// </summary>
        public void OnSwapClicked(object sender, System.EventArgs e) {
            base.BeginInvokeOnMainThread(() => this.SwapDevices(NLI.I));
        }

        /// <summary>
        /// VFI.Z means the destination slot and any other value means the source, matching the
        /// roles that SwapDevices assigns; the side therefore follows the role, not the left or
        /// right panel.
        /// </summary>
        public void ActivatePanel(VFI side) {
            if (side == VFI.Z) {
                YMI.I(this.destinationSlot)
                    .Connect();
            } else {
                YMI.I(this.sourceSlot)
                    .Connect();
            }
        }

        public void DeactivatePanel(VFI side) {
            if (side == VFI.Z) {
                YMI.I(this.destinationSlot)
                    .Cancel();
            } else {
                YMI.I(this.sourceSlot)
                    .Cancel();
            }
        }

        /// <summary>
        /// Ignored while the source slot has no device; otherwise the option change is recorded and
        /// start is recomputed.
        /// </summary>
        public void SetContentChecked(TransferContent content, bool isChecked) {
            if (this.sourceSlot != null) {
                if (this.sourceSlot.Device != null) {
                    this.contentSelection.SetOptionChecked(content, isChecked);
                    this.UpdateStartButton();
                }
            }
        }

        /// <summary>
        /// Maps TUD.AQ to iOS and TUD.CQ to Android for the side asked about; any other kind, a
        /// missing device or a missing SC gives Unknown. A target with no device falls through to
        /// the source test, which does not match the target side, so the result is Unknown.
        /// </summary>
        public MobileSystemType GetDeviceKind(MobileIdentifier side) {
            MobileSystemType result = MobileSystemType.kMobileSystemType_Unknown;
            if (side == MobileIdentifier.kMobileIdentifier_Target) {
                if (this.destinationSlot.Device != null) {
                    if (this.destinationSlot.Device.SC != null) {
                        if (this.destinationSlot.Device.SC.KU == TUD.AQ) {
                            result = MobileSystemType.kMobileSystemType_iOS;
                        } else if (this.destinationSlot.Device.SC.KU == TUD.CQ) {
                            result = MobileSystemType.kMobileSystemType_Android;
                        }

                        return result;
                    }
                }
            }

            if (side == MobileIdentifier.kMobileIdentifier_Source && this.sourceSlot.Device != null) {
                if (this.sourceSlot.Device.SC != null) {
                    if (this.sourceSlot.Device.SC.KU == TUD.AQ) {
                        result = MobileSystemType.kMobileSystemType_iOS;
                    } else if (this.sourceSlot.Device.SC.KU == TUD.CQ) {
                        result = MobileSystemType.kMobileSystemType_Android;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Forces a full reload, but only while a source device is present.
        /// </summary>
        public void ReloadSourceContent() {
            if (this.sourceSlot.Device != null) {
                this.LoadContent(true);
            }
        }

        /// <summary>
        /// Starts from the current selection and sets GB to clearBeforeCopy, or to false when
        /// ignoreClear is true.
        /// </summary>
        private FGI GetTransferOptions(bool ignoreClear) {
            FGI options = this.contentSelection.GetSelection();
            bool clear;
            if (ignoreClear) {
                clear = false;
            } else {
                clear = this.clearBeforeCopy;
            }

            options.GB = clear;
            return options;
        }

        /// <summary>
        /// Shows the confirm sheet with both display names, using an empty name for a missing side,
        /// and returns its answer; OnStartClicked goes ahead only on 1.
        /// </summary>
        private int ConfirmClear() {
            string sourceName = string.Empty;
            string destinationName = string.Empty;
            if (this.sourceSlot.Device != null) {
                sourceName = this.sourceSlot.Device.SC.DisplayName;
            }

            if (this.destinationSlot.Device != null) {
                destinationName = this.destinationSlot.Device.SC.DisplayName;
            }

            NSAlert alert = this.mainWindow.ConfirmContentAlert(sourceName, destinationName);
            return alert.RunSheetModal(this.mainWindow.ConnectWindow);
        }

        /// <summary>
        /// Uses SC.IMEI first and falls back to FC.DE.XX. It returns null when both are null or
        /// empty, and callers pass that null on to app.I and app.Z as it is.
        /// </summary>
        public NSString GetDeviceId(CBI device) {
            string text = device.SC.IMEI;
            if (string.IsNullOrEmpty(text)) {
                System.Console.WriteLine(MKI.I(9041));
                text = device.FC.DE.XX;
            }

            if (!string.IsNullOrEmpty(text)) {
                System.Console.WriteLine(ZKI.I(MKI.I(9096), text));
                return new NSString(text);
            }

            return null;
        }

        /// <summary>
        /// Splits the text from GJI.Z on '|' and each entry on ':' and keeps the part before the
        /// first ':'. Empty entries and empty ids are skipped, and null is returned when nothing is
        /// stored. Example: "A:2|B:1|" yields A and B.
        /// </summary>
        public NSArray GetUsedDeviceIds() {
            NSMutableArray ids = new NSMutableArray();
            string text = GJI.Z();
            if (string.IsNullOrEmpty(text)) {
                return null;
            }

            string[] entries = text.Split('|');
            foreach (var s in entries) {
                if (!string.IsNullOrEmpty(s)) {
                    string[] parts = s.Split(':');
                    if (!string.IsNullOrEmpty(parts[0])) {
                        ids.Add(new NSString(parts[0]));
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// Runs outside backup mode after a transfer and keys usage on the destination IMEI; an
        /// empty IMEI is only logged. With no stored text the IMEI is written with count 1.
        /// Otherwise every entry is rewritten, the one whose id ordinally equals the IMEI is
        /// written back with its count plus one (2 becomes 3), and an IMEI not found is appended
        /// with 1.
        /// </summary>
        private void RecordDeviceUsage(bool transferred) {
            if (this.mode != TransMode.kTransMode_Backup) {
                if (transferred) {
                    var value = this.destinationSlot.Device;
                    if (string.IsNullOrEmpty(value.SC.IMEI)) {
                        System.Console.WriteLine(ZKI.I(MKI.I(9135), value.SC.IMEI));
                    } else {
                        var usage = GJI.Z();
                        if (string.IsNullOrEmpty(usage)) {
                            string imei = value.SC.IMEI;

                            System.Console.WriteLine(MKI.I(9178) + value.SC.IMEI + MKI.I(9207) +
                                                     1 + MKI.I(9210));
                            GJI.I(imei + MKI.I(9207) + 1 + MKI.I(9210));
                        } else {
                            string[] entries = usage.Split('|');
                            bool found = false;
                            StringBuilder texts = new StringBuilder();
                            foreach (var s in entries) {
                                if (!string.IsNullOrEmpty(s)) {
                                    string[] parts = s.Split(':');
                                    if (string.Compare(parts[0], value.SC.IMEI, StringComparison.Ordinal) == 0) {
                                        // An entry without ':' or with a count that is not an
                                        // integer throws here.
                                        int count = int.Parse(parts[1]);
                                        count++;
                                        texts.Append(parts[0] + MKI.I(9207) + count + MKI.I(9210));
                                        found = true;
                                    } else {
                                        texts.Append(parts[0] + MKI.I(9207) + parts[1] + MKI.I(9210));
                                    }
                                }
                            }

                            if (!found) {
                                texts.Append(value.SC.IMEI + MKI.I(9207) + 1 + MKI.I(9210));
                            }

                            System.Console.WriteLine(ZKI.I(MKI.I(9213), texts.ToString()));
                            GJI.I(texts.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when app.I(TKI.I) returns 1. Any previous wipe task is released, and a new one
        /// is set up for the current source with TotalWipe and the given ShowingPos before
        /// PrepareWipeDevice runs.
        /// </summary>
        public void OnWipeContinue(object sender, System.EventArgs e, int option) {
            TFI app = WMI.I(NSApplication.SharedApplication.Delegate);
            int state = app.I(TKI.I);
            if (state == 1) {
                if (this.wipeTask != null) {
                    this.wipeTask.ReleaseOnExit();
                }

                this.wipeTask = new WipeDeviceController();
                this.wipeTask.ShowingPos = option;
                this.wipeTask.Setup(this.sourceSlot.Device, this.mainWindow, WipeLevel.TotalWipe);
                this.wipeTask.PrepareWipeDevice();
            }
        }

        /// <summary>
        /// Uses the same app check, then restarts the existing task through OnStartWipe; nothing
        /// happens without a task.
        /// </summary>
        public void OnWipeReauthorize(object sender, System.EventArgs e) {
            TFI app = WMI.I(NSApplication.SharedApplication.Delegate);
            int state = app.I(TKI.I);
            if (state == 1) {
                if (this.wipeTask != null) {
                    this.wipeTask.OnStartWipe(this, System.EventArgs.Empty);
                }
            }
        }

        public void OnWipeCancel(object sender, System.EventArgs e) {
            this.wipeTask.AbortWipe();
        }

        /// <summary>
        /// Returns 1 after showing the limit alert when the source IMEI does not occur in the
        /// stored usage text and that text already holds at least TransferLimitTimes() non-empty
        /// entries; otherwise it returns 0. No stored text or an empty IMEI passes. Example: a
        /// limit of 5, five entries and a new IMEI give 1. Contains is a substring test.
        /// </summary>
        public int CheckDeviceLimit() {
            int limit = 0;
            limit = this.mainWindow.TransferLimitTimes();
            string text = GJI.Z();
            if (!string.IsNullOrEmpty(text)) {
                if (!string.IsNullOrEmpty(this.sourceSlot.Device.SC.IMEI)) {
                    if (!text.Contains(this.sourceSlot.Device.SC.IMEI)) {
                        string[] entries = text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (entries.Length >= limit) {
                            this.mainWindow.CommonAlertWithString(TransferAlertID.kTransferAlertID_TransLimit6thDeviceTip, limit.ToString());
                            return 1;
                        }

                        return 0;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Runs the whole start sequence: backup folder check, start reports, registration and
        /// license checks, selection check, optional clear confirmation, and then the mediator.
        /// isStarting stays true throughout and is reset on every exit.
        /// </summary>
        public void OnStartClicked(object sender, System.EventArgs e) {
            this.isStarting = true;
            string backupFolder;
            // In backup mode a non-empty preference folder must pass FJI.Z or the start is
            // abandoned; an empty folder is not checked.
            if (this.mode == TransMode.kTransMode_Backup) {
                backupFolder = ((GMK)TransPreferences.Instance).AB.AB;
                if (!string.IsNullOrEmpty(backupFolder)) {
                    if (!FJI.Z(backupFolder)) {
                        this.isStarting = false;
                        return;
                    }
                }
            }

            // Reports are sent before any check, so a start that is abandoned later is still
            // reported.
            this.ReportTransferStart();
            bool isRegistered = true;
            bool canTransfer = true;
            bool keepSource = false;
            int contactLimit = int.MaxValue;
            TFI app = WMI.I(NSApplication.SharedApplication.Delegate);
            app.Z(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_StartCopy);
            app.I(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_StartCopy);
            int licenseState = 1;
            isRegistered = app.oh();
            // licenseState stays 1 unless the destination's FC.JD differs from XVD.IQ, in which
            // case app.I is asked with the destination's id.
            if (this.destinationSlot.Device != null) {
                if (this.destinationSlot.Device.FC.JD != XVD.IQ) {
                    licenseState = app.I(this.GetDeviceId(this.destinationSlot.Device));
                }
            }

            // canTransfer starts true only for an XVD.IQ destination; below, choosing trial can
            // also set it.
            canTransfer = this.destinationSlot.Device.FC.JD == XVD.IQ;

            // An unregistered user with a non-IQ destination gets the register sheet over the
            // connect window, and RunModalForWindow blocks until that modal session ends. First
            // the source contact names are collected: up to five when source contacts are selected
            // and the destination is not TUD.EQ, otherwise none. Their count becomes contactLimit,
            // so seven contacts with preview give 5 and no preview gives 0.
            if (!isRegistered && this.destinationSlot.Device.FC.JD != XVD.IQ) {
                bool preview = this.contentSelection.SourceContactsSelected;
                if (this.destinationSlot.Device.SC != null) {
                    if (this.destinationSlot.Device.SC.KU == TUD.EQ) {
                        preview = false;
                    }
                }

                NSArray names = this.GetContactNames(this.sourceSlot.Device, preview);
                contactLimit = (int)names.Count;
                // The window and its delegate are built once; the delegate gets the main bundle's
                // info value for key MKI.I(838).
                if (this.registerWindow == null) {
                    this.registerDelegate = new AIJ();
                    NSObject bundleValue = NSBundle.MainBundle.ObjectForInfoDictionary(MKI.I(838));
                    this.registerDelegate.DB(bundleValue.ToString(), string.Empty);
                    this.registerWindow = new RegisterCtl();
                    this.registerWindow.Delegate = this.registerDelegate;
                }

                this.registerWindow.FirstWindow = this.mainWindow.ConnectWindow;
                this.registerWindow.IsForlaunch = true;
                this.registerWindow.ShowRegisterSheet(this);
                NSApplication.SharedApplication.RunModalForWindow(this.mainWindow.ConnectWindow);
                // Choosing trial sets isTrial and canTransfer, so the transfer goes on under the
                // contact limit taken above.
                int isTrialClicked = 0;
                if (this.registerWindow.isTrialClicked) {
                    isTrialClicked = 1;
                }

                if (isRegistered) {
                    contactLimit = int.MaxValue;
                } else if (isTrialClicked == 1) {
                    this.isTrial = true;
                    canTransfer = true;
                }

                System.Console.WriteLine(string.Format(MKI.I(9250), isTrialClicked, canTransfer, isRegistered));
            } else if (licenseState == 4 || licenseState == 5) {
                // States 4 and 5 stop the start with their own alert; any other state goes on.
                if (this.destinationSlot.Device.FC.JD != XVD.IQ) {
                    if (licenseState == 4) {
                        this.mainWindow.runWAFLimitAlert(TransferAlertID.kTransferAlertID_WAFDeviceExpire);
                    } else {
                        this.mainWindow.runWAFLimitAlert(TransferAlertID.kTransferAlertID_WAFTimeExpire);
                    }

                    this.isStarting = false;
                    return;
                }
            }

            // Without a selection the start stops with a log and no alert.
            if (!this.contentSelection.HasSelection) {
                System.Console.WriteLine(MKI.I(9404));
                this.isStarting = false;
                return;
            }

            // Either flag lets the transfer run; with neither, nothing starts and only isStarting
            // is reset.
            if (isRegistered || canTransfer) {
                int confirmed = 1;
                // A pending clear needs ConfirmClear to return 1; without one, confirmed stays 1.
                if (this.clearBeforeCopy) {
                    confirmed = this.ConfirmClear();
                }

                // On confirmation the OnSyncStateChanged handler is first removed and then added
                // on the destination's FC, so repeated starts keep a single subscription.
                if (confirmed == 1) {
                    ((UVD)this.destinationSlot.Device.FC).RD -= new DWD(this.OnSyncStateChanged);
                    ((UVD)this.destinationSlot.Device.FC).RD += new DWD(this.OnSyncStateChanged);
                    if (this.transferJob != null) {
                        this.transferJob = null;
                    }

                    // The mediator receives the destination first and then the source, along with
                    // the selected options and contactLimit, which stays int.MaxValue unless the
                    // unregistered branch set it.
                    this.transferJob = new DeviceToDeviceMediator(this.destinationSlot.Device, this.sourceSlot.Device, this.GetTransferOptions(canTransfer), contactLimit, this.mainWindow);
                    this.transferJob.ViewOptions = this.mode;
                    int result = this.transferJob.Start();
                    // Only a result of 1 records the destination id through app.Z (except in
                    // backup mode) and picks a recommendation. Reading both slots is wrapped so
                    // that a failure leaves both sides as TLI.I.
                    if (result == 1) {
                        CBI source = TLI.I;
                        CBI destination = TLI.I;
                        try {
                            source = this.sourceSlot.Device;
                            destination = this.destinationSlot.Device;
                        } catch {
                            source = TLI.I;
                            destination = TLI.I;
                        }

                        if (destination != null && this.mode != TransMode.kTransMode_Backup) {
                            app.Z(this.GetDeviceId(destination));
                        }

                        if (source != null && destination != null) {
                            III recommendation = III.I;
                            TUD sourceKind = source.SC.KU;
                            TUD destinationKind = destination.SC.KU;

                            // The destination kind is tested before the source kind: TUD.AQ gives
                            // III.AB and TUD.CQ gives III.Z. For example, a CQ source with an AQ
                            // destination gives III.AB.
                            if (destinationKind == TUD.AQ) {
                                recommendation = III.AB;
                            } else if (destinationKind == TUD.CQ) {
                                recommendation = III.Z;
                            } else if (sourceKind == TUD.AQ) {
                                recommendation = III.AB;
                            } else if (sourceKind == TUD.CQ) {
                                recommendation = III.Z;
                            }

                            // An unregistered run ends with the end-of-copy order calls and the
                            // register sheet from the app window.
                            if (!isRegistered || recommendation != III.I) {
                                if (!isRegistered && !keepSource) {
                                    app.Z(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_EndCopy);
                                    app.I(FunctionOrderFrontPlace.kFunctionOrderFrontPlace_EndCopy);
                                    app.AppWindow.ShowRegisterSheet(this.mainWindow.ConnectWindow);
                                }
                            }
                        }
                    }

                    // For an XVD.IQ destination, YB is called on its FC. When the start result is
                    // not 1, the file at FC.DE.TB is deleted (File.Delete does nothing if it is
                    // missing), and if no source is left the panels are reset on the main thread.
                    if (this.destinationSlot.Device != null) {
                        if (this.destinationSlot.Device.FC.JD == XVD.IQ) {
                            string backupPath = this.destinationSlot.Device.FC.DE.TB;
                            AGK syncResult = this.destinationSlot.Device.FC.YB(null, NLI.I);
                            if (result != 1) {
                                File.Delete(backupPath);
                                if (this.sourceSlot.Device == null) {
                                    base.BeginInvokeOnMainThread(this.ResetPanels);
                                }
                            }
                        }
                    }

                    // pendingSource is cleared to TLI.I unless the source is kept for erase mode.
                    if (keepSource) {
                        this.pendingSource = this.sourceSlot.Device;
                        this.mainWindow.modeChanged(TransMode.kTransMode_Erase, RestoreMode.kRestoreMode_None);
                    } else {
                        this.pendingSource = TLI.I;
                    }
                }
            }

            this.isStarting = false;
        }

        /// <summary>
        /// A finished FWD.Z state that was not cancelled marks the sender, converted with VMI.I,
        /// for one forced reload. It is added at most once, and LoadContent consumes it when that
        /// device is next the source.
        /// </summary>
        private void OnSyncStateChanged(object sender, EWD e) {
            if (e.I == FWD.Z) {
                if (!e.Cancel) {
                    if (!this.devicesToReload.Contains(VMI.I(sender))) {
                        this.devicesToReload.Add(VMI.I(sender));
                    }
                }
            }
        }

        /// <summary>
        /// While the job is in state HII.Z a confirmation is shown. An answer of 1 stops and drops
        /// the job unless it has reached HII.AB in the meantime; otherwise the window moves to
        /// DidCancel. With no job, or in any other state, the transfer window is closed instead.
        /// </summary>
        public void StopTransfer() {
            if (this.transferJob != null) {
                if (this.transferJob.State == HII.Z) {
                    this.mainWindow.SetTranferState(TransferState.kTransferState_WillCancel);
                    NSAlert alert = this.mainWindow.CommonAlert(TransferAlertID.kTransferAlertID_ComfirmCancelTransfer);
                    int answer = alert.RunModal();
                    if (answer == 1) {
                        if (this.transferJob.State != HII.AB) {
                            this.mainWindow.SetTranferState(TransferState.kTransferState_Canceling);
                            this.transferJob.Stop();
                            this.transferJob = null;
                            return;
                        }
                    }

                    this.mainWindow.SetTranferState(TransferState.kTransferState_DidCancel);
                    return;
                }
            }

            this.mainWindow.TransferWindow.Close();
        }

        public void RunModal(NSWindow window) {
            NSApplication.SharedApplication.RunModalForWindow(window);
        }

        /// <summary>
        /// III.I shows nothing. III.Z and III.AB choose the two recommendation windows, which are
        /// shown through IJI.I() with the connect window as DocWindow.
        /// </summary>
        private void ShowRecommendation(III recommendation) {
            if (recommendation == III.I) {
                return;
            }

            NSWindow window = LLI.I;
            if (recommendation == III.Z) {
                window = this.mainWindow.AndroidRecommendationWindow;
            } else if (recommendation == III.AB) {
                window = this.mainWindow.iOSRecommendationWindow;
            }

            if (window != null) {
                IJI.I().DocWindow = this.mainWindow.ConnectWindow;
                IJI.I().I(window);
            }
        }

        /// <summary>
        /// Needs both devices and both preference values. In backup mode it reports one of two
        /// values, depending on whether AB.Z equals the first entry of AB.CB ignoring case. In
        /// phone mode it reports whether any entry returned by TZ.I() has a BE containing the
        /// source display name, and otherwise whether any entries exist at all.
        /// </summary>
        private void ReportBackupStatistics() {
            if (this.sourceSlot.Device == null || this.destinationSlot.Device == null) {
                return;
            }

            string current = ((GMK)TransPreferences.Instance).AB.Z;
            string first = ((GMK)TransPreferences.Instance).AB.CB[0];
            if (string.IsNullOrEmpty(current) || string.IsNullOrEmpty(first)) {
                return;
            }

            string value = string.Empty;
            if (this.mode == TransMode.kTransMode_Backup) {
                if (current.Equals(first, StringComparison.InvariantCultureIgnoreCase)) {
                    value = MKI.I(9507);
                } else {
                    value = MKI.I(9544);
                }

                CJI.BB(MKI.I(9579), value);
            }

            if (this.mode == TransMode.kTransMode_Phone) {
                value = string.Empty;
                bool found = false;
                XVH[] backups = TZ.I();
                for (int i = 0; i < backups.Length; i++) {
                    var backup = backups[i] as VZ;
                    if (!string.IsNullOrEmpty(this.sourceSlot.Device.SC.DisplayName)) {
                        if (((BNK)backup).BE.Contains(this.sourceSlot.Device.SC.DisplayName)) {
                            found = true;
                            break;
                        }
                    }
                }

                if (found) {
                    value = MKI.I(9602);
                } else if (TZ.I().Length > 0) {
                    value = MKI.I(9633);
                } else {
                    value = MKI.I(9674);
                }

                if (!string.IsNullOrEmpty(value)) {
                    CJI.BB(MKI.I(9707), value);
                }
            }
        }

        /// <summary>
        /// Uses the Days of ALI.I(DateTime.Now, last): below 1 gives values[0], 1 or 2 gives
        /// values[1], and 3 or more gives values[2]. A negative span also falls below 1. Fewer than
        /// three values report nothing.
        /// </summary>
        public void ReportInterval(DateTime last, string key, string[] values) {
            if (values.Length < 3) {
                return;
            }

            string text = string.Empty;
            int days = ALI.I(DateTime.Now, last).Days;
            if (days < 1) {
                text = values[0];
            } else if (days >= 1 && days < 3) {
                text = values[1];
            } else {
                text = values[2];
            }

            if (!string.IsNullOrEmpty(text)) {
                CJI.BB(key, text);
            }
        }

        /// <summary>
        /// Only TUD.CQ and TUD.AQ devices are reported, under a source key or a destination key;
        /// any other kind sends nothing.
        /// </summary>
        private void ReportDeviceKind(CBI device, bool isSource) {
            string text = string.Empty;
            string key = string.Empty;
            if (isSource) {
                key = MKI.I(9742);
                if (device.SC.KU == TUD.CQ) {
                    text = MKI.I(9761);
                } else if (device.SC.KU == TUD.AQ) {
                    text = MKI.I(9790);
                }
            } else {
                key = MKI.I(9811);
                if (device.SC.KU == TUD.CQ) {
                    text = MKI.I(9832);
                } else if (device.SC.KU == TUD.AQ) {
                    text = MKI.I(9863);
                }
            }

            if (!string.IsNullOrEmpty(key)) {
                if (!string.IsNullOrEmpty(text)) {
                    CJI.BB(key, text);
                }
            }
        }

        /// <summary>
        /// Sends start reports only when both slots hold devices: the pair of kinds, a summary with
        /// names and the clear flag, and then the backup statistics. The call that passes mode to
        /// contentSelection.SetTransferMode is also skipped when either slot is empty.
        /// </summary>
        private void ReportTransferStart() {
            CBI source = this.sourceSlot.Device;
            CBI destination = this.destinationSlot.Device;
            if (source != null) {
                if (destination != null) {
                    string sourceKind = source.SC.KU.ToString();
                    string destinationKind = destination.SC.KU.ToString();
                    CJI.BB(MKI.I(9886), string.Format(MKI.I(9901), sourceKind, destinationKind));
                    string sourceName = source.SC.DisplayName;
                    string destinationName = destination.SC.DisplayName;
                    string summary = string.Format(MKI.I(9924), sourceName, destinationName,
                        (!this.clearBeforeCopy) ? MKI.I(9966) : MKI.I(9955));
                    CJI.Z(MKI.I(9981), summary);
                    this.contentSelection.SetTransferMode(this.mode);
                    this.ReportBackupStatistics();
                    // An XVD.IQ destination reports the source kind, and an XVD.JQ source reports
                    // the destination kind along with the engine's BackupSource.
                    if (destination.FC.JD == XVD.IQ) {
                        this.ReportDeviceKind(source, true);
                    }

                    if (source.FC.JD == XVD.JQ) {
                        this.ReportDeviceKind(destination, false);

                        StringBuilder str = new StringBuilder(source.SC.KU.ToString());
                        str.AppendFormat(MKI.I(10002), destination.SC.KU.ToString());
                        CJI.Z(MKI.I(10011), str.ToString());
                        string value = string.Empty;
                        if (this.transferEngine == null) {
                            return;
                        }

                        TGI transferMode = this.transferEngine.BackupSource;
                        // Each TGI value has its own report value; any other value reports
                        // nothing.
                        switch (transferMode) {
                            case TGI.Z:
                                value = MKI.I(10048);
                                break;
                            case TGI.I:
                                value = MKI.I(10093);
                                break;
                            case TGI.AB:
                                value = MKI.I(10140);
                                break;
                            case TGI.BB:
                                value = MKI.I(10177);
                                break;
                            case TGI.DB:
                                value = MKI.I(10224);
                                break;
                            case TGI.EB:
                                value = MKI.I(10261);
                                break;
                        }

                        if (!string.IsNullOrEmpty(value)) {
                            CJI.BB(MKI.I(10302), value);
                        }

                        // For TGI.AB the interval is measured from RestoreiTunesMusicDate, after
                        // which RestoreiTunesDate is set to now; TGI.BB does the reverse. Each
                        // interval is reported only when the stored date is later than a fixed
                        // cutoff.
                        if (this.transferEngine.BackupSource == TGI.AB) {
                            if (DateTime.Compare(TransPreferences.Instance.Tips.RestoreiTunesMusicDate, new DateTime(1971, 1, 1)) > 0) {
                                this.ReportInterval(TransPreferences.Instance.Tips.RestoreiTunesMusicDate, MKI.I(10337), new string[] {
                                    MKI.I(10394),
                                    MKI.I(10441),
                                    MKI.I(10482)
                                });
                            }

                            TransPreferences.Instance.Tips.RestoreiTunesDate = System.DateTime.Now;
                        } else if (this.transferEngine.BackupSource == TGI.BB) {
                            if (DateTime.Compare(TransPreferences.Instance.Tips.RestoreiTunesDate, new DateTime(1971, 1, 1)) > 0) {
                                this.ReportInterval(TransPreferences.Instance.Tips.RestoreiTunesDate, MKI.I(10533), new string[] {
                                    MKI.I(10590),
                                    MKI.I(10637),
                                    MKI.I(10678)
                                });
                            }

                            TransPreferences.Instance.Tips.RestoreiTunesMusicDate = System.DateTime.Now;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If EC's SyncState is not ZGK.AB, Z is called and BE is called on its result before
        /// reading. Returns up to five names when preview is true and none otherwise. A missing
        /// name falls back to WH of the first GH entry, then of the first FH entry, then to an
        /// empty string. A null EC gives an empty array.
        /// </summary>
        private NSArray GetContactNames(CBI device, bool preview) {
            NSMutableArray names = new NSMutableArray();
            if (device.EC != null) {
                if (((VGK)device.EC).SyncState != ZGK.AB) {
                    AGK sync = ((VGK)device.EC).Z(null, NLI.I);
                    sync.BE();
                }

                int limit = (!preview) ? 0 : 5;
                int count = ((ICollection<PZH>)device.EC.KQ).Count < limit ? ((ICollection<PZH>)device.EC.KQ).Count : limit;
                for (int i = 0; i < count; i++) {
                    PZH contact = device.EC.KQ[i];
                    string name = contact.SG;
                    if (string.IsNullOrEmpty(name)) {
                        if (((ICollection<IAI>)contact.GH).Count > 0) {
                            name = ((IList<IAI>)contact.GH)[0]
                                .WH;
                        } else if (((ICollection<IAI>)contact.FH).Count > 0) {
                            name = ((IList<IAI>)contact.FH)[0]
                                .WH;
                        }
                    }

                    names.Add(new NSString(name ?? string.Empty));
                }
            }

            return names;
        }

        /// <summary>
        /// Adds one formatted MKI.I(3302) entry for each set option flag, in a fixed order.
        /// SetClearBeforeCopy asks for confirmation only when this list is not empty.
        /// </summary>
        private NSArray GetClearItems() {
            FGI options = this.GetTransferOptions(false);
            NSMutableArray items = new NSMutableArray();
            if (options.CB) {
                items.Add(new NSString(string.Format(MKI.I(3302), 8)));
            }

            if (options.BB) {
                items.Add(new NSString(string.Format(MKI.I(3302), 4)));
            }

            if (options.I) {
                items.Add(new NSString(string.Format(MKI.I(3302), 1)));
            }

            if (options.Z) {
                items.Add(new NSString(string.Format(MKI.I(3302), 128)));
            }

            if (options.EB) {
                items.Add(new NSString(string.Format(MKI.I(3302), 32)));
            }

            if (options.DB) {
                items.Add(new NSString(string.Format(MKI.I(3302), 16)));
            }

            if (options.AB) {
                items.Add(new NSString(string.Format(MKI.I(3302), 2)));
            }

            if (options.FB) {
                items.Add(new NSString(string.Format(MKI.I(3302), 64)));
            }

            return items;
        }

        public bool IsTrial => this.isTrial;

        public void OnDestinationPanelClicked(object sender, System.EventArgs e) {
            this.ShowDevicePicker(this.destinationSlot, e);
        }

        /// <summary>
        /// Opens the picker only when more than two devices are connected; with two or fewer
        /// nothing happens. PMI.I turns sender into the panel that shows the picker.
        /// </summary>
        private void ShowDevicePicker(object sender, System.EventArgs e) {
            int count = XHE.I.Count;
            if (count > 2) {
                DeviceController panel = PMI.I(sender);
                panel.SelectDevice(this.sourceSlot.Device, this.destinationSlot.Device);
            }
        }

        /// <summary>
        /// Forces a full reload of the current pair.
        /// </summary>
        private void OnReloadRequested(object sender, System.EventArgs e) {
            this.LoadContent(true);
        }

        /// <summary>
        /// True only for a TUD.AQ device whose connection, taken from FC.DE through OMI.I, has RY
        /// equal to -1.
        /// </summary>
        private bool IsUnauthorized(CBI device) {
            LVD connection = OMI.I(device.FC.DE);
            return device.SC.KU == TUD.AQ && (int)connection.RY == -1;
        }

        /// <summary>
        /// The tip windows are ended as sheets, and closing the connect window terminates the
        /// application; any other window is ignored.
        /// </summary>
        public void OnWindowWillClose(object sender, System.EventArgs e) {
            NSNotification notification = MMI.I(sender);
            NSWindow window = NMI.I(notification.Object);
            if (window == this.mainWindow.AndroidAuthorizeTipWindow || window == this.mainWindow.AndroidRecommendationWindow
                                                              || window == this.mainWindow.iOSRecommendationWindow ||
                                                              window == this.mainWindow.USBDebugTipWindow ||
                                                              window == this.mainWindow.AndroidReconnectTipWindow ||
                                                              window == this.mainWindow.LGPTPWindow ||
                                                              window == this.mainWindow.InstallDeamonWindow) {
                NSApplication.SharedApplication.EndSheet(window);
                return;
            }

            if (window == this.mainWindow.ConnectWindow) {
                NSApplication.SharedApplication.Terminate(this);
            }
        }

        /// <summary>
        /// Looks up the content item for the engine's DeviceInfo and sets its MusicOption state; a
        /// missing item is ignored.
        /// </summary>
        public void OnItemStarted(BackupFilesWindow engine) {
            AppleScriptHrefVersion item = this.contentSelection.Find(engine.DeviceInfo);
            if (item != null) {
                item.MusicOption.State = TJI.I;
            }
        }

        /// <summary>
        /// The percent goes to the item when it is found, while elapsed is always passed with 1000L
        /// through FJI.BB to the window.
        /// </summary>
        public void OnItemProgress(BackupFilesWindow engine, int percent, long elapsed) {
            AppleScriptHrefVersion item = this.contentSelection.Find(engine.DeviceInfo);
            if (item != null) {
                item.MusicOption.Count = percent;
            }

            this.mainWindow.SetiTunesMusicSelectSize(FJI.BB(elapsed, 1000L));
        }

        public void OnItemFinished(BackupFilesWindow engine) {
            AppleScriptHrefVersion item = this.contentSelection.Find(engine.DeviceInfo);
            if (item != null) {
                item.MusicOption.State = TJI.I;
            }
        }

        public void OnPaused(BackupFilesWindow engine) {
        }

        /// <summary>
        /// Only TGI.Z and TGI.AB failures show an alert, each a different one; other modes fail
        /// silently.
        /// </summary>
        public void OnFailed(BackupFilesWindow engine, TGI transferMode) {
            if (transferMode == TGI.Z) {
                NSAlert alert = this.mainWindow.CommonAlert(TransferAlertID.kTransferAlertID_BlackBerryBackupFileEncrypted);
                alert.RunModal();
            }

            if (transferMode == TGI.AB) {
                NSAlert alert = this.mainWindow.CommonAlert(TransferAlertID.kTransferAlertID_iTunesBackupFileEncrypted);
                alert.RunModal();
            }
        }

        public void OnFinished(BackupFilesWindow engine) {
            NSAlert alert = this.mainWindow.CommonAlert(TransferAlertID.kTransferAlertID_CloseiTunesTip);
            alert.RunModal();
        }

        /// <summary>
        /// A null list becomes an empty array before posting, so the window never receives null.
        /// </summary>
        public void OnItemsLoaded(BackupFilesWindow engine, NSArray items) {
            if (items == null) {
                items = new NSArray();
            }

            base.BeginInvokeOnMainThread(() => this.mainWindow.SetRestoreData(items));
        }

        /// <summary>
        /// This callback and the next two call ClearContent and LoadContent directly, without
        /// posting to the main thread.
        /// </summary>
        public void OnContentCleared(BackupFilesWindow engine) {
            this.ClearContent(false);
        }

        public void OnContentReloaded(BackupFilesWindow engine) {
            this.LoadContent(false);
        }

        public void OnContentReset(BackupFilesWindow engine, bool forceReload) {
            this.ClearContent(true);
            this.LoadContent(forceReload);
        }

        /// <summary>
        /// The music state is set to loading before the destination's music list reloads.
        /// </summary>
        public void OnContentRefreshed(BackupFilesWindow engine, bool reload) {
            this.mainWindow.SetContentState(TransferContent.kTransferContent_Music, TransferContentState.kTransferContentState_Loading);
            this.ReloadDestinationContent(reload);
        }

        public void OnMessage(BackupFilesWindow engine, string title, string message) {
            this.mainWindow.getBlackBerryPasswordWithAccount(title, message);
        }

        public void OnResult(BackupFilesWindow engine, int code, bool success, string message) {
            this.mainWindow.BB10PasswordValidOrBackupDecryptFinished(code, success, message);
        }

        /// <summary>
        /// Does nothing in erase mode, where OnSourceLoaded handles the start button itself.
        /// </summary>
        private void RefreshAfterSourceLoaded() {
            if (this.mode != TransMode.kTransMode_Erase) {
                this.LoadContent(false);
                this.UpdateStartButton();
            }
        }

        private void ClearAfterSourceUnloaded() {
            this.ClearContent(false);
            this.UpdateStartButton();
        }

        private void RefreshAfterDestinationLoaded() {
            this.LoadContent(false);
            this.UpdateStartButton();
        }

        private void UpdateAfterDestinationUnloaded() {
            this.UpdateStartButton();
        }

        private void RefreshAfterDestinationReset() {
            this.LoadContent(false);
            this.UpdateStartButton();
        }

        private void UpdateAfterContentChanged() {
            this.UpdateStartButton();
        }

        /// <summary>
        /// Shows the target as connected and the source at its welcome state. OnStartClicked posts
        /// it after a failed XVD.IQ run that has no source left.
        /// </summary>
        private void ResetPanels() {
            this.mainWindow.ChangeMobileState(MobileIdentifier.kMobileIdentifier_Target, MobileState.kMobileState_ConnectSucceed);
            this.mainWindow.ChangeMobileState(MobileIdentifier.kMobileIdentifier_Source, MobileState.kMobileState_Welcome);
        }
    }
}
