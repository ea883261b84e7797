/*
 * Gathers one-line static helpers that each wrap a single language operation (a cast, an `as`
 * test, an operator, a concatenation, an array allocation or an array length read) so that callers
 * can invoke it as a named method. Holder classes sit beside them, each exposing one static field
 * that acts as a process-wide slot any code can read or overwrite. The enums, delegates and
 * interfaces here are contracts shared by the transfer and backup code. A pair of P/Invoke
 * bindings calls into a native crash-reporting library. None of the helpers keep state or depend
 * on the order in which they are called.
 */
using System;
using System.Collections.Generic;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;

namespace MobileTrans
{

    /// <summary>
    /// An explicit cast: an argument of any other type throws InvalidCastException rather than
    /// yielding null. The As-style helpers in this file are the non-throwing counterpart.
    /// </summary>
    internal sealed class ChpCast
    {
        internal static CHP Invoke(object value)
        {
            return (CHP)value;
        }
    }

    internal sealed class CharArrayLength
    {
        /// <summary>
        /// Array.Length is never negative, so the uint conversion keeps the value: a 5-element
        /// array yields 5. A null array throws NullReferenceException when Length is read.
        /// </summary>
        internal static nuint Invoke(char[] array)
        {
            return (uint)array.Length;
        }
    }

    internal sealed class KjpCast
    {
        internal static KJP Invoke(object value)
        {
            return (KJP)value;
        }
    }

    /// <summary>
    /// `as` returns null both for a null argument and for an object of another type, so the result
    /// alone cannot tell the two cases apart. It compiles only because LYP is a reference or
    /// nullable type.
    /// </summary>
    internal sealed class LypAs
    {
        internal static LYP Invoke(object value)
        {
            return value as LYP;
        }
    }

    internal sealed class DjvAs
    {
        internal static DJV Invoke(object value)
        {
            return value as DJV;
        }
    }

    internal sealed class EnpCast
    {
        internal static ENP Invoke(object value)
        {
            return (ENP)value;
        }
    }

    /// <summary>
    /// Lets code that receives a plain object check for an NSNotification without risking an
    /// exception. A null result still needs a check before use.
    /// </summary>
    internal sealed class NotificationAs
    {
        internal static NSNotification Invoke(object value)
        {
            return value as NSNotification;
        }
    }

    internal sealed class DypAs
    {
        internal static DYP Invoke(object value)
        {
            return value as DYP;
        }
    }

    internal sealed class DapCast
    {
        internal static DAP Invoke(object value)
        {
            return (DAP)value;
        }
    }

    internal sealed class ChpAs
    {
        internal static CHP Invoke(object value)
        {
            return value as CHP;
        }
    }

    internal sealed class NSStringInequality
    {
        internal static bool Invoke(NSString left, NSString right)
        {
            return left != right;
        }
    }

    internal sealed class DateTimeGreater
    {
        /// <summary>
        /// DateTime comparison looks only at Ticks and ignores Kind. A UTC value and a local value
        /// with equal ticks are therefore neither greater nor less than each other, even though
        /// they mark different instants.
        /// </summary>
        internal static bool Invoke(DateTime left, DateTime right)
        {
            return left > right;
        }
    }

    internal sealed class StringEquality
    {
        internal static bool Invoke(string left, string right)
        {
            // String == is ordinal and case-sensitive, so "Abc" == "abc" is false, and two null
            // arguments compare equal.
            return left == right;
        }
    }

    internal sealed class StringConcat2
    {
        /// <summary>
        /// A null operand contributes nothing: "a" + null gives "a", and null + null gives an empty
        /// string, never null.
        /// </summary>
        internal static string Invoke(string first, string second)
        {
            return first + second;
        }
    }

    internal sealed class RapCast
    {
        internal static RAP Invoke(object value)
        {
            return (RAP)value;
        }
    }

    internal sealed class YmpCast
    {
        internal static YMP Invoke(object value)
        {
            return (YMP)value;
        }
    }

    internal sealed class SipAs
    {
        internal static SIP Invoke(object value)
        {
            return value as SIP;
        }
    }

    internal sealed class SxpAs
    {
        internal static SXP Invoke(object value)
        {
            return value as SXP;
        }
    }

    internal sealed class QypAs
    {
        internal static QYP Invoke(object value)
        {
            return value as QYP;
        }
    }

    internal sealed class UxpAs
    {
        internal static UXP Invoke(object value)
        {
            return value as UXP;
        }
    }

    internal sealed class OapCast
    {
        internal static OAP Invoke(object value)
        {
            return (OAP)value;
        }
    }

    internal sealed class DgpCast
    {
        internal static DGP Invoke(object value)
        {
            return (DGP)value;
        }
    }

    internal sealed class LepAs
    {
        internal static LEP Invoke(object value)
        {
            return value as LEP;
        }
    }

    internal sealed class StringConcat3
    {
        internal static string Invoke(string first, string second, string third)
        {
            return first + second + third;
        }
    }

    internal sealed class XtpAs
    {
        internal static XTP Invoke(object value)
        {
            return value as XTP;
        }
    }

    internal sealed class DepCast
    {
        internal static DEP Invoke(object value)
        {
            return (DEP)value;
        }
    }

    internal sealed class CharArrayFactory
    {
        /// <summary>
        /// A length of 0 gives an empty array, and a negative length throws OverflowException.
        /// Every element starts as '\0'.
        /// </summary>
        internal static char[] Invoke(int length)
        {
            return new char[length];
        }
    }

    internal sealed class EmpAs
    {
        internal static EMP Invoke(object value)
        {
            return value as EMP;
        }
    }

    internal sealed class LapCast
    {
        internal static LAP Invoke(object value)
        {
            return (LAP)value;
        }
    }

    internal sealed class VersionGreaterOrEqual
    {
        internal static bool Invoke(Version left, Version right)
        {
            // Version compares Major, Minor, Build and Revision in that order, and an unset
            // component counts as -1. So new Version(1, 2) >= new Version(1, 2, 0) is false,
            // because Build -1 is below 0.
            return left >= right;
        }
    }

    internal sealed class QepAs
    {
        internal static QEP Invoke(object value)
        {
            return value as QEP;
        }
    }

    internal sealed class StreamAs
    {
        internal static Stream Invoke(object value)
        {
            return value as Stream;
        }
    }

    internal sealed class IntArrayFactory
    {
        internal static int[] Invoke(int length)
        {
            return new int[length];
        }
    }

    internal sealed class StringCast
    {
        internal static string Invoke(object value)
        {
            // Unlike StringAs, a non-string argument throws InvalidCastException here. A null
            // argument passes through as null.
            return (string)value;
        }
    }

    internal sealed class CinAs
    {
        internal static CIN Invoke(object value)
        {
            return value as CIN;
        }
    }

    internal sealed class StringArrayLength
    {
        internal static nuint Invoke(string[] array)
        {
            return (uint)array.Length;
        }
    }

    internal sealed class DpbCast
    {
        internal static DPB Invoke(object value)
        {
            return (DPB)value;
        }
    }

    internal sealed class KypAs
    {
        internal static KYP Invoke(object value)
        {
            return value as KYP;
        }
    }

    internal sealed class PjpAs
    {
        internal static PJP Invoke(object value)
        {
            return value as PJP;
        }
    }

    internal sealed class BepAs
    {
        internal static BEP Invoke(object value)
        {
            return value as BEP;
        }
    }

    internal sealed class YmpArrayLength
    {
        internal static nuint Invoke(YMP[] array)
        {
            return (uint)array.Length;
        }
    }

    internal sealed class UxpCast
    {
        internal static UXP Invoke(object value)
        {
            return (UXP)value;
        }
    }

    internal sealed class QrnAs
    {
        internal static QRN Invoke(object value)
        {
            return value as QRN;
        }
    }

    internal sealed class GenericEventHandlerCast
    {
        /// <summary>
        /// A delegate can be cast only to the exact delegate type it was created as. A delegate of
        /// any other type throws InvalidCastException, even when its signature matches.
        /// </summary>
        internal static EventHandler<JZP> Invoke(object value)
        {
            return (EventHandler<JZP>)value;
        }
    }

    internal sealed class FinAs
    {
        internal static FIN Invoke(object value)
        {
            return value as FIN;
        }
    }

    internal sealed class EventHandlerCast
    {
        internal static EventHandler Invoke(object value)
        {
            return (EventHandler)value;
        }
    }

    internal sealed class RqxAs
    {
        internal static RQX Invoke(object value)
        {
            return value as RQX;
        }
    }

    internal sealed class DpbAs
    {
        internal static DPB Invoke(object value)
        {
            return value as DPB;
        }
    }

    internal sealed class DtpCast
    {
        internal static DTP Invoke(object value)
        {
            return (DTP)value;
        }
    }

    internal sealed class StringAs
    {
        internal static string Invoke(object value)
        {
            return value as string;
        }
    }

    internal sealed class OibCast
    {
        internal static OIB Invoke(object value)
        {
            return (OIB)value;
        }
    }

    internal sealed class StringConcat4
    {
        internal static string Invoke(string first, string second, string third, string fourth)
        {
            return first + second + third + fourth;
        }
    }

    internal sealed class TzpAs
    {
        internal static TZP Invoke(object value)
        {
            return value as TZP;
        }
    }

    internal sealed class MenuItemArrayLength
    {
        internal static nuint Invoke(NSMenuItem[] array)
        {
            return (uint)array.Length;
        }
    }

    internal sealed class FapArrayFactory
    {
        internal static FAP[] Invoke(int length)
        {
            return new FAP[length];
        }
    }

    internal sealed class RrpCast
    {
        internal static RRP Invoke(object value)
        {
            return (RRP)value;
        }
    }

    internal sealed class YibArrayLength
    {
        internal static nuint Invoke(YIB[] array)
        {
            return (uint)array.Length;
        }
    }

    internal sealed class NSStringConversion
    {
        internal static NSString Invoke(string value)
        {
            // Goes through NSString's explicit conversion from string, so the result is an
            // NSString object rather than the managed string itself.
            return (NSString)value;
        }
    }

    internal sealed class GjpCast
    {
        internal static GJP Invoke(object value)
        {
            return (GJP)value;
        }
    }

    internal sealed class MqiAs
    {
        internal static MQI Invoke(object value)
        {
            return value as MQI;
        }
    }

    internal sealed class ByteArrayFactory
    {
        internal static byte[] Invoke(int length)
        {
            return new byte[length];
        }
    }

    internal sealed class YpwAs
    {
        internal static YPW Invoke(object value)
        {
            return value as YPW;
        }
    }

    internal sealed class DateTimeDifference
    {
        internal static TimeSpan Invoke(DateTime left, DateTime right)
        {
            // Subtraction also ignores Kind. The TimeSpan is negative when left is earlier: 10:00
            // minus 10:30 gives -00:30:00.
            return left - right;
        }
    }

    internal sealed class NapCast
    {
        internal static NAP Invoke(object value)
        {
            return (NAP)value;
        }
    }

    internal sealed class DisposableAs
    {
        internal static IDisposable Invoke(object value)
        {
            // Returns null for objects that do not implement IDisposable, so a caller can dispose
            // conditionally after a null check.
            return value as IDisposable;
        }
    }

    internal sealed class RxoArrayFactory
    {
        internal static RXO[] Invoke(int length)
        {
            return new RXO[length];
        }
    }

    internal sealed class DateTimeEquality
    {
        internal static bool Invoke(DateTime left, DateTime right)
        {
            // Equality also compares Ticks only, so two values with equal ticks but different Kind
            // compare equal.
            return left == right;
        }
    }

    internal sealed class BypAs
    {
        internal static BYP Invoke(object value)
        {
            return value as BYP;
        }
    }

    internal sealed class StringInequality
    {
        internal static bool Invoke(string left, string right)
        {
            // The comparison is ordinal, and null and the empty string are distinct, so null != ""
            // is true.
            return left != right;
        }
    }

    internal sealed class RobAs
    {
        internal static ROB Invoke(object value)
        {
            return value as ROB;
        }
    }

    internal sealed class KrlCast
    {
        internal static KRL Invoke(object value)
        {
            return (KRL)value;
        }
    }

    internal sealed class JypEventHandlerCast
    {
        internal static JypEventHandler Invoke(object value)
        {
            return (JypEventHandler)value;
        }
    }

    internal sealed class ProcessArrayLength
    {
        internal static nuint Invoke(Process[] array)
        {
            return (uint)array.Length;
        }
    }

    internal sealed class NSStringCast
    {
        internal static NSString Invoke(object value)
        {
            return (NSString)value;
        }
    }

    internal sealed class HinCast
    {
        internal static HIN Invoke(object value)
        {
            return (HIN)value;
        }
    }

    internal sealed class DnpCast
    {
        internal static DNP Invoke(object value)
        {
            return (DNP)value;
        }
    }

    internal sealed class DateTimeInequality
    {
        internal static bool Invoke(DateTime left, DateTime right)
        {
            return left != right;
        }
    }

    internal sealed class RxoArrayLength
    {
        internal static nuint Invoke(RXO[] array)
        {
            return (uint)array.Length;
        }
    }

    internal sealed class ObjectConcat3
    {
        internal static string Invoke(object first, object second, object third)
        {
            // string.Concat(object, object, object) calls ToString on each non-null argument and
            // treats null as empty. For example, (1, null, "x") gives "1x".
            return string.Concat(first, second, third);
        }
    }

    internal sealed class Int64ToNint
    {
        internal static nint Invoke(long value)
        {
            // In a 32-bit process the IntPtr conversion from long throws OverflowException when
            // the value lies outside the Int32 range; in a 64-bit process every long fits. The
            // IntPtr then converts to nint implicitly.
            return (IntPtr)value;
        }
    }

    /// <summary>
    /// Each holder class here is a single static field with no locking. That makes it one slot per
    /// process: a write from any thread replaces the value every reader sees, and the field holds
    /// its type's default until first assigned.
    /// </summary>
    internal sealed class ObjectHolder
    {
        internal static object Value;
    }

    internal sealed class OibHolder
    {
        internal static OIB Value;
    }

    /// <summary>
    /// Read-only here, so consumers can observe the current YMP but cannot replace it through this
    /// interface.
    /// </summary>
    internal interface IYmpSource
    {
        YMP Current { get; }
    }

    internal sealed class DpbHolder
    {
        internal static DPB Value;
    }

    internal sealed class MemoryStreamHolder
    {
        internal static MemoryStream Value;
    }

    internal sealed class TnsHolder
    {
        internal static TNS Value;
    }

    /// <summary>
    /// With no explicit values, the members take 0 through 6 in declaration order, so inserting or
    /// reordering members changes the number stored for existing ones. The Description strings are
    /// attribute metadata read through reflection and do not affect those numbers.
    /// </summary>
    public enum BackupSourceType : int
    {
        [Description("INF_TransBackup")]
        TransBackup,
        [Description("INF_BlackBerryBackup")]
        BlackBerryBackup,
        [Description("INF_iTunesBackup")]
        ITunesBackup,
        [Description("iTunesMusic")]
        ITunesMusic,
        [Description("MobileGo")]
        MobileGo,
        [Description("iCloud")]
        ICloud,
        [Description("oneDrive")]
        OneDrive,
    }

    internal sealed class RrpHolder
    {
        internal static RRP Value;
    }

    internal sealed class RapHolder
    {
        internal static RAP Value;
    }

    /// <summary>
    /// First is 0 and Second is 1, so default(PairOption) is First.
    /// </summary>
    public enum PairOption : int
    {
        First,
        Second,
    }

    internal sealed class YmpHolder
    {
        internal static YMP Value;
    }

    internal sealed class NSStringHolder
    {
        internal static NSString Value;
    }

    internal sealed class XypHolder
    {
        internal static XYP Value;
    }

    public enum TripleOption : int
    {
        First,
        Second,
        Third,
    }

    internal sealed class CepEventHandlerHolder
    {
        internal static CepEventHandler Value;
    }

    /// <summary>
    /// Step0 through Step6 map to 0 through 6, so each member's number equals its suffix.
    /// </summary>
    public enum StepKind : int
    {
        Step0,
        Step1,
        Step2,
        Step3,
        Step4,
        Step5,
        Step6,
    }

    internal sealed class NSErrorHolder
    {
        internal static NSError Value;
    }

    /// <summary>
    /// Casting an int outside 0 to 6 to PhaseKind still succeeds and gives an unnamed value.
    /// Enum.IsDefined is needed to reject such input.
    /// </summary>
    public enum PhaseKind : int
    {
        Phase0,
        Phase1,
        Phase2,
        Phase3,
        Phase4,
        Phase5,
        Phase6,
    }

    internal sealed class PgpHolder
    {
        internal static PGP Value;
    }

    internal sealed class LapHolder
    {
        internal static LAP Value;
    }

    /// <summary>
    /// Waiting is 0, so a default or zeroed TaskState reads as Waiting. Running is 1, and
    /// Completed, Failed and Cancelled are 2, 3 and 4.
    /// </summary>
    public enum TaskState : int
    {
        Waiting,
        Running,
        Completed,
        Failed,
        Cancelled,
    }

    /// <summary>
    /// StateChanged carries plain EventArgs, so a listener learns only that something changed and
    /// must read IsRunning, IsCompleted and IsCancelled to find out what.
    /// </summary>
    internal interface ITransferController
    {
        YMP Source { get; set; }
        YMP Target { get; set; }
        bool IsRunning { get; }
        bool IsCompleted { get; }
        bool IsCancelled { get; }
        event EventHandler StateChanged;
        void Stop(bool force);
        void SetDevice(YMP device, bool isSource);
        void Apply(WGN options);
        NZP CreateResult();
        void Start(HZN request, bool resume);
    }

    /// <summary>
    /// Both directions take and return string. Nothing in this contract requires Decode(Encode(x))
    /// to return x.
    /// </summary>
    public interface ITextCodec
    {
        string Encode(string text);
        string Decode(string text);
    }

    internal sealed class XjnHolder
    {
        internal static XJN Value;
    }

    internal sealed class YjpHolder
    {
        internal static YJP Value;
    }

    internal sealed class KdnHolder
    {
        internal static KDN Value;
    }

    internal sealed class WxpHolder
    {
        internal static WXP Value;
    }

    internal sealed class EventHandlerHolder
    {
        internal static EventHandler Value;
    }

    internal sealed class AypHolder
    {
        internal static AYP Value;
    }

    public static class CrashReporter
    {
        /// <summary>
        /// ExactSpelling stops the runtime from trying alternate symbol names, and Cdecl matches
        /// the C calling convention. The library loads on the first call: a missing file throws
        /// DllNotFoundException, and a missing symbol throws EntryPointNotFoundException.
        /// </summary>
        [DllImport("@executable_path/checkuplib.dylib", EntryPoint = "runCrashReporter", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Run();

        [DllImport("@executable_path/checkuplib.dylib", EntryPoint = "stopCrashReporter", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Stop();
    }

    internal sealed class WindowHolder
    {
        internal static NSWindow Value;
    }

    /// <summary>
    /// Any method taking (object, JYP) can subscribe. JypEventHandlerCast above recovers this type
    /// from an untyped object.
    /// </summary>
    public delegate void JypEventHandler(object sender, JYP e);

    public enum ViewMode : int
    {
        Mode0,
        Mode1,
        Mode2,
        Mode3,
        Mode4,
    }

    /// <summary>
    /// HasEnoughSpace takes the requirement in bytes as a long, so sizes above 2 GB fit, while
    /// UpdateProgress takes its current and total counts as int.
    /// </summary>
    public interface ITransferTask
    {
        void Start();
        bool HasEnoughSpace(long requiredBytes);
        void UpdateProgress(int current, int total);
        string Name { get; }
        bool IsSelected { get; }
        TaskState State { get; }
        bool IsFinished { get; }
        bool IsFailed { get; }
        string Message { get; set; }
        MZN Info { get; }
        bool IsCancelled { get; }
    }

    internal sealed class TwxHolder
    {
        internal static TWX Value;
    }

    internal sealed class ByteArrayHolder
    {
        internal static byte[] Value;
    }

    internal sealed class VabHolder
    {
        internal static VAB Value;
    }

    /// <summary>
    /// Its only member, Default, is 0 and therefore equals default(SingleOption).
    /// </summary>
    internal enum SingleOption : int
    {
        Default,
    }

    internal sealed class AlertHolder
    {
        internal static NSAlert Value;
    }

    internal sealed class HjpHolder
    {
        internal static HJP Value;
    }

    public enum ResultKind : int
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// Initialize receives two YMP values at once, while Device exposes a single one. Confirmed,
    /// Cancelled and Changed are plain EventHandler events.
    /// </summary>
    internal interface IDeviceSelector
    {
        ViewMode Mode { get; set; }
        string Title { get; set; }
        YMP Device { get; set; }
        event EventHandler Confirmed;
        event EventHandler Cancelled;
        event EventHandler Changed;
        void Initialize(YMP source, YMP target);
    }

    internal sealed class StreamHolder
    {
        internal static Stream Value;
    }

    /// <summary>
    /// Follows the Try pattern: it returns false instead of throwing on unparsable text, and as C#
    /// requires for out parameters, every implementation must assign result on every path. The
    /// reference DateTime is passed in alongside the text.
    /// </summary>
    public interface IDateParser
    {
        bool TryParse(DateTime reference, string text, out DateTime result);
    }

    internal sealed class StringHolder
    {
        internal static string Value;
    }

    internal sealed class EjpHolder
    {
        internal static EJP Value;
    }

    public enum CategoryKind : int
    {
        Category0,
        Category1,
        Category2,
        Category3,
        Category4,
        Category5,
        Category6,
        Category7,
    }

    /// <summary>
    /// The dictionary is keyed by object, so lookups rely on each key's Equals and GetHashCode.
    /// Dictionary does not support concurrent writes, and this slot is shared by the whole process.
    /// </summary>
    internal sealed class NapDictionaryHolder
    {
        internal static Dictionary<object, NAP> Value;
    }

    public delegate void CepEventHandler(object sender, CEP e);

    public enum DirectionKind : int
    {
        First,
        Second,
    }

    internal sealed class EmpHolder
    {
        internal static EMP Value;
    }

    internal sealed class FrpHolder
    {
        internal static FRP Value;
    }

    internal sealed class KmwHolder
    {
        internal static KMW Value;
    }

    /// <summary>
    /// Success follows Failed = -1 without a value of its own, so it becomes 0, and Code1 and Code2
    /// become 1 and 2. The three error codes are -1000, -1001 and -1002. A test of result &gt;=
    /// ResultCode.Success therefore separates every negative failure from the rest.
    /// </summary>
    public enum ResultCode : int
    {
        Error1000 = -1000,
        Error1001 = -1001,
        Error1002 = -1002,
        Failed = -1,
        Success,
        Code1,
        Code2,
    }

    internal sealed class KypHolder
    {
        internal static KYP Value;
    }

    internal sealed class LrnHolder
    {
        internal static LRN Value;
    }

    /// <summary>
    /// Every callback receives the KZP sender first, so one listener can serve several senders.
    /// Progress arrives as an int percent with a long byte count, and sizes as a pair of long
    /// current and total values.
    /// </summary>
    public interface IBackupListener
    {
        void OnStarted(KZP sender);
        void OnProgressChanged(KZP sender, int percent, long bytes);
        void OnCompleted(KZP sender);
        void OnCancelled(KZP sender);
        void OnSourceTypeChanged(KZP sender, BackupSourceType sourceType);
        void OnFailed(KZP sender);
        void OnItemsReceived(KZP sender, NSArray items);
        void OnPaused(KZP sender);
        void OnResumed(KZP sender);
        /// <summary>
        /// This overload sits beside the one-argument OnResumed, so an implementer must provide
        /// both forms.
        /// </summary>
        void OnResumed(KZP sender, bool value);
        void OnConnectionChanged(KZP sender, bool connected);
        void OnMessage(KZP sender, string title, string message);
        void OnStepChanged(KZP sender, int step, bool success, string message);
        void OnVgnReceived(KZP sender, VGN value);
        void OnOgnReceived(KZP sender, OGN value);
        void OnSizeChanged(KZP sender, long current, long total);
        void OnPgnItems(KZP sender, PGN value, NSArray items);
        void OnFinished(KZP sender, bool success);
    }
}
