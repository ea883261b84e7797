/*
 * Logging sink: its one method, I, takes a message and does nothing with it.
 */
namespace A
{
    public static class BJI
    {
        public static void I(string message)
        {
        }
    }
}
