using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using MonoMac.Foundation;
using MonoMac.AppKit;

using WMM;
using WMM.Device;

namespace MobileTrans {
    /// <summary>
    /// Mediates between the device slots, the content selection and the transfer engine; it also
    /// receives the engine's callbacks (progress, status, item state) and relays them to the main
    /// window.
    /// </summary>
    public class MobileTransController : MonoMac.AppKit.NSWindowDelegate, NGI {
        private DGI leftPanel;

        private DGI rightPanel;

        private EHI contentSelection;

        private RGI transferEngine;

        private HGI sourceSlot;

        private HGI destinationSlot;

        /// <summary>
        /// Devices whose sync reported the FWD.Z state without cancelling; the next LoadContent for
        /// such a source is forced to reload, and the device is then removed from this list.
        /// </summary>
        private List<CBI> devicesToReload = new List<CBI>();

        private bool isTrial;

        private GIK mainWindow;

        private FII transferJob;

        private bool clearBeforeCopy;

        /// <summary>
        /// Connected devices minus those of kind TUD.IQ (and, in mode VIK.BB, also minus TUD.EQ in
        /// one path); the main window shows it and uses "greater than zero" to enable its controls.
        /// </summary>
        private int deviceCount;

        private LIJ registerWindow;

        private AIJ registerDelegate;

        private VIK mode;

        private UHI wipeTask;

        /// <summary>
        /// A source kept over from a finished transfer; AssignDevices in mode VIK.BB puts it back
        /// into the source slot and then clears this field.
        /// </summary>
        private CBI pendingSource;

        /// <summary>
        /// Set once a TUD.IQ connection has been reported, so the notice is not shown again; it is
        /// cleared only when the last such connection goes away.
        /// </summary>
        private bool specialDeviceNotified;

        /// <summary>
        /// True while OnStartClicked runs; CheckSpecialConnections stays silent during that time.
        /// </summary>
        private bool isStarting;

        public MobileTransController() {
            this.deviceCount = 0;
            System.Console.WriteLine(MKI.I(10729));
            this.Initialize();
        }

        public event System.EventHandler Changed;

        /// <summary>
        /// Detaches first, so calling this more than once never leaves the same handler attached
        /// twice.
        /// </summary>
        private void AttachSlotEvents() {
            this.DetachSlotEvents();
            if (this.sourceSlot != null) {
                this.sourceSlot.CB += this.OnSourceReset;
                this.sourceSlot.DB += this.OnSourceLoaded;
                this.sourceSlot.EB += this.OnSourceUnloaded;
            }

            if (this.contentSelection != null) {
                this.contentSelection.DB += this.OnContentChanged;
            }

            if (this.destinationSlot != null) {
                this.destinationSlot.CB += this.OnDestinationReset;
                this.destinationSlot.DB += this.OnDestinationLoaded;
                this.destinationSlot.EB += this.OnDestinationUnloaded;
            }
        }

        private void DetachSlotEvents() {
            if (this.sourceSlot != null) {
                this.sourceSlot.CB -= this.OnSourceReset;
                this.sourceSlot.DB -= this.OnSourceLoaded;
                this.sourceSlot.EB -= this.OnSourceUnloaded;
            }

            if (this.destinationSlot != null) {
                this.destinationSlot.CB -= this.OnDestinationReset;
                this.destinationSlot.DB -= this.OnDestinationLoaded;
                this.destinationSlot.EB -= this.OnDestinationUnloaded;
            }
        }

        /// <summary>
        /// The engine reports back through this object, so it has to be assigned before any engine
        /// call can raise a callback.
        /// </summary>
        private void Initialize() {
            this.leftPanel = new DGI();
            this.rightPanel = new DGI();
            this.contentSelection = new EHI();
            this.transferEngine = new RGI();
            this.transferEngine.FB = this;
            this.leftPanel.FB = VFI.I;
            this.rightPanel.ag = VFI.Z;
        }

        /// <summary>
        /// Unknown kinds fall back to TGI.I, the same as WIK.I, so the result is never left unset.
        /// </summary>
        public TGI ToTransferMode(WIK kind) {
            TGI transferMode = TGI.I;
            if (kind == WIK.I) {
                transferMode = TGI.I;
            } else if (kind == WIK.Z) {
                transferMode = TGI.Z;
            } else if (kind == WIK.AB) {
                transferMode = TGI.AB;
            } else if (kind == WIK.BB) {
                transferMode = TGI.BB;
            } else if (kind == WIK.DB) {
                transferMode = TGI.DB;
            } else if (kind == WIK.EB) {
                transferMode = TGI.EB;
            } else {
                transferMode = TGI.I;
            }

            return transferMode;
        }

        public void SetTransferMode(WIK kind) {
            this.transferEngine.FB = this.ToTransferMode(kind);
        }

        public void SelectTransferMode(WIK kind) {
            TGI transferMode = this.ToTransferMode(kind);
            this.transferEngine.GB(transferMode);
        }

        /// <summary>
        /// Clears content while keeping the selection before the engine loads the record, so old
        /// device content is not shown next to the record.
        /// </summary>
        public void OpenRecord(NSDictionary record) {
            this.ClearContent(true);
            this.transferEngine.FB(record);
            this.UpdateStartButton();
        }

        /// <summary>
        /// Only has an effect in mode VIK.Z. When the account check fails, a null account is passed
        /// together with OKI.I instead of the typed password.
        /// </summary>
        public void SignIn(NSString account, NSString password) {
            if (this.mode == VIK.Z) {
                this.transferEngine.FB(UKI.I(account, TKI.I) ? account.ToString() : null,
                    UKI.I(account, TKI.I) ? password.ToString() : OKI.I);
            }
        }

        public void SignOut() {
            if (this.mode == VIK.Z) {
                this.transferEngine.GB();
            }
        }

        public void SelectRecord(NSDictionary record) {
            if (this.mode == VIK.Z) {
                this.transferEngine.GB(record);
            }
        }

        public void DeleteRecord(NSDictionary record) {
            if (this.mode == VIK.Z) {
                this.transferEngine.HB(record);
            }
        }

        public void DownloadRecord(NSDictionary record) {
            if (this.mode == VIK.Z) {
                this.transferEngine.IB(record);
            }
        }

        public void RenameRecord(NSDictionary record) {
            if (this.mode == VIK.Z) {
                this.transferEngine.JB(record);
            }
        }

        public void LoadRecord(NSDictionary record) {
            if (this.mode == VIK.Z) {
                this.ClearContent(true);
                this.transferEngine.KB(record);
                this.UpdateStartButton();
            }
        }

        /// <summary>
        /// Returns an empty array, never null, outside mode VIK.Z, so callers can enumerate the
        /// result without checking it.
        /// </summary>
        public NSArray GetRecords() {
            if (this.mode == VIK.Z) {
                return this.transferEngine.FB();
            }

            return new NSArray();
        }

        public bool IsSignedIn() {
            if (this.mode == VIK.Z) {
                return this.transferEngine.oz();
            }

            return false;
        }

        public void RefreshRecords() {
            if (this.mode == VIK.Z) {
                this.transferEngine.HB();
            }
        }

        /// <summary>
        /// Engine callbacks can come from worker threads; window updates are marshalled to the main
        /// thread asynchronously so the engine does not block.
        /// </summary>
        public void OnTransferStatus(RGI engine, YIK status) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.FC(status));
        }

        /// <summary>
        /// The 64-bit counts are cast to int for the window; values above int.MaxValue would wrap.
        /// </summary>
        public void OnTransferProgress(RGI engine, long current, long total) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.CC((int)current, (int)total));
        }

        public void OnTransferStep(RGI engine, ZIK step) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.EC(step));
        }

        public void OnTransferItems(RGI engine, AJK kind, NSArray items) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.QC(kind, items));
        }

        public void OnTransferBusy(RGI engine, bool busy) {
            base.BeginInvokeOnMainThread(() => this.mainWindow.VB(busy));
        }

        /// <summary>
        /// Returns an empty string unless mode is VIK.AB and a destination is set.
        /// </summary>
        public NSString GetBackupFolder() {
            if (this.mode == VIK.AB) {
                if (this.destinationSlot.BB != null) {
                    return new NSString(((GMK)SJI.I).AB.AB);
                }
            }

            return new NSString(string.Empty);
        }

        /// <summary>
        /// In modes VIK.I and VIK.AB the new name goes onto the source's record and the content is
        /// fully reloaded (ClearContent then LoadContent, both forced), so lists pick up the
        /// renamed source.
        /// </summary>
        public void SetName(NSString name) {
            if (this.mode == VIK.Z) {
                this.transferEngine.FB(UKI.I(name, TKI.I) ? name.ToString() : OKI.I);
                this.UpdateStartButton();
            } else if (this.mode == VIK.I || this.mode == VIK.AB) {
                if (UKI.I(name, TKI.I)) {
                    string value = AOL.I(VKI.I(name));
                    ZNL record = DNI.I(this.sourceSlot.BB);
                    record.UC = value;
                    this.ClearContent(true);
                    this.LoadContent(true);
                    this.UpdateStartButton();
                }
            }
        }

        public void SetAccountInfo(string first, string second, string third) {
            this.transferEngine.GB(first, second, third);
        }

        public void CancelRequest() {
            this.transferEngine.IB();
        }

        /// <summary>
        /// Only devices whose FD and GD states are both IQ get a blocking FWD.Z sync (BE waits on
        /// it); the destination is handled before the source.
        /// </summary>
        public void ReloadDevices() {
            CBI device = this.destinationSlot.BB;
            if (device != null) {
                if (device.FC.FD == YVD.IQ) {
                    if (device.FC.GD == ZVD.IQ) {
                        device.FC.AC(FWD.Z, null, NLI.I).BE();
                    }
                }
            }

            device = this.sourceSlot.BB;
            if (device != null) {
                if (device.FC.FD == YVD.IQ) {
                    if (device.FC.GD == ZVD.IQ) {
                        device.FC.AC(FWD.Z, null, NLI.I).BE();
                    }
                }
            }
        }

        public void ReloadActivePanel() {
            if (this.rightPanel.al) {
                this.rightPanel.LB();
            } else {
                this.leftPanel.LB();
            }
        }

        /// <summary>
        /// Matches the picked entry to a connected device by the identifier stored under key
        /// MKI.I(8325). JIK.I means the source side; any other side is the destination.
        /// </summary>
        public void SelectDevice(NSDictionary info, JIK side) {
            CBI[] devices = XHE.I.BB();
            for (int i = 0; i < devices.Length; i++) {
                CBI device = devices[i];
                NSString key = new NSString(MKI.I(8325));
                if (ZLI.I(device.FC.DE.TB, info.ObjectForKey(key)
                    .ToString())) {
                    if (side == JIK.I) {
                        // In mode VIK.AB the destination is derived from the source through TZ.I,
                        // so it is set before the source changes, inside the same clear/load pair.
                        if (this.mode == VIK.I || this.mode == VIK.AB) {
                            this.ClearContent(false);
                            if (this.mode == VIK.AB) {
                                this.destinationSlot.BB = TZ.I(device);
                            }

                            this.sourceSlot.BB = device;
                            this.LoadContent(false);
                            this.UpdateDevicePair(this.destinationSlot.BB, this.sourceSlot.BB);
                        } else if (this.mode == VIK.BB) {
                            this.ClearContent(false);
                            this.sourceSlot.BB = device;
                            this.LoadContent(false);
                            this.UpdateDevicePair(this.destinationSlot.BB, this.sourceSlot.BB);
                        } else {
                            System.Console.WriteLine(MKI.I(8330));
                        }
                    } else if (this.mode == VIK.I || this.mode == VIK.Z) {
                        this.destinationSlot.BB = device;
                        this.LoadContent(false);
                        this.UpdateDevicePair(device, this.sourceSlot.BB);
                    } else {
                        System.Console.WriteLine(MKI.I(8369));
                    }
                }
            }
        }

        /// <summary>
        /// Returns null in mode VIK.DB, and an array (possibly empty) otherwise. Each entry has two
        /// keys: the display name and the identifier that SelectDevice matches on.
        /// </summary>
        public NSArray GetSelectableDevices() {
            if (this.mode != VIK.DB) {
                CBI[] devices = XHE.I.BB();
                NSMutableArray result = new NSMutableArray();
                for (int i = 0; i < devices.Length; i++) {
                    CBI device = devices[i];
                    // TUD.IQ devices are never offered. Devices already in a slot are left out as
                    // well, depending on the mode, so one device cannot fill both sides.
                    if (device.SC.KU == TUD.IQ) {
                        continue;
                    }

                    if (this.mode == VIK.BB && device.SC.KU == TUD.EQ) {
                        continue;
                    }

                    if (this.mode == VIK.I) {
                        if (this.sourceSlot.BB == device) {
                            continue;
                        }

                        if (this.destinationSlot.BB == device) {
                            continue;
                        }
                    } else if (this.mode == VIK.AB || this.mode == VIK.BB) {
                        if (this.sourceSlot.BB == device) {
                            continue;
                        }
                    } else if (this.mode == VIK.Z && this.destinationSlot.BB == device) {
                        continue;
                    }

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

        public void SetBackupFile(NSString path) {
            this.transferEngine.HB(VKI.I(path));
        }

        public void ChooseBackup(NSDictionary backup) {
            this.transferEngine.LB(backup);
            this.UpdateStartButton();
        }

        public void SetRecordItems(NSArray items) {
            this.transferEngine.GB(items);
        }

        /// <summary>
        /// The check runs on the thread pool and reads shared flags without locking.
        /// </summary>
        private void OnConnectionAdded(LVD connection) {
            if (connection != null) {
                if (((SUD)connection).KU == TUD.IQ) {
                    System.Threading.ThreadPool.QueueUserWorkItem(this.CheckSpecialConnections);
                }
            }
        }

        /// <summary>
        /// HasSpecialConnection skips the connection being removed, so the flag is reset only when
        /// no other TUD.IQ connection is left.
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
        /// Shows the notice at most once per run of TUD.IQ connections, only in mode VIK.I, and
        /// never while a start is in progress.
        /// </summary>
        private void CheckSpecialConnections(object state) {
            if (this.mode == VIK.I) {
                if (!this.isStarting && !this.specialDeviceNotified) {
                    if (this.HasSpecialConnection(CNI.I)) {
                        this.specialDeviceNotified = true;
                        if (this.mainWindow != null) {
                            this.mainWindow.LD();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if any connection other than except is of kind TUD.IQ. Passing CNI.I as
        /// except means the check covers every connection that differs from CNI.I.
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
        /// Devices that already sit in a slot are ignored; the rest is handled on the thread pool
        /// so the connect callback returns quickly.
        /// </summary>
        private void OnDeviceConnected(CBI device) {
            System.Console.WriteLine(ZKI.I(MKI.I(8427), device.SC.SerialNumber));
            if (this.destinationSlot.BB != device) {
                if (this.sourceSlot.BB != device) {
                    System.Threading.ThreadPool.QueueUserWorkItem(this.HandleDeviceConnected, device);
                }
            }
        }

        private void OnDeviceDisconnected(CBI device) {
            System.Console.WriteLine(MKI.I(8468));
            System.Threading.ThreadPool.QueueUserWorkItem(this.HandleDeviceDisconnected, device);
        }

        /// <summary>
        /// Fills an empty slot by mode: in VIK.I the destination first, then the source; in VIK.AB
        /// the source, with a destination derived from it; in VIK.Z the destination; in VIK.BB the
        /// source.
        /// </summary>
        private void HandleDeviceConnected(object state) {
            CBI device = VMI.I(state);
            if (device.SC.KU == TUD.IQ) {
                if (this.mainWindow != null) {
                    this.mainWindow.LD();
                }
            } else if (this.destinationSlot.BB != device) {
                if (this.sourceSlot.BB != device) {
                    try {
                        System.Console.WriteLine(ZKI.I(MKI.I(8505), device.SC.SerialNumber));
                        if (this.mode == VIK.I) {
                            if (this.destinationSlot.BB == null) {
                                this.destinationSlot.BB = device;
                            } else if (this.sourceSlot.BB == null) {
                                this.sourceSlot.BB = device;
                            }
                        } else if (this.mode == VIK.AB) {
                            if (this.sourceSlot.BB == null) {
                                this.sourceSlot.BB = device;
                                this.destinationSlot.BB = TZ.I(device);
                            }
                        } else if (this.mode == VIK.Z) {
                            if (this.destinationSlot.BB == null) {
                                this.destinationSlot.BB = device;
                            }
                        } else if (this.mode == VIK.BB) {
                            // In mode VIK.BB, while a wipe is running, a TUD.AQ device that comes
                            // back with the same XX identifier (compared without regard to case)
                            // as the current source is taken as the reconnected source, and the
                            // wipe continues on it.
                            if (device.SC.KU != TUD.EQ) {
                                if (this.wipeTask != null) {
                                    if (this.wipeTask.pp()) {
                                        if (this.sourceSlot.BB != null) {
                                            if (device.SC.KU == TUD.AQ) {
                                                KTB.I(device);
                                                ((VGK)device.SC)
                                                    .Z(null, NLI.I)
                                                    .BE();
                                                if (ZLI.I(device.FC.DE.XX.ToLower(),
                                                    this.sourceSlot.BB.FC.DE.XX.ToLower())) {
                                                    this.sourceSlot.BB = device;
                                                    this.wipeTask.I(device, this.mainWindow, WipeLevel.TotalWipe);
                                                    this.wipeTask.AB(this, System.EventArgs.Empty);
                                                }
                                            }
                                        }

                                        // While a wipe is running, any other arrival in mode
                                        // VIK.BB is ignored, and the device count is not updated
                                        // either.
                                        return;
                                    }
                                }

                                if (this.sourceSlot.BB == null) {
                                    this.sourceSlot.BB = device;
                                }
                            }
                        }

                        // TUD.IQ devices are taken out of the count. In mode VIK.BB, TUD.EQ
                        // devices are also taken out, but only when a window exists.
                        this.deviceCount = XHE.I.Count;
                        foreach (CBI connected in XHE.I) {
                            if (connected.SC.KU == TUD.IQ) {
                                this.deviceCount--;
                                System.Console.WriteLine(MKI.I(8550));
                            }
                        }

                        System.Console.WriteLine(MKI.I(8633), this.deviceCount);
                        if (this.mainWindow != null) {
                            if (this.mode == VIK.BB) {
                                foreach (CBI connected in XHE.I) {
                                    if (connected.SC.KU == TUD.EQ) {
                                        this.deviceCount--;
                                        System.Console.WriteLine(MKI.I(8700));
                                    }
                                }
                            }

                            this.mainWindow.GB(this.deviceCount);
                            this.mainWindow.FB(this.deviceCount > 0);
                        }
                    } catch (System.Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// While a wipe is running on a TUD.AQ source, disconnects are ignored, because the device
        /// reboots during the wipe.
        /// </summary>
        private void HandleDeviceDisconnected(object state) {
            CBI device = VMI.I(state);
            System.Console.WriteLine(MKI.I(8803));
            try {
                if (this.sourceSlot != null) {
                    if (this.sourceSlot.BB != null) {
                        if (this.sourceSlot.BB.SC.KU == TUD.AQ) {
                            if (this.wipeTask != null) {
                                if (this.wipeTask.pp()) {
                                    return;
                                }
                            }
                        }
                    }
                }
            } catch {
            }

            try {
                if (this.sourceSlot.BB == device) {
                    this.sourceSlot.BB = TLI.I;
                    this.contentSelection.I = TLI.I;
                } else if (this.destinationSlot.BB == device) {
                    this.destinationSlot.BB = TLI.I;
                    this.contentSelection.Z = TLI.I;
                    // Losing the destination also turns off clear-before-copy, so a wipe never
                    // carries over to a different device.
                    this.clearBeforeCopy = false;
                    this.mainWindow.EB(false);
                }

                // This count still includes TUD.IQ devices; AssignDevices right below recounts it
                // without them before the window is updated.
                this.deviceCount = XHE.I.Count;
                this.AssignDevices();
                if (this.wipeTask != null) {
                    this.wipeTask.Z();
                }

                System.Console.WriteLine(MKI.I(8844), this.deviceCount);
                if (this.mainWindow != null) {
                    this.mainWindow.GB(this.deviceCount);
                    this.mainWindow.FB(this.deviceCount > 0);
                }
            } catch (System.Exception) {
            }
        }

        private void UpdateDevicePair(CBI destination, CBI source) {
        }

        /// <summary>
        /// Fills empty slots from the connected devices that are not TUD.IQ, each reporting TUD.IQ
        /// device shows the notice. Filling follows the mode. reportModels is true only when more
        /// than two devices are available.
        /// </summary>
        public void AssignDevices() {
            CBI[] devices = XHE.I.BB();
            List<CBI> candidates = new List<CBI>();
            for (int i = 0; i < devices.Length; i++) {
                CBI device = devices[i];
                if (device.SC.KU != TUD.IQ) {
                    candidates.Add(device);
                } else if (this.mainWindow != null) {
                    this.mainWindow.LD();
                }
            }

            CBI[] available = candidates.ToArray();
            bool reportModels = available.Length > 2;
            this.deviceCount = XHE.I.Count;
            foreach (CBI connected in XHE.I) {
                if (connected.SC.KU == TUD.IQ) {
                    this.deviceCount--;
                    System.Console.WriteLine(MKI.I(8550));
                }
            }

            if (this.mainWindow != null) {
                this.mainWindow.GB(this.deviceCount);
                this.mainWindow.FB(this.deviceCount > 0);
            }

            for (int i = 0; i < available.Length; i++) {
                CBI device = available[i];
                if (this.mode == VIK.I) {
                    if (device.SC.KU != TUD.DQ) {
                        // In mode VIK.I the destination is filled first; a TUD.BQ device is not
                        // placed there while the source is still empty. TUD.DQ devices are never
                        // assigned.
                        if (this.destinationSlot.AB == IGI.DB) {
                            bool skip = this.sourceSlot.BB == null && device.SC.KU == TUD.BQ;
                            if (!skip && this.sourceSlot.BB != device) {
                                if (this.destinationSlot.BB == null) {
                                    this.destinationSlot.BB = device;
                                    continue;
                                }
                            }
                        }

                        if (this.sourceSlot.AB == IGI.DB && this.destinationSlot.BB != device) {
                            if (this.sourceSlot.BB == null) {
                                this.sourceSlot.BB = device;
                                continue;
                            }
                        }

                        if (reportModels) {
                            CJI.Z(MKI.I(8907),
                                ILI.I(device.SC.Manufacturer, MKI.I(3616), device.SC.Model));
                        }
                    }
                } else if (this.mode == VIK.AB) {
                    if (this.sourceSlot.AB == IGI.DB) {
                        if (this.sourceSlot.BB == null) {
                            this.sourceSlot.BB = device;
                            this.UpdateDevicePair(this.destinationSlot.BB, this.sourceSlot.BB);
                            if (this.sourceSlot.BB != null) {
                                this.destinationSlot.BB = TZ.I(this.sourceSlot.BB);
                                this.destinationSlot.AB = IGI.AB;
                            }

                            // Modes VIK.AB, VIK.Z and VIK.BB assign at most one device per call.
                            break;
                        }
                    }
                } else if (this.mode == VIK.Z) {
                    if (this.destinationSlot.AB == IGI.DB && this.destinationSlot.BB == null) {
                        this.destinationSlot.BB = device;
                        this.UpdateDevicePair(device, this.sourceSlot.BB);
                        break;
                    }
                } else if (this.mode == VIK.BB) {
                    if (device.SC.KU != TUD.EQ) {
                        // A kept source takes priority over any newly found device, and is used
                        // only once.
                        if (this.pendingSource != null) {
                            this.sourceSlot.BB = this.pendingSource;
                            this.pendingSource = TLI.I;
                            break;
                        }

                        if (this.sourceSlot.AB == IGI.DB && this.sourceSlot.BB == null) {
                            this.sourceSlot.BB = device;
                            this.UpdateDevicePair(this.destinationSlot.BB, this.sourceSlot.BB);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selection and reload always target the current slots, so callers change the slots before
        /// calling this.
        /// </summary>
        private void LoadContent(bool forceReload) {
            if (this.devicesToReload.Contains(this.sourceSlot.BB)) {
                forceReload = true;
                this.devicesToReload.Remove(this.sourceSlot.BB);
            }

            if (this.contentSelection != null) {
                this.contentSelection.I = this.sourceSlot.BB;
                this.contentSelection.Z = this.destinationSlot.BB;
                this.contentSelection.FB(this.destinationSlot.BB, forceReload);
            }
        }

        private void ReloadDestinationContent(bool reload) {
            if (this.contentSelection != null) {
                this.contentSelection.JB(this.destinationSlot.BB, reload);
            }
        }

        /// <summary>
        /// Slots are set on the selection only for the duration of the clear and emptied
        /// afterwards, so the selection keeps no devices between loads.
        /// </summary>
        private void ClearContent(bool keepSelection) {
            if (this.contentSelection != null) {
                this.contentSelection.I = this.sourceSlot.BB;
                this.contentSelection.Z = this.destinationSlot.BB;
                this.contentSelection.EB(keepSelection);
                this.contentSelection.I = TLI.I;
                this.contentSelection.Z = TLI.I;
                VPK.I(MKI.I(8930), (UPK)16);
            }
        }

        /// <summary>
        /// Start is enabled only when the selection's AB flag is set, both slots are in state
        /// IGI.AB or IGI.CB, and some content (BB) is selected.
        /// </summary>
        private void UpdateStartButton() {
            bool bothReady;
            if (this.contentSelection.AB) {
                if (this.sourceSlot.AB == IGI.AB || this.sourceSlot.AB == IGI.CB) {
                    bothReady = (this.destinationSlot.AB == IGI.AB || this.destinationSlot.AB == IGI.CB);
                } else {
                    bothReady = false;
                }
            } else {
                bothReady = false;
            }

            bool canStart = bothReady;
            if (canStart) {
                bool hasContent = this.contentSelection.BB;
                canStart &= hasContent;
            }

            if (this.mainWindow != null) {
                this.mainWindow.NB(canStart);
            }
        }

        private void OnSourceReset(object sender, System.EventArgs e) {
            if (this.sourceSlot.BB == null) {
                this.ClearContent(false);
            }
        }

        /// <summary>
        /// Runs the refresh synchronously on the main thread. In mode VIK.BB it instead enables
        /// Start and begins a sync that reports the source totals.
        /// </summary>
        private void OnSourceLoaded(object sender, System.EventArgs e) {
            base.InvokeOnMainThread(this.RefreshAfterSourceLoaded);
            if (this.mode == VIK.BB) {
                if (this.sourceSlot.BB != null) {
                    this.UpdateDevicePair(this.destinationSlot.BB, this.sourceSlot.BB);
                    this.mainWindow.NB(true);
                    ((VGK)this.sourceSlot.BB.CC).Z(new SyncCompletedHandler(this.OnSourceSyncCompleted), NLI.I);
                }
            }
        }

        /// <summary>
        /// For TUD.CQ sources whose version has major at most 4 and minor below 4, the VQ count is
        /// added to the UQ total; for example 3.2 adds it and 4.5 does not. Errors are swallowed.
        /// </summary>
        private void OnSourceSyncCompleted(object sender, SyncCompletedEventArgs e) {
            try {
                if (this.mode == VIK.BB && this.sourceSlot.BB != null) {
                    VEI contacts = this.sourceSlot.BB.CC;
                    long total = contacts.UQ.I;
                    if (this.sourceSlot.BB.SC.KU == TUD.CQ) {
                        if (this.sourceSlot.BB.SC.IU.Major <= 4) {
                            if (this.sourceSlot.BB.SC.IU.Minor < 4) {
                                total += ((contacts.VQ != null) ? contacts.VQ.I : 0L);
                            }
                        }
                    }

                    this.mainWindow.MB(JIK.I, total);
                }
            } catch (System.Exception) {
            }
        }

        private void OnSourceUnloaded(object sender, System.EventArgs e) {
            base.BeginInvokeOnMainThread(this.ClearAfterSourceUnloaded);
            if (this.mode == VIK.BB) {
                if (this.sourceSlot.BB != null) {
                    this.mainWindow.NB(false);
                }
            }
        }

        private void OnDestinationLoaded(object sender, System.EventArgs e) {
            System.Console.WriteLine(MKI.I(8969));
            base.InvokeOnMainThread(this.RefreshAfterDestinationLoaded);
        }

        /// <summary>
        /// In mode VIK.AB the destination always mirrors the source: derived from it when a source
        /// exists, or cleared.
        /// </summary>
        private void OnDestinationUnloaded(object sender, System.EventArgs e) {
            base.InvokeOnMainThread(this.UpdateAfterDestinationUnloaded);
            if (this.mode == VIK.AB) {
                if (this.sourceSlot.BB != null) {
                    this.destinationSlot.BB = TZ.I(this.sourceSlot.BB);
                } else {
                    this.destinationSlot.BB = TLI.I;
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
        /// Swaps the slot objects themselves, so handlers are moved too: source handlers now go to
        /// the new source slot and destination handlers to the new destination slot, which keeps
        /// OnSource* firing for the source. Clear-before-copy is turned off because the target has
        /// changed.
        /// </summary>
        private void SwapDevices(object state) {
            System.Console.WriteLine(MKI.I(9006));
            HGI oldSource = this.sourceSlot;
            HGI oldDestination = this.destinationSlot;
            this.sourceSlot = oldDestination;
            this.destinationSlot = oldSource;
            oldSource.CB -= this.OnSourceReset;
            oldSource.DB -= this.OnSourceLoaded;
            oldSource.EB -= this.OnSourceUnloaded;
            this.sourceSlot.CB += this.OnSourceReset;
            this.sourceSlot.DB += this.OnSourceLoaded;
            this.sourceSlot.EB += this.OnSourceUnloaded;
            oldDestination.CB -= this.OnDestinationReset;
            oldDestination.DB -= this.OnDestinationLoaded;
            oldDestination.EB -= this.OnDestinationUnloaded;
            this.destinationSlot.CB += this.OnDestinationReset;
            this.destinationSlot.DB += this.OnDestinationLoaded;
            this.destinationSlot.EB += this.OnDestinationUnloaded;
            DGI sourcePanel = YMI.I(this.sourceSlot);
            DGI destinationPanel = YMI.I(this.destinationSlot);
            sourcePanel.ag = VFI.I;
            destinationPanel.ag = VFI.Z;
            sourcePanel.GB();
            destinationPanel.GB();
            this.ClearContent(false);
            this.LoadContent(false);
            this.UpdateStartButton();
            this.clearBeforeCopy = false;
            this.mainWindow.EB(this.clearBeforeCopy);
        }

        /// <summary>
        /// When nothing would be cleared the flag is set without asking. Otherwise the user must
        /// confirm on a sheet, where answer 1 means yes; any other answer leaves it off.
        /// </summary>
        public void SetClearBeforeCopy(bool clear) {
            bool confirmed = false;
            if (clear) {
                NSArray items = this.GetClearItems();
                if (items.Count > 0u) {
                    string displayName = this.destinationSlot.BB.SC.DisplayName;
                    NSAlert alert = this.mainWindow.OB(items, displayName);
                    int answer = alert.RunSheetModal(this.mainWindow.ConnectWindow);
                    if (answer == 1) {
                        confirmed = true;
                    }
                } else {
                    confirmed = clear;
                }
            }

            this.clearBeforeCopy = confirmed;
            this.mainWindow.EB(confirmed);
        }

        public void OnSwapClicked(object sender, System.EventArgs e) {
            System.Threading.ThreadPool.QueueUserWorkItem(this.SwapDevices, NLI.I);
        }

        public void ActivatePanel(VFI side) {
            if (side == VFI.Z) {
                YMI.I(this.destinationSlot)
                    .MB();
            } else {
                YMI.I(this.sourceSlot)
                    .MB();
            }
        }

        public void DeactivatePanel(VFI side) {
            if (side == VFI.Z) {
                YMI.I(this.destinationSlot)
                    .PB();
            } else {
                YMI.I(this.sourceSlot)
                    .PB();
            }
        }

        public void SetContentChecked(KIK content, bool isChecked) {
            if (this.sourceSlot != null) {
                if (this.sourceSlot.BB != null) {
                    this.contentSelection.IB(content, isChecked);
                    this.UpdateStartButton();
                }
            }
        }

        /// <summary>
        /// Returns RIK.Z for TUD.AQ, RIK.AB for TUD.CQ and RIK.I for anything else or an empty
        /// slot.
        /// </summary>
        public RIK GetDeviceKind(JIK side) {
            RIK result = RIK.I;
            if (side == JIK.Z) {
                if (this.destinationSlot.BB != null) {
                    if (this.destinationSlot.BB.SC != null) {
                        if (this.destinationSlot.BB.SC.KU == TUD.AQ) {
                            result = RIK.Z;
                        } else if (this.destinationSlot.BB.SC.KU == TUD.CQ) {
                            result = RIK.AB;
                        }

                        return result;
                    }
                }
            }

            if (side == JIK.I && this.sourceSlot.BB != null) {
                if (this.sourceSlot.BB.SC != null) {
                    if (this.sourceSlot.BB.SC.KU == TUD.AQ) {
                        result = RIK.Z;
                    } else if (this.sourceSlot.BB.SC.KU == TUD.CQ) {
                        result = RIK.AB;
                    }
                }
            }

            return result;
        }

        public void ReloadSourceContent() {
            if (this.sourceSlot.BB != null) {
                this.LoadContent(true);
            }
        }

        /// <summary>
        /// With ignoreClear the option is always false; this is used when the destination is not
        /// XVD.IQ-type, since canTransfer is passed here.
        /// </summary>
        private FGI GetTransferOptions(bool ignoreClear) {
            FGI options = this.contentSelection.HB();
            bool clear;
            if (ignoreClear) {
                clear = false;
            } else {
                clear = this.clearBeforeCopy;
            }

            options.GB = clear;
            return options;
        }

        private int ConfirmClear() {
            string sourceName = string.Empty;
            string destinationName = string.Empty;
            if (this.sourceSlot.BB != null) {
                sourceName = this.sourceSlot.BB.SC.DisplayName;
            }

            if (this.destinationSlot.BB != null) {
                destinationName = this.destinationSlot.BB.SC.DisplayName;
            }

            NSAlert alert = this.mainWindow.TB(sourceName, destinationName);
            return alert.RunSheetModal(this.mainWindow.ConnectWindow);
        }

        /// <summary>
        /// Uses the IMEI, falling back to the XX identifier; returns null when both are empty.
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
        /// Usage is stored as "id:count|id:count|"; only the ids are returned. Returns null when
        /// nothing is stored, and empty entries are skipped.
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
        /// Adds one to the stored count for the destination's IMEI, or appends "IMEI:1" for a new
        /// one. Not recorded in mode VIK.AB or when there is no IMEI.
        /// </summary>
        private void RecordDeviceUsage(bool transferred) {
            if (this.mode != VIK.AB) {
                if (transferred) {
                    var value = this.destinationSlot.BB;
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
                                        // A stored count that is not a number makes int.Parse
                                        // throw, and nothing is saved.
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
        /// Only runs when the application state is 1. Any previous wipe task is ended before a new
        /// one is started on the current source.
        /// </summary>
        public void OnWipeContinue(object sender, System.EventArgs e, int option) {
            TFI app = WMI.I(NSApplication.SharedApplication.Delegate);
            int state = app.I(TKI.I);
            if (state == 1) {
                if (this.wipeTask != null) {
                    this.wipeTask.I();
                }

                this.wipeTask = new UHI();
                this.wipeTask.eu = option;
                this.wipeTask.I(this.sourceSlot.BB, this.mainWindow, WipeLevel.TotalWipe);
                this.wipeTask.CB();
            }
        }

        public void OnWipeReauthorize(object sender, System.EventArgs e) {
            TFI app = WMI.I(NSApplication.SharedApplication.Delegate);
            int state = app.I(TKI.I);
            if (state == 1) {
                if (this.wipeTask != null) {
                    this.wipeTask.Z(this, System.EventArgs.Empty);
                }
            }
        }

        public void OnWipeCancel(object sender, System.EventArgs e) {
            this.wipeTask.BB();
        }

        /// <summary>
        /// Returns 1 and shows a notice when the source's IMEI is not yet among the stored ids and
        /// the stored entry count has reached the window's limit; otherwise returns 0. With no
        /// stored usage, the check passes.
        /// </summary>
        public int CheckDeviceLimit() {
            int limit = 0;
            limit = this.mainWindow.ND();
            string text = GJI.Z();
            if (!string.IsNullOrEmpty(text)) {
                if (!string.IsNullOrEmpty(this.sourceSlot.BB.SC.IMEI)) {
                    // A plain substring test, so an IMEI contained inside a longer stored id
                    // counts as already used.
                    if (!text.Contains(this.sourceSlot.BB.SC.IMEI)) {
                        string[] entries = text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (entries.Length >= limit) {
                            this.mainWindow.SB(QIK.CachedTransferMode, limit.ToString());
                            return 1;
                        }

                        return 0;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Order: backup folder check, usage report, licence or trial check, content check,
        /// optional confirmation of the clear, then the transfer. Every early exit resets
        /// isStarting.
        /// </summary>
        public void OnStartClicked(object sender, System.EventArgs e) {
            this.isStarting = true;
            string backupFolder;
            if (this.mode == VIK.AB) {
                backupFolder = ((GMK)SJI.I).AB.AB;
                if (!string.IsNullOrEmpty(backupFolder)) {
                    if (!FJI.Z(backupFolder)) {
                        this.isStarting = false;
                        return;
                    }
                }
            }

            this.ReportTransferStart();
            bool isRegistered = true;
            bool canTransfer = true;
            bool keepSource = false;
            int contactLimit = int.MaxValue;
            TFI app = WMI.I(NSApplication.SharedApplication.Delegate);
            app.Z(UIK.Z);
            app.I(UIK.Z);
            int licenseState = 1;
            isRegistered = app.oh();
            if (this.destinationSlot.BB != null) {
                if (this.destinationSlot.BB.FC.JD != XVD.IQ) {
                    licenseState = app.I(this.GetDeviceId(this.destinationSlot.BB));
                }
            }

            // Transfers to a destination of kind XVD.IQ are always allowed; for other destinations
            // the clear flag is ignored unless the trial is accepted.
            canTransfer = this.destinationSlot.BB.FC.JD == XVD.IQ;

            if (!isRegistered && this.destinationSlot.BB.FC.JD != XVD.IQ) {
                bool preview = this.contentSelection.CB;
                if (this.destinationSlot.BB.SC != null) {
                    if (this.destinationSlot.BB.SC.KU == TUD.EQ) {
                        preview = false;
                    }
                }

                // An unregistered user gets a preview of up to five contact names, or none for
                // TUD.EQ destinations or when preview is off. The count also becomes the contact
                // limit.
                NSArray names = this.GetContactNames(this.sourceSlot.BB, preview);
                contactLimit = (int)names.Count;
                if (this.registerWindow == null) {
                    this.registerDelegate = new AIJ();
                    NSObject bundleValue = NSBundle.MainBundle.ObjectForInfoDictionary(MKI.I(838));
                    this.registerDelegate.DB(bundleValue.ToString(), string.Empty);
                    this.registerWindow = new LIJ();
                    this.registerWindow.Delegate = this.registerDelegate;
                }

                this.registerWindow.FirstWindow = this.mainWindow.ConnectWindow;
                this.registerWindow.IsForlaunch = true;
                this.registerWindow.OB(this);
                // Blocks until the registration window ends the modal session.
                NSApplication.SharedApplication.RunModalForWindow(this.mainWindow.ConnectWindow);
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
                if (this.destinationSlot.BB.FC.JD != XVD.IQ) {
                    if (licenseState == 4) {
                        this.mainWindow.TC(QIK.LicenseDeviceLimit);
                    } else {
                        this.mainWindow.TC(QIK.LicenseExpired);
                    }

                    this.isStarting = false;
                    return;
                }
            }

            if (!this.contentSelection.BB) {
                System.Console.WriteLine(MKI.I(9404));
                this.isStarting = false;
                return;
            }

            if (isRegistered || canTransfer) {
                int confirmed = 1;
                if (this.clearBeforeCopy) {
                    confirmed = this.ConfirmClear();
                }

                if (confirmed == 1) {
                    ((UVD)this.destinationSlot.BB.FC).RD -= new DWD(this.OnSyncStateChanged);
                    ((UVD)this.destinationSlot.BB.FC).RD += new DWD(this.OnSyncStateChanged);
                    if (this.transferJob != null) {
                        this.transferJob = null;
                    }

                    this.transferJob = new FII(this.destinationSlot.BB, this.sourceSlot.BB, this.GetTransferOptions(canTransfer), contactLimit, this.mainWindow);
                    this.transferJob.gn = this.mode;
                    // Result 1 means success; the destination id is recorded with the app, and
                    // unregistered users are shown the upgrade prompt.
                    int result = this.transferJob.pv();
                    if (result == 1) {
                        CBI source = TLI.I;
                        CBI destination = TLI.I;
                        try {
                            source = this.sourceSlot.BB;
                            destination = this.destinationSlot.BB;
                        } catch {
                            source = TLI.I;
                            destination = TLI.I;
                        }

                        if (destination != null && this.mode != VIK.AB) {
                            app.Z(this.GetDeviceId(destination));
                        }

                        if (source != null && destination != null) {
                            III recommendation = III.I;
                            TUD sourceKind = source.SC.KU;
                            TUD destinationKind = destination.SC.KU;

                            if (destinationKind == TUD.AQ) {
                                recommendation = III.AB;
                            } else if (destinationKind == TUD.CQ) {
                                recommendation = III.Z;
                            } else if (sourceKind == TUD.AQ) {
                                recommendation = III.AB;
                            } else if (sourceKind == TUD.CQ) {
                                recommendation = III.Z;
                            }

                            if (!isRegistered || recommendation != III.I) {
                                if (!isRegistered && !keepSource) {
                                    app.Z(UIK.AB);
                                    app.I(UIK.AB);
                                    app.I.OB(this.mainWindow.ConnectWindow);
                                }
                            }
                        }
                    }

                    if (this.destinationSlot.BB != null) {
                        if (this.destinationSlot.BB.FC.JD == XVD.IQ) {
                            string backupPath = this.destinationSlot.BB.FC.DE.TB;
                            AGK syncResult = this.destinationSlot.BB.FC.YB(null, NLI.I);
                            // When the destination is of kind XVD.IQ and the transfer fails, the
                            // partial file at its path is deleted.
                            if (result != 1) {
                                File.Delete(backupPath);
                                if (this.sourceSlot.BB == null) {
                                    base.BeginInvokeOnMainThread(this.ResetPanels);
                                }
                            }
                        }
                    }

                    if (keepSource) {
                        this.pendingSource = this.sourceSlot.BB;
                        this.mainWindow.MC(VIK.BB, WIK.None);
                    } else {
                        this.pendingSource = TLI.I;
                    }
                }
            }

            this.isStarting = false;
        }

        /// <summary>
        /// Only FWD.Z states that were not cancelled mark the device; each device is added once.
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
        /// A running job (HII.Z) asks for confirmation. It is stopped only if the user answers 1
        /// and the job has not already reached HII.AB. With no running job, the transfer window is
        /// closed.
        /// </summary>
        public void StopTransfer() {
            if (this.transferJob != null) {
                if (this.transferJob.CB == HII.Z) {
                    this.mainWindow.GD(OIK.A);
                    NSAlert alert = this.mainWindow.RB(QIK.StopTransfer);
                    int answer = alert.RunModal();
                    if (answer == 1) {
                        if (this.transferJob.CB != HII.AB) {
                            this.mainWindow.GD(OIK.B);
                            this.transferJob.LB();
                            this.transferJob = null;
                            return;
                        }
                    }

                    this.mainWindow.GD(OIK.C);
                    return;
                }
            }

            this.mainWindow.TransferWindow.Close();
        }

        public void RunModal(NSWindow window) {
            NSApplication.SharedApplication.RunModalForWindow(window);
        }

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

        private void ReportBackupStatistics() {
            if (this.sourceSlot.BB == null || this.destinationSlot.BB == null) {
                return;
            }

            // Only the first entry of CB is read; an empty CB array throws here.
            string current = ((GMK)SJI.I).AB.Z;
            string first = ((GMK)SJI.I).AB.CB[0];
            if (string.IsNullOrEmpty(current) || string.IsNullOrEmpty(first)) {
                return;
            }

            string value = string.Empty;
            if (this.mode == VIK.AB) {
                if (current.Equals(first, StringComparison.InvariantCultureIgnoreCase)) {
                    value = MKI.I(9507);
                } else {
                    value = MKI.I(9544);
                }

                CJI.BB(MKI.I(9579), value);
            }

            if (this.mode == VIK.I) {
                value = string.Empty;
                bool found = false;
                XVH[] backups = TZ.I();
                for (int i = 0; i < backups.Length; i++) {
                    var backup = backups[i] as VZ;
                    if (!string.IsNullOrEmpty(this.sourceSlot.BB.SC.DisplayName)) {
                        if (((BNK)backup).BE.Contains(this.sourceSlot.BB.SC.DisplayName)) {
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
        /// Buckets the days since last: less than 1 uses values[0], 1 to 2 uses values[1], 3 or
        /// more uses values[2]. For example, 2 days picks values[1]. Fewer than three values
        /// reports nothing.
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

        private void ReportTransferStart() {
            CBI source = this.sourceSlot.BB;
            CBI destination = this.destinationSlot.BB;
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
                    this.contentSelection.GB(this.mode);
                    this.ReportBackupStatistics();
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

                        TGI transferMode = this.transferEngine.FB;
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

                        if (this.transferEngine.FB == TGI.AB) {
                            // Dates at or before 1971-01-01 count as never set, so no interval is
                            // reported. The AB and BB branches each store the timestamp that the
                            // other branch reads.
                            if (DateTime.Compare(SJI.I.Z.Z, new DateTime(1971, 1, 1)) > 0) {
                                this.ReportInterval(SJI.I.Z.Z, MKI.I(10337), new string[] {
                                    MKI.I(10394),
                                    MKI.I(10441),
                                    MKI.I(10482)
                                });
                            }

                            SJI.I.Z.I = System.DateTime.Now;
                        } else if (this.transferEngine.FB == TGI.BB) {
                            if (DateTime.Compare(SJI.I.Z.I, new DateTime(1971, 1, 1)) > 0) {
                                this.ReportInterval(SJI.I.Z.I, MKI.I(10533), new string[] {
                                    MKI.I(10590),
                                    MKI.I(10637),
                                    MKI.I(10678)
                                });
                            }

                            SJI.I.Z.Z = System.DateTime.Now;
                        }
                    }
                }
            }
        }

        private NSArray GetContactNames(CBI device, bool preview) {
            NSMutableArray names = new NSMutableArray();
            if (device.EC != null) {
                if (((VGK)device.EC).SyncState != ZGK.AB) {
                    AGK sync = ((VGK)device.EC).Z(null, NLI.I);
                    sync.BE();
                }

                // Returns up to 5 names in preview mode and none otherwise. A name falls back to
                // the first entry in GH, then in FH.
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

                    names.Add(new NSString(name));
                }
            }

            return names;
        }

        private NSArray GetClearItems() {
            FGI options = this.GetTransferOptions(false);
            NSMutableArray items = new NSMutableArray();
            if (options.CB) {
                // Each entry formats the MKI.I(3302) template with the flag value of one content
                // kind.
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
        /// The picker is shown only when more than two devices are connected; with two or fewer,
        /// assignment is automatic.
        /// </summary>
        private void ShowDevicePicker(object sender, System.EventArgs e) {
            int count = XHE.I.Count;
            if (count > 2) {
                DGI panel = PMI.I(sender);
                panel.I(this.sourceSlot.BB, this.destinationSlot.BB);
            }
        }

        private void OnReloadRequested(object sender, System.EventArgs e) {
            this.LoadContent(true);
        }

        private bool IsUnauthorized(CBI device) {
            LVD connection = OMI.I(device.FC.DE);
            return device.SC.KU == TUD.AQ && (int)connection.RY == -1;
        }

        /// <summary>
        /// Closing a tip or recommendation sheet just ends the sheet. Closing the connect window
        /// quits the application.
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

        public void OnItemStarted(RGI engine) {
            CHI item = this.contentSelection.JB(engine.BB);
            if (item != null) {
                item.I.FB = TJI.I;
            }
        }

        public void OnItemProgress(RGI engine, int percent, long elapsed) {
            CHI item = this.contentSelection.JB(engine.BB);
            if (item != null) {
                item.I.FB = percent;
            }

            // Elapsed time is passed through FJI.BB with 1000 before display.
            this.mainWindow.AD(FJI.BB(elapsed, 1000L));
        }

        public void OnItemFinished(RGI engine) {
            CHI item = this.contentSelection.JB(engine.BB);
            if (item != null) {
                item.I.FB = TJI.I;
            }
        }

        public void OnPaused(RGI engine) {
        }

        public void OnFailed(RGI engine, TGI transferMode) {
            if (transferMode == TGI.Z) {
                NSAlert alert = this.mainWindow.RB(QIK.TransferFailedContent);
                alert.RunModal();
            }

            if (transferMode == TGI.AB) {
                NSAlert alert = this.mainWindow.RB(QIK.TransferFailedContact);
                alert.RunModal();
            }
        }

        public void OnFinished(RGI engine) {
            NSAlert alert = this.mainWindow.RB(QIK.TransferFinished);
            alert.RunModal();
        }

        public void OnItemsLoaded(RGI engine, NSArray items) {
            if (items == null) {
                items = new NSArray();
            }

            base.BeginInvokeOnMainThread(() => this.mainWindow.BD(items));
        }

        public void OnContentCleared(RGI engine) {
            this.ClearContent(false);
        }

        public void OnContentReloaded(RGI engine) {
            this.LoadContent(false);
        }

        public void OnContentReset(RGI engine, bool forceReload) {
            this.ClearContent(true);
            this.LoadContent(forceReload);
        }

        public void OnContentRefreshed(RGI engine, bool reload) {
            this.mainWindow.XC(KIK.DB, MIK.Z);
            this.ReloadDestinationContent(reload);
        }

        public void OnMessage(RGI engine, string title, string message) {
            this.mainWindow.ZB(title, message);
        }

        public void OnResult(RGI engine, int code, bool success, string message) {
            this.mainWindow.DB(code, success, message);
        }

        private void RefreshAfterSourceLoaded() {
            if (this.mode != VIK.BB) {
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

        private void ResetPanels() {
            this.mainWindow.LB(JIK.Z, LIK.BB);
            this.mainWindow.LB(JIK.I, LIK.I);
        }
    }
}
