// Stand-in for the outside library's iCloud client: the accounts are folders under Stores.ICloud
// (<account>/password holds the password, every other folder is a backup in the folder-phone layout);
// a download copies a backup to Stores.Downloads/iCloud/<account>/<name>, a file each 25 ms as over a network.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using WMM.Device;

namespace A
{
	/// <summary>Work of the backup stand-ins on a pool thread: progress as "done/total", cancel, one completion.</summary>
	public class VME
	{
		volatile bool canceled;

		public event ProgressChangedEventHandler ProgressChanged;

		internal bool Canceled => canceled;

		public void Cancel ()
		{
			canceled = true;
		}

		internal void Report (int done, int total)
		{
			ProgressChanged?.Invoke (this, new ProgressChangedEventArgs (total == 0 ? 100 : done * 100 / total, done + "/" + total));
		}

		/// <summary>Runs work, which gives its error code (0: success) and its result, then done.</summary>
		internal static VME Run (object sender, Func<VME, Tuple<int, object>> work, SyncCompletedHandler done, object state)
		{
			var task = new VME ();
			ThreadPool.QueueUserWorkItem (_ => {
				Tuple<int, object> r;
				try {
					r = work (task);
				} catch (Exception e) {
					r = Tuple.Create (Errors.Failed, (object)e.Message);
				}
				done?.Invoke (sender, new BaseAsyncTaskCompletedEventArgs { Result = r.Item1 == 0 ? IHK.I : IHK.Z, ErrorCode = r.Item1, SyncResult = r.Item2, UserState = r.Item2 ?? state });
			});
			return task;
		}
	}

	internal static class Errors
	{
		internal const int Failed = 1;
		internal const int Refused = 0x5fa;
		internal const int Unreachable = 0x5f6;
	}

	public class MME
	{
		string account;

		public static MME EB { get; } = new MME ();

		/// <summary>Signs in; a wrong password or an unknown account is refused.</summary>
		public void I (SyncCompletedHandler done, object state, string user, string password)
		{
			VME.Run (this, task => {
				if (!Directory.Exists (Stores.ICloud))
					return Tuple.Create (Errors.Unreachable, (object)null);
				string folder = user == null ? null : Path.Combine (Stores.ICloud, user);
				string file = folder == null ? null : Path.Combine (folder, "password");
				if (file == null || !File.Exists (file) || File.ReadAllText (file).Trim () != password) {
					account = null;
					return Tuple.Create (Errors.Refused, (object)null);
				}
				account = user;
				return Tuple.Create (0, (object)null);
			}, done, state);
		}

		/// <summary>Lists the backups of the account signed in; the result (UserState) is a KJE[].</summary>
		public VME Z (SyncCompletedHandler done, object state)
		{
			return VME.Run (this, task => {
				if (account == null)
					return Tuple.Create (Errors.Refused, (object)null);
				KJE [] list = Directory.GetDirectories (Path.Combine (Stores.ICloud, account)).Where (Folders.IsPhone).OrderBy (d => d).Select (d => (KJE)new CloudBackup (d, account)).ToArray ();
				return Tuple.Create (0, (object)list);
			}, done, state);
		}

		/// <summary>Downloads a backup file by file; a canceled download is removed.</summary>
		public VME AB (KJE backup, SyncCompletedHandler done, object state)
		{
			var cloud = (CloudBackup)backup;
			return VME.Run (this, task => {
				string [] files = Directory.GetFiles (cloud.Remote, "*", SearchOption.AllDirectories);
				Directory.CreateDirectory (cloud.Folder);
				File.WriteAllText (cloud.Partial, string.Empty);
				for (int i = 0; i < files.Length; i++) {
					if (task.Canceled) {
						backup.Terminate ();
						return Tuple.Create (Errors.Failed, (object)null);
					}
					string target = Path.Combine (cloud.Folder, files [i].Substring (cloud.Remote.Length).TrimStart ('/', '\\'));
					Directory.CreateDirectory (Path.GetDirectoryName (target));
					File.Copy (files [i], target, true);
					Thread.Sleep (25);
					task.Report (i + 1, files.Length);
				}
				File.Delete (cloud.Partial);
				return Tuple.Create (0, (object)null);
			}, done, state);
		}

		/// <summary>Checks that a downloaded backup is complete and readable as a phone.</summary>
		public VME BB (KJE backup, SyncCompletedHandler done, object state)
		{
			return VME.Run (this, task => {
				bool ok = backup.State == MobileDevice.AJE.BE && Folders.IsPhone (backup.Folder) && !((XVH)backup).QS;
				return Tuple.Create (ok ? 0 : Errors.Failed, (object)null);
			}, done, state);
		}

		/// <summary>The backups of the account signed in that have a copy on this computer.</summary>
		public KJE [] DB {
			get {
				if (account == null)
					return new KJE [0];
				string local = Path.Combine (Stores.Downloads, "iCloud", account);
				if (!Directory.Exists (local))
					return new KJE [0];
				return Directory.GetDirectories (local).Select (d => (KJE)new CloudBackup (Path.Combine (Stores.ICloud, account, Path.GetFileName (d)), account)).Where (b => b.State != MobileDevice.AJE.AE).ToArray ();
			}
		}

		/// <summary>A backup of the account; Folder is where its download goes.</summary>
		class CloudBackup : LJL
		{
			internal CloudBackup (string remote, string user) : base (Path.Combine (Stores.Downloads, "iCloud", user, Path.GetFileName (remote)))
			{
				Remote = remote;
			}

			internal string Remote { get; }

			internal override string Source => Remote;

			internal string Partial => Path.Combine (Folder, ".partial");

			public override MobileDevice.AJE State => !Directory.Exists (Folder) ? MobileDevice.AJE.AE : File.Exists (Partial) ? MobileDevice.AJE.CE : MobileDevice.AJE.BE;
		}
	}
}
