// Stand-in for the updater framework: the update feed is a local text file named by the
// STANDIN_UPDATE_FEED variable, whose first line is the newest version (optionally followed by a
// download address); it is compared with the bundle's CFBundleVersion.
using System;
using System.IO;
using System.Threading;
using MonoMac.Foundation;
using Standin;

namespace A
{
	public class OJK : NSObject
	{
		Timer timer;
		bool automatic;

		public NSObject Delegate { get; set; }

		public int UpdateCheckInterval { get; set; }

		/// <summary>When on, the feed is checked soon after start and then once every interval.</summary>
		public bool AutomaticallyChecksForUpdates {
			get { return automatic; }
			set {
				automatic = value;
				timer?.Dispose ();
				timer = null;
				if (value)
					timer = new Timer (_ => MainLoop.Post (() => Check (false)), null, 1000, Timeout.Infinite);
			}
		}

		/// <summary>Checks for updates now, as asked from the menu.</summary>
		public void Z (NSObject sender)
		{
			Check (true);
		}

		void Check (bool asked)
		{
			if (automatic && UpdateCheckInterval > 0)
				timer?.Change (UpdateCheckInterval * 1000L, Timeout.Infinite);
			var current = NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleVersion")?.ToString () ?? "";
			var feed = Environment.GetEnvironmentVariable ("STANDIN_UPDATE_FEED");
			string line = null;
			try {
				if (!string.IsNullOrEmpty (feed))
					foreach (var l in File.ReadAllLines (feed))
						if ((line = l.Trim ()).Length > 0)
							break;
			} catch (IOException e) {
				if (asked)
					Screen.Print ("update: the feed cannot be read (" + e.Message + ")");
				return;
			}
			if (string.IsNullOrEmpty (line)) {
				if (asked)
					Screen.Print ("update: no update feed (set STANDIN_UPDATE_FEED)");
				return;
			}
			var parts = line.Split (new [] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (IsNewer (parts [0], current))
				Screen.Print ("update: version " + parts [0] + " is available (this is " + current + ")" + (parts.Length > 1 ? ": " + parts [1] : ""));
			else if (asked)
				Screen.Print ("update: " + current + " is the newest version");
		}

		static bool IsNewer (string offered, string current)
		{
			if (Version.TryParse (offered, out var a) && Version.TryParse (current, out var b))
				return a > b;
			return string.CompareOrdinal (offered, current) > 0;
		}
	}
}
