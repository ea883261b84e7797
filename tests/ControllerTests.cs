using System;
using System.IO;
using System.Linq;
using A;
using MobileTrans;
using MobileTrans.UI;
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
				Window.Delegate = new QFI (Controller);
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
			foreach (string name in new [] { "Target", "Source", "Eraser" })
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
			Assert.Contains ("photos: 2 items", Screen.Printed);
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

		/// <summary>The erase page starts an erase only for a paid account, so this begins behind that check.</summary>
		[Fact]
		public void ErasingAPhoneRemovesItsContent ()
		{
			string folder = f.Phone ("Eraser", "Android", "333", 2, 1);
			CBI phone = ControllerFixture.Plug (folder);
			KTB.I (phone);
			var wipe = new WipeDeviceController ();
			MainLoop.Invoke (() => {
				wipe.Setup (phone, f.Window, WipeLevel.TotalWipe);
				wipe.PrepareWipeDevice ();
				wipe.OnStartWipe (null, EventArgs.Empty);
			});
			Assert.True (Screen.WaitFor ("being set up again", TimeSpan.FromSeconds (20)));
			MainLoop.Type ("2");
			Assert.True (Screen.WaitFor ("erase step 4: succeeded 100%", TimeSpan.FromSeconds (10)));
			Assert.DoesNotContain ("FN:", File.ReadAllText (Path.Combine (folder, "contacts.vcf")));
			Assert.Empty (Directory.GetFiles (Path.Combine (folder, "photos"), "*", SearchOption.AllDirectories));
			Assert.True (File.Exists (Path.Combine (folder, "phone.txt")));
		}
	}
}
