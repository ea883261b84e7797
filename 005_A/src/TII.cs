namespace A
{
    /// <summary>
    /// This enum is used to describe which phone data type.
    /// It mainly use in application page.
    /// </summary>
    public enum TII
    {
        /// <summary>
        /// The application
        /// </summary>
        I = 0,
        /// <summary>
        /// The contact
        /// </summary>
        Z = 1,
        /// <summary>
        /// The calendar
        /// </summary>
        AB = 2,
        /// <summary>
        /// The call log
        /// </summary>
        BB=3,
        /// <summary>
        /// The bookmark
        /// </summary>
        CB=4,
        /// <summary>
        /// Sits between 4 and 6. Code that loops over the range expects it to be present.
        /// </summary>
        DB=5,
        /// <summary>
        /// The ringtone
        /// </summary>
        EB=6
    }
}
