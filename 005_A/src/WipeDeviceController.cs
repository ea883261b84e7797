/*
 * Holds the controller's state fields and the numeric constants for wipe steps and categories that
 * drive the callback chain, plus teardown and device-removal handling. The categories are distinct
 * power-of-two values from 2 to 128. Steps 3, 4 and 5 are reported by the running batch, and 17
 * marks waiting for the device to reconnect.
 */
using System;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MobileTrans.UI;

namespace A
{
    public partial class WipeDeviceController : NSObject
    {
        private const WMM.Device.WipeLevel DefaultWipeLevel = (WMM.Device.WipeLevel)1;

        private const WMM.Device.WipeStep NoWipeStep = (WMM.Device.WipeStep)0;
        private const WMM.Device.WipeStep FirstWipeStep = (WMM.Device.WipeStep)3;
        private const WMM.Device.WipeStep SecondWipeStep = (WMM.Device.WipeStep)4;
        private const WMM.Device.WipeStep ThirdWipeStep = (WMM.Device.WipeStep)5;
        /// <summary>
        /// Set when the restart step succeeds. AbortWipe, OnDeviceRemoved and OnDeviceReconnected
        /// all check it.
        /// </summary>
        private const WMM.Device.WipeStep WaitingReconnectStep = (WMM.Device.WipeStep)17;

        private const WMM.Device.WipeCategory FirstCategory = (WMM.Device.WipeCategory)2;
        private const WMM.Device.WipeCategory SecondCategory = (WMM.Device.WipeCategory)4;
        private const WMM.Device.WipeCategory ThirdCategory = (WMM.Device.WipeCategory)8;
        private const WMM.Device.WipeCategory RestartCategory = (WMM.Device.WipeCategory)16;
        private const WMM.Device.WipeCategory FinalCategory = (WMM.Device.WipeCategory)32;
        private const WMM.Device.WipeCategory PrepareCategory = (WMM.Device.WipeCategory)64;
        private const WMM.Device.WipeCategory CleanupCategory = (WMM.Device.WipeCategory)128;

        private WMM.Device.WipeLevel m_WipeLevel;
        private CBI m_DeviceInfo;
        private UPC m_WipeDevice;
        private bool m_IsCompleted;
        private bool m_IsCanceled;
        private bool m_IsErasing;
        private bool m_IsRunning;
        private bool m_IsWaitingForUser;
        private WMM.Device.WipeStep m_WipeStep;
        /// <summary>
        /// The batch currently running, or null; it is replaced each time a step starts.
        /// </summary>
        private AGK wipeAsyncBatch;
        /// <summary>
        /// MHI.I means no phase is active, and both progress reporting and removal handling check
        /// for it.
        /// </summary>
        private MHI m_Phase;
        public Transface popupHandler;
        public int ShowingPos;

        public WipeDeviceController()
        {
            m_WipeLevel = DefaultWipeLevel;
            m_WipeStep = NoWipeStep;
            m_Phase = MHI.I;
        }

        ~WipeDeviceController()
        {
            Dispose(false);
        }

        /// <summary>
        /// Requires m_WipeDevice to be non-null. The Android wrapper is disposed before
        /// Dispose(true), and suppressing finalization stops the finalizer from calling
        /// Dispose(false) later.
        /// </summary>
        public void ReleaseOnExit()
        {
            if (m_WipeDevice.Z.KU == TUD.Android)
            {
                WIJ androidDevice = GNI.I(m_WipeDevice);
                androidDevice.Dispose();
            }

            m_WipeDevice = null;
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On Android an alert appears whenever a phase is active, unless the cleanup loop is
        /// waiting for the user. On iOS it appears only when the drop was not the expected restart.
        /// </summary>
        public void OnDeviceRemoved()
        {
            if (m_Phase != MHI.I && m_DeviceInfo.SC.KU == TUD.Android && !m_IsWaitingForUser)
            {
                base.InvokeOnMainThread(new NSAction(ShowDeviceRemovedAlert));
                return;
            }

            if (m_WipeStep != WaitingReconnectStep && m_Phase != MHI.I)
            {
                if (m_DeviceInfo.SC.KU == TUD.iOS)
                {
                    base.InvokeOnMainThread(new NSAction(ShowDeviceRemovedAlert));
                }
            }
        }

        public bool IsWaitingForReconnect()
        {
            if (m_WipeStep == WaitingReconnectStep && m_IsErasing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels first so pending callbacks stop, then blocks on the alert, then clears the
        /// phase.
        /// </summary>
        private void ShowDeviceRemovedAlert()
        {
            CancelWipe();
            NSAlert alert = popupHandler.CommonAlert(TransferAlertID.kTransferAlertID_DeviceDisconnect);
            alert.RunModal();
            m_Phase = MHI.I;
        }
    }
}
