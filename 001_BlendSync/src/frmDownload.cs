/*
 * A download dialog with a progress bar and no control box. Showing it calls StartDownload, which
 * by default fetches URl into StorePath plus VersionUpdate.zip. WebClient progress moves the bar,
 * and completion disposes the client, reports any error and calls Downloaded, which closes the
 * form. Subclasses override StartDownload and Downloaded to choose the source, the target and what
 * follows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace BlendSync
{
    /// <summary>
    /// Downloads URl into StorePath + "VersionUpdate.zip" with a progress bar once shown, and
    /// closes when the download ends, with DialogResult OK when it succeeded, saying so when it failed.
    /// </summary>
    public class frmDownload : Form
    {
        public string URl = "";
        /// <summary>
        /// StorePath is joined by plain concatenation, so it needs a trailing separator: C:\Temp\
        /// gives C:\Temp\VersionUpdate.zip, but C:\Temp gives C:\TempVersionUpdate.zip.
        /// </summary>
        public string StorePath = "";
        private Label label1;
        private ProgressBar progressBar1;

        public frmDownload()
        {
            this.label1 = new Label();
            this.progressBar1 = new ProgressBar();
            this.label1.Location = new Point(12, 12);
            this.label1.Size = new Size(346, 18);
            this.progressBar1.Location = new Point(12, 36);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(346, 18);
            this.ClientSize = new Size(370, 66);
            this.Controls.AddRange(new Control[] { this.label1, this.progressBar1 });
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Download";
        }

        protected override void OnShown(EventArgs e)
        {
            // Starting here rather than in the constructor puts the window on screen before the
            // first progress event.
            base.OnShown(e);
            StartDownload();
        }

        protected virtual void StartDownload()
        {
            Download(URl, StorePath + "VersionUpdate.zip");
        }

        protected void Download(string url, string fileName)
        {
            label1.Text = "Downloading " + url;
            WebClient client = new WebClient();
            // WebClient raises its events on the thread that started the download, here the UI
            // thread, so the bar can be set directly.
            client.DownloadProgressChanged += delegate (object sender, DownloadProgressChangedEventArgs e)
            {
                progressBar1.Value = e.ProgressPercentage;
            };
            client.DownloadFileCompleted += delegate (object sender, AsyncCompletedEventArgs e)
            {
                client.Dispose();
                if (e.Error != null)
                    MessageBox.Show("Download failed.\n" + e.Error.Message, "BlendSync", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Downloaded(fileName, e.Error == null);
            };
            // This returns at once, and the form stays open until the completed handler closes it.
            client.DownloadFileAsync(new Uri(url), fileName);
        }

        protected virtual void Downloaded(string fileName, bool succeeded)
        {
            // On failure DialogResult is left unset, so closing a modal form gives the caller
            // Cancel.
            if (succeeded)
                DialogResult = DialogResult.OK;
            Close();
        }
    }
}
