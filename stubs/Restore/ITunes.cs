// Stand-in for the outside library's reader of iTunes: its backups (folders under Stores.ITunesBackups)
// and its music library (a folder phone at Stores.ITunesMusic; its playlists are the .m3u lists in music/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace A
{
	/// <summary>A music file of the library; I is its size.</summary>
	public class MVG
	{
		internal MVG (string path)
		{
			Path = path;
			I = new FileInfo (path).Length;
		}

		internal string Path { get; }

		public long I { get; }
	}

	/// <summary>A list of the library: all files first, then each playlist.</summary>
	public class LVG
	{
		public LVG (long id, string name, MVG [] files)
		{
			Name = name;
			I = files;
		}

		public string Name { get; }

		public MVG [] I { get; }
	}

	/// <summary>The library read by JVG.Music: the library as a source phone, and its lists.</summary>
	public class KVG
	{
		public CBI Device { get; internal set; }

		public LVG [] I { get; internal set; }
	}

	public static class JVG
	{
		static readonly Dictionary<string, bool> states = new Dictionary<string, bool> ();
		static CBI selection;

		/// <summary>The iTunes-style backups.</summary>
		public static XVH [] I ()
		{
			return XVH.List (new [] { Stores.ITunesBackups }, d => new LJL (d));
		}

		/// <summary>
		/// Reads the library. Its source phone is a copy of the library's description whose music
		/// is the checked files (JVG.Z), so only those are restored.
		/// </summary>
		public static KVG Music ()
		{
			var result = new KVG ();
			string library = Stores.ITunesMusic;
			if (!Folders.IsPhone (library))
				return result;
			string music = Folders.MusicFolder (library);
			string [] all = Directory.Exists (music) ? Directory.GetFiles (music, "*", SearchOption.AllDirectories).OrderBy (f => f).ToArray () : new string [0];
			var files = all.Where (f => !f.EndsWith (".m3u")).Select (f => new MVG (f)).ToArray ();
			var lists = new List<LVG> { new LVG (0, Folders.Name (library), files) };
			foreach (string m3u in all.Where (f => f.EndsWith (".m3u"))) {
				var names = File.ReadAllLines (m3u).Where (l => l.Length > 0 && !l.StartsWith ("#")).Select (l => Path.GetFullPath (Path.Combine (Path.GetDirectoryName (m3u), l))).ToList ();
				lists.Add (new LVG (lists.Count, Path.GetFileNameWithoutExtension (m3u), files.Where (f => names.Contains (Path.GetFullPath (f.Path))).ToArray ()));
			}
			result.I = lists.ToArray ();
			lock (states)
				states.Clear ();
			string folder = Path.Combine (Stores.Downloads, "iTunesMusic");
			Folders.CopyDescription (library, folder);
			Z (files.ToDictionary (f => f, f => true));
			result.Device = selection = Folders.Open (folder);
			return result;
		}

		/// <summary>A list was checked or unchecked: its files follow.</summary>
		public static void I (bool check, MVG [] files)
		{
			Z ((files ?? new MVG [0]).ToDictionary (f => f, f => check));
		}

		/// <summary>Takes the check states of files and puts the checked ones into the library's source phone.</summary>
		public static void Z (Dictionary<MVG, bool> fileStates)
		{
			lock (states) {
				foreach (var pair in fileStates)
					states [pair.Key.Path] = pair.Value;
				string music = Folders.MusicFolder (Path.Combine (Stores.Downloads, "iTunesMusic"));
				if (Directory.Exists (music))
					Directory.Delete (music, true);
				Directory.CreateDirectory (music);
				foreach (var pair in states.Where (p => p.Value && File.Exists (p.Key)))
					File.Copy (pair.Key, Path.Combine (music, Path.GetFileName (pair.Key)), true);
				selection?.Reload ();
			}
		}
	}
}
