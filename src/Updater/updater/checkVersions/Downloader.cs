using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using helpdesk_updater.Helper;

namespace updater.checkVersions
{
    public class Downloader
    {
        public event EventHandler<int> DownloadProgressed;

        private static readonly Logger logger = new Logger("Downloader");

        public Downloader()
        {
        }

        /// <summary>
        /// Lädt die Datei von der speziefizierten url herunter und gibt den Pfad zur Datei im Usertemp Folder zurück
        /// </summary>
        /// <param name="url">Die Adresse auf der die Datei liegt</param>
        /// <returns>Den Pfad zur Datei im Usertemp Folder</returns>
        public async Task<string> download(string url, string md5 = null)
        {
            // The file name is everything after the last '/'. For example, ".../jre.zip" gives
            // "jre.zip" in the user temp folder, and an earlier file of that name there is
            // overwritten.
            string fileName = url.Substring(url.LastIndexOf('/') + 1);
            string tempFile = Path.Combine(
                Path.GetTempPath(),
                fileName);

            //Workaround, um "The request was aborted. Could not create SSL/TLS secure channel" Fehler zu umgehen.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += downloadChanged;
                // After this await, the rest of the method, including the hash check, may run on a
                // thread-pool thread.
                await client.DownloadFileTaskAsync(new Uri(url), tempFile)
                    .ConfigureAwait(false);
            }
            
            // Without an md5 argument, the file is returned unchecked.
            if(md5 != null)
            {
                // Dateiprüfung
                using (var md5Inst = MD5.Create())
                {
                    using (var stream = File.OpenRead(tempFile))
                    {
                        // Produces 32 lowercase hex characters without dashes. The md5 argument
                        // must match exactly, so an uppercase value fails the check.
                        var localMD5 = BitConverter.ToString(
                            md5Inst.ComputeHash(stream)
                                ).Replace("-", "").ToLower();

                        if (localMD5 != md5)
                        {
                            logger.Error("Hash stimmt nicht überein. MD5: " + md5 + " LokaleDatei: " + localMD5);
                            throw new Exception("MD5 Hash stimmt nicht überein");
                        }
                    }
                }
            }

            return tempFile;
        }

        
                
        private void downloadChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Forwards only the percentage, 0 to 100.
            DownloadProgressed?.Invoke(sender, e.ProgressPercentage);
        }
    }
}
