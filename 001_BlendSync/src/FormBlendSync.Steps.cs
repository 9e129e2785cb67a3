/*
 * Builds today's working folders, fetches or reuses version ini files, and backs up and replaces
 * the application's executable through batch files it writes. It then relaunches programs or hides
 * the form in the tray. B_CreateFolder sets B_Appbkp and B_VerUPPath, which the ini, backup and
 * update steps read, so it has to run before them. The backup and update steps both rewrite
 * batch.bat in the startup folder and block until that batch ends. B_StartBlend_AD starts
 * c_blend.bat without waiting and then closes the form.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace BlendSync
{
    public partial class FormBlendSync : Form
    {
        #region Global Sub,Functions

        /// --------------------------------------------------------------------
        /// <summary>
        /// to create All Virtual Folder to Take the Backup In Any Case.
        /// </summary>
        /// --------------------------------------------------------------------
        private void B_CreateFolder()
        {
            // Splitting the startup path at backslashes and taking the first piece gives the
            // drive, for example "C:" from "C:\Program Files\App".
            B_Drive = Application.StartupPath.Split('\\')[0].Trim();
            objlog.WriteLog("Create Folder VersionBackup.");
            B_AddInGrid("Extract Files.");
            // The backup folder sits under the drive, the product name and today's yyyyMMdd
            // folder, with the startup path flattened into one folder name. "C:\Program Files\App"
            // loses its colon, then backslashes and spaces become underscores, giving
            // "VerBkp\C_Program_Files_App\". The same string is also stored in P_VersionBackup.
            B_Appbkp = P_VersionBackup= B_Drive + "\\BlendTemp\\" + PR_WithPName + "\\" + DateTime.Now.ToString("yyyyMMdd") +"\\VerBkp\\"+ Application.StartupPath.Replace(":", "").Replace("\\", "_").Trim().Replace(" ", "_") + "\\";
            // Both paths end in a backslash, so later code appends file and folder names directly;
            // on a new day the yyyyMMdd part changes, so files fetched on an earlier day are not
            // found again.
            B_VerUPPath = B_Drive + "\\BlendTemp\\" + PR_WithPName + "\\" + DateTime.Now.ToString("yyyyMMdd") + "\\VerUpdate\\";
            objlog.WriteLog("Create Folder :" + B_Appbkp);
            objlog.WriteLog("Create Folder :" + B_VerUPPath);
            // Directory.CreateDirectory also creates any missing parent folders and leaves an
            // existing folder as it is, so calling this on every run is harmless.
            Directory.CreateDirectory(B_Appbkp);
            Directory.CreateDirectory(B_VerUPPath);
        }

        /// --------------------------------------------------------------------
        /// <summary>
        /// to update BlendSync_V001 by Updated BlendSync_V001 
        /// </summary>
        /// --------------------------------------------------------------------
        private void B_Blend_Update()
        {
            B_AddInGrid("BlendSync Settings.");
            objlog.WriteLog("Check For BlendSync_V001.ini");
            string FS_Path = B_VerUPPath + "BlendSync_V001.ini";
            ObjIni1 = new IniFile(FS_Path);
            // Whichever branch runs, CheckForBlendSyncVersion is called afterwards; an ini file
            // already in today's folder is reused without a new download until its status is complete.
            if (File.Exists(FS_Path) && ObjIni1.ReadSetting("Blend", "Status", 200, "0") != "complete")
            {
                objlog.WriteLog("Blendsync_V001.ini already Exist. At " + FS_Path);
                CheckForBlendSyncVersion();
            }
            else if (ObjIni1.ReadSetting("Blend", "Status", 200, "0") == "complete") 
            {
                // A finished ini from an earlier run is overwritten by a fresh download before the
                // version check reads it.
                objlog.WriteLog("Blendsync_V001.ini already Exist.But Status is Complete");
                DownloadFile(objlk.LK_BS_V001, FS_Path);
                CheckForBlendSyncVersion();
            }
            else
            {
                // Reached when the file is missing from today's folder and the status read back is
                // not complete.
                objlog.WriteLog("Blendsync_V001.ini not Exist.UR2");
                DownloadFile(objlk.LK_BS_V001, FS_Path);
                CheckForBlendSyncVersion();
            }
        }

        /// --------------------------------------------------------------------
        /// <summary>
        /// to update application by application update.
        /// </summary>
        /// --------------------------------------------------------------------
        private void B_App_Update()
        {
            B_AddInGrid("Read Files.");
            string FS_Path = B_VerUPPath + @"\BlendSync_P001.ini";
            ObjIni2= new IniFile(FS_Path);
            objlog.WriteLog(" check for BlendSync_P001.ini exist or not");
            // Makes the same three-way choice as B_Blend_Update, but reads the Main section of
            // BlendSync_P001.ini, downloads from LK_BS_P001, and ends in CheckForAppExeversion.
            if (File.Exists(FS_Path) && ObjIni2.ReadSetting("Main", "Status", 200, "0") != "complete")
            {
                objlog.WriteLog("BlendSync_P001.ini is already Exist");
                CheckForAppExeversion();
            }
            else if (ObjIni2.ReadSetting("Main", "Status", 200, "0") == "complete")
            {
                objlog.WriteLog("BlendSync_P001.ini is already Exist and status is : complete");
                DownloadFile(objlk.LK_BS_P001, FS_Path);
                CheckForAppExeversion();
            }
            else
            {
                objlog.WriteLog("BlendSync_P001.ini not Exist");
                DownloadFile(objlk.LK_BS_P001, FS_Path);
                CheckForAppExeversion();
            }
        }

        /// --------------------------------------------------------------------
        /// <summary>
        /// to take Backup of Previous Version
        /// </summary>
        /// --------------------------------------------------------------------
        private void B_TakeExe_Bkp()
        {
            try
            {
                if (File.Exists(Application.StartupPath + "\\batch.bat"))
                {
                }
                else
                {
                    File.Create(Application.StartupPath + "\\batch.bat").Close();
                }
                // Opening with append set to false replaces whatever batch.bat held, so the script
                // contains only this copy step; text is written in ISO-8859-1, one byte per
                // character.
                using (StreamWriter writer = new StreamWriter(Application.StartupPath + "\\batch.bat", false, Encoding.GetEncoding("iso-8859-1")))
                {
                    // Pinging the local address with ten echo requests, one second apart, delays
                    // the copy by about nine seconds. The current exe is then copied into the
                    // backup folder; /Y overwrites an earlier backup without asking and /Z copies
                    // in restartable mode.
                    writer.WriteLine(" cls \n "
                                           + " @echo off \n "
                                           + " set newline=^& echo. \n "
                                           + " ping 127.0.0.1 -n 10 > nul \n "
                                           + "echo on \n "
                                           + "copy \"" + PR_AppLocation + "\\" + PR_WithPName +
                                           ".exe\" \"" + B_Appbkp + PR_WithPName + ".exe\" /Y/Z");
                    writer.Close();
                    Process proj1 = new Process();
                    ProcessStartInfo projStartInfo = new ProcessStartInfo();
                    projStartInfo.FileName = Application.StartupPath + "\\batch.bat";
                    projStartInfo.UseShellExecute = true;
                    projStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proj1.StartInfo = projStartInfo;
                    // UseShellExecute set to true lets the .bat be started directly, and
                    // WaitForExit blocks this thread until the batch, including its delay, has
                    // ended.
                    proj1.Start();
                    proj1.WaitForExit();
                }
            }
            catch
            {
            }         
        }
        /// --------------------------------------------------------------------
        /// <summary>
        /// To Update Application Exe
        /// </summary>
        /// --------------------------------------------------------------------
        private void B_UpdateExe()
        {
            try
            {
                if (File.Exists(Application.StartupPath + "\\batch.bat"))
                {
                }
                else
                {
                    File.Create(Application.StartupPath + "\\batch.bat").Close();
                }
                using (StreamWriter writer = new StreamWriter(Application.StartupPath + "\\batch.bat", false, Encoding.GetEncoding("iso-8859-1")))
                {
                    // After the same delay, xcopy copies the Exe folder from today's update
                    // folder, with its subfolders (/E), into the application folder, overwriting
                    // without asking (/Y) and continuing past file errors (/C).
                    writer.WriteLine(" cls \n "
                                           + " @echo off \n "
                                           + " set newline=^& echo. \n "
                                           + " ping 127.0.0.1 -n 10 > nul \n "
                                           + "echo on \n "
                                           + "xcopy \"" + B_VerUPPath + "Exe" + "\" \"" + PR_AppLocation + "\" /E/Y/C");
                    writer.Close();
                    Process proj1 = new Process();
                    ProcessStartInfo projStartInfo = new ProcessStartInfo();
                    projStartInfo.FileName = Application.StartupPath + "\\batch.bat";
                    projStartInfo.UseShellExecute = true;
                    projStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proj1.StartInfo = projStartInfo;
                    proj1.Start();
                    proj1.WaitForExit();
                }
            }
            catch
            {
            }
        }
        /// --------------------------------------------------------------------
        /// <summary>
        /// to start the blendsync
        /// </summary>
        /// --------------------------------------------------------------------
        private void B_getStart()
        {
            // Launches the product's exe from the startup folder through batch_a.bat. Because
            // start returns as soon as the program is launched, WaitForExit here waits only for
            // the batch, not for the program.
            if (File.Exists(Application.StartupPath + "\\batch_a.bat"))
            {
            }
            else
            {
                File.Create(Application.StartupPath + "\\batch_a.bat").Close();
            }
            using (StreamWriter writer = new StreamWriter(Application.StartupPath + "\\batch_a.bat", false, Encoding.GetEncoding("iso-8859-1")))
            {
                // cd /d changes the drive too, when the startup path is on another one.
                writer.WriteLine("echo off \n cd /d " + Application.StartupPath);
                // The quoted name (after start's empty title) stays one argument with its spaces,
                // and ^ & < > | in it are literal text; % is doubled.
                writer.WriteLine("start \"\" \"" + PR_WithPName.Replace("%", "%%") + ".exe\"");
                writer.Close();
                Process proj = new Process();
                ProcessStartInfo projStartInfo = new ProcessStartInfo();
                projStartInfo.FileName = Application.StartupPath + "\\batch_a.bat";
                projStartInfo.UseShellExecute = true;
                projStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proj.StartInfo = projStartInfo;
                proj.Start();
                proj.WaitForExit();
            }
        }
        /// --------------------------------------------------------------------
        /// <summary>
        /// to start BlendSync
        /// </summary>
        /// --------------------------------------------------------------------
        private void B_StartBlend_AD()
        {
            if (!File.Exists(Application.StartupPath + "\\c_blend.bat"))
            {
                File.Create(Application.StartupPath + "\\c_blend.bat").Close();
            }
            // This StreamWriter constructor uses its default UTF-8 encoding, unlike the ISO-8859-1
            // writers above.
            using (StreamWriter writer = new StreamWriter(Application.StartupPath + "\\c_blend.bat"))
            {
                string Path = Application.StartupPath;
                objlog.WriteLog("Write to c_blend.bat");
                writer.WriteLine(" cls \n "
                                + " @echo off \n "
                                + " set newline=^& echo. \n ");
                // A ping with a count of one adds almost no delay before the folder change.
                writer.WriteLine("ping 127.0.0.1 -n 1 > nul \n "
                                + "echo off \n "
                                + "cd /d " + Path);
                // Eight values go to BlendSync.exe as space-separated arguments in this fixed
                // order: PR_Con, PR_IsMDF, PR_WithPName, PR_AppVersion, PR_AppReDate,
                // PR_AppLocation, PR_AppDBName, IS_ForceFull. Spaces in the connection, name and
                // location become '#', and '|' in the connection becomes '~', so "Data Source=a|b"
                // is passed as "Data#Source=a~b" and stays one argument.
                writer.WriteLine("start BlendSync.exe " +
                                EscapeBatch(PR_Con.Replace(" ", "#").Replace("|", "~")) + " " + EscapeBatch(PR_IsMDF) + " " +
                                EscapeBatch(PR_WithPName.Replace(" ", "#")) + " " + EscapeBatch(PR_AppVersion) +
                                " " + EscapeBatch(PR_AppReDate) + " " + EscapeBatch(PR_AppLocation.Replace(" ", "#")) + " " + EscapeBatch(PR_AppDBName) + " " + EscapeBatch(IS_ForceFull));
                writer.Close();
                writer.Dispose();
                Process proj = new Process();
                ProcessStartInfo projStartInfo = new ProcessStartInfo();
                projStartInfo.FileName = Application.StartupPath + "\\c_blend.bat";
                projStartInfo.UseShellExecute = true;
                projStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proj.StartInfo = projStartInfo;
                proj.Start();
                // Off the UI thread the close is marshalled to it; either way this form closes,
                // and the started batch goes on running after it closes.
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(Close));
                }
                else
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Puts a caret before each cmd metacharacter so it reaches the started program as literal
        /// text, and doubles % so the batch does not expand it as a variable; null and empty values
        /// are returned unchanged.
        /// </summary>
        private static string EscapeBatch(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Carets are doubled first, because doing it later would also double the carets just
            // added for the other characters. For example, "a&b%" becomes "a^&b%%".
            return value.Replace("^", "^^").Replace("&", "^&").Replace("<", "^<").Replace(">", "^>").Replace("|", "^|").Replace("%", "%%");
        }

        /// --------------------------------------------------------------------
        /// <summary>
        /// to hide the blend sync in tray
        /// </summary>
        /// --------------------------------------------------------------------
        private void B_InTray()
        {
            // Minimizing and hiding the form takes it off the screen and taskbar, so the notify
            // icon is left as the visible sign that the program is running; the balloon is
            // requested for 1000 milliseconds.
            this.WindowState = FormWindowState.Minimized;
            this.Visible = false;
            notifyIcon1.Text = "BlenSync";
            notifyIcon1.BalloonTipText = "Update Your Application.";
            notifyIcon1.ShowBalloonTip(1000);
            notifyIcon1.Visible = true;
        }

        /// <summary>
        /// The button only sends the form to the tray and starts none of the update steps.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            B_InTray();
        }
    }
    #endregion
}
