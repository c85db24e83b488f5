namespace ralvoria.Libraries
{
    /// <summary>
    /// Public static fields, so any code can reassign them, and the getters return the current
    /// value.
    /// </summary>
    class MobileConfig

    {
        /// <summary>
        /// The web service's root address: the setting RALVORIA_SERVER when it is set, else the
        /// school's server. Declared first, as the addresses below are built from it.
        /// </summary>
        static readonly string ServerRoot = System.Environment.GetEnvironmentVariable("RALVORIA_SERVER")?.TrimEnd('/') ?? "https://203.0.113.10";

        /// <summary>
        /// AppLink and GeneralLink start with the same value. Every address ends with a slash.
        /// </summary>
        public static string AppLink = ServerRoot + "/MOBILE/";
        public static string PhotoLink = ServerRoot + "/SCHOOL/Admissions/studentimages/";
        public static string GeneralLink = ServerRoot + "/MOBILE/";
        public static string AppName = "Example Academy";

        public static string GetWebAddress()
        {
            return AppLink;
        }
        public static string GetPhotoAddress()
        {
            return PhotoLink;
        }
    }
}
