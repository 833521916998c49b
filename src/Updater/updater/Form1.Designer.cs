namespace updater
{
    partial class Form1
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.jreVersionLabel = new System.Windows.Forms.Label();
            this.jreProgressBar = new System.Windows.Forms.ProgressBar();
            this.jrePictureBox = new System.Windows.Forms.PictureBox();
            this.helpdeskVersionLabel = new System.Windows.Forms.Label();
            this.helpdeskProgressBar = new System.Windows.Forms.ProgressBar();
            this.helpdeskPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.jrePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.helpdeskPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // jreVersionLabel
            // 
            this.jreVersionLabel.AutoSize = true;
            this.jreVersionLabel.Location = new System.Drawing.Point(12, 12);
            this.jreVersionLabel.Name = "jreVersionLabel";
            this.jreVersionLabel.Text = "Java:";
            // 
            // jreProgressBar
            // 
            this.jreProgressBar.Location = new System.Drawing.Point(12, 32);
            this.jreProgressBar.Name = "jreProgressBar";
            this.jreProgressBar.Size = new System.Drawing.Size(330, 23);
            // 
            // jrePictureBox
            // 
            this.jrePictureBox.Location = new System.Drawing.Point(348, 32);
            this.jrePictureBox.Name = "jrePictureBox";
            this.jrePictureBox.Size = new System.Drawing.Size(24, 23);
            // 
            // helpdeskVersionLabel
            // 
            this.helpdeskVersionLabel.AutoSize = true;
            this.helpdeskVersionLabel.Location = new System.Drawing.Point(12, 68);
            this.helpdeskVersionLabel.Name = "helpdeskVersionLabel";
            this.helpdeskVersionLabel.Text = "Helpdesk:";
            // 
            // helpdeskProgressBar
            // 
            this.helpdeskProgressBar.Location = new System.Drawing.Point(12, 88);
            this.helpdeskProgressBar.Name = "helpdeskProgressBar";
            this.helpdeskProgressBar.Size = new System.Drawing.Size(330, 23);
            // 
            // helpdeskPictureBox
            // 
            this.helpdeskPictureBox.Location = new System.Drawing.Point(348, 88);
            this.helpdeskPictureBox.Name = "helpdeskPictureBox";
            this.helpdeskPictureBox.Size = new System.Drawing.Size(24, 23);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(384, 126);
            this.Controls.Add(this.jreVersionLabel);
            this.Controls.Add(this.jreProgressBar);
            this.Controls.Add(this.jrePictureBox);
            this.Controls.Add(this.helpdeskVersionLabel);
            this.Controls.Add(this.helpdeskProgressBar);
            this.Controls.Add(this.helpdeskPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Helpdesk Updater";
            this.Shown += new System.EventHandler(this.Form1_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.jrePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.helpdeskPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label jreVersionLabel;
        private System.Windows.Forms.ProgressBar jreProgressBar;
        private System.Windows.Forms.PictureBox jrePictureBox;
        private System.Windows.Forms.Label helpdeskVersionLabel;
        private System.Windows.Forms.ProgressBar helpdeskProgressBar;
        private System.Windows.Forms.PictureBox helpdeskPictureBox;
    }
}
