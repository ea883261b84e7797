// Stand-in for the native RegisterCtl class of the registration library: the registration window
// (shown as a sheet or a window, printed on the console) and its links. Typed "reg" commands act in
// the window: a key goes to the delegate (registerEmail:sn:), which refuses it; "trial" closes the
// window with the trial chosen.
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Standin.NativeUI
{
	[NativeClass ("RegisterCtl")]
	class RegisterCtlNative : NativePeer
	{
		const string DidEnd = "RegistWndDidEndSheet:returnCode:contextInfo:";
		static readonly System.Collections.Generic.List<RegisterCtlNative> all = new System.Collections.Generic.List<RegisterCtlNative> ();
		readonly NSWindow regWnd = new NSWindow ("Registration");
		readonly NSWindow launchWnd = new NSWindow ("Launch");
		NSObject registerDelegate;
		NSWindow firstWindow;
		NSObject sender;
		bool trialClicked;

		static RegisterCtlNative ()
		{
			Screen.Command ("reg", "key <email> <key> | trial | buy | help | support | close: act in the registration window", line => {
				var words = line.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				var w = all.FindLast (p => p.regWnd.IsVisible);
				if (w == null || words.Length == 0) {
					Screen.Print ("reg: the registration window is not open");
					return;
				}
				switch (words [0]) {
				case "key":
					if (words.Length < 3)
						Screen.Print ("reg: key <email> <key>");
					else if (Runtime.Result<bool> (Send (w.registerDelegate, "registerEmail:sn:", words [1], words [2])))
						w.End ();
					else
						Screen.Print ("window 'Registration': the key is not accepted");
					break;
				case "trial":
					w.trialClicked = true;
					w.End ();
					break;
				case "buy": w.ClickBuyURL (null); break;
				case "help": w.ClickHelpOnlineURL (null); break;
				case "support": w.ClickSupportURL (null); break;
				case "close": w.End (); break;
				default: Screen.Print ("reg: unknown action '" + words [0] + "'"); break;
				}
			});
		}

		public RegisterCtlNative ()
		{
			all.Add (this);
		}

		[Export ("setDelegate:")]
		void SetDelegate (NSObject value) => registerDelegate = value;

		[Export ("setFirstWindow:")]
		void SetFirstWindow (NSWindow value) => firstWindow = value;

		[Export ("setIsForLaunch:")]
		void SetIsForLaunch (bool value) { }

		[Export ("regWnd")]
		NSWindow RegWnd () => regWnd;

		[Export ("launchWnd")]
		NSWindow LaunchWnd () => launchWnd;

		[Export ("isTrialClicked")]
		bool IsTrialClicked () => trialClicked;

		[Export ("updateState")]
		void UpdateState ()
		{
			bool registered = Runtime.Result<bool> (Send (registerDelegate, "isRegistered"));
			Screen.Print ("window 'Registration': " + (registered ? "registered" : "not registered (trial)"));
		}

		/// <summary>Opens the registration window as a sheet on the first window; it ends on "reg trial", "reg close" or an accepted key.</summary>
		[Export ("showRegisterSheet:")]
		void ShowRegisterSheet (NSObject from)
		{
			sender = from;
			trialClicked = false;
			if (firstWindow != null)
				NSApplication.SharedApplication.BeginSheet (regWnd, firstWindow, Ended);
			else
				regWnd.MakeKeyAndOrderFront (from);
			UpdateState ();
		}

		void End ()
		{
			if (firstWindow != null && firstWindow.AttachedSheet == regWnd)
				NSApplication.SharedApplication.EndSheet (regWnd);
			else
				Ended ();
			regWnd.Close ();
		}

		/// <summary>Tells the sender that the sheet ended; a sender that does not listen gets its modal session stopped.</summary>
		void Ended ()
		{
			var app = NSApplication.SharedApplication;
			if (sender != null && Runtime.FindExport (sender.GetType (), DidEnd, true) != null)
				Send (sender, DidEnd, regWnd, 0, IntPtr.Zero);
			else if (app.ModalWindow != null)
				app.StopModal ();
		}

		[Export ("clickBuyURL:")]
		void ClickBuyURL (NSObject from) => Open ("BuyURL");

		[Export ("clickHelpOnlineURL:")]
		void ClickHelpOnlineURL (NSObject from) => Open ("HelpOnlineURL");

		[Export ("clickSupportURL:")]
		void ClickSupportURL (NSObject from) => Open ("SupportURL");

		/// <summary>The registration library's links come from the bundle's Info.plist.</summary>
		static void Open (string key)
		{
			var url = NSBundle.MainBundle.ObjectForInfoDictionary (key)?.ToString ();
			if (string.IsNullOrEmpty (url))
				Screen.Print ("open link: none set (" + key + " in Info.plist)");
			else
				NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (url));
		}
	}
}
