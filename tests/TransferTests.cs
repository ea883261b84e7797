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
	/// <summary>Phone-to-phone transfers through the transfer session, between folder phones.</summary>
	public class TransferTests : IDisposable
	{
		readonly string root = Path.Combine (Path.GetTempPath (), "transfer-" + Guid.NewGuid ().ToString ("N"));
		readonly Transface view = new Transface ();
		readonly TransPreferences savedSettings = TransPreferences.Instance;

		public TransferTests ()
		{
			Directory.CreateDirectory (root);
			TransPreferences.Instance = new TransPreferences (Path.Combine (root, "settings"));
		}

		public void Dispose ()
		{
			TransPreferences.Instance = savedSettings;
			foreach (CBI phone in XHE.I.BB ().Where (p => p.SC.DisplayName.StartsWith (Path.GetFileName (root))))
				MainLoop.Type ("unplug " + phone.SC.DisplayName);
			Thread.Sleep (200);
			Directory.Delete (root, true);
		}

		/// <summary>A phone folder with the given files, plugged in and connected.</summary>
		CBI Phone (string name, params string[] files)
		{
			string folder = Path.Combine (root, name);
			Directory.CreateDirectory (folder);
			string label = Path.GetFileName (root) + "-" + name;
			File.WriteAllLines (Path.Combine (folder, "phone.txt"), new[] { "platform = Android", "name = " + label, "capacity = 1000000000" });
			for (int i = 0; i + 1 < files.Length; i += 2) {
				string path = Path.Combine (folder, files [i]);
				Directory.CreateDirectory (Path.GetDirectoryName (path));
				File.WriteAllText (path, files [i + 1]);
			}
			XHE hub = XHE.I;
			MainLoop.Type ("plug " + folder);
			CBI phone = null;
			for (int i = 0; i < 100 && phone == null; i++) {
				Thread.Sleep (50);
				phone = hub.BB ().FirstOrDefault (p => p.SC.DisplayName == label);
			}
			Assert.NotNull (phone);
			KTB.I (phone);
			return phone;
		}

		static string Card (string given, string family, string phone, params string[] emails)
		{
			return "BEGIN:VCARD\nVERSION:3.0\nFN:" + given + " " + family + "\nN:" + family + ";" + given + ";;;\nTEL;TYPE=CELL:" + phone + "\n"
				+ string.Concat (emails.Select (e => "EMAIL;TYPE=HOME:" + e + "\n")) + "END:VCARD\n";
		}

		/// <summary>Runs the session as the main controller does, closes the transfer window once the
		/// run is over (or at once when the session never starts), and gives the exit code.</summary>
		int Run (DeviceToDeviceMediator session, string lastLine = "transfer: succeeded")
		{
			int seen = Screen.Printed.Count;
			int code = -1;
			var done = new ManualResetEventSlim ();
			MainLoop.Post (() => { code = session.Start (); done.Set (); });
			Assert.True (Wait (() => Screen.Printed.Skip (seen).Contains (lastLine) || done.IsSet));
			if (!done.IsSet)
				MainLoop.Invoke (() => view.TransferWindow.Close ());
			Assert.True (done.Wait (TimeSpan.FromSeconds (20)));
			return code;
		}

		static bool Wait (Func<bool> condition)
		{
			for (int i = 0; i < 400; i++) {
				if (condition ())
					return true;
				Thread.Sleep (50);
			}
			return false;
		}

		DeviceToDeviceMediator Session (CBI target, CBI source, FGI options, int limit = int.MaxValue)
		{
			return new DeviceToDeviceMediator (target, source, options, limit, view) { ViewOptions = TransMode.kTransMode_Phone };
		}

		static string Read (CBI phone, string file) => File.ReadAllText (Path.Combine (phone.FC.DE.TB, file));

		[Fact]
		public void EveryKindLandsOnTheTarget ()
		{
			CBI source = Phone ("source",
				"contacts.vcf", Card ("Ann", "Lee", "555-1000") + Card ("Bob", "Ray", "555-2000"),
				"calendar.ics", "BEGIN:VCALENDAR\nX-WR-CALNAME:Home\nBEGIN:VEVENT\nUID:1\nDTSTART:20200101T100000\nDTEND:20200101T110000\nSUMMARY:Dentist\nEND:VEVENT\nEND:VCALENDAR\n",
				"calllog.csv", "number,date,duration,type\n555-3000,2020-01-02 10:00:00,30,incoming\n",
				"messages.csv", "thread,date,from,text,kind,outgoing,read,attachments\n555-4000,2020-01-03 10:00:00,555-4000,see you soon,Text,no,yes,\n",
				"photos/Trip/beach.jpg", "jpeg bytes",
				"music/song.mp3", "mp3 bytes",
				"videos/Clips/clip.mp4", "mp4 bytes",
				"videos/Trips/trip.mp4", "trip bytes",
				"apps.csv", "id,name,version,file,system\norg.example.notes,Notes,1.0,notes.apk,no\n",
				"apps/notes.apk", "apk bytes");
			CBI target = Phone ("target");

			var session = Session (target, source, new FGI { I = true, Z = true, AB = true, BB = true, CB = true, DB = true, EB = true, FB = true });
			Assert.Equal (1, Run (session));

			Assert.Equal (HII.AB, session.State);
			Assert.Contains ("FN:Bob Ray", Read (target, "contacts.vcf"));
			Assert.Contains ("SUMMARY:Dentist", Read (target, "calendar.ics"));
			Assert.Contains ("555-3000", Read (target, "calllog.csv"));
			Assert.Contains ("see you soon", Read (target, "messages.csv"));
			Assert.Contains ("org.example.notes", Read (target, "apps.csv"));
			Assert.Equal ("jpeg bytes", Read (target, "photos/Trip/beach.jpg"));
			Assert.Equal ("mp3 bytes", Read (target, "music/song.mp3"));
			Assert.Equal ("mp4 bytes", Read (target, "videos/Clips/clip.mp4"));
			Assert.Equal ("trip bytes", Read (target, "videos/Trips/trip.mp4"));
		}

		/// <summary>A calendar copy that stops on an event it cannot read (one that ends at the last
		/// second of the calendar) shows the calendar failed, not finished.</summary>
		[Fact]
		public void AnAbortedCalendarCopyIsShownFailed ()
		{
			CBI source = Phone ("source", "calendar.ics", "BEGIN:VCALENDAR\nX-WR-CALNAME:Home\nBEGIN:VEVENT\nUID:1\nDTSTART:20200101T100000\nDTEND:99991231T235959\nSUMMARY:Always\nEND:VEVENT\nEND:VCALENDAR\n");
			CBI target = Phone ("target");
			int seen = Screen.Printed.Count;

			Run (Session (target, source, new FGI { Z = true }));

			Assert.Contains (Screen.Printed.Skip (seen), l => l.StartsWith ("transfer group ") && l.EndsWith (": failed"));
			Assert.DoesNotContain (Screen.Printed.Skip (seen), l => l.StartsWith ("transfer group ") && l.EndsWith (": finished"));
		}

		/// <summary>A second file that takes the name of one copied before it into the same target
		/// folder (a clip in another format, a photo of the root folder and of its album) gets a
		/// name that no file there holds, though its first numbered name is taken.</summary>
		[Theory]
		[InlineData ("photos/beach.jpg", "photos/Camera Roll/beach.jpg", "photos/beach", ".jpg")]
		[InlineData ("videos/Clips/clip.mp4", "videos/Clips/clip.wmv", "videos/Clips/clip", ".mp4")]
		public void ACopyTakesANameNoTargetFileHolds (string first, string second, string name, string extension)
		{
			string numbered = name + MKI.I (19159);
			CBI source = Phone ("source", first, "first bytes", second, "second bytes");
			CBI target = Phone ("target", numbered + extension, "numbered bytes");

			var options = new FGI { DB = name.StartsWith ("photos"), FB = name.StartsWith ("videos") };
			Assert.Equal (1, Run (Session (target, source, options)));

			Assert.Equal ("first bytes", Read (target, name + extension));
			Assert.Equal ("numbered bytes", Read (target, numbered + extension));
			Assert.Equal ("second bytes", Read (target, numbered + MKI.I (19159) + extension));
		}

		/// <summary>A source contact that matches a target one (the same name, given and family names
		/// swapped or not, a shared number and a shared e-mail) is merged into it, gaining its other
		/// e-mail; any other contact is added. The pattern that strips separators from numbers is a
		/// hidden string, so numbers match only as written.</summary>
		[Theory]
		[InlineData ("Ann", "Lee", "555-1000", 1)]
		[InlineData ("Lee", "Ann", "555-1000", 1)]
		[InlineData ("Ann", "Lee", "555-9999", 2)]
		[InlineData ("Anne", "Lee", "555-1000", 2)]
		public void ContactsAreMergedOrAdded (string given, string family, string number, int cards)
		{
			CBI source = Phone ("source", "contacts.vcf", Card (given, family, number, "ann@example.org", "ann@work.org"));
			CBI target = Phone ("target", "contacts.vcf", Card ("Ann", "Lee", "555-1000", "ann@example.org"));

			Assert.Equal (1, Run (Session (target, source, new FGI { I = true })));

			string saved = Read (target, "contacts.vcf");
			Assert.Equal (cards, saved.Split ('\n').Count (l => l.StartsWith ("BEGIN:VCARD")));
			Assert.Contains ("ann@work.org", saved);
		}

		[Fact]
		public void ClearingTheTargetFirstDropsWhatItHeld ()
		{
			CBI source = Phone ("source", "contacts.vcf", Card ("Bob", "Ray", "555-2000"));
			CBI target = Phone ("target", "contacts.vcf", Card ("Old", "Friend", "555-7777"));

			Assert.Equal (1, Run (Session (target, source, new FGI { I = true, GB = true })));

			string saved = Read (target, "contacts.vcf");
			Assert.Contains ("FN:Bob Ray", saved);
			Assert.DoesNotContain ("Old Friend", saved);
		}

		/// <summary>A trial transfer carries contacts only, and no more than its limit.</summary>
		[Fact]
		public void ALimitedTransferCarriesTheFirstContactsOnly ()
		{
			CBI source = Phone ("source", "contacts.vcf", Card ("Ann", "Lee", "555-1000") + Card ("Bob", "Ray", "555-2000"),
				"calllog.csv", "number,date,duration,type\n555-3000,2020-01-02 10:00:00,30,incoming\n");
			CBI target = Phone ("target");

			Assert.Equal (1, Run (Session (target, source, new FGI { I = true, BB = true }, 1)));

			string saved = Read (target, "contacts.vcf");
			Assert.Contains ("FN:Ann Lee", saved);
			Assert.DoesNotContain ("Bob Ray", saved);
			Assert.False (File.Exists (Path.Combine (target.FC.DE.TB, "calllog.csv")));
		}

		/// <summary>Stopping the session while the first contact is copied ends the run: exit code 0,
		/// the session cancelled, and the remaining contacts not copied.</summary>
		[Fact]
		public void AStoppedTransferCopiesNoMore ()
		{
			CBI source = Phone ("source", "contacts.vcf", Card ("Ann", "Lee", "555-1000") + Card ("Bob", "Ray", "555-2000") + Card ("Cy", "Day", "555-3000"));
			CBI target = Phone ("target");
			var session = Session (target, source, new FGI { I = true });
			JII stop = (sender, e) => {
				if (((LII) sender).Z == MII.AB)
					session.Stop ();
			};
			LII.StateChanged += stop;
			try {
				Assert.Equal (0, Run (session));
			} finally {
				LII.StateChanged -= stop;
			}

			Assert.Equal (HII.CB, session.State);
			string saved = File.Exists (Path.Combine (target.FC.DE.TB, "contacts.vcf")) ? Read (target, "contacts.vcf") : "";
			Assert.DoesNotContain ("Cy Day", saved);
		}

		/// <summary>A kind with nothing to carry gives no task: the session is cancelled before any work
		/// starts, and closing the window ends it with exit code 0.</summary>
		[Fact]
		public void NothingToCarryStartsNoWork ()
		{
			CBI source = Phone ("source");
			CBI target = Phone ("target");
			var session = Session (target, source, new FGI { I = true, BB = true });

			Assert.Equal (0, Run (session, "transfer: normal"));

			Assert.Equal (HII.CB, session.State);
			Assert.False (File.Exists (Path.Combine (target.FC.DE.TB, "contacts.vcf")));
		}

		/// <summary>A session that started no work does not show the items of the next one again.</summary>
		[Fact]
		public void ASessionWithNothingToCarryLeavesTheNextAlone ()
		{
			CBI source = Phone ("source", "contacts.vcf", Card ("Ann", "Lee", "555-1000"));
			CBI target = Phone ("target");
			Assert.Equal (0, Run (Session (target, source, new FGI { BB = true }), "transfer: normal"));

			int seen = Screen.Printed.Count;
			Assert.Equal (1, Run (Session (target, source, new FGI { I = true })));

			Assert.Single (Screen.Printed.Skip (seen), l => l.StartsWith ("transfer task ") && l.EndsWith (": succeeded"));
		}

		/// <summary>A backup is a new phone folder under the backup folder, finished as the backup page does.</summary>
		[Fact]
		public void ABackupHoldsThePhonesContent ()
		{
			Environment.SetEnvironmentVariable ("STANDIN_BACKUPS", root);
			try {
				CBI source = Phone ("source", "contacts.vcf", Card ("Ann", "Lee", "555-1000"), "photos/Trip/beach.jpg", "jpeg bytes");
				CBI backup = TZ.I (source);
				KTB.I (backup);
				var session = new DeviceToDeviceMediator (backup, source, new FGI { I = true, DB = true }, int.MaxValue, view) { ViewOptions = TransMode.kTransMode_Backup };
				Assert.Equal (1, Run (session));
				backup.FC.YB (null, null).BE ();

				string folder = Directory.GetDirectories (Path.Combine (root, "Backup")).Single ();
				Assert.Contains ("FN:Ann Lee", File.ReadAllText (Path.Combine (folder, "contacts.vcf")));
				Assert.Equal ("jpeg bytes", File.ReadAllText (Path.Combine (folder, "photos/Trip/beach.jpg")));
				Assert.Contains ("name = " + source.SC.DisplayName, File.ReadAllText (Path.Combine (folder, "phone.txt")));
			} finally {
				Environment.SetEnvironmentVariable ("STANDIN_BACKUPS", null);
			}
		}
	}
}
