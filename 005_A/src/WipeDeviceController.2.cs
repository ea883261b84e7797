using System;
using System.ComponentModel;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MobileTrans.UI;

namespace A
{
    public partial class WipeDeviceController : NSObject
    {
        /// <summary>
        /// Setup subscribes this to the device info's QD event. Once a finish or failure sets
        /// m_IsCompleted, connection changes no longer cancel anything.
        /// </summary>
        private void OnConnectionChanged(object sender, EventArgs e)
        {
            if (!m_IsCompleted)
                AbortWipe();
        }

        /// <summary>
        /// On iOS the wipe keeps running while m_WipeStep is WaitingReconnectStep, because the
        /// device drops during the restart and OnDeviceReconnected resumes from there. Android
        /// cancels at any step, and other platforms do nothing.
        /// </summary>
        public void AbortWipe()
        {
            if (m_WipeDevice.Z.KU == TUD.iOS)
            {
                if (m_WipeStep != WaitingReconnectStep)
                    CancelWipe();
            }
            else if (m_WipeDevice.Z.KU == TUD.Android)
                CancelWipe();
        }

        /// <summary>
        /// Resets the step to NoWipeStep so that IsWaitingForReconnect and OnDeviceReconnected stop
        /// acting, then releases any running batch. Unlike CancelWipe, it leaves m_IsCanceled and
        /// the running flags unchanged.
        /// </summary>
        public void OnWipeClosed(EventArgs e)
        {
            m_WipeStep = NoWipeStep;
            if (wipeAsyncBatch != null)
            {
                wipeAsyncBatch.AB();
                wipeAsyncBatch = null;
            }
        }

        /// <summary>
        /// Needs Setup to have stored m_DeviceInfo. If an exception is thrown before m_WipeDevice
        /// is assigned, it stays null and StartWipe later returns without doing anything.
        /// </summary>
        public void PrepareWipeDevice()
        {
            try
            {
                if (m_DeviceInfo.SC.KU == TUD.iOS)
                {
                    CJI.BB(MKI.I(10786), MKI.I(10831));
                    m_WipeDevice = new FOJ(m_DeviceInfo);
                }
                else if (m_DeviceInfo.SC.KU == TUD.Android)
                {
                    CJI.BB(MKI.I(10786), MKI.I(10882));
                    bool noOSVersion = string.IsNullOrEmpty(m_DeviceInfo.SC.OSVersion);
                    bool isNewerOS = false;
                    // new Version throws on a null, empty or unparsable version string. The empty
                    // catch keeps isNewerOS false, so the warning is skipped instead of aborting
                    // preparation.
                    try
                    {
                        isNewerOS = ENI.I(new Version(m_DeviceInfo.SC.OSVersion), new Version(MKI.I(10941)));
                    }
                    catch (Exception)
                    {
                    }

                    bool noSDCard = string.IsNullOrEmpty(m_DeviceInfo.CC.VQ.CB);
                    // The warning appears only when the version is present, ENI.I returned true
                    // for it and CC.VQ.CB is non-empty.
                    if (!noOSVersion && isNewerOS && !noSDCard)
                    {
                        // InvokeOnMainThread waits until the modal alert is dismissed, so the
                        // ready view below opens only afterwards.
                        base.InvokeOnMainThread(new NSAction(ShowSDCardWarning));
                    }

                    m_WipeDevice = new WIJ(m_DeviceInfo);
                }

                base.InvokeOnMainThread(new NSAction(ShowReadyView));
            }
            catch (Exception ex)
            {
                m_IsErasing = false;
                // No ready view is shown on this path; the exception text is only logged at
                // warning level.
                VPK.I(ZKI.I(MKI.I(10948), ex.ToString()), UPK.Warning);
            }
        }

        public void OnStartWipe(object sender, EventArgs e)
        {
            StartWipe();
        }

        /// <summary>
        /// Reached through OnStartWipe, and does nothing until PrepareWipeDevice has created
        /// m_WipeDevice.
        /// </summary>
        private void StartWipe()
        {
            if (m_WipeDevice == null)
                return;

            m_IsRunning = true;
            if (m_WipeDevice.Z.KU == TUD.iOS)
            {
                // isBlocked starts true, so the prepare step runs only when CheckDeviceState
                // actually ran and found no error. If FC.CD is false or the device info is
                // missing, the iOS path returns here.
                bool isBlocked = true;
                bool isCanceled = false;
                if (m_DeviceInfo != null && m_DeviceInfo.FC.CD && m_DeviceInfo.SC.KU == TUD.iOS)
                {
                    isBlocked = CheckDeviceState(out isCanceled);
                }

                if (isCanceled || isBlocked)
                    return;

                VPC runner = m_WipeDevice.BB;
                if (runner == null)
                    return;

                // iOS first runs PrepareCategory. OnPrepareCompleted then starts FirstCategory and
                // attaches the progress handler.
                wipeAsyncBatch = runner.I(m_WipeLevel, PrepareCategory, new WMM.Device.SyncCompletedHandler(OnPrepareCompleted), new ZPC(OnStepChanged), null);
            }
            else if (m_WipeDevice.Z.KU == TUD.Android)
            {
                // Android skips the prepare step. It opens the wipe window here and attaches
                // OnProgressChanged to this first batch, because no completion handler does that
                // for it.
                m_Phase = MHI.Z;
                m_IsRunning = true;
                VPC runner = m_WipeDevice.BB;
                if (runner == null)
                    return;

                base.InvokeOnMainThread(new NSAction(ShowWipeStarted));
                wipeAsyncBatch = runner.I(m_WipeLevel, FirstCategory, new WMM.Device.SyncCompletedHandler(OnWipeStepCompleted), new ZPC(OnStepChanged), null);
                ((BGK)wipeAsyncBatch).EE += new ProgressChangedEventHandler(OnProgressChanged);
            }
        }

        /// <summary>
        /// Returns true while an error code remains. Each pass shows a modal alert on the main
        /// thread, chosen by the code. A retry answer re-reads the code from the same state object,
        /// and any other answer stops with isCanceled true. Example: LFB is set, so the code is
        /// -35; after a retry with LFB still set, the code is -35 again and the alert repeats. If
        /// JLI.I returns null, the result is false and no alert is shown.
        /// </summary>
        private bool CheckDeviceState(out bool isCanceled)
        {
            bool canceled = false;
            GYF state = JLI.I(m_DeviceInfo.SC);
            int errorCode = 0;
            if (state != null)
            {
                errorCode = GetCheckErrorCode(state);
                bool retry = false;
                while (errorCode != 0)
                {
                    this.InvokeOnMainThread(delegate
                    {
                        NSAlert alert = null;
                        // -35 (LFB), -37 (DFB) and an SFB state (-31) each have their alert.
                        if (errorCode == -35)
                            alert = popupHandler.CommonAlert(TransferAlertID.kTransferAlertID_SE_iOSUnkeepPasscodeError);
                        else if (errorCode == -37)
                            alert = popupHandler.CommonAlert(TransferAlertID.kTransferAlertID_SE_iOSBackupEncryptError);
                        else if (state.SFB)
                            alert = popupHandler.CommonAlert(TransferAlertID.kTransferAlertID_SE_iOSFindMyiPhoneError);

                        // A RunModal result of 1 counts as retry; every other value cancels.
                        retry = alert.RunModal() == 1;
                        canceled = !retry;
                    });

                    if (!retry)
                        break;

                    errorCode = GetCheckErrorCode(state);
                }
            }

            isCanceled = canceled;
            return errorCode != 0;
        }

        /// <summary>
        /// SFB is checked first, then DFB, then LFB, so the first set flag wins. For example, with
        /// SFB and LFB both set the result is -31.
        /// </summary>
        private int GetCheckErrorCode(GYF state)
        {
            int errorCode = 0;
            if (state.SFB)
                errorCode = -31;
            else if (state.DFB)
                errorCode = -37;
            else if (state.LFB)
                errorCode = -35;
            else
                errorCode = 0;

            return errorCode;
        }

        /// <summary>
        /// Does nothing without a popupHandler. ShowingPos is passed along unchanged with every
        /// update.
        /// </summary>
        private void ShowingProgressDetail(int phase, WipeStatus status, int progress)
        {
            if (popupHandler != null)
            {
                popupHandler.transferTaskForSE(phase, status, progress, ShowingPos);
            }
        }

        /// <summary>
        /// The body runs on the main thread. A Crashed result shows an alert and, unless the answer
        /// is 0, reruns the prepare step with this method as its callback. OK starts the first wipe
        /// category. Any other result leaves wipeAsyncBatch null and starts nothing.
        /// </summary>
        private void OnPrepareCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            base.BeginInvokeOnMainThread(delegate
            {
                try
                {
                    if (m_IsCanceled)
                    {
                        if (wipeAsyncBatch != null)
                        {
                            wipeAsyncBatch.AB();
                            wipeAsyncBatch = null;
                        }
                        return;
                    }

                    wipeAsyncBatch = null;
                    IHK result = e.Result;
                    if (result == IHK.Crashed)
                    {
                        int answer = -1;
                        // The code is already on the main thread here, so this call runs the alert
                        // immediately and waits for the answer.
                        this.InvokeOnMainThread(delegate
                        {
                            NSAlert alert = popupHandler.CommonAlert(TransferAlertID.kTransferAlertID_SE_iOSBackupEncryptError);
                            answer = alert.RunModal();
                        });
                        // An answer of 0 leaves no batch running and shows no failure view.
                        if (answer == 0)
                            return;

                        VPC runner = m_WipeDevice.BB;
                        if (runner == null)
                            return;

                        wipeAsyncBatch = runner.I(m_WipeLevel, PrepareCategory, new WMM.Device.SyncCompletedHandler(OnPrepareCompleted), new ZPC(OnStepChanged), null);
                    }
                    else if (result == IHK.OK)
                    {
                        // Starts the wipe the same way as the Android path in StartWipe, now that
                        // the prepare step has succeeded.
                        m_Phase = MHI.Z;
                        VPC runner = m_WipeDevice.BB;
                        if (runner == null)
                            return;

                        popupHandler.openWipeWindowforSE();
                        ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 1);
                        wipeAsyncBatch = runner.I(m_WipeLevel, FirstCategory, new WMM.Device.SyncCompletedHandler(OnWipeStepCompleted), new ZPC(OnStepChanged), null);
                        ((BGK)wipeAsyncBatch).EE += new ProgressChangedEventHandler(OnProgressChanged);
                    }
                }
                catch (Exception)
                {
                    // Any exception while starting the next step ends the wipe as failed.
                    FailWipe();
                }
            });
        }

        /// <summary>
        /// Setting m_IsCanceled stops the callbacks: a batch that finishes after this starts no
        /// further step.
        /// </summary>
        private void CancelWipe()
        {
            if (wipeAsyncBatch != null)
            {
                wipeAsyncBatch.AB();
                wipeAsyncBatch = null;
            }

            m_IsRunning = false;
            m_IsErasing = false;
            m_IsCanceled = true;
        }

        /// <summary>
        /// Must run before PrepareWipeDevice. Removing the handler before adding it keeps a single
        /// subscription when Setup is called again with the same device info.
        /// </summary>
        public void Setup(CBI deviceInfo, Transface handler, WMM.Device.WipeLevel wipeLevel)
        {
            m_DeviceInfo = deviceInfo;
            m_WipeLevel = wipeLevel;
            popupHandler = handler;
            ((UVD)m_DeviceInfo.FC).QD -= new EventHandler(OnConnectionChanged);
            ((UVD)m_DeviceInfo.FC).QD += new EventHandler(OnConnectionChanged);
        }

        /// <summary>
        /// Acts only in the iOS state set by OnRestartStepCompleted. It marks the restart phase
        /// done, moves to MHI.DB, builds a new FOJ for the reconnected device and runs
        /// FinalCategory.
        /// </summary>
        public void OnDeviceReconnected(object sender, EventArgs e)
        {
            if (m_WipeStep == WaitingReconnectStep)
            {
                ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Success, 100);
                m_Phase = MHI.DB;
                ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 1);
                m_WipeDevice = new FOJ(m_DeviceInfo);
                wipeAsyncBatch = m_WipeDevice.BB.I(m_WipeLevel, FinalCategory, new WMM.Device.SyncCompletedHandler(OnReconnectWipeCompleted), new ZPC(OnStepChanged), null);
                ((BGK)wipeAsyncBatch).EE += new ProgressChangedEventHandler(OnProgressChanged);
            }
        }

        /// <summary>
        /// Has the same effect as OnWipeClosed.
        /// </summary>
        public void OnWipeCanceled(EventArgs e)
        {
            m_WipeStep = NoWipeStep;
            if (wipeAsyncBatch != null)
            {
                wipeAsyncBatch.AB();
                wipeAsyncBatch = null;
            }
        }

        /// <summary>
        /// Progress is forwarded only while a phase is active, that is, while m_Phase is not MHI.I.
        /// Values of 1 or less are dropped because each phase starts at 1, and 100 or more is shown
        /// as 99, leaving 100 to the completion handlers. Example: 45 shows 45, 100 shows 99 and 0
        /// shows nothing.
        /// </summary>
        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (m_IsCanceled)
            {
                if (wipeAsyncBatch != null)
                {
                    wipeAsyncBatch.AB();
                    wipeAsyncBatch = null;
                }
                return;
            }

            if (m_Phase != MHI.I)
            {
                base.InvokeOnMainThread(delegate
                {
                    // For Android in phase MHI.CB, 100 is shown as 99, which matches the general
                    // branch below.
                    if (m_WipeDevice.Z.KU == TUD.Android && m_Phase == MHI.CB && e.ProgressPercentage == 100)
                    {
                        ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 99);
                        return;
                    }

                    if (e.ProgressPercentage > 1 && e.ProgressPercentage < 100)
                    {
                        ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, e.ProgressPercentage);
                    }
                    else if (e.ProgressPercentage >= 100)
                    {
                        ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 99);
                    }
                });
            }
        }

        /// <summary>
        /// OnWipeStepCompleted decides what comes next from this m_WipeStep value, not from the
        /// category. If a cancel is pending, the batch is released here.
        /// </summary>
        private void OnStepChanged(object sender, AQC e)
        {
            m_WipeStep = e.Z;
            if (m_IsCanceled)
            {
                if (wipeAsyncBatch != null)
                {
                    wipeAsyncBatch.AB();
                    wipeAsyncBatch = null;
                }
            }
        }

        /// <summary>
        /// The chain runs FirstWipeStep to SecondCategory, SecondWipeStep to ThirdCategory, and
        /// ThirdWipeStep to RestartCategory on iOS or FinalCategory on Android. A failed step is
        /// shown as failed, but the chain still goes on. Phases run MHI.Z, AB, BB, then CB on iOS
        /// or DB on Android. Any other m_WipeStep value starts nothing.
        /// </summary>
        private void OnWipeStepCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            try
            {
                // A cancel may already have released the handle.
                if (wipeAsyncBatch != null)
                    ((BGK)wipeAsyncBatch).EE -= new ProgressChangedEventHandler(OnProgressChanged);
                wipeAsyncBatch = null;
                if (m_IsCanceled)
                    return;

                switch (m_WipeStep)
                {
                    case FirstWipeStep:
                        // IsWaitingForReconnect needs m_IsErasing to be true before it can report
                        // the later reconnect state.
                        m_IsErasing = true;
                        if (e.Result == IHK.OK)
                            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Success, 100);
                        else
                            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Failed, 100);

                        m_Phase = MHI.AB;
                        ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 1);
                        wipeAsyncBatch = m_WipeDevice.BB.I(m_WipeLevel, SecondCategory, new WMM.Device.SyncCompletedHandler(OnWipeStepCompleted), new ZPC(OnStepChanged), null);
                        break;
                    case SecondWipeStep:
                        if (e.Result == IHK.OK)
                            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Success, 100);
                        else
                            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Failed, 100);

                        ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Success, 100);
                        m_Phase = MHI.BB;
                        ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 1);
                        wipeAsyncBatch = m_WipeDevice.BB.I(m_WipeLevel, ThirdCategory, new WMM.Device.SyncCompletedHandler(OnWipeStepCompleted), new ZPC(OnStepChanged), null);
                        break;
                    case ThirdWipeStep:
                        if (e.Result == IHK.OK)
                            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Success, 100);
                        else
                            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Failed, 100);

                        if (m_WipeDevice.Z.KU == TUD.iOS)
                        {
                            m_Phase = MHI.CB;
                            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 1);
                            wipeAsyncBatch = m_WipeDevice.BB.I(m_WipeLevel, RestartCategory, new WMM.Device.SyncCompletedHandler(OnRestartStepCompleted), new ZPC(OnStepChanged), null);
                        }
                        else if (m_WipeDevice.Z.KU == TUD.Android)
                        {
                            m_Phase = MHI.DB;
                            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 1);
                            wipeAsyncBatch = m_WipeDevice.BB.I(m_WipeLevel, FinalCategory, new WMM.Device.SyncCompletedHandler(OnAndroidFinalStepCompleted), new ZPC(OnStepChanged), null);
                        }
                        break;
                }

                // Attaches one progress subscription to whichever batch the switch started.
                if (wipeAsyncBatch != null)
                {
                    ((BGK)wipeAsyncBatch).EE += new ProgressChangedEventHandler(OnProgressChanged);
                }
            }
            catch (Exception)
            {
                FailWipe();
            }
        }

        /// <summary>
        /// If the batch handle is already gone, a failure still ends the wipe, but a success does
        /// nothing. On success the step becomes WaitingReconnectStep, so AbortWipe ignores the
        /// disconnect and OnDeviceReconnected continues with FinalCategory.
        /// </summary>
        private void OnRestartStepCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            if (wipeAsyncBatch == null)
            {
                if (e.Result != IHK.OK)
                {
                    ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Failed, 100);
                    FailWipe();
                }
                return;
            }

            ((BGK)wipeAsyncBatch).EE -= new ProgressChangedEventHandler(OnProgressChanged);
            wipeAsyncBatch = null;
            if (e.Result == IHK.OK)
            {
                m_WipeStep = WaitingReconnectStep;
                if (m_WipeDevice.Z.KU == TUD.iOS)
                {
                    base.InvokeOnMainThread(new NSAction(ShowRestartPrompt));
                }
            }
            else
            {
                ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Failed, 100);
                FailWipe();
            }
        }

        /// <summary>
        /// Sets m_IsCompleted only if a run was active. Resetting m_Phase to MHI.I stops
        /// OnProgressChanged and OnDeviceRemoved from acting.
        /// </summary>
        private void FinishCleanup()
        {
            if (m_IsRunning)
            {
                m_IsRunning = false;
                m_IsCompleted = true;
            }

            m_Phase = MHI.I;
            m_IsErasing = false;
            base.InvokeOnMainThread(new NSAction(ShowWipeFinished));
        }

        /// <summary>
        /// Makes the same state reset as FinishCleanup, then shows the failure view.
        /// </summary>
        private void FailWipe()
        {
            if (m_IsRunning)
            {
                m_IsRunning = false;
                m_IsCompleted = true;
            }

            m_IsErasing = false;
            m_Phase = MHI.I;
            base.InvokeOnMainThread(new NSAction(ShowWipeFailed));
        }

        /// <summary>
        /// Android path after FinalCategory. On OK it runs CleanupCategory in phase MHI.CB, and
        /// that batch's completion opens the restore loop.
        /// </summary>
        private void OnAndroidFinalStepCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            if (m_IsCanceled)
            {
                // A cancel may already have released the handle.
                if (wipeAsyncBatch != null)
                {
                    wipeAsyncBatch.AB();
                    wipeAsyncBatch = null;
                }
                return;
            }

            if (e.Result == IHK.OK)
            {
                ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Success, 100);
                m_Phase = MHI.CB;
                wipeAsyncBatch = m_WipeDevice.BB.I(m_WipeLevel, CleanupCategory, new WMM.Device.SyncCompletedHandler(OnCleanupCompleted), new ZPC(OnStepChanged), null);
                ((BGK)wipeAsyncBatch).EE += new ProgressChangedEventHandler(OnProgressChanged);
            }
            else
            {
                ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Failed, 100);
                FailWipe();
            }
        }

        private void OnCleanupCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            // The call is queued without waiting because the loop blocks on repeated user answers.
            base.BeginInvokeOnMainThread(new NSAction(RunCleanupLoop));
        }

        /// <summary>
        /// The last callback of the iOS chain. On success it makes the same state reset as
        /// FinishCleanup.
        /// </summary>
        private void OnReconnectWipeCompleted(object sender, WMM.Device.SyncCompletedEventArgs e)
        {
            if (m_IsCanceled)
                return;

            if (e.Result != IHK.OK)
            {
                ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Failed, 100);
                FailWipe();
                return;
            }

            if (m_IsRunning)
            {
                m_IsRunning = false;
                m_IsCompleted = true;
            }

            m_Phase = MHI.I;
            m_IsErasing = false;
            base.InvokeOnMainThread(new NSAction(ShowWipeFinished));
        }

        private void ShowSDCardWarning()
        {
            NSAlert alert = popupHandler.CommonAlert(TransferAlertID.kTransferAlertID_SEAndroidinternalStorage);
            alert.RunModal();
        }

        private void ShowReadyView()
        {
            popupHandler.openConfirmWipeWindow();
        }

        private void ShowWipeStarted()
        {
            popupHandler.openWipeWindowforSE();
            ShowingProgressDetail((int)m_Phase, WipeStatus.kWipeStatus_Wiping, 1);
        }

        private void ShowRestartPrompt()
        {
            popupHandler.wipeDeviceWillRestartForSE();
        }

        /// <summary>
        /// The phase index here is fixed per platform, 6 on iOS and 4 on Android, instead of coming
        /// from m_Phase, which the callers have just reset to MHI.I.
        /// </summary>
        private void ShowWipeFinished()
        {
            if (m_WipeDevice.Z.KU == TUD.iOS)
            {
                ShowingProgressDetail(6, WipeStatus.kWipeStatus_Success, 100);
                CJI.BB(MKI.I(11071), MKI.I(11112));
            }
            else
            {
                ShowingProgressDetail(4, WipeStatus.kWipeStatus_Success, 100);
                CJI.BB(MKI.I(11071), MKI.I(11159));
            }
        }

        private void ShowWipeFailed()
        {
            if (m_WipeDevice.Z.KU == TUD.iOS)
            {
                ShowingProgressDetail(6, WipeStatus.kWipeStatus_Failed, 100);
            }
            else
            {
                ShowingProgressDetail(4, WipeStatus.kWipeStatus_Failed, 100);
            }
        }

        /// <summary>
        /// Runs only while FC.CD is true; otherwise FinishCleanup is never reached. Unhooking
        /// OnConnectionChanged keeps connection changes during the loop from cancelling, and
        /// m_IsWaitingForUser makes OnDeviceRemoved skip the Android alert. While AB.CD holds and
        /// the window returns 0, CleanupCategory is run again without callbacks and without keeping
        /// the batch. Any other answer ends the loop.
        /// </summary>
        private void RunCleanupLoop()
        {
            if (m_DeviceInfo != null && m_DeviceInfo.FC.CD)
            {
                ((UVD)m_DeviceInfo.FC).QD -= new EventHandler(OnConnectionChanged);
                m_IsWaitingForUser = true;
                int answer = -1;
                answer = popupHandler.openRestoreWindow();
                while (m_WipeDevice.AB.CD && answer == 0)
                {
                    m_WipeDevice.BB.I(m_WipeLevel, CleanupCategory, (WMM.Device.SyncCompletedHandler)null, (ZPC)null, null);
                    answer = popupHandler.openRestoreWindow();
                }

                m_IsWaitingForUser = false;
                ((UVD)m_DeviceInfo.FC).QD += new EventHandler(OnConnectionChanged);
                FinishCleanup();
            }
        }
    }
}
