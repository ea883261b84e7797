/*
 * Declares a MonoMac binding for an NSObject-based listener that receives member login, logout and
 * sync callbacks, plus notifications when ads info or auths change; every method is tied to its
 * Objective-C selector through Export.
 */
using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Syromex.WAF{
	/// <summary>
	/// Model marks the listener as a type to subclass and override.
	/// </summary>
	[Model]
	[BaseType (typeof(NSObject))]
	interface WAFCoreListener
	{
		/// <summary>
		/// Binds the Objective-C init selector as the parameterless constructor.
		/// </summary>
		[Export ("init")]
		IntPtr Constructor ();

		// -(void)memberDidLogin:(WASMember *)member;
		[Export ("memberDidLogin:")]
		void memberDidLogin (WASMember member);

		// -(void)memberDidLogout:(WASMember *)member;
		[Export ("memberDidLogout:")]
		void memberDidLogout (WASMember member);

		// -(void)memberDidSync:(WASMember *)member;
		[Export ("memberDidSync:")]
		void memberDidSync (WASMember member);

		// -(void)adsInfoDidChange:(NSNotification *)notification;
		[Export ("adsInfoDidChange:")]
		void adsInfoDidChange (NSNotification notification);

		// -(void)authsDidChange:(NSNotification *)notification;
		[Export ("authsDidChange:")]
		void authsDidChange (NSNotification notification);
	}
}
