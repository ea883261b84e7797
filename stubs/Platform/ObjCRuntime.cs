// Stand-in for the Objective-C runtime and the MonoMac.ObjCRuntime namespace (macOS does not exist
// here). Objects get handles, classes and selectors get handles, and a message sent to a handle is
// delivered to the managed method that carries the selector in its [Export] or [Action] attribute.
// Native classes (the parts of the native UI that have no C# source) are C# classes marked with
// [NativeClass("Name")]; an instance of one is the "native peer" behind a handle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public interface INativeObject
	{
		IntPtr Handle { get; }
	}

	public enum ArgumentSemantic { None = -1, Assign = 0, Copy = 1, Retain = 2, Weak = Assign, Strong = Retain }

	[AttributeUsage (AttributeTargets.Interface)]
	public sealed class BaseTypeAttribute : Attribute
	{
		public BaseTypeAttribute (Type t) { BaseType = t; }
		public Type BaseType { get; }
	}

	[AttributeUsage (AttributeTargets.All)]
	public sealed class NullAllowedAttribute : Attribute { }

	[AttributeUsage (AttributeTargets.All)]
	public sealed class WrapAttribute : Attribute
	{
		public WrapAttribute (string methodname) { MethodName = methodname; }
		public string MethodName { get; }
	}

	/// <summary>Marks a stand-in class as the native implementation of an Objective-C class.</summary>
	[AttributeUsage (AttributeTargets.Class)]
	public sealed class NativeClassAttribute : Attribute
	{
		public NativeClassAttribute (string name) { Name = name; }
		public string Name { get; }
	}

	/// <summary>Names and their handles, one table for selectors and one for classes.</summary>
	sealed class NameTable
	{
		readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr> ();
		readonly Dictionary<IntPtr, string> names = new Dictionary<IntPtr, string> ();
		readonly long first;

		public NameTable (long first) { this.first = first; }

		public IntPtr GetHandle (string name)
		{
			lock (handles) {
				if (!handles.TryGetValue (name, out var h)) {
					h = new IntPtr (first + handles.Count * 8);
					handles [name] = h;
					names [h] = name;
				}
				return h;
			}
		}

		public string GetName (IntPtr handle)
		{
			lock (handles)
				return names.TryGetValue (handle, out var n) ? n : null;
		}
	}

	public class Selector
	{
		static readonly NameTable table = new NameTable (0x100000);

		public Selector (string name) { Name = name; Handle = GetHandle (name); }

		public IntPtr Handle { get; }
		public string Name { get; }

		public static IntPtr GetHandle (string name) => table.GetHandle (name);

		public static string GetName (IntPtr handle) => table.GetName (handle);

		public static bool operator == (Selector left, Selector right)
		{
			if (ReferenceEquals (left, null))
				return ReferenceEquals (right, null);
			return !ReferenceEquals (right, null) && left.Handle == right.Handle;
		}

		public static bool operator != (Selector left, Selector right) => !(left == right);
		public override bool Equals (object obj) => obj is Selector s && s.Handle == Handle;
		public override int GetHashCode () => Handle.GetHashCode ();
		public override string ToString () => Name;
	}

	public class Class
	{
		static readonly NameTable table = new NameTable (0x200000);

		public static IntPtr GetHandle (string name) => table.GetHandle (name);

		public static string GetName (IntPtr handle) => table.GetName (handle);
	}

	public static class Dlfcn
	{
		/// <summary>Opens a bundle or library folder: here only its presence is checked.</summary>
		public static IntPtr dlopen (string path, int mode)
		{
			return System.IO.Directory.Exists (path) || System.IO.File.Exists (path) ? new IntPtr (1) : IntPtr.Zero;
		}
	}

	public static class Runtime
	{
		// Handles are multiples of 16; a handle with bit 1 set is the "super" form of the same object.
		static readonly Dictionary<IntPtr, NSObject> objects = new Dictionary<IntPtr, NSObject> ();
		static readonly Dictionary<IntPtr, object> peers = new Dictionary<IntPtr, object> ();
		static long next = 0x10000000;
		static Dictionary<string, Type> nativeClasses;
		static Dictionary<string, Type> registeredClasses;

		internal static IntPtr Alloc (NSObject obj)
		{
			IntPtr handle;
			lock (objects) {
				next += 16;
				handle = new IntPtr (next);
				objects [handle] = obj;
			}
			var peerType = FindNativeClass (obj.GetType ());
			if (peerType != null) {
				var peer = Activator.CreateInstance (peerType, true);
				lock (objects)
					peers [handle] = peer;
				if (peer is NativePeer np)
					np.Self = handle;
			}
			return handle;
		}

		internal static void Register (IntPtr handle, NSObject obj)
		{
			lock (objects)
				objects [handle] = obj;
		}

		internal static void Forget (IntPtr handle)
		{
			lock (objects) {
				objects.Remove (handle);
				peers.Remove (handle);
			}
		}

		public static NSObject GetNSObject (IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
				return null;
			lock (objects)
				return objects.TryGetValue (Strip (ptr), out var o) ? o : null;
		}

		public static T GetNSObject<T> (IntPtr ptr) where T : NSObject
		{
			return GetNSObject (ptr) as T;
		}

		/// <summary>The native peer behind a handle, if its class has a native implementation.</summary>
		public static object GetPeer (IntPtr ptr)
		{
			lock (objects)
				return peers.TryGetValue (Strip (ptr), out var p) ? p : null;
		}

		static IntPtr Strip (IntPtr ptr) => new IntPtr (ptr.ToInt64 () & ~0xFL);

		internal static IntPtr SuperOf (IntPtr handle) => handle == IntPtr.Zero ? IntPtr.Zero : new IntPtr (handle.ToInt64 () | 2);

		/// <summary>The Objective-C class name of a managed type: its [Register] name, or its own name.</summary>
		public static string ClassNameOf (Type t)
		{
			var reg = t.GetCustomAttribute<RegisterAttribute> (false);
			return reg != null && !string.IsNullOrEmpty (reg.Name) ? reg.Name : t.Name;
		}

		static Type FindNativeClass (Type t)
		{
			EnsureClassMaps ();
			for (; t != null && t != typeof (NSObject); t = t.BaseType) {
				if (nativeClasses.TryGetValue (ClassNameOf (t), out var peer))
					return peer;
			}
			return null;
		}

		/// <summary>The managed class registered under an Objective-C class name ([Register]).</summary>
		public static Type FindRegisteredClass (string name)
		{
			EnsureClassMaps ();
			return registeredClasses.TryGetValue (name, out var t) ? t : null;
		}

		static void EnsureClassMaps ()
		{
			if (nativeClasses != null)
				return;
			lock (objects) {
				if (nativeClasses != null)
					return;
				var natives = new Dictionary<string, Type> ();
				var registered = new Dictionary<string, Type> ();
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ()) {
					Type [] types;
					try { types = asm.GetTypes (); } catch (ReflectionTypeLoadException e) { types = e.Types.Where (x => x != null).ToArray (); }
					foreach (var t in types) {
						var n = t.GetCustomAttribute<NativeClassAttribute> (false);
						if (n != null)
							natives [n.Name] = t;
						var r = t.GetCustomAttribute<RegisterAttribute> (false);
						if (r != null && !string.IsNullOrEmpty (r.Name) && !r.IsWrapper)
							registered [r.Name] = t;
					}
				}
				registeredClasses = registered;
				nativeClasses = natives;
			}
		}

		/// <summary>Assemblies loaded later (tests) call this so their classes are found.</summary>
		public static void ResetClassMaps () { lock (objects) nativeClasses = null; }

		/// <summary>
		/// Sends a message. A plain handle goes to the managed object's exported method when the
		/// object is not a direct binding, else to its native peer; a super handle goes to the
		/// native peer. An unknown selector is reported on standard error and returns nothing.
		/// </summary>
		public static object Send (IntPtr receiver, IntPtr selector, params object [] args)
		{
			if (receiver == IntPtr.Zero)
				return null;
			string sel = Selector.GetName (selector) ?? ("#" + selector.ToInt64 ());
			bool super = (receiver.ToInt64 () & 2) != 0;
			var obj = GetNSObject (receiver);
			if (obj == null) {
				var cls = Class.GetName (receiver);
				if (cls != null)
					return SendToClass (cls, sel, args);
			}
			if (!super && obj != null && !obj.IsDirectBinding) {
				var m = FindExport (obj.GetType (), sel, true);
				if (m != null)
					return Invoke (obj, m, args);
			}
			var peer = GetPeer (receiver);
			if (peer != null) {
				var m = FindExport (peer.GetType (), sel, false);
				if (m != null)
					return Invoke (peer, m, args);
			}
			if (sel == "init")
				return new IntPtr (receiver.ToInt64 () & ~0xFL);
			Unknown (obj != null ? ClassNameOf (obj.GetType ()) : "?", sel);
			return null;
		}

		static object SendToClass (string cls, string sel, object [] args)
		{
			EnsureClassMaps ();
			if (nativeClasses.TryGetValue (cls, out var t)) {
				var m = t.GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
					.FirstOrDefault (x => ExportName (x) == sel);
				if (m != null)
					return Invoke (null, m, args);
			}
			Unknown (cls, sel);
			return null;
		}

		static void Unknown (string cls, string sel)
		{
			Console.Error.WriteLine ("unrecognized selector sent to {0}: {1}", cls, sel);
		}

		static string ExportName (MemberInfo m)
		{
			var e = m.GetCustomAttribute<ExportAttribute> (true);
			if (e != null)
				return e.Selector;
			return m.GetCustomAttribute<ActionAttribute> (true)?.Selector;
		}

		/// <summary>
		/// The method of a type that answers a selector: its own or an inherited export, or an
		/// override of one. A method of a [Model] class that is not overridden is not implemented.
		/// </summary>
		public static MethodInfo FindExport (Type type, string sel, bool skipModel)
		{
			for (var t = type; t != null; t = t.BaseType) {
				foreach (var m in t.GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
					if (ExportName (m) != sel)
						continue;
					if (skipModel && t.GetCustomAttribute<ModelAttribute> (false) != null) {
						var impl = type.GetMethod (m.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, m.GetParameters ().Select (p => p.ParameterType).ToArray (), null);
						if (impl == null || impl.DeclaringType == t)
							return null;
					}
					return m;
				}
				foreach (var p in t.GetProperties (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
					if (p.GetMethod != null && (ExportName (p) == sel || ExportName (p.GetMethod) == sel))
						return p.GetMethod;
					if (p.SetMethod != null && ExportName (p.SetMethod) == sel)
						return p.SetMethod;
				}
			}
			return null;
		}

		static object Invoke (object target, MethodInfo m, object [] args)
		{
			var ps = m.GetParameters ();
			var call = new object [ps.Length];
			for (int i = 0; i < ps.Length; i++)
				call [i] = i < args.Length ? ToManaged (args [i], ps [i].ParameterType) : (ps [i].ParameterType.IsValueType ? Activator.CreateInstance (ps [i].ParameterType) : null);
			try {
				return m.Invoke (target, call);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		/// <summary>Turns a raw message argument (handle, int, bool …) into the parameter's type.</summary>
		public static object ToManaged (object value, Type type)
		{
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance (type) : null;
			if (type.IsInstanceOfType (value))
				return value;
			if (value is IntPtr h) {
				if (type == typeof (string))
					return NSString.FromHandle (h);
				if (typeof (NSObject).IsAssignableFrom (type))
					return GetNSObject (h);
				if (type.IsEnum)
					return Enum.ToObject (type, h.ToInt64 ());
			}
			if (value is NSObject o && type == typeof (IntPtr))
				return o.Handle;
			if (value is string s) {
				if (type == typeof (IntPtr))
					return NSString.CreateNative (s);
				if (typeof (NSObject).IsAssignableFrom (type))
					return new NSString (s);
			}
			if (type.IsEnum)
				return Enum.ToObject (type, Convert.ToInt64 (value));
			if (value is Enum)
				value = Convert.ToInt64 (value);
			return Convert.ChangeType (value, type);
		}

		/// <summary>Converts a message's result to the type the sender expects.</summary>
		public static T Result<T> (object value)
		{
			return (T) ToManaged (value, typeof (T));
		}
	}

	/// <summary>Base of native stand-in classes: knows the handle of the object it implements.</summary>
	public abstract class NativePeer
	{
		public IntPtr Self { get; internal set; }

		/// <summary>The managed object (binding wrapper) behind this peer.</summary>
		public NSObject Owner => Runtime.GetNSObject (Self);

		/// <summary>Sends a message to another object, as the native code would.</summary>
		protected static object Send (NSObject receiver, string selector, params object [] args)
		{
			return receiver == null ? null : Runtime.Send (receiver.Handle, Selector.GetHandle (selector), args);
		}
	}
}
