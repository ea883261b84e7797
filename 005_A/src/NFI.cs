/*
 * Starts the application. It points the working directory at the folder of ZJK.I, opens a fixed
 * list of bundles and one library through dlopen, and then hands control to the AppKit event loop.
 * Both loaders build their paths from the same base folder and pass the dlopen handle to NKI.I,
 * whose result they return.
 */
using System;
using System.IO;
using MonoMac.ObjCRuntime;

namespace A {
	class NFI {
		public NFI () {
		}

		static bool LoadBundle (string name) {
			// The base folder comes from applying Directory.GetParent twice to the application
			// base directory. For "Updater" the path becomes
			// "{base}/Resources/Updater/Updater.app/Contents/MonoBundle/", and dlopen is called
			// with mode 0.
			var parentFolder0 = Directory.GetParent (Directory.GetParent (AppDomain.CurrentDomain.BaseDirectory).ToString());			
			string assembly_path = string.Format ("{0}/Resources/{1}/{2}.app/Contents/MonoBundle/", parentFolder0, name, name);
			IntPtr assembly_handle = MonoMac.ObjCRuntime.Dlfcn.dlopen (assembly_path, 0);
			
			return NKI.I (assembly_handle, IntPtr.Zero);	
		}
		
		static bool LoadLibrary (string name) {
			var parentFolder0 = Directory.GetParent (Directory.GetParent (AppDomain.CurrentDomain.BaseDirectory).ToString());			
			// For "Utilities" the path is "{base}/Libs/Utilities.dll", under the same base folder
			// that LoadBundle uses.
			string assembly_path = string.Format ("{0}/Libs/{1}.dll", parentFolder0, name);
			IntPtr assembly_handle = MonoMac.ObjCRuntime.Dlfcn.dlopen (assembly_path, 0);
			
			return NKI.I (assembly_handle, IntPtr.Zero);
		}

		static void Main (string[] args) {
			Environment.CurrentDirectory = Path.GetDirectoryName (ZJK.I);

			// Bundles open one after another before NSApplication.Init, so each is loaded before
			// any AppKit setup. A false result does not stop the sequence.
			bool registerMgrLoaded = LoadBundle ("RegisterMgr");
			bool registrationLoaded = LoadBundle ("Registration");
			LoadBundle ("Updater");

			bool iCloudDeviceLoaded = LoadBundle ("iCloudDevice");
			bool androidDeviceLoaded = LoadBundle ("SEAndroidDevice");
			LoadBundle ("SEIOSDevice");
			bool backupDeviceLoaded = LoadBundle ("BackupDevice");
			
			bool utilitiesLoaded = LoadLibrary ("Utilities");
			
			// Init must run before Main, which then runs the event loop on this thread.
			MonoMac.AppKit.NSApplication.Init();
			MonoMac.AppKit.NSApplication.Main(args);
		}	
	}
}
