/*
 * Coordinates a two-slot transfer screen. It tracks a source slot and a target slot, places
 * connected devices into them according to the current WGN mode, and feeds the chosen devices to
 * the XGP data manager. It enables the transfer button once both sides and the data are ready.
 * Device, slot and monitor notifications mostly reach the slots and views through
 * InvokeOnMainThread or BeginInvokeOnMainThread. Transfer gates the copy on licence and trial
 * checks, runs an XYP task and logs usage through OEP. Wipe calls drive a CGP controller on the
 * source device, and the service calls forward user actions to the KZP monitor, most of them only
 * in mode 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MonoMac.Foundation;
using MonoMac.AppKit;

namespace MacMobileTrans
{
	/// <summary>
	/// Implements ZZP and registers itself with the KZP monitor in DoInit. The device held in each
	/// slot's LL, together with mode, decides what most public calls do.
	/// </summary>
	public class Controller : MonoMac.AppKit.NSWindowDelegate, ZZP
	{
        /// <summary>
        /// DoInit tags srcSlotView with side DZP.I and dstSlotView with DZP.Z. ShowActiveSlot picks
        /// between the two views using dstSlotView.aj.
        /// </summary>
        private SZP srcSlotView;
        private SZP dstSlotView;
        private XGP dataManager;
        private KZP monitor;
        /// <summary>
        /// The two slot models. LL is the device assigned to each side and is null when that side
        /// is empty. SwapSlots exchanges these objects, so a reference held across a swap ends up
        /// pointing at the other side.
        /// </summary>
        private RZP srcSlot;
        private RZP dstSlot;
        private bool isRegistered;
        private MZN mainViewCtr;
        /// <summary>
        /// Last task created by Transfer. CloseTransfer reads its WL state to decide whether
        /// closing needs a confirmation.
        /// </summary>
        private XYP transferTask;
        /// <summary>
        /// Set by SetClearBeforeCopy. Reset when the target device is removed and when the slots
        /// swap. Copied into the transfer options unless GetTransferOptions is asked to reset.
        /// </summary>
        private bool clearBeforeCopy;
        /// <summary>
        /// Device count sent to the view. It is ASB.I.Count minus the HOB 16 devices, and in
        /// AddDevice under mode 3 also minus the HOB 8 devices.
        /// </summary>
        int alldevicecount;
        /// <summary>
        /// Set only while Transfer shows the trial sheet. OnWindowClosing and RunModal compare
        /// windows against it to end or close that sheet.
        /// </summary>
        private NSWindow trialWindow;
        EventHandler WipeEH;
        private WGN mode;
        private CGP wipeController;
        /// <summary>
        /// When set, mode 3 AssignDevices puts this device in the source slot ahead of any other
        /// device. Transfer clears it.
        /// </summary>
        private YMP pendingSource;
        /// <summary>
        /// Latch that makes CheckRecoveryDevice prompt only once. OnRecoveryDeviceRemoved clears it
        /// only when no other HOB 16 device remains.
        /// </summary>
        private bool hasRecoveryDevice;
        /// <summary>
        /// True while Transfer runs. CheckRecoveryDevice does nothing while it is set.
        /// </summary>
        private bool transferring;
        /// <summary>
        /// Devices flagged by OnBackupDeviceSync. The next LoadData with one of them as source
        /// forces a reload and removes it from the list, so each flag causes exactly one forced
        /// reload.
        /// </summary>
        private List<YMP> pendingRefreshDevices = new List<YMP>();

		/// <summary>
		/// DoInit must run before anything else, because many methods dereference the monitor, the
		/// data manager or the views it creates.
		/// </summary>
		public Controller()
        {
            alldevicecount = 0;
            Console.WriteLine("start controller");
			DoInit ();
		}

        /// <summary>
        /// Lock-free accessors. Each one reads the current delegate, builds the combined or reduced
        /// delegate, and publishes it with CompareExchange only if WipeEH still holds the delegate
        /// it read. If another thread changed WipeEH in between, the loop retries with the fresh
        /// value, so no concurrent add or remove is lost.
        /// </summary>
        public event EventHandler WipeHandler
        {
            add {    while (true)
                    {
                        EventHandler eventHandler = WipeEH;
                        EventHandler eventHandler2 = (EventHandler)Delegate.Combine(eventHandler, value);
                        if (System.Threading.Interlocked.CompareExchange<EventHandler>(ref WipeEH, eventHandler2, eventHandler) == eventHandler)
                        {
                            return;
                        }
                    } }
            remove{while (true)
                    {
                        EventHandler eventHandler = this.WipeEH;
                        // Delegate.Remove drops the last matching occurrence of value. Removing a
                        // handler that was never added leaves the list unchanged, and the exchange
                        // then succeeds at once.
                        EventHandler eventHandler2 = (EventHandler)Delegate.Remove(eventHandler, value);
                        if (System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.WipeEH, eventHandler2, eventHandler) == eventHandler)
                        {
                            return;
                        }
                    } }
        }

        /// <summary>
        /// RemoveEvent runs first, so the slot handlers are attached only once even if AddEvent is
        /// called again. Source and target events go to separate handler sets, and SwapSlots moves
        /// those sets when the slots change roles.
        /// </summary>
        private void AddEvent()
        {
            RemoveEvent();
            if (srcSlot != null)
            {
                srcSlot.WL += OnSourceSlotChanged;
                srcSlot.QL += OnSourceDeviceLoaded;
                srcSlot.BL += OnSourceDeviceRemoved;
            }
            if (dataManager != null)
            {
                dataManager.QL += OnDataChanged;
            }
            if (dstSlot != null)
            {
                dstSlot.WL += OnTargetSlotChanged;
                dstSlot.QL += OnTargetDeviceLoaded;
                dstSlot.BL += OnTargetDeviceRemoved;
            }
        }

        /// <summary>
        /// Null slots are skipped.
        /// </summary>
        private void RemoveEvent()
        {
            if (srcSlot != null)
            {
                srcSlot.WL -= OnSourceSlotChanged;
                srcSlot.QL -= OnSourceDeviceLoaded;
                srcSlot.BL -= OnSourceDeviceRemoved;
            }
            if (dstSlot != null)
            {
                dstSlot.WL -= OnTargetSlotChanged;
                dstSlot.QL -= OnTargetDeviceLoaded;
                dstSlot.BL -= OnTargetDeviceRemoved;
            }
        }

        /// <summary>
        /// Creates the views, data manager and monitor, then registers this controller with the
        /// monitor through VL. The views get their sides: DZP.I for the source and DZP.Z for the
        /// target, the same pairing that SwapSlots and ShowSlotDetail use.
        /// </summary>
        private void DoInit()
        {
            srcSlotView = new SZP();
            dstSlotView = new SZP();
            dataManager = new XGP();
            monitor = new KZP();
            monitor.VL = this;
            srcSlotView.ae = DZP.I;
            dstSlotView.ae = DZP.Z;
        }

        /// <summary>
        /// Maps QGN values 0 to 5 onto CZP.I, Z, DL, LL, QL and BL, in that order. Any other value,
        /// negatives included, falls back to CZP.I. Example: option 3 gives CZP.LL, and option 9
        /// gives CZP.I.
        /// </summary>
        public CZP ToServiceMode(QGN option)
        {
            CZP serviceMode = CZP.I;
            if (option == (QGN)0)
            {
                serviceMode = CZP.I;
            }
            else if (option == (QGN)1)
            {
                serviceMode = CZP.Z;
            }
            else if (option == (QGN)2)
            {
                serviceMode = CZP.DL;
            }
            else if (option == (QGN)3)
            {
                serviceMode = CZP.LL;
            }
            else if (option == (QGN)4)
            {
                serviceMode = CZP.QL;
            }
            else if (option == (QGN)5)
            {
                serviceMode = CZP.BL;
            }
            else
            {
                serviceMode = CZP.I;
            }
            return serviceMode;
        }

        /// <summary>
        /// Only records the mode on the monitor. StartServiceMode is the call that passes a mode to
        /// the monitor's OL.
        /// </summary>
        public void SetServiceMode(QGN option)
        {
            monitor.VL = ToServiceMode(option);
        }

        public void StartServiceMode(QGN option)
        {
            CZP serviceMode = ToServiceMode(option);
            monitor.OL(serviceMode);
        }

        /// <summary>
        /// Clears all loaded data, with all set to true, before the monitor switches accounts, so
        /// items from the previous account do not remain. The transfer button is then re-evaluated.
        /// Unlike most service calls, this one does not check mode.
        /// </summary>
        public void SelectAccount(NSDictionary info)
        {
            ClearData(true);
            monitor.VL(info);
            UpdateTransferButton();
        }

        /// <summary>
        /// Ignored unless mode is 1. The NSStrings are converted to .NET strings before they reach
        /// the monitor.
        /// </summary>
        public void Login(NSString user, NSString password)
        {
            if (mode == (WGN)1)
            {
                string userName = user != null ? user.ToString() : null;
                monitor.VL(userName, user != null ? password.ToString() : null);
            }
        }

        public void Logout()
        {
            if (mode == (WGN)1)
            {
                monitor.OL();
            }
        }

        /// <summary>
        /// Like the other Submit calls below, this passes the dictionary unchanged to a monitor
        /// method and does nothing outside mode 1.
        /// </summary>
        public void SubmitServiceRequest(NSDictionary info)
        {
            if (mode == (WGN)1)
            {
                monitor.OL(info);
            }
        }

        public void SubmitServiceSelection(NSDictionary info)
        {
            if (mode == (WGN)1)
            {
                monitor.PL(info);
            }
        }

        public void SubmitServiceVerification(NSDictionary info)
        {
            if (mode == (WGN)1)
            {
                monitor.SL(info);
            }
        }

        public void SubmitServiceOption(NSDictionary info)
        {
            if (mode == (WGN)1)
            {
                monitor.XL(info);
            }
        }

        /// <summary>
        /// In mode 1, clears all loaded data before the monitor switches to the chosen backup, then
        /// re-evaluates the transfer button.
        /// </summary>
        public void SelectServiceBackup(NSDictionary info)
        {
            if (mode == (WGN)1)
            {
                ClearData(true);
                monitor.NL(info);
                UpdateTransferButton();
            }
        }

        /// <summary>
        /// Outside mode 1 this returns an empty array, not null.
        /// </summary>
        public NSArray GetServiceItems()
        {
            if (mode == (WGN)1)
            {
                return monitor.VL();
            }
            return new NSArray();
        }

        /// <summary>
        /// Always false outside mode 1.
        /// </summary>
        public bool IsServiceReady()
        {
            if (mode == (WGN)1)
            {
                return monitor.om();
            }
            return false;
        }

        public void RefreshService()
        {
            if (mode == (WGN)1)
            {
                monitor.PL();
            }
        }

        /// <summary>
        /// Posts the monitor's state report to the main thread with BeginInvokeOnMainThread, so
        /// this returns before the view updates. The next four callbacks follow the same pattern.
        /// </summary>
        public void NL(KZP sender, VGN state)
        {
            BeginInvokeOnMainThread(delegate
            {
                mainViewCtr.OW(state);
            });
        }

        /// <summary>
        /// current and total are cast to int in an unchecked context, so values beyond the int
        /// range wrap. Example: 3,000,000,000 becomes -1,294,967,296.
        /// </summary>
        public void JL(KZP sender, long current, long total)
        {
            BeginInvokeOnMainThread(delegate
            {
                mainViewCtr.BW((int)current, (int)total);
            });
        }

        public void IL(KZP sender, OGN state)
        {
            BeginInvokeOnMainThread(delegate
            {
                mainViewCtr.VW(state);
            });
        }

        public void AL(KZP sender, PGN state, NSArray items)
        {
            BeginInvokeOnMainThread(delegate
            {
                mainViewCtr.TW(state, items);
            });
        }

        public void TL(KZP sender, bool value)
        {
            BeginInvokeOnMainThread(delegate
            {
                mainViewCtr.FL(value);
            });
        }

        /// <summary>
        /// Returns a non-empty name only in mode 2 with a target device present, and the name comes
        /// from the OZW.Z account data rather than from the device. Every other case gets an empty
        /// NSString, never null.
        /// </summary>
        public NSString GetBackupAccountName()
        {
            if (mode == (WGN)2)
            {
                if (dstSlot.LL != null)
                {
                    return new NSString(OZW.Z.DL.DL);
                }
            }
            return new NSString(string.Empty);
        }

        /// <summary>
        /// In mode 1 the password goes to the monitor. In modes 0 and 2 it is transformed by JQI.I
        /// and stored on the source device, which must be an MQI. The data is then cleared and
        /// reloaded with force, so it is read again with the new password. A null password is
        /// ignored in those modes, and other modes do nothing.
        /// </summary>
        public void SetBackupPassword(NSString password)
        {
            if (mode == (WGN)1)
            {
                monitor.VL(password != null ? password.ToString() : null);
                UpdateTransferButton();
            }
            else if (mode == (WGN)0 || mode == (WGN)2)
            {
                if (password != null)
                {
                    string value = JQI.I((string)password);
                    MQI device = (MQI)srcSlot.LL;
                    device.TW = value;
                    ClearData(true);
                    LoadData(true);
                    UpdateTransferButton();
                }
            }
        }

        /// <summary>
        /// This call and StopServiceSession do not check mode.
        /// </summary>
        public void SendServiceCode(string first, string second, string third)
        {
            monitor.OL(first, second, third);
        }

        public void StopServiceSession()
        {
            monitor.SL();
        }

        /// <summary>
        /// Handles the target first, then the source. A device whose VW has both SQ and XQ at 6
        /// gets a QW call with LDB 1, and VB is called on the result before the next slot is
        /// handled.
        /// </summary>
        public void SaveBackupDevices()
        {
            YMP device = dstSlot.LL;
            if (device != null)
            {
                if (device.VW.SQ == (YUQ)6 && device.VW.XQ == (EUQ)6)
                {
                    device.VW.QW((LDB)1, (WMM.Device.SyncCompletedHandler)null, null).VB();
                }
            }
            device = srcSlot.LL;
            if (device != null)
            {
                if (device.VW.SQ == (YUQ)6 && device.VW.XQ == (EUQ)6)
                {
                    device.VW.QW((LDB)1, (WMM.Device.SyncCompletedHandler)null, null).VB();
                }
            }
        }

        public void ShowActiveSlot()
        {
            if (dstSlotView.aj)
            {
                dstSlotView.IL();
            }
            else
            {
                srcSlotView.IL();
            }
        }

        /// <summary>
        /// Finds the connected device whose DB.NL equals the info value stored under JKP.I(7995),
        /// the same key GetSelectableDevices uses for DB.NL. Side 0 fills the source in modes 0, 2
        /// and 3, and mode 2 also derives the target from that device through YRL.I; other modes
        /// only log. Any other side fills the target in modes 0 and 1. A source change clears the
        /// old data before the slot changes, while a target change only reloads.
        /// </summary>
        public void SelectDevice(NSDictionary info, TZN side)
        {
            YMP[] devices = ASB.I.I();
            foreach (YMP device in devices)
            {
                NSString key = new NSString(JKP.I(7995));
                // info must hold a value under this key, because ToString is called on it for
                // every device.
                if (device.VW.DB.NL == info.ObjectForKey(key).ToString())
                {
                    if (side == (TZN)0)
                    {
                        if (mode == (WGN)0 || mode == (WGN)2)
                        {
                            ClearData(false);
                            if (mode == (WGN)2)
                            {
                                dstSlot.LL = YRL.I(device);
                            }
                            srcSlot.LL = device;
                            LoadData(false);
                            OnSlotsChanged(dstSlot.LL, srcSlot.LL);
                        }
                        else if (mode == (WGN)3)
                        {
                            ClearData(false);
                            srcSlot.LL = device;
                            LoadData(false);
                            OnSlotsChanged(dstSlot.LL, srcSlot.LL);
                        }
                        else
                        {
                            Console.WriteLine(JKP.I(8000));
                        }
                    }
                    else if (mode == (WGN)0 || mode == (WGN)1)
                    {
                        dstSlot.LL = device;
                        LoadData(false);
                        OnSlotsChanged(device, srcSlot.LL);
                    }
                    else
                    {
                        Console.WriteLine(JKP.I(8039));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the list the selection UI offers: one dictionary per device, with its display
        /// name under JKP.I(8074) and its DB.NL under JKP.I(7995). HOB 16 devices are never
        /// offered, and HOB 8 devices are hidden in mode 3. Slot devices are hidden by mode: both
        /// slots in mode 0, the source in modes 2 and 3, and the target in mode 1. Mode -1 returns
        /// null.
        /// </summary>
        public NSArray GetSelectableDevices()
        {
            if ((int)mode != -1)
            {
                YMP[] devices = ASB.I.I();
                NSMutableArray list = new NSMutableArray();
                foreach (YMP device in devices)
                {
                    if (device.AW.PH == (HOB)16)
                        continue;

                    if (mode == (WGN)3 && device.AW.PH == (HOB)8)
                        continue;

                    if (mode == (WGN)0)
                    {
                        if (srcSlot.LL == device || dstSlot.LL == device)
                            continue;
                    }
                    else if (mode == (WGN)2 || mode == (WGN)3)
                    {
                        if (srcSlot.LL == device)
                            continue;
                    }
                    else if (mode == (WGN)1 && dstSlot.LL == device)
                    {
                        continue;
                    }

                    object[] values = new object[] { device.AW.DisplayName, device.VW.DB.NL };
                    object[] keys = new object[] { JKP.I(8074), JKP.I(7995) };
                    list.Add(NSDictionary.FromObjectsAndKeys(values, keys));
                }
                return list;
            }
            return null;
        }

        public void OpenServiceFile(NSString path)
        {
            monitor.PL((string)path);
        }

        public void ImportServiceData(NSDictionary info)
        {
            monitor.IL(info);
            UpdateTransferButton();
        }

        public void SelectServiceItems(NSArray items)
        {
            monitor.OL(items);
        }

        /// <summary>
        /// The recovery check is handed to the main thread, so the connect notification returns at
        /// once.
        /// </summary>
        private void OnRecoveryDeviceConnected(DPB device)
        {
            if (device != null)
            {
                // Only HOB 16 devices trigger the check. CheckRecoveryDevice rescans all devices
                // instead of using this one.
                if (((TOB)device).PH == (HOB)16)
                {
                    BeginInvokeOnMainThread(delegate
                    {
                        CheckRecoveryDevice(null);
                    });
                }
            }
        }

        private void OnRecoveryDeviceRemoved(DPB device)
        {
            if (device != null)
            {
                if (((TOB)device).PH == (HOB)16)
                {
                    // The latch clears only when no other HOB 16 device remains. Unplugging one of
                    // two such devices keeps it set, so no new prompt appears.
                    if (!HasOtherRecoveryDevice(device))
                    {
                        hasRecoveryDevice = false;
                    }
                }
            }
        }

        /// <summary>
        /// Prompts the view with RQ at most once while hasRecoveryDevice stays set. It acts only in
        /// mode 0 and never during a transfer.
        /// </summary>
        private void CheckRecoveryDevice(object state)
        {
            if (mode == (WGN)0)
            {
                if (!transferring && !hasRecoveryDevice)
                {
                    if (HasOtherRecoveryDevice(null))
                    {
                        hasRecoveryDevice = true;
                        if (mainViewCtr != null)
                        {
                            mainViewCtr.RQ();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans SSB.I for a HOB 16 device other than except, compared by reference. Passing null
        /// checks every device.
        /// </summary>
        private bool HasOtherRecoveryDevice(DPB except)
        {
            bool found = false;
            foreach (DPB device in SSB.I)
            {
                if (device != except)
                {
                    if (((TOB)device).PH == (HOB)16)
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Devices already in either slot are ignored. Slot assignment for new devices is handed to
        /// the main thread.
        /// </summary>
        private void OnDeviceConnected(YMP device)
        {
            Console.WriteLine(string.Concat(JKP.I(8097), device.AW.SerialNumber));
            if (device != dstSlot.LL)
            {
                if (device != srcSlot.LL)
                {
                    BeginInvokeOnMainThread(delegate
                    {
                        AddDevice(device);
                    });
                }
            }
        }

        /// <summary>
        /// Removal is always posted to the main thread. RemoveDevice then decides whether the
        /// device was in a slot.
        /// </summary>
        private void OnDeviceDisconnected(YMP device)
        {
            Console.WriteLine(JKP.I(8138));
            BeginInvokeOnMainThread(delegate
            {
                RemoveDevice(device);
            });
        }

        /// <summary>
        /// Runs on the main thread. Any exception is swallowed, so a failure here leaves the slots
        /// unchanged and shows no error.
        /// </summary>
        private void AddDevice(object state)
        {
            // state must be a YMP. OnDeviceConnected passes the device it received.
            YMP device = (YMP)state;
            // A HOB 16 device never enters a slot; the view is only prompted with RQ.
            if (device.AW.PH == (HOB)16)
            {
                if (mainViewCtr != null)
                {
                    mainViewCtr.RQ();
                }
            }
            else if (device != dstSlot.LL)
            {
                if (device != srcSlot.LL)
                {
                    try
                    {
                        Console.WriteLine(string.Concat(JKP.I(8175), device.AW.SerialNumber));
                        // Placement by mode. Mode 0 fills the target first and then the source.
                        // Mode 2 fills the source and derives the target through YRL.I. Mode 1
                        // fills only the target, and mode 3 fills only the source. A device that
                        // arrives when its slots are full stays unassigned but is still counted.
                        if (mode == (WGN)0)
                        {
                            if (dstSlot.LL == null)
                            {
                                dstSlot.LL = device;
                            }
                            else if (srcSlot.LL == null)
                            {
                                srcSlot.LL = device;
                            }
                        }
                        else if (mode == (WGN)2)
                        {
                            if (srcSlot.LL == null)
                            {
                                srcSlot.LL = device;
                                dstSlot.LL = YRL.I(device);
                            }
                        }
                        else if (mode == (WGN)1)
                        {
                            if (dstSlot.LL == null)
                            {
                                dstSlot.LL = device;
                            }
                        }
                        else if (mode == (WGN)3)
                        {
                            // In mode 3, HOB 8 devices are never placed.
                            if (device.AW.PH != (HOB)8)
                            {
                                // During a running wipe, a HOB 2 device whose DB.PY matches the
                                // source's, ignoring case, replaces the source and the wipe
                                // controller is re-bound to it with level 1. Any other device is
                                // ignored while the wipe runs. The early return skips the count
                                // update.
                                if (wipeController != null && wipeController.pe())
                                {
                                    if (srcSlot.LL != null && device.AW.PH == (HOB)2)
                                    {
                                        ESP.I(device);
                                        ((HIN)device.AW).I((WMM.Device.SyncCompletedHandler)null, null).VB();
                                        if (device.VW.DB.PY.ToLower() == srcSlot.LL.VW.DB.PY.ToLower())
                                        {
                                            srcSlot.LL = device;
                                            wipeController.I(device, mainViewCtr, (WMM.Device.WipeLevel)1);
                                            wipeController.DL(this, EventArgs.Empty);
                                        }
                                    }
                                    return;
                                }
                                if (srcSlot.LL == null)
                                {
                                    srcSlot.LL = device;
                                }
                            }
                        }

                        // Example: three devices in ASB.I, one of them HOB 16, give a count of 2.
                        // In mode 3 a further HOB 8 device brings it to 1. The view gets the count
                        // and whether it is above zero.
                        alldevicecount = ASB.I.Count;
                        foreach (YMP item in ASB.I)
                        {
                            if (item.AW.PH == (HOB)16)
                            {
                                alldevicecount--;
                                Console.WriteLine(JKP.I(8220));
                            }
                        }
                        Console.WriteLine(JKP.I(8303), alldevicecount);
                        if (mainViewCtr != null)
                        {
                            if (mode == (WGN)3)
                            {
                                foreach (YMP item in ASB.I)
                                {
                                    if (item.AW.PH == (HOB)8)
                                    {
                                        alldevicecount--;
                                        Console.WriteLine(JKP.I(8370));
                                    }
                                }
                            }
                            mainViewCtr.OL(alldevicecount);
                            mainViewCtr.VL(alldevicecount > 0);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the main thread. While a wipe is in progress on a HOB 2 source the removal is
        /// ignored, because that device is expected to reconnect during the wipe.
        /// </summary>
        private void RemoveDevice(object state)
        {
            YMP device = (YMP)state;
            Console.WriteLine(JKP.I(8473));
            try
            {
                // Errors while checking the wipe state are swallowed, so the removal still goes
                // ahead.
                if (srcSlot != null && srcSlot.LL != null)
                {
                    if (srcSlot.LL.AW.PH == (HOB)2 && wipeController != null)
                    {
                        if (wipeController.pe())
                        {
                            return;
                        }
                    }
                }
            }
            catch
            {
            }
            try
            {
                // Only one slot is cleared per call, source checked first, and the matching data
                // manager side is dropped with it. Losing the target also switches off clearing
                // before copy and updates the view's toggle.
                if (srcSlot.LL == device)
                {
                    srcSlot.LL = null;
                    dataManager.I = null;
                }
                else if (dstSlot.LL == device)
                {
                    dstSlot.LL = null;
                    dataManager.Z = null;
                    clearBeforeCopy = false;
                    mainViewCtr.BL(false);
                }
                // AssignDevices recomputes the count without HOB 16 devices and may refill the
                // emptied slot from the remaining devices, so it has to run after the slot is
                // cleared.
                alldevicecount = ASB.I.Count;
                AssignDevices();
                if (wipeController != null)
                {
                    wipeController.Z();
                }
                Console.WriteLine(JKP.I(8514), alldevicecount);
                if (mainViewCtr != null)
                {
                    mainViewCtr.OL(alldevicecount);
                    mainViewCtr.VL(alldevicecount > 0);
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnSlotsChanged(YMP target, YMP source)
        {
        }

        /// <summary>
        /// Fills empty slots from the connected devices. Each HOB 16 device prompts the view with
        /// RQ and is left out of both the candidates and the count sent to the view. Placement then
        /// follows mode. tooMany, meaning more than two candidates, only adds a log entry for mode
        /// 0 devices that fit no slot.
        /// </summary>
        public void AssignDevices()
        {
            YMP[] devices = ASB.I.I();
            List<YMP> candidates = new List<YMP>();
            foreach (YMP device in devices)
            {
                if (device.AW.PH != (HOB)16)
                {
                    candidates.Add(device);
                }
                else if (mainViewCtr != null)
                {
                    mainViewCtr.RQ();
                }
            }
            YMP[] available = candidates.ToArray();
            bool tooMany = available.Length > 2;

            alldevicecount = ASB.I.Count;
            foreach (YMP device in ASB.I)
            {
                if (device.AW.PH == (HOB)16)
                {
                    alldevicecount--;
                    Console.WriteLine(JKP.I(8220));
                }
            }
            if (mainViewCtr != null)
            {
                mainViewCtr.OL(alldevicecount);
                mainViewCtr.VL(alldevicecount > 0);
            }

            foreach (YMP device in available)
            {
                if (mode == (WGN)0)
                {
                    // Mode 0 skips HOB 0 devices. The target is tried first when dstSlot.DL is 0,
                    // but a HOB 4 device is kept out of the target while the source is empty.
                    // Example: with both slots empty and both DL values 0, a HOB 4 and a HOB 2
                    // device end with the HOB 4 device in the source and the HOB 2 device in the
                    // target, whichever comes first.
                    if (device.AW.PH != (HOB)0)
                    {
                        if ((int)dstSlot.DL == 0)
                        {
                            bool skip = srcSlot.LL == null && device.AW.PH == (HOB)4;
                            if (!skip)
                            {
                                if (srcSlot.LL != device && dstSlot.LL == null)
                                {
                                    dstSlot.LL = device;
                                    continue;
                                }
                            }
                        }
                        if ((int)srcSlot.DL == 0)
                        {
                            if (dstSlot.LL != device && srcSlot.LL == null)
                            {
                                srcSlot.LL = device;
                                continue;
                            }
                        }
                        if (tooMany)
                        {
                            OEP.Z(JKP.I(8577), string.Concat(device.AW.Manufacturer, JKP.I(3693), device.AW.Model));
                        }
                    }
                }
                else if (mode == (WGN)2)
                {
                    // Mode 2 uses only the first candidate. It becomes the source, the target is
                    // derived from it with YRL.I and marked MZP.DL, and the loop stops.
                    if ((int)srcSlot.DL == 0 && srcSlot.LL == null)
                    {
                        srcSlot.LL = device;
                        OnSlotsChanged(dstSlot.LL, srcSlot.LL);
                        if (srcSlot.LL != null)
                        {
                            dstSlot.LL = YRL.I(srcSlot.LL);
                            dstSlot.DL = MZP.DL;
                        }
                        break;
                    }
                }
                else if (mode == (WGN)1)
                {
                    // Mode 1: the first candidate fills an empty target, and the loop stops.
                    if ((int)dstSlot.DL == 0 && dstSlot.LL == null)
                    {
                        dstSlot.LL = device;
                        OnSlotsChanged(device, srcSlot.LL);
                        break;
                    }
                }
                else if (mode == (WGN)3)
                {
                    // Mode 3 passes over HOB 8 devices. If pendingSource is set, it takes the
                    // source in place of the device being examined and is consumed.
                    if (device.AW.PH != (HOB)8)
                    {
                        if (pendingSource != null)
                        {
                            srcSlot.LL = pendingSource;
                            pendingSource = null;
                            break;
                        }
                        if ((int)srcSlot.DL == 0 && srcSlot.LL == null)
                        {
                            srcSlot.LL = device;
                            OnSlotsChanged(dstSlot.LL, srcSlot.LL);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the current slot devices into the data manager and asks it to load for the
        /// target. force is switched on when OnBackupDeviceSync flagged the source, and the flag is
        /// removed so later loads are not forced again.
        /// </summary>
        private void LoadData(bool force)
        {
            if (pendingRefreshDevices.Contains(srcSlot.LL))
            {
                force = true;
                pendingRefreshDevices.Remove(srcSlot.LL);
            }
            if (dataManager != null)
            {
                dataManager.I = srcSlot.LL;
                dataManager.Z = dstSlot.LL;
                dataManager.VL(dstSlot.LL, force);
            }
        }

        /// <summary>
        /// Reloads only the target side through XL and leaves the data manager's device assignments
        /// as they are.
        /// </summary>
        private void ReloadTargetData(bool force)
        {
            if (dataManager != null)
            {
                dataManager.XL(dstSlot.LL, force);
            }
        }

        /// <summary>
        /// Points the data manager at the current slot devices only for the BL call, then detaches
        /// them. After ClearData it holds no devices until LoadData assigns them again. The JKN.I
        /// call with MKN 16 follows every clear.
        /// </summary>
        private void ClearData(bool all)
        {
            if (dataManager != null)
            {
                dataManager.I = srcSlot.LL;
                dataManager.Z = dstSlot.LL;
                dataManager.BL(all);
                dataManager.I = null;
                dataManager.Z = null;
                JKN.I(JKP.I(8600), (MKN)16);
            }
        }

        /// <summary>
        /// Enabled only when all three hold: dataManager.DL is true, each slot's DL is MZP.DL or
        /// MZP.WL, and dataManager.LL is true. Example: source MZP.WL, target MZP.DL and DL true,
        /// but LL false, leaves the button disabled. The result reaches the view only if
        /// mainViewCtr exists.
        /// </summary>
        private void UpdateTransferButton()
        {
            bool enabled = false;
            if (dataManager.DL && (srcSlot.DL == MZP.DL || srcSlot.DL == MZP.WL))
            {
                enabled = dstSlot.DL == MZP.DL || dstSlot.DL == MZP.WL;
            }
            if (enabled)
            {
                enabled &= dataManager.LL;
            }
            if (mainViewCtr != null)
            {
                mainViewCtr.AL(enabled);
            }
        }

        /// <summary>
        /// Clears data only when the source became empty. A newly loaded source device is handled
        /// by the QL handler.
        /// </summary>
        private void OnSourceSlotChanged(object sender, EventArgs e)
        {
            if (srcSlot.LL == null)
            {
                ClearData(false);
            }
        }

        /// <summary>
        /// The refresh runs synchronously on the main thread before the mode 3 steps. In mode 3
        /// RefreshSourceData skips loading; instead the button is enabled and the source's QW data
        /// is synced, with OnSourceSyncCompleted reporting the size.
        /// </summary>
        private void OnSourceDeviceLoaded(object sender, EventArgs e)
        {
            InvokeOnMainThread(new NSAction(RefreshSourceData));
            if (mode == (WGN)3)
            {
                if (srcSlot.LL != null)
                {
                    OnSlotsChanged(dstSlot.LL, srcSlot.LL);
                    mainViewCtr.AL(true);
                    ((HIN)srcSlot.LL.QW).I(new WMM.Device.SyncCompletedHandler(OnSourceSyncCompleted), null);
                }
            }
        }

        /// <summary>
        /// The reported size is QA.I. For HOB 1 devices with a version below 4.4, BA.I is added when
        /// BA exists. Example: 4.3 and 3.5 add it, while 4.4 and 5.0 do not. Failures are swallowed.
        /// </summary>
        private void OnSourceSyncCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            try
            {
                if (mode == (WGN)3)
                {
                    if (srcSlot.LL != null)
                    {
                        MTP data = srcSlot.LL.QW;
                        long size = data.QA.I;
                        if (srcSlot.LL.AW.PH == (HOB)1)
                        {
                            if (srcSlot.LL.AW.VH.Major < 4 || (srcSlot.LL.AW.VH.Major == 4 && srcSlot.LL.AW.VH.Minor < 4))
                            {
                                size += data.BA != null ? data.BA.I : 0L;
                            }
                        }
                        // TZN 0 is the side that SelectDevice and GetSlotPlatform treat as the
                        // source.
                        mainViewCtr.JL((TZN)0, size);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The reset is posted with BeginInvokeOnMainThread and is not waited for. In mode 3 the
        /// button is also turned off while a source device is still set.
        /// </summary>
        private void OnSourceDeviceRemoved(object sender, EventArgs e)
        {
            BeginInvokeOnMainThread(new NSAction(ResetSourceData));
            if (mode == (WGN)3)
            {
                if (srcSlot.LL != null)
                {
                    mainViewCtr.AL(false);
                }
            }
        }

        private void OnTargetDeviceLoaded(object sender, EventArgs e)
        {
            Console.WriteLine(JKP.I(8639));
            InvokeOnMainThread(new NSAction(RefreshTargetData));
        }

        /// <summary>
        /// In mode 2 the target is always derived from the source. When it goes away it is rebuilt
        /// from the current source with YRL.I, or set to null if there is no source. This step runs
        /// on the calling thread after the main-thread button update returns.
        /// </summary>
        private void OnTargetDeviceRemoved(object sender, EventArgs e)
        {
            InvokeOnMainThread(new NSAction(TargetRemovedOnMain));
            if (mode == (WGN)2)
            {
                if (srcSlot.LL != null)
                {
                    dstSlot.LL = YRL.I(srcSlot.LL);
                }
                else
                {
                    dstSlot.LL = null;
                }
            }
        }

        private void OnTargetSlotChanged(object sender, EventArgs e)
        {
            InvokeOnMainThread(new NSAction(TargetChangedOnMain));
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            InvokeOnMainThread(new NSAction(DataChangedOnMain));
        }

        /// <summary>
        /// Runs on the main thread. The slot objects are swapped, and each one's handlers are moved
        /// to the role it now plays, so source events keep reaching the source handlers. The views
        /// then get their new sides, and the data is reloaded for the new direction. Clearing the
        /// target before copying is reset, because it applied to the old target.
        /// </summary>
        private void SwapSlots(object state)
        {
            Console.WriteLine(JKP.I(8676));
            RZP oldSource = srcSlot;
            RZP oldTarget = dstSlot;
            srcSlot = oldTarget;
            dstSlot = oldSource;
            oldSource.WL -= OnSourceSlotChanged;
            oldSource.QL -= OnSourceDeviceLoaded;
            oldSource.BL -= OnSourceDeviceRemoved;
            srcSlot.WL += OnSourceSlotChanged;
            srcSlot.QL += OnSourceDeviceLoaded;
            srcSlot.BL += OnSourceDeviceRemoved;
            oldTarget.WL -= OnTargetSlotChanged;
            oldTarget.QL -= OnTargetDeviceLoaded;
            oldTarget.BL -= OnTargetDeviceRemoved;
            dstSlot.WL += OnTargetSlotChanged;
            dstSlot.QL += OnTargetDeviceLoaded;
            dstSlot.BL += OnTargetDeviceRemoved;
            // The slot models are cast to SZP here, so both must be SZP instances.
            SZP sourceView = (SZP)srcSlot;
            SZP targetView = (SZP)dstSlot;
            sourceView.ae = DZP.I;
            targetView.ae = DZP.Z;
            sourceView.OL();
            targetView.OL();
            // ClearData and LoadData run after the exchange, so they see the devices in their new
            // roles.
            ClearData(false);
            LoadData(false);
            UpdateTransferButton();
            clearBeforeCopy = false;
            mainViewCtr.BL(clearBeforeCopy);
        }

        /// <summary>
        /// Turning the option on asks for confirmation only when data types are selected. The alert
        /// lists those types with the target's name, and only button 1 turns the option on. With no
        /// types selected it is turned on without asking, and turning it off never asks. The view's
        /// toggle always gets the final value, so a declined alert switches it back off.
        /// </summary>
        public void SetClearBeforeCopy(bool clear)
        {
            bool result = false;
            if (clear)
            {
                NSArray types = GetSelectedDataTypes();
                if (types.Count > 0)
                {
                    // A target device must be present here, because its display name is read
                    // without a check.
                    string targetName = dstSlot.LL.AW.DisplayName;
                    NSAlert alert = mainViewCtr.TL(types, targetName);
                    int button = alert.RunSheetModal(mainViewCtr.ConnectWindow);
                    if (button == 1)
                    {
                        result = true;
                    }
                }
                else
                {
                    result = clear;
                }
            }
            clearBeforeCopy = result;
            mainViewCtr.BL(result);
        }

        /// <summary>
        /// The swap is posted to the main thread, so the click handler returns before the slots
        /// change.
        /// </summary>
        public void OnSwapClicked(object sender, EventArgs e)
        {
            BeginInvokeOnMainThread(delegate
            {
                SwapSlots(null);
            });
        }

        /// <summary>
        /// DZP.Z selects the target slot's view. Any other value, DZP.I included, selects the
        /// source slot's view.
        /// </summary>
        public void ShowSlotDetail(DZP side)
        {
            if (side == DZP.Z)
            {
                SZP view = (SZP)dstSlot;
                view.JL();
            }
            else
            {
                SZP view = (SZP)srcSlot;
                view.JL();
            }
        }

        public void HideSlotDetail(DZP side)
        {
            if (side == DZP.Z)
            {
                SZP view = (SZP)dstSlot;
                view.HL();
            }
            else
            {
                SZP view = (SZP)srcSlot;
                view.HL();
            }
        }

        /// <summary>
        /// Selection changes are ignored while the source slot is empty.
        /// </summary>
        public void SetDataTypeSelected(HZN type, bool selected)
        {
            if (srcSlot != null)
            {
                if (srcSlot.LL != null)
                {
                    dataManager.SL(type, selected);
                    UpdateTransferButton();
                }
            }
        }

        /// <summary>
        /// HOB 2 maps to CZN 1 and HOB 1 maps to CZN 2. Any other type, an empty slot, or a side
        /// other than 0 or 1 gives CZN 0. Side 1 reads the target and returns at once; side 0 reads
        /// the source.
        /// </summary>
        public CZN GetSlotPlatform(TZN side)
        {
            CZN platform = (CZN)0;
            if (side == (TZN)1 && dstSlot.LL != null && dstSlot.LL.AW != null)
            {
                if (dstSlot.LL.AW.PH == (HOB)2)
                {
                    platform = (CZN)1;
                }
                else if (dstSlot.LL.AW.PH == (HOB)1)
                {
                    platform = (CZN)2;
                }
                return platform;
            }
            if (side == (TZN)0)
            {
                if (srcSlot.LL != null && srcSlot.LL.AW != null)
                {
                    if (srcSlot.LL.AW.PH == (HOB)2)
                    {
                        platform = (CZN)1;
                    }
                    else if (srcSlot.LL.AW.PH == (HOB)1)
                    {
                        platform = (CZN)2;
                    }
                }
            }
            return platform;
        }

        /// <summary>
        /// Forces a reload, which also removes any pending refresh flag for the source.
        /// </summary>
        public void ReloadSourceData()
        {
            if (srcSlot.LL != null)
            {
                LoadData(true);
            }
        }

        /// <summary>
        /// reset set to true drops clearBeforeCopy from the options. Transfer passes canTransfer
        /// here, so whenever canTransfer is true the task receives OL false, whatever the toggle
        /// says.
        /// </summary>
        private NZP GetTransferOptions(bool reset)
        {
            NZP options = dataManager.PL();
            options.OL = reset ? false : clearBeforeCopy;
            return options;
        }

        /// <summary>
        /// An empty slot leaves its name empty. Returns the sheet's button value, and Transfer goes
        /// ahead only on 1.
        /// </summary>
        private int ConfirmClearTarget()
        {
            string copytofile = string.Empty;
            string copyfrmfile = string.Empty;

            if (dstSlot.LL != null)
            {
                copytofile = dstSlot.LL.AW.DisplayName;
            }
            if (srcSlot.LL != null)
            {
                copyfrmfile = srcSlot.LL.AW.DisplayName;
            }

            NSAlert alert = mainViewCtr.EL(copyfrmfile, copytofile);
            return alert.RunSheetModal(mainViewCtr.ConnectWindow);
        }

        /// <summary>
        /// Uses the IMEI, falling back to DB.PY when the IMEI is null or empty. Returns null when
        /// both are empty.
        /// </summary>
        public NSString GetDeviceId(YMP device)
        {
            string id = device.AW.IMEI;
            if (string.IsNullOrEmpty(id))
            {
                Console.WriteLine(JKP.I(8711));
                id = device.VW.DB.PY;
            }
            if (!string.IsNullOrEmpty(id))
            {
                Console.WriteLine(string.Concat(JKP.I(8766), id));
                return new NSString(id);
            }
            return null;
        }

        /// <summary>
        /// Splits the stored history on '|' into entries and each entry on ':', and returns the
        /// first part of each entry. Example: "A:2|B:1|" gives A and B, and the trailing empty
        /// entry is skipped. An empty history returns null, not an empty array.
        /// </summary>
        public NSArray GetTrialDeviceIds()
        {
            NSMutableArray ids = new NSMutableArray();
            string history = NEP.Z();
            if (string.IsNullOrEmpty(history))
            {
                return null;
            }
            string[] entries = history.Split('|');
            foreach (string entry in entries)
            {
                if (!string.IsNullOrEmpty(entry))
                {
                    string[] parts = entry.Split(':');
                    if (!string.IsNullOrEmpty(parts[0]))
                    {
                        ids.Add(new NSString(parts[0]));
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// Outside mode 2, and only when record is true, counts one more use for the target's IMEI.
        /// An empty IMEI stops here. With no history, a single entry with count 1 is stored.
        /// Otherwise every entry is rebuilt from its id, JKP.I(8877), its count and JKP.I(8880);
        /// the matching entry's count is incremented, and an IMEI not yet present is appended with
        /// count 1. Example: an entry whose count part is 2 is written back with 3.
        /// </summary>
        private void RecordTrialUse(bool record)
        {
            if (mode != (WGN)2)
            {
                if (record)
                {
                    YMP device = dstSlot.LL;
                    if (string.IsNullOrEmpty(device.AW.IMEI))
                    {
                        Console.WriteLine(string.Concat(JKP.I(8805), device.AW.IMEI));
                        return;
                    }
                    string history = NEP.Z();
                    if (string.IsNullOrEmpty(history))
                    {
                        Console.WriteLine(string.Concat(JKP.I(8848), device.AW.IMEI, JKP.I(8877), 1, JKP.I(8880)));
                        NEP.I(string.Concat(device.AW.IMEI, JKP.I(8877), 1, JKP.I(8880)));
                    }
                    else
                    {
                        string[] entries = history.Split('|');
                        StringBuilder builder = new StringBuilder();
                        bool found = false;
                        foreach (string entry in entries)
                        {
                            if (!string.IsNullOrEmpty(entry))
                            {
                                string[] parts = entry.Split(':');
                                if (parts[0] == device.AW.IMEI)
                                {
                                    // A count part that is not an integer makes int.Parse throw,
                                    // and an entry without ':' makes parts[1] throw
                                    // IndexOutOfRangeException.
                                    int count = int.Parse(parts[1]);
                                    count++;
                                    builder.Append(string.Concat(parts[0], JKP.I(8877), count, JKP.I(8880)));
                                    found = true;
                                }
                                else
                                {
                                    builder.Append(string.Concat(parts[0], JKP.I(8877), parts[1], JKP.I(8880)));
                                }
                            }
                        }
                        if (!found)
                        {
                            builder.Append(string.Concat(device.AW.IMEI, JKP.I(8877), 1, JKP.I(8880)));
                        }
                        Console.WriteLine(string.Concat(JKP.I(8883), builder.ToString()));
                        NEP.I(builder.ToString());
                    }
                }
            }
        }

        public void StartWipe(object sender, EventArgs e, int level)
        {
            CHP app = (CHP)NSApplication.SharedApplication.Delegate;
            int result = app.I((NSString)null);
            if (result == 1)
            {
                if (wipeController != null)
                {
                    wipeController.I();
                }
                wipeController = new CGP();
                wipeController.er = level;
                wipeController.I(srcSlot.LL, mainViewCtr, (WMM.Device.WipeLevel)1);
                wipeController.WL();
            }
        }

        /// <summary>
        /// Uses the same gate as StartWipe, and does nothing when no wipe controller exists.
        /// </summary>
        public void ContinueWipe(object sender, EventArgs e)
        {
            CHP app = (CHP)NSApplication.SharedApplication.Delegate;
            int result = app.I((NSString)null);
            if (result == 1 && wipeController != null)
            {
                wipeController.Z(this, EventArgs.Empty);
            }
        }

        public void CancelWipe(object sender, EventArgs e)
        {
            wipeController.LL();
        }

        /// <summary>
        /// Returns 1, after showing message 25 with the limit, only when all of these hold: a
        /// history exists, the source IMEI is non-empty and appears nowhere in the history text,
        /// and the history already has at least limit non-empty entries. Otherwise it returns 0.
        /// Example: with limit 3 and three entries for other IMEIs, a fourth device is blocked,
        /// while an IMEI already listed always passes. The lookup is a substring test on the whole
        /// string.
        /// </summary>
        public int CheckTrialDeviceLimit()
        {
            int limit = mainViewCtr.JQ();
            string history = NEP.Z();
            if (!string.IsNullOrEmpty(history))
            {
                if (!string.IsNullOrEmpty(srcSlot.LL.AW.IMEI))
                {
                    if (!history.Contains(srcSlot.LL.AW.IMEI))
                    {
                        string[] entries = history.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (entries.Length >= limit)
                        {
                            mainViewCtr.YL((FZN)25, limit.ToString());
                            return 1;
                        }
                        return 0;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs the whole transfer in one call: an account check in mode 2, logging, licence and
        /// trial checks, an optional trial sheet, the clear confirmation, the XYP task, and cleanup
        /// for targets whose VW.NQ is 6. transferring stays set for the whole call and is reset
        /// before each return.
        /// </summary>
        public void Transfer(object sender, EventArgs e)
        {
            transferring = true;
            if (mode == (WGN)2)
            {
                // In mode 2 a non-empty account name must pass XEP.Z, or the transfer stops before
                // anything is logged.
                string accountName = ((OZW)KEP.I).DL.DL;
                if (!string.IsNullOrEmpty(accountName))
                {
                    if (!XEP.Z(accountName))
                    {
                        transferring = false;
                        return;
                    }
                }
            }
            LogTransfer();
            bool licensed = true;
            bool canTransfer = true;
            int itemLimit = int.MaxValue;
            CHP app = (CHP)NSApplication.SharedApplication.Delegate;
            app.Z((LGN)1);
            app.I((LGN)1);
            int trialState = 1;
            licensed = app.I();
            // trialState stays 1 for targets whose NQ is 6. Only other targets are looked up by
            // their device id.
            if (dstSlot.LL != null && dstSlot.LL.VW.NQ != (GUQ)6)
            {
                trialState = app.I(GetDeviceId(dstSlot.LL));
            }
            // canTransfer starts true only for NQ 6 targets; for any other target it becomes true
            // only through the trial sheet below. This line requires a target device.
            canTransfer = dstSlot.LL.VW.NQ == (GUQ)6;
            // An unlicensed copy to a target whose NQ is not 6 shows the trial sheet, which lists
            // the first source items. itemLimit becomes the number of names listed, and that limit
            // is passed to the task. Example: limitItems true with 12 source items lists 5, so
            // itemLimit is 5; limitItems false lists none, so itemLimit is 0.
            if (!licensed && dstSlot.LL.VW.NQ != (GUQ)6)
            {
                bool limitItems = dataManager.WL;
                if (dstSlot.LL.AW != null)
                {
                    if (dstSlot.LL.AW.PH == (HOB)8)
                    {
                        limitItems = false;
                    }
                }
                NSArray items = GetItemNames(srcSlot.LL, limitItems);
                itemLimit = (int)items.Count;
                mainViewCtr.SW(items);
                trialWindow = mainViewCtr.TrialLimitWindow;
                // trialWindow is set before the sheet runs, so OnWindowClosing can recognise and
                // end it. It is cleared after the sheet returns.
                trialWindow.WillClose += OnWindowClosing;
                REP.I().DocWindow = mainViewCtr.ConnectWindow;
                int result = REP.I().Z(trialWindow);
                if (result == 1)
                {
                    isRegistered = true;
                    canTransfer = true;
                }
                Console.WriteLine(JKP.I(8920), result, canTransfer, licensed);
                trialWindow = null;
            }
            else if (trialState == 4 || trialState == 5)
            {
                // This branch is reached only when the sheet was skipped. There, trial state 4 or
                // 5 stops the transfer with message 35 or 36 respectively.
                if (dstSlot.LL.VW.NQ != (GUQ)6)
                {
                    if (trialState == 4)
                    {
                        mainViewCtr.YW((FZN)35);
                    }
                    else
                    {
                        mainViewCtr.YW((FZN)36);
                    }
                    transferring = false;
                    return;
                }
            }
            // Nothing is copied when dataManager.LL is false, the same flag UpdateTransferButton
            // requires.
            if (!dataManager.LL)
            {
                Console.WriteLine(JKP.I(9074));
                transferring = false;
                return;
            }
            // Without a licence the copy still runs when canTransfer is true, that is, for NQ 6
            // targets or after the trial sheet returned 1.
            if (licensed || canTransfer)
            {
                int confirm = 1;
                if (clearBeforeCopy)
                {
                    confirm = ConfirmClearTarget();
                }
                // Continues only on button 1 or when no clearing was requested. The backup sync
                // handler is removed before it is added, so repeated transfers leave a single
                // subscription on the target.
                if (confirm == 1)
                {
                    ((TUQ)dstSlot.LL.VW).ZQ -= new UUQ(OnBackupDeviceSync);
                    ((TUQ)dstSlot.LL.VW).ZQ += new UUQ(OnBackupDeviceSync);
                    // The task gets the target, the source, the options (with clearing dropped
                    // when canTransfer is true), itemLimit and the view controller. itemLimit
                    // stays int.MaxValue unless the trial sheet ran.
                    transferTask = new XYP(dstSlot.LL, srcSlot.LL, GetTransferOptions(canTransfer), itemLimit, mainViewCtr);
                    transferTask.gk = mode;
                    int transferResult = transferTask.pk();
                    // When pk returns 1, the target's id is recorded through app.Z outside mode 2.
                    // An unlicensed run then moves the app state to LGN 2 and shows its TL sheet.
                    if (transferResult == 1)
                    {
                        YMP source = null;
                        YMP target = null;
                        // The slot reads are wrapped, so a failure leaves both values null and
                        // skips the recording.
                        try
                        {
                            source = srcSlot.LL;
                            target = dstSlot.LL;
                        }
                        catch
                        {
                            source = null;
                            target = null;
                        }
                        if (target != null && mode != (WGN)2)
                        {
                            app.Z(GetDeviceId(target));
                        }
                        if (source != null && target != null)
                        {
                            if (!licensed)
                            {
                                app.Z((LGN)2);
                                app.I((LGN)2);
                                app.I.TL(mainViewCtr.ConnectWindow);
                            }
                        }
                    }
                    if (dstSlot.LL != null)
                    {
                        // For NQ 6 targets the path in DB.NL is read before LW is called. If the
                        // task did not return 1, that file is deleted, and when the source is also
                        // gone the slot views are reset on the main thread.
                        if (dstSlot.LL.VW.NQ == (GUQ)6)
                        {
                            string backupPath = dstSlot.LL.VW.DB.NL;
                            dstSlot.LL.VW.LW((WMM.Device.SyncCompletedHandler)null, null);
                            if (transferResult != 1)
                            {
                                File.Delete(backupPath);
                                if (srcSlot.LL == null)
                                {
                                    BeginInvokeOnMainThread(new NSAction(ResetSlotViews));
                                }
                            }
                        }
                    }
                    pendingSource = null;
                }
            }
            transferring = false;
        }

        /// <summary>
        /// Flags the sender for a forced reload when a sync of kind LDB 1 ends without being
        /// cancelled, and keeps each device in the list only once. sender must be a YMP and e a
        /// CancelEventArgs.
        /// </summary>
        private void OnBackupDeviceSync(object sender, DDB e)
        {
            if (e.I == (LDB)1)
            {
                if (!((CancelEventArgs)e).Cancel)
                {
                    YMP device = (YMP)sender;
                    if (!pendingRefreshDevices.Contains(device))
                    {
                        pendingRefreshDevices.Add(device);
                    }
                }
            }
        }

        /// <summary>
        /// While the task is in state IYP.Z, asks before closing. Button 1 cancels the task with IL
        /// and drops it, unless the task has reached IYP.DL meanwhile; any other answer keeps it
        /// running. In that state the window stays open either way. It closes only when there is no
        /// task or the task is in another state.
        /// </summary>
        public void CloseTransfer()
        {
            if (transferTask != null)
            {
                if (transferTask.WL == IYP.Z)
                {
                    mainViewCtr.XQ((EZN)4);
                    NSAlert alert = mainViewCtr.GL((FZN)1);
                    int button = alert.RunModal();
                    if (button == 1 && transferTask.WL != IYP.DL)
                    {
                        mainViewCtr.XQ((EZN)5);
                        transferTask.IL();
                        transferTask = null;
                    }
                    else
                    {
                        mainViewCtr.XQ((EZN)6);
                    }
                    return;
                }
            }
            mainViewCtr.TransferWindow.Close();
        }

        public void RunModal(NSWindow window)
        {
            NSApplication.SharedApplication.RunModalForWindow(window);
            CHP app = (CHP)NSApplication.SharedApplication.Delegate;
            if (trialWindow != null)
            {
                if (app.I())
                {
                    trialWindow.Close();
                }
            }
        }

        /// <summary>
        /// Kind 0 does nothing. RYP.Z shows AndroidRecommendationWindow and RYP.DL shows
        /// iOSRecommendationWindow as a sheet over the connect window, and any other kind shows
        /// nothing.
        /// </summary>
        private void ShowRecommendation(RYP kind)
        {
            if ((int)kind == 0)
            {
                return;
            }
            NSWindow window = null;
            if (kind == RYP.Z)
            {
                window = mainViewCtr.AndroidRecommendationWindow;
            }
            else if (kind == RYP.DL)
            {
                window = mainViewCtr.iOSRecommendationWindow;
            }
            if (window != null)
            {
                REP.I().DocWindow = mainViewCtr.ConnectWindow;
                REP.I().I(window);
            }
        }

        /// <summary>
        /// Logs only when both slots are filled and both the current account name and the first
        /// stored name are non-empty. Mode 2 logs whether the two names match, ignoring case. Mode
        /// 0 logs whether any YRL record text contains the source's display name, whether records
        /// exist at all, or that there are none.
        /// </summary>
        private void LogBackupUsage()
        {
            if (srcSlot.LL == null || dstSlot.LL == null)
            {
                return;
            }
            string accountName = ((OZW)KEP.I).DL.Z;
            string lastAccountName = ((OZW)KEP.I).DL.WL[0];
            if (string.IsNullOrEmpty(accountName) || string.IsNullOrEmpty(lastAccountName))
            {
                return;
            }
            string value = string.Empty;
            if (mode == (WGN)2)
            {
                if (accountName.Equals(lastAccountName, StringComparison.InvariantCultureIgnoreCase))
                {
                    value = JKP.I(9177);
                }
                else
                {
                    value = JKP.I(9214);
                }
                OEP.LL(JKP.I(9249), value);
            }
            if (mode == (WGN)0)
            {
                value = string.Empty;
                bool found = false;
                foreach (KRL record in YRL.I())
                {
                    if (!string.IsNullOrEmpty(srcSlot.LL.AW.DisplayName))
                    {
                        if (record.I.Contains(srcSlot.LL.AW.DisplayName))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (found)
                {
                    value = JKP.I(9272);
                }
                else if (YRL.I().Length > 0)
                {
                    value = JKP.I(9303);
                }
                else
                {
                    value = JKP.I(9344);
                }
                if (!string.IsNullOrEmpty(value))
                {
                    OEP.LL(JKP.I(9377), value);
                }
            }
        }

        /// <summary>
        /// Picks a value by whole days since since: under one day gives values[0], one or two days
        /// give values[1], and three or more give values[2]. Example: 36 hours gives Days 1, so
        /// values[1]. Fewer than three values, or an empty chosen value, logs nothing. A future
        /// since gives negative days and falls into the first bucket.
        /// </summary>
        public void LogElapsed(DateTime since, string key, string[] values)
        {
            if (values.Length < 3)
            {
                return;
            }
            string value = string.Empty;
            int days = (DateTime.Now - since).Days;
            if (days < 1)
            {
                value = values[0];
            }
            else if (days >= 1 && days < 3)
            {
                value = values[1];
            }
            else
            {
                value = values[2];
            }
            if (!string.IsNullOrEmpty(value))
            {
                OEP.LL(key, value);
            }
        }

        /// <summary>
        /// backup chooses the key. Only HOB 1 and HOB 2 devices produce a value, so other device
        /// types are not logged.
        /// </summary>
        private void LogDevicePlatform(YMP device, bool backup)
        {
            string value = string.Empty;
            string key = string.Empty;
            if (backup)
            {
                key = JKP.I(9412);
                if (device.AW.PH == (HOB)1)
                {
                    value = JKP.I(9431);
                }
                else if (device.AW.PH == (HOB)2)
                {
                    value = JKP.I(9460);
                }
            }
            else
            {
                key = JKP.I(9481);
                if (device.AW.PH == (HOB)1)
                {
                    value = JKP.I(9502);
                }
                else if (device.AW.PH == (HOB)2)
                {
                    value = JKP.I(9533);
                }
            }
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                OEP.LL(key, value);
            }
        }

        /// <summary>
        /// Logs only when both slots are filled. The platform pair, the names with the clear flag,
        /// the data manager's OL and LogBackupUsage always run. NQ 6 targets add the source
        /// platform under the backup key. NQ 7 sources add the target platform, the route and the
        /// monitor's service mode.
        /// </summary>
        private void LogTransfer()
        {
            YMP source = srcSlot.LL;
            YMP target = dstSlot.LL;
            if (source != null)
            {
                if (target != null)
                {
                    string sourcePlatform = source.AW.PH.ToString();
                    string targetPlatform = target.AW.PH.ToString();
                    OEP.LL(JKP.I(9556), string.Format(JKP.I(9571), sourcePlatform, targetPlatform));
                    string sourceName = source.AW.DisplayName;
                    string targetName = target.AW.DisplayName;
                    string message = string.Format(JKP.I(9594), sourceName, targetName, clearBeforeCopy ? JKP.I(9625) : JKP.I(9636));
                    OEP.Z(JKP.I(9651), message);
                    dataManager.OL(mode);
                    LogBackupUsage();
                    if (target.VW.NQ == (GUQ)6)
                    {
                        LogDevicePlatform(source, true);
                    }
                    if (source.VW.NQ == (GUQ)7)
                    {
                        LogDevicePlatform(target, false);
                        StringBuilder route = new StringBuilder(source.AW.PH.ToString());
                        route.AppendFormat(JKP.I(9672), target.AW.PH.ToString());
                        OEP.Z(JKP.I(9681), route.ToString());
                        string serviceMode = string.Empty;
                        if (monitor == null)
                        {
                            return;
                        }
                        switch (monitor.VL)
                        {
                            case CZP.Z:
                                serviceMode = JKP.I(9718);
                                break;
                            case CZP.I:
                                serviceMode = JKP.I(9763);
                                break;
                            case CZP.DL:
                                serviceMode = JKP.I(9810);
                                break;
                            case CZP.LL:
                                serviceMode = JKP.I(9847);
                                break;
                            case CZP.QL:
                                serviceMode = JKP.I(9894);
                                break;
                            case CZP.BL:
                                serviceMode = JKP.I(9931);
                                break;
                        }
                        if (!string.IsNullOrEmpty(serviceMode))
                        {
                            OEP.LL(JKP.I(9972), serviceMode);
                        }
                        // CZP.DL and CZP.LL stamp each other. A CZP.DL transfer logs the time
                        // since KEP.I.Z.Z, which a CZP.LL transfer wrote, then writes KEP.I.Z.I,
                        // which the next CZP.LL transfer measures from. Elapsed time is logged
                        // only when ZCP.I accepts the stored time against the fixed reference
                        // DateTime.
                        if (monitor.VL == CZP.DL)
                        {
                            if (ZCP.I(KEP.I.Z.Z, new DateTime(1971, 1, 1)))
                            {
                                LogElapsed(KEP.I.Z.Z, JKP.I(10007), new string[] { JKP.I(10064), JKP.I(10111), JKP.I(10152) });
                            }
                            KEP.I.Z.I = DateTime.Now;
                        }
                        else if (monitor.VL == CZP.LL)
                        {
                            if (ZCP.I(KEP.I.Z.I, new DateTime(1971, 1, 1)))
                            {
                                LogElapsed(KEP.I.Z.I, JKP.I(10203), new string[] { JKP.I(10260), JKP.I(10307), JKP.I(10348) });
                            }
                            KEP.I.Z.Z = DateTime.Now;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the device's BW data first unless its SyncState is already 2. max is 5 when
        /// limited and 0 otherwise, and count is the smaller of max and the item total, so an
        /// unlimited call returns no names. Example: 3 items with limiting gives 3 names, and 12
        /// items gives 5.
        /// </summary>
        private NSArray GetItemNames(YMP device, bool limitItems)
        {
            NSMutableArray names = new NSMutableArray();
            if (device.BW != null)
            {
                if (((HIN)device.BW).SyncState != (EIN)2)
                {
                    XJN sync = ((HIN)device.BW).I((WMM.Device.SyncCompletedHandler)null, null);
                    sync.VB();
                }
                int max = limitItems ? 5 : 0;
                int total = ((ICollection<RRP>)device.BW.EJ).Count;
                int count = total < max ? total : max;
                for (int i = 0; i < count; i++)
                {
                    RRP item = device.BW.EJ[i];
                    string name = item.ZV;
                    // Name fallback order: ZV, then KO of the first OO entry, then KO of the first
                    // VO entry. An item with none of these gets an empty string.
                    if (string.IsNullOrEmpty(name))
                    {
                        if (((ICollection<VMP>)item.OO).Count > 0)
                        {
                            name = ((IList<VMP>)item.OO)[0].KO;
                        }
                        else if (((ICollection<VMP>)item.VO).Count > 0)
                        {
                            name = ((IList<VMP>)item.VO)[0].KO;
                        }
                    }
                    names.Add(new NSString(name ?? string.Empty));
                }
            }
            return names;
        }

        /// <summary>
        /// Builds the options with clearing kept. Each enabled flag adds JKP.I(3266) formatted with
        /// a fixed number, in the order WL, LL, I, Z, BL, QL, DL, VL. SetClearBeforeCopy asks for
        /// confirmation only when this list is non-empty.
        /// </summary>
        private NSArray GetSelectedDataTypes()
        {
            NZP options = GetTransferOptions(false);
            NSMutableArray types = new NSMutableArray();
            if (options.WL)
            {
                types.Add(new NSString(string.Format(JKP.I(3266), 8)));
            }
            if (options.LL)
            {
                types.Add(new NSString(string.Format(JKP.I(3266), 4)));
            }
            if (options.I)
            {
                types.Add(new NSString(string.Format(JKP.I(3266), 1)));
            }
            if (options.Z)
            {
                types.Add(new NSString(string.Format(JKP.I(3266), 128)));
            }
            if (options.BL)
            {
                types.Add(new NSString(string.Format(JKP.I(3266), 32)));
            }
            if (options.QL)
            {
                types.Add(new NSString(string.Format(JKP.I(3266), 16)));
            }
            if (options.DL)
            {
                types.Add(new NSString(string.Format(JKP.I(3266), 2)));
            }
            if (options.VL)
            {
                types.Add(new NSString(string.Format(JKP.I(3266), 64)));
            }
            return types;
        }

        /// <summary>
        /// Becomes true only when the trial sheet in Transfer returns 1.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                return isRegistered;
            }
        }

        /// <summary>
        /// Refreshes only the target slot's view.
        /// </summary>
        public void OnSlotRefresh(object sender, EventArgs e)
        {
            RefreshSlotView(dstSlot, e);
        }

        /// <summary>
        /// Acts only when more than two devices are connected. The slot must be an SZP, and it
        /// receives both current devices.
        /// </summary>
        private void RefreshSlotView(object slot, EventArgs e)
        {
            int count = ASB.I.Count;
            if (count > 2)
            {
                SZP view = (SZP)slot;
                view.I(srcSlot.LL, dstSlot.LL);
            }
        }

        private void OnReloadSource(object sender, EventArgs e)
        {
            LoadData(true);
        }

        /// <summary>
        /// True only for HOB 2 devices whose DB, read as a DPB, has DE equal to -1.
        /// </summary>
        private bool IsUnreadableDevice(YMP device)
        {
            DPB info = (DPB)device.VW.DB;
            if (device.AW.PH == (HOB)2 && (int)info.DE == -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// sender is the WillClose notification. The trial sheet is ended with the view's HQ code,
        /// and the listed tip and recommendation sheets are ended without one. Closing the connect
        /// window terminates the application. Any other window is ignored.
        /// </summary>
        public void OnWindowClosing(object sender, EventArgs e)
        {
            NSNotification notification = (NSNotification)sender;
            NSWindow window = (NSWindow)notification.Object;
            if (window == trialWindow)
            {
                NSApplication.SharedApplication.EndSheet(window, mainViewCtr.HQ());
            }
            else if (window == mainViewCtr.AndroidAuthorizeTipWindow || window == mainViewCtr.AndroidRecommendationWindow || window == mainViewCtr.iOSRecommendationWindow || window == mainViewCtr.USBDebugTipWindow || window == mainViewCtr.AndroidReconnectTipWindow || window == mainViewCtr.LGPTPWindow || window == mainViewCtr.InstallDeamonWindow)
            {
                NSApplication.SharedApplication.EndSheet(window);
            }
            else if (window == mainViewCtr.ConnectWindow)
            {
                NSApplication.SharedApplication.Terminate(this);
            }
        }

        /// <summary>
        /// Looks up the data manager's item for the monitor's LL and sets its progress to FEP.I; DL
        /// below does the same. A missing item is skipped.
        /// </summary>
        public void I(KZP sender)
        {
            PGP item = dataManager.XL(sender.LL);
            if (item != null)
            {
                item.I.VL = FEP.I;
            }
        }

        /// <summary>
        /// Progress is stored only when the item exists, but the speed, passed with 1000 through
        /// XEP.LL, is shown in every case.
        /// </summary>
        public void Z(KZP sender, int progress, long speed)
        {
            PGP item = dataManager.XL(sender.LL);
            if (item != null)
            {
                item.I.VL = progress;
            }
            mainViewCtr.WQ(XEP.LL(speed, 1000L));
        }

        public void DL(KZP sender)
        {
            PGP item = dataManager.XL(sender.LL);
            if (item != null)
            {
                item.I.VL = FEP.I;
            }
        }

        public void LL(KZP sender)
        {
        }

        /// <summary>
        /// Shows a blocking alert for CZP.Z (message 21) and for CZP.DL (message 20). Other modes
        /// show nothing.
        /// </summary>
        public void WL(KZP sender, CZP serviceMode)
        {
            if (serviceMode == CZP.Z)
            {
                NSAlert alert = mainViewCtr.GL((FZN)21);
                alert.RunModal();
            }
            if (serviceMode == CZP.DL)
            {
                NSAlert alert = mainViewCtr.GL((FZN)20);
                alert.RunModal();
            }
        }

        public void QL(KZP sender)
        {
            NSAlert alert = mainViewCtr.GL((FZN)22);
            alert.RunModal();
        }

        /// <summary>
        /// A null list is replaced by an empty array before the delegate captures it, so the view
        /// never receives null.
        /// </summary>
        public void BL(KZP sender, NSArray items)
        {
            if (items == null)
            {
                items = new NSArray();
            }
            BeginInvokeOnMainThread(delegate
            {
                mainViewCtr.BQ(items);
            });
        }

        /// <summary>
        /// These monitor reports map onto data reloads: VL clears without all, OL loads, and OL
        /// with force clears everything before loading.
        /// </summary>
        public void VL(KZP sender)
        {
            ClearData(false);
        }

        public void OL(KZP sender)
        {
            LoadData(false);
        }

        public void OL(KZP sender, bool force)
        {
            ClearData(true);
            LoadData(force);
        }

        /// <summary>
        /// Marks HZN 32 with GZN 1 in the view before the target data is reloaded.
        /// </summary>
        public void PL(KZP sender, bool force)
        {
            mainViewCtr.CW((HZN)32, (GZN)1);
            ReloadTargetData(force);
        }

        public void SL(KZP sender, string title, string message)
        {
            mainViewCtr.WW(title, message);
        }

        public void XL(KZP sender, int code, bool flag, string text)
        {
            mainViewCtr.QL(code, flag, text);
        }

        /// <summary>
        /// Mode 3 skips the load here, because OnSourceDeviceLoaded handles the source through a
        /// sync in that mode.
        /// </summary>
        private void RefreshSourceData()
        {
            if (mode != (WGN)3)
            {
                LoadData(false);
                UpdateTransferButton();
            }
        }

        private void ResetSourceData()
        {
            ClearData(false);
            UpdateTransferButton();
        }

        private void RefreshTargetData()
        {
            LoadData(false);
            UpdateTransferButton();
        }

        private void TargetRemovedOnMain()
        {
            UpdateTransferButton();
        }

        private void TargetChangedOnMain()
        {
            LoadData(false);
            UpdateTransferButton();
        }

        private void DataChangedOnMain()
        {
            UpdateTransferButton();
        }

        /// <summary>
        /// Sets side 1 to ZZN 3 and side 0 to ZZN 0.
        /// </summary>
        private void ResetSlotViews()
        {
            mainViewCtr.IL((TZN)1, (ZZN)3);
            mainViewCtr.IL((TZN)0, (ZZN)0);
        }
	}
}
