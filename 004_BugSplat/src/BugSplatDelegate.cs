/*
 * Model of the protocol that BugSplat.Delegate accepts; subclasses override its single callback to
 * receive an NSException.
 */
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
namespace BugSplat {
	[BaseType (typeof(NSObject))]
	[Model]
	[Protocol]
	interface BugSplatDelegate {
		[Export ("bugSplat:willHandleSystemException:")]
		void WillHandleSystemException (BugSplat bugSplat, NSException exception);
	}
}
