/*
 * Drives the restore engine BackupFilesWindow directly, with no window. A Listener records every
 * report the engine makes as an array of the report's name followed by its arguments, and tests
 * block until a named report arrives. The constructor points STANDIN_BACKUPS at a fresh temporary
 * root and installs fresh preferences; Dispose puts both back and deletes the root. Backup folders
 * are written under that root in the folder-phone layout, in the store folders the engine reads:
 * iTunes/Backup, BlackBerry, Backup, iCloud, OneDrive, and the iTunes music library.
 */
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
	/// <summary>
	/// Tests in one xUnit collection run one at a time. These tests change an environment variable
	/// and TransPreferences.Instance, which the other program-state tests share.
	/// </summary>
	[Collection ("Program state")]
	public class RestoreTests : IDisposable
	{
		/// <summary>Records what the restore engine reports, as the main controller receives it.</summary>
		class Listener : NGI
		{
			/// <summary>
			/// A blocking queue lets the test thread wait for reports that the engine may make from
			/// other threads.
			/// </summary>
			public readonly BlockingCollection<object[]> Calls = new BlockingCollection<object[]> ();

			void Add (params object[] call) => Calls.Add (call);

			/// <summary>
			/// Takes reports in order and drops any with another name until the wanted one comes.
			/// Dropped reports are gone, so waits must follow the order in which the engine
			/// reports. Each take waits at most 10 seconds, and a longer gap ends in
			/// TimeoutException.
			/// </summary>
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
		/// <summary>
		/// Field initializers run before the constructor body, so this keeps the preferences that
		/// were in place before the test replaced them.
		/// </summary>
		readonly TransPreferences savedSettings = TransPreferences.Instance;

		public RestoreTests ()
		{
			Environment.SetEnvironmentVariable ("STANDIN_BACKUPS", root);
			TransPreferences.Instance = new TransPreferences (Path.Combine (root, "settings"));
			engine.RestoreAgentListener = listener;
		}

		public void Dispose ()
		{
			TransPreferences.Instance = savedSettings;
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
			// The folder's date is set after its files are written, because writing them would
			// change it. The newest-first order is checked against this date.
			Directory.SetLastWriteTime (folder, date);
			return folder;
		}

		static string Contact (string folder, string name)
		{
			// Writes a single vCard, replacing any contacts.vcf already in the folder.
			File.WriteAllText (Path.Combine (folder, "contacts.vcf"), "BEGIN:VCARD\nVERSION:3.0\nFN:" + name + "\nEND:VCARD\n");
			return folder;
		}

		/// <summary>
		/// A one-entry row holding the id as a string, under the key MKI.I(5851) returns, as the
		/// engine's row methods take it.
		/// </summary>
		static NSDictionary Row (int id) => NSDictionary.FromObjectsAndKeys (new object[] { id.ToString () }, new object[] { new NSString (MKI.I (5851)) });

		/// <summary>
		/// Reads each listed row's value under the key from MKI.I(6976).
		/// </summary>
		static string[] Names (NSArray rows) => rows.Items.Select (r => ((NSDictionary) r).ObjectForKey (new NSString (MKI.I (6976))).ToString ()).ToArray ();

		[Fact]
		public void TheRestoreListIsBuiltFromTheBackupFolderNewestFirstAndADeletedBackupLeavesIt ()
		{
			string old = Backup ("iTunes/Backup", "old", "Anna", new DateTime (2020, 1, 1));
			Backup ("iTunes/Backup", "new", "Ben", new DateTime (2021, 1, 1));
			// The newest backup has an empty phone name, and the expected list leaves it out.
			Backup ("iTunes/Backup", "unnamed", "", new DateTime (2022, 1, 1));

			engine.SwitchBackupSource (TGI.AB);
			Assert.Equal (new[] { "new", "old" }, Names ((NSArray) listener.Wait ("ItemsLoaded") [1]));

			// Row ids index the loaded list: in ["new", "old"], id 1 is "old". That same backup is
			// then deleted, and its folder goes with it.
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
			// Opening a BlackBerry 10 backup reports a message carrying its BlackBerry ID and PIN.
			Assert.Equal (new object[] { "Message", "ann@example.org", "2A3B" }, listener.Wait ("Message"));

			// A wrong password gives a nonzero code and failure, and the PAB flag read through a
			// fresh TJC on the folder stays false. The right one gives code 0, success, an empty
			// message and a forced content reset.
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
		public void ICloudSignInRefusesAWrongPassword (string account, string password, LogoinAuthResult expected)
		{
			Directory.CreateDirectory (Path.Combine (root, "iCloud", "ann"));
			// The password file ends in a newline, and "secret" is still expected to sign in.
			File.WriteAllText (Path.Combine (root, "iCloud", "ann", "password"), "secret\n");

			engine.StartRestore (account, password);
			Assert.Equal (expected, listener.Wait ("Status") [1]);
		}

		[Fact]
		public void TheRestorePageListsTheProgramsOwnBackupsAndAChosenOneIsTheSource ()
		{
			Contact (Backup ("Backup", "Pixel 2025-01-02", "Pixel", DateTime.Now), "Olga");
			// A folder without phone.txt is not a backup and must not be listed.
			Directory.CreateDirectory (Path.Combine (root, "Backup", "not a backup"));

			engine.BackupSource = TGI.I;
			// With the source set first, an empty path lists that source's default store.
			engine.SetBackupPath (string.Empty);
			Assert.Equal (new[] { "Pixel 2025-01-02" }, Names ((NSArray) listener.Wait ("ItemsLoaded") [1]));
			engine.PostInitializeWindows (Row (0));
			listener.Wait ("ContentReloaded");
			// The backup holds one contact, and the test expects DeviceInfo.EC.KQ to count 1.
			Assert.Equal (1, engine.DeviceInfo.EC.KQ.Count);
		}

		[Theory]
		[InlineData ("iTunes/Backup", TGI.AB)]
		[InlineData ("BlackBerry", TGI.Z)]
		public void AnEncryptedBackupIsRefusedWithItsSourcesAlert (string store, TGI source)
		{
			// "encrypted=yes" must fail with the alert of the current source, clear the content
			// and leave no DeviceInfo.
			Backup (store, "locked", "Eve", DateTime.Now, "encrypted=yes");

			engine.SwitchBackupSource (source);
			listener.Wait ("ItemsLoaded");
			engine.PostInitializeWindows (Row (0));
			Assert.Equal (source, listener.Wait ("Failed") [1]);
			listener.Wait ("ContentCleared");
			Assert.Null (engine.DeviceInfo);
		}

		[Fact]
		public void ABlackBerry10BackupInAnAddedSearchPathHasNoContentUntilItsSecretKeyDecodesIt ()
		{
			Contact (Backup ("elsewhere", "z10", "Z10", DateTime.Now, "bb10=yes", "key=k1"), "Zed");

			engine.BackupSource = TGI.Z;
			// "elsewhere" is not one of the stores, so this added path is the only place the
			// backup can be found.
			engine.SetBackupPath (Path.Combine (root, "elsewhere"));
			Assert.Equal (new[] { "z10" }, Names ((NSArray) listener.Wait ("ItemsLoaded") [1]));
			engine.PostInitializeWindows (Row (0));
			listener.Wait ("Message");
			Assert.Equal (0, engine.DeviceInfo.EC.KQ.Count);

			// The third argument is the secret key: "wrong" gives a nonzero code, and "k1", the
			// key in backup.txt, gives 0 and the one contact.
			engine.DecodeBackup (null, null, "wrong");
			Assert.NotEqual<object> (0, listener.Wait ("Result") [1]);
			engine.DecodeBackup (null, null, "k1");
			Assert.Equal<object> (0, listener.Wait ("Result") [1]);
			Assert.Equal (1, engine.DeviceInfo.EC.KQ.Count);
		}

		[Fact]
		public void ChoosingAnITunesPlaylistPutsOnlyItsSongsIntoTheSource ()
		{
			string music = Path.Combine (root, "iTunes", "Music", "music");
			Directory.CreateDirectory (music);
			File.WriteAllLines (Path.Combine (root, "iTunes", "Music", "phone.txt"), new[] { "platform = iOS", "name = Library" });
			File.WriteAllBytes (Path.Combine (music, "a.mp3"), new byte [100]);
			File.WriteAllBytes (Path.Combine (music, "b.mp3"), new byte [250]);
			// The playlist names b.mp3 relative to its own folder. The list is "Library", the name
			// from phone.txt, holding all files, then "Road". Choosing row 1 (Road) reports 1 file
			// of 250 bytes, not the 350 bytes of both.
			File.WriteAllText (Path.Combine (music, "Road.m3u"), "b.mp3\n");

			engine.SwitchBackupSource (TGI.BB);
			Assert.Equal (new[] { "Library", "Road" }, Names ((NSArray) listener.Wait ("ItemsLoaded") [1]));
			engine.SelectDevices (NSArray.FromObjects (Row (1)));
			Assert.Equal (new object[] { "ItemProgress", 1, 250L }, listener.Wait ("ItemProgress"));
			Assert.Equal (1, engine.DeviceInfo.MB.JN.Count);
		}

		[Fact]
		public void AnICloudDownloadCanBeStoppedAndADownloadedBackupIsChosenAndDeleted ()
		{
			Directory.CreateDirectory (Path.Combine (root, "iCloud", "ann"));
			File.WriteAllText (Path.Combine (root, "iCloud", "ann", "password"), "secret");
			string remote = Contact (Backup ("iCloud/ann", "iPhone", "Ann", DateTime.Now), "Cleo");
			// Twenty 10-byte files are added to the remote backup besides its contact.
			for (int i = 0; i < 20; i++)
				File.WriteAllBytes (Path.Combine (remote, i + ".bin"), new byte [10]);
			engine.StartRestore ("ann", "secret");
			listener.Wait ("Status");
			engine.ObtainBackupFiles ();
			// An Items report is ["Items", result, items], so index 2 is the item array, and its
			// first row is the account's backup.
			var row = (NSDictionary) ((NSArray) listener.Wait ("Items") [2]) [0];

			engine.NotificationProceedDecode (row);
			// Stopping right after starting the download must report an abort. Starting again must
			// succeed and leave exactly one downloaded backup.
			engine.NotificationStopDecode (row);
			Assert.Equal (DownloadBackupResult.DownloadBackup_Abort, listener.Wait ("Step") [1]);
			Assert.False (engine.IsEncryptedSomeDeivce ());

			engine.NotificationProceedDecode (row);
			Assert.Equal (DownloadBackupResult.DownloadBackup_Success, listener.Wait ("Step") [1]);
			Assert.Equal (1u, engine.GetDeviceList ().Count);
			engine.NotificationObtainSelectedBackupItem (row);
			Assert.Equal (1, engine.DeviceInfo.EC.KQ.Count);
			engine.NotificationCancelDencrypt (row);
			Assert.False (engine.IsEncryptedSomeDeivce ());
		}

		[Fact]
		public void AOneDriveBackupOpensOnlyWithTheTokenOfASignedInAccount ()
		{
			Directory.CreateDirectory (Path.Combine (root, "OneDrive", "bob"));
			File.WriteAllText (Path.Combine (root, "OneDrive", "bob", "password"), "pw");
			Contact (Backup ("OneDrive/bob", "Lumia", "Lumia", DateTime.Now), "Odin");

			// "bob" is the very string a token would be, but the account has not signed in, so it
			// is refused and nothing opens.
			engine.OpenBackupPath ("bob");
			listener.Wait ("ContentCleared");
			Assert.Null (engine.DeviceInfo);

			// SignIn returns the account's token, with which the newest OneDrive backup is
			// downloaded and opened.
			engine.OpenBackupPath (MobileDevice.OneDriveService.SignIn ("bob", "pw"));
			listener.Wait ("ContentReloaded");
			Assert.Equal (1, engine.DeviceInfo.EC.KQ.Count);
		}
	}
}
