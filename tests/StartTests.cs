using System;
using System.IO;
using A;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using Standin;
using Xunit;

namespace Tests
{
	/// <summary>The start: the main menu's delegate launches the program as NSApplication.Main does.</summary>
	public class StartTests
	{
		static readonly object launched = new object ();
		static TFI app;

		/// <summary>
		/// Launches once per run: program data, defaults and statistics in a temporary folder, the
		/// bundle (Info.plist, main menu) beside the tests.
		/// </summary>
		static TFI Launch ()
		{
			lock (launched) {
				if (app != null)
					return app;
				var home = Path.Combine (Path.GetTempPath (), "start-" + Guid.NewGuid ().ToString ("N"));
				Directory.CreateDirectory (home);
				Environment.SetEnvironmentVariable ("STANDIN_DATA", Path.Combine (home, "data"));
				Environment.SetEnvironmentVariable ("STANDIN_DEFAULTS", Path.Combine (home, "defaults"));
				Environment.SetEnvironmentVariable ("STANDIN_STATISTICS", Path.Combine (home, "statistics.log"));
				Environment.SetEnvironmentVariable ("STANDIN_PHONES", "");
				Environment.SetEnvironmentVariable ("STANDIN_BUNDLE", Path.GetDirectoryName (typeof (StartTests).Assembly.Location));
				Runtime.ResetClassMaps ();
				var shared = NSApplication.SharedApplication;
				shared.LoadMainMenu (Path.Combine (NSBundle.MainBundle.ResourcePath, "MainMenu.xml"));
				var start = (TFI) shared.Delegate;
				MainLoop.Invoke (() => {
					start.WillFinishLaunching (new NSNotification ("NSApplicationWillFinishLaunchingNotification", shared));
					start.FinishedLaunching (new NSNotification ("NSApplicationDidFinishLaunchingNotification", shared));
				});
				return app = start;
			}
		}

		[Fact]
		public void LaunchOpensTheConnectWindowAndTheRegistrationWindow ()
		{
			Launch ();
			Assert.Contains ("window 'Connect' opens", Screen.Printed);
			Assert.Contains (Screen.Printed, l => l.StartsWith ("window 'Registration' opens as a sheet"));
			Assert.False (app.oh ());
		}

		[Fact]
		public void ARegistrationKeyIsRefusedAndTheTrialClosesTheWindow ()
		{
			var start = Launch ();
			MainLoop.Invoke (() => NSApplication.SharedApplication.PickMenuItem ("Register"));
			MainLoop.Type ("reg key someone@example.org 1234-5678");
			Assert.True (Screen.WaitFor ("the key is not accepted", TimeSpan.FromSeconds (10)));
			Assert.True (start.AppWindow.RegWnd.IsVisible);
			MainLoop.Type ("reg trial");
			Assert.True (Screen.WaitFor ("window 'Registration' closes", TimeSpan.FromSeconds (10)));
			Assert.True (start.AppWindow.isTrialClicked);
			Assert.False (start.oh ());
		}
	}
}
