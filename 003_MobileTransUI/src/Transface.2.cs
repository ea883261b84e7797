/*
 * Declares the managed side of an Objective-C boundary. Two model classes,
 * TransfaceDataCollectDelegate and TransfaceDelegate, expose Objective-C selectors whose bodies
 * throw; a subclass supplies the behaviour, and native callers reach it by selector name.
 * TunesUtils wraps an existing native class and forwards three static calls to it through selector
 * and class handles cached once when the type is first used. The int-backed enums below give the
 * argument and return types in those signatures, so their numeric values must match what the
 * native side expects. Every constructor records whether the instance is this exact type or a
 * subclass, and that choice decides how the native init message is sent.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;
using Transface_Main_x64;

namespace MobileTrans.UI
{
	/// <summary>
	/// The false in Register exports this managed class to Objective-C under the given name rather
	/// than wrapping a native class; every exported member throws when reached through base, so a
	/// subclass must override each selector it is expected to answer.
	/// </summary>
	[Register("TransfaceDataCollectDelegate", false)]
	[Model]
	public class TransfaceDataCollectDelegate : NSObject
	{
		/// <summary>
		/// Passing NSObjectFlag.Empty stops the base constructor from sending init itself.
		/// IsDirectBinding is true only when the runtime type lives in the same assembly as
		/// Messaging, that is, for this class and not a user subclass. The direct case sends init
		/// to its own Handle; a subclass sends init to the superclass through SuperHandle, and
		/// InitializeHandle keeps the handle that init returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("init")]
		public TransfaceDataCollectDelegate() : base(NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle(Messaging.IntPtr_objc_msgSend(Handle, Selector.GetHandle("init")), "init");
			} else {
				InitializeHandle(Messaging.IntPtr_objc_msgSendSuper(SuperHandle, Selector.GetHandle("init")), "init");
			}
		}

		/// <summary>
		/// Used when a subclass chains in but performs its own native initialization; only
		/// IsDirectBinding is set here and no init message is sent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected TransfaceDataCollectDelegate(NSObjectFlag t) : base(t)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native object that already exists, given by its handle, so no init is sent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal TransfaceDataCollectDelegate(IntPtr handle) : base(handle)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Native code calls this by the selector buyOrderFrontPlace and reads the result as an int
		/// from FunctionOrderFrontPlace, values 0 to 4.
		/// </summary>
		[Export("buyOrderFrontPlace")]
		public virtual FunctionOrderFrontPlace BuyOrderFrontPlace()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// The selector has three parts, collect:key:type:, matching the three parameters in order;
		/// type is one of the DataCollectType values 0 to 2.
		/// </summary>
		[Export("collect:key:type:")]
		public virtual void CollectData(string target, string key, DataCollectType type)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("registerOrderFrontPlace")]
		public virtual FunctionOrderFrontPlace RegisterOrderFrontPlace()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}
	}	// Class : TransfaceDataCollectDelegate

	/// <summary>
	/// Same model pattern as TransfaceDataCollectDelegate with a much larger set of selectors.
	/// Several selectors differ from their C# names, for example AndroidUSBDebugShowAgain for
	/// ClickShowAgainButton and oldLimitCount for limitCount. Native callers find a method only by
	/// its Export string, so a C# method can be renamed freely but an Export string cannot.
	/// </summary>
	[Register("TransfaceDelegate", false)]
	[Model]
	public class TransfaceDelegate : NSObject
	{
		/// <summary>
		/// Identical to the data-collect delegate's constructor: this exact type sends init
		/// directly, and a subclass sends it to the superclass.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("init")]
		public TransfaceDelegate() : base(NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle(Messaging.IntPtr_objc_msgSend(Handle, Selector.GetHandle("init")), "init");
			} else {
				InitializeHandle(Messaging.IntPtr_objc_msgSendSuper(SuperHandle, Selector.GetHandle("init")), "init");
			}
		}

		/// <summary>
		/// Subclass chaining constructor that leaves native initialization to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected TransfaceDelegate(NSObjectFlag t) : base(t)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps an existing native handle without sending init.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal TransfaceDelegate(IntPtr handle) : base(handle)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
		}

		[Export("addBlackBerryBackupSearchPath:")]
		public virtual void AddBlackBerryBackupSearchPath(NSString searchPath)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("cancelBB10BackupDecrypt")]
		public virtual void CancelBB10BackupDecrypt()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("cancelTransfer")]
		public virtual void CancelTransfer()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// nMobileID chooses the side: kMobileIdentifier_Source is 0 and kMobileIdentifier_Target
		/// is 1.
		/// </summary>
		[Export("changeConnectDevice:forType:")]
		public virtual void ChangeConnectDevice(NSDictionary deviceInfo, MobileIdentifier nMobileID)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// restoreType may be kRestoreMode_None (-1) as well as the sources 0 to 5.
		/// </summary>
		[Export("changeRestoreMode:")]
		public virtual void ChangeRestoreMode(RestoreMode restoreType)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("changeSelectRestore:")]
		public virtual void ChangeSelectRestore(NSDictionary restoreInfo)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("changeiTunesMusicSelects:")]
		public virtual void ChangeiTunesMusicSelects(NSArray selects)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("changeoneDriveBackup:")]
		public virtual void ChangeoneDriveBackup(NSString strToken)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// The selector AndroidUSBDebugShowAgain is what native code sends, not the C# name.
		/// </summary>
		[Export("AndroidUSBDebugShowAgain")]
		public virtual void ClickShowAgainButton()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("deleteBackupFile:")]
		public virtual void DeleteBackupFile(NSDictionary deleteFile)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("endTransfer")]
		public virtual void EndTransfer()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// The selector enterTransModePage:restore: takes a TransMode followed by a RestoreMode;
		/// TransMode starts at kTransMode_Select (-1).
		/// </summary>
		[Export("enterTransModePage:restore:")]
		public virtual void EnterTransferPage(TransMode modeType, RestoreMode restoreType)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("exitTranModePage")]
		public virtual void ExitTranferPage()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("forceReloadDevice")]
		public virtual void ForceReloadDevice()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// Returns MobileSystemType, where 0 is unknown, 1 is iOS and 2 is Android, for the side
		/// chosen by nMobileID.
		/// </summary>
		[Export("getDeviceType:")]
		public virtual MobileSystemType GetDeviceType(MobileIdentifier nMobileID)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("getDevices")]
		public virtual NSArray GetDevices()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("iCloudLogin:password:")]
		public virtual void ICloudLogin(NSString AppleID, NSString password)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// The result is an int, not a bool, so an override returns a number rather than a true or
		/// false value.
		/// </summary>
		[Export("isRegistered")]
		public virtual int IsRegistered()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("ParseiCloudBackupInfo")]
		public virtual void ParseiCloudBackupInfo()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("randomReplaceMobile")]
		public virtual void RandomReplaceMobile()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("readSupportedList")]
		public virtual void ReadSupportedList()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("rebootiOSdevice")]
		public virtual void RebootiOSdevice()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("retryConnectDevice:")]
		public virtual void RetryConnectDevice(MobileIdentifier nMobileID)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// The selector labels are Account, Password and orSecretKey, matching the three string
		/// parameters in order.
		/// </summary>
		[Export("sendBlackBerry10KeyWithAccount:Password:orSecretKey:")]
		public virtual void SendBlackBerry10KeyWithAccount(string account, string Password, string orSecrectKey)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// nContent takes TransferContent values, which are distinct bits from 0x01 to 0x80;
		/// Contacts|SMS, for example, is 0x03. bTransfer maps to the isTransfer: part of the
		/// selector.
		/// </summary>
		[Export("setContent:isTransfer:")]
		public virtual void SetContentTransfering(TransferContent nContent, bool bTransfer)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("showRegistedSheet")]
		public virtual void ShowRegisteSheet()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("startTransfer")]
		public virtual void StartTransfer()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("stopConnectDevice:")]
		public virtual void StopConnectDevice(MobileIdentifier nMobileID)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("swapSourceAndDestination")]
		public virtual void SwapSourceAndDestination()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("trialRegist")]
		public virtual void TrialRegist()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("canceliCloudDownload:")]
		public virtual void canceliCloudDownload(NSDictionary backupfileinfo)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// One of the few members here with a bool result; the others return void, int, NSString or
		/// NSArray.
		/// </summary>
		[Export("checkLocaliCloudPackage")]
		public virtual bool checkLocaliCloudPackage()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("cleanLimitDevices")]
		public virtual void cleanLimitDevices()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("currentDeviceInfo")]
		public virtual NSString currentDeviceInfo()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("decryptBackupFile:")]
		public virtual void decryptBackupFile(NSDictionary backupfileinfo)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("deleteiCloudBackup:")]
		public virtual void deleteiCloudBackup(NSDictionary backupfileinfo)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("getBackupDirPath")]
		public virtual NSString getBackupDirPath()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// The selector is getisDeviceLimit, with a lowercase i, and it returns an int.
		/// </summary>
		[Export("getisDeviceLimit")]
		public virtual int getIsDeviceLimit()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("iCloudBackupDownload:")]
		public virtual void iCloudBackupDownload(NSDictionary backupfileinfo)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("iCloudSignOut")]
		public virtual void iCloudSignOut()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// The native selector is oldLimitCount even though the C# name is limitCount.
		/// </summary>
		[Export("oldLimitCount")]
		public virtual int limitCount()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("perDownloadedICloudBackupInfos")]
		public virtual NSArray perDownloadedICloudBackupInfos()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// Exported as prepareWipeData:, and the int argument arrives as nTaskID.
		/// </summary>
		[Export("prepareWipeData:")]
		public virtual void prepareSEWipeData(int nTaskID)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("selectiCloudBackup:")]
		public virtual void selectiCloudBackup(NSDictionary backupfileinfo)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("setClearDestination:")]
		public virtual void setClearDestination(bool bClear)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("startWipeData")]
		public virtual void startSEWipeData()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		[Export("stopWipeData")]
		public virtual void stopSEWipeData()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// Exported as oldlimitDevices, with the C# name usedDevieInfo.
		/// </summary>
		[Export("oldlimitDevices")]
		public virtual NSArray usedDevieInfo()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}

		/// <summary>
		/// Exported as oldlimitEmail and returns an NSString.
		/// </summary>
		[Export("oldlimitEmail")]
		public virtual NSString usedEmail()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}
	}	// Class : TransfaceDelegate

	/// <summary>
	/// The true in Register marks this as a wrapper around an existing native class named
	/// TunesUtils, not a class exported from managed code.
	/// </summary>
	[Register("TunesUtils", true)]
	public class TunesUtils : NSObject
	{
		/// <summary>
		/// The selector names must match the Export strings on the static methods below.
		/// </summary>
		const string selCloseiTunesAutoSync = "closeiTunesAutoSync";
		const string selIsiTunesAutoSyncOpened = "isiTunesAutoSyncOpened";
		const string selOpeniTunesAutoSync = "openiTunesAutoSync";

		/// <summary>
		/// Selector handles are resolved once, when the type is first used, so each call avoids a
		/// name lookup.
		/// </summary>
		static readonly IntPtr selCloseiTunesAutoSyncHandle = Selector.GetHandle (selCloseiTunesAutoSync);
		static readonly IntPtr selIsiTunesAutoSyncOpenedHandle = Selector.GetHandle ("isiTunesAutoSyncOpened");
		static readonly IntPtr selOpeniTunesAutoSyncHandle = Selector.GetHandle ("openiTunesAutoSync");
		/// <summary>
		/// Handle of the native TunesUtils class, looked up by name; the static methods send their
		/// messages to this class object rather than to an instance.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("TunesUtils");

		/// <summary>
		/// Same direct-versus-subclass init choice as the delegates, sending init to Handle or
		/// SuperHandle.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("init")]
		public TunesUtils() : base(NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle(Messaging.IntPtr_objc_msgSend(Handle, Selector.GetHandle("init")), "init");
			} else {
				InitializeHandle(Messaging.IntPtr_objc_msgSendSuper(SuperHandle, Selector.GetHandle("init")), "init");
			}
		}

		/// <summary>
		/// Subclass chaining constructor that sends no init.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected TunesUtils(NSObjectFlag t) : base(t)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps an existing native instance by handle.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal TunesUtils(IntPtr handle) : base(handle)
		{
			IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// A class-level message with no arguments and no result, sent to class_ptr.
		/// </summary>
		[Export ("closeiTunesAutoSync")]
		public static void CloseiTunesAutoSync ()
		{
			Messaging.void_objc_msgSend(class_ptr, selCloseiTunesAutoSyncHandle);
		}

		/// <summary>
		/// bool_objc_msgSend converts the native BOOL reply into a C# bool.
		/// </summary>
		[Export ("isiTunesAutoSyncOpened")]
		public static bool IsiTunesAutoSyncOpened ()
		{
			return Messaging.bool_objc_msgSend(class_ptr, selIsiTunesAutoSyncOpenedHandle);
		}

		/// <summary>
		/// Counterpart of CloseiTunesAutoSync, sent to the same class object.
		/// </summary>
		[Export ("openiTunesAutoSync")]
		public static void OpeniTunesAutoSync ()
		{
			Messaging.void_objc_msgSend(class_ptr, selOpeniTunesAutoSyncHandle);
		}

		/// <summary>
		/// Returning class_ptr ties instances of this type to the native TunesUtils class.
		/// </summary>
		public override IntPtr ClassHandle { get { return class_ptr; } }
	}	// Class : TunesUtils

	// Exported enums

	// enum DataCollectType
	public enum DataCollectType : int
	{
		/// <summary>
		/// Values run 0, 1, 2 and cross the boundary as an int in CollectData.
		/// </summary>
		kDataCollectType_Common = 0,
		kDataCollectType_AutoCreated,
		kDataCollectType_CustomString
	}	// enum DataCollectType

	// enum DownloadBackupResult
	public enum DownloadBackupResult : int
	{
		/// <summary>
		/// Implicit values: Success 0, Fail 1, Abort 2.
		/// </summary>
		DownloadBackup_Success = 0,
		DownloadBackup_Fail,
		DownloadBackup_Abort
	}	// enum DownloadBackupResult

	// enum FunctionOrderFrontPlace
	public enum FunctionOrderFrontPlace : int
	{
		/// <summary>
		/// Values 0 to 4 in declaration order; these are what BuyOrderFrontPlace and
		/// RegisterOrderFrontPlace return.
		/// </summary>
		kFunctionOrderFrontPlace_GetStarted = 0,
		kFunctionOrderFrontPlace_StartCopy,
		kFunctionOrderFrontPlace_EndCopy,
		kFunctionOrderFrontPlace_MainMenuBeforeCopy,
		kFunctionOrderFrontPlace_MainMenuAfterCopy
	}	// enum FunctionOrderFrontPlace

	// enum KnowedTaskErrorCode
	public enum KnowedTaskErrorCode : int
	{
		/// <summary>
		/// Codes are explicit and grouped by thousands: 0, then 1000 to 1013, 2000 to 2001, and
		/// 3000. Numbers in the gaps, such as 1014, have no name, and casting one gives an unnamed
		/// enum value.
		/// </summary>
		kKnowedTaskErrorCode_NoError = 0,
		kKnowedTaskErrorCode_FileError = 1000,
		kKnowedTaskErrorCode_NoSpace = 1001,
		kKnowedTaskErrorCode_MissComponent = 1002,
		kKnowedTaskErrorCode_ContainerError = 1003,
		kKnowedTaskErrorCode_OlderSDK = 1004,
		kKnowedTaskErrorCode_SharedUserIncompatible = 1005,
		kKnowedTaskErrorCode_Dexpot = 1006,
		kKnowedTaskErrorCode_AlreadyExists = 1007,
		kKnowedTaskErrorCode_ConflictingProvider = 1008,
		kKnowedTaskErrorCode_InconsistentCertificates = 1009,
		kKnowedTaskErrorCode_MainfestMalformed = 1010,
		kKnowedTaskErrorCode_UnexpectedException = 1011,
		kKnowedTaskErrorCode_NoCertificates = 1012,
		kKnowedTaskErrorCode_UpdateIncompatible = 1013,
		kKnowedTaskErrorCode_InstallFailed_InvalidAPK = 2000,
		kKnowedTaskErrorCode_InstallFailed_MediaUnavilable = 2001,
		kKnowedTaskErrorCode_NotSupportCopy = 3000
	}	// enum KnowedTaskErrorCode

	// enum LogoinAuthResult
	public enum LogoinAuthResult : int
	{
		/// <summary>
		/// OK 0, Error 1, RequestTimeout 2.
		/// </summary>
		LogoinAuth_OK = 0,
		LogoinAuth_Error,
		LogoinAuth_RequestTimeout
	}	// enum LogoinAuthResult

	// enum MobileIdentifier
	public enum MobileIdentifier : int
	{
		/// <summary>
		/// ChangeConnectDevice, GetDeviceType, RetryConnectDevice and StopConnectDevice all take
		/// this to pick a side.
		/// </summary>
		kMobileIdentifier_Source = 0,
		kMobileIdentifier_Target
	}	// enum MobileIdentifier

	// enum MobileState
	public enum MobileState : int
	{
		/// <summary>
		/// Welcome 0 through WinPhone 4.
		/// </summary>
		kMobileState_Welcome = 0,
		kMobileState_Connecting,
		kMobileState_ConnectFailed,
		kMobileState_ConnectSucceed,
		kMobileState_WinPhone
	}	// enum MobileState

	// enum MobileSystemType
	public enum MobileSystemType : int
	{
		/// <summary>
		/// Unknown is 0, so a zero result from GetDeviceType reads as unknown.
		/// </summary>
		kMobileSystemType_Unknown = 0,
		kMobileSystemType_iOS,
		kMobileSystemType_Android
	}	// enum MobileSystemType

	// enum ParseBackupInfoResult
	public enum ParseBackupInfoResult : int
	{
		/// <summary>
		/// Success 0, Fail 1, NoBackup 2.
		/// </summary>
		ParseBackupInfo_Success = 0,
		ParseBackupInfo_Fail,
		ParseBackupInfo_NoBackup
	}	// enum ParseBackupInfoResult

	// enum RestoreMode
	public enum RestoreMode : int
	{
		/// <summary>
		/// None is -1, so the sources start at 0: FromMobileTrans 0 through FromOneDriver 5.
		/// </summary>
		kRestoreMode_None = -1,
		kRestoreMode_FromMobileTrans = 0,
		kRestoreMode_FromBlackBerry,
		kRestoreMode_FromiTunesBackup,
		kRestoreMode_FromiTunesMusic,
		kRestoreMode_FromiCloud,
		kRestoreMode_FromOneDriver
	}	// enum RestoreMode

	// enum TransMode
	public enum TransMode : int
	{
		/// <summary>
		/// Select is -1, then Phone 0, Restore 1, Backup 2 and Erase 3.
		/// </summary>
		kTransMode_Select = -1,
		kTransMode_Phone = 0,
		kTransMode_Restore,
		kTransMode_Backup,
		kTransMode_Erase
	}	// enum TransMode

	// enum TransferAlertID
	public enum TransferAlertID : int
	{
		/// <summary>
		/// Numbering starts at 1 and each member adds one, so AndroidSetDefaultSMSApplication is 2
		/// and iOS11Authorization is 37; 0 names no alert. Inserting a member in the middle shifts
		/// every later value.
		/// </summary>
		kTransferAlertID_ComfirmCancelTransfer = 1,
		kTransferAlertID_AndroidSetDefaultSMSApplication,
		kTransferAlertID_AndroidRestoreDefaultSMSApplication,
		kTransferAlertID_iOSMusicPrivacyError,
		kTransferAlertID_iOSFindMyiPhoneError,
		kTransferAlertID_iOSBackupEncryptError,
		kTransferAlertID_SpaceNotEnoughError,
		kTransferAlertID_CloseiCloud,
		kTransferAlertID_InstalliTunes,
		kTransferAlertID_TransferSuccess,
		kTransferAlertID_iOS7Authorization,
		kTransferAlertID_iOSReadMusicFailed,
		kTransferAlertID_iOSUnkeepPasscode,
		kTransferAlertID_AllowUnmarketInstall,
		kTransferAlertID_AllowReinstallApplication,
		kTransferAlertID_iTunesDBError,
		kTransferAlertID_iTunesCDBError,
		kTransferAlertID_DiskNotEnoughError,
		kTransferAlertID_iOSUnkeepPasscodeSMSTransfer,
		kTransferAlertID_iTunesBackupFileEncrypted,
		kTransferAlertID_BlackBerryBackupFileEncrypted,
		kTransferAlertID_CloseiTunesTip,
		kTransferAlertID_BackupSpaceNotEnoughError,
		kTransferAlertID_TransLimit5thDeviceTip,
		kTransferAlertID_TransLimit6thDeviceTip,
		kTransferAlertID_SEiTunesVersionLess107,
		kTransferAlertID_SEAndroidinternalStorage,
		kTransferAlertID_JumpToSE,
		kTransferAlertID_DeviceDisconnect,
		kTransferAlertID_SE_iOSFindMyiPhoneError,
		kTransferAlertID_SE_iOSUnkeepPasscodeError,
		kTransferAlertID_SE_iOSBackupEncryptError,
		kTransferAlertID_iOSUnkeepPasscodeSMSLoad,
		kTransferAlertID_iTunesVersionLess114,
		kTransferAlertID_WAFDeviceExpire,
		kTransferAlertID_WAFTimeExpire,
		kTransferAlertID_iOS11Authorization
	}	// enum TransferAlertID

	// enum TransferContent
	public enum TransferContent : int
	{
		/// <summary>
		/// Each content type has its own bit, so None (0) is the only value with no bit set.
		/// </summary>
		kTransferContent_None = 0,
		kTransferContent_Contacts = 0x01,
		kTransferContent_SMS = 0x02,
		kTransferContent_Calllog = 0x04,
		kTransferContent_Application = 0x08,
		kTransferContent_Picture = 0x10,
		kTransferContent_Music = 0x20,
		kTransferContent_Video = 0x40,
		kTransfercontent_Calendar = 0x80
	}	// enum TransferContent

	// enum TransferContentState
	public enum TransferContentState : int
	{
		/// <summary>
		/// Welcome 0 through NotSupport 4.
		/// </summary>
		kTransferContentState_Welcome = 0,
		kTransferContentState_Loading,
		kTransferContentState_LoadFailed,
		kTransferContentState_LoadSucceed,
		kTransferContentState_NotSupport
	}	// enum TransferContentState

	// enum TransferGroupState
	public enum TransferGroupState : int
	{
		/// <summary>
		/// Unknown is -1, then Waiting 0, Transfering 1, Finished 2, Loading 3, Loaded 4,
		/// Synchroning 5 and Failed 6.
		/// </summary>
		kTransferGroupState_Unknown = -1,
		kTransferGroupState_Waiting,
		kTransferGroupState_Transfering,
		kTransferGroupState_Finished,
		kTransferGroupState_Loading,
		kTransferGroupState_Loaded,
		kTransferGroupState_Synchroning,
		kTransferGroupState_Failed
	}	// enum TransferGroupState

	// enum TransferState
	public enum TransferState : int
	{
		/// <summary>
		/// Unknown is -1, then Normal 0 through iOS8WaitTypePassword 7.
		/// </summary>
		kTransferState_Unknown = -1,
		kTransferState_Normal,
		kTransferState_DeviceDisconnected,
		kTransferState_Succeed,
		kTransferState_iOSRebooting,
		kTransferState_WillCancel,
		kTransferState_Canceling,
		kTransferState_DidCancel,
		kTransferState_iOS8WaitTypePassword
	}	// enum TransferState

	// enum TransferTaskState
	public enum TransferTaskState : int
	{
		/// <summary>
		/// Unknown is -1, then Waiting 0 through StartWaiting 5.
		/// </summary>
		kTransferTaskState_Unknown = -1,
		kTransferTaskState_Waiting,
		kTransferTaskState_Transfering,
		kTransferTaskState_TransferFailed,
		kTransferTaskState_TransferSucceed,
		kTransferTaskState_Copying,
		kTransferTaskState_StartWaiting
	}	// enum TransferTaskState

	// enum WipeStatus
	public enum WipeStatus : int
	{
		/// <summary>
		/// Values are explicit from 0 to 4, so reordering the members keeps their numbers.
		/// </summary>
		kWipeStatus_None = 0,
		kWipeStatus_Wiping = 1,
		kWipeStatus_Wait = 2,
		kWipeStatus_Success = 3,
		kWipeStatus_Failed = 4,
	}	// enum WipeStatus
}	// namespace MobileTrans.UI
