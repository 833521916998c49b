/*
 * Static settings: the server address, taken from OBDALOR_URL when set, and the per-user data
 * folder under roaming application data.
 */
using System;
using System.IO;

namespace updater.checkVersions
{
    public class Config
    {
        static string helpdeskFolderName = "Helpdesk";
        public static string obdalorURL = Environment.GetEnvironmentVariable("OBDALOR_URL") ?? "https://helpdesk.obdalor.example";

        public static string versionSuffix = "/versions.json";

        /// <summary>
        /// Static fields initialise in textual order, so helpdeskFolderName must stay declared
        /// above this line.
        /// </summary>
        public static string HelpdeskBasePath = buildObdalorPath();

        private static string buildObdalorPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Obdalor", helpdeskFolderName);
        }
    }
}
