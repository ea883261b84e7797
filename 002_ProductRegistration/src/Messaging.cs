// The generated messaging helpers of the registration window binding: each sends one Objective-C message
// through the stand-in runtime (stubs/Platform), with the argument types its name lists.
using System;
using System.Reflection;
using MonoMac.ObjCRuntime;

namespace Registration_new_x64
{
	/// <summary>
	/// Each helper's name gives its return type, then objc_msgSend or objc_msgSendSuper, then the
	/// types of its extra arguments. It passes receiver, selector and those arguments to
	/// Runtime.Send in that same order.
	/// </summary>
	static class Messaging
	{
		/// <summary>
		/// The assembly that holds this binding, read once when the Messaging class is first
		/// initialised.
		/// </summary>
		internal static readonly Assembly this_assembly = typeof (Messaging).Assembly;

		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector));
		}

		/// <summary>
		/// The Super form makes the same Runtime.Send call as IntPtr_objc_msgSend: the receiver
		/// goes through unchanged, and nothing in this class picks a superclass method.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector));
		}

		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<bool> (Runtime.Send (receiver, selector));
		}

		public static bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<bool> (Runtime.Send (receiver, selector));
		}

		/// <summary>
		/// Void helpers drop whatever Runtime.Send gives back; only the typed helpers hand that
		/// reply to Runtime.Result.
		/// </summary>
		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			Runtime.Send (receiver, selector);
		}

		public static void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			Runtime.Send (receiver, selector);
		}

		public static void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}
	}
}
