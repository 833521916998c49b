/*
 * Starts the updater. It prepares the data folder and a size-capped trace log, lets only one
 * instance run per user session, strips the updater's own switch from the command line and passes
 * the remaining arguments to the main form as Java arguments. The static onlyUpdate flag is only
 * set by parseArgs, so it must be read after that call, as Main does when it builds Form1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using helpdesk_updater.Helper;

namespace updater
{
    static class Program
    {
        private static Logger logger;
        private static bool onlyUpdate;

        [STAThread]
        static void Main(string[] args)
        {
            Directory.CreateDirectory(checkVersions.Config.HelpdeskBasePath);
            string logFilePath = Path.Combine(checkVersions.Config.HelpdeskBasePath, "helpdesk_updater.log");

            // The log rotates at 5 * 1024 * 1024 = 5,242,880 bytes and keeps one previous log as
            // .old; the older backup is deleted first because File.Move fails when the target
            // already exists.
            if (File.Exists(logFilePath) && new FileInfo(logFilePath).Length > 5 * 1024 * 1024)
            {
                string backup = logFilePath + ".old";

                if (File.Exists(backup))
                {
                    File.Delete(backup);
                }

                File.Move(logFilePath, backup);
            }

            TextWriterTraceListener tw = new TextWriterTraceListener(logFilePath);
            // Clearing the listeners removes the default one, so trace output goes only to the log
            // file; AutoFlush writes each entry out immediately.
            Trace.Listeners.Clear();
            Trace.Listeners.Add(tw);
            Trace.AutoFlush = true;

            logger = new Logger("Helpdesk_Updater");

            logger.Info("Getsartet mit: " + String.Join(" ", args));

            // The Local\ prefix scopes the mutex to the current session, and the user name in it
            // lets other users run their own copy.
            string appName = "Local\\HelpdeskUpdater_" + Environment.UserName;
            using (Mutex mutex = new Mutex(true, appName, out bool createdNew))
            {
                if (!createdNew)
                {
                    MessageBox.Show("Updater läuft bereits", "Updater", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                string[] javaArgs = parseArgs(args);
                Form1.JavaArgs = String.Join(" ", javaArgs);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1(onlyUpdate));
            }
        }

        /// <summary>
        /// extrahiert die Argumente
        /// </summary>
        /// <param name="args"></param>
        /// <returns>Alle gefundenen Java Parameter</returns>
        private static string[] parseArgs(string[] args)
        {
            // Example: {"--update", "-Xmx512m"} sets onlyUpdate and returns {"-Xmx512m"}. Remove
            // drops one match per hit, so a repeated switch is removed every time.
            List<string> javaArgs = new List<string>();
            javaArgs.AddRange(args);
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--update")
                {
                    onlyUpdate = true;
                    javaArgs.Remove(args[i]);
                }
            }
            return javaArgs.ToArray();
        }
    }
}
