#pragma warning disable 109

namespace A {
    using System;

    using MonoMac.Foundation;

    using WMM.Device;

    public class TransPreferences : GMK
    {
        /// <summary>
        /// Holds the first TransPreferences constructed; later constructions leave it unchanged.
        /// </summary>
        public static TransPreferences Instance;

        private TransPreferences.ConnectionStatsSettings connectionStats;

        private TransPreferences.TipsSettings tips;

        /// <summary>
        /// The base is built first, then the general section is assigned to base.I so Preferences
        /// can return it; the other two sections get this instance as their owner.
        /// </summary>
        public TransPreferences(string name, TUD deviceTypes, int productId, string version, string language)
            : base(name, productId, version, language)
        {
            if (Instance == null) Instance = this;
            base.I = new TransPreferences.GeneralSettings(this, productId, version, language);
            connectionStats = new TransPreferences.ConnectionStatsSettings(this);
            tips = new TransPreferences.TipsSettings(this);
        }

        public TransPreferences(string name)
            : this(name, TUD.All, 818, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Valid because the constructor stores a GeneralSettings in base.I; any other object there
        /// would make this cast throw.
        /// </summary>
        public TransPreferences.GeneralSettings Preferences => (TransPreferences.GeneralSettings) base.I;

        public TransPreferences.ConnectionStatsSettings ConnectionStats => connectionStats;

        public TransPreferences.TipsSettings Tips => tips;

        public class GeneralSettings : GMK.YLK
        {
            public GeneralSettings(TransPreferences owner, int productId, string version, string language) : base(owner, productId, version, language)
            {
            }

            private const string CloseOptionKey = "CloseOption";

            private const string CloseAskKey = "CloseAsk";

            private const string CloseOptionSavedKey = "CloseOptionSaved";

            private const string FirstStartTimeKey = "FirstStartTime";

            private const string LastStartTimeKey = "LastStartTime";

            private const string RunTimeCountKey = "RunTimeCount";

            private const string FirstLaunchKey = "FirstLaunch";

            private const string SmartCopyToiTunesShowedKey = "SmartCopyToiTunesShowed";

            private const string MaskShownKey = "MaskShown";

            private const string GivenFamilyNameStyleKey = "GivenFamilyNameStyle";

            private const string DeviceInfoDataKey = "deviceinfodata";

            private const string BusinessLimitDeviceEmailKey = "BusinesslimitDeviceEmail";

            private const string BusinessLimitDeviceNumKey = "BusinesslimitDeviceNum";

            /// <summary>
            /// Captured when the section is created; FirstStartTime and LastStartTime return it
            /// until a value is stored, and DaysSinceLastBackupIOS measures from it.
            /// </summary>
            private DateTime startTime = DateTime.Now;

            public string Email {
                get { return base.Read("Email", string.Empty); }
                set { base.Write("Email", value); }
            }

            public string Num {
                get { return base.Read("Num", string.Empty); }
                set { base.Write("Num", value); }
            }

            public string AppCode {
                get { return base.Read("AppCode", string.Empty); }
                set { base.Write("AppCode", value); }
            }

            public bool IsRegistered {
                // The key is spelled "IsRegisted"; values saved earlier are found only under that
                // exact string, so changing it would reset the flag to false.
                get { return base.Z("IsRegisted", false); }
                set { base.Write("IsRegisted", value); }
            }

            public bool InsertDbConsumerId {
                get { return ((MMK) base.I).AB(base.DB, "InsertdbConsumerID", true); }
                set { ((MMK) base.I).Z(base.DB, "InsertdbConsumerID", value); }
            }

            public int TransferMode {
                // Defaults to 1 when no value is stored.
                get { return base.AB("TransferMode", 1); }
                set { base.Write("TransferMode", value); }
            }

            public bool OpenCopyMusic {
                get { return ((MMK) base.I).AB(base.DB, "openCopyMusic", false); }
                set { ((MMK) base.I).Z(base.DB, "openCopyMusic", value); }
            }

            public bool IsNetworkAvailable {
                get { return ((MMK) base.I).AB(base.DB, "isNetWorkAvailable", true); }
                set { ((MMK) base.I).Z(base.DB, "isNetWorkAvailable", value); }
            }

            public DateTime LastBackupIOSTime {
                get { return ((MMK) base.I).EB(base.DB, "lastBackupIOSTime", DateTime.MinValue); }
                set {
                    // Written only while IsNetworkAvailable is true, as text with millisecond
                    // precision; otherwise the assignment is dropped and the getter keeps
                    // returning the stored value or DateTime.MinValue.
                    if (IsNetworkAvailable) ((MMK) base.I).AB(base.DB, "lastBackupIOSTime", value.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                }
            }

            public DateTime LastBackupTime {
                // When nothing is stored the getter returns the current time, so two reads can
                // differ until a value is written.
                get { return ((MMK) base.I).EB(base.DB, "lastbackuptime", DateTime.Now); }
                set { ((MMK) base.I).Z(base.DB, "lastbackuptime", value); }
            }

            public DateTime StartTime {
                get { return startTime; }
            }

            public int DaysSinceLastBackupIOS {
                // Passes StartTime and LastBackupIOSTime to ALI.I and returns the Days of its
                // result; with no backup stored, LastBackupIOSTime is DateTime.MinValue.
                get { return ALI.I(StartTime, LastBackupIOSTime).Days; }
            }

            public int UpdatePromoCount {
                get { return ((MMK) base.I).BB(base.DB, "updatepromocount", 1); }
                set { ((MMK) base.I).Z(base.DB, "updatepromocount", value); }
            }

            public DateTime FirstStartTime {
                get { return ((MMK) base.I).EB(base.DB, FirstStartTimeKey, StartTime); }
                set { ((MMK) base.I).Z(base.DB, FirstStartTimeKey, value); }
            }

            public DateTime LastStartTime {
                get { return ((MMK) base.I).EB(base.DB, LastStartTimeKey, StartTime); }
                set { ((MMK) base.I).Z(base.DB, LastStartTimeKey, value); }
            }

            public int RunTimeCount {
                get { return base.AB(RunTimeCountKey, 0); }
                set { base.Write(RunTimeCountKey, value); }
            }

            public bool FirstLaunch {
                // Defaults to true, so a fresh store reports a first launch until false is
                // written.
                get { return base.Z(FirstLaunchKey, true); }
                set { base.Write(FirstLaunchKey, value); }
            }

            /// <summary>
            /// The devices used so far (see GJI), the e-mail and the device count of a business
            /// licence.
            /// </summary>
            public string DeviceInfoData {
                get { return base.Read(DeviceInfoDataKey, null); }
                set { base.Write(DeviceInfoDataKey, value); }
            }

            public string BusinessLimitDeviceEmail {
                // Null rather than empty when unset, as with DeviceInfoData and
                // BusinessLimitDeviceNum.
                get { return base.Read(BusinessLimitDeviceEmailKey, null); }
                set { base.Write(BusinessLimitDeviceEmailKey, value); }
            }

            public string BusinessLimitDeviceNum {
                get { return base.Read(BusinessLimitDeviceNumKey, null); }
                set { base.Write(BusinessLimitDeviceNumKey, value); }
            }
        }

        public class ConnectionStatsSettings : GMK.XLK
        {
            /// <summary>
            /// Values live under the "ConnectionStats" name passed to the base.
            /// </summary>
            public ConnectionStatsSettings(TransPreferences owner) : base(owner, "ConnectionStats")
            {
            }

            private string lastPingedTimeKey = "LastPingedTime";

            public DateTime LastPingedTime {
                // Stored as formatted text and read back through BB; defaults to the current time
                // when absent.
                get { return base.BB(lastPingedTimeKey, DateTime.Now); }
                set { base.Write(lastPingedTimeKey, value.ToString("yyyy-MM-dd HH:mm:ss.fff")); }
            }

            /// <summary>
            /// Marks the pair as pinged in the from-to direction only; WasPinged checks both
            /// directions.
            /// </summary>
            public void SetPinged(string from, string to) => base.Write(ILI.I(from, "pinger", to), true);

            public bool WasPinged(string from, string to)
            {
                // Either order counts: after SetPinged("a", "b"), WasPinged("b", "a") finds on its
                // second test the key built from a, "pinger" and b.
                return base.Z(ILI.I(from, "pinger", to), false) || base.Z(ILI.I(to, "pinger", from), false);
            }
        }

        public class TipsSettings : GMK.XLK
        {
            /// <summary>
            /// Values live under the "Tips" name passed to the base.
            /// </summary>
            public TipsSettings(TransPreferences owner) : base(owner, "Tips")
            {
            }

            private const string RestoreiTunesDateKey = "RestoreiTunesDate";

            private const string RestoreiTunesMusicDateKey = "RestoreiTunesMusicDate";

            public DateTime RestoreiTunesDate {
                // Defaults to a fixed early date when nothing is stored, so any real restore date
                // compares later.
                get { return ((MMK) base.I).EB(base.DB, RestoreiTunesDateKey, new DateTime(1971, 1, 1)); }
                set { ((MMK) base.I).Z(base.DB, RestoreiTunesDateKey, DateTime.Now); }
            }

            public DateTime RestoreiTunesMusicDate {
                get { return ((MMK) base.I).EB(base.DB, RestoreiTunesMusicDateKey, new DateTime(1971, 1, 1)); }
                set { ((MMK) base.I).Z(base.DB, RestoreiTunesMusicDateKey, DateTime.Now); }
            }
        }
    }
}
