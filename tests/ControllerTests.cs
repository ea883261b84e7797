using System;
using System.IO;
using System.Linq;
using System.Reflection;
using A;
using MobileTrans;
using MobileTrans.UI;
using MonoMac.Foundation;
using Standin;
using WMM.Device;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Two folder phones on the main window as the application delegate joins it: the window, the
	/// main controller and the window's delegate.
	/// </summary>
	public class ControllerFixture : IDisposable
	{
		public readonly string Dir = Path.Combine (Path.GetTempPath (), "controller-" + Guid.NewGuid ().ToString ("N"));
		public MobileTransController Controller;
		public Transface Window;
		public QFI Delegate;

		public ControllerFixture ()
		{
			Directory.CreateDirectory (Dir);
			Environment.SetEnvironmentVariable ("STANDIN_DATA", Path.Combine (Dir, "data"));
			if (TransPreferences.Instance == null)
				new TransPreferences (Path.Combine (Dir, "data", "preferences"));
			Plug (Phone ("Target", "Android", "111", 0, 0));
			Plug (Phone ("Source", "Android", "222", 3, 2));
			MainLoop.Invoke (() => {
				Window = new Transface ();
				Controller = new MobileTransController ();
				Window.Delegate = Delegate = new QFI (Controller);
				Controller.SetMainWindow (Window);
			});
			Assert.True (Screen.WaitFor ("contacts: 3 items", TimeSpan.FromSeconds (20)));
		}

		public string Phone (string name, string platform, string imei, int contacts, int photos)
		{
			string folder = Path.Combine (Dir, name);
			Directory.CreateDirectory (Path.Combine (folder, "photos", "Camera"));
			File.WriteAllLines (Path.Combine (folder, "phone.txt"), new [] { "platform = " + platform, "name = " + name, "serial = S" + imei, "imei = " + imei });
			File.WriteAllLines (Path.Combine (folder, "contacts.vcf"), Enumerable.Range (1, contacts).SelectMany (i =>
				new [] { "BEGIN:VCARD", "VERSION:3.0", "FN:Person " + i, "TEL;TYPE=CELL:555-010" + i, "END:VCARD" }));
			for (int i = 1; i <= photos; i++)
				File.WriteAllBytes (Path.Combine (folder, "photos", "Camera", "IMG_" + i + ".jpg"), new byte [] { 1, 2, 3 });
			return folder;
		}

		public static CBI Plug (string folder)
		{
			XHE hub = XHE.I;
			MainLoop.Type ("plug " + folder);
			Assert.True (Screen.WaitFor (Path.GetFileName (folder) + " plugged in", TimeSpan.FromSeconds (10)));
			return hub.First (d => d.SC.DisplayName == Path.GetFileName (folder));
		}

		/// <summary>Back on the mode chooser, the controller takes no more phones.</summary>
		public void Dispose ()
		{
			MainLoop.Invoke (() => Controller.SetMode (TransMode.kTransMode_Select));
			GJI.I (string.Empty);
			foreach (string name in new [] { "Target", "Source" })
				MainLoop.Type ("unplug " + Path.Combine (Dir, name));
		}
	}

	[Collection ("Program state")]
	public class ControllerTests : IClassFixture<ControllerFixture>
	{
		readonly ControllerFixture f;

		public ControllerTests (ControllerFixture fixture)
		{
			f = fixture;
		}

		[Fact]
		public void ChoosingContentShowsTheCountsAndEnablesStart ()
		{
			Assert.True (Screen.Printed.Contains ("photos: 2 items") || Screen.WaitFor ("photos: 2 items", TimeSpan.FromSeconds (10)));
			MainLoop.Invoke (() => f.Controller.SetContentChecked (TransferContent.kTransferContent_Contacts, true));
			Assert.True (Screen.WaitFor ("start: enabled", TimeSpan.FromSeconds (10)));
		}

		[Theory]
		[InlineData ("1", "on")]
		[InlineData ("2", "off")]
		public void ClearingTheTargetFirstIsConfirmed (string answer, string state)
		{
			MainLoop.Invoke (() => f.Controller.SetContentChecked (TransferContent.kTransferContent_Contacts, true));
			MainLoop.Post (() => f.Controller.SetClearBeforeCopy (true));
			Assert.True (Screen.WaitFor ("on Target before copying?", TimeSpan.FromSeconds (10)));
			MainLoop.Type (answer);
			Assert.True (Screen.WaitFor ("clear the target first: " + state, TimeSpan.FromSeconds (10)));
		}

		[Theory]
		[InlineData ("111:1|333:2|444:1|555:1|666:1|", 1)]
		[InlineData ("222:1|333:2|444:1|555:1|666:1|", 0)]
		[InlineData ("111:1|333:2|", 0)]
		[InlineData ("", 0)]
		public void TheTrialTakesNoMoreDevicesThanItsLimit (string used, int limited)
		{
			GJI.I (used);
			int result = -1;
			MainLoop.Invoke (() => result = f.Controller.CheckDeviceLimit ());
			Assert.Equal (limited, result);
		}

		/// <summary>Runs the action on the main thread and waits for a line it causes.</summary>
		static bool Shows (Action action, string line)
		{
			int seen = Screen.Printed.Count;
			MainLoop.Invoke (action);
			for (int i = 0; i < 400; i++, System.Threading.Thread.Sleep (50))
				if (Screen.Printed.Skip (seen).Any (l => l.Contains (line)))
					return true;
			return false;
		}

		/// <summary>Back on the phone-to-phone page, with the source's content loaded.</summary>
		void PhonePage () => Assert.True (Shows (() => f.Delegate.EnterTransferPage (TransMode.kTransMode_Phone, RestoreMode.kRestoreMode_None), "contacts: 3 items"));

		/// <summary>The backup page puts a new backup on the target side and the erase page leaves it empty; leaving keeps the phones.</summary>
		[Theory]
		[InlineData (TransMode.kTransMode_Backup, MobileSystemType.kMobileSystemType_Android)]
		[InlineData (TransMode.kTransMode_Erase, MobileSystemType.kMobileSystemType_Unknown)]
		public void AModePageFillsTheSidesItsWay (TransMode mode, MobileSystemType target)
		{
			MainLoop.Invoke (() => f.Delegate.EnterTransferPage (mode, RestoreMode.kRestoreMode_None));
			Assert.Equal (target, f.Controller.GetDeviceKind (MobileIdentifier.kMobileIdentifier_Target));
			Assert.Equal (mode == TransMode.kTransMode_Backup, f.Controller.GetBackupFolder ().ToString () != "");
			MainLoop.Invoke (() => f.Delegate.ExitTranferPage ());
			Assert.Equal (MobileSystemType.kMobileSystemType_Android, f.Controller.GetDeviceKind (MobileIdentifier.kMobileIdentifier_Source));
			PhonePage ();
		}

		[Fact]
		public void SwappingShowsTheTargetPhonesContent ()
		{
			Assert.True (Shows (() => f.Delegate.SwapSourceAndDestination (), "contacts: 0 items"));
			Assert.True (Shows (() => f.Delegate.SwapSourceAndDestination (), "contacts: 3 items"));
		}

		/// <summary>A swap waits for the work in hand on the main thread: the sides do not change under it.</summary>
		[Fact]
		public void SwappingWaitsForTheWorkInHand ()
		{
			FieldInfo source = typeof (MobileTransController).GetField ("sourceSlot", BindingFlags.NonPublic | BindingFlags.Instance);
			object before = null, meanwhile = null;
			Assert.True (Shows (() => {
				before = source.GetValue (f.Controller);
				f.Delegate.SwapSourceAndDestination ();
				System.Threading.Thread.Sleep (1000);
				meanwhile = source.GetValue (f.Controller);
			}, "contacts: 0 items"));
			Assert.True (Shows (() => f.Delegate.SwapSourceAndDestination (), "contacts: 3 items"));
			Assert.Same (before, meanwhile);
		}

		/// <summary>A phone plugged in is counted on the main thread, after another listener of the hub is done there, not in the middle of it.</summary>
		[Fact]
		public void APluggedPhoneIsCountedAfterTheWorkInHand ()
		{
			string folder = f.Phone ("Third", "Android", "777", 1, 0);
			bool countedMeanwhile = true;
			Action<CBI> busy = phone => {
				int from = Screen.Printed.Count;
				System.Threading.Thread.Sleep (1000);
				countedMeanwhile = Screen.Printed.Skip (from).Contains ("phones connected: 3");
			};
			int seen = Screen.Printed.Count;
			XHE.I.DeviceConnected += busy;
			ControllerFixture.Plug (folder);
			XHE.I.DeviceConnected -= busy;
			for (int i = 0; i < 200 && !Screen.Printed.Skip (seen).Contains ("phones connected: 3"); i++)
				System.Threading.Thread.Sleep (50);
			MainLoop.Type ("unplug " + folder);
			Assert.True (Screen.WaitFor ("phone: Third unplugged", TimeSpan.FromSeconds (10)));
			Assert.Contains ("phones connected: 3", Screen.Printed.Skip (seen));
			Assert.False (countedMeanwhile);
		}

		/// <summary>An iPhone whose backups are encrypted gives its contacts to the content loader only after its backup password is typed.</summary>
		[Theory]
		[InlineData ("secret", 2)]
		[InlineData ("wrong", 0)]
		public void AnEncryptedPhonesContentNeedsItsBackupPassword (string answer, int count)
		{
			string folder = f.Phone ("Locked" + answer, "iOS", "44" + answer.Length, 2, 0);
			File.AppendAllLines (Path.Combine (folder, "phone.txt"), new [] { "backup-password = secret" });
			CBI phone = ControllerFixture.Plug (folder);
			var loader = new MusicInstaller (f.Window);
			var ready = new System.Threading.ManualResetEventSlim ();
			loader.CountReady += (sender, e) => ready.Set ();
			MainLoop.Invoke (() => loader.StartWatchInstallStatus (phone, false));
			Assert.True (Screen.WaitFor ("asks for the backup password", TimeSpan.FromSeconds (20)));
			MainLoop.Type (answer);
			Assert.True (ready.Wait (TimeSpan.FromSeconds (20)));
			Assert.Equal (count, loader.Count);
			MainLoop.Type ("unplug " + folder);
		}

		/// <summary>
		/// The erase page starts an erase only for a paid account, so this begins behind that check:
		/// the erase is set up on the phone picked as the source. An iPhone restarts after the third
		/// stage and the page finishes the erase when it comes back.
		/// </summary>
		[Theory]
		[InlineData ("Android", 4)]
		[InlineData ("iOS", 6)]
		public void ErasingAPhoneRemovesItsContent (string platform, int lastStep)
		{
			string folder = f.Phone ("Eraser" + platform, platform, "333", 2, 1);
			WipeDeviceController wipe = PrepareErase (folder);
			MainLoop.Invoke (() => wipe.OnStartWipe (null, EventArgs.Empty));
			if (platform == "Android") {
				Assert.True (Screen.WaitFor ("being set up again", TimeSpan.FromSeconds (20)));
				MainLoop.Type ("2");
			}
			Assert.True (Screen.WaitFor ("erase step " + lastStep + ": succeeded 100%", TimeSpan.FromSeconds (20)));
			Assert.DoesNotContain ("FN:", File.ReadAllText (Path.Combine (folder, "contacts.vcf")));
			Assert.Empty (Directory.GetFiles (Path.Combine (folder, "photos"), "*", SearchOption.AllDirectories));
			Assert.True (File.Exists (Path.Combine (folder, "phone.txt")));
			PhonePage ();
			MainLoop.Type ("unplug " + folder);
			Assert.True (Screen.WaitFor ("phone: Eraser" + platform + " unplugged", TimeSpan.FromSeconds (20)));
		}

		/// <summary>The erase page, behind its licence check, sets an erase up on the phone picked as the source.</summary>
		WipeDeviceController PrepareErase (string folder)
		{
			CBI phone = ControllerFixture.Plug (folder);
			KTB.I (phone);
			var wipe = new WipeDeviceController ();
			MainLoop.Invoke (() => {
				f.Delegate.EnterTransferPage (TransMode.kTransMode_Erase, RestoreMode.kRestoreMode_None);
				NSDictionary picked = f.Controller.GetSelectableDevices ().Items.Cast<NSDictionary> ().First (d => d.Keys.Any (k => d.ObjectForKey (k).ToString () == folder));
				f.Delegate.ChangeConnectDevice (picked, MobileIdentifier.kMobileIdentifier_Source);
				typeof (MobileTransController).GetField ("wipeTask", BindingFlags.NonPublic | BindingFlags.Instance).SetValue (f.Controller, wipe);
				wipe.Setup (phone, f.Window, WipeLevel.TotalWipe);
				wipe.PrepareWipeDevice ();
			});
			return wipe;
		}

		/// <summary>An encrypted iPhone is not erased before the user answers its alert; declining keeps its content.</summary>
		[Fact]
		public void AnEncryptedIPhoneAsksBeforeItIsErased ()
		{
			string folder = f.Phone ("EraserEncrypted", "iOS", "334", 2, 1);
			File.AppendAllLines (Path.Combine (folder, "phone.txt"), new [] { "encrypted = yes" });
			WipeDeviceController wipe = PrepareErase (folder);
			MainLoop.Post (() => wipe.OnStartWipe (null, EventArgs.Empty));
			Assert.True (Screen.WaitFor ("Erase: the backup is encrypted", TimeSpan.FromSeconds (10)));
			MainLoop.Type ("Cancel");
			Assert.False (Screen.WaitFor ("erase step 1:", TimeSpan.FromSeconds (1)));
			Assert.Contains ("FN:", File.ReadAllText (Path.Combine (folder, "contacts.vcf")));
			PhonePage ();
			MainLoop.Type ("unplug " + folder);
			Assert.True (Screen.WaitFor ("phone: EraserEncrypted unplugged", TimeSpan.FromSeconds (20)));
		}

		/// <summary>An Android erase stopped in its final stage ends there, without the clean-up.</summary>
		[Fact]
		public void AnAndroidEraseStoppedInItsFinalStageEndsThere ()
		{
			string folder = f.Phone ("EraserStopped", "Android", "336", 2, 1);
			WipeDeviceController wipe = PrepareErase (folder);
			MainLoop.Invoke (() => wipe.OnStartWipe (null, EventArgs.Empty));
			Assert.True (Screen.WaitFor ("erase step 5: erasing 1%", TimeSpan.FromSeconds (20)));
			System.Threading.Thread.Sleep (50);
			MainLoop.Invoke (() => wipe.AbortWipe ());
			Assert.False (Screen.WaitFor ("being set up again", TimeSpan.FromSeconds (2)));
			PhonePage ();
			MainLoop.Type ("unplug " + folder);
			Assert.True (Screen.WaitFor ("phone: EraserStopped unplugged", TimeSpan.FromSeconds (20)));
			Assert.True (Screen.WaitFor ("The phone was disconnected", TimeSpan.FromSeconds (20)));
			MainLoop.Type ("OK");
		}
	}
}
