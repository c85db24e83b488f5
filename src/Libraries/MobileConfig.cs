namespace ralvoria.Libraries
{
    /// <summary>
    /// Public static fields, so any code can reassign them, and the getters return the current
    /// value.
    /// </summary>
    class MobileConfig

    {
        /// <summary>
        /// ApplInk and GeneralLink start with the same value. Every address ends with a slash.
        /// </summary>
        public static string ApplInk = "https://203.0.113.10/MOBILE/";
        public static string PhotolInk = "https://203.0.113.10/SCHOOL/Admissions/studentimages/";
        public static string GeneralLink = "https://203.0.113.10/MOBILE/";
        public static string AppName = "Example Academy";

        public static string GetWebAddress()
        {
            return ApplInk;
        }
        public static string GetPhotoAddress()
        {
            return PhotolInk;
        }
    }
}
