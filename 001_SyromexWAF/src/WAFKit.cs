/*
 * Exposes a native Objective-C class to C# through MonoMac binding attributes. Each interface
 * member's Export attribute names the selector that a call is forwarded to, and BaseType makes the
 * generated class derive from NSObject. Authority queries take a function id with one or several
 * device ids and return a WAFKitAuthority. Listeners registered with addWAFCoreListener are taken
 * back out with removeWAFCoreListener. Other members open modal payment or passport windows, set
 * log files and set or send coupons.
 */
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Syromex.WAF
{
	// @interface WAFKit : NSObject
	[BaseType (typeof(NSObject))]
	interface WAFKit
	{
		
		// -(void)removeWAFCoreListener:(WAFCoreListener *)listener;
		[Export ("removeWAFCoreListener:")]
		void removeWAFCoreListener (WAFCoreListener listener);

		// @property (readonly, nonatomic) WASMember * member;
		[Export ("member")]
		WASMember member { get; }

		// -(WAFKitAuthority)queryAuthorityOfFunction:(NSString *)functionId withDevicesId:(NSString *)devicesId;
		[Export ("queryAuthorityOfFunction:withDevicesId:")]
		WAFKitAuthority queryAuthorityOfFunction (NSString functionId, NSString devicesId);

		// -(WAFKitAuthority)authorityOfFunction:(NSString *)functionId withDevicesIds:(NSArray *)devicesIds;
		[Export ("authorityOfFunction:withDevicesIds:")]
		WAFKitAuthority authorityOfFunction (NSString functionId, NSArray devicesIds);

		// -(WAFKitAuthority)authorityOfFunction:(NSString *)functionId withDevicesIds:(NSString *)devicesId trialEnabled:(BOOL)trailEnabled;
		[Export ("authorityOfFunction:withDevicesIds:trialEnabled:")]
		WAFKitAuthority authorityOfFunction (NSString functionId, NSString devicesId, bool trailEnabled);

		// -(void)runModalMemberPassportWindow;
		[Export ("runModalMemberPassportWindow")]
		void runModalMemberPassportWindow ();

		// -(void)setLogFiles:(NSArray *)logs;
		[Export ("setLogFiles:")]
		void setLogFiles (NSArray logs);

		// -(void)addWAFCoreListener:(WAFCoreListener *)listener;
		[Export ("addWAFCoreListener:")]
		void addWAFCoreListener (WAFCoreListener listener);

		// -(void)runModalPaymentWindow4Function:(NSString *)functionId;
		[Export ("runModalPaymentWindow4Function:")]
		void runModalPaymentWindow4Function (NSString functionId);

		// -(void)setCoupon:(NSString *)couponIdentify forFunction:(NSString *)functionId;
		[Export ("setCoupon:forFunction:")]
		void setCoupon (NSString couponIdentify, NSString functionId);

		// -(void)runModalPaymentWindow4FunctionsArray:(NSArray *)functionIds;
		[Export ("runModalPaymentWindow4FunctionsArray:")]
		void runModalPaymentWindow4FunctionsArray (NSArray functionIds);

		// -(WAFKitAuthority)queryAuthorityOfFunctionReturnFailedReason:(NSString *)functionId withDevicesId:(NSString *)devicesId;
		[Export ("queryAuthorityOfFunctionReturnFailedReason:withDevicesId:")]
		WAFKitAuthority queryAuthorityOfFunctionReturnFailedReason (NSString functionId, NSString devicesId);

		// -(WAFKitAuthority)authorityOfFunction:(NSString *)functionId withDevicesId:(NSString *)devicesId;
		[Export ("authorityOfFunction:withDevicesId:")]
		WAFKitAuthority authorityOfFunction (NSString functionId, NSString devicesId);

		// -(BOOL)sendCoupon:(NSString *)couponIdentify forFunction:(NSString *)functionId to:(NSString *)email;
		[Export ("sendCoupon:forFunction:to:")]
		bool sendCoupon (NSString couponIdentify, NSString functionId, NSString email);
	}

	/// <summary>
	/// The int backing lets authority results be read directly as the native return value, so
	/// renumbering or reordering members would change what every returned value means.
	/// </summary>
	public enum WAFKitAuthority : int
	{
		/// <summary>
		/// Zero is also the default for an unassigned WAFKitAuthority field, so an unset result
		/// reads as this member.
		/// </summary>
		WAFKitAuthorityNone = 0,
		WAFKitAuthorityAuthorited = 1,
		WAFKitAuthorityTry = 2,
		/// <summary>
		/// The four Reject_ members occupy the contiguous range 3 to 6, so a caller can test for
		/// any rejection with a single range check on the integer value.
		/// </summary>
		WAFKitAuthorityReject_Refund = 3,
		WAFKitAuthorityReject_DeviceCount = 4,
		WAFKitAuthorityReject_Expired = 5,
		WAFKitAuthorityReject_UseCount = 6,
		/// <summary>
		/// Seven is the highest declared value, but C# does not validate enum values, so a native
		/// integer above 7 still arrives as a WAFKitAuthority with no named member.
		/// </summary>
		WAFKitAuthorityFailed_Especial = 7
	}
}
