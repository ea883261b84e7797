// Stand-in for the native TransUtils class of the interface library: OS version, percent encoding,
// the registration warning and the single-instance and update helpers.
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Standin.NativeUI
{
	[NativeClass ("TransUtils")]
	class TransUtilsNative : NativePeer
	{
		/// <summary>Here every start is its own instance: there is no other one to bring forward.</summary>
		[Export ("runOneInstance")]
		static void RunOneInstance ()
		{
		}

		/// <summary>Nothing of the program has to be kept before an update: ready.</summary>
		[Export ("autoSaveUpdateReserve")]
		static bool AutoSaveUpdateReserve () => true;

		[Export ("osVersionMajor")]
		static int OsVersionMajor () => Environment.OSVersion.Version.Major;

		[Export ("osVersionMinor")]
		static int OsVersionMinor () => Environment.OSVersion.Version.Minor;

		[Export ("osVersionBugFix")]
		static int OsVersionBugFix () => Environment.OSVersion.Version.Build;

		[Export ("addingPercentEncoding:")]
		static string AddingPercentEncoding (string url) => url == null ? null : Uri.EscapeUriString (url);

		[Export ("removingPercentEncoding:")]
		static string RemovingPercentEncoding (string url) => url == null ? null : Uri.UnescapeDataString (url);

		/// <summary>Shows the registration warning; with exit, the program quits after it.</summary>
		[Export ("warnRegistration:exitApplication:")]
		static void WarnRegistration (string message, bool exit)
		{
			var alert = new NSAlert { MessageText = message ?? "" };
			alert.RunModal ();
			if (exit)
				NSApplication.SharedApplication.Terminate (null);
		}
	}
}
