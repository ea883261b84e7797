/*
 * Tests the phone panel (DeviceController) against folder phones. Each phone is a folder with a
 * phone.txt description, plugged into the hub XHE.I by typing "plug" on the main loop. Every test
 * begins and ends by unplugging all phones, so the hub holds only its own. A panel is built on the
 * main thread with a Transface window. Then the test drives its choice of phone or its connection
 * prompts and polls with Until for the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using A;
using MobileTrans;
using MobileTrans.UI;
using Standin;
using Xunit;

namespace Tests
{
	/// <summary>The phone panel (DeviceController) with folder phones plugged into the hub.</summary>
	[Collection ("Program state")]
	public class DeviceControllerTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own folder under the temp path, so phone folders of
		/// different tests never collide.
		/// </summary>
		readonly string dir = Path.Combine (Path.GetTempPath (), "panel-" + Guid.NewGuid ().ToString ("N"));

		public DeviceControllerTests ()
		{
			UnplugAll ();
		}

		public void Dispose ()
		{
			UnplugAll ();
		}

		static void UnplugAll ()
		{
			// The hub is copied to a list first, because each unplug removes a phone from it while
			// the loop is still running.
			foreach (CBI d in XHE.I.ToList ()) {
				MainLoop.Type ("unplug " + d.SC.DisplayName);
				// The typed unplug is handled asynchronously, so the loop waits, for about 10
				// seconds at most, until that phone has left the hub.
				Assert.True (Until (() => !XHE.I.Contains (d)));
			}
		}

		CBI Plug (string name, string platform, params string [] more)
		{
			string folder = Path.Combine (dir, name);
			Directory.CreateDirectory (folder);
			// The serial is the name itself, and any extra lines, such as a prompt setting, are
			// appended to the description.
			File.WriteAllLines (Path.Combine (folder, "phone.txt"), new [] { "platform = " + platform, "name = " + name, "serial = " + name, "os = 14.0" }.Concat (more));
			MainLoop.Type ("plug " + folder);
			Assert.True (Until (() => XHE.I.Any (d => d.SC.DisplayName == name)));
			return XHE.I.First (d => d.SC.DisplayName == name);
		}

		static DeviceController Panel ()
		{
			DeviceController panel = null;
			// The panel and its window are created on the main thread, where the panel's own code
			// runs.
			MainLoop.Invoke (() => {
				panel = new DeviceController ();
				panel.m_windowController = new Transface ();
			});
			return panel;
		}

		static bool Until (Func<bool> done)
		{
			// Polls up to 200 times, 50 ms apart (about 10 seconds), then checks once more so the
			// result reflects the state at the end.
			for (int i = 0; i < 200 && !done (); i++)
				Thread.Sleep (50);
			return done ();
		}

		[Fact]
		public void APanelTakesEachOtherPhoneOnceThenTheLeastRecentlyUsed ()
		{
			CBI a = Plug ("PhoneA", "Android"), b = Plug ("PhoneB", "Android"), c = Plug ("PhoneC", "Android");
			DeviceController panel = Panel ();
			// Each pick hands two phones to SelectDevice, then reads panel.Device. With (a, b) the
			// result is c, the only phone not given. Then (c, null) gives a, and (null, null)
			// gives b. After that, (b, null) gives c and (null, null) gives a, the least recently
			// chosen.
			var picks = new [] { Tuple.Create (a, b), Tuple.Create (c, (CBI)null), Tuple.Create ((CBI)null, (CBI)null), Tuple.Create (b, (CBI)null), Tuple.Create ((CBI)null, (CBI)null) }
				.Select (x => { MainLoop.Invoke (() => panel.SelectDevice (x.Item1, x.Item2)); return panel.Device; }).ToArray ();
			Assert.Equal (new [] { c, a, b, c, a }, picks);
		}

		[Theory]
		[InlineData ("1", IGI.AB)]
		[InlineData ("2", IGI.BB)]
		public void AnIPhoneThatAsksForTrustConnectsOnlyWhenTheUserGoesOn (string answer, IGI status)
		{
			// "prompt = trust" makes the phone ask for trust. The screen line containing
			// "(Trusting) [" is that question, and answer 1 or 2 is typed in reply.
			CBI phone = Plug ("Trusting", "iOS", "prompt = trust");
			DeviceController panel = Panel ();
			MainLoop.Invoke (() => panel.Device = phone);
			Assert.True (Screen.WaitFor ("(Trusting) [", TimeSpan.FromSeconds (10)));
			MainLoop.Type (answer);
			Assert.True (Until (() => panel.Status == status), "status " + panel.Status);
		}

		/// <summary>A prompt in its own window (USB debugging) closes when the phone answers it; stopping
		/// the connection while it shows closes it too, and the connection fails.</summary>
		[Theory]
		[InlineData (false, IGI.AB)]
		[InlineData (true, IGI.BB)]
		public void APromptWindowClosesWhenThePhoneAnswersOrTheUserStops (bool stop, IGI status)
		{
			// "prompt = usb-debugging" opens a separate window. When stop is set, Cancel is called
			// while it shows, and the window must close either way.
			CBI phone = Plug ("Debugging", "Android", "prompt = usb-debugging");
			DeviceController panel = Panel ();
			MainLoop.Invoke (() => panel.Device = phone);
			Assert.True (Screen.WaitFor ("window 'Turn on USB debugging' opens", TimeSpan.FromSeconds (10)));
			if (stop)
				MainLoop.Invoke (panel.Cancel);
			Assert.True (Screen.WaitFor ("window 'Turn on USB debugging' closes", TimeSpan.FromSeconds (10)));
			Assert.True (Until (() => panel.Status == status), "status " + panel.Status);
		}
	}
}
