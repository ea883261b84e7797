namespace A
{
    /// <summary>
    /// Values are implicit, from 0 to 7. Adding a member anywhere but the end shifts every value
    /// after it.
    /// </summary>
    public enum MII
    {
        /// <summary>
        /// The none
        /// </summary>
        I,
        /// <summary>
        /// The phone contact
        /// </summary>
        Z,
        /// <summary>
        /// The phone calendar
        /// </summary>
        AB,
        /// <summary>
        /// The message
        /// </summary>
        BB,
        /// <summary>
        /// The call log
        /// </summary>
        CB,
        /// <summary>
        /// The ringtone
        /// </summary>
        DB,
        /// <summary>
        /// The note
        /// </summary>
        EB,
        /// <summary>
        /// The bookmark
        /// </summary>
        FB
    }
}
