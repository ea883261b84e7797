/*
 * Checks small pieces of the program through their public calls: resource unpacking, the string
 * table, the time-zone shift, the settings file, device encoding, the range and size texts, the
 * extension filter and analytics sending. A few helpers support the checks: one builds packed
 * resources in memory, one turns "{n}" patterns into expected text, and two run a loopback
 * collector that stands in for the analytics endpoint. The tests swap the shared settings
 * instance, so each test saves and restores it, and the collection attribute keeps xUnit from
 * running these tests in parallel with others in the same collection.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using A;
using Xunit;

namespace Tests
{
	/// <summary>The string table, the time-zone shift, the settings and the small rules of the program.</summary>
	[Collection ("Program state")]
	public class SmallTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own empty folder, and
		/// Dispose deletes it with all its contents.
		/// </summary>
		readonly string dir = Path.Combine (Path.GetTempPath (), "small-tests-" + Guid.NewGuid ().ToString ("N"));
		/// <summary>
		/// Captured before any test replaces the static instance, so Dispose can put the original
		/// back for later tests.
		/// </summary>
		readonly TransPreferences savedSettings = TransPreferences.Instance;

		public SmallTests () => Directory.CreateDirectory (dir);

		public void Dispose ()
		{
			TransPreferences.Instance = savedSettings;
			Directory.Delete (dir, true);
		}

		/// <summary>
		/// Builds a resource as a flag byte, then three zero bytes, then the payload, either
		/// deflated or stored as is.
		/// </summary>
		static MemoryStream Pack (byte flags, byte [] payload, bool compress)
		{
			var packed = new MemoryStream ();
			packed.Write (new byte [] { flags, 0, 0, 0 }, 0, 4);
			if (compress) {
				// leaveOpen is true so disposing the deflater flushes its last block into packed
				// without closing packed.
				using (var deflate = new DeflateStream (packed, CompressionMode.Compress, true))
					deflate.Write (payload, 0, payload.Length);
			} else {
				packed.Write (payload, 0, payload.Length);
			}
			// Rewinds so the reader starts at the flag byte and not at the end of the written
			// data.
			packed.Position = 0;
			return packed;
		}

		[Theory]
		[InlineData (0xFF, false)]
		[InlineData (0xF7, true)]
		public void AResourceIsUnpackedAsItsInvertedFlagByteSays (int flags, bool compress)
		{
			// 5000 varied bytes (i * 7 % 251 stays within 0..250) make any lost, repeated or
			// shifted byte show up in the comparison.
			var payload = Enumerable.Range (0, 5000).Select (i => (byte) (i * 7 % 251)).ToArray ();
			Assert.Equal (payload, LKI.I (97, Pack ((byte) flags, payload, compress)));
		}

		[Fact]
		public void ASmallerCompressedResourceAfterALargerOneGivesOnlyItsOwnBytes ()
		{
			// A 3000-byte resource is read first, so the next read must return exactly three bytes
			// and nothing left over from the larger one.
			LKI.I (97, Pack (0xF7, new byte [3000], true));
			Assert.Equal (new byte [] { 1, 2, 3 }, LKI.I (97, Pack (0xF7, new byte [] { 1, 2, 3 }, true)));
		}

		[Fact]
		public void AHiddenStringReadsAsTheTokenOfItsOffset ()
		{
			Assert.Equal ("#641", MKI.I (641));
			Assert.NotEqual (MKI.I (19153), MKI.I (19156));
		}

		[Theory]
		[InlineData ("Asia/Shanghai", true, 8 * 60)]
		[InlineData ("Asia/Kolkata", true, 5 * 60 + 30)]
		[InlineData ("No/Such_Zone", false, 0)]
		public void ATimeIsShiftedByTheOffsetOfItsZone (string zone, bool known, int minutes)
		{
			// This call is made before the time is shifted, and the zone checks rely on it.
			NJI.I (new OFI ());
			var time = new DateTime (2020, 1, 1, 1, 0, 0);
			// Asia/Kolkata is +5:30, so 01:00 is expected to become 06:30 (330 minutes); an
			// unknown zone returns false, and its output is then not checked.
			Assert.Equal (known, NJI.I (time, zone, out var shifted));
			if (known)
				Assert.Equal (time.AddMinutes (minutes), shifted);
		}

		[Fact]
		public void SettingsWrittenAreReadBackAfterAReload ()
		{
			var path = Path.Combine (dir, "settings");
			// The milliseconds are included, so the reload has to keep the time exact and not just
			// to the second.
			var time = new DateTime (2021, 2, 3, 4, 5, 6, 7);
			var first = new TransPreferences (path);
			first.Preferences.Email = "someone@example.org";
			first.Preferences.TransferMode = 3;
			first.Preferences.IsRegistered = true;
			first.Preferences.LastBackupTime = time;
			first.ConnectionStats.SetPinged ("phone1", "phone2");
			first.Preferences.IsNetworkAvailable = false;
			first.Preferences.LastBackupIOSTime = time;

			// A second instance on the same path has to read everything from the file, because
			// nothing is shared in memory with the first.
			var second = new TransPreferences (path);
			Assert.Equal ("someone@example.org", second.Preferences.Email);
			Assert.Equal (3, second.Preferences.TransferMode);
			Assert.True (second.Preferences.IsRegistered);
			Assert.Equal (time, second.Preferences.LastBackupTime);
			// The pair is queried in the reverse order, so the check expects the order not to
			// matter; phone3 was never pinged and must read false.
			Assert.True (second.ConnectionStats.WasPinged ("phone2", "phone1"));
			Assert.False (second.ConnectionStats.WasPinged ("phone1", "phone3"));
			// Written while the network was off, so it was not stored.
			Assert.Equal (DateTime.MinValue, second.Preferences.LastBackupIOSTime);
		}

		[Fact]
		public void UsedDevicesAreStoredEncodedAndACorruptValueReadsEmpty ()
		{
			// Replaces the shared instance so the device data goes to this test's own settings
			// file.
			TransPreferences.Instance = new TransPreferences (Path.Combine (dir, "settings"));
			GJI.I ("device1:2|");
			Assert.Equal ("device1:2|", GJI.Z ());
			// The stored value must not contain the device name in plain text.
			Assert.DoesNotContain ("device1", TransPreferences.Instance.Preferences.DeviceInfoData);
			// A stored value that cannot be decoded must give an empty string and not an
			// exception.
			TransPreferences.Instance.Preferences.DeviceInfoData = "not Base64";
			Assert.Equal (string.Empty, GJI.Z ());
		}

		// "{n}" stands for the hidden string at offset n.
		[Theory]
		[InlineData (0, 10, "{945}")]
		[InlineData (5, 10, "{19716}9")]
		[InlineData (3, 5, "{19716}5")]
		[InlineData (25, 10, "20{19721}29")]
		[InlineData (120, 50, "100{19721}149")]
		public void AValueIsNamedByTheRangeOfItsStep (long value, long step, string expected)
		{
			// Worked ranges: 25 with step 10 expects 20 to 29, and 120 with step 50 expects 100
			// (120 / 50 = 2, times 50) to 149.
			Assert.Equal (Hidden (expected), OJI.I (value, step));
		}

		[Theory]
		[InlineData (0, 1024, "{19386}")]
		[InlineData (5, 1000, "{19391}{19447}")]
		[InlineData (2048, 1024, "{19391}{19442}")]
		[InlineData (5L << 20, 1024, "{19418}{19437}")]
		[InlineData (200L << 20, 1024, "{19391}{19437}")]
		[InlineData (3L << 30, 1024, "{19418}{19413}")]
		[InlineData (2L << 40, 1024, "{19391}{19408}")]
		[InlineData (4096, 7, "{19386}")]
		public void ASizeIsWrittenInTheLargestUnitItFills (long size, long unit, string expected)
		{
			// The shifts give 5 MiB, 200 MiB, 3 GiB and 2 TiB with a unit of 1024; 2048 is exactly
			// two units.
			Assert.Equal (Hidden (expected), FJI.BB (size, unit));
		}

		[Theory]
		[InlineData ("photo.JPG", true)]
		[InlineData ("photo.jpeg", false)]
		[InlineData ("notes", false)]
		public void AFileIsTakenWhenItsExtensionIsListedInAnyCase (string file, bool taken)
		{
			// "JPG" matches the listed "jpg" regardless of case; "jpeg" is not listed, and a name
			// without an extension is refused.
			Assert.Equal (taken, FJI.I (new [] { "png", "jpg" }, file));
		}

		/// <summary>A registry property the machine does not have (the native call gives no handle) reads empty.</summary>
		[Fact]
		public void AMissingRegistryPropertyReadsEmpty ()
		{
			Assert.Equal (string.Empty, FJI.I (0u, "serial", MonoMac.CoreFoundation.CFAllocator.Default, 0u));
		}

		[Fact]
		public void AnAnalyticsHitThatFailsOnTheNetworkLeavesLaterHitsToBeSent ()
		{
			// Port 0 lets the system choose a free port, which Tracker later reads back from
			// LocalEndpoint.
			var collector = new TcpListener (IPAddress.Loopback, 0);
			collector.Start ();
			try {
				var tracker = Tracker (collector);
				tracker.I ("first", "launched", null);
				// The first connection is closed without a reply, so that hit fails on the
				// network.
				collector.AcceptTcpClient ().Close ();
				tracker.I ("second", "launched", null);
				// The second hit must still arrive on its own connection.
				Assert.Contains ("second", NextRequest (collector));
			} finally {
				collector.Stop ();
			}
		}

		[Fact]
		public void AnAnalyticsEventIsNotSentWhileTrackingIsOff ()
		{
			var collector = new TcpListener (IPAddress.Loopback, 0);
			collector.Start ();
			try {
				var tracker = Tracker (collector);
				// The event sent while off must not turn up later in the next request.
				tracker.Enabled = false;
				tracker.I ("first", "launched", null);
				tracker.Enabled = true;
				tracker.I ("second", "launched", null);
				var request = NextRequest (collector);
				Assert.Contains ("second", request);
				Assert.DoesNotContain ("first", request);
			} finally {
				collector.Stop ();
			}
		}

		/// <summary>A tracker that sends to the collector on this machine.</summary>
		static GKI Tracker (TcpListener collector)
		{
			// The address is read while the tracker is being built, so it is set just before
			// construction and restored afterwards so that other tests never see it.
			var saved = Environment.GetEnvironmentVariable ("STANDIN_ANALYTICS_URL");
			Environment.SetEnvironmentVariable ("STANDIN_ANALYTICS_URL", "http://127.0.0.1:" + ((IPEndPoint) collector.LocalEndpoint).Port + "/collect");
			try {
				return new GKI ();
			} finally {
				Environment.SetEnvironmentVariable ("STANDIN_ANALYTICS_URL", saved);
			}
		}

		/// <summary>The next request to the collector up to its action, answered with 200; empty when none comes in 10 s.</summary>
		static string NextRequest (TcpListener collector)
		{
			// Waits at most 10 seconds, so a hit that never comes makes the assertion fail instead
			// of blocking the test.
			var accepted = collector.AcceptTcpClientAsync ();
			if (!accepted.Wait (TimeSpan.FromSeconds (10)))
				return string.Empty;
			using (var client = accepted.Result) {
				var stream = client.GetStream ();
				var text = new StringBuilder ();
				var buffer = new byte [4096];
				int n;
				// Reading stops once the action text has arrived, because a client that keeps the
				// connection open would otherwise block the next Read.
				while (!text.ToString ().Contains ("launched") && (n = stream.Read (buffer, 0, buffer.Length)) > 0)
					text.Append (Encoding.ASCII.GetString (buffer, 0, n));
				// The empty 200 reply with Connection: close lets the sender finish the request
				// normally.
				var ok = Encoding.ASCII.GetBytes ("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
				stream.Write (ok, 0, ok.Length);
				return text.ToString ();
			}
		}

		/// <summary>
		/// Each {n} is replaced with the string at offset n, and digits outside braces stay
		/// literal, so "20{19721}29" becomes "20", that string, then "29".
		/// </summary>
		static string Hidden (string pattern) => Regex.Replace (pattern, @"\{(\d+)\}", m => MKI.I (int.Parse (m.Groups [1].Value)));
	}
}
