using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace BlendSync
{
    /// <summary>
    /// The two-argument start: downloads DownloadUrl into the program folder as N_App, starts
    /// it and closes.
    /// </summary>
    public class frmDownloadSupport : frmDownload
    {
        public string DownloadUrl = "";
        public string N_App = "";

        protected override void StartDownload()
        {
            Download(DownloadUrl, Path.Combine(Application.StartupPath, N_App));
        }

        protected override void Downloaded(string fileName, bool succeeded)
        {
            if (succeeded)
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = false });
            Close();
        }
    }
}
