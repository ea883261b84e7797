// Stand-in for MonoMac.Foundation (macOS does not exist here): the object base with its handle,
// strings, collections, bundle, user defaults kept in a file, notifications and threads. Only the
// members that the program and its bindings call are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MonoMac.ObjCRuntime;
using Standin;

namespace MonoMac.Foundation
{
	public delegate void NSAction ();

	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, Inherited = true)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute () { }
		public ExportAttribute (string selector) { Selector = selector; }
		public ExportAttribute (string selector, ArgumentSemantic semantic) { Selector = selector; Semantic = semantic; }
		public string Selector { get; set; }
		public ArgumentSemantic Semantic { get; set; }
	}

	[AttributeUsage (AttributeTargets.Method, Inherited = true)]
	public sealed class ActionAttribute : ExportAttribute
	{
		public ActionAttribute (string selector) : base (selector) { }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute () { }
		public RegisterAttribute (string name) { Name = name; }
		public RegisterAttribute (string name, bool isWrapper) { Name = name; IsWrapper = isWrapper; }
		public string Name { get; set; }
		public bool IsWrapper { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
	public sealed class ModelAttribute : Attribute { }

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class ProtocolAttribute : Attribute { }

	public class You_Should_Not_Call_base_In_This_Method : Exception
	{
		public You_Should_Not_Call_base_In_This_Method () : base ("This method must be overridden and must not call base.") { }
	}

	public sealed class NSObjectFlag
	{
		public static readonly NSObjectFlag Empty = null;
		NSObjectFlag () { }
	}

	public class NSObject : INativeObject, IDisposable
	{
		IntPtr handle;

		public NSObject ()
		{
			handle = Runtime.Alloc (this);
		}

		protected NSObject (NSObjectFlag x)
		{
			handle = Runtime.Alloc (this);
		}

		protected internal NSObject (IntPtr handle)
		{
			this.handle = handle;
			if (handle != IntPtr.Zero && Runtime.GetNSObject (handle) == null)
				Runtime.Register (handle, this);
		}

		public IntPtr Handle => handle;

		public IntPtr SuperHandle => Runtime.SuperOf (handle);

		public virtual IntPtr ClassHandle => Class.GetHandle (Runtime.ClassNameOf (GetType ()));

		protected internal bool IsDirectBinding { get; set; }

		protected void InitializeHandle (IntPtr handle, string initSelector)
		{
			if (handle == IntPtr.Zero)
				throw new Exception ("Could not initialize an instance of " + GetType () + ": " + initSelector + " returned nil.");
			if (handle != this.handle) {
				Runtime.Forget (this.handle);
				this.handle = handle;
				Runtime.Register (handle, this);
			}
		}

		public static NSObject FromObject (object obj)
		{
			switch (obj) {
			case null: return null;
			case NSObject o: return o;
			case string s: return new NSString (s);
			case bool b: return new NSNumber (b);
			case int i: return new NSNumber (i);
			case long l: return new NSNumber (l);
			case double d: return new NSNumber (d);
			// Any type without a case above, such as float or uint, becomes an NSString of its
			// text here, where MonoMac makes an NSNumber of those numeric types.
			default: return new NSString (obj.ToString ());
			}
		}

		public void InvokeOnMainThread (NSAction action) => MainLoop.Invoke (() => action ());

		public void BeginInvokeOnMainThread (NSAction action) => MainLoop.Post (() => action ());

		public void PerformSelector (Selector sel, NSThread onThread, NSObject arg, bool waitUntilDone)
		{
			Action run = () => Runtime.Send (Handle, sel.Handle, arg);
			if (onThread == null || onThread.IsMain) {
				if (waitUntilDone)
					MainLoop.Invoke (run);
				else
					MainLoop.Post (run);
			} else {
				onThread.Run (run, waitUntilDone);
			}
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// An empty body in this stub, so a disposed object keeps its handle and stays registered;
		/// MonoMac's NSObject releases its native object here.
		/// </summary>
		protected virtual void Dispose (bool disposing)
		{
		}

		public override string ToString () => Description;

		public virtual string Description => "<" + GetType ().Name + ">";
	}

	/// <summary>
	/// Disposing this pool drains nothing here, unlike MonoMac, where disposing it releases the
	/// objects autoreleased into it.
	/// </summary>
	public class NSAutoreleasePool : NSObject
	{
	}

	public class NSString : NSObject
	{
		readonly string value;

		public NSString (string str) { value = str ?? ""; }

		public static IntPtr CreateNative (string str) => str == null ? IntPtr.Zero : new NSString (str).Handle;

		/// <summary>
		/// An empty body here; MonoMac releases the native string made by CreateNative.
		/// </summary>
		public static void ReleaseNative (IntPtr handle) { }

		public static string FromHandle (IntPtr usrhandle)
		{
			var o = Runtime.GetNSObject (usrhandle);
			return o == null ? null : o.ToString ();
		}

		public override string Description => value;

		public static explicit operator NSString (string str) => str == null ? null : new NSString (str);

		public static implicit operator string (NSString str) => str?.value;

		public static bool operator == (NSString a, NSString b) => ReferenceEquals (a, null) ? ReferenceEquals (b, null) : !ReferenceEquals (b, null) && a.value == b.value;

		public static bool operator != (NSString a, NSString b) => !(a == b);

		public override bool Equals (object obj) => obj is NSString s && s.value == value;

		public override int GetHashCode () => value.GetHashCode ();
	}

	public class NSValue : NSObject
	{
	}

	public class NSNumber : NSValue
	{
		/// <summary>
		/// Every value is kept as a double, so a long beyond 2^53 loses low digits, which the
		/// platform's NSNumber keeps exactly.
		/// </summary>
		readonly double value;

		public NSNumber (int value) { this.value = value; }
		public NSNumber (long value) { this.value = value; }
		public NSNumber (double value) { this.value = value; }
		public NSNumber (bool value) { this.value = value ? 1 : 0; }

		public int IntValue => (int) value;

		public override string Description => value.ToString (System.Globalization.CultureInfo.InvariantCulture);
	}

	public class NSData : NSObject
	{
		readonly byte [] bytes;

		public NSData (byte [] bytes) { this.bytes = bytes ?? new byte [0]; }

		public uint Length => (uint) bytes.Length;	}

	public class NSUrl : NSObject
	{
		public NSUrl (string urlString) { AbsoluteString = urlString; }
		public string AbsoluteString { get; }
		public override string Description => AbsoluteString;
	}

	public class NSError : NSObject
	{
	}

	public class NSException : NSObject
	{
	}

	public class NSArray : NSObject
	{
		protected readonly List<NSObject> items = new List<NSObject> ();

		public NSArray () { }

		protected internal NSArray (IntPtr handle) : base (handle) { }

		public uint Count => (uint) items.Count;

		public IntPtr ValueAt (uint idx) => items [(int) idx]?.Handle ?? IntPtr.Zero;

		public NSObject this [int index] => items [index];

		public static NSArray FromObjects (params NSObject [] objects)
		{
			var a = new NSArray ();
			a.items.AddRange (objects);
			return a;
		}

		public IEnumerable<NSObject> Items => items;

		public override string Description => "(" + string.Join (", ", items.Select (i => i?.ToString ())) + ")";
	}

	public class NSMutableArray : NSArray
	{
		public void Add (NSObject obj) => items.Add (obj);
	}

	public class NSDictionary : NSObject
	{
		protected readonly List<KeyValuePair<NSObject, NSObject>> pairs = new List<KeyValuePair<NSObject, NSObject>> ();

		public NSDictionary () { }

		/// <summary>Wraps an existing dictionary object: the handle names the same object.</summary>
		public NSDictionary (IntPtr handle) : base (handle)
		{
			if (Runtime.GetNSObject (handle) is NSDictionary other && !ReferenceEquals (other, this))
				pairs.AddRange (other.pairs);
		}

		public static NSDictionary FromObjectsAndKeys (object [] objects, object [] keys)
		{
			var d = new NSDictionary ();
			for (int i = 0; i < objects.Length && i < keys.Length; i++)
				d.pairs.Add (new KeyValuePair<NSObject, NSObject> (FromObject (keys [i]), FromObject (objects [i])));
			return d;
		}

		public NSObject ObjectForKey (NSObject key)
		{
			// Keys match by their text here, so NSNumber 1 and NSString "1" find the same entry;
			// the platform compares keys with isEqual: and hash.
			var k = key?.ToString ();
			foreach (var p in pairs)
				if (p.Key?.ToString () == k)
					return p.Value;
			return null;
		}

		public NSObject this [string key] => ObjectForKey (new NSString (key));

		public NSObject [] Keys => pairs.Select (p => p.Key).ToArray ();

		public uint Count => (uint) pairs.Count;

		public override string Description => "{" + string.Join ("; ", pairs.Select (p => p.Key + " = " + p.Value)) + "}";
	}

	public class NSNotification : NSObject
	{
		public NSNotification (string name, NSObject obj) { Name = name; Object = obj; }
		public string Name { get; }
		public NSObject Object { get; }
	}

	public class NSNotificationCenter : NSObject
	{
		readonly List<KeyValuePair<string, Action<NSNotification>>> observers = new List<KeyValuePair<string, Action<NSNotification>>> ();

		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter ();

		public NSObject AddObserver (NSString aName, Action<NSNotification> notify) => AddObserver ((string) aName, notify);

		public NSObject AddObserver (string aName, Action<NSNotification> notify)
		{
			lock (observers)
				observers.Add (new KeyValuePair<string, Action<NSNotification>> (aName, notify));
			// A fresh NSObject with no tie to the registration, and nothing here removes an
			// observer; in MonoMac this token can be passed to RemoveObserver.
			return new NSObject ();
		}

		public void PostNotificationName (string aName, NSObject anObject)
		{
			List<Action<NSNotification>> targets;
			lock (observers)
				targets = observers.Where (o => o.Key == aName || o.Key == null).Select (o => o.Value).ToList ();
			var n = new NSNotification (aName, anObject);
			foreach (var t in targets)
				t (n);
		}
	}

	public class NSThread : NSObject
	{
		static readonly NSThread main = new NSThread (true);
		readonly bool isMain;

		NSThread (bool isMain) { this.isMain = isMain; }

		public NSThread () { }

		public static NSThread MainThread => main;

		public bool IsMain => isMain;

		internal void Run (Action action, bool wait)
		{
			// Starts a new background thread each call instead of running on the thread this
			// object stands for, as the platform does.
			var t = new Thread (() => action ()) { IsBackground = true };
			t.Start ();
			if (wait)
				t.Join ();
		}
	}

	public class NSTimeZone : NSObject
	{
		readonly TimeZoneInfo zone;

		NSTimeZone (TimeZoneInfo zone) { this.zone = zone; }

		public static NSTimeZone FromName (string tzName)
		{
			try {
				return new NSTimeZone (TimeZoneInfo.FindSystemTimeZoneById (tzName));
			} catch (Exception) {
				return null;
			}
		}

		public int GetSecondsFromGMT => (int) zone.GetUtcOffset (DateTime.UtcNow).TotalSeconds;
	}

	public class NSFileAttributes
	{
		public bool? Immutable { get; set; }
		public ulong? Size { get; set; }
	}

	public class NSFileManager : NSObject
	{
		public static NSFileManager DefaultManager { get; } = new NSFileManager ();

		public bool FileExists (string path) => File.Exists (path) || Directory.Exists (path);

		public NSFileAttributes GetAttributes (string path)
		{
			if (File.Exists (path)) {
				var fi = new FileInfo (path);
				return new NSFileAttributes { Immutable = fi.IsReadOnly, Size = (ulong) fi.Length };
			}
			if (Directory.Exists (path))
				return new NSFileAttributes { Immutable = (new DirectoryInfo (path).Attributes & FileAttributes.ReadOnly) != 0, Size = 0 };
			return null;
		}
	}

	/// <summary>
	/// The application bundle: its folder is the program's folder, its Info.plist (a plain
	/// key/value property list) is read from there, and its resources are under Resources.
	/// </summary>
	public class NSBundle : NSObject
	{
		static NSBundle main;
		readonly string path;
		NSDictionary info;

		NSBundle (string path) { this.path = path; }

		/// <summary>The program's folder, or the folder named by STANDIN_BUNDLE (tests run from another folder).</summary>
		public static NSBundle MainBundle {
			get {
				var p = Environment.GetEnvironmentVariable ("STANDIN_BUNDLE");
				p = (string.IsNullOrEmpty (p) ? AppDomain.CurrentDomain.BaseDirectory : p).TrimEnd ('/', '\\');
				if (main == null || main.path != p)
					main = new NSBundle (p);
				return main;
			}
		}

		public string BundlePath => path;

		public string ResourcePath => Path.Combine (path, "Resources");

		public NSDictionary InfoDictionary => info ?? (info = PropertyList.Read (Path.Combine (path, "Info.plist")));

		public NSObject ObjectForInfoDictionary (string key) => InfoDictionary.ObjectForKey (new NSString (key));

		public string LocalizedString (string key, string value)
		{
			// No strings table is consulted: the value, or the key when the value is empty, comes
			// back as is, while the platform looks the key up first.
			return string.IsNullOrEmpty (value) ? key : value;
		}
	}

	/// <summary>Reads the plain XML property lists of the bundle (dict, string, integer, true/false, array).</summary>
	public static class PropertyList
	{
		public static NSDictionary Read (string file)
		{
			if (!File.Exists (file))
				return new NSDictionary ();
			var doc = System.Xml.Linq.XDocument.Load (file);
			var dict = doc.Root?.Elements ().FirstOrDefault ();
			return dict == null ? new NSDictionary () : (NSDictionary) Value (dict);
		}

		static NSObject Value (System.Xml.Linq.XElement e)
		{
			switch (e.Name.LocalName) {
			case "dict":
				var keys = new List<object> ();
				var values = new List<object> ();
				var children = e.Elements ().ToList ();
				for (int i = 0; i + 1 < children.Count; i += 2) {
					keys.Add (children [i].Value);
					values.Add (Value (children [i + 1]));
				}
				return NSDictionary.FromObjectsAndKeys (values.ToArray (), keys.ToArray ());
			case "array":
				return NSArray.FromObjects (e.Elements ().Select (Value).ToArray ());
			case "integer":
				return new NSNumber (long.Parse (e.Value));
			case "true":
				return new NSNumber (true);
			case "false":
				return new NSNumber (false);
			default:
				return new NSString (e.Value);
			}
		}
	}

	/// <summary>
	/// User defaults, kept in a file so that a later start sees what an earlier one stored. The file
	/// is $HOME/.config/phone-transfer/defaults (or the path in the STANDIN_DEFAULTS variable): one
	/// line a key, the key and its Base64 value separated by a tab.
	/// </summary>
	public class NSUserDefaults : NSObject
	{
		static NSUserDefaults standard;
		readonly Dictionary<string, byte []> values = new Dictionary<string, byte []> ();

		public static NSUserDefaults StandardUserDefaults {
			get {
				lock (typeof (NSUserDefaults))
					return standard ?? (standard = Load ());
			}
		}

		public static void ResetStandardUserDefaults ()
		{
			lock (typeof (NSUserDefaults))
				standard = null;
		}

		static string FilePath {
			get {
				var p = Environment.GetEnvironmentVariable ("STANDIN_DEFAULTS");
				if (!string.IsNullOrEmpty (p))
					return p;
				return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".config", "phone-transfer", "defaults");
			}
		}

		static NSUserDefaults Load ()
		{
			var d = new NSUserDefaults ();
			if (File.Exists (FilePath)) {
				foreach (var line in File.ReadAllLines (FilePath)) {
					var tab = line.IndexOf ('\t');
					if (tab > 0)
						d.values [line.Substring (0, tab)] = Convert.FromBase64String (line.Substring (tab + 1));
				}
			}
			return d;
		}

		void Save ()
		{
			Directory.CreateDirectory (Path.GetDirectoryName (FilePath));
			File.WriteAllLines (FilePath, values.Select (p => p.Key + "\t" + Convert.ToBase64String (p.Value)));
		}

		public string StringForKey (string defaultName)
		{
			lock (values)
				return values.TryGetValue (defaultName, out var v) ? Encoding.UTF8.GetString (v) : null;
		}

		public NSData DataForKey (string defaultName)
		{
			// Returns the bytes of any stored value, including one set by SetString, where the
			// platform gives null for a default that is not data.
			lock (values)
				return values.TryGetValue (defaultName, out var v) ? new NSData (v) : null;
		}

		public void SetString (string value, string defaultName)
		{
			lock (values) {
				values [defaultName] = Encoding.UTF8.GetBytes (value ?? "");
				Save ();
			}
		}

		public void RemoveObject (string defaultName)
		{
			lock (values) {
				if (values.Remove (defaultName))
					Save ();
			}
		}	}
}
