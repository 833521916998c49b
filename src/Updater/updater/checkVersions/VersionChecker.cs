/*
 * Collects the installed and published versions of a bundled Java runtime and a helpdesk
 * application so an updater can decide what to download. Local versions come from files under
 * Config.HelpdeskBasePath, and remote versions, download URLs, MD5 hashes and sizes come from one
 * JSON document fetched over HTTP. Both GetLocalVersions and FetchRemoteVersions must run before
 * the NeedsUpdate checks, because those checks return false while either side is still null.
 */
using helpdesk_updater.Helper;
using SimpleJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace updater.checkVersions
{
    public class VersionChecker
    {
        private static readonly Logger logger = new Logger("VersionChecker");

        /// <summary>
        /// Remote versions equal to these are treated as skipped; only the two-argument constructor
        /// sets them.
        /// </summary>
        private string ignoreJREVersion = "";
        private string ignoreHelpdeskVersion = "";

        public string RemoteJREVersion { get; private set; }
        public string LocalJREVersion { get; private set; }
        public string RemoteHelpdeskVersion { get; private set; }
        public string LocalHelpdeskVersion { get; private set; }

        public string HelpdeskUpdateUrl { get; private set; }
        public string JREUpdateUrl { get; private set; }

        public int HelpdeskSize { get; private set; }
        public int JRESize { get; private set; }

        public string HelpdeskHash { get; private set; }
        public string JREHash { get; private set; }

        public string RemoteUpdaterUrl { get; private set; }
        public string RemoteUpdaterHash { get; private set; }



        public VersionChecker()
        {

        }

        public VersionChecker(string ignoreJREVersion, string ignoreHelpdeskVersion)
        {
            this.ignoreJREVersion = ignoreJREVersion;
            this.ignoreHelpdeskVersion = ignoreHelpdeskVersion;
        }

        public void GetLocalVersions()
        {
            GetLocalJREVersion();
            GetLocalHelpdeskVersion();
        }

        public async Task FetchRemoteVersions()
        {
            await GetRemoteVersions().ConfigureAwait(false);
        }

        /// <summary>
        /// Fills every remote property from one request; the JSON must have "jre", "helpdesk" and
        /// "updater" objects, since the dictionary indexer throws on a missing key.
        /// </summary>
        private async Task GetRemoteVersions()
        {
            string VersionUrl = Config.obdalorURL + Config.versionSuffix;

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    logger.Info("VersionUrl: " + VersionUrl);
                    string response = await client.GetStringAsync(VersionUrl).ConfigureAwait(false);
                    
                    IDictionary<string, object> responseData = SimpleJson.SimpleJson.DeserializeObject(response) as IDictionary<string, object>;

                    dynamic jreData = responseData["jre"];
                    dynamic helpdeskData = responseData["helpdesk"];
                    dynamic updaterData = responseData["updater"];

                    RemoteJREVersion = jreData?["version"]?.ToString();
                    RemoteHelpdeskVersion = helpdeskData["version"]?.ToString();

                    HelpdeskUpdateUrl = helpdeskData?["url"]?.ToString();
                    JREUpdateUrl = jreData?["url"]?.ToString();

                    JREHash = jreData?["hash-md5"].ToString();
                    HelpdeskHash = helpdeskData?["hash-md5"].ToString();

                    JRESize = (int)jreData?["size"];
                    HelpdeskSize = (int)helpdeskData?["size"];

                    RemoteUpdaterUrl = updaterData?["url"]?.ToString();
                    RemoteUpdaterHash = updaterData?["hash-md5"]?.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("Remote Verssionen konnten nicht geladen werden", e);
                throw new Exception("Remote Verssionen konnten nicht geladen werden", e);
            }
        }

        /// <summary>
        /// Reads the first JAVA_VERSION line and keeps the text between its first and last quote,
        /// so JAVA_VERSION="17.0.2" gives a start index of 14 and a length of 6, which yields
        /// 17.0.2.
        /// </summary>
        private void GetLocalJREVersion()
        {
            string releaseFilePath = Path.Combine(Config.HelpdeskBasePath, "java", "release");

            if (!File.Exists(releaseFilePath))
            {
                LocalJREVersion = "Nicht gefunden";
                return;
            }

            string javaVersion = null;

            foreach (var line in File.ReadLines(releaseFilePath))
            {
                if (line.StartsWith("JAVA_VERSION="))
                {
                    int startIndex = line.IndexOf('"') + 1; // Find first quote and move one character to the right.
                    int endIndex = line.LastIndexOf('"'); // Find last quote.

                    // A line with no quotes makes startIndex 0, so nothing is taken and the loop
                    // still stops; LocalJREVersion then keeps its earlier value.
                    if (startIndex > 0 && endIndex > startIndex)
                    {
                        javaVersion = line.Substring(startIndex, endIndex - startIndex);
                    }
                    break;
                }
            }

            if (javaVersion != null)
            {
                LocalJREVersion = javaVersion;
            }
        }

        private void GetLocalHelpdeskVersion()
        {
            string versionFilePath = Path.Combine(Config.HelpdeskBasePath, "app", "version.dat");

            if (!File.Exists(versionFilePath))
            {
                LocalHelpdeskVersion = "Nicht Installiert";
                return;
            }

            // The first four bytes hold the version as a big-endian integer; any extra bytes are
            // ignored.
            byte[] versionData = File.ReadAllBytes(versionFilePath);
            byte[] reversedData = new byte[4];

            if (versionData.Length >= 4)
            {
                // Reversing the bytes before BitConverter reads them makes the big-endian value
                // come out right on little-endian hosts. For example, 00 00 01 2C becomes 2C 01 00
                // 00, which gives 300.
                for (int i = 0; i < 4; i++)
                {
                    reversedData[i] = versionData[3 - i];
                }

                int intValue = BitConverter.ToInt32(reversedData, 0);
                LocalHelpdeskVersion = intValue.ToString();
            }
            else
            {
                throw new Exception("version.dat doesnt contain version data");
            }
        }

        /// <summary>
        /// Uses string inequality rather than ordering, so a remote version older than the local
        /// one still counts as an update. A local "Nicht gefunden" also differs from any remote
        /// version, so it reports an update too.
        /// </summary>
        public bool JreNeedsUpdate()
        {
            if (LocalJREVersion == null || RemoteJREVersion == null || RemoteJREVersion == ignoreJREVersion)
                return false;

            return LocalJREVersion != RemoteJREVersion;
        }

        /// <summary>
        /// Same rule as the JRE check, so a local "Nicht Installiert" differs from any remote
        /// version and reports an update unless that version is ignored.
        /// </summary>
        public bool HelpdeskNeedsUpdate()
        {
            if (LocalHelpdeskVersion == null || RemoteHelpdeskVersion == null || RemoteHelpdeskVersion == ignoreHelpdeskVersion)
                return false;

            return LocalHelpdeskVersion != RemoteHelpdeskVersion;
        }
    }
}
