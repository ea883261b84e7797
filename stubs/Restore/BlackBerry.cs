// Stand-in for the outside library's reader of BlackBerry backups: folders in the folder-phone layout
// found in the search paths (Stores.BlackBerryPaths). A BB10 backup (backup.txt: bb10=yes) is read
// from its decoded copy (Stores.Downloads/BlackBerry/<name>), made once it is decoded with its
// BlackBerry ID password or its secret key (password=, key=).
using System;
using System.IO;
using System.Linq;
using WMM.Device;

namespace A
{
	/// <summary>A BlackBerry backup.</summary>
	public class TJC : MJL
	{
		public TJC (string folder) : base (folder)
		{
		}

		/// <summary>A BB10 backup, tied to a BlackBerry ID.</summary>
		public bool OAB => Setting ("bb10") == "yes";

		/// <summary>Decoded already.</summary>
		public bool PAB => Setting ("decoded") == "yes";

		public string BlackBerryId => Setting ("blackberry-id");

		public string DevicePin => Setting ("pin");

		/// <summary>A BB10 backup is read from its decoded copy, which holds only the description until it is decoded.</summary>
		internal override string Readable {
			get {
				if (!OAB)
					return Folder;
				string copy = Path.Combine (Stores.Downloads, "BlackBerry", Name);
				if (Folders.IsPhone (copy))
					return copy;
				if (PAB)
					Stores.Copy (Folder, copy);
				else
					Folders.CopyDescription (Folder, copy);
				return copy;
			}
		}
	}

	public static class EZB
	{
		public static BlackBerryBackups I { get; } = new BlackBerryBackups ();
	}

	public class BlackBerryBackups
	{
		/// <summary>The backups found by the last load.</summary>
		public XVH [] Backups { get; private set; } = new XVH [0];

		/// <summary>Searches the search paths.</summary>
		public void I (SyncCompletedHandler done, object state)
		{
			VME.Run (this, task => {
				Backups = XVH.List (Stores.BlackBerryPaths, d => new TJC (d));
				return Tuple.Create (0, (object)Backups);
			}, done, state);
		}

		/// <summary>Decodes with the secret key.</summary>
		public AGK I (TJC backup, string key, SyncCompletedHandler done, object state)
		{
			return Decode (backup, key, backup.Setting ("key"), null, done, state);
		}

		/// <summary>Decodes with the BlackBerry ID password; verified is raised once the password is right.</summary>
		public AGK I (string password, TJC backup, EventHandler verified, SyncCompletedHandler done, object state)
		{
			return Decode (backup, password, backup.Setting ("password"), verified, done, state);
		}

		AGK Decode (TJC backup, string given, string expected, EventHandler verified, SyncCompletedHandler done, object state)
		{
			var op = new Decoding ();
			VME.Run (this, t => {
				if (backup == null || string.IsNullOrEmpty (expected) || given != expected)
					return Tuple.Create (Errors.Refused, (object)null);
				verified?.Invoke (this, EventArgs.Empty);
				if (op.Canceled)
					return Tuple.Create (Errors.Failed, (object)null);
				Stores.Copy (backup.Folder, backup.Readable);
				backup.SetSetting ("decoded", "yes");
				backup.Reopen ();
				return Tuple.Create (0, (object)backup.Name);
			}, done, state);
			return op;
		}

		/// <summary>A decoding, which AB cancels.</summary>
		class Decoding : AGK
		{
		}
	}
}
