// Stand-in for MonoMac.CoreFoundation (macOS does not exist here): the string and allocator objects
// that the power and hardware queries pass to the native stand-in library.
using System;
using System.Runtime.InteropServices;
using MonoMac.ObjCRuntime;

namespace MonoMac.CoreFoundation
{
	/// <summary>A string held as a native UTF-8 buffer, so that its handle can cross a native call.</summary>
	public class CFString : INativeObject, IDisposable
	{
		IntPtr handle;
		readonly bool owned;

		public CFString (string str)
		{
			handle = Marshal.StringToHGlobalAnsi (str ?? "");
			owned = true;
		}

		public CFString (IntPtr handle)
		{
			this.handle = handle;
		}

		public IntPtr Handle => handle;

		public int Length => ToString ().Length;

		public override string ToString () => handle == IntPtr.Zero ? null : Marshal.PtrToStringAnsi (handle);

		public void Dispose ()
		{
			if (owned && handle != IntPtr.Zero)
				Marshal.FreeHGlobal (handle);
			handle = IntPtr.Zero;
		}
	}

	public class CFAllocator : INativeObject, IDisposable
	{
		public static CFAllocator Default { get; } = new CFAllocator ();

		public IntPtr Handle => IntPtr.Zero;

		public void Dispose () { }
	}
}
