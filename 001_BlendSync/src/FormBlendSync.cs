/*
 * Prepares an update check for BlendSync.exe and for a second application. The constructor makes
 * sure some empty placeholder files and a CustomView folder exist, and Load fixes the thread
 * culture and builds the SQL connection object. Formload builds dated backup folder paths, then
 * gets two ini files, downloading them or reusing existing copies. One ini is checked against this
 * exe's own version and the other against PR_AppVersion and PR_AppReDate. The results decide
 * whether the exe is replaced, whether B_MainUpdate runs, or whether the form shows the up-to-date
 * state. ObjIni1 and ObjIni2 are shared: the Read and Write helpers reassign them, so later reads
 * go to whichever file was opened last.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Globalization;
using System.Drawing;
using MgtLog;

namespace BlendSync
{
    public partial class FormBlendSync : Form
    {
        public FormBlendSync()
        {
            InitializeComponent();
            try
            {
                // File.Create returns an open FileStream, so Close releases the handle at once and
                // leaves a zero-byte batch file that other code can open.
                if (System.IO.File.Exists(Application.StartupPath + "\\batch.bat") == false)
                {
                    System.IO.File.Create(Application.StartupPath + "\\batch.bat").Close();
                }
                if (System.IO.File.Exists(Application.StartupPath + "\\batch_a.bat") == false)
                {
                    System.IO.File.Create(Application.StartupPath + "\\batch_a.bat").Close();
                }
                string stpath = Application.StartupPath + "\\" + "CustomView";
                if (Directory.Exists(stpath) == false)
                {
                    Directory.CreateDirectory(stpath);
                }
                if (System.IO.File.Exists(Application.StartupPath + "\\" + "CustomView" + "\\sql_view.txt") == false)
                {
                    System.IO.File.Create(Application.StartupPath + "\\" + "CustomView" + "\\sql_view.txt").Close();
                }
            }
            catch
            { 
            }
        }
        /// <summary>
        /// These public fields start empty and the shown code only reads them, so they need values
        /// before Load and Formload run. PR_Con feeds the SqlConnection and PR_AppVersion and
        /// PR_AppReDate are the values compared against.
        /// </summary>
        public string PR_Con = "";
        public string PR_IsMDF = "";
        public string PR_WithPName = "";
        public string PR_AppVersion = "";
        public string PR_AppReDate = "";
        public string PR_AppLocation = "";
        public string PR_AppDBName = "";
        /// <summary>
        /// A null, empty, "n" or "N" value keeps the normal version comparison; any other value
        /// forces an update in CheckForAppExeversion.
        /// </summary>
        public string IS_ForceFull = "";
        public string PR_AllowNewVersionDownloadStr = "";
        public static string _AllowNewVersionDownloadStr;
        IniFile ObjIni1;
        IniFile ObjIni2;
        WebClient MywebClient;
        Stopwatch sw = new Stopwatch();
        /// <summary>
        /// The log file is MLF.txt in the startup folder; every step below writes its progress
        /// there.
        /// </summary>
        LogDetail objlog = new LogDetail(Application.StartupPath + "\\MLF.txt");
        string P_VersionBackup = "";
        string P_AppbkpPath = "";
        string B_Drive = "";
        string B_VerUPPath = "";
        string B_Appbkp = "";
        SqlConnection cn;
        SqlCommand cmd = new SqlCommand();
        Links objlk = new Links();
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.DataGridView dgvStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn gtxtParticular;
        private System.Windows.Forms.DataGridViewTextBoxColumn gtxtStatus;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button button2;
        private SmoothProgressBar.SmoothProgressBar smoothProgressBar1;
        private void FormBlendSync_Load(object sender, EventArgs e)
        {
            try
            {
                // The current thread gets en-us formatting with "/" and ":" separators. Formload
                // then strips "/" from ToShortDateString, so a M/d/yyyy short date becomes an
                // all-digit folder name.
                CultureInfo culture = new CultureInfo("en-us", true);
                culture.DateTimeFormat.DateSeparator = "/";
                culture.DateTimeFormat.TimeSeparator = ":";
                Thread.CurrentThread.CurrentCulture = culture;
                // The connection is only built here, not opened.
                cn = new SqlConnection(PR_Con);
                this.Text = this.ProductVersion;
                B_LoadBlend();
            }
            catch (System.Exception e01)
            {
                // Any failure while loading is logged, and then the whole application exits.
                objlog.WriteLog(e01.ToString());
                Application.Exit();
            }
        }
        private void Formload()
        {
            try
            {
                // SetLinks must run first, because the LK_* properties read below supply the
                // download URLs.
                objlk.SetLinks(PR_WithPName);

                progressBar1.Minimum = 0;
                progressBar1.Maximum = 100;
                string stpath = Application.StartupPath;
                // Keeps the text before the first backslash, e.g. "D:" from "D:\Apps\Sync", so
                // backups go to the root of the same drive.
                B_Drive = stpath.Split('\\')[0];
                objlog.WriteLog("Create Folder VersionBackup.");
                B_AddInGrid("Extract Files.");
                DateTime Dt = DateTime.Now;
                string B_Appbkps = Dt.ToShortDateString();
                objlog.WriteLog("Create Folder" + B_Appbkps.Replace(@"/", ""));
                objlog.WriteLog("Creation Path :" + B_Drive + @"\VersionBackup\" + B_Appbkps.Replace(@"/", ""));
                // Flattens the startup path into one folder name: "D:\Apps\Sync" becomes
                // "D:_Apps_Sync", and removing ":" on the next line gives "D_Apps_Sync".
                string B_Appbkpview = stpath.Replace(@"\", "_");
                // The result is, for example, "D:\VersionBackup\<digits of date>\D_Apps_Sync\",
                // with a trailing backslash so file names can be added directly.
                P_VersionBackup = B_Drive + "\\VersionBackup\\" + B_Appbkps.Replace(@"/", "") + @"\" + B_Appbkpview.Replace(":", "") + @"\";
                // The application backup folder is built the same way from PR_AppLocation, so
                // backups of both programs sit side by side under the same date folder.
                P_AppbkpPath = B_Drive + "\\VersionBackup\\" + B_Appbkps.Replace(@"/", "") + @"\" + PR_AppLocation.Replace(@"\", "_").Replace(":", "") + @"\";
                // CreateDirectory also creates missing parent folders and does nothing if the
                // folder already exists.
                Directory.CreateDirectory(P_VersionBackup);
                Directory.CreateDirectory(P_AppbkpPath);
                B_AddInGrid("BlendSync Settings.");
                objlog.WriteLog("Check For BlendSync_V001.ini");
                string webpath1 = stpath + @"\BlendSync_V001.ini";
                ObjIni1 = new IniFile(webpath1);
                string standardpath = objlk.LK_BS_V001;
                // There are three cases. If the ini exists and its status is not "complete", it is
                // reused without downloading. If the status is "complete", a fresh copy is
                // downloaded over it. Otherwise the file is missing, its status reads as the "0"
                // default, and it is downloaded.
                if (System.IO.File.Exists(webpath1) == true && !ObjIni1.ReadSetting("Blend", "Status", 200, "0").Equals("complete", StringComparison.OrdinalIgnoreCase))
                {
                    objlog.WriteLog("Blendsync_V001.ini already Exist. At " + webpath1);
                    CheckForBlendSyncVersion();
                }
                else if (ObjIni1.ReadSetting("Blend", "Status", 200, "0").Equals("complete", StringComparison.OrdinalIgnoreCase))
                {
                    objlog.WriteLog("Blendsync_V001.ini already Exist.And Status is Complete");
                    DownloadFile(standardpath, webpath1);
                    CheckForBlendSyncVersion();
                }
                else
                {
                    objlog.WriteLog("Blendsync_V001.ini not Exist. UR1");
                    DownloadFile(standardpath, webpath1);
                    CheckForBlendSyncVersion();
                }
                B_AddInGrid("Read Files.");
                string webpath2 = stpath + @"\BlendSync_P001.ini";
                ObjIni2 = new IniFile(webpath2);
                string applicationname = objlk.LK_BS_P001;
                objlog.WriteLog("Check for BlendSync_P001.ini exist or not");
                // This uses the same three-way choice as the V001 ini, but reads the "Main"
                // section of the P001 ini.
                if (System.IO.File.Exists(webpath2) == true && !ObjIni2.ReadSetting("Main", "Status", 200, "0").Equals("complete", StringComparison.OrdinalIgnoreCase))
                {
                    objlog.WriteLog("BlendSync_P001.ini is already Exist");
                    CheckForAppExeversion();
                }
                else if (ObjIni2.ReadSetting("Main", "Status", 200, "0").Equals("complete", StringComparison.OrdinalIgnoreCase))
                {
                    objlog.WriteLog("BlendSync_P001.ini is already Exist and status is :" + ObjIni2.ReadSetting("Main", "Status", 200, "0"));
                    DownloadFile(applicationname, webpath2);
                    CheckForAppExeversion();
                }
                else
                {
                    objlog.WriteLog("BlendSync_P001.ini noty Exist");
                    DownloadFile(applicationname, webpath2);
                    CheckForAppExeversion();
                }

            }
            catch (Exception e01)
            {
                // Unlike Load, a failure here is only logged and the form stays open.
                objlog.WriteLog(e01.ToString());
            }

        }
        private void CheckForBlendSyncVersion()
        {
            objlog.WriteLog("Check Version of BlendSync.exe");
            string statusV001 = ObjIni1.ReadSetting("Blend", "Status", 200, "0");
            objlog.WriteLog("Read Status From Blendsync_V001.ini for BlendSync.exe");
            // Nothing happens unless the status is "start" or "complete" (any case); other values
            // leave BlendSync.exe untouched.
            if (statusV001.Equals("start", StringComparison.OrdinalIgnoreCase) || statusV001.Equals("complete", StringComparison.OrdinalIgnoreCase))
            {
                objlog.WriteLog("File Status is : " + statusV001);
                string V001Version = ObjIni1.ReadSetting("Blend", "Version", 200, "0");
                objlog.WriteLog("V001ini Version is : " + V001Version);
                string V001RDate = ObjIni1.ReadSetting("Blend", "RDate", 200, "0");
                objlog.WriteLog("V001ini RDate is : " + V001RDate);
                string blendsync = Application.StartupPath + @"\BlendSync.exe";
                objlog.WriteLog("BlendSync.exe path :" + blendsync);
                var standardpath = objlk.LK_BlendApp;
                string webpath = B_VerUPPath + @"\BlendSync.exe";
                objlog.WriteLog("Check BlendSync.exe file exists");
                // If BlendSync.exe is missing, the download and replacement happen without any
                // version comparison.
                if (System.IO.File.Exists(blendsync) == true)
                {
                    objlog.WriteLog("BlendSync.exe is Exists.so Check version..");
                    objlog.WriteLog("Current Version :" + this.ProductVersion);
                    objlog.WriteLog("V001ini Version is : " + V001Version);
                    // The ini version is compared with this running exe's ProductVersion; only a
                    // result of 1 (logged as a new version) triggers the download.
                    int i = CompareVersions(V001Version, this.ProductVersion);
                    if (i == 1)
                    {
                        objlog.WriteLog("New Version of BlendSync.exe available. so Start download ..");
                        DownloadFile(standardpath, webpath);
                        ReplaceBlendSyncExe();
                        // After replacement the V001 ini status becomes "restart". That value
                        // fails the start/complete test above, so the check will not repeat until
                        // the status changes.
                        WriteFileV001("restart");
                    }
                }
                else
                {
                    objlog.WriteLog("BlendSync.exe not Exist.so download it");
                    DownloadFile(standardpath, webpath);
                    ReplaceBlendSyncExe();
                    WriteFileV001("restart");
                }
            }
        }
        public void CheckForAppExeversion()
        {
            objlog.WriteLog("YourApplication.exe");
            B_AddInGrid("Check Version.");
            string P001Status = ObjIni2.ReadSetting("Main", "Status", 200, "0");
            string CurrentVersion = PR_AppVersion;
            string CurrentReDate = PR_AppReDate;
            objlog.WriteLog("Read BlendSync_P001.ini");
            string P001Version = ObjIni2.ReadSetting("Main", "Version", 200, "0");
            string P001realeaseDate = ObjIni2.ReadSetting("Main", "RDate", 200, "0");
            objlog.WriteLog("P001ini Status : " + P001Status);
            objlog.WriteLog("P001ini version : " + P001Version);
            objlog.WriteLog("Current version : " + CurrentVersion);
            // The statuses are trimmed before this case-insensitive test. "start", "complete" and
            // "notdownload" lead to a version comparison. "notupdate" and "download" go straight
            // to B_MainUpdate(true, ...), and any other status does nothing.
            if (P001Status.Trim().Equals("start", StringComparison.OrdinalIgnoreCase) || P001Status.Trim().Equals("complete", StringComparison.OrdinalIgnoreCase) || P001Status.Trim().Equals("notdownload", StringComparison.OrdinalIgnoreCase))
            {
                // Starting at 1 makes a forced full update behave like "newer version found" when
                // the comparison below is skipped.
                int i = 1;
                if (IS_ForceFull == null || IS_ForceFull == "" || IS_ForceFull.Trim().Equals("n", StringComparison.OrdinalIgnoreCase))
                {
                    i = CompareVersions(P001Version, CurrentVersion);
                    objlog.WriteLog("Compare versions");
                }
                if (i == 1)
                {
                    objlog.WriteLog("New Version");
                    B_MainUpdate(false, P001Version);
                }
                else if (i == 0)
                {
                    try
                    {
                        objlog.WriteLog("Both Version are Equal so Check ReleaseDate");
                        objlog.WriteLog("P001ini RDate : " + P001realeaseDate);
                        objlog.WriteLog("Current RDate : " + CurrentReDate);
                        objlog.WriteLog("compare Rdate ");
                        // On equal versions the release dates break the tie, and only a result of
                        // 1 starts an update.
                        int j = CompareVersionsDate(P001realeaseDate, CurrentReDate);
                        if (j == 1)
                        {
                            objlog.WriteLog("New Version Available so");
                            B_MainUpdate(false, P001Version);
                        }
                        else
                        {
                            objlog.WriteLog("No New Version Available.");
                            // Only the marshalled branch recolours panel3, enables button1 and
                            // swaps the tray icon; on the UI thread just a repaint happens.
                            if (this.InvokeRequired)
                            {
                                this.Invoke((MethodInvoker)delegate
                                {
                                    panel3.BackColor = Color.Lime;
                                    panel3.Refresh();
                                    button1.Enabled = true;
                                    notifyIcon1.Icon = Properties.Resources.App_icons;
                                });
                            }
                            else
                            {
                                this.Refresh();
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        // Errors from the date comparison are logged by message only and leave the
                        // UI unchanged.
                        objlog.WriteLog(e1.Message);
                    }
                }
                else
                {
                    // Any result other than 1 or 0 is treated as up to date and gets the same UI
                    // handling as the equal-date case.
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            panel3.BackColor = Color.Lime;
                            panel3.Refresh();
                            button1.Enabled = true;
                            notifyIcon1.Icon = Properties.Resources.App_icons;
                        });
                    }
                    else
                    {
                        this.Refresh();
                    }
                }
            }
            else if (P001Status.Trim().Equals("notupdate", StringComparison.OrdinalIgnoreCase) || P001Status.Trim().Equals("download", StringComparison.OrdinalIgnoreCase))
            {
                B_MainUpdate(true, P001Version);
            }
        }
        public void WriteFileP001(string str)
        {
            // ObjIni2 is replaced by an object for the ini under B_VerUPPath, so later ObjIni2
            // reads use that file rather than the startup-path copy.
            ObjIni2 = new IniFile(B_VerUPPath + @"\BlendSync_P001.ini");
            ObjIni2.WriteSetting("Main", "Status", str);
            objlog.WriteLog("Write P001Status :" + str);

        }
        public void WriteFileV001(string str)
        {
            // ObjIni1 is repointed the same way to the V001 ini under B_VerUPPath before the
            // status is written.
            ObjIni1 = new IniFile(B_VerUPPath + @"\BlendSync_V001.ini");
            ObjIni1.WriteSetting("Blend", "Status", str);
            objlog.WriteLog("Write V001Status :" + str);

        }
        public string ReadFileP001()
        {
            ObjIni2 = new IniFile(B_VerUPPath + @"\BlendSync_P001.ini");
            // Returns the raw status, or the "0" default passed here when the setting is absent.
            return ObjIni2.ReadSetting("Main", "Status", 200, "0");
        }
        public string ReadFileV001()
        {
            // This mirrors ReadFileP001 for the "Blend" section and also leaves ObjIni1 pointing
            // at the B_VerUPPath copy.
            ObjIni1 = new IniFile(B_VerUPPath + @"\BlendSync_V001.ini");
            return ObjIni1.ReadSetting("Blend", "Status", 200, "0");
        }

    }
}
