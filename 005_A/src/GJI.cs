using System;
using System.Text;
using MonoMac.Foundation;

namespace A
{
    public class GJI
    {
        public GJI()
        {
        }

        static int defaultCount = 5;
        static string accountInfoSection = MKI.I(19497);
        static string accountKey = MKI.I(19524);
        static string applePasswordKey = MKI.I(19551);
        static string passwordKey = MKI.I(19574);

        public static string I()
        {
            string account = string.Empty;

            var encoded = TransPreferences.Instance.Preferences.BusinessLimitDeviceEmail;

            // Decoding is attempted only when the value is non-null and HLI.I(encoded,
            // string.Empty) holds. Otherwise string.Empty is returned.
            if ((encoded != null) && (HLI.I(encoded, string.Empty)))
            {
                account = Encoding.BigEndianUnicode.GetString(Convert.FromBase64String(encoded));
            }
            
            return account;
        }

        public static string Z()
        {
            string password = string.Empty;

            var encoded = TransPreferences.Instance.Preferences.DeviceInfoData;

            if ((encoded != null) && (HLI.I(encoded, string.Empty)))
            {
                try
                {
                    password = Encoding.BigEndianUnicode.GetString(Convert.FromBase64String(encoded));
                }
                catch (Exception)
                {
                    
                }
            }

            return password;
        }

        public static void I(string password)
        {
            // For example, "ab" gives the bytes 00 61 00 62, which are stored as "AGEAYg==". Z
            // reverses this step.
            TransPreferences.Instance.Preferences.DeviceInfoData = Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(password));
        }

        public static bool qj()
        {
            return false;
        }
    }
}
