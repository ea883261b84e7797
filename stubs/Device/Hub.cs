// Stand-in for the device library's hub: which phone folders are plugged in. They come from the
// environment variable STANDIN_PHONES (folders separated by ':') when the hub starts, and from the
// typed commands "plug <folder>" and "unplug <folder or name>". Also the program's backups (TZ).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WMM.Device;

namespace A
{
	/// <summary>The plugged phones.</summary>
	public class XHE : IEnumerable<CBI>
	{
		readonly List<CBI> devices = new List<CBI> ();

		public static XHE I { get; } = new XHE ();

		/// <summary>True while the program quits.</summary>
		public static bool IsShuttingDown { get; set; }

		public event Action<CBI> DeviceConnected;
		public event Action<CBI> DeviceDisconnected;
		public event Action<LVD> ConnectionAdded;
		public event Action<LVD> ConnectionRemoved;

		XHE ()
		{
			Standin.Screen.Command ("plug", "<folder>: plug in the phone kept in that folder", folder => Plug (folder));
			Standin.Screen.Command ("unplug", "<folder or name>: unplug a phone", Unplug);
			string list = Environment.GetEnvironmentVariable ("STANDIN_PHONES");
			foreach (string folder in (list ?? "").Split (':').Where (f => f.Trim ().Length > 0))
				Plug (folder.Trim ());
		}

		public int Count {
			get { lock (devices) return devices.Count; }
		}

		public CBI [] BB ()
		{
			lock (devices)
				return devices.ToArray ();
		}

		public IEnumerator<CBI> GetEnumerator () => ((IEnumerable<CBI>)BB ()).GetEnumerator ();

		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

		/// <summary>A folder as typed, with ~/ taken as the user's home.</summary>
		static string Expand (string folder) => folder.StartsWith ("~/") ? Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), folder.Substring (2)) : folder;

		internal CBI Plug (string folder)
		{
			folder = Expand (folder);
			if (!Folders.IsPhone (folder)) {
				Standin.Screen.Print ("plug: " + folder + " holds no " + PhoneFolder.DescriptionFile);
				return null;
			}
			CBI device;
			lock (devices) {
				string full = Path.GetFullPath (folder);
				if (devices.Any (d => d.Folder == full)) {
					Standin.Screen.Print ("plug: " + folder + " is plugged in already");
					return null;
				}
				device = new CBI (full, XVD.Unsupported);
				devices.Add (device);
			}
			Standin.Screen.Print ("phone: " + device.SC.DisplayName + " plugged in (" + device.SC.Description.Get ("platform", "?") + ")");
			ConnectionAdded?.Invoke (device.FC.DE);
			DeviceConnected?.Invoke (device);
			return device;
		}

		internal void Unplug (string which)
		{
			CBI device;
			lock (devices) {
				string folder = Expand (which);
				string full = folder.Length > 0 && Directory.Exists (folder) ? Path.GetFullPath (folder) : null;
				device = devices.FirstOrDefault (d => d.Folder == full) ?? devices.FirstOrDefault (d => d.SC.DisplayName == which);
				if (device != null)
					devices.Remove (device);
			}
			if (device == null) {
				Standin.Screen.Print ("unplug: no plugged phone '" + which + "'");
				return;
			}
			device.FC.Unplugged ();
			Standin.Screen.Print ("phone: " + device.SC.DisplayName + " unplugged");
			ConnectionRemoved?.Invoke (device.FC.DE);
			DeviceDisconnected?.Invoke (device);
		}
	}

	/// <summary>The connections of the plugged phones.</summary>
	public class IQC : IEnumerable<LVD>
	{
		public static IQC I { get; } = new IQC ();

		public IEnumerator<LVD> GetEnumerator () => XHE.I.BB ().Select (d => d.FC.DE).GetEnumerator ();

		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
	}

	/// <summary>The program's backups: folders in the phone layout under the backup folder in use.</summary>
	public static class TZ
	{
		static string Root => GMK.Current != null ? GMK.Current.AB.AB : Path.Combine (Stores.Root, "Backup");

		/// <summary>A new backup of the phone, written as a phone: "name yyyy-MM-dd HH-mm-ss".</summary>
		public static CBI I (CBI source)
		{
			string name = PhoneFolder.Safe (source.SC.DisplayName) + " " + DateTime.Now.ToString ("yyyy-MM-dd HH-mm-ss");
			return new CBI (Path.Combine (Root, name), XVD.IQ, source.SC.Description.Copy ());
		}

		/// <summary>The backups made so far.</summary>
		public static XVH [] I ()
		{
			return BNK.List (Root);
		}
	}
}
