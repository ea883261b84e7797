// Stand-in for where the outside backup library finds its stores: under the folder named by the
// environment variable STANDIN_BACKUPS (default: ~/.standin-backups): iTunes/Backup, iTunes/Music,
// BlackBerry, iCloud, OneDrive, Downloads. Each backup is a folder phone (stubs/Device, Folders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace A
{
	public static class Stores
	{
		public static string Root {
			get {
				string root = Environment.GetEnvironmentVariable ("STANDIN_BACKUPS");
				return string.IsNullOrEmpty (root) ? Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), ".standin-backups") : root;
			}
		}

		public static string ITunesBackups => Path.Combine (Root, "iTunes", "Backup");

		public static string ITunesMusic => Path.Combine (Root, "iTunes", "Music");

		public static string ICloud => Path.Combine (Root, "iCloud");

		public static string OneDrive => Path.Combine (Root, "OneDrive");

		public static string Downloads => Path.Combine (Root, "Downloads");

		/// <summary>Copies a folder's files into another folder.</summary>
		internal static void Copy (string from, string to)
		{
			foreach (string file in Directory.GetFiles (from, "*", SearchOption.AllDirectories)) {
				string copy = Path.Combine (to, file.Substring (from.Length).TrimStart ('/', '\\'));
				Directory.CreateDirectory (Path.GetDirectoryName (copy));
				File.Copy (file, copy, true);
			}
		}

		/// <summary>The BlackBerry folder of the stores, then the search path that was added.</summary>
		public static IEnumerable<string> BlackBerryPaths {
			get {
				yield return Path.Combine (Root, "BlackBerry");
				string added = GMK.Current?.AB.DB;
				if (!string.IsNullOrEmpty (added))
					yield return added;
			}
		}
	}
}
