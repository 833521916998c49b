/*
 * Places a Windows shell link on the current user's desktop through the Windows Script Host COM
 * object. The link points at a given executable and starts in that executable's folder, and any
 * failure is only logged, never reported back to the caller.
 */
using System;
using System.IO;
using IWshRuntimeLibrary;
using helpdesk_updater.Helper;

namespace updater.Helper
{
    static class ShortCutCreator
    {
        private static readonly Logger logger = new Logger("ShortCutCreator");

        /// <summary>
        /// Erstellt einen Shortcut auf dem Desktop
        /// </summary>
        /// <param name="targetExePath">Pfad zum Ziel</param>
        /// <param name="shortcutName">Name des Shortcuts</param>
        public static void CreateShortcut(string targetExePath, string shortcutName, string description)
        {
            logger.Info("Erstelle Shortcut: Target: " + targetExePath + " ShortcutName: " + shortcutName);
            try
            {
                // The name is appended unchanged to the desktop folder, so the caller must supply
                // the full link file name, including its extension.
                var linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), shortcutName);
                WshShell shell = new WshShell();
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(linkPath);

                shortcut.TargetPath = targetExePath;
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetExePath);
                shortcut.Description = description;
                shortcut.Save();
            }
            catch (Exception ex)
            {
                logger.Error("Fehler beim Shortcut erstellen", ex);
            }
            
        }
    }
}
