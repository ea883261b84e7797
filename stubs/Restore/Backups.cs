// Stand-in for the backup records of the outside backup library. A backup is a folder in the
// folder-phone layout (stubs/Device), plus an optional "backup.txt" of key=value lines: encrypted,
// bb10, blackberry-id, pin, password, key, decoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace A
{
	/// <summary>One backup: its folder on this computer and what the listing shows of it.</summary>
	public class KJE
	{
		public KJE (string folder)
		{
			Folder = folder;
		}

		/// <summary>The copy on this computer.</summary>
		public string Folder { get; }

		/// <summary>Where the backup is read from: the copy, or the store it is downloaded from.</summary>
		internal virtual string Source => Folder;

		public string Name => Path.GetFileName (Source.TrimEnd ('/'));

		public DateTime Date => Directory.Exists (Source) ? Directory.GetLastWriteTime (Source) : DateTime.MinValue;

		public long Size => Directory.Exists (Source) ? new DirectoryInfo (Source).GetFiles ("*", SearchOption.AllDirectories).Sum (f => f.Length) : 0L;

		public string BackupDevice => Directory.Exists (Source) ? Folders.Name (Source) : null;

		public virtual MobileDevice.AJE State => Directory.Exists (Folder) ? MobileDevice.AJE.BE : MobileDevice.AJE.AE;

		/// <summary>Removes the copy on this computer.</summary>
		public void Terminate ()
		{
			if (Directory.Exists (Folder))
				Directory.Delete (Folder, true);
		}

		internal string Setting (string key)
		{
			string file = Path.Combine (Source, "backup.txt");
			if (!File.Exists (file))
				return null;
			foreach (string line in File.ReadAllLines (file)) {
				int eq = line.IndexOf ('=');
				if (eq > 0 && line.Substring (0, eq).Trim () == key)
					return line.Substring (eq + 1).Trim ();
			}
			return null;
		}

		internal void SetSetting (string key, string value)
		{
			string file = Path.Combine (Folder, "backup.txt");
			var lines = File.Exists (file) ? File.ReadAllLines (file).Where (l => !l.StartsWith (key + "=")).ToList () : new List<string> ();
			lines.Add (key + "=" + value);
			File.WriteAllLines (file, lines);
		}
	}

	/// <summary>A backup that can be opened as a phone (PS).</summary>
	public class XVH : KJE
	{
		public XVH (string folder) : base (folder)
		{
		}

		CBI phone;

		/// <summary>The backup opened as a source phone (once it is on this computer).</summary>
		public CBI PS => phone ?? (phone = Directory.Exists (Folder) ? Folders.Open (Readable) : null);

		/// <summary>The folder read as the phone.</summary>
		internal virtual string Readable => Folder;

		/// <summary>Reads the phone's folder again.</summary>
		internal void Reopen () => phone?.Reload ();

		/// <summary>Encrypted: it cannot be read without its password.</summary>
		public bool QS => Setting ("encrypted") == "yes";

		public object OS => Date.ToString ("yyyy-MM-dd HH:mm");

		/// <summary>The name of the phone the backup was made of.</summary>
		public string BE => BackupDevice;

		internal static XVH [] List (IEnumerable<string> roots, Func<string, XVH> make)
		{
			return roots.Where (Directory.Exists).SelectMany (Directory.GetDirectories).Where (Folders.IsPhone).OrderBy (d => d).Select (make).ToArray ();
		}
	}

	/// <summary>A backup kept in a folder of its own, which can be deleted.</summary>
	public class MJL : XVH
	{
		public MJL (string folder) : base (folder)
		{
		}

		public void GF ()
		{
			Terminate ();
		}
	}

	/// <summary>A backup that this program made.</summary>
	public class VZ : MJL
	{
		public VZ (string folder) : base (folder)
		{
		}
	}

	public class BNK : VZ
	{
		public BNK (string folder) : base (folder)
		{
		}

		/// <summary>The program's own backups under a folder.</summary>
		public static XVH [] List (string root) => List (new [] { root }, d => new BNK (d));
	}

	/// <summary>An iTunes-style backup.</summary>
	public class LJL : MJL
	{
		public LJL (string folder) : base (folder)
		{
		}
	}
}
