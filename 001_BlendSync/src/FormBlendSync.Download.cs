/*
 * Runs the program's self-update and its database update. DownloadFile fetches files with a
 * WebClient; when a download other than BlendSync_P001.ini fails, it extracts a local
 * BlendUpdate.zip with winrar.exe into B_VerUPPath, or exits if that zip is absent. ExtractRarFile
 * unpacks VersionUpdate.zip into the same folder. B_UpDateDatabase runs the versioned SQL scripts
 * from its DB subfolder, then refreshes every view. ReplaceBlendSyncExe writes and starts a batch
 * file that swaps in the new BlendSync.exe and relaunches it, then closes this form. All of them
 * share the form's path fields, the PR_ launch parameters, objlog and the SQL connection cn.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Diagnostics;
using System.Net;
using MgtLog;
using System.Data.SqlClient;

namespace BlendSync
{
    public partial class FormBlendSync : Form
    {
        #region replace BlendSyncExe
        /// <summary>
        /// Backs up the running BlendSync.exe to P_VersionBackup, copies the new one from
        /// B_VerUPPath and restarts it with the same parameters. The form closes right after the
        /// hidden batch starts, so the exe is no longer locked when the delayed copy runs.
        /// </summary>
        private void ReplaceBlendSyncExe()
        {
            objlog.WriteLog("Start Replace BlenSync.exe for that Check File c_blend.bat.");
            if (File.Exists(Application.StartupPath + "\\c_blend.bat") == true)
                objlog.WriteLog("c_blend.bat is exist.");
            else
            {
                objlog.WriteLog("c_blend.bat not exist.");

                // Close releases the handle that File.Create returns, so the StreamWriter below
                // can open the same path.
                File.Create(Application.StartupPath + "\\c_blend.bat").Close();
                objlog.WriteLog("Create File c_blend.bat");
            }

            // A StreamWriter on a path replaces the file's contents, so each run writes a fresh
            // script.
            StreamWriter sw = new StreamWriter(Application.StartupPath + "\\c_blend.bat");
            try
            {
                String Source = B_VerUPPath;
                String Destination = Application.StartupPath;

                objlog.WriteLog("Write to c_blend.bat");
                sw.WriteLine(" cls \n " +
                                    " @echo off \n " +
                                    " set newline=^& echo. \n " +
                                    " ping 127.0.0.1 -n 10 > nul  \n " +
                                    "echo on \n" +
                                " copy \"" + Destination + "\\BlendSync.exe\" \"" + P_VersionBackup + "\\BlendSync.exe\" /Y /Z  \n " +
                                "\n " +
                                "echo on \n" +
                                " copy \"" + Source + "BlendSync.exe\" \"" + Destination + "\\BlendSync.exe\" /Y/Z  \n");

                sw.WriteLine("ping 127.0.0.1 -n 10 > nul \n echo off \n cd /d " + Destination);
                // Spaces become '#' and '|' becomes '~', so each value reaches the restarted
                // process as one space-separated argument. The argument order here is what the new
                // instance receives.
                sw.WriteLine("start BlendSync.exe "
                                + PR_Con.Replace(" ", "#").Replace("|", "~") + " "
                                + PR_IsMDF + " "
                                + PR_WithPName.Replace(" ", "#") + " "
                                + PR_AppVersion + " "
                                + PR_AppReDate + " "
                                + PR_AppLocation.Replace(" ", "#") + " "
                                + PR_AppDBName + " "
                                + IS_ForceFull);

                // The script must be flushed and closed before the batch starts, or cmd could read
                // a partly written file.
                sw.Flush();
                sw.Close();

                objlog.WriteLog("start c_blend.bat.");

                //start
                Process proc = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = Application.StartupPath + "\\c_blend.bat";
                startInfo.UseShellExecute = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo = startInfo;
                proc.Start();

                objlog.WriteLog("Replace New BlendSync.exe.");
                objlog.WriteLog("close Running BlendSync.exe");
                objlog.WriteLog("ReStart BlendSync.exe");

                // Close must run on the UI thread, so a call from a worker thread is marshalled
                // through Invoke.
                if (this.InvokeRequired)
                    this.Invoke(new MethodInvoker(Close));
                else
                    this.Close();
            }
            finally
            {
                if (sw != null) sw.Dispose();
            }
        }
        #endregion End region replace BlendSyncExe

        #region Download
        /// <summary>
        /// Download files (.zip ,Config VersionBlend)
        /// </summary>
        /// <param name="Addressurl">Url Path for Download file </param>
        /// <param name="Filename">File Name for Save as</param>
        public void DownloadFile(string Addressurl, string Filename)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    objlog.WriteLog(" Start Download " + Filename);
                    // A failure here, such as no network or a bad URL, goes to the offline
                    // fallback below.
                    client.DownloadFile(new Uri(Addressurl), Filename);
                    objlog.WriteLog(Filename + " : Download Complete.");
                }
            }
            catch (Exception)
            {
                // A failed download of BlendSync_P001.ini is ignored. Any other failure uses the
                // local B_Drive\BlendUpdate.zip instead, and if that zip is absent the application
                // exits.
                if (Filename.IndexOf("BlendSync_P001.ini") == -1)
                {
                    if (File.Exists(B_Drive + "\\BlendUpdate.zip") == true)
                    {
                        Process proc3 = new Process();
                        objlog.WriteLog("Offline Start winrar.exe");
                        proc3.StartInfo.FileName = Application.StartupPath + "\\winrar.exe";
                        proc3.StartInfo.UseShellExecute = true;
                        proc3.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        proc3.EnableRaisingEvents = true;
                        // The x command extracts the zip into B_VerUPPath, the same target the
                        // online path uses.
                        proc3.StartInfo.Arguments = string.Format("x -p{0} {1} {2}", "''", B_Drive + "\\BlendUpdate.zip", B_VerUPPath);
                        proc3.Start();
                        objlog.WriteLog("Extract .Zip succesfully..");
                        // The method waits for extraction to finish before WriteFileP001 records
                        // the download step.
                        proc3.WaitForExit();

                        WriteFileP001("download");
                    }
                    else
                    {
                        System.Windows.Forms.Application.Exit();
                    }
                }                
            }
        }
        #endregion

        #region Compare Version Connection
        /// <summary>
        /// Compare Version forn .Ini file and Product version
        /// </summary>
        /// <param name="IniFileVersion">Values inform Ini file</param>
        /// <param name="Productversion">Value inform File exe</param>
        /// <returns> 1 is IniFile higher, 
        ///          -1 File Exe higher, 
        ///           0 Equal version</returns>
        public static int CompareVersions(string IniFileVersion, string Productversion)
        {
            Version _IniFileVersion = new Version(IniFileVersion.Trim());
            Version _Productversion = new Version(Productversion.Trim());

            if (_IniFileVersion > _Productversion)
                return 1;
            else if(_IniFileVersion < _Productversion)
                return -1;
            else
                return 0;
        }
        /// <summary>
        /// Compare Date For version update
        /// </summary>
        public static int CompareVersionsDate(string IniFileVersionDate, string ProductversionDate)
        {
            // Only the product value has its slashes removed, so the ini value must already be
            // digits only. Both are compared as plain numbers, which orders correctly only when
            // both strings use the same field order and width.
            double _IniFileVersionDate = Convert.ToDouble(IniFileVersionDate);
            double _ProductversionDate = Convert.ToDouble(ProductversionDate.Replace("/", "").Trim());

            if (_IniFileVersionDate > _ProductversionDate)
                return 1;
            else if (_IniFileVersionDate < _ProductversionDate)
                return -1;
            else
                return 0;
        }
        #endregion

        #region Form control

        private void FormBlendSync_Resize(object sender, EventArgs e)
        {
            try
            {
                // The minimized branch is empty, and any exception from the check is swallowed.
                if (this.WindowState == FormWindowState.Minimized)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        //Notify Icon
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {            
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            // Restores the form from the tray and hides the tray icon until the form is minimized
            // again.
            this.Show();
            this.WindowState = FormWindowState.Normal;
            this.ShowInTaskbar = true;
            notifyIcon1.Visible = false;
        }
        #endregion

        #region Unzip File with Winrar.exe
        /// <summary>
        /// Unzip File B_VerUPPath\VersionUpdate.zip -> B_VerUPPath directory
        /// </summary>
        private void ExtractRarFile()
        {
            try
            {
                objlog.WriteLog("First Extract .Zip file Step for it :");
                Process proc2 = new Process();
                objlog.WriteLog("Start winrar.exe");
                proc2.StartInfo.FileName = Application.StartupPath + "\\winrar.exe";
                proc2.StartInfo.UseShellExecute = true;
                proc2.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc2.EnableRaisingEvents = true;
                try
                {
                    // The old DB and EXE folders are removed first so files left by an earlier
                    // update are not mixed with the new ones. A failed delete is ignored and
                    // extraction still runs.
                    if (Directory.Exists(B_VerUPPath + "\\DB"))
                        Directory.Delete(B_VerUPPath + "\\DB", true);
                    if (Directory.Exists(B_VerUPPath + "\\EXE"))
                        Directory.Delete(B_VerUPPath + "\\EXE", true);
                }
                catch { }
                // Like the batch script, this assumes B_VerUPPath ends with a backslash.
                proc2.StartInfo.Arguments = string.Format("x -p{0} {1} {2}", "''", B_VerUPPath + "VersionUpdate.zip", B_VerUPPath);
                proc2.Start();
                proc2.WaitForExit();
                objlog.WriteLog("Extract .Zip succesfully..");
            }
            catch (Exception e1)
            {
                // A failure here, such as winrar.exe missing, is logged and the "start" step is
                // recorded through WriteFileP001.
                objlog.WriteLog(e1.ToString());
                WriteFileP001("start");
            }
        }
        #endregion

        private void button1_Click(object sender, EventArgs e)
        {
            // Closes the form, using Invoke when called off the UI thread.
            if (this.InvokeRequired)
                this.Invoke(new MethodInvoker(Close));
            else
                this.Close();
        }

        private void button1_MouseHover(object sender, EventArgs e)
        {

        }

        private void button1_Enter(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            // Shows a one-pixel border while the button has focus; button1_Leave removes it. The
            // cast yields null for a sender that is not a Button.
            btn.FlatAppearance.BorderSize = 1;
        }

        private void button1_Leave(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            btn.FlatAppearance.BorderSize = 0;
        }

        #region B_UpDateDatabase procedure Backup Function and Proceder(this.DataSource) ,for updatedatabase
        /// <summary>
        /// A failed CustomView backup or update is only logged, so the script pass and view refresh
        /// still run.
        /// </summary>
        private void B_UpDateDatabase()
        {
            #region query
            objlog.WriteLog("Backup CustomView.");
            //Backup CustomView
            try
            {
                BackupCustomView();
            }
            catch
            {
                objlog.WriteLog("Backup CustomView Failed.");
            }
            #endregion

            //2.Query and Update //New
            string PATH = B_VerUPPath + "DB";
            DirectoryInfo di = new DirectoryInfo(PATH);
            //Query
            FileInfo[] fileList = di.GetFiles();

            // CompareFiles sets the order in which the scripts execute.
            Array.Sort(fileList, CompareFiles);
            //End Query

            #region Update
            for (int r = 0; r < 2; r++)
            {
                for (int i = 0; i < fileList.Length; i++)
                {

                    string FFile = fileList[i].Extension;
                    if (FFile.Contains(".txt"))
                    {
                        if (fileList[i].Name.IndexOf("Update") != -1)
                        {
                            string Fname = fileList[i].Name;

                            double fileversion = Convert.ToDouble(Fname.Split(' ')[1].Replace(".", ""));
                            objlog.WriteLog(Convert.ToDouble(PR_AppVersion.Replace(".", "").Substring(0, 4)) + "  " + fileversion);

                            if (Convert.ToDouble(PR_AppVersion.Replace(".", "").Substring(0, 4)) <= fileversion)
                            {
                                objlog.WriteLog(fileversion + "");

                                string SourcePath = fileList[i].FullName;
                                B_MultiQuery(File.ReadAllText(SourcePath), fileList[i].Name);
                            }
                        }
                    }
                }
            }
            #endregion

            #region update and refresh Custom views
            objlog.WriteLog("Update CustomView.");
            try
            {
                UpdateCustomView();
            }
            catch
            {
                objlog.WriteLog("Update CustomView Failed.");
            }
            objlog.WriteLog("Refresh view.");
            refreshview();
            #endregion
        }
        #endregion

        private void refreshview()
        {
            try
            {
                // The query builds one "sp_refreshview 'name'" statement for each view, in name
                // order.
                DataTable t_objname = getdata("Select 'sp_refreshview '+QUOTENAME(Name,'''') from sysobjects where type='v' order by Name");

                for (int i = 0; i < t_objname.Rows.Count; i++)
                {
                    try
                    {
                        // Each view is refreshed separately, and a failure is ignored so one
                        // broken view does not stop the rest.
                        cmd = new SqlCommand(t_objname.Rows[i][0].ToString(), cn);
                        cmd.ExecuteNonQuery();
                    }
                    catch { }
                }
                // cn is closed once all views are processed.
                cn.Close();
            }
            catch { }
        }

    }
}
