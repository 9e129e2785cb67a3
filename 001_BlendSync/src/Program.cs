/*
 * Entry point that picks a mode by argument count. Seven or more arguments start the sync form
 * with positional settings, and exactly two start the download form. Any other count exits without
 * showing a window. In the arguments a '#' stands for a space, and in the connection and download
 * strings a '~' stands for '|'. These are decoded before reaching the form properties.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;

namespace BlendSync
{
    static class Program
    {
        public static string executablepath = Application.StartupPath;

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FormBlendSync _FormBlendSync = new FormBlendSync();
            // Needs at least seven arguments, because indexes 4 to 6 are read below; with four,
            // five or six nothing opens.
            if (args.Length > 6)
            {
                // For example, "Data#Source=srv~x" becomes "Data Source=srv|x".
                _FormBlendSync.PR_Con = args[0].Replace("#", " ").Replace("~", "|");
                _FormBlendSync.PR_IsMDF = args[1];
                _FormBlendSync.PR_WithPName = args[2].Replace("#", " ");
                _FormBlendSync.PR_AppVersion = args[3];
                _FormBlendSync.PR_AppReDate = args[4];
                _FormBlendSync.PR_AppLocation = args[5].Replace("#", " ");
                _FormBlendSync.PR_AppDBName = args[6];
                try
                {
                    // The optional eighth argument is passed on without decoding.
                    if (args.Length > 7)
                        _FormBlendSync.IS_ForceFull =args[7];
                }
                catch
                {
                }
                try
                {
                    if (args.Length > 8)
                    {
                        // The ninth argument is decoded identically for both the instance property
                        // and the static field, so the two always hold the same text.
                        _FormBlendSync.PR_AllowNewVersionDownloadStr = args[8].Replace("#", " ").Replace("~", "|");
                        FormBlendSync._AllowNewVersionDownloadStr = args[8].Replace("#", " ").Replace("~", "|");
                    }
                }
                catch
                {
                }
                try
                {
                    Application.Run(_FormBlendSync);
                }
                // Mono goes on to show a form that closed itself in its Load event, and throws.
                catch (ObjectDisposedException) when (_FormBlendSync.IsDisposed)
                {
                }
            }
            else if (args.Length==2)
            {
                // Exactly two arguments: the first is the download URL and the second is passed as
                // N_App.
                frmDownloadSupport _frmDownloadSupport = new frmDownloadSupport();
                _frmDownloadSupport.DownloadUrl = args[0];
                _frmDownloadSupport.N_App = args[1];


                Application.Run(_frmDownloadSupport);
            }
        }
    }
}
