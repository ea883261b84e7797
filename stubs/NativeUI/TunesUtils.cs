// Stand-in for the native TunesUtils class of the interface library: iTunes' automatic sync
// setting, kept for this run (there is no iTunes here); a change prints one line.
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Standin.NativeUI
{
	[NativeClass ("TunesUtils")]
	class TunesUtilsNative : NativePeer
	{
		static bool autoSync = true;

		[Export ("isiTunesAutoSyncOpened")]
		static bool IsOpened () => autoSync;

		[Export ("closeiTunesAutoSync")]
		static void Close () => Set (false);

		[Export ("openiTunesAutoSync")]
		static void Open () => Set (true);

		static void Set (bool on)
		{
			if (autoSync != on)
				Screen.Print ("iTunes automatic sync: " + (on ? "on" : "off"));
			autoSync = on;
		}
	}
}
