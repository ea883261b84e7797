// The generated messaging helpers of the native interface binding: each sends one Objective-C message
// through the stand-in runtime (stubs/Platform), with the argument types its name lists.
using System;
using System.Reflection;
using MonoMac.ObjCRuntime;

namespace Transface_Main_x64
{
	/// <summary>
	/// Each helper's name lists its return type, then objc_msgSend or objc_msgSendSuper, then the
	/// types of its extra arguments. The helper hands receiver, selector and those arguments to
	/// Runtime.Send in exactly that order. A call that needs a new combination of types needs a new
	/// helper, named the same way.
	/// </summary>
	static class Messaging
	{
		/// <summary>
		/// Holds the assembly this binding lives in; it is set once, while the Messaging type is
		/// initialised.
		/// </summary>
		internal static readonly Assembly this_assembly = typeof (Messaging).Assembly;

		/// <summary>
		/// Typed helpers pass the reply of Runtime.Send to Runtime.Result, with their return type
		/// as the type argument, here IntPtr.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector));
		}

		/// <summary>
		/// The Super form makes the very same Runtime.Send call as IntPtr_objc_msgSend. The
		/// receiver goes through unchanged, and this class does nothing to pick a superclass
		/// method.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector));
		}

		/// <summary>
		/// Two pointer arguments keep their order: arg1 is the first argument after the selector
		/// and arg2 the second.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector, arg1, arg2));
		}

		/// <summary>
		/// The int is passed on as declared; the helper itself converts nothing for the native
		/// side.
		/// </summary>
		public static IntPtr IntPtr_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector, arg1));
		}

		/// <summary>
		/// Mixed types follow the name from left to right: IntPtr_objc_msgSendSuper_int_IntPtr (r,
		/// s, 3, p) makes the call Runtime.Send (r, s, 3, p).
		/// </summary>
		public static IntPtr IntPtr_objc_msgSendSuper_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector, arg1, arg2));
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector, arg1));
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector, arg1, arg2));
		}

		public static IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector, arg1));
		}

		public static IntPtr IntPtr_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			return Runtime.Result<IntPtr> (Runtime.Send (receiver, selector, arg1, arg2));
		}

		/// <summary>
		/// Boolean replies go through Runtime.Result&lt;bool&gt;, so that call decides how a reply
		/// becomes true or false.
		/// </summary>
		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<bool> (Runtime.Send (receiver, selector));
		}

		public static bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<bool> (Runtime.Send (receiver, selector));
		}

		/// <summary>
		/// Same shape as the IntPtr helpers, with int as the type given to Runtime.Result.
		/// </summary>
		public static int int_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<int> (Runtime.Send (receiver, selector));
		}

		public static int int_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			return Runtime.Result<int> (Runtime.Send (receiver, selector));
		}

		/// <summary>
		/// An int reply with one pointer argument; again the Super and plain forms differ only in
		/// name.
		/// </summary>
		public static int int_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Runtime.Result<int> (Runtime.Send (receiver, selector, arg1));
		}

		public static int int_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return Runtime.Result<int> (Runtime.Send (receiver, selector, arg1));
		}

		/// <summary>
		/// Void helpers call Runtime.Send and discard its reply, so they give the caller no result
		/// to test.
		/// </summary>
		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			Runtime.Send (receiver, selector);
		}

		public static void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		{
			Runtime.Send (receiver, selector);
		}

		/// <summary>
		/// Int64 in a helper name stands for a C# long parameter; both longs go to Runtime.Send as
		/// given.
		/// </summary>
		public static void void_objc_msgSendSuper_Int64_Int64 (IntPtr receiver, IntPtr selector, long arg1, long arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		/// <summary>
		/// A single float argument, passed on as declared; this helper converts nothing.
		/// </summary>
		public static void void_objc_msgSendSuper_float (IntPtr receiver, IntPtr selector, float arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		/// <summary>
		/// An int followed by a long. Arguments of different widths are passed in the order the
		/// name gives and are never reordered.
		/// </summary>
		public static void void_objc_msgSendSuper_int_Int64 (IntPtr receiver, IntPtr selector, int arg1, long arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// Three arguments (int, IntPtr, int), passed as arg1, arg2 and arg3.
		/// </summary>
		public static void void_objc_msgSendSuper_int_IntPtr_int (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2, int arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// An int, a bool, then an IntPtr: for (r, s, 2, true, p) the call made is Runtime.Send (r,
		/// s, 2, true, p).
		/// </summary>
		public static void void_objc_msgSendSuper_int_bool_IntPtr (IntPtr receiver, IntPtr selector, int arg1, bool arg2, IntPtr arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_int_float (IntPtr receiver, IntPtr selector, int arg1, float arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		/// <summary>
		/// Four ints, the most arguments any helper in this class takes; the plain form
		/// void_objc_msgSend_int_int_int_int matches it.
		/// </summary>
		public static void void_objc_msgSendSuper_int_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3, arg4);
		}

		/// <summary>
		/// Plain counterpart of void_objc_msgSendSuper_Int64_Int64, with the same two long
		/// arguments.
		/// </summary>
		public static void void_objc_msgSend_Int64_Int64 (IntPtr receiver, IntPtr selector, long arg1, long arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		/// <summary>
		/// A pointer and then a bool, in that order.
		/// </summary>
		public static void void_objc_msgSend_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_float (IntPtr receiver, IntPtr selector, float arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			Runtime.Send (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_int_Int64 (IntPtr receiver, IntPtr selector, int arg1, long arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_IntPtr_int (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2, int arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		/// <summary>
		/// An int then a bool. The bool is passed as the C# value; this class does no mapping to a
		/// native boolean type.
		/// </summary>
		public static void void_objc_msgSend_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_bool_IntPtr (IntPtr receiver, IntPtr selector, int arg1, bool arg2, IntPtr arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSend_int_float (IntPtr receiver, IntPtr selector, int arg1, float arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2)
		{
			Runtime.Send (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSend_int_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4)
		{
			Runtime.Send (receiver, selector, arg1, arg2, arg3, arg4);
		}
	}
}
