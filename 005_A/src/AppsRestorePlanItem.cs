/*
 * Restores user apps from a source device to a target device as one restore-plan item.
 * BuildSubItems turns each eligible source app into a TransferSubItem and sums their sizes.
 * Prepare readies and syncs the target app service, then records the user apps already there.
 * Execute can first delete those apps, then installs each sub item's app on the target, reports
 * progress and commits deferred changes at the end. Each blocking device task is kept in
 * _currentTask while it runs, and Execute reads the AppItem that BuildSubItems stored in each sub
 * item.
 */
using System;
using System.Collections.Generic;
using WMM.Device;
using WMM.Device.Android;
using MonoMac.AppKit;
using MonoMac.Foundation;
using WMM.Device.FileSystem;
using WMM.Device.PhoneContacts;
using B;
using System.Drawing;
using System.ComponentModel;

namespace A
{
	[DesignerCategory("Code")]
	public partial class AppsRestorePlanItem : RestorePlanItem
	{
		/// <summary>
		/// Byte total of the target's non-preinstalled, non-system apps, counted in Prepare only
		/// when ClearBeforeCopy is set; DoneSize returns it.
		/// </summary>
		private long _backupApps;

		private bool _bCanceled;

		private bool _bError;

		/// <summary>
		/// Package name that BuildSubItems leaves out; an Android source with a SystemApp replaces
		/// it with that app's package name.
		/// </summary>
		private string _sSystemAppName = "com.google.android.gms";

        /// <summary>
        /// Static, so every instance shares one map; Prepare clears it and refills it with package
        /// name to app name for the target's user apps.
        /// </summary>
        public static Dictionary<string, string> _dicBackupApkDisplayName = new Dictionary<string, string>();

        public AppsRestorePlanItem(int nIndex, TransferDevice oFrom, TransferDevice oTo, TransferOption oOption)
            : base(nIndex, oFrom, oTo, oOption)
        {
            _category = TransferCategory.Apps;
        }

        protected override void BuildSubItems()
        {
            this.Name = oRM.GetString("AIRestorePlanItemApps");
            // nChildIndex counts the sub items built; nIndex numbers them from just after this
            // item's own index, so _nIndex 4 gives children 5, 6, 7.
            int nChildIndex = 0;
            int nIndex = _nIndex + 1;
            if ((_oFrom.Kind & DeviceKind.Android) == DeviceKind.Android)
            {
                if (_oFrom.SystemApp != null)
                {
                    this._sSystemAppName = _oFrom.SystemApp.PackageName;
                }
            }

            // Without an AppService no sub item is built and SubItemCount ends at 0.
            if (_oFrom.AppService != null)
            {
                foreach (AppItem item in _oFrom.AppService.Apps)
                {
                    // Preinstalled apps and apps with the System flag are never transferred.
                    if (item.IsPreinstalled || (item.AppType & AppType.System) == AppType.System)
                    {
                        continue;
                    }

                    // The excluded package is matched case-insensitively.
                    if (string.Equals(item.PackageName, _sSystemAppName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // The source AppItem rides along as Data, which Execute casts back to install
                    // it.
                    TransferSubItem iApp = new TransferSubItem(this, nIndex, item.DisplayName, _nIndex, item);
                    _ullTotalSize += item.Size;
                    this.SubItems.Add(iApp);
                    nChildIndex++;
                    nIndex++;
                }
            }

			this.SubItemCount = nChildIndex;
        }

        public override void Prepare()
        {
            this.Status = PlanItemState.Preparing;

            // A target service that does not implement IPreparableService gives null here, and the
            // prepare step is skipped.
            IPreparableService preparable = _oTo.AppService as IPreparableService;
            if (preparable != null)
            {
                PrepareMode mode = PrepareMode.Merge;
                if (_oOption.ClearBeforeCopy)
                {
                    mode = PrepareMode.Overwrite;
                }
                _currentTask = preparable.BeginPrepare(mode, null, null);
                if (_currentTask != null)
                {
                    ((IAsyncTaskEvents)_currentTask).StepChanged += new IAsyncTaskStepEventHandler(OnStepChanged);
                    // Blocks until preparation ends; step events reach OnStepChanged in the
                    // meantime.
                    _currentTask.WaitForCompletion();
                    _currentTask = null;
                }
            }

            // A cancel returns before Status becomes Prepared, leaving the item in Preparing.
            if (_oOption.IsCanceled)
            {
                return;
            }

            _backupApps = 0L;
            // The target app list is synced first so the loop below sees its current contents.
            if (_oTo.AppService.Apps.SyncState != SyncState.Synced)
            {
                TraceLog.Write(StringTable.Get(10922));
                _currentTask = _oTo.AppService.Apps.Sync(null, null);
                _currentTask.WaitForCompletion();
                _currentTask = null;
            }

            AppCollection apps = _oTo.AppService.Apps;
            _dicBackupApkDisplayName.Clear();
            for (int i = apps.Count - 1; i >= 0; i--)
            {
                AppItem app = apps[i];
                bool isSystem = (app.AppType & AppType.System) == AppType.System;
                if (!app.IsPreinstalled && !isSystem)
                {
                    if (_oOption.ClearBeforeCopy)
                    {
                        _backupApps += app.Size;
                    }
                    // The guard keeps Dictionary.Add from throwing when two target apps share a
                    // package name; the first one read, from the end of the list, wins.
                    if (!_dicBackupApkDisplayName.ContainsKey(app.PackageName))
                    {
                        _dicBackupApkDisplayName.Add(app.PackageName, app.AppName);
                    }
                }
            }

            this.Status = PlanItemState.Prepared;
        }

        public override bool Execute()
        {
            if (_oOption.ClearBeforeCopy)
            {
                AppCollection apps = _oTo.AppService.Apps;
                // Walking backward keeps the unvisited indexes valid if deleting removes the
                // entry; each delete is saved and awaited before the next.
                for (int i = apps.Count - 1; i >= 0; i--)
                {
                    AppItem app = apps[i];
                    if (!app.IsPreinstalled)
                    {
                        if ((app.AppType & AppType.System) != AppType.System)
                        {
                            app.Delete();
                            _currentTask = app.Save(null, null);
                            _currentTask.WaitForCompletion();
                            _currentTask = null;
                        }
                    }
                }
            }

            this.Status = PlanItemState.Prepared;
            this.Status = PlanItemState.Transferring;

            foreach (TransferSubItem subItem in this.SubItems)
            {
                // Cancel is checked before every sub item and returns false with no commit.
                if (_oOption.IsCanceled)
                {
                    return false;
                }

                _currentSubItem = subItem;
                // When _bError is set the sub item is marked Failed and no install is tried.
                if (!_bError)
                {
                    _currentSubItem.Status = SubItemStatus.InProgress;
                    _currentSubItem.TotalSteps = 1;
                    _currentSubItem.DoneSteps = 0;
                    AppItem app = (AppItem)_currentSubItem.Data;
                    AppInstallSource source = new AppInstallSource(app, false);
                    _currentTask = null;
                    while (true)
                    {
                        // The APK name joins app name, a separator and package name, replaces
                        // invalid characters with '_', then appends a suffix and the app's
                        // extension.
                        string apkPath = string.Concat(FileNameHelper.ReplaceInvalidChars(string.Concat(app.Name, StringTable.Get(3693), app.PackageName), '_'), StringTable.Get(10991), app.Extension);
                        AppItem newApp = _oTo.AppService.Apps.Add(apkPath);
                        // Install runs in Replace mode with DoInstall as the completion callback;
                        // it is not called when Add returns null.
                        _currentTask = newApp == null ? null : newApp.Install(source, InstallLocation.Auto, InstallMode.Replace, new SyncCompletedHandler(DoInstall), null);
                        // Either failure ends the attempt for this app with no install.
                        if (newApp == null || _currentTask == null)
                        {
                            break;
                        }

                        // Metadata is copied from the source app only when the new item supports
                        // ICopyable.
                        ICopyable copyable = newApp as ICopyable;
                        if (copyable != null)
                        {
                            copyable.CopyFrom(app);
                        }

                        ((IProgressNotifier)_currentTask).ProgressChanged += new ProgressChangedEventHandler(OnProgressChanged);
                        if (_currentTask.WaitForCompletion())
                        {
                            _currentTask = null;
                            break;
                        }

                        // A failed install reverts the new item; the loop tries again only while
                        // _bCanceled is true, otherwise it stops after this attempt.
                        newApp.Revert();
                        _currentTask = null;
                        if (!_bCanceled)
                        {
                            break;
                        }
                    }
                    // One step is counted per sub item whether or not the install succeeded.
                    _currentSubItem.DoneSteps++;
                    _currentTask = null;
                }
                else
                {
                    _currentSubItem.Status = SubItemStatus.Failed;
                }

                // Only a sub item whose status reads Succeeded here advances overall progress by
                // one.
                if (_currentSubItem.Status == SubItemStatus.Succeeded)
                {
                    TransferProgress(1, true);
                }
            }

            // Masking both flags equals DeferredCommit only when DeferredCommit is set and
            // ItemSave is not; with both set the masked value differs and the else branch marks
            // completion at once.
            if ((_oTo.AppService.Apps.Capabilities & (ServiceCapability.DeferredCommit | ServiceCapability.ItemSave)) == ServiceCapability.DeferredCommit)
            {
                SyncTask commitTask = _oTo.AppService.Apps.CommitChanges(new SyncCompletedHandler(OnSyncCompleted), null);
                _currentTask = commitTask;
                if (commitTask != null)
                {
                    if (commitTask.WaitForCompletion())
                    {
                        // Completed is set only when the single commit finishes successfully;
                        // otherwise Status stays Transferring while the method still returns true.
                        this.Status = PlanItemState.Completed;
                    }
                }
                _currentTask = null;
            }
            else
            {
                this.Status = PlanItemState.Completed;
            }

            return true;
        }

        private void DoInstall(object oSender, SyncCompletedEventArgs e)
        {
            // The install result is handed to Evt_InstallAppCompleted through InvokeOnMainThread,
            // so the handler runs on the main thread.
            InvokeOnMainThread(delegate
            {
                Evt_InstallAppCompleted(oSender, e);
            });
        }

        /// <summary>
        /// Maps a numeric install error code to a localized description from oRM; any code not
        /// listed, such as 99, returns errorMessage unchanged, which may be null.
        /// </summary>
        public static string GetInstallErrorDescription(int errorCode, string errorMessage)
        {
            string errorDescription = string.Empty;
            switch (errorCode)
            {
                case 8:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceStorageOut");
                    break;
                case 13:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceStorageFsWriteError");
                    break;
                case 22:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceStoragePermissionDeny");
                    break;
                case 16:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceStorageMdeiaMounted");
                    break;

                case 12:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceOutdated");
                    break;
                case 11:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForFileDeleteFailed");
                    break;
                case 15:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForBucketExists");
                    break;
                case 5:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceNotSatifyMinSDK");
                    break;
                case 17:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForVerificationFailed");
                    break;

                case 26:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceDataSpaceOutOfMemory");
                    break;
                case 27:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceDataReadError");
                    break;
                case 28:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceDataMediaMissed");
                    break;
                case 29:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceDataBusyState");
                    break;

                case 6:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForDeviceAbnormalError");
                    break;
                case 24:
                    errorDescription = oRM.GetString("AndroidAppInstallFailedDescriptionForAppDownLoadFailed");
                    break;

                default:
                    errorDescription = errorMessage;
                    break;
            }
            return errorDescription;
        }

        public override long TotalSize
        {
            get
            {
                // Sum of the sizes of the apps BuildSubItems kept.
                return _ullTotalSize;
            }
        }

        public override long DoneSize
        {
            get
            {
                return _backupApps;
            }
        }
    }
}
