// Stand-in for the OneDrive sign-in service and the outside library's reader of its backups: the
// accounts are folders under Stores.OneDrive (<account>/password holds the password, every other
// folder is a backup in the folder-phone layout). Signing in (the typed command onedrive-signin, in
// place of the sign-in window) gives a token; AOL.I(token) downloads the account's newest backup to
// Stores.Downloads/OneDrive/<account>/<name>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MobileDevice
{
	public static class OneDriveService
	{
		static readonly HashSet<string> signedIn = new HashSet<string> ();

		/// <summary>The token (the account's name, good once signed in), or null when the account or the password is wrong.</summary>
		public static string SignIn (string account, string password)
		{
			string file = Path.Combine (A.Stores.OneDrive, account ?? string.Empty, "password");
			if (string.IsNullOrEmpty (account) || !File.Exists (file) || File.ReadAllText (file).Trim () != password)
				return null;
			lock (signedIn)
				signedIn.Add (account);
			return account;
		}

		internal static string Account (string token)
		{
			lock (signedIn)
				return token != null && signedIn.Contains (token) ? token : null;
		}
	}
}

namespace A
{
	/// <summary>A phone record that can carry a OneDrive backup path.</summary>
	public class ZNL
	{
		public string UC { get; set; }
	}

	public class AOL
	{
		static AOL ()
		{
			Standin.Screen.Command ("onedrive-signin", "<account> <password>: sign in to OneDrive, for a token to give to onedrive", line => {
				string [] a = line.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				string token = a.Length == 2 ? MobileDevice.OneDriveService.SignIn (a [0], a [1]) : null;
				Standin.Screen.Print (token == null ? "OneDrive: sign-in refused" : "OneDrive: signed in, token " + token);
			});
		}

		/// <summary>Downloads the newest backup of the account that the token was given for; null for an unknown token.</summary>
		public static string I (string token)
		{
			string account = MobileDevice.OneDriveService.Account (token);
			if (account == null)
				return null;
			string newest = Directory.GetDirectories (Path.Combine (Stores.OneDrive, account)).Where (Folders.IsPhone).OrderBy (Directory.GetLastWriteTime).LastOrDefault ();
			if (newest == null)
				return null;
			string target = Path.Combine (Stores.Downloads, "OneDrive", account, Path.GetFileName (newest));
			Stores.Copy (newest, target);
			return target;
		}

		/// <summary>The backup at path opened as a phone; null when it is not one.</summary>
		public CBI Open (string path)
		{
			return path != null && Folders.IsPhone (path) ? Folders.Open (path) : null;
		}
	}
}
