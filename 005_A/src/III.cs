namespace A
{
    public enum III
    {
        /// <summary>
        /// The none
        /// </summary>
        I,
        /// <summary>
        /// The restore
        /// </summary>
        Z,
        /// <summary>
        /// The information
        /// </summary>
        AB
    }
}
