/*
 * Receives interface callbacks and forwards each one to the controller given at construction. Some
 * calls go instead to the application delegate, which is looked up through PKI.I on every call,
 * and others go to the preferences. Some methods check the controller for null and return a
 * default, while the rest call it directly and so need a non-null controller. A registration
 * status source can be set later through YC; until then IsRegistered reports 0.
 */
using System;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MobileTrans;
using MobileTrans.UI;

namespace A {
	public class QFI : TransfaceDelegate  {
		MobileTransController controller;
		AIJ statusProvider;

		public QFI (MobileTransController controller) : base () {
			this.controller = controller;		
		}

		public override void setClearDestination (bool enabled) {
			// The call is skipped when there is no controller, as in the other null-checked
			// members below.
			if (controller != null) {
				controller.SetClearBeforeCopy (enabled);
			}
		}

		public override void CancelTransfer () {
			controller.StopTransfer ();
		}

		public override void RandomReplaceMobile () {
			// Passes a null sender, so the controller's destination-panel handler gets no
			// originating object.
			controller.OnDestinationPanelClicked (null, EventArgs.Empty);
		}

		public override void ReadSupportedList () {
			// Calls the delegate's Z with the fixed key "ClearCopyBtn". The delegate is fetched
			// again on each call, not cached.
			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			appDelegate.Z ("ClearCopyBtn");
		}

		public override void StartTransfer () {
			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			// The flag is set before OnStartClicked, so it is already true while the controller
			// handles the start.
			appDelegate.IsCopyBtnClicked = true;
			controller.OnStartClicked (this, EventArgs.Empty);
		}
		
		public override void SwapSourceAndDestination () {
			controller.OnSwapClicked (this, EventArgs.Empty);
		}

		public override void SetContentTransfering (TransferContent item, bool state) {
			if (controller != null) {
				controller.SetContentChecked (item, state);
			}
		}

		/// <summary>
		/// The source maps to VFI.I and any other side maps to VFI.Z.
		/// </summary>
		public override void RetryConnectDevice (MobileIdentifier side) {
			if (side == MobileIdentifier.kMobileIdentifier_Source) {
				controller.ActivatePanel (VFI.I);
			}
			else {
				controller.ActivatePanel (VFI.Z);
			}
		}

		public override void StopConnectDevice (MobileIdentifier side) {
			// The test is written the other way round from RetryConnectDevice, but the mapping is
			// the same: the target gives VFI.Z and any other side gives VFI.I.
			if (side == MobileIdentifier.kMobileIdentifier_Target) {
				controller.DeactivatePanel (VFI.Z);
			}
			else {
				controller.DeactivatePanel (VFI.I);
			}
		}

		public override MobileSystemType GetDeviceType (MobileIdentifier side) {
			// The side value passes to the controller unchanged.
			return controller.GetDeviceKind (side);
		}

		public override void ShowRegisteSheet () {
			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			// ShowRegisteSheet calls BB and TrialRegist calls VB on the same delegate object.
			appDelegate.BB ();
		}

		public override void TrialRegist () {
			TFI appDelegate = PKI.I (NSApplication.SharedApplication.Delegate);
			appDelegate.VB ();
		}

		public override void EnterTransferPage (TransMode mode, RestoreMode option) {
			// With a mode, the option is applied before the mode is set; Select falls back to the
			// same call as ExitTranferPage.
			if (mode != TransMode.kTransMode_Select) {
				controller.SetTransferMode (option);
				controller.SetMode (mode);
			}
			else {
				controller.AssignDevices ();
			}
		}

		public override void ExitTranferPage () {
			// Leaving the page does the same as entering it in Select mode.
			controller.AssignDevices ();
		}

		public override void ChangeRestoreMode (RestoreMode option) {
			// Here the option goes to SelectTransferMode, whereas EnterTransferPage passes it to
			// SetTransferMode.
			controller.SelectTransferMode (option);
		}

		public override NSArray GetDevices () {
			return controller.GetSelectableDevices ();
		}

		public override void ChangeConnectDevice (NSDictionary info, MobileIdentifier side) {
			controller.SelectDevice (info, side);
		}

		public override void ChangeSelectRestore (NSDictionary info) {
			controller.OpenRecord (info);
		}

		public override void AddBlackBerryBackupSearchPath (NSString text) {
			controller.SetBackupFile (text);
		}

		public override void DeleteBackupFile (NSDictionary info) {
			controller.ChooseBackup (info);
		}

		public override void ChangeiTunesMusicSelects (NSArray items) {
			controller.SetRecordItems (items);
		}

		public override void prepareSEWipeData (int value) {
			// The int passes as the extra third argument of OnWipeContinue, with this as the
			// sender.
			controller.OnWipeContinue (this, EventArgs.Empty, value);
		}

		public override void startSEWipeData () {
			controller.OnWipeReauthorize (this, EventArgs.Empty);
		}

		public override void stopSEWipeData () {
			controller.OnWipeCancel (this, EventArgs.Empty);
		}

		/// <summary>
		/// The property can only be written. Setting it to null makes IsRegistered fall back to 0.
		/// </summary>
		public AIJ YC {
			set {
				statusProvider = value;
			}
		}
		
		public override int IsRegistered () {
			if (statusProvider != null) {
				// The bool from AB becomes 1 for true and 0 for false, because the callback
				// returns an int.
				return statusProvider.AB () ? 1 : 0;
			}
			
			return 0;
		}

		public override int getIsDeviceLimit () {	
			return controller.CheckDeviceLimit ();
		}

		public override void ChangeoneDriveBackup (NSString text) {
			if (controller != null) {
				controller.SetName (text);
			}
		}

		public override void ClickShowAgainButton () {	
			controller.ReloadActivePanel ();
		}

		public override void SendBlackBerry10KeyWithAccount (string first, string second, string third) {	
			// The three strings pass to SetAccountInfo in the same order.
			controller.SetAccountInfo (first, second, third);
		}

		public override void CancelBB10BackupDecrypt () {
			controller.CancelRequest ();
		}
		
		public override void ForceReloadDevice () {
			controller.ReloadDevices ();
		}

		public override void EndTransfer () {
			// Ending a transfer triggers a reload of the source content.
			controller.ReloadSourceContent ();
		}
		
		public override void ICloudLogin (NSString first, NSString second) {
			if (controller != null) {
				controller.SignIn (first, second);
			}
		}
		
		public override void iCloudSignOut () {
			if (controller != null) {
				controller.SignOut ();
			}
		}

		/// <summary>
		/// The record callbacks from here on each check the controller and forward the dictionary
		/// as follows: select goes to LoadRecord, delete to RenameRecord, cancel to DeleteRecord,
		/// download to SelectRecord and decrypt to DownloadRecord.
		/// </summary>
		public override void selectiCloudBackup (NSDictionary info) {
			if (controller != null) {
				controller.LoadRecord (info);
			}
		}
		
		public override void deleteiCloudBackup (NSDictionary info) {
			if (controller != null) {
				controller.RenameRecord (info);
			}
		}
		
		public override void canceliCloudDownload (NSDictionary info) {
			if (controller != null) {
				controller.DeleteRecord (info);
			}
		}

		public override void iCloudBackupDownload (NSDictionary info) {
			if (controller != null) {
				controller.SelectRecord (info);
			}
		}

		public override void decryptBackupFile (NSDictionary info) {
			if (controller != null) {
				controller.DownloadRecord (info);
			}
		}

		public override NSArray perDownloadedICloudBackupInfos () {
			// With no controller this returns null, so callers must handle a null array.
			if (controller != null) {
				return controller.GetRecords ();
			}
			
			return null;
		}

		public override bool checkLocaliCloudPackage () {
			if (controller != null) {
				// The answer comes from IsSignedIn, and the method gives false when there is no
				// controller.
				return controller.IsSignedIn ();
			}
			
			return false;
		}

		public override void ParseiCloudBackupInfo () {
			if (controller != null) {
				controller.RefreshRecords ();
			}
		}

		public override NSString getBackupDirPath () {
			if (controller != null) {
				return controller.GetBackupFolder ();
			}
			
			return null;
		}

		public override NSArray usedDevieInfo () {
			if (controller != null) {
				return controller.GetUsedDeviceIds ();
			}
			
			return null;
		}

		public override NSString usedEmail () {
			// Text from GJI.I is wrapped in an NSString; null or empty text gives null.
			string languageName = GJI.I ();			
			if (!string.IsNullOrEmpty (languageName)) {
				return new NSString (languageName);
			}
			
			return null;
		}

		public override int limitCount () {
			string count = TransPreferences.Instance.Preferences.BusinessLimitDeviceNum;			
			// The preference is a string, and null or empty gives the default of 5. Otherwise
			// int.Parse runs without a catch, so a value such as "abc" throws FormatException out
			// of this callback.
			if (!string.IsNullOrEmpty (count)) {
				return int.Parse (count);
			}			

			return 5;
		}

		public override void cleanLimitDevices () {
			// Replaces the whole DeviceInfoData preference with OKI.I.
			TransPreferences.Instance.Preferences.DeviceInfoData = OKI.I;
		}
	}
}
