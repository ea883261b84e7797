/*
 * Binding definition for MonoMac's generator: each Export maps a member to the named Objective-C
 * selector, and Constructor becomes an initializer that calls initWithDatabase:appName:version:.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
namespace BugSplat {
	[BaseType (typeof(NSObject))]
	interface BugSplat {
		[Export ("initWithDatabase:appName:version:")]
		IntPtr Constructor (string c, string a, string v);
		
		[Export ("appName")]
		string AppName { get; }
		
		[Export ("version")]
		string Version { get; }
		
		[Export ("database")]
		string Database { get; }
		
		[Export ("description")]
		string Description { get; set; }
		
		[Export ("addAdditionalFile:")]
		void AddAdditionalFile (string fileName);
		
		[Export ("additionalFiles")]
		NSObject[] AdditionalFiles { get; }

		/// <summary>
		/// Weak semantics mean the native object does not keep the delegate alive, so callers must
		/// hold a reference.
		/// </summary>
		[NullAllowed, Export ("delegate", ArgumentSemantic.Weak)]
		NSObject WeakDelegate { get; set; }

		/// <summary>
		/// Typed view over WeakDelegate; both accessors go through that one stored value.
		/// </summary>
		[Wrap ("WeakDelegate")]
		BugSplatDelegate Delegate { get; set; }

		[Export ("quietMode")]
		bool QuietMode { get; set; }

		[Export ("suppressReply")]
		bool SuppressReply { get; set; }
	}
}
