/*
 * Starts the whole program once per run in a temporary home folder and checks what it does at
 * startup and through its menus: the windows it opens, the renaming of old backups, the
 * registration key and trial, feedback logs, the update check and the statistics log. Launch sets
 * the environment variables the program reads, loads the main menu, and then runs the delegate's
 * two launch steps on the main loop in the same order as a real start. Every test calls Launch
 * first; the started delegate and the data folder are kept in static fields and shared by all the
 * tests.
 */
using System;
using System.IO;
using System.Reflection;
using A;
using MobileTrans;
using MobileTrans.UI;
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
		/// <summary>
		/// Lock object that makes concurrent tests share a single launch.
		/// </summary>
		static readonly object launched = new object ();
		static TFI app;
		static string data;

		/// <summary>
		/// Launches once per run: program data, defaults and statistics in a temporary folder, the
		/// bundle (Info.plist, main menu) beside the tests.
		/// </summary>
		static TFI Launch ()
		{
			// Only one test ever launches; the others wait here and then get the same delegate.
			lock (launched) {
				if (app != null)
					return app;
				var home = Path.Combine (Path.GetTempPath (), "start-" + Guid.NewGuid ().ToString ("N"));
				Directory.CreateDirectory (home);
				// Left by an earlier run: an old backup and a Backup2 folder.
				data = Path.Combine (home, "data");
				// The old folders are created before the environment points at data, so the launch
				// finds them already there.
				Directory.CreateDirectory (Path.Combine (data, "Backup", "phone 1", "Backup"));
				File.WriteAllText (Path.Combine (data, "Backup", "phone 1", "Backup", "contacts.vcf"), "old");
				Directory.CreateDirectory (Path.Combine (data, "Backup2", "old"));
				// An empty STANDIN_PHONES value starts the program with no phones.
				Environment.SetEnvironmentVariable ("STANDIN_DATA", data);
				Environment.SetEnvironmentVariable ("STANDIN_DEFAULTS", Path.Combine (home, "defaults"));
				Environment.SetEnvironmentVariable ("STANDIN_STATISTICS", Path.Combine (home, "statistics.log"));
				Environment.SetEnvironmentVariable ("STANDIN_PHONES", "");
				Environment.SetEnvironmentVariable ("STANDIN_BUNDLE", Path.GetDirectoryName (typeof (StartTests).Assembly.Location));
				Runtime.ResetClassMaps ();
				var shared = NSApplication.SharedApplication;
				shared.LoadMainMenu (Path.Combine (NSBundle.MainBundle.ResourcePath, "MainMenu.xml"));
				var start = (TFI) shared.Delegate;
				// Both launch steps run on the main loop, and the will-finish notification comes
				// first, as it does on a real start.
				MainLoop.Invoke (() => {
					start.WillFinishLaunching (new NSNotification ("NSApplicationWillFinishLaunchingNotification", shared));
					start.FinishedLaunching (new NSNotification ("NSApplicationDidFinishLaunchingNotification", shared));
					// On the mode chooser the launched program takes no phones, so those of later tests go to their own controllers.
					((MobileTransController) typeof (TFI).GetField ("filemanager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (start)).SetMode (TransMode.kTransMode_Select);
				});
				// app is set only after the launch has finished, so if the launch throws, app
				// stays null and the next test launches again.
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
		public void LaunchKeepsTheOldBackupsAsNumberedFolders ()
		{
			Launch ();
			// The old Backup folder is expected under a Backup1 name somewhere below data, with
			// its file unchanged, while the existing Backup2 is left in place.
			var kept = Assert.Single (Directory.GetDirectories (data, "Backup1", SearchOption.AllDirectories));
			Assert.Equal ("old", File.ReadAllText (Path.Combine (kept, "contacts.vcf")));
			Assert.False (Directory.Exists (Path.Combine (data, "Backup")));
			Assert.True (Directory.Exists (Path.Combine (data, "Backup2", "old")));
		}

		[Fact]
		public void ARegistrationKeyIsRefusedAndTheTrialClosesTheWindow ()
		{
			var start = Launch ();
			MainLoop.Invoke (() => NSApplication.SharedApplication.PickMenuItem ("Register"));
			MainLoop.Type ("reg key someone@example.org 1234-5678");
			// The refusal is waited for for up to 10 seconds, and the registration window must
			// still be open afterwards.
			Assert.True (Screen.WaitFor ("the key is not accepted", TimeSpan.FromSeconds (10)));
			Assert.True (start.AppWindow.RegWnd.IsVisible);
			MainLoop.Type ("reg trial");
			Assert.True (Screen.WaitFor ("window 'Registration' closes", TimeSpan.FromSeconds (10)));
			Assert.True (start.AppWindow.isTrialClicked);
			Assert.False (start.oh ());
		}

		[Fact]
		public void TheHelpMenuAttachesTheLogsToFeedbackAndTheUpdateCheckReadsTheLocalFeed ()
		{
			Launch ();
			var feed = Path.Combine (Path.GetTempPath (), "feed-" + Guid.NewGuid ().ToString ("N"));
			// The feed holds one line: a version, then a download address.
			File.WriteAllText (feed, "9.1.0 http://localhost/download\n");
			// Set after the launch, so the update check must read the feed when the menu item is
			// picked.
			Environment.SetEnvironmentVariable ("STANDIN_UPDATE_FEED", feed);
			MainLoop.Invoke (() => {
				NSApplication.SharedApplication.PickMenuItem ("Feedback");
				NSApplication.SharedApplication.PickMenuItem ("Check for Updates");
			});
			// No wait is used here, so both lines are expected to be printed while the Invoke is
			// still running.
			Assert.Contains ("window 'Feedback': 2 logs attached", Screen.Printed);
			Assert.Contains ("update: version 9.1.0 is available (this is 1.0.0): http://localhost/download", Screen.Printed);
		}

		/// <summary>What the native interface collects reaches the statistics log that the launch handed to the collector.</summary>
		[Theory]
		[InlineData (DataCollectType.kDataCollectType_Common, "common")]
		[InlineData (DataCollectType.kDataCollectType_AutoCreated, "auto-created")]
		[InlineData (DataCollectType.kDataCollectType_CustomString, "custom")]
		public void CollectedDataIsLoggedByItsKind (DataCollectType type, string kind)
		{
			Launch ();
			// A fresh key per run ensures the matched line was written by this call.
			var key = "key-" + Guid.NewGuid ().ToString ("N");
			// Sends the Objective-C message directly with the kind as an int, as native code would
			// call it.
			MainLoop.Invoke (() => Runtime.Send (new RFI ().Handle, Selector.GetHandle ("collect:key:type:"), "Connect", key, (int) type));
			Assert.Contains ("\t" + kind + "\tConnect\t" + key + "\n", File.ReadAllText (StatisticsLog.FilePath));
		}
	}
}
