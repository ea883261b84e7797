/*
 * Static holder for one KJI. Both lookups pass key to it and return null until I(KJI) has stored a
 * non-null instance.
 */
namespace A
{
    public static class LJI
    {
        private static KJI InstanceLoginInfo;

        static LJI()
        {
        }

        public static void I(KJI loginInfo)
        {
            // A later call replaces the stored instance, and passing null makes both lookups
            // return null again.
            InstanceLoginInfo = loginInfo;
        }

        public static string I(string key)
        {
            if (InstanceLoginInfo != null)
            {
                return InstanceLoginInfo.I(key);
            }
            return null;
        }

        public static string Z(string key)
        {
            if (InstanceLoginInfo != null)
            {
                return InstanceLoginInfo.Z(key);
            }
            return null;
        }
    }
}
