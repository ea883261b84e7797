/*
 * Exposes static calls on the native Objective-C class registered as TransUtils to managed code.
 * Each static method converts any string argument to a native NSString, sends a cached selector to
 * the class handle through objc_msgSend, converts any result back to a managed value and then
 * frees the temporary native string. Constructors decide once per instance whether messages go
 * straight to the object or through its superclass.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using Transface_Main_x64;

namespace MobileTrans.UI {
	[Register ("TransUtils", true)]
	public class TransUtils : NSObject {
		const string selAddingPercentEncoding_ = "addingPercentEncoding:";
		const string selAutoSaveUpdateReserve = "autoSaveUpdateReserve";
		const string selOsVersionBugFix = "osVersionBugFix";
		const string selOsVersionMajor = "osVersionMajor";
		const string selOsVersionMinor = "osVersionMinor";
		const string selRemovingPercentEncoding_ = "removingPercentEncoding:";
		const string selRunOneInstance = "runOneInstance";
		const string selWarnRegistration_ExitApplication_ = "warnRegistration:exitApplication:";

		/// <summary>
		/// Selector handles are looked up once when the type initializes, so no call has to resolve
		/// a selector name again.
		/// </summary>
		static readonly IntPtr selAddingPercentEncoding_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("addingPercentEncoding:");
		static readonly IntPtr selAutoSaveUpdateReserveHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("autoSaveUpdateReserve");
		static readonly IntPtr selOsVersionBugFixHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("osVersionBugFix");
		static readonly IntPtr selOsVersionMajorHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("osVersionMajor");
		static readonly IntPtr selOsVersionMinorHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("osVersionMinor");
		static readonly IntPtr selRemovingPercentEncoding_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("removingPercentEncoding:");
		static readonly IntPtr selRunOneInstanceHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("runOneInstance");
		static readonly IntPtr selWarnRegistration_ExitApplication_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("warnRegistration:exitApplication:");

		/// <summary>
		/// class_ptr is the receiver of every static message below, so these methods act on the
		/// class itself rather than on an instance.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("TransUtils");

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TransUtils () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, MonoMac.ObjCRuntime.Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, MonoMac.ObjCRuntime.Selector.GetHandle ("init")), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected TransUtils (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal TransUtils (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[Export ("addingPercentEncoding:")]
		public static string AddingPercentEncoding (string urlstr)
		{
			var arg0 = NSString.CreateNative (urlstr);
			// FromHandle turns the returned NSString handle into a managed string, and the native
			// argument is released only after the send so it stays valid for the whole call.
			var ret = NSString.FromHandle (Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selAddingPercentEncoding_Handle, arg0));
			NSString.ReleaseNative (arg0);
			return ret;
		}

		[Export ("autoSaveUpdateReserve")]
		public static bool AutoSaveUpdateReserve ()
		{
			// The native BOOL comes back as a managed bool with no further conversion.
			return Messaging.bool_objc_msgSend (class_ptr, selAutoSaveUpdateReserveHandle);
		}

		[Export ("osVersionBugFix")]
		public static int MacOSXVersionBugFix ()
		{
			return Messaging.int_objc_msgSend (class_ptr, selOsVersionBugFixHandle);
		}

		[Export ("osVersionMajor")]
		public static int MacOSXVersionMajor ()
		{
			return Messaging.int_objc_msgSend (class_ptr, selOsVersionMajorHandle);
		}

		[Export ("osVersionMinor")]
		public static int MacOSXVersionMinor ()
		{
			return Messaging.int_objc_msgSend (class_ptr, selOsVersionMinorHandle);
		}

		[Export ("removingPercentEncoding:")]
		public static string RemovingPercentEncoding (string urlstr)
		{
			var arg0 = NSString.CreateNative (urlstr);
			var ret = NSString.FromHandle (Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selRemovingPercentEncoding_Handle, arg0));
			NSString.ReleaseNative (arg0);
			return ret;
		}

		[Export ("runOneInstance")]
		public static void RunOneInstance ()
		{
			// Sends the selector with no arguments and reads no return value.
			Messaging.void_objc_msgSend (class_ptr, selRunOneInstanceHandle);
		}

		[Export ("warnRegistration:exitApplication:")]
		public static void WarnRegistration (string message, bool bExitApplication)
		{
			// Only this method rejects a null string; the two encoding methods pass urlstr
			// straight to CreateNative.
			if (message == null)
				throw new ArgumentNullException ("message");
			var arg0 = NSString.CreateNative (message);
			// The string and the flag go in the same order as the two parts of the selector name.
			Messaging.void_objc_msgSend_IntPtr_bool (class_ptr, selWarnRegistration_ExitApplication_Handle, arg0, bExitApplication);
			NSString.ReleaseNative (arg0);
		}
	}
}
