namespace A
{
    /// <summary>
    /// GA Tracker names
    /// </summary>
    public class HKI
    {
        /// <summary>
        /// The transfer type
        /// </summary>
        public const string I = "Transfer_Type";
        /// <summary>
        /// The transfer rate
        /// </summary>
        public const string Z = "Transfer_Rate";
        /// <summary>
        /// The phone to phone
        /// </summary>
        public const string AB = "Phone_To_Phone";
        /// <summary>
        /// The transfer success
        /// </summary>
        public const string BB = "Transfer_Success";


        /// <summary>
        /// The message
        /// </summary>
        public const string CB = "Message";
        /// <summary>
        /// The contacts
        /// </summary>
        public const string DB = "Contacts";
        /// <summary>
        /// The photos
        /// </summary>
        public const string EB = "Photos";
        /// <summary>
        /// The videos
        /// </summary>
        public const string FB = "Videos";
        /// <summary>
        /// The music
        /// </summary>
        public const string GB = "Music";
        /// <summary>
        /// The application
        /// </summary>
        public const string HB = "App";
        /// <summary>
        /// The calendar
        /// </summary>
        public const string IB = "Calendar";
        /// <summary>
        /// The call log
        /// </summary>
        public const string JB = "Call log";
        /// <summary>
        /// The suceess
        /// </summary>
        public const string KB = "Suceess";
        /// <summary>
        /// The part
        /// </summary>
        public const string LB = "Part";
        /// <summary>
        /// The failed
        /// </summary>
        public const string MB = "Failed";
        /// <summary>
        /// The cancel
        /// </summary>
        public const string NB = "Cancel";
    }
}
