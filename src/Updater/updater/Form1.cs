/*
 * A window that updates when it is shown and then closes. It reads the local versions, fetches the
 * remote ones and shows both in the labels, installs the JRE and then the Helpdesk where the
 * version checker asks for it, and puts a fresh updater download back into app after a Helpdesk
 * install. On a new install it places a desktop shortcut to that copy, and unless onlyUpdate is
 * set it starts the Helpdesk with javaw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using updater.checkVersions;
using updater.Helper;
using helpdesk_updater.Helper;

namespace updater
{
    public partial class Form1 : Form
    {
        private static readonly Logger logger = new Logger("Form1");

        /// <summary>
        /// Die Argumente, mit denen der Helpdesk gestartet wird
        /// </summary>
        public static string JavaArgs = "";

        private readonly bool onlyUpdate;

        public Form1(bool onlyUpdate)
        {
            InitializeComponent();
            this.onlyUpdate = onlyUpdate;
        }

        /// <summary>
        /// Close follows only after the whole update run has finished.
        /// </summary>
        private async void Form1_Shown(object sender, EventArgs e)
        {
            await UpdateAndStart();
            Close();
        }

        /// <summary>
        /// Prüft die Versionen, installiert was sich geändert hat und startet den Helpdesk (außer mit --update)
        /// </summary>
        private async Task UpdateAndStart()
        {
            var versionChecker = new VersionChecker();
            var installer = new Installer(jreProgressBar, helpdeskProgressBar, new LoadingIndicatorHelper(jrePictureBox), new LoadingIndicatorHelper(helpdeskPictureBox));
            string appPath = Path.Combine(Config.HelpdeskBasePath, "app");
            string updaterPath = Path.Combine(appPath, Path.GetFileName(Application.ExecutablePath));

            versionChecker.GetLocalVersions();
            try
            {
                // A failed fetch is shown to the user, but the remaining steps still run with
                // whatever versions the checker holds.
                await versionChecker.FetchRemoteVersions();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            jreVersionLabel.Text = "Java: " + versionChecker.LocalJREVersion + " / Server: " + versionChecker.RemoteJREVersion;
            helpdeskVersionLabel.Text = "Helpdesk: " + versionChecker.LocalHelpdeskVersion + " / Server: " + versionChecker.RemoteHelpdeskVersion;

            if (versionChecker.JreNeedsUpdate())
            {
                await installer.InstallJRE(versionChecker.JREUpdateUrl);
            }

            if (versionChecker.HelpdeskNeedsUpdate())
            {
                await installer.InstallHelpdesk(versionChecker.HelpdeskUpdateUrl);
                // Die Helpdesk-Installation leert app/, deshalb den Updater wieder hineinlegen
                try
                {
                    // The download is checked against the MD5 from versions.json before it is
                    // copied.
                    string downloadedUpdater = await new Downloader().download(versionChecker.RemoteUpdaterUrl, versionChecker.RemoteUpdaterHash);
                    Directory.CreateDirectory(appPath);
                    File.Copy(downloadedUpdater, updaterPath, true);
                }
                catch (Exception ex)
                {
                    // A failure here is only logged and does not stop the shortcut or the Helpdesk
                    // start.
                    logger.Error("Updater konnte nicht nach app kopiert werden", ex);
                }
            }

            if (Installer.isNewInstall())
            {
                // The shortcut points at the copy inside app, so later launches run the updater
                // again before the Helpdesk.
                ShortCutCreator.CreateShortcut(updaterPath, "Helpdesk.lnk", "Obdalor Helpdesk starten");
            }

            if (!onlyUpdate)
            {
                StartHelpdesk();
            }
        }

        private void StartHelpdesk()
        {
            string javaw = Path.Combine(Config.HelpdeskBasePath, "java", "bin", "javaw.exe");
            logger.Info("Starte Helpdesk: " + javaw + " -jar helpdesk.jar " + JavaArgs);
            try
            {
                // With UseShellExecute false, WorkingDirectory becomes javaw's current directory,
                // so the relative helpdesk.jar is resolved inside app.
                Process.Start(new ProcessStartInfo(javaw, "-jar helpdesk.jar " + JavaArgs)
                {
                    WorkingDirectory = Path.Combine(Config.HelpdeskBasePath, "app"),
                    UseShellExecute = false
                });
            }
            catch (Exception ex)
            {
                logger.Error("Helpdesk konnte nicht gestartet werden", ex);
                MessageBox.Show(ex.Message, "Helpdesk Start Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
