namespace A
{
    internal interface HGI
    {
        /// <summary>
        /// Gets or sets the device
        /// </summary>
        IGI AB
        {
            get; set;
        }
        /// <summary>
        /// Gets or sets the name
        /// </summary>
        string Z
        {
            get; set;
        }
        /// <summary>
        /// Gets or sets the dev
        /// </summary>
        CBI BB
        {
            get; set;
        }
        /// <summary>
        /// Occurs when [on android connection finish].
        /// </summary>
        event System.EventHandler CB;
        /// <summary>
        /// Occurs when [on android connection error].
        /// </summary>
        event System.EventHandler DB;
        /// <summary>
        /// Occurs when [on andoird data load done].
        /// </summary>
        event System.EventHandler EB;
        /// <summary>
        /// Starts the android connection.
        /// </summary>
        /// <param name="ios_dev">The ios dev.</param>
        /// <param name="android_dev">The android dev.</param>
        void I(CBI I, CBI Z);
    }
}
