using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Syromex.WAF
{
	// @interface WASMember : NSObject
	[BaseType (typeof(NSObject))]
	interface WASMember
	{
	}
}
