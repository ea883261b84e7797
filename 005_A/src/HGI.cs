namespace A
{
    internal interface HGI
    {
        /// <summary>
        /// Gets or sets the connection status
        /// </summary>
        IGI Status
        {
            get; set;
        }
        /// <summary>
        /// Gets or sets the title
        /// </summary>
        string Title
        {
            get; set;
        }
        /// <summary>
        /// Gets or sets the device
        /// </summary>
        CBI Device
        {
            get; set;
        }
        /// <summary>
        /// Occurs when the device changes.
        /// </summary>
        event System.EventHandler DeviceChanged;
        /// <summary>
        /// Occurs when the device is connected.
        /// </summary>
        event System.EventHandler Connected;
        /// <summary>
        /// Occurs when the device is disconnected.
        /// </summary>
        event System.EventHandler Disconnected;
        /// <summary>
        /// Picks a connected device other than the two given.
        /// </summary>
        /// <param name="I">A device not to pick.</param>
        /// <param name="Z">Another device not to pick.</param>
        void SelectDevice(CBI I, CBI Z);
    }
}
