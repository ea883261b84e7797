/*
 * String helpers. I(string) tests whether text survives conversion to the default encoding,
 * I(long, long) names the range bucket a value falls in, and ql lowercases text.
 */
using System;
using System.Text;

namespace A
{
    public static class OJI
    {
        public static bool I(string text)
        {
            // Characters the default encoding lacks come back as '?'. Text that already contains
            // '?' also returns true.
            string converted = Encoding.Default.GetString(Encoding.Convert(Encoding.Unicode, Encoding.Default, Encoding.Unicode.GetBytes(text)));
            return converted.IndexOf('?') >= 0;
        }

        /// <summary>
        /// value / step picks the bucket, and a step of 0 throws DivideByZeroException. For
        /// example, value 25 with step 10 gives "20", MKI.I(19721) and "29". A value of 0 gives
        /// MKI.I(945). A value of 5 with step 10 gives MKI.I(19716) + "9", while step 5 would
        /// append 5 itself, because steps below 10 are not reduced by one.
        /// </summary>
        public static string I(long value, long step)
        {
            string range = string.Empty;
            long bucket = value / step;
            if (0 == bucket)
            {
                if (0 == value)
                {
                    range = MKI.I(945);
                }
                else
                {
                    if (step < 10)
                    {
                        range = MKI.I(19716) + step.ToString();
                    }
                    else
                    {
                        range = MKI.I(19716) + (step - 1).ToString();
                    }
                }
            }
            else
            {
                long lower = bucket * step;
                range = lower.ToString() + MKI.I(19721) + ((bucket + 1) * step - 1).ToString();
            }
            return range;
        }

        public static string ql(string text)
        {
            // ToLower uses the current culture's casing rules.
            return text.ToLower();
        }
    }
}
