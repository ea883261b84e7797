namespace A
{
    /// <summary>
    /// Values run in order from 0 with no gaps. Reordering them changes any stored numeric values.
    /// </summary>
    public enum MHI
    {
        /// <summary>
        /// The none
        /// </summary>
        I,
        /// <summary>
        /// The contacts
        /// </summary>
        Z,
        /// <summary>
        /// The calendars
        /// </summary>
        AB,
        /// <summary>
        /// The messages
        /// </summary>
        BB,
        /// <summary>
        /// The call logs
        /// </summary>
        CB,
        /// <summary>
        /// The bookmarks
        /// </summary>
        DB,
        /// <summary>
        /// The photos
        /// </summary>
        EB
    }
}
