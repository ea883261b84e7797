// Stand-in for the settings library that the program's preferences (TransPreferences) derive from:
// named sections of keys kept in one text file, the application data folder and the library's own
// section (backup folder, log switches).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace A
{
	public class GMK
	{
		/// <summary>The application data folder: $HOME/.config/phone-transfer/data, or the folder in STANDIN_DATA.</summary>
		public static string Z {
			get {
				var p = Environment.GetEnvironmentVariable ("STANDIN_DATA");
				if (!string.IsNullOrEmpty (p))
					return p;
				return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".config", "phone-transfer", "data");
			}
		}

		readonly MMK store;

		/// <summary>Opens the settings file name (a path, or a name in the data folder).</summary>
		public GMK (string name, int productId, string version, string language)
		{
			store = new MMK (Path.Combine (Z, name));
			AB = new LibrarySettings (store);
			Current = this;
		}

		/// <summary>The settings the program opened last, which the library's own parts read.</summary>
		public static GMK Current { get; private set; }

		/// <summary>The general section of the program.</summary>
		public YLK I { get; set; }

		public LibrarySettings AB { get; }

		/// <summary>A named section of the settings file.</summary>
		public class XLK
		{
			public XLK (GMK owner, string section)
			{
				I = owner.store;
				DB = section;
			}

			public MMK I { get; }

			public string DB { get; }

			public bool Z (string key, bool defaultValue) => I.AB (DB, key, defaultValue);

			public DateTime BB (string key, DateTime defaultValue) => I.EB (DB, key, defaultValue);

			public string Read (string key, string defaultValue) => I.Get (DB, key) ?? defaultValue;

			public void Write (string key, object value) => I.Set (DB, key, value);
		}

		public class YLK : XLK
		{
			public YLK (GMK owner, int productId, string version, string language) : base (owner, "General")
			{
			}

			public int AB (string key, int defaultValue) => I.BB (DB, key, defaultValue);
		}

		/// <summary>The library's own section: where backups go and which logs are kept.</summary>
		public class LibrarySettings
		{
			const string Section = "Library";
			readonly MMK store;

			internal LibrarySettings (MMK store)
			{
				this.store = store;
			}

			/// <summary>The folder added to search for backups (empty when none is added).</summary>
			public string DB {
				get { return store.Get (Section, "BackupFolder") ?? string.Empty; }
				set { store.Set (Section, "BackupFolder", value); }
			}

			/// <summary>The default backup folders: Backup under the backup stores (stubs/Restore).</summary>
			public string [] CB => new [] { Path.Combine (Stores.Root, "Backup") };

			/// <summary>The backup folder in use.</summary>
			public string AB => CB [0];

			public string Z => AB;

			public bool DebugLog {
				get { return store.AB (Section, "DebugLog", false); }
				set { store.Z (Section, "DebugLog", value); }
			}

			public bool TraceLog {
				get { return store.AB (Section, "TraceLog", false); }
				set { store.Z (Section, "TraceLog", value); }
			}
		}
	}

	/// <summary>
	/// The settings file: a "[section]" line opens a section, then one "key=value" line a key. Every
	/// change is written at once.
	/// </summary>
	public class MMK
	{
		const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
		readonly string path;
		readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>> ();

		public MMK (string path)
		{
			this.path = path;
			if (!File.Exists (path))
				return;
			Dictionary<string, string> section = null;
			foreach (var line in File.ReadAllLines (path)) {
				if (line.StartsWith ("[") && line.EndsWith ("]"))
					sections [line.Substring (1, line.Length - 2)] = section = new Dictionary<string, string> ();
				else if (section != null && line.IndexOf ('=') > 0)
					section [line.Substring (0, line.IndexOf ('='))] = line.Substring (line.IndexOf ('=') + 1);
			}
		}

		public string Get (string section, string key)
		{
			lock (sections)
				return sections.TryGetValue (section, out var keys) && keys.TryGetValue (key, out var value) ? value : null;
		}

		public void Set (string section, string key, object value)
		{
			lock (sections) {
				if (!sections.TryGetValue (section, out var keys))
					sections [section] = keys = new Dictionary<string, string> ();
				if (value == null)
					keys.Remove (key);
				else
					keys [key] = value is DateTime time ? time.ToString (DateFormat, CultureInfo.InvariantCulture) : Convert.ToString (value, CultureInfo.InvariantCulture);
				Directory.CreateDirectory (Path.GetDirectoryName (Path.GetFullPath (path)));
				File.WriteAllLines (path, sections.SelectMany (s => new [] { "[" + s.Key + "]" }.Concat (s.Value.Select (k => k.Key + "=" + k.Value))));
			}
		}

		public bool AB (string section, string key, bool defaultValue) => bool.TryParse (Get (section, key), out var value) ? value : defaultValue;

		public void AB (string section, string key, string value) => Set (section, key, value);

		public int BB (string section, string key, int defaultValue) => int.TryParse (Get (section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

		public DateTime EB (string section, string key, DateTime defaultValue)
		{
			return DateTime.TryParseExact (Get (section, key), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? value : defaultValue;
		}

		public void Z (string section, string key, bool value) => Set (section, key, value);

		public void Z (string section, string key, int value) => Set (section, key, value);

		public void Z (string section, string key, DateTime value) => Set (section, key, value);
	}
}
