/*
 * Replaces the Java runtime and the application under the per-user data folder. Each install first
 * deletes its target folder with retries, then downloads a zip, extracts it and reports progress
 * and outcome through the bar and status icon it was given. Errors are shown in a message box,
 * logged and turned into the failure icon, so the returned tasks complete normally whether or not
 * the install worked. isNewInstall uses the running executable's location to decide whether the
 * updater is outside the installed app folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Forms;
using updater.Helper;
using helpdesk_updater.Helper;

namespace updater.checkVersions
{
    public class Installer
    {
        private static readonly Logger logger = new Logger("Installer");
        string helpdeskPath;
        ProgressBar jrePBar;
        ProgressBar helpPBar;
        LoadingIndicatorHelper jreHelper;
        LoadingIndicatorHelper helpdeskHelper;

        public Installer(ProgressBar jrePBar, ProgressBar helpPBar, LoadingIndicatorHelper jreHelper, LoadingIndicatorHelper helpdeskHelper)
        {
            this.helpPBar = helpPBar;
            this.jrePBar = jrePBar;
            this.helpdeskHelper = helpdeskHelper;
            this.jreHelper = jreHelper;
            this.helpdeskPath = Config.HelpdeskBasePath;
        }

        /// <summary>
        /// Überprüft ob der Updater außerhalb des installierten Helpdesk-Ordners läuft
        /// </summary>
        /// <returns>Rückgabe ob es sich um eine Neuinstallation handelt</returns>
        public static bool isNewInstall()
        {
            var updaterDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            string helpDeskPath = Path.Combine(Config.HelpdeskBasePath, "app");
            // Without a directory there is nothing to compare, so the run counts as a new install.
            if (string.IsNullOrEmpty(updaterDirectory))
                return true;
            // Both paths are made absolute and lose any trailing separator, so the prefix test is
            // not thrown off by how either path was written.
            string givenUpdatePath = Path.GetFullPath(updaterDirectory).TrimEnd(Path.DirectorySeparatorChar);
            string registeredHDPath = Path.GetFullPath(helpDeskPath).TrimEnd(Path.DirectorySeparatorChar);
            // Example: an executable in <base>\app\bin starts with <base>\app, so this returns
            // false; one in a download folder returns true. The comparison ignores case.
            return !givenUpdatePath.StartsWith(registeredHDPath, StringComparison.OrdinalIgnoreCase);
        }

        public async Task InstallJRE(string url)
        {
            logger.Info("JRE installieren");
            jreHelper.ShowLoading();
            try
            {
                var javaPath = Path.Combine(Config.HelpdeskBasePath, "java");
                // Deletion comes first because the ZipFile.ExtractToDirectory overload used later
                // fails when a file it would write already exists.
                if ((await TryDeleteFolder(javaPath)) == false)
                {
                    throw new Exception("Der JAVA Ordner konnte nicht gelöscht werden: " + javaPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "JRE Install Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                logger.Error("Java konnte nicht gelöscht werden", ex);
                jreHelper.ShowFailure();
                return;
            }


            try
            {
                // The archive is extracted into the base folder itself, not into the java folder,
                // so the archive's own entries decide where the runtime lands.
                await install(url, Config.HelpdeskBasePath, jrePBar);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "JRE Install Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                logger.Error("Fehler bei der Java-Installation", ex);
                jreHelper.ShowFailure();
                return;

            }

            jreHelper.ShowSuccess();
        }

        public async Task InstallHelpdesk(string url)
        {
            helpdeskHelper.ShowLoading();
            try
            {
                // Wir binden das Root-Verzeichnis in einen Unterordner ein
                // um Backups zu erleichtern.
                // Es gab vorher das Problem, dass wir das Root Verzeichnis gelöscht haben
                // was z.B. auch die Logdatei löscht.
                string helpdeskPath = Path.Combine(Config.HelpdeskBasePath, "app");

                // A single catch covers both deletion and download, so any failure here ends with
                // the same message and failure icon.
                if ((await TryDeleteFolder(helpdeskPath)) == false)
                {
                    throw new Exception("Der Helpdesk Ordner konnte nicht gelöscht werden: " + helpdeskPath);
                }
                
                await install(url, helpdeskPath, helpPBar);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Helpdesk Install Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                logger.Error("Helpdesk konnte nicht gelöscht werden", ex);
                helpdeskHelper.ShowFailure();
                return;
            }
            helpdeskHelper.ShowSuccess();
        }

        private async Task install(string url, string extractTo, ProgressBar pBar)
        {
            // The target is created up front so extraction always has a destination, even right
            // after deletion removed it.
            Directory.CreateDirectory(extractTo);
            logger.Info("Url: " + url + " extractTo: " + extractTo);
            var downloader = new Downloader();
            // Each reported percentage is written straight into the bar's Value, which assumes the
            // bar's range covers 0 to 100.
            downloader.DownloadProgressed += (sender, e) =>
            {
                pBar.Value = e;
            };


            // No MD5 is passed, so the downloader skips its hash comparison; extraction then runs
            // on a pool thread to keep the form responsive.
            var downloadedZip = await downloader.download(url);
            await Task.Run(() =>
            {
                System.IO.Compression.ZipFile.ExtractToDirectory(downloadedZip, extractTo);
            });
        }


        /// <summary>
        /// Tries up to four times to remove the folder and everything in it, waiting one second
        /// after each failed try except the last. A locked folder therefore costs about three
        /// seconds of waiting before false is returned, while a folder that does not exist counts
        /// as success.
        /// </summary>
        private async Task<bool> TryDeleteFolder(string folderPath)
        {
            int attempts = 4;
            int attempt = 1;

            while (attempt <= attempts)
            {
                try
                {
                    if (Directory.Exists(folderPath))
                    {
                        Directory.Delete(folderPath, true);
                        logger.Info($"Folder deleted successfully on attempt {attempt}.");
                        return true; // Success
                    }
                    else
                    {
                        logger.Info("Folder does not exist.");
                        return true; // Folder doesn't exist, operation considered successful
                    }
                }
                catch (Exception ex)
                {
                    logger.Info($"Attempt {attempt} failed: {ex.Message}");
                    if (attempt < attempts)
                    {
                        await Task.Delay(1000); // Wait 1 second before retrying
                    }
                }
                attempt++;
            }

            logger.Info($"Failed to delete folder after {attempts} attempts.");
            return false; // Failure
        }
    }
}
