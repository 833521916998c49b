// Stand-in für die COM-Bibliothek des Windows Script Host (IWshRuntimeLibrary), die hier fehlt.
// Save() schreibt die Verknüpfung als Textdatei mit Ziel, Arbeitsverzeichnis und Beschreibung an den Link-Pfad.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(pathLink);
        }

        private class Shortcut : IWshShortcut
        {
            private readonly string pathLink;

            public Shortcut(string pathLink)
            {
                this.pathLink = pathLink;
            }

            public string TargetPath { get; set; }
            public string WorkingDirectory { get; set; }
            public string Description { get; set; }

            public void Save()
            {
                // Writes text lines; the real WSH shortcut saves a binary .lnk.
                File.WriteAllLines(pathLink, new[] { "TargetPath=" + TargetPath, "WorkingDirectory=" + WorkingDirectory, "Description=" + Description });
            }
        }
    }
}
