using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using A;
using Ak.MobiTrans;
using MobileTrans.UI;
using MonoMac.Foundation;
using Xunit;

namespace Tests
{
	public class RestoreTests : IDisposable
	{
		/// <summary>Records what the restore engine reports, as the main controller receives it.</summary>
		class Listener : NGI
		{
			public readonly BlockingCollection<object[]> Calls = new BlockingCollection<object[]> ();

			void Add (params object[] call) => Calls.Add (call);

			public object[] Wait (string name)
			{
				while (Calls.TryTake (out var call, TimeSpan.FromSeconds (10)))
					if ((string) call [0] == name)
						return call;
				throw new TimeoutException (name);
			}

			public void OnItemStarted (BackupFilesWindow e) => Add ("ItemStarted");
			public void OnItemProgress (BackupFilesWindow e, int count, long size) => Add ("ItemProgress", count, size);
			public void OnItemFinished (BackupFilesWindow e) => Add ("ItemFinished");
			public void OnPaused (BackupFilesWindow e) => Add ("Paused");
			public void OnFailed (BackupFilesWindow e, TGI source) => Add ("Failed", source);
			public void OnFinished (BackupFilesWindow e) => Add ("Finished");
			public void OnItemsLoaded (BackupFilesWindow e, NSArray rows) => Add ("ItemsLoaded", rows);
			public void OnContentCleared (BackupFilesWindow e) => Add ("ContentCleared");
			public void OnContentReloaded (BackupFilesWindow e) => Add ("ContentReloaded");
			public void OnContentReset (BackupFilesWindow e, bool force) => Add ("ContentReset", force);
			public void OnContentRefreshed (BackupFilesWindow e, bool reload) => Add ("ContentRefreshed", reload);
			public void OnMessage (BackupFilesWindow e, string title, string message) => Add ("Message", title, message);
			public void OnResult (BackupFilesWindow e, int code, bool success, string message) => Add ("Result", code, success, message);
			public void OnTransferStatus (BackupFilesWindow e, LogoinAuthResult status) => Add ("Status", status);
			public void OnTransferStep (BackupFilesWindow e, DownloadBackupResult step) => Add ("Step", step);
			public void OnTransferProgress (BackupFilesWindow e, long current, long total) => Add ("Progress", current, total);
			public void OnTransferItems (BackupFilesWindow e, ParseBackupInfoResult result, NSArray items) => Add ("Items", result, items);
			public void OnTransferBusy (BackupFilesWindow e, bool busy) => Add ("Busy", busy);
		}

		readonly string root = Path.Combine (Path.GetTempPath (), "restore-" + Guid.NewGuid ().ToString ("N"));
		readonly Listener listener = new Listener ();
		readonly BackupFilesWindow engine = new BackupFilesWindow ();

		public RestoreTests ()
		{
			Environment.SetEnvironmentVariable ("STANDIN_BACKUPS", root);
			engine.RestoreAgentListener = listener;
		}

		public void Dispose ()
		{
			Environment.SetEnvironmentVariable ("STANDIN_BACKUPS", null);
			if (Directory.Exists (root))
				Directory.Delete (root, true);
		}

		/// <summary>A backup folder in the folder-phone layout, with backup.txt settings.</summary>
		string Backup (string store, string name, string phone, DateTime date, params string[] settings)
		{
			string folder = Path.Combine (root, store, name);
			Directory.CreateDirectory (folder);
			File.WriteAllLines (Path.Combine (folder, "phone.txt"), new[] { "platform = iOS", "name = " + phone });
			if (settings.Length > 0)
				File.WriteAllLines (Path.Combine (folder, "backup.txt"), settings);
			Directory.SetLastWriteTime (folder, date);
			return folder;
		}

		static NSDictionary Row (int id) => NSDictionary.FromObjectsAndKeys (new object[] { id.ToString () }, new object[] { new NSString (MKI.I (5851)) });

		static string[] Names (NSArray rows) => rows.Items.Select (r => ((NSDictionary) r).ObjectForKey (new NSString (MKI.I (6976))).ToString ()).ToArray ();

		[Fact]
		public void TheRestoreListIsBuiltFromTheBackupFolderNewestFirstAndADeletedBackupLeavesIt ()
		{
			string old = Backup ("iTunes/Backup", "old", "Anna", new DateTime (2020, 1, 1));
			Backup ("iTunes/Backup", "new", "Ben", new DateTime (2021, 1, 1));
			Backup ("iTunes/Backup", "unnamed", "", new DateTime (2022, 1, 1));

			engine.SwitchBackupSource (TGI.AB);
			Assert.Equal (new[] { "new", "old" }, Names ((NSArray) listener.Wait ("ItemsLoaded") [1]));

			engine.PostInitializeWindows (Row (1));
			listener.Wait ("ContentReloaded");
			Assert.NotNull (engine.DeviceInfo);

			engine.NotificationDeleteBackup (Row (1));
			Assert.Equal (new[] { "new" }, Names ((NSArray) listener.Wait ("ItemsLoaded") [1]));
			Assert.False (Directory.Exists (old));
		}

		[Fact]
		public void AnEncryptedBackupRefusesAWrongPasswordAndOpensWithTheRightOne ()
		{
			string folder = Backup ("BlackBerry", "bb10", "Bold", DateTime.Now, "bb10=yes", "blackberry-id=ann@example.org", "pin=2A3B", "password=secret");

			engine.SwitchBackupSource (TGI.Z);
			listener.Wait ("ItemsLoaded");
			engine.PostInitializeWindows (Row (0));
			Assert.Equal (new object[] { "Message", "ann@example.org", "2A3B" }, listener.Wait ("Message"));

			engine.DecodeBackup ("ann@example.org", "wrong", null);
			object[] refused = listener.Wait ("Result");
			Assert.NotEqual<object> (0, refused [1]);
			Assert.False ((bool) refused [2]);
			Assert.False (new TJC (folder).PAB);

			engine.DecodeBackup ("ann@example.org", "secret", null);
			Assert.Equal (new object[] { "Result", 0, true, "" }, listener.Wait ("Result"));
			Assert.Equal (true, listener.Wait ("ContentReset") [1]);
			Assert.True (new TJC (folder).PAB);
		}

		[Theory]
		[InlineData ("ann", "secret", LogoinAuthResult.LogoinAuth_OK)]
		[InlineData ("ann", "wrong", LogoinAuthResult.LogoinAuth_Error)]
		[InlineData ("bob", "secret", LogoinAuthResult.LogoinAuth_Error)]
		public void ICloudSignInRefusesAWrongPasswordOrAccount (string account, string password, LogoinAuthResult expected)
		{
			Directory.CreateDirectory (Path.Combine (root, "iCloud", "ann"));
			File.WriteAllText (Path.Combine (root, "iCloud", "ann", "password"), "secret\n");

			engine.StartRestore (account, password);
			Assert.Equal (expected, listener.Wait ("Status") [1]);
		}
	}
}
