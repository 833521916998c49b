using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace updater.Helper
{
    /// <summary>
    /// Shows one of three status images in a single PictureBox. Every member touches the control
    /// directly, so callers must be on the control's UI thread.
    /// </summary>
    public class LoadingIndicatorHelper
    {
        private readonly PictureBox _pictureBox;
        private readonly System.Drawing.Image _spinnerImage;
        private readonly System.Drawing.Image _successImage;
        private readonly System.Drawing.Image _failureImage;

        /// <summary>
        /// Helfer-Klasse zur Darstellung verschiedener Statusbilder (Spinner, Haken, X) in einer PictureBox.
        /// </summary>
        /// <param name="pictureBox">Die PictureBox, in der der Status angezeigt werden soll.</param>
        public LoadingIndicatorHelper(PictureBox pictureBox)
        {
            // Fails here rather than on the first Show or Hide call.
            _pictureBox = pictureBox ?? throw new ArgumentNullException(nameof(pictureBox));

            _spinnerImage = helpdesk_updater.Properties.Resources.loading_gif;
            _successImage = helpdesk_updater.Properties.Resources.checkmark;
            _failureImage = helpdesk_updater.Properties.Resources.delete;

            // Zoom scales each image to fit the box and keeps its aspect ratio.
            _pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            // Stays hidden until one of the Show methods is called.
            _pictureBox.Visible = false;
        }

        /// <summary>
        /// Zeigt den Ladeindikator (Spinner) an.
        /// </summary>
        public void ShowLoading()
        {
            _pictureBox.Image = _spinnerImage;
            _pictureBox.Visible = true;
        }

        /// <summary>
        /// Zeigt das Success-Symbol (grüner Haken).
        /// </summary>
        public void ShowSuccess()
        {
            _pictureBox.Image = _successImage;
            _pictureBox.Visible = true;
        }

        /// <summary>
        /// Zeigt das Failure-Symbol (rotes X).
        /// </summary>
        public void ShowFailure()
        {
            _pictureBox.Image = _failureImage;
            _pictureBox.Visible = true;
        }

        /// <summary>
        /// Versteckt das Ladeanzeige-Bild (PictureBox wird unsichtbar).
        /// </summary>
        public void Hide()
        {
            // The current image is kept. The next Show call replaces it.
            _pictureBox.Visible = false;
        }

        /// <summary>
        /// Versteckt das Ladeindikator Bild nach einer definierten Zeit.
        /// </summary>
        /// <param name="delayMs">Wartezeit in Millisekunden, bevor das Bild ausgeblendet wird.</param>
        private async void DelayedHide(int delayMs)
        {
            await Task.Delay(delayMs);
            // Invoke runs the change on the control's thread, because the code after the delay is
            // not tied to it.
            _pictureBox.Invoke(new Action(() =>
            {
                _pictureBox.Visible = false;
            }));
        }
    }
}
