/*
 * Keeps one retained WIE handler in static fields and forwards category and message pairs to it.
 * I(handler) retains and stores the handler, and I() releases it. Z, AB and BB pass their calls
 * through to the handler's I, AB and Z only while it is held.
 */
using MonoMac.Foundation;

namespace A
{
    public class CJI
    {
        static WIE instance;
        static bool isRetained;

        private CJI() 
        {
        }

        /// <summary>
        /// A null handler changes nothing, so any handler already held stays in place.
        /// </summary>
        public static void I(WIE handler)
        {
            if (null != handler)
            {
                instance = (WIE)handler.Retain();
                isRetained = true;
            }
        }

        /// <summary>
        /// Release happens only when a handler is held. The flag is cleared either way, so a second
        /// call does nothing.
        /// </summary>
        public static void I()
        {
            if (isRetained)
            {
                instance.Release();
                instance = null;
            }
            isRetained = false;
        }

        static bool IsAvailable()
        {
            return isRetained && (instance != null);
        }

        public static void Z(string category, string message)
        {
            if (IsAvailable())
            {
                instance.I(category, message);
            }
        }

        public static void AB(string category, string message)
        {
            if (IsAvailable())
            {
                instance.AB(category, message);
            }
        }

        /// <summary>
        /// BB forwards to the handler's Z, not to a method named BB.
        /// </summary>
        public static void BB(string category, string message)
        {
            if (IsAvailable())
            {
                instance.Z(category, message);
            }
        }
    }
}
