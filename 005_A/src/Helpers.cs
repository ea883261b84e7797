namespace A
{
    /// <summary>
    /// Subtracts the second date from the first by ticks and ignores Kind: 10:00:30 minus 10:00:00
    /// gives +30 seconds, and swapping the arguments gives -30 seconds.
    /// </summary>
    internal sealed class ALI { internal static System.TimeSpan I(System.DateTime left, System.DateTime right) { return left - right; } }
    /// <summary>
    /// Returns null instead of throwing when the object is null or is not a TJC, so callers must
    /// check the result before using it.
    /// </summary>
    internal sealed class AMI { internal static TJC I(object value) { return value as TJC; } }
    /// <summary>
    /// A null result still works as a using resource, because using skips Dispose on null; any
    /// object that is not disposable yields null.
    /// </summary>
    internal sealed class ANI { internal static System.IDisposable I(object value) { return value as System.IDisposable; } }
    internal sealed class AOI { internal static CHK I(object value) { return value as CHK; } }
    internal sealed class API { internal static NDI I(object value) { return value as NDI; } }
    /// <summary>
    /// Widens the array's length to nuint, so three elements give 3; Length is never negative, so
    /// the widening cannot wrap, and a null array throws NullReferenceException.
    /// </summary>
    internal sealed class BLI { internal static nuint I(string[] items) { return (nuint)items.Length; } }
    /// <summary>
    /// Direct cast: null passes through as null, but a boxed number or any other non-string throws
    /// InvalidCastException.
    /// </summary>
    internal sealed class BMI { internal static string I(object value) { return (string)value; } }
    /// <summary>
    /// Throws on a mismatch, whereas OMI returns null for the same type; choose by whether a wrong
    /// type is a bug or an expected case.
    /// </summary>
    internal sealed class BNI { internal static LVD I(object value) { return (LVD)value; } }
    internal sealed class BOI { internal static IZH I(object value) { return (IZH)value; } }
    internal sealed class BQI { internal static FZH I(object value) { return value as FZH; } }
    /// <summary>
    /// Every element starts as null; a zero length gives an empty array, and a negative length
    /// throws OverflowException.
    /// </summary>
    internal sealed class CLI { internal static object[] I(int length) { return new object[length]; } }
    internal sealed class CMI { internal static KJE[] I(object value) { return (KJE[])value; } }
    /// <summary>
    /// Clears the caller's variable through ref: a value of 5 becomes null, and HasValue reads
    /// false afterward.
    /// </summary>
    internal sealed class COI { internal static void I(ref System.Nullable<int> value) { value = default(System.Nullable<int>); } }
    internal sealed class CQI { internal static BEI[] I(int length) { return new BEI[length]; } }
    /// <summary>
    /// string and NSString are unrelated types, so this cast uses the user-defined conversion
    /// MonoMac declares rather than a reference cast.
    /// </summary>
    internal sealed class DLI { internal static MonoMac.Foundation.NSString I(string value) { return (MonoMac.Foundation.NSString)value; } }
    internal sealed class DMI { internal static nuint I(KJE[] items) { return (nuint)items.Length; } }
    internal sealed class DNI { internal static ZNL I(object value) { return value as ZNL; } }
    internal sealed class DOI { internal static AII I(object value) { return value as AII; } }
    internal sealed class DQI { internal static nuint I(BEI[] items) { return (nuint)items.Length; } }
    /// <summary>
    /// Elements start as the null character; FNI and KQI likewise start their elements at zero.
    /// </summary>
    internal sealed class EMI { internal static char[] I(int length) { return new char[length]; } }
    /// <summary>
    /// Uses Version ordering, in which an absent component ranks below zero: 1.2 &gt;= 1.2.0 is
    /// false, while 1.2.1 &gt;= 1.2.0 is true.
    /// </summary>
    internal sealed class ENI { internal static bool I(System.Version left, System.Version right) { return left >= right; } }
    internal sealed class EQI { internal static MYH I(object value) { return value as MYH; } }
    internal sealed class FNI { internal static int[] I(int length) { return new int[length]; } }
    internal sealed class FOI { internal static ZII I(object value) { return value as ZII; } }
    internal sealed class FPI { internal static QDI I(object value) { return (QDI)value; } }
    internal sealed class FQI { internal static nuint I(System.Collections.Specialized.NameValueCollection[] items) { return (nuint)items.Length; } }
    /// <summary>
    /// A null object yields a null delegate; a different delegate type throws, even when its
    /// signature matches.
    /// </summary>
    internal sealed class GLI { internal static System.EventHandler I(object value) { return (System.EventHandler)value; } }
    internal sealed class GMI { internal static System.EventHandler<JGI> I(object value) { return (System.EventHandler<JGI>)value; } }
    internal sealed class GNI { internal static WIJ I(object value) { return value as WIJ; } }
    internal sealed class GOI { internal static XII I(object value) { return value as XII; } }
    internal sealed class GPI { internal static MDI I(object value) { return (MDI)value; } }
    internal sealed class GQI { internal static nuint I(System.Net.NetworkInformation.NetworkInterface[] items) { return (nuint)items.Length; } }
    /// <summary>
    /// Ordinal, case-sensitive test: "A" against "a" returns true, and two nulls return false.
    /// </summary>
    internal sealed class HLI { internal static bool I(string left, string right) { return left != right; } }
    /// <summary>
    /// Compares ticks only, so the same clock reading tagged Utc and tagged Local counts as equal.
    /// </summary>
    internal sealed class HMI { internal static bool I(System.DateTime left, System.DateTime right) { return left == right; } }
    internal sealed class HOI { internal static XHI I(object value) { return value as XHI; } }
    internal sealed class HQI { internal static MVG[] I(int length) { return new MVG[length]; } }
    /// <summary>
    /// A null piece adds nothing, so "a", null and "c" give "ac"; the result is never null.
    /// </summary>
    internal sealed class ILI { internal static string I(string first, string second, string third) { return first + second + third; } }
    internal sealed class IMI { internal static VGI I(object value) { return (VGI)value; } }
    internal sealed class INI { internal static WII I(object value) { return (WII)value; } }
    internal sealed class IOI { internal static UII I(object value) { return value as UII; } }
    internal sealed class IPI { internal static FCI I(object value) { return (FCI)value; } }
    internal sealed class IQI { internal static SII I(object value) { return value as SII; } }
    internal sealed class JLI { internal static GYF I(object value) { return value as GYF; } }
    internal sealed class JNI { internal static HYH I(object value) { return (HYH)value; } }
    internal sealed class JOI { internal static YHI I(object value) { return value as YHI; } }
    internal sealed class JPI { internal static JCI I(object value) { return (JCI)value; } }
    internal sealed class KLI { internal static nuint I(CBI[] items) { return (nuint)items.Length; } }
    internal sealed class KMI { internal static NBI I(object value) { return value as NBI; } }
    internal sealed class KNI { internal static HHK I(object value) { return value as HHK; } }
    internal sealed class KOI { internal static ZHI I(object value) { return value as ZHI; } }
    internal sealed class KPI { internal static CDI I(object value) { return (CDI)value; } }
    internal sealed class KQI { internal static byte[] I(int length) { return new byte[length]; } }
    internal sealed class LMI { internal static QWH I(object value) { return value as QWH; } }
    internal sealed class LNI { internal static IDI I(object value) { return (IDI)value; } }
    internal sealed class LOI { internal static WHI I(object value) { return value as WHI; } }
    /// <summary>
    /// Accepts any Stream subclass, so a MemoryStream comes back typed as Stream; an object that is
    /// not a stream yields null.
    /// </summary>
    internal sealed class LPI { internal static System.IO.Stream I(object value) { return value as System.IO.Stream; } }
    internal sealed class MMI { internal static MonoMac.Foundation.NSNotification I(object value) { return value as MonoMac.Foundation.NSNotification; } }
    internal sealed class MNI { internal static LCI I(object value) { return (LCI)value; } }
    internal sealed class MPI { internal static OUD I(object value) { return value as OUD; } }
    internal sealed class NKI { internal static bool I(System.IntPtr left, nint right) { return left != right; } }
    internal sealed class NMI { internal static MonoMac.AppKit.NSWindow I(object value) { return value as MonoMac.AppKit.NSWindow; } }
    internal sealed class NOI { internal static EBI I(object value) { return value as EBI; } }
    internal sealed class NPI { internal static OEI I(object value) { return value as OEI; } }
    /// <summary>
    /// Unlike BMI, an object that is not a string gives null instead of an exception.
    /// </summary>
    internal sealed class OLI { internal static string I(object value) { return value as string; } }
    internal sealed class OMI { internal static LVD I(object value) { return value as LVD; } }
    internal sealed class ONI { internal static OCI I(object value) { return (OCI)value; } }
    internal sealed class OOI { internal static BHK I(object value) { return value as BHK; } }
    internal sealed class PKI { internal static TFI I(object value) { return (TFI)value; } }
    /// <summary>
    /// Direct-cast twin of YMI: null passes through, but an object of another type throws instead
    /// of becoming null.
    /// </summary>
    internal sealed class PMI { internal static MobileTrans.DeviceController I(object value) { return (MobileTrans.DeviceController)value; } }
    internal sealed class POI { internal static AJI I(object value) { return value as AJI; } }
    internal sealed class PPI { internal static LXH I(object value) { return (LXH)value; } }
    /// <summary>
    /// Calls ToString on each argument and treats null as empty, so 1, "x" and null give "1x".
    /// </summary>
    internal sealed class QKI { internal static string I(object first, object second, object third) { return string.Concat(first, second, third); } }
    internal sealed class QLI { internal static nuint I(MVG[] items) { return (nuint)items.Length; } }
    /// <summary>
    /// Inverse of HMI, also decided by ticks alone, so a difference in Kind alone does not make two
    /// dates unequal.
    /// </summary>
    internal sealed class QMI { internal static bool I(System.DateTime left, System.DateTime right) { return left != right; } }
    internal sealed class QNI { internal static FHK I(object value) { return value as FHK; } }
    internal sealed class QOI { internal static BEI I(object value) { return (BEI)value; } }
    internal sealed class QPI { internal static LXH I(object value) { return value as LXH; } }
    internal sealed class RKI { internal static nuint I(System.IO.DirectoryInfo[] items) { return (nuint)items.Length; } }
    internal sealed class RLI { internal static System.EventHandler<MGI> I(object value) { return (System.EventHandler<MGI>)value; } }
    /// <summary>
    /// Every slot starts as null, not as an empty string, so reading before filling gives null.
    /// </summary>
    internal sealed class RMI { internal static string[] I(int length) { return new string[length]; } }
    internal sealed class RNI { internal static MXH I(object value) { return (MXH)value; } }
    internal sealed class ROI { internal static EEI I(object value) { return (EEI)value; } }
    internal sealed class RPI { internal static BDI I(object value) { return (BDI)value; } }
    /// <summary>
    /// A cast from object skips user-defined conversions, so a plain string passed in as object
    /// throws here; only an actual NSString or null gets through.
    /// </summary>
    internal sealed class SKI { internal static MonoMac.Foundation.NSString I(object value) { return (MonoMac.Foundation.NSString)value; } }
    internal sealed class SLI { internal static nuint I(System.Diagnostics.Process[] items) { return (nuint)items.Length; } }
    internal sealed class SMI { internal static VZ I(object value) { return (VZ)value; } }
    /// <summary>
    /// True only when the first date is strictly later by ticks: 10:01 against 10:00 gives true,
    /// and equal times give false.
    /// </summary>
    internal sealed class SNI { internal static bool I(System.DateTime left, System.DateTime right) { return left > right; } }
    internal sealed class TMI { internal static nuint I(XVH[] items) { return (nuint)items.Length; } }
    internal sealed class TNI { internal static AZH I(object value) { return (AZH)value; } }
    internal sealed class TOI { internal static HEI I(object value) { return (HEI)value; } }
    internal sealed class TPI { internal static WIE I(object value) { return (WIE)value; } }
    internal sealed class UKI { internal static bool I(MonoMac.Foundation.NSString left, MonoMac.Foundation.NSString right) { return left != right; } }
    internal sealed class UNI { internal static nuint I(IZH[] items) { return (nuint)items.Length; } }
    internal sealed class UPI { internal static nuint I(char[] items) { return (nuint)items.Length; } }
    /// <summary>
    /// Turns an NSString into a managed string through the conversion MonoMac declares between the
    /// two types.
    /// </summary>
    internal sealed class VKI { internal static string I(MonoMac.Foundation.NSString value) { return (string)value; } }
    internal sealed class VLI { internal static UGI I(object value) { return value as UGI; } }
    /// <summary>
    /// Returns null when the object is not a CBI; ZMI casts to the same type directly and throws
    /// instead.
    /// </summary>
    internal sealed class VMI { internal static CBI I(object value) { return value as CBI; } }
    internal sealed class VNI { internal static LII I(object value) { return value as LII; } }
    /// <summary>
    /// Null elements add nothing, so "a", null and "b" give "ab"; a null array throws
    /// ArgumentNullException.
    /// </summary>
    internal sealed class VOI { internal static string I(string[] values) { return string.Concat(values); } }
    internal sealed class VPI { internal static nint I(long value) { return (nint)value; } }
    internal sealed class WKI { internal static bool I(MonoMac.ObjCRuntime.Selector left, MonoMac.ObjCRuntime.Selector right) { return left == right; } }
    internal sealed class WLI { internal static LGI I(object value) { return (LGI)value; } }
    internal sealed class WMI { internal static TFI I(object value) { return value as TFI; } }
    internal sealed class WNI { internal static PZH I(object value) { return (PZH)value; } }
    internal sealed class WOI { internal static JII I(object value) { return (JII)value; } }
    /// <summary>
    /// Two-argument form of QKI, with the same ToString calls and the same null-as-empty handling.
    /// </summary>
    internal sealed class WPI { internal static string I(object first, object second) { return string.Concat(first, second); } }
    internal sealed class XKI { internal static nuint I(MonoMac.AppKit.NSMenuItem[] items) { return (nuint)items.Length; } }
    internal sealed class XLI { internal static LGI I(object value) { return value as LGI; } }
    /// <summary>
    /// Joins four strings with +; a null counts as empty, as in ILI.
    /// </summary>
    internal sealed class XMI { internal static string I(string first, string second, string third, string fourth) { return first + second + third + fourth; } }
    internal sealed class XOI { internal static System.ComponentModel.ProgressChangedEventHandler I(object value) { return (System.ComponentModel.ProgressChangedEventHandler)value; } }
    internal sealed class XPI { internal static VGK I(object value) { return (VGK)value; } }
    internal sealed class YKI { internal static nuint I(byte[] items) { return (nuint)items.Length; } }
    internal sealed class YLI { internal static nuint I(LVG[] items) { return (nuint)items.Length; } }
    internal sealed class YMI { internal static MobileTrans.DeviceController I(object value) { return value as MobileTrans.DeviceController; } }
    internal sealed class YPI { internal static VJI I(object value) { return (VJI)value; } }
    /// <summary>
    /// Joins two strings with +; a null operand counts as empty.
    /// </summary>
    internal sealed class ZKI { internal static string I(string first, string second) { return first + second; } }
    /// <summary>
    /// Ordinal, case-sensitive equality; null equals null but never equals the empty string.
    /// </summary>
    internal sealed class ZLI { internal static bool I(string left, string right) { return left == right; } }
    internal sealed class ZMI { internal static CBI I(object value) { return (CBI)value; } }
    internal sealed class ZOI { internal static FWH I(object value) { return (FWH)value; } }
}
