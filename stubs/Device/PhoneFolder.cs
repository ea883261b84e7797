// Stand-in for a phone's storage: a folder. phone.txt describes the phone (key = value lines:
// platform iOS|Android, name, manufacturer, model, serial, imei, capacity in bytes, os, and
// optionally prompt); contacts.vcf (vCard 3.0, groups as CATEGORIES), calendar.ics (iCalendar),
// messages.csv and calllog.csv hold the records; photos/<album>/, music/ (playlists as .m3u),
// videos/<folder>/ and apps/ (with apps.csv) hold the files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace A
{
	/// <summary>The key = value lines of phone.txt, in their order.</summary>
	public class Description
	{
		readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>> ();

		internal string Get (string key, string fallback)
		{
			foreach (var kv in values)
				if (kv.Key == key)
					return kv.Value;
			return fallback;
		}

		internal void Set (string key, string value)
		{
			values.RemoveAll (kv => kv.Key == key);
			values.Add (new KeyValuePair<string, string> (key, value));
		}

		internal Description Copy ()
		{
			var c = new Description ();
			c.values.AddRange (values);
			return c;
		}

		internal static Description Parse (IEnumerable<string> lines)
		{
			var d = new Description ();
			foreach (string line in lines) {
				int eq = line.IndexOf ('=');
				if (eq > 0 && !line.TrimStart ().StartsWith ("#"))
					d.values.Add (new KeyValuePair<string, string> (line.Substring (0, eq).Trim (), line.Substring (eq + 1).Trim ()));
			}
			return d;
		}

		internal void Write (string folder)
		{
			Directory.CreateDirectory (folder);
			File.WriteAllLines (Path.Combine (folder, PhoneFolder.DescriptionFile), values.Select (kv => kv.Key + " = " + kv.Value));
		}
	}

	internal static class PhoneFolder
	{
		internal const string DescriptionFile = "phone.txt";

		internal static Description Read (string folder)
		{
			string file = Path.Combine (folder, DescriptionFile);
			return Description.Parse (File.Exists (file) ? File.ReadAllLines (file) : new string [0]);
		}

		internal static TUD Platform (Description d)
		{
			switch (d.Get ("platform", "").ToLowerInvariant ()) {
			case "ios": return TUD.AQ;
			case "android": return TUD.CQ;
			case "blackberry": return TUD.IQ;
			default: return TUD.DQ;
			}
		}

		/// <summary>A file name that is not taken in the folder: "name (2).ext" and so on.</summary>
		internal static string Free (string folder, string name)
		{
			string path = Path.Combine (folder, name);
			for (int n = 2; File.Exists (path); n++)
				path = Path.Combine (folder, Path.GetFileNameWithoutExtension (name) + " (" + n + ")" + Path.GetExtension (name));
			return path;
		}

		internal static string Safe (string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars ())
				name = name.Replace (c, '_');
			return string.IsNullOrEmpty (name) ? "_" : name;
		}

		/// <summary>Reads a CSV file (first line: the column names) into rows of named fields.</summary>
		internal static List<Dictionary<string, string>> ReadCsv (string file)
		{
			var rows = new List<Dictionary<string, string>> ();
			if (!File.Exists (file))
				return rows;
			string [] head = null;
			foreach (string line in File.ReadAllLines (file)) {
				if (line.Trim ().Length == 0)
					continue;
				var fields = SplitCsv (line);
				if (head == null) {
					head = fields.Select (f => f.Trim ().ToLowerInvariant ()).ToArray ();
					continue;
				}
				var row = new Dictionary<string, string> ();
				for (int i = 0; i < head.Length; i++)
					row [head [i]] = i < fields.Count ? fields [i] : "";
				rows.Add (row);
			}
			return rows;
		}

		static List<string> SplitCsv (string line)
		{
			var fields = new List<string> ();
			var sb = new StringBuilder ();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++) {
				char c = line [i];
				if (quoted) {
					if (c == '"' && i + 1 < line.Length && line [i + 1] == '"') {
						sb.Append ('"');
						i++;
					} else if (c == '"')
						quoted = false;
					else
						sb.Append (c);
				} else if (c == '"')
					quoted = true;
				else if (c == ',') {
					fields.Add (sb.ToString ());
					sb.Clear ();
				} else
					sb.Append (c);
			}
			fields.Add (sb.ToString ());
			return fields;
		}

		internal static void WriteCsv (string file, string [] head, IEnumerable<string []> rows)
		{
			var lines = new List<string> { string.Join (",", head) };
			foreach (var row in rows)
				lines.Add (string.Join (",", row.Select (f => (f ?? "").IndexOfAny (new [] { ',', '"', '\n' }) >= 0 ? "\"" + f.Replace ("\"", "\"\"") + "\"" : f ?? "")));
			Directory.CreateDirectory (Path.GetDirectoryName (file));
			File.WriteAllLines (file, lines);
		}

		internal static DateTime Date (string text)
		{
			return DateTime.TryParse (text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d : DateTime.MinValue;
		}

		internal static string Date (DateTime date) => date.ToString ("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Phone folders as the backup stand-ins use them.</summary>
	public static class Folders
	{
		/// <summary>A folder with a description file.</summary>
		public static bool IsPhone (string folder) => File.Exists (Path.Combine (folder, PhoneFolder.DescriptionFile));

		/// <summary>The name of the phone in the folder.</summary>
		public static string Name (string folder) => PhoneFolder.Read (folder).Get ("name", Path.GetFileName (folder.TrimEnd ('/')));

		/// <summary>A backup folder opened as a source phone.</summary>
		public static CBI Open (string folder) => new CBI (folder, XVD.JQ);

		public static string MusicFolder (string folder) => Path.Combine (folder, "music");

		public static void CopyDescription (string from, string to) => PhoneFolder.Read (from).Write (to);
	}
}
