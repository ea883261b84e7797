namespace A
{
    /// <summary>
    /// Output Types
    /// </summary>
    public enum TJI
    {
        /// <summary>
        /// none
        /// </summary>
        I,
        /// <summary>
        /// Contact path
        /// </summary>
        Z,
        /// <summary>
        /// Other path
        /// </summary>
        AB
    }
}
