namespace EvraBex
{
    public static class Constants
    {
        /// <summary>
        /// Address of the school's API, ending with '/'; the host sets it at start.
        /// </summary>
        public static string BaseApiAddress { get; set; } = "http://localhost:5080/";

        public const string VersionApp = "1.0";
    }
}
