/*
 * Lets managed code drive a native Objective-C class registered as "Transface" by sending it
 * messages. Each method and property accessor other than ClassHandle turns its C# arguments into
 * pointers, ints, floats, longs or bools, sends one message named by a cached selector, and wraps
 * any result as a managed object. Device, content, group, task and overall transfer updates flow
 * out through these calls, while alerts, windows, strings and integer status values flow back.
 * Every such call branches on IsDirectBinding, which the constructor that ran sets once. Strings
 * are copied into native NSString handles for the length of a call, and the two delegates can only
 * be set, never read.
 */
using System;
using System.ComponentModel;
 
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
 
namespace MobileTrans.UI
{
	/// <summary>
	/// Binds this managed type to the Objective-C class named "Transface". The true flag marks the
	/// type as a wrapper for a class that already exists natively, so the runtime looks that class
	/// up by name instead of building a new Objective-C class from this C# type.
	/// </summary>
	[Register ("Transface", true)]
	public class Transface : NSObject
	{
		/// <summary>
		/// Each selector handle is looked up once, when the type is first used, and reused on every
		/// call. The string must match the native method name exactly, because it is the only link
		/// between a managed method and native code. It needs one colon per argument: this one has
		/// three colons and carries errorCode, pwIsValid and key in that order.
		/// </summary>
		static readonly IntPtr selBB10PasswordValidOrBackupDecryptDidFinished_PasswordIsValid_Key_Handle = Selector.GetHandle ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:");
		/// <summary>
		/// Selector matching is case-sensitive, so the InstallDeamonWindow property reaches only a
		/// native getter spelled exactly like this string, with its leading capital letter.
		/// </summary>
		static readonly IntPtr selInstallDeamonWindowHandle = Selector.GetHandle ("InstallDeamonWindow");
		static readonly IntPtr selLGPTPWindowHandle = Selector.GetHandle ("LGPTPWindow");
		static readonly IntPtr selParseiCloudBackupInfoResult_Fileinfos_Handle = Selector.GetHandle ("ParseiCloudBackupInfoResult:Fileinfos:");
		static readonly IntPtr selAddGroupFinishItemCount_Handle = Selector.GetHandle ("addGroupFinishItemCount:");
		static readonly IntPtr selAddTransferGroup_ForContent_ItemCount_Handle = Selector.GetHandle ("addTransferGroup:forContent:itemCount:");
		static readonly IntPtr selAddTransferTask_Title_InGroup_Handle = Selector.GetHandle ("addTransferTask:title:inGroup:");
		static readonly IntPtr selAndroidAuthorizeTipWindowHandle = Selector.GetHandle ("androidAuthorizeTipWindow");
		static readonly IntPtr selAndroidRecommendationWindowHandle = Selector.GetHandle ("androidRecommendationWindow");
		static readonly IntPtr selAndroidReconnectTipWindowHandle = Selector.GetHandle ("androidReconnectTipWindow");
		static readonly IntPtr selAuthStatus_Handle = Selector.GetHandle ("authStatus:");
		static readonly IntPtr selAuthWithDeviceid_Handle = Selector.GetHandle ("authWithDeviceid:");
		static readonly IntPtr selClearDataAlert_WithPhone_Handle = Selector.GetHandle ("clearDataAlert:withPhone:");
		static readonly IntPtr selCloseTransferWindowHandle = Selector.GetHandle ("closeTransferWindow");
		static readonly IntPtr selCloseWipeWindowHandle = Selector.GetHandle ("closeWipeWindow");
		static readonly IntPtr selCommonAlert_Handle = Selector.GetHandle ("commonAlert:");
		static readonly IntPtr selCommonAlert_WithString_Handle = Selector.GetHandle ("commonAlert:withString:");
		static readonly IntPtr selConfirmContentAlert_DestinationPhone_Handle = Selector.GetHandle ("confirmContentAlert:destinationPhone:");
		static readonly IntPtr selConnectFailReasonAlert_Handle = Selector.GetHandle ("connectFailReasonAlert:");
		static readonly IntPtr selConnectWindowHandle = Selector.GetHandle ("connectWindow");
		static readonly IntPtr selContent_DidChangeCheckState_Handle = Selector.GetHandle ("content:didChangeCheckState:");
		static readonly IntPtr selContent_DidChangeEnable_Handle = Selector.GetHandle ("content:didChangeEnable:");
		static readonly IntPtr selContent_DidChangeItemCount_Handle = Selector.GetHandle ("content:didChangeItemCount:");
		static readonly IntPtr selContent_DidChangeState_Handle = Selector.GetHandle ("content:didChangeState:");
		static readonly IntPtr selDecryptBackupFileResult_Handle = Selector.GetHandle ("decryptBackupFileResult:");
		/// <summary>
		/// ChangeDestinationClearState sends this selector exactly as spelled here. A search for
		/// the managed name will not find the native method, so search on this string instead.
		/// </summary>
		static readonly IntPtr selDestionationDidChangeClearState_Handle = Selector.GetHandle ("destionationDidChangeClearState:");
		/// <summary>
		/// deviceDisConnectForSE sends this shorter selector, and wipeDeviceWillRestartForSE and
		/// ChangeStartCopyEnabled likewise use selectors whose names differ from their managed
		/// methods.
		/// </summary>
		static readonly IntPtr selDeviceDisConnectHandle = Selector.GetHandle ("deviceDisConnect");
		static readonly IntPtr selDisplayChildItem_Handle = Selector.GetHandle ("displayChildItem:");
		static readonly IntPtr selDisplayiOSRecoveryModeView_Handle = Selector.GetHandle ("displayiOSRecoveryModeView:");
		static readonly IntPtr selFeedbackWindowHandle = Selector.GetHandle ("feedbackWindow");
		static readonly IntPtr selGetBlackBerryPasswordWithAccount_WithPIN_Handle = Selector.GetHandle ("getBlackBerryPasswordWithAccount:withPIN:");
		static readonly IntPtr selGroup_DidChangeFinishItemCount_Handle = Selector.GetHandle ("group:didChangeFinishItemCount:");
		static readonly IntPtr selGroup_DidChangeState_Handle = Selector.GetHandle ("group:didChangeState:");
		static readonly IntPtr selHideAboutPanelHandle = Selector.GetHandle ("hideAboutPanel");
		static readonly IntPtr selICloudDownloadProgress_Size_Handle = Selector.GetHandle ("iCloudDownloadProgress:size:");
		static readonly IntPtr selICloudDownloadResult_Handle = Selector.GetHandle ("iCloudDownloadResult:");
		static readonly IntPtr selICloudLoginResult_Handle = Selector.GetHandle ("iCloudLoginResult:");
		static readonly IntPtr selInitializeFeedback_UserEmail_Handle = Selector.GetHandle ("initializeFeedback:userEmail:");
		static readonly IntPtr selInitializeTrialLimit_Handle = Selector.GetHandle ("initializeTrialLimit:");
		static readonly IntPtr selIosRecommendationWindowHandle = Selector.GetHandle ("iosRecommendationWindow");
		static readonly IntPtr selIsAuthHandle = Selector.GetHandle ("isAuth");
		static readonly IntPtr selIsLoginHandle = Selector.GetHandle ("isLogin");
		static readonly IntPtr selMemberEmailHandle = Selector.GetHandle ("memberEmail");
		static readonly IntPtr selMobile_DidChangeConnectProgress_Handle = Selector.GetHandle ("mobile:didChangeConnectProgress:");
		static readonly IntPtr selMobile_DidChangeIcon_Handle = Selector.GetHandle ("mobile:didChangeIcon:");
		static readonly IntPtr selMobile_DidChangeName_Handle = Selector.GetHandle ("mobile:didChangeName:");
		static readonly IntPtr selMobile_DidChangeState_Handle = Selector.GetHandle ("mobile:didChangeState:");
		static readonly IntPtr selMobile_DidChangeTotalCapacity_Handle = Selector.GetHandle ("mobile:didChangeTotalCapacity:");
		static readonly IntPtr selMobile_DidInstallDeamon_Handle = Selector.GetHandle ("mobile:didInstallDeamon:");
		static readonly IntPtr selMobileDidChangeConnectCount_Handle = Selector.GetHandle ("mobileDidChangeConnectCount:");
		static readonly IntPtr selModeChanged_Restore_Handle = Selector.GetHandle ("modeChanged:restore:");
		static readonly IntPtr selOpenConfirmWipeWindowHandle = Selector.GetHandle ("openConfirmWipeWindow");
		static readonly IntPtr selOpenRestoreWindowHandle = Selector.GetHandle ("openRestoreWindow");
		static readonly IntPtr selOpenWipeWindowForSEHandle = Selector.GetHandle ("openWipeWindowForSE");
		static readonly IntPtr selPassWordFromiOSBackupEncryWindowHandle = Selector.GetHandle ("passWordFromiOSBackupEncryWindow");
		static readonly IntPtr selRegistVerifyThreadHandle = Selector.GetHandle ("registVerifyThread");
		static readonly IntPtr selRunWAFLimitAlert_Handle = Selector.GetHandle ("runWAFLimitAlert:");
		static readonly IntPtr selSetCollectDelegate_Handle = Selector.GetHandle ("setCollectDelegate:");
		static readonly IntPtr selSetDelegate_Handle = Selector.GetHandle ("setDelegate:");
		static readonly IntPtr selSetFlipEnabled_Handle = Selector.GetHandle ("setFlipEnabled:");
		static readonly IntPtr selSetRestoreData_Handle = Selector.GetHandle ("setRestoreData:");
		static readonly IntPtr selSetTransferEnabled_Handle = Selector.GetHandle ("setTransferEnabled:");
		static readonly IntPtr selSetiTunesMusicSelectSize_Handle = Selector.GetHandle ("setiTunesMusicSelectSize:");
		static readonly IntPtr selShowAboutPanelHandle = Selector.GetHandle ("showAboutPanel");
		static readonly IntPtr selShowBlackBerryGuideHandle = Selector.GetHandle ("showBlackBerryGuide");
		static readonly IntPtr selTask_DidChangeState_Handle = Selector.GetHandle ("task:didChangeState:");
		static readonly IntPtr selTask_DidChangeTransferProgress_Handle = Selector.GetHandle ("task:didChangeTransferProgress:");
		static readonly IntPtr selTask_DidFailWithErrorCode_Handle = Selector.GetHandle ("task:didFailWithErrorCode:");
		static readonly IntPtr selTask_DidFailWithErrorDescription_Handle = Selector.GetHandle ("task:didFailWithErrorDescription:");
		static readonly IntPtr selTransferDidStartHandle = Selector.GetHandle ("transferDidStart");
		static readonly IntPtr selTransferLimitTimesHandle = Selector.GetHandle ("transferLimitTimes");
		static readonly IntPtr selTransferProgressDidChanged_Handle = Selector.GetHandle ("transferProgressDidChanged:");
		static readonly IntPtr selTransferStateDidChanged_Handle = Selector.GetHandle ("transferStateDidChanged:");
		/// <summary>
		/// Four colons mean four positional arguments. transferTaskForSE must pass cate, the status
		/// value, the progress value and the task ID in exactly this order, since all four travel
		/// as plain ints and a swap would still compile.
		/// </summary>
		static readonly IntPtr selTransferTaskForSE_Status_Progress_TaskID_Handle = Selector.GetHandle ("transferTaskForSE:status:progress:taskID:");
		static readonly IntPtr selTransferWillStart_Handle = Selector.GetHandle ("transferWillStart:");
		static readonly IntPtr selTransferWindowHandle = Selector.GetHandle ("transferWindow");
		static readonly IntPtr selTrialLimitWindowHandle = Selector.GetHandle ("trialLimitWindow");
		static readonly IntPtr selTrialLimitWindowReturnStatusHandle = Selector.GetHandle ("trialLimitWindowReturnStatus");
		static readonly IntPtr selUsbDebugTipWindowHandle = Selector.GetHandle ("usbDebugTipWindow");
		static readonly IntPtr selWipeDeviceWillRestartHandle = Selector.GetHandle ("wipeDeviceWillRestart");
		/// <summary>
		/// The native class handle is resolved by name once. ClassHandle returns it, so the runtime
		/// can tell which Objective-C class backs instances of this type, including instances it
		/// wraps around native objects it did not allocate itself.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("Transface");
		
		/// <summary>
		/// Creates a new native Transface. The base constructor receives NSObjectFlag.Empty, so it
		/// sends no init of its own, and this constructor sends init itself and keeps the object
		/// that init returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public Transface () : base (NSObjectFlag.Empty)
		{
			// IsDirectBinding is true only when this instance's runtime type is declared in the
			// same assembly as the Messaging helpers, which is the case for Transface itself. An
			// instance of a subclass declared in another assembly gets false, and every call then
			// goes through SuperHandle.
			IsDirectBinding = GetType ().Assembly == Transface_Main_x64.Messaging.this_assembly;
			if (IsDirectBinding) {
				// In Objective-C, init may return a different object than the one allocated. The
				// handle that comes back from the message, not the current Handle, is therefore
				// the one passed to InitializeHandle.
				InitializeHandle (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, Selector.GetHandle ("init")), "init");
			} else {
				// For a subclass declared in another assembly, init goes to the native superclass
				// through objc_msgSendSuper. Sending it to Handle could dispatch back into an init
				// exported by that managed subclass.
				InitializeHandle (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Sends no init to the native side. A subclass that uses this constructor has to
		/// initialize the native object itself before it calls any member here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected Transface (NSObjectFlag t) : base (t)
		{
			// This constructor and the handle constructor below apply the same assembly test as
			// the public one, so the direct or super dispatch choice never depends on how an
			// instance was created.
			IsDirectBinding = GetType ().Assembly == Transface_Main_x64.Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native Transface that already exists, for example when the runtime turns a
		/// returned pointer into a managed object. No init is sent, and the given handle is used as
		/// it is.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal Transface (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Transface_Main_x64.Messaging.this_assembly;
		}

		/// <summary>
		/// Reports the cached native class, so type checks and wrapper lookups on the managed side
		/// match the Objective-C class named in the Register attribute.
		/// </summary>
		public override IntPtr ClassHandle {
			get {
				return class_ptr;
			}
		}

		/// <summary>
		/// Only the group ID is sent, as a plain int. Nothing here checks that nGroupID was first
		/// registered through AddTransferGroup, and SetGroupFinishItemCount is the variant that
		/// passes an explicit count.
		/// </summary>
		[Export ("addGroupFinishItemCount:")]
		public virtual void AddGroupFinishItemCount (int nGroupID)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int (this.Handle, selAddGroupFinishItemCount_Handle, nGroupID);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selAddGroupFinishItemCount_Handle, nGroupID);
			}
		}

		/// <summary>
		/// The TransferContent value travels as its int value in the middle slot, matching
		/// forContent:. For example, AddTransferGroup(3, c, 12) sends 3, then (int) c, then 12.
		/// Swapping nGroupID and nSubItemCount would still compile, because both are int.
		/// </summary>
		[Export ("addTransferGroup:forContent:itemCount:")]
		public virtual void AddTransferGroup (int nGroupID, TransferContent nContent, int nSubItemCount)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int_int (this.Handle, selAddTransferGroup_ForContent_ItemCount_Handle, nGroupID, (int) nContent, nSubItemCount);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int_int (this.SuperHandle, selAddTransferGroup_ForContent_ItemCount_Handle, nGroupID, (int) nContent, nSubItemCount);
			}
		}

		/// <summary>
		/// A null title throws before any native string is created, so that path has nothing to
		/// release. Otherwise the title is copied into a native NSString for the length of the
		/// message, and the task and group IDs pass unchanged on either side of it.
		/// </summary>
		[Export ("addTransferTask:title:inGroup:")]
		public virtual void AddTransferTask (int nTaskID, string title, int nGroupID)
		{
			if (title == null)
				throw new ArgumentNullException ("title");
			// native_title stays valid only until the ReleaseNative call below. If the native
			// method needs the text later, it must keep its own reference to it.
			var native_title = NSString.CreateNative (title);
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_IntPtr_int (this.Handle, selAddTransferTask_Title_InGroup_Handle, nTaskID, native_title, nGroupID);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_IntPtr_int (this.SuperHandle, selAddTransferTask_Title_InGroup_Handle, nTaskID, native_title, nGroupID);
			}
			// Releases the temporary string only after the message has returned, because the
			// native side reads it while the call is running.
			NSString.ReleaseNative (native_title);
		}

		/// <summary>
		/// The managed name drops the "Did" that appears in the selector. A null key throws
		/// ArgumentNullException before any message is sent, whatever errorCode and pwIsValid are.
		/// Otherwise the arguments go out in selector order: the error code as an int, the validity
		/// flag as a bool, then the key as a native string.
		/// </summary>
		[Export ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:")]
		public virtual void BB10PasswordValidOrBackupDecryptFinished (int errorCode, bool pwIsValid, string key)
		{
			if (key == null)
				throw new ArgumentNullException ("key");
			var native_key = NSString.CreateNative (key);
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_bool_IntPtr (this.Handle, selBB10PasswordValidOrBackupDecryptDidFinished_PasswordIsValid_Key_Handle, errorCode, pwIsValid, native_key);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_bool_IntPtr (this.SuperHandle, selBB10PasswordValidOrBackupDecryptDidFinished_PasswordIsValid_Key_Handle, errorCode, pwIsValid, native_key);
			}
			NSString.ReleaseNative (native_key);
		}

		/// <summary>
		/// Sends the single bool through a selector whose spelling differs from the method name.
		/// The managed side keeps no copy of the clear state and cannot read it back.
		/// </summary>
		[Export ("destionationDidChangeClearState:")]
		public virtual void ChangeDestinationClearState (bool bClear)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_bool (this.Handle, selDestionationDidChangeClearState_Handle, bClear);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDestionationDidChangeClearState_Handle, bClear);
			}
		}

		/// <summary>
		/// Although it is named like a setter, this sends setFlipEnabled: as an ordinary method
		/// call. There is no matching getter, so the flag can only be pushed to the native side.
		/// </summary>
		[Export ("setFlipEnabled:")]
		public virtual void ChangeFlipEnabled (bool bEnabled)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_bool (this.Handle, selSetFlipEnabled_Handle, bEnabled);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetFlipEnabled_Handle, bEnabled);
			}
		}

		/// <summary>
		/// Sends nCount unchanged, including zero or negative values, because no range check is
		/// made before the message.
		/// </summary>
		[Export ("mobileDidChangeConnectCount:")]
		public virtual void ChangeMobieConnectCount (int nCount)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int (this.Handle, selMobileDidChangeConnectCount_Handle, nCount);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selMobileDidChangeConnectCount_Handle, nCount);
			}
		}

		/// <summary>
		/// MobileIdentifier goes out as its int value and fProgress as a float, with no clamping
		/// here. For example, (id, 0.25f) sends (int) id and 0.25 exactly as given.
		/// </summary>
		[Export ("mobile:didChangeConnectProgress:")]
		public virtual void ChangeMobileConnectProgress (MobileIdentifier nMobileID, float fProgress)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_float (this.Handle, selMobile_DidChangeConnectProgress_Handle, (int) nMobileID, fProgress);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_float (this.SuperHandle, selMobile_DidChangeConnectProgress_Handle, (int) nMobileID, fProgress);
			}
		}

		/// <summary>
		/// The icon must be non-null because its Handle is read. The image's existing native handle
		/// is passed directly, so unlike the string-taking methods, no temporary native object is
		/// created or released.
		/// </summary>
		[Export ("mobile:didChangeIcon:")]
		public virtual void ChangeMobileIcon (MobileIdentifier nMobileID, NSImage icon)
		{
			if (icon == null)
				throw new ArgumentNullException ("icon");
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selMobile_DidChangeIcon_Handle, (int) nMobileID, icon.Handle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selMobile_DidChangeIcon_Handle, (int) nMobileID, icon.Handle);
			}
		}

		/// <summary>
		/// Sends the device ID as an int and isInstall as a bool, in the order given by the
		/// selector.
		/// </summary>
		[Export ("mobile:didInstallDeamon:")]
		public virtual void ChangeMobileInstallDeamon (MobileIdentifier nMobileID, bool isInstall)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_bool (this.Handle, selMobile_DidInstallDeamon_Handle, (int) nMobileID, isInstall);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selMobile_DidInstallDeamon_Handle, (int) nMobileID, isInstall);
			}
		}

		/// <summary>
		/// strName is checked, copied into a native NSString for the length of the message, and
		/// then released. The identifier is cast to int in the first slot.
		/// </summary>
		[Export ("mobile:didChangeName:")]
		public virtual void ChangeMobileName (MobileIdentifier nMobileID, string strName)
		{
			if (strName == null)
				throw new ArgumentNullException ("strName");
			var native_strName = NSString.CreateNative (strName);
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selMobile_DidChangeName_Handle, (int) nMobileID, native_strName);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selMobile_DidChangeName_Handle, (int) nMobileID, native_strName);
			}
			NSString.ReleaseNative (native_strName);
		}

		/// <summary>
		/// Both enums cross the boundary as their int values. If either enum's numbering changed,
		/// the native side would read different states even though the managed code still compiles.
		/// </summary>
		[Export ("mobile:didChangeState:")]
		public virtual void ChangeMobileState (MobileIdentifier nMobileID, MobileState nState)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int (this.Handle, selMobile_DidChangeState_Handle, (int) nMobileID, (int) nState);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selMobile_DidChangeState_Handle, (int) nMobileID, (int) nState);
			}
		}

		/// <summary>
		/// capacity is sent as a 64-bit value, so sizes beyond the int range pass through intact.
		/// For example, 68719476736 bytes is larger than int.MaxValue (2147483647) and still
		/// arrives unchanged.
		/// </summary>
		[Export ("mobile:didChangeTotalCapacity:")]
		public virtual void ChangeMobileTotalCapacity (MobileIdentifier nMobileID, long capacity)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_Int64 (this.Handle, selMobile_DidChangeTotalCapacity_Handle, (int) nMobileID, capacity);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_Int64 (this.SuperHandle, selMobile_DidChangeTotalCapacity_Handle, (int) nMobileID, capacity);
			}
		}

		/// <summary>
		/// The managed name speaks of copying, but the message sent is setTransferEnabled:, so
		/// native code handles this bool under the transfer name.
		/// </summary>
		[Export ("setTransferEnabled:")]
		public virtual void ChangeStartCopyEnabled (bool bEnabled)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_bool (this.Handle, selSetTransferEnabled_Handle, bEnabled);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetTransferEnabled_Handle, bEnabled);
			}
		}

		/// <summary>
		/// Both arguments are checked before the phone name is converted, so a null argument throws
		/// with nothing allocated. The array goes out by its own handle. The returned pointer is
		/// wrapped with GetNSObject&lt;NSAlert&gt;, which yields null for nil and the existing
		/// wrapper if one is already known.
		/// </summary>
		[Export ("clearDataAlert:withPhone:")]
		public virtual NSAlert ClearDataAlert (NSArray transferContents, string phoneName)
		{
			if (transferContents == null)
				throw new ArgumentNullException ("transferContents");
			if (phoneName == null)
				throw new ArgumentNullException ("phoneName");
			var native_phoneName = NSString.CreateNative (phoneName);
			// ret holds the wrapped alert so that the native phone name can be released after the
			// message and before the method returns.
			NSAlert ret;
			if (IsDirectBinding) {
				ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, selClearDataAlert_WithPhone_Handle, transferContents.Handle, native_phoneName));
			} else {
				ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selClearDataAlert_WithPhone_Handle, transferContents.Handle, native_phoneName));
			}
			NSString.ReleaseNative (native_phoneName);
			return ret;
		}

		/// <summary>
		/// Takes no arguments and returns nothing. CloseWipeWindow is the matching call for the
		/// wipe window.
		/// </summary>
		[Export ("closeTransferWindow")]
		public virtual void CloseTransferWindow ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selCloseTransferWindowHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selCloseTransferWindowHandle);
			}
		}

		[Export ("closeWipeWindow")]
		public virtual void CloseWipeWindow ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selCloseWipeWindowHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selCloseWipeWindowHandle);
			}
		}

		/// <summary>
		/// With no native string to release, each branch returns directly. The alert ID is sent as
		/// its int value, and a nil result comes back as null.
		/// </summary>
		[Export ("commonAlert:")]
		public virtual NSAlert CommonAlert (TransferAlertID nAlertID)
		{
			if (IsDirectBinding) {
				return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend_int (this.Handle, selCommonAlert_Handle, (int) nAlertID));
			} else {
				return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selCommonAlert_Handle, (int) nAlertID));
			}
		}

		/// <summary>
		/// Works like CommonAlert but also passes aString as a temporary native NSString. The
		/// string is released only after the alert pointer has been wrapped into ret.
		/// </summary>
		[Export ("commonAlert:withString:")]
		public virtual NSAlert CommonAlertWithString (TransferAlertID nAlertID, string aString)
		{
			if (aString == null)
				throw new ArgumentNullException ("aString");
			var native_aString = NSString.CreateNative (aString);
			NSAlert ret;
			if (IsDirectBinding) {
				ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend_int_IntPtr (this.Handle, selCommonAlert_WithString_Handle, (int) nAlertID, native_aString));
			} else {
				ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selCommonAlert_WithString_Handle, (int) nAlertID, native_aString));
			}
			NSString.ReleaseNative (native_aString);
			return ret;
		}

		/// <summary>
		/// Both names are checked before either is converted, so a null destinationPhoneName throws
		/// before a native string for sourcePhoneName exists. The two temporary handles are
		/// released after the result has been wrapped.
		/// </summary>
		[Export ("confirmContentAlert:destinationPhone:")]
		public virtual NSAlert ConfirmContentAlert (string sourcePhoneName, string destinationPhoneName)
		{
			if (sourcePhoneName == null)
				throw new ArgumentNullException ("sourcePhoneName");
			if (destinationPhoneName == null)
				throw new ArgumentNullException ("destinationPhoneName");
			var native_sourcePhoneName = NSString.CreateNative (sourcePhoneName);
			var native_destinationPhoneName = NSString.CreateNative (destinationPhoneName);
			NSAlert ret;
			if (IsDirectBinding) {
				ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, selConfirmContentAlert_DestinationPhone_Handle, native_sourcePhoneName, native_destinationPhoneName));
			} else {
				ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selConfirmContentAlert_DestinationPhone_Handle, native_sourcePhoneName, native_destinationPhoneName));
			}
			NSString.ReleaseNative (native_sourcePhoneName);
			NSString.ReleaseNative (native_destinationPhoneName);
			return ret;
		}

		/// <summary>
		/// Sends the system type as its int value and returns the native alert wrapped as NSAlert,
		/// or null if the native side returns nil.
		/// </summary>
		[Export ("connectFailReasonAlert:")]
		public virtual NSAlert ConnectFailReasonAlert (MobileSystemType nType)
		{
			if (IsDirectBinding) {
				return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend_int (this.Handle, selConnectFailReasonAlert_Handle, (int) nType));
			} else {
				return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSAlert> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selConnectFailReasonAlert_Handle, (int) nType));
			}
		}

		/// <summary>
		/// Sends a single bool through displayChildItem:. There is no matching getter on the
		/// managed side.
		/// </summary>
		[Export ("displayChildItem:")]
		public virtual void DisplayChildItem (bool flag)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_bool (this.Handle, selDisplayChildItem_Handle, flag);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDisplayChildItem_Handle, flag);
			}
		}

		/// <summary>
		/// Mirrors ShowAboutPanel. Both are argument-free messages, and no state is tracked here to
		/// show whether the panel is open.
		/// </summary>
		[Export ("hideAboutPanel")]
		public virtual void HideAboutPanel ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selHideAboutPanelHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selHideAboutPanelHandle);
			}
		}

		/// <summary>
		/// Neither argument is checked here. A null productLogPaths is sent as a nil pointer, and
		/// userEmail is converted to a temporary native string that is released after the message
		/// returns.
		/// </summary>
		[Export ("initializeFeedback:userEmail:")]
		public virtual void InitializeFeedback (NSArray productLogPaths, string userEmail)
		{
			var native_userEmail = NSString.CreateNative (userEmail);
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selInitializeFeedback_UserEmail_Handle, productLogPaths == null ? IntPtr.Zero : productLogPaths.Handle, native_userEmail);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selInitializeFeedback_UserEmail_Handle, productLogPaths == null ? IntPtr.Zero : productLogPaths.Handle, native_userEmail);
			}
			NSString.ReleaseNative (native_userEmail);
		}

		/// <summary>
		/// A null contacts array is allowed and is sent as a nil pointer rather than throwing.
		/// </summary>
		[Export ("initializeTrialLimit:")]
		public virtual void InitializeTrialLimit (NSArray contacts)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_IntPtr (this.Handle, selInitializeTrialLimit_Handle, contacts == null ? IntPtr.Zero : contacts.Handle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selInitializeTrialLimit_Handle, contacts == null ? IntPtr.Zero : contacts.Handle);
			}
		}

		/// <summary>
		/// The enum result goes out as an int. fileinfos is required, and a null array throws
		/// before anything is sent.
		/// </summary>
		[Export ("ParseiCloudBackupInfoResult:Fileinfos:")]
		public virtual void ParseiCloudBackupInfoResult (ParseBackupInfoResult result, NSArray fileinfos)
		{
			if (fileinfos == null)
				throw new ArgumentNullException ("fileinfos");
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selParseiCloudBackupInfoResult_Fileinfos_Handle, (int) result, fileinfos.Handle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selParseiCloudBackupInfoResult_Fileinfos_Handle, (int) result, fileinfos.Handle);
			}
		}

		/// <summary>
		/// Converts the returned native string to a managed string. NSString.FromHandle gives null
		/// when the native method returns nil, so callers must handle a null password.
		/// </summary>
		[Export ("passWordFromiOSBackupEncryWindow")]
		public virtual string PassWordFromiOSBackupEncryWindow ()
		{
			if (IsDirectBinding) {
				return NSString.FromHandle (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selPassWordFromiOSBackupEncryWindowHandle));
			} else {
				return NSString.FromHandle (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPassWordFromiOSBackupEncryWindowHandle));
			}
		}

		/// <summary>
		/// Returns the native NSThread wrapped as a managed object. If the native side returns nil,
		/// the result is null.
		/// </summary>
		[Export ("registVerifyThread")]
		public virtual NSThread RegistVerifyThread ()
		{
			if (IsDirectBinding) {
				return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSThread> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selRegistVerifyThreadHandle));
			} else {
				return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSThread> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegistVerifyThreadHandle));
			}
		}

		/// <summary>
		/// The managed "Set" name maps to a native did-change selector. The content enum travels as
		/// an int and the check state as a bool.
		/// </summary>
		[Export ("content:didChangeCheckState:")]
		public virtual void SetContentChecked (TransferContent nContent, bool bChecked)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_bool (this.Handle, selContent_DidChangeCheckState_Handle, (int) nContent, bChecked);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selContent_DidChangeCheckState_Handle, (int) nContent, bChecked);
			}
		}

		/// <summary>
		/// Sends the enable flag for one content kind, keyed by the enum's int value.
		/// </summary>
		[Export ("content:didChangeEnable:")]
		public virtual void SetContentEnable (TransferContent nContent, bool bEnable)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_bool (this.Handle, selContent_DidChangeEnable_Handle, (int) nContent, bEnable);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selContent_DidChangeEnable_Handle, (int) nContent, bEnable);
			}
		}

		/// <summary>
		/// Sends nItemCount unchanged. AddTransferGroup carries its own item count separately for
		/// groups.
		/// </summary>
		[Export ("content:didChangeItemCount:")]
		public virtual void SetContentItemCount (TransferContent nContent, int nItemCount)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int (this.Handle, selContent_DidChangeItemCount_Handle, (int) nContent, nItemCount);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selContent_DidChangeItemCount_Handle, (int) nContent, nItemCount);
			}
		}

		/// <summary>
		/// Both the content kind and its new state travel as int values of their enums.
		/// </summary>
		[Export ("content:didChangeState:")]
		public virtual void SetContentState (TransferContent nContent, TransferContentState nState)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int (this.Handle, selContent_DidChangeState_Handle, (int) nContent, (int) nState);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selContent_DidChangeState_Handle, (int) nContent, (int) nState);
			}
		}

		/// <summary>
		/// Passes an explicit finished count, where AddGroupFinishItemCount sends only the group
		/// ID. For example, (2, 5) sends group 2 and count 5.
		/// </summary>
		[Export ("group:didChangeFinishItemCount:")]
		public virtual void SetGroupFinishItemCount (int nGroupID, int nFinishedItemCount)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int (this.Handle, selGroup_DidChangeFinishItemCount_Handle, nGroupID, nFinishedItemCount);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selGroup_DidChangeFinishItemCount_Handle, nGroupID, nFinishedItemCount);
			}
		}

		/// <summary>
		/// Sends the group ID and the TransferGroupState as its int value.
		/// </summary>
		[Export ("group:didChangeState:")]
		public virtual void SetGroupState (int nGroupID, TransferGroupState nState)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int (this.Handle, selGroup_DidChangeState_Handle, nGroupID, (int) nState);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selGroup_DidChangeState_Handle, nGroupID, (int) nState);
			}
		}

		/// <summary>
		/// data must be non-null. Its native handle is passed directly, with no copying on the
		/// managed side.
		/// </summary>
		[Export ("setRestoreData:")]
		public virtual void SetRestoreData (NSArray data)
		{
			if (data == null)
				throw new ArgumentNullException ("data");
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetRestoreData_Handle, data.Handle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetRestoreData_Handle, data.Handle);
			}
		}

		/// <summary>
		/// One of two ways to report a task failure. This one sends a KnowedTaskErrorCode as an
		/// int, and SetTaskFailErrorDescription sends free text instead.
		/// </summary>
		[Export ("task:didFailWithErrorCode:")]
		public virtual void SetTaskFailErrorCode (int nTaskID, KnowedTaskErrorCode nErrorCode)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int (this.Handle, selTask_DidFailWithErrorCode_Handle, nTaskID, (int) nErrorCode);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selTask_DidFailWithErrorCode_Handle, nTaskID, (int) nErrorCode);
			}
		}

		/// <summary>
		/// errorDescription is checked, copied into a native string, and released once the message
		/// returns.
		/// </summary>
		[Export ("task:didFailWithErrorDescription:")]
		public virtual void SetTaskFailErrorDescription (int nTaskID, string errorDescription)
		{
			if (errorDescription == null)
				throw new ArgumentNullException ("errorDescription");
			var native_errorDescription = NSString.CreateNative (errorDescription);
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selTask_DidFailWithErrorDescription_Handle, nTaskID, native_errorDescription);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selTask_DidFailWithErrorDescription_Handle, nTaskID, native_errorDescription);
			}
			NSString.ReleaseNative (native_errorDescription);
		}

		/// <summary>
		/// Sends the task ID and a float progress with no clamping. For example, (7, 0.5f) arrives
		/// as 7 and 0.5.
		/// </summary>
		[Export ("task:didChangeTransferProgress:")]
		public virtual void SetTaskProgress (int nTaskID, float fProgress)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_float (this.Handle, selTask_DidChangeTransferProgress_Handle, nTaskID, fProgress);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_float (this.SuperHandle, selTask_DidChangeTransferProgress_Handle, nTaskID, fProgress);
			}
		}

		/// <summary>
		/// Sends the task ID with the TransferTaskState as its int value.
		/// </summary>
		[Export ("task:didChangeState:")]
		public virtual void SetTaskState (int nTaskID, TransferTaskState nState)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int (this.Handle, selTask_DidChangeState_Handle, nTaskID, (int) nState);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selTask_DidChangeState_Handle, nTaskID, (int) nState);
			}
		}

		/// <summary>
		/// Sends only the overall transfer state as an int, with no task or group ID.
		/// </summary>
		[Export ("transferStateDidChanged:")]
		public virtual void SetTranferState (TransferState nState)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int (this.Handle, selTransferStateDidChanged_Handle, (int) nState);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selTransferStateDidChanged_Handle, (int) nState);
			}
		}

		/// <summary>
		/// The single float describes the whole transfer, unlike SetTaskProgress, which is keyed by
		/// task ID.
		/// </summary>
		[Export ("transferProgressDidChanged:")]
		public virtual void SetTransferProgress (float fProgress)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_float (this.Handle, selTransferProgressDidChanged_Handle, fProgress);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_float (this.SuperHandle, selTransferProgressDidChanged_Handle, fProgress);
			}
		}

		/// <summary>
		/// The size is passed as text rather than as a number, so any formatting is done by the
		/// caller before this call.
		/// </summary>
		[Export ("setiTunesMusicSelectSize:")]
		public virtual void SetiTunesMusicSelectSize (string size)
		{
			if (size == null)
				throw new ArgumentNullException ("size");
			var native_size = NSString.CreateNative (size);
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetiTunesMusicSelectSize_Handle, native_size);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetiTunesMusicSelectSize_Handle, native_size);
			}
			NSString.ReleaseNative (native_size);
		}

		/// <summary>
		/// Argument-free message, paired with HideAboutPanel.
		/// </summary>
		[Export ("showAboutPanel")]
		public virtual void ShowAboutPanel ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selShowAboutPanelHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selShowAboutPanelHandle);
			}
		}

		/// <summary>
		/// TransferWillStart takes the mode, while this notice takes no arguments.
		/// </summary>
		[Export ("transferDidStart")]
		public virtual void TransferDidStart ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selTransferDidStartHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selTransferDidStartHandle);
			}
		}

		/// <summary>
		/// Returns the native int unchanged. Nothing on this side interprets the value.
		/// </summary>
		[Export ("transferLimitTimes")]
		public virtual int TransferLimitTimes ()
		{
			if (IsDirectBinding) {
				return Transface_Main_x64.Messaging.int_objc_msgSend (this.Handle, selTransferLimitTimesHandle);
			} else {
				return Transface_Main_x64.Messaging.int_objc_msgSendSuper (this.SuperHandle, selTransferLimitTimesHandle);
			}
		}

		/// <summary>
		/// The TransMode value is sent as an int. modeChanged also sends a TransMode, together with
		/// a RestoreMode.
		/// </summary>
		[Export ("transferWillStart:")]
		public virtual void TransferWillStart (TransMode mode)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int (this.Handle, selTransferWillStart_Handle, (int) mode);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selTransferWillStart_Handle, (int) mode);
			}
		}

		/// <summary>
		/// The managed name differs from the trialLimitWindowReturnStatus selector. The int result
		/// is returned as is.
		/// </summary>
		[Export ("trialLimitWindowReturnStatus")]
		public virtual int TrialLimitWindowStatusCode ()
		{
			if (IsDirectBinding) {
				return Transface_Main_x64.Messaging.int_objc_msgSend (this.Handle, selTrialLimitWindowReturnStatusHandle);
			} else {
				return Transface_Main_x64.Messaging.int_objc_msgSendSuper (this.SuperHandle, selTrialLimitWindowReturnStatusHandle);
			}
		}

		/// <summary>
		/// Takes an NSString rather than a string, so its existing handle is passed and no
		/// temporary is created or released. A null deviceID is sent as nil, and the int result is
		/// returned raw.
		/// </summary>
		[Export ("authStatus:")]
		public virtual int authStatus (NSString deviceID)
		{
			if (IsDirectBinding) {
				return Transface_Main_x64.Messaging.int_objc_msgSend_IntPtr (this.Handle, selAuthStatus_Handle, deviceID == null ? IntPtr.Zero : deviceID.Handle);
			} else {
				return Transface_Main_x64.Messaging.int_objc_msgSendSuper_IntPtr (this.SuperHandle, selAuthStatus_Handle, deviceID == null ? IntPtr.Zero : deviceID.Handle);
			}
		}

		/// <summary>
		/// Same argument handling as authStatus, but it sends authWithDeviceid:, and its int result
		/// is likewise not interpreted here.
		/// </summary>
		[Export ("authWithDeviceid:")]
		public virtual int authWithDeviceid (NSString deviceID)
		{
			if (IsDirectBinding) {
				return Transface_Main_x64.Messaging.int_objc_msgSend_IntPtr (this.Handle, selAuthWithDeviceid_Handle, deviceID == null ? IntPtr.Zero : deviceID.Handle);
			} else {
				return Transface_Main_x64.Messaging.int_objc_msgSendSuper_IntPtr (this.SuperHandle, selAuthWithDeviceid_Handle, deviceID == null ? IntPtr.Zero : deviceID.Handle);
			}
		}

		/// <summary>
		/// Reports the outcome as a single bool.
		/// </summary>
		[Export ("decryptBackupFileResult:")]
		public virtual void decryptBackupFileResult (bool success)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_bool (this.Handle, selDecryptBackupFileResult_Handle, success);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDecryptBackupFileResult_Handle, success);
			}
		}

		/// <summary>
		/// The "ForSE" suffix exists only in the managed name. The native selector is
		/// deviceDisConnect.
		/// </summary>
		[Export ("deviceDisConnect")]
		public virtual void deviceDisConnectForSE ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selDeviceDisConnectHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selDeviceDisConnectHandle);
			}
		}

		/// <summary>
		/// The mode is a raw int with no enum behind it, and the returned window is wrapped as
		/// NSWindow, or null for nil.
		/// </summary>
		[Export ("displayiOSRecoveryModeView:")]
		public virtual NSWindow displayiOSRecoveryModeView (int mode)
		{
			if (IsDirectBinding) {
				return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend_int (this.Handle, selDisplayiOSRecoveryModeView_Handle, mode));
			} else {
				return global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selDisplayiOSRecoveryModeView_Handle, mode));
			}
		}

		/// <summary>
		/// Returns nothing, so any result must come back through another path. Both strings are
		/// checked before either is converted, and both are released after the message returns.
		/// </summary>
		[Export ("getBlackBerryPasswordWithAccount:withPIN:")]
		public virtual void getBlackBerryPasswordWithAccount (string account, string strPIN)
		{
			if (account == null)
				throw new ArgumentNullException ("account");
			if (strPIN == null)
				throw new ArgumentNullException ("strPIN");
			var native_account = NSString.CreateNative (account);
			var native_strPIN = NSString.CreateNative (strPIN);
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selGetBlackBerryPasswordWithAccount_WithPIN_Handle, native_account, native_strPIN);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selGetBlackBerryPasswordWithAccount_WithPIN_Handle, native_account, native_strPIN);
			}
			NSString.ReleaseNative (native_account);
			NSString.ReleaseNative (native_strPIN);
		}

		/// <summary>
		/// Both values are 64-bit, so byte counts above int.MaxValue pass through without
		/// truncation.
		/// </summary>
		[Export ("iCloudDownloadProgress:size:")]
		public virtual void iCloudDownloadProgress (long progress, long size)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_Int64_Int64 (this.Handle, selICloudDownloadProgress_Size_Handle, progress, size);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_Int64_Int64 (this.SuperHandle, selICloudDownloadProgress_Size_Handle, progress, size);
			}
		}

		/// <summary>
		/// Sends the DownloadBackupResult as its int value.
		/// </summary>
		[Export ("iCloudDownloadResult:")]
		public virtual void iCloudDownloadResult (DownloadBackupResult result)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int (this.Handle, selICloudDownloadResult_Handle, (int) result);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selICloudDownloadResult_Handle, (int) result);
			}
		}

		/// <summary>
		/// Sends the LogoinAuthResult as its int value.
		/// </summary>
		[Export ("iCloudLoginResult:")]
		public virtual void iCloudLoginResult (LogoinAuthResult result)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int (this.Handle, selICloudLoginResult_Handle, (int) result);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selICloudLoginResult_Handle, (int) result);
			}
		}

		/// <summary>
		/// The native BOOL comes back as a managed bool through bool_objc_msgSend.
		/// </summary>
		[Export ("isAuth")]
		public virtual bool isAuth ()
		{
			if (IsDirectBinding) {
				return Transface_Main_x64.Messaging.bool_objc_msgSend (this.Handle, selIsAuthHandle);
			} else {
				return Transface_Main_x64.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsAuthHandle);
			}
		}

		/// <summary>
		/// Uses the same bool return path as isAuth, with its own selector.
		/// </summary>
		[Export ("isLogin")]
		public virtual bool isLogin ()
		{
			if (IsDirectBinding) {
				return Transface_Main_x64.Messaging.bool_objc_msgSend (this.Handle, selIsLoginHandle);
			} else {
				return Transface_Main_x64.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsLoginHandle);
			}
		}

		/// <summary>
		/// Returns the native string converted to a managed string, or null if the native side
		/// returns nil.
		/// </summary>
		[Export ("memberEmail")]
		public virtual string memberEmail ()
		{
			if (IsDirectBinding) {
				return NSString.FromHandle (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selMemberEmailHandle));
			} else {
				return NSString.FromHandle (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMemberEmailHandle));
			}
		}

		/// <summary>
		/// Two enums are sent in selector order: the TransMode first, then the RestoreMode, both as
		/// ints.
		/// </summary>
		[Export ("modeChanged:restore:")]
		public virtual void modeChanged (TransMode modeType, RestoreMode restoreType)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int (this.Handle, selModeChanged_Restore_Handle, (int) modeType, (int) restoreType);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selModeChanged_Restore_Handle, (int) modeType, (int) restoreType);
			}
		}

		/// <summary>
		/// Argument-free message that returns nothing, so no result is reported back here.
		/// </summary>
		[Export ("openConfirmWipeWindow")]
		public virtual void openConfirmWipeWindow ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selOpenConfirmWipeWindowHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selOpenConfirmWipeWindowHandle);
			}
		}

		/// <summary>
		/// Unlike the other open calls, this returns an int, which is passed back unchanged.
		/// </summary>
		[Export ("openRestoreWindow")]
		public virtual int openRestoreWindow ()
		{
			if (IsDirectBinding) {
				return Transface_Main_x64.Messaging.int_objc_msgSend (this.Handle, selOpenRestoreWindowHandle);
			} else {
				return Transface_Main_x64.Messaging.int_objc_msgSendSuper (this.SuperHandle, selOpenRestoreWindowHandle);
			}
		}

		/// <summary>
		/// The managed name uses a lower-case "f", but the selector openWipeWindowForSE is what is
		/// actually sent.
		/// </summary>
		[Export ("openWipeWindowForSE")]
		public virtual void openWipeWindowforSE ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selOpenWipeWindowForSEHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selOpenWipeWindowForSEHandle);
			}
		}

		/// <summary>
		/// Takes the same TransferAlertID as CommonAlert but returns nothing, so the caller never
		/// receives an NSAlert from this call.
		/// </summary>
		[Export ("runWAFLimitAlert:")]
		public virtual void runWAFLimitAlert (TransferAlertID nAlertID)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int (this.Handle, selRunWAFLimitAlert_Handle, (int) nAlertID);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selRunWAFLimitAlert_Handle, (int) nAlertID);
			}
		}

		/// <summary>
		/// Argument-free message with no return value.
		/// </summary>
		[Export ("showBlackBerryGuide")]
		public virtual void showBlackBerryGuide ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selShowBlackBerryGuideHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selShowBlackBerryGuideHandle);
			}
		}

		/// <summary>
		/// Only status is an enum. cate, value and nTaskID are plain ints, so the compiler cannot
		/// catch them being passed in the wrong order.
		/// </summary>
		[Export ("transferTaskForSE:status:progress:taskID:")]
		public virtual void transferTaskForSE (int cate, WipeStatus status, int value, int nTaskID)
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend_int_int_int_int (this.Handle, selTransferTaskForSE_Status_Progress_TaskID_Handle, cate, (int) status, value, nTaskID);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper_int_int_int_int (this.SuperHandle, selTransferTaskForSE_Status_Progress_TaskID_Handle, cate, (int) status, value, nTaskID);
			}
		}

		/// <summary>
		/// The "ForSE" suffix is not part of the selector sent.
		/// </summary>
		[Export ("wipeDeviceWillRestart")]
		public virtual void wipeDeviceWillRestartForSE ()
		{
			if (IsDirectBinding) {
				Transface_Main_x64.Messaging.void_objc_msgSend (this.Handle, selWipeDeviceWillRestartHandle);
			} else {
				Transface_Main_x64.Messaging.void_objc_msgSendSuper (this.SuperHandle, selWipeDeviceWillRestartHandle);
			}
		}

		/// <summary>
		/// Read-only. Each get sends the message again, with no caching here. GetNSObject reuses an
		/// existing managed wrapper for the same native window and returns null for nil.
		/// </summary>
		public virtual NSWindow AndroidAuthorizeTipWindow {
			[Export ("androidAuthorizeTipWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidAuthorizeTipWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidAuthorizeTipWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Same getter pattern: a fresh message on every read, wrapped as NSWindow.
		/// </summary>
		public virtual NSWindow AndroidRecommendationWindow {
			[Export ("androidRecommendationWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidRecommendationWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidRecommendationWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Same getter pattern: a fresh message on every read, wrapped as NSWindow.
		/// </summary>
		public virtual NSWindow AndroidReconnectTipWindow {
			[Export ("androidReconnectTipWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidReconnectTipWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidReconnectTipWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Write-only, so a delegate, once set, cannot be read back from here. A null value throws,
		/// so clearing the delegate through this property is not possible.
		/// </summary>
		public virtual TransfaceDataCollectDelegate CollectDelegate {
			[Export ("setCollectDelegate:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Transface_Main_x64.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetCollectDelegate_Handle, value.Handle);
				} else {
					Transface_Main_x64.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetCollectDelegate_Handle, value.Handle);
				}
			}
		}
		
		/// <summary>
		/// Same getter pattern: a fresh message on every read, wrapped as NSWindow.
		/// </summary>
		public virtual NSWindow ConnectWindow {
			[Export ("connectWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selConnectWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selConnectWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Write-only, like CollectDelegate. A null value throws, and otherwise the delegate's
		/// native handle is passed.
		/// </summary>
		public virtual TransfaceDelegate Delegate {
			[Export ("setDelegate:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Transface_Main_x64.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, value.Handle);
				} else {
					Transface_Main_x64.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, value.Handle);
				}
			}
		}
		
		/// <summary>
		/// Same getter pattern: a fresh message on every read, wrapped as NSWindow.
		/// </summary>
		public virtual NSWindow FeedbackWindow {
			[Export ("feedbackWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selFeedbackWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFeedbackWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Reads through the capitalized selector cached above.
		/// </summary>
		public virtual NSWindow InstallDeamonWindow {
			[Export ("InstallDeamonWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selInstallDeamonWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selInstallDeamonWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Same getter pattern: a fresh message on every read, wrapped as NSWindow.
		/// </summary>
		public virtual NSWindow LGPTPWindow {
			[Export ("LGPTPWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selLGPTPWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLGPTPWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Reads the transfer window fresh each time. CloseTransferWindow is a separate call.
		/// </summary>
		public virtual NSWindow TransferWindow {
			[Export ("transferWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selTransferWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selTransferWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// Pairs with TrialLimitWindowStatusCode, which reads the window's int result through its
		/// own message.
		/// </summary>
		public virtual NSWindow TrialLimitWindow {
			[Export ("trialLimitWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selTrialLimitWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selTrialLimitWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// The managed name capitalizes USB, but the selector sent is usbDebugTipWindow.
		/// </summary>
		public virtual NSWindow USBDebugTipWindow {
			[Export ("usbDebugTipWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selUsbDebugTipWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selUsbDebugTipWindowHandle));
				}
				return ret;
			}
		}
		
		/// <summary>
		/// The property starts with lower-case "iOS", while the selector is
		/// iosRecommendationWindow.
		/// </summary>
		public virtual NSWindow iOSRecommendationWindow {
			[Export ("iosRecommendationWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSend (this.Handle, selIosRecommendationWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (Transface_Main_x64.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selIosRecommendationWindowHandle));
				}
				return ret;
			}
		}
	}
}
