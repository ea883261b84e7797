// Stand-in for the device library's media: photos (photos/<album>/), videos (videos/<folder>/) and
// music (music/, playlists as .m3u) of a phone folder, their files, and copying a file's content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WMM.Device;

namespace WMM.Device
{
	public enum MediaType { Unknown = 0, Music = 1, Video = 2, Audiobook = 3, Podcast = 5, TVShow = 6 }

	public enum MediaCategoryType { }
}

namespace A
{
	/// <summary>Category of a media folder; Photo is the ordinary one.</summary>
	public enum EYH { Photo = 1, IOS = 2, Group = 6, Music = 7, Deleted = 8 }

	/// <summary>Kind of a playlist; I is the ordinary one.</summary>
	public enum BYH { I, B, FB }

	public enum YGK { Install, Update }

	public enum ODI { }

	public interface GXH { string Title { get; } }

	public interface JXH
	{
		string MB { get; }
		AGK GB (NTB source, SyncCompletedHandler completed, object state);
	}

	public interface IXH
	{
		long QB { get; }
		MediaType PB { get; }
	}

	/// <summary>Dates of a file: RB created, SB changed.</summary>
	public interface HXH
	{
		DateTime RB { get; }
		DateTime SB { get; }
	}

	public interface LXH : GXH, JXH
	{
		string KB { get; }
		long QB { get; }
		MediaCategoryType RM { get; }
	}

	public interface MDI
	{
		string KB { get; }
		object TB { get; }
		IWH FAB { get; }
	}

	public interface MXH : GXH, JXH
	{
		string KB { get; }
		string LB { get; }
		object TB { get; }
		MediaCategoryType RM { get; }
	}

	public interface IDI : GXH
	{
		string KB { get; }
		string MB { get; }
		long QB { get; }
	}

	public interface BDI : IDI { }

	public interface HEI : GXH, JXH
	{
		string KB { get; }
		string NB { get; }
		MediaType PB { get; }
		long QB { get; }
	}

	/// <summary>An album of a photo library: its kind (QU) and the keys of its photos (HBB).</summary>
	public interface FCI
	{
		int QU { get; }
		PlaylistMembers HBB { get; }
	}

	/// <summary>A file with a second source (a folder phone has none).</summary>
	public interface NDI
	{
		int OEB { get; }
		object IF (ODI kind);
	}

	/// <summary>Summary of a store kept by a helper app (a folder phone has none).</summary>
	public interface OEI
	{
		StoreSummary WO { get; }
		AGK XO (SyncCompletedHandler completed, object state);
	}

	public class StoreSummary
	{
		public bool CB { get; internal set; }
		public int Z { get; internal set; }
		public long I { get; internal set; }
	}

	/// <summary>The format a library converts to.</summary>
	public class MediaFormat
	{
		public string FormatExt { get; internal set; }
	}

	/// <summary>The content a write takes from (a file or an app of another phone).</summary>
	public class NTB
	{
		internal readonly object Source;

		public NTB (object source, bool keep)
		{
			Source = source;
		}
	}

	/// <summary>A file of a phone: photo, video, music file or attachment.</summary>
	public class MediaFile : FWH, MDI, LXH, MXH, BDI, HEI, IXH, HXH
	{
		internal string Path;

		internal MediaFile (string path, MediaType kind)
		{
			Path = path;
			PB = kind;
		}

		public string KB => System.IO.Path.GetFileName (Path);
		public string Title => System.IO.Path.GetFileNameWithoutExtension (Path);
		public string MB => System.IO.Path.GetExtension (Path).TrimStart ('.');
		public string LB => Path;
		public object TB => KB;
		public long QB => File.Exists (Path) ? new FileInfo (Path).Length : 0;
		public MediaType PB { get; internal set; }
		public MediaCategoryType RM => PB == Media.Photo ? (MediaCategoryType)4 : (MediaCategoryType)(int)PB;
		public string NB { get; internal set; }
		public DateTime RB => File.Exists (Path) ? File.GetCreationTime (Path) : DateTime.MinValue;
		public DateTime SB => File.Exists (Path) ? File.GetLastWriteTime (Path) : DateTime.MinValue;

		protected override void CopyFrom (FWH source)
		{
			NB = ((MediaFile)source).NB;
		}

		/// <summary>Writes the content of the source file into this file.</summary>
		public AGK GB (NTB source, SyncCompletedHandler completed, object state)
		{
			return BGK.Run (this, op => {
				var from = source.Source as MediaFile;
				if (from == null || !File.Exists (from.Path))
					return IHK.Z;
				Media.Copy (from.Path, Path, op);
				return op.Canceled ? IHK.AB : IHK.I;
			}, completed, state);
		}

		internal void Delete ()
		{
			if (File.Exists (Path))
				File.Delete (Path);
		}

		internal static MediaType Kind (string name)
		{
			switch (System.IO.Path.GetExtension (name).ToLowerInvariant ()) {
			case ".mp3": case ".m4a": case ".aac": case ".wav": case ".flac": case ".ogg": return MediaType.Music;
			case ".mp4": case ".m4v": case ".mov": case ".3gp": case ".avi": case ".mkv": return MediaType.Video;
			case ".jpg": case ".jpeg": case ".png": case ".gif": case ".heic": case ".bmp": return Media.Photo;
			default: return MediaType.Unknown;
			}
		}

		internal static string Mime (string name)
		{
			string ext = System.IO.Path.GetExtension (name).TrimStart ('.').ToLowerInvariant ();
			switch (Kind (name)) {
			case MediaType.Music: return "audio/" + ext;
			case MediaType.Video: return "video/" + ext;
			case Media.Photo: return "image/" + ext;
			default: return "application/" + (ext.Length > 0 ? ext : "octet-stream");
			}
		}
	}

	public class MediaItems : Records<MediaFile>
	{
		readonly MediaFolder folder;

		internal MediaItems (Store owner, MediaFolder folder) : base (owner)
		{
			this.folder = folder;
		}

		/// <summary>A new file in the folder; its content comes with GB.</summary>
		public MediaFile I (string name, MediaType kind, DateTime created, DateTime changed)
		{
			return Add (new MediaFile (PhoneFolder.Free (folder.LB, PhoneFolder.Safe (name)), kind));
		}

		public MediaFile I (string name, MediaCategoryType category)
		{
			return I (name, MediaFile.Kind (name), DateTime.Now, DateTime.Now);
		}
	}

	/// <summary>A photo album or video folder: Title, LB its path, Category, HBB its files.</summary>
	public interface QDI : GXH
	{
		EYH Category { get; }
		MediaItems HBB { get; }
		string LB { get; }
		object TB { get; }
		IWH FAB { get; }
		AGK AB (SyncItemCompletedHandler completed, object state);
	}

	public interface CDI : QDI { }

	public interface CYH { string LB { get; } }

	public class MediaFolder : FWH, CDI, CYH
	{
		internal MediaFolder (Store owner, string path)
		{
			LB = path;
			HBB = new MediaItems (owner, this);
		}

		public string Title { get; internal set; }
		public string LB { get; }
		public object TB => LB;
		public EYH Category => EYH.Photo;
		public MediaItems HBB { get; }
	}

	/// <summary>The folders of a media library.</summary>
	public class EDI : Records<MediaFolder>
	{
		readonly string root;

		internal EDI (Store owner, string root) : base (owner)
		{
			this.root = root;
		}

		/// <summary>A folder of the iOS camera roll kind (none on a folder phone).</summary>
		public MediaFolder IBB => this.FirstOrDefault (f => f.Category == EYH.IOS);

		/// <summary>A new folder: a path on the phone, or a title under the library's folder.</summary>
		public MediaFolder I (string name, EYH category)
		{
			string path = Path.IsPathRooted (name) ? name : Path.Combine (Owner.Folder, root, PhoneFolder.Safe (name));
			return Add (new MediaFolder (Owner, path) { Title = Path.GetFileName (path) });
		}

		internal void Read (string first)
		{
			Clear ();
			string dir = Path.Combine (Owner.Folder, root);
			if (!Directory.Exists (dir))
				return;
			var folders = new [] { dir }.Concat (Directory.GetDirectories (dir).OrderBy (d => d));
			foreach (string d in folders) {
				var files = Directory.GetFiles (d).Where (f => !f.EndsWith (".m3u")).OrderBy (f => f).ToList ();
				if (d == dir && files.Count == 0)
					continue;
				var folder = Add (new MediaFolder (Owner, d) { Title = d == dir ? first : Path.GetFileName (d) }, true);
				foreach (string f in files)
					folder.HBB.Add (new MediaFile (f, MediaFile.Kind (f)), true);
			}
		}
	}

	/// <summary>A media library: photos (LDI) or videos (ADI).</summary>
	public abstract class Library : Store
	{
		readonly string first;

		protected Library (CBI device, string root, string first, string format, string [] formats) : base (device)
		{
			MW = new EDI (this, root);
			this.first = first;
			HC = new MediaFormat { FormatExt = format };
			GC = formats;
		}

		public EDI MW { get; }
		public EXH IC => EXH.SELECTION_1 | EXH.Files;
		public MediaFormat HC { get; }
		public string [] GC { get; }

		/// <summary>Number of files.</summary>
		public int VN => MW.Sum (f => f.HBB.Count);
		public int NM => VN;

		/// <summary>The library's albums (a folder phone keeps none).</summary>
		public HCI TN => null;

		internal override IEnumerable<IRecords> Lists => new IRecords [] { MW }.Concat (MW.Select (f => (IRecords)f.HBB));

		protected override void Read () => MW.Read (first);

		protected override void Write ()
		{
		}

		protected override void Erase ()
		{
			foreach (var f in MW.SelectMany (f => f.HBB))
				f.Delete ();
			MW.Clear ();
		}

		internal override void Dropped (FWH item)
		{
			(item as MediaFile)?.Delete ();
			if (item is MediaFolder folder)
				foreach (var f in folder.HBB)
					f.Delete ();
		}
	}

	/// <summary>Photos: photos/, albums as folders.</summary>
	public class LDI : Library
	{
		internal LDI (CBI device) : base (device, "photos", "Camera Roll", "jpg", new [] { "jpg", "jpeg", "png", "gif", "heic", "bmp" })
		{
		}
	}

	/// <summary>Videos: videos/, one level of folders.</summary>
	public class ADI : Library
	{
		internal ADI (CBI device) : base (device, "videos", "Videos", "mp4", new [] { "mp4", "m4v", "mov", "3gp", "avi", "mkv" })
		{
		}
	}

	/// <summary>Music files.</summary>
	public class HDI : Records<MediaFile>
	{
		internal HDI (Store owner) : base (owner) { }

		public MediaFile I (string name, MediaCategoryType category)
		{
			return Add (new MediaFile (PhoneFolder.Free (Folders.MusicFolder (Owner.Folder), PhoneFolder.Safe (name)), MediaType.Music));
		}
	}

	/// <summary>A member of a playlist: the key (KL) of a music file.</summary>
	public class OCI : FWH
	{
		public object KL { get; internal set; }
	}

	public class PlaylistMembers : Records<OCI>
	{
		internal PlaylistMembers (Store owner) : base (owner) { }
		public OCI I (object key) => Add (new OCI { KL = key }, true);
	}

	/// <summary>A playlist or album: Title, and HBB the keys of its files.</summary>
	public class LCI : FWH, FCI, GXH
	{
		internal LCI (Store owner)
		{
			HBB = new PlaylistMembers (owner);
		}

		public BYH Kind => BYH.I;
		public int QU => 0;
		public string Title { get; internal set; }
		public PlaylistMembers HBB { get; }

		protected override void CopyFrom (FWH source)
		{
			Title = ((LCI)source).Title;
		}
	}

	public class KCI : Records<LCI>
	{
		internal KCI (Store owner) : base (owner) { }
		public LCI I (string title) => Add (new LCI (Owner) { Title = title });
	}

	public class HCI : Records<LCI>
	{
		internal HCI (Store owner) : base (owner) { }
		public LCI I (string title, int kind) => Add (new LCI (Owner) { Title = title });
	}

	public interface SXH { KCI SK { get; } }

	/// <summary>Music: music/ and its playlists (.m3u).</summary>
	public class FDI : Store, SXH
	{
		internal FDI (CBI device) : base (device)
		{
			JN = new HDI (this);
			SK = new KCI (this);
		}

		public HDI JN { get; }
		public KCI SK { get; }
		public new HGK BB => HGK.B;
		public MediaFormat HC { get; } = new MediaFormat { FormatExt = "mp3" };
		public string [] GC { get; } = { "mp3", "m4a", "aac", "wav", "flac", "ogg" };

		string Dir => Folders.MusicFolder (Folder);

		internal override IEnumerable<IRecords> Lists => new IRecords [] { JN, SK };

		protected override void Read ()
		{
			JN.Clear ();
			SK.Clear ();
			if (!Directory.Exists (Dir))
				return;
			foreach (string f in Directory.GetFiles (Dir).OrderBy (f => f))
				if (f.EndsWith (".m3u")) {
					var list = SK.Add (new LCI (this) { Title = Path.GetFileNameWithoutExtension (f) }, true);
					foreach (string line in File.ReadAllLines (f).Where (l => l.Trim ().Length > 0 && !l.StartsWith ("#")))
						list.HBB.I (Path.GetFileName (line.Trim ()));
				} else
					JN.Add (new MediaFile (f, MediaType.Music), true);
		}

		protected override void Write ()
		{
			Directory.CreateDirectory (Dir);
			foreach (LCI list in SK)
				File.WriteAllLines (Path.Combine (Dir, PhoneFolder.Safe (list.Title) + ".m3u"), list.HBB.Select (m => m.KL?.ToString ()));
		}

		protected override void Erase ()
		{
			foreach (var f in JN)
				f.Delete ();
			foreach (LCI list in SK)
				File.Delete (Path.Combine (Dir, PhoneFolder.Safe (list.Title) + ".m3u"));
			JN.Clear ();
			SK.Clear ();
		}

		internal override void Dropped (FWH item)
		{
			(item as MediaFile)?.Delete ();
		}
	}

	/// <summary>Helpers of the library for files and names.</summary>
	internal static class Media
	{
		internal const MediaType Photo = (MediaType)4;

		internal static void Copy (string from, string to, AGK op)
		{
			Directory.CreateDirectory (Path.GetDirectoryName (to));
			using (var input = File.OpenRead (from))
			using (var output = File.Create (to)) {
				var buffer = new byte [65536];
				long total = Math.Max (1, input.Length), done = 0;
				int n, shown = -1;
				while ((n = input.Read (buffer, 0, buffer.Length)) > 0 && !op.Canceled) {
					output.Write (buffer, 0, n);
					done += n;
					int percent = (int)(done * 100 / total);
					if (percent != shown)
						op.Progress (shown = percent);
				}
			}
		}
	}

	/// <summary>Whether the photo library takes a file as it is.</summary>
	public static class TTB
	{
		public static bool I (LDI library, string path) => library.GC.Contains (Path.GetExtension (path).TrimStart ('.').ToLowerInvariant ());
	}

	/// <summary>Whether a file of this extension can be converted.</summary>
	public static class ZQI
	{
		public static bool Z (string extension) => MediaFile.Kind ("x." + extension) != MediaType.Unknown;
	}

	public static class RPK
	{
		/// <summary>The name with another extension.</summary>
		public static string I (string name, string extension) => Path.ChangeExtension (name, extension);

		/// <summary>The name with characters a file name cannot hold replaced.</summary>
		public static string Z (string name, char replacement) => ZOK.I (name, replacement);
	}

	public static class ZOK
	{
		public static string I (string name, char replacement)
		{
			foreach (char c in Path.GetInvalidFileNameChars ())
				name = name.Replace (c, replacement);
			return name;
		}
	}

	/// <summary>The extension that belongs to a type ("image/jpeg" gives "jpeg").</summary>
	public static class HQK
	{
		public static string AB (string type) => string.IsNullOrEmpty (type) || type.IndexOf ('/') < 0 ? "" : type.Substring (type.IndexOf ('/') + 1);
	}

	/// <summary>Path (I) and extension (AB) of a file's second source.</summary>
	public static class XRK
	{
		public static string I (object source) => source?.ToString ();
		public static string AB (object source) => Path.GetExtension (source?.ToString () ?? "").TrimStart ('.');
	}

	/// <summary>Saves a playlist.</summary>
	public static class BQK
	{
		public static AGK I (LCI playlist) => playlist.AB (null, null);
	}

	/// <summary>Installs or updates the helper app of a store (a folder phone needs none).</summary>
	public static class VTB
	{
		public static AGK I (OEI app, YGK action, SyncCompletedHandler completed, object state) => BGK.Done (app, completed, state);
	}

	/// <summary>Makes a data source ready: it is read from the folder.</summary>
	public static class YPK
	{
		public static AGK I (VGK source, YGK action, SyncCompletedHandler completed, object state) => source.Z (completed, state);
	}
}

namespace WMM.Device
{
	using A;

	public enum PlaylistKind { Normal, Smart, Folder }

	/// <summary>The phone's media library as the program counts it: one source, the music with its playlists.</summary>
	public class MediaLibrary
	{
		readonly FDI music;

		internal MediaLibrary (FDI music)
		{
			this.music = music;
		}

		public int Count => music.JN.Count;

		public IEnumerable<MediaSource> Sources => new [] { new MediaSource (music) };
	}

	public class MediaSource
	{
		readonly FDI music;

		internal MediaSource (FDI music)
		{
			this.music = music;
		}

		public IEnumerable<Playlist> Playlists => music.SK.Select (l => new Playlist (l, music)).ToList ();
	}

	public class Playlist
	{
		readonly LCI list;
		readonly FDI music;

		internal Playlist (LCI list, FDI music)
		{
			this.list = list;
			this.music = music;
		}

		public PlaylistKind Kind => list.Kind == BYH.B ? PlaylistKind.Smart : list.Kind == BYH.FB ? PlaylistKind.Folder : PlaylistKind.Normal;

		public IEnumerable<Track> Tracks => list.HBB.Select (m => music.JN.FirstOrDefault (f => Equals (f.TB, m.KL))).Where (f => f != null).Select (f => new Track { MediaType = f.PB }).ToList ();
	}

	public class Track
	{
		public MediaType MediaType { get; internal set; }
	}
}
