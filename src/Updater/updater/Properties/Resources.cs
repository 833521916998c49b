using System.Drawing;

namespace helpdesk_updater.Properties
{
    /// <summary>
    /// Statusbilder, die als Ressourcen in die exe eingebettet sind, damit der Updater allein lauffähig bleibt
    /// </summary>
    internal static class Resources
    {
        internal static Image loading_gif => Load("loading.gif");

        internal static Image checkmark => Load("checkmark.png");

        internal static Image delete => Load("delete.png");

        /// <summary>
        /// Each access reads the embedded resource again and returns a new Image; names are
        /// namespace plus file name.
        /// </summary>
        private static Image Load(string name)
        {
            return Image.FromStream(typeof(Resources).Assembly.GetManifestResourceStream("helpdesk_updater.Resources." + name));
        }
    }
}
