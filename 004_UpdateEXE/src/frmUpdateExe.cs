/*
 * Brings an installed application up to date from a shared source folder when the form opens. On
 * load it edits the running program's own config file, renaming old appSettings keys and adding a
 * connstate entry if absent. About three seconds later the enabled designer timer fires
 * FilesUpdate, which stops the timer and reads this machine's record and the published version
 * through objDBL. From there it either relaunches a newer copy of this updater via a generated
 * batch file, or copies the application folder and each pending update file, inserting a status
 * row after each file. It then exits the application.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DBL;
using System.Security.Principal;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections;
using System.IO;
using System.Xml;

namespace UpdateEXE
{
    public partial class frmUpdateExe : Form
    {
        /// <summary>
        /// Read by the designer's Dispose; InitializeComponent assigns the container that owns
        /// timer1, so disposing the form also disposes the timer.
        /// </summary>
        System.ComponentModel.IContainer components = null;
        DBL.DBL objDBL = new DBL.DBL();
        /// <summary>
        /// One instance serves every status insert in FilesUpdate; its PCID, UpdateID and date are
        /// overwritten for each update row before Insert.
        /// </summary>
        UpdateStatusProperty objUpdateStatusProp = new UpdateStatusProperty();
        
        public frmUpdateExe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rewrites appSettings in place so later database reads find the key names they look up,
        /// and guarantees a connstate setting exists.
        /// </summary>
        private void frmUpdateExe_Load(object sender, EventArgs e)
        {
            bool connStateFound=false;
            XmlDocument doc = new XmlDocument();
            // ConfigurationFile is the path of this executable's .config file; the document is
            // edited in memory and written back at the end of the method.
            doc.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

            // Only direct children of the root element are visited, so just a top-level
            // appSettings element is edited.
            System.Collections.IEnumerator ienum = doc.DocumentElement.GetEnumerator();
            while (ienum.MoveNext())
            {
                XmlElement curr_element = ienum.Current as XmlElement;
                if (curr_element != null && curr_element.Name == "appSettings")
                {
                    // The first attribute of each entry (normally key) is compared, and old names
                    // are renamed while the value stays; key="ServerName" becomes key="DBServer".
                    foreach (XmlNode node in curr_element.ChildNodes)
                    {
                        // Child nodes with no attributes, such as XML comments, throw here and are
                        // skipped by the empty catch.
                        try
                        {
                            if (node.Attributes[0].Value == "ServerName")
                            {
                                node.Attributes[0].Value = "DBServer";
                            }
                            else if (node.Attributes[0].Value == "DataBaseName")
                            {
                                node.Attributes[0].Value = "DBName";
                            }
                            else if (node.Attributes[0].Value == "UserId")
                            {
                                node.Attributes[0].Value = "DBUser";
                            }
                            else if (node.Attributes[0].Value == "Password")
                            {
                                node.Attributes[0].Value = "DBPassword";
                            }
                            else if (node.Attributes[0].Value == "connstate")
                            {
                                connStateFound = true;
                            }
                        }
                        catch { }
                    }
                    // When no entry had key connstate, one is appended as add key="connstate"
                    // value="MasterDB".
                    if (!connStateFound)
                    {
                        XmlElement dataElement = doc.CreateElement("add");
                        dataElement.SetAttribute("key", "connstate");
                        dataElement.SetAttribute("value", "MasterDB");
                        curr_element.AppendChild(dataElement);
                    }
                }
            }

            // Saved even when nothing changed; on a later run the renames no longer match and
            // connstate already exists, so the content stays the same.
            doc.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
        }

        /// <summary>
        /// Writes a batch file that waits, copies updateEXE.exe from src over the copy in the
        /// startup folder and starts it again, then runs that batch hidden and closes this form.
        /// </summary>
        private void ReplaceExe(string src)
        {
            // The empty branch means the file is only created when missing; the StreamWriter below
            // truncates and rewrites it either way.
            if (File.Exists(Application.StartupPath + "\\c_Update.bat"))
            {

            }
            else
            {
                File.Create(Application.StartupPath + "\\c_Update.bat").Close();
            }

            using (StreamWriter writer = new StreamWriter(Application.StartupPath + "\\c_Update.bat"))
            {
                string strSourcePath = src;
                string strDestinationPath = Application.StartupPath;
                // Ten pings to the loopback address act as a delay of roughly nine seconds, giving
                // this process time to close before copy overwrites its executable; /Y overwrites
                // without prompting and /Z copies in restartable mode.
                writer.WriteLine(" cls \n " +
                " @echo off \n " +
                " set newline=^& echo. \n " +
                " ping 127.0.0.1 -n 10 > nul  " +
                  "\n echo on \n" +
                " copy \"" + strSourcePath + "\\updateEXE.exe\" \"" + strDestinationPath + "\\updateEXE.exe\" /Y/Z " +
                 " \n");

                // A second delay, then cd /d switches drive and folder so the relative start
                // command finds the freshly copied updateEXE.exe.
                writer.WriteLine("ping 127.0.0.1 -n 10 > nul " +
                 "\n echo off \n " +
                 "cd /d " + strDestinationPath);
                writer.WriteLine("start updateEXE.exe ");

                writer.Close();
                writer.Dispose();

                // The batch is started and not waited for; it keeps running after this process
                // ends.
                Process proc = new Process();
                ProcessStartInfo procinfo = new ProcessStartInfo();
                procinfo.FileName = Application.StartupPath + "\\c_Update.bat";
                procinfo.CreateNoWindow = true;
                procinfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo = procinfo;
                proc.Start();
                // From the timer tick this runs on the UI thread, so Close is called directly;
                // closing the main form ends Application.Run.
                if (this.InvokeRequired)
                    this.Invoke((MethodInvoker)(() => Close()));
                else Close();
            }
        }

        /// <summary>
        /// Recursively copies a folder through Copy, leaving out files and subfolders whose names
        /// match the exclusion words below.
        /// </summary>
        private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                // Matching is by substring of the lower-cased name, so "app.exe.config" and any
                // name containing "dbl", such as "mydbltool.dll", are skipped; this updater's own
                // files are replaced only by ReplaceExe.
                if (file.Name.ToLower().Contains("batch")
                    || file.Name.ToLower().Contains("dbl")
                    || file.Name.ToLower().Contains("updateexe")
                    || file.Name.ToLower().Contains("blend")
                    || file.Name.ToLower().Contains(".config")
                    || file.Name.ToLower().Contains(".reg")
                    || file.Name.ToLower().Contains(".pdb")
                    || file.Name.ToLower().Contains(".manifest")
                    || file.Name.ToLower().Contains(".bat")
                     )
                {

                }
                else
                {
                    
                    // Each remaining file goes through Copy so the progress bar tracks it.
                    Copy(sourceDirName + "\\" + file.Name, destDirName + "\\" + file.Name);
                }
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // Subfolders whose names contain "database" or "dbupdate" are skipped with all
                    // their contents.
                    if (subdir.Name.ToLower().Contains("database")
                        || subdir.Name.ToLower().Contains("dbupdate"))
                    {

                    }
                    else
                    {

                        DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 on success and 0 on failure. The file at sourcePath only has to exist; the
        /// whole folder containing it is copied, so a source of Reports\a.rpt copies the entire
        /// Reports folder with its subfolders.
        /// </summary>
        public int CopyFiles(string sourcePath, string destinationPath, string FileName)
        {
            int ret = 0;

            string strPath = Path.GetDirectoryName(sourcePath);


            if (File.Exists(sourcePath))
            {
                // The destination folder must already exist; it is not created here, though
                // DirectoryCopy creates missing subfolders.
                if (Directory.Exists(destinationPath))
                {
                    btnFinish.Enabled = false;

                    DirectoryCopy(strPath, destinationPath, true);

                    ret = 1;
                }
                else
                {
                    MessageBox.Show("Invalide Destination Path.");
                    ret = 0;
                }
            }
            else
            {
                // Finish is enabled only in this branch, letting the user leave after a
                // missing-source message.
                btnFinish.Enabled = true;
                MessageBox.Show("Source File Doesn't exist at " + sourcePath);
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Copies in 1024-byte blocks, moving pbCopy to the running byte count; FileMode.Create
        /// truncates an existing destination file.
        /// </summary>
        public void Copy(string SourceFilePath, string DestFilePath)
        {
            byte[] buffer = new byte[1024];
            bool cancelFlag = false;             
            using (FileStream source = new FileStream(SourceFilePath, FileMode.Open, FileAccess.Read))
            {
                // The bar's range is the file length in bytes; a zero-length file gives Maximum 0
                // and the loop never runs, and a file longer than int.MaxValue bytes makes
                // Convert.ToInt32 throw.
                pbCopy.Maximum = Convert.ToInt32(source.Length);
                pbCopy.Minimum = 0;
                using (FileStream dest = new FileStream(DestFilePath, FileMode.Create, FileAccess.Write))
                {
                    long totalBytes = 0;
                    int currentBlockSize = 0;
                    while ((currentBlockSize = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        totalBytes += currentBlockSize;
                        pbCopy.Value = Convert.ToInt32(totalBytes);
                        dest.Write(buffer, 0, currentBlockSize);
                        cancelFlag = false;
                        if (cancelFlag == true)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides what to update for the current Windows user and runs it; every exception lands
        /// in the final catch, which reports it and exits.
        /// </summary>
        public void FilesUpdate()
        {
            try
            {
                // Stopped first because the message boxes below pump messages, and a pending tick
                // could otherwise start a second run.
                timer1.Stop();
                timer1.Enabled = false;

                int ret = 0;

                string strUserName = WindowsIdentity.GetCurrent().Name;

                // Style 103 returns InstallDate as dd/mm/yyyy text, which is split apart further
                // down.
                DataTable dt = objDBL.ExecuteDataTable("Select PCId,PCName,Convert(varchar,InstallDate,103) InstallDate,ExeVersion From PCMaster Where PCName='" + strUserName.Replace("'", "''") + "'");


                DataTable dtversion = objDBL.ExecuteDataTable("Select * From VersionMaster");

                // Only the first VersionMaster row is used; SourcePath is the full path of the
                // main program on the source side, and its file name locates the local copy.
                string strSourceExe = Path.GetFileName(dtversion.Rows[0]["SourcePath"].ToString());

                // Without a PCMaster row for this user the method returns without copying or
                // showing any message.
                if (dt.Rows.Count > 0)
                {
                    FileVersionInfo localversion = FileVersionInfo.GetVersionInfo(Application.StartupPath + "\\" + strSourceExe);

                    // new Version needs two to four numeric parts; anything else throws and ends
                    // in the catch below.
                    Version currentversion = new Version(localversion.FileVersion.Trim());
                    Version updateversion = new Version(dtversion.Rows[0]["Version"].ToString().Trim());

                    string strFileName = Path.GetFileNameWithoutExtension(dtversion.Rows[0]["SourcePath"].ToString());

                    FileInfo fo = new FileInfo(Application.StartupPath + "\\" + strSourceExe);

                    // Both times become yyyyMMddHHmmss numbers; digits run from year down to
                    // second, so numeric order matches time order.
                    double currentfiledatetime = double.Parse(fo.LastWriteTime.ToString("yyyyMMddHHmmss"));
                    double updatefiledatetime = double.Parse(DateTime.Parse(dtversion.Rows[0]["Date"].ToString()).ToString("yyyyMMddHHmmss"));

                    String computerName = objDBL.ExecuteDataTable("SELECT SERVERPROPERTY('MACHINENAME')").Rows[0][0].ToString();

                    string strCopySource = dtversion.Rows[0]["SourcePath"].ToString();
                    string strCopyDestination = Application.StartupPath;

                    FileVersionInfo versionExe;
                    // Both start at 0.0, so if either version cannot be read they compare equal
                    // and the updater is not replaced.
                    Version updateExeversion = new Version(0, 0), currentExeversion = new Version(0, 0);
                    try
                    {
                        // Compares the updater's own executable in the source folder, named by
                        // ProductName, with the running ProductVersion.
                        versionExe = FileVersionInfo.GetVersionInfo(Path.GetDirectoryName(dtversion.Rows[0]["SourcePath"].ToString()) + "\\" + ProductName + ".exe");
                        updateExeversion = new Version(versionExe.FileVersion.Trim());
                        currentExeversion = new Version(ProductVersion.Trim());
                    }
                    catch
                    {

                    }
                    // A newer updater takes priority: the batch relaunch replaces this program and
                    // nothing else is copied in this run.
                    if (currentExeversion < updateExeversion)
                    {
                       ReplaceExe(Path.GetDirectoryName(dtversion.Rows[0]["SourcePath"].ToString()));
                       return;
                    }
                    // The application folder is copied when the published version is higher or the
                    // local main file is older than the published date; otherwise ret is set to 1
                    // as if already current.
                    if (currentversion < updateversion || currentfiledatetime < updatefiledatetime)
                    {
                        ret = CopyFiles(strCopySource, strCopyDestination, strFileName);
                    }
                    else
                    {
                        ret = 1;
                    }

                    string strInstallDate = dt.Rows[0]["InstallDate"].ToString();
                    // InstallDate is dd/mm/yyyy, so split part 2 is the year, part 1 the month and
                    // part 0 the day.
                    DateTime installationDate = new DateTime(int.Parse(strInstallDate.Split('/')[2])
                                       , int.Parse(dt.Rows[0]["InstallDate"].ToString().Split('/')[1])
                                       , int.Parse(dt.Rows[0]["InstallDate"].ToString().Split('/')[0]));

                    // Pending updates are those dated after installation with no UpdateStatus row
                    // for this PCId.
                    DataTable updatetable = objDBL.ExecuteDataTable("Select * From UpdateMaster UM " +
                                                                    " Where UM.UpdateDate > '" + installationDate.ToString("yyyy/MM/dd") + "' " +
                                                                    " and  UM.UpdateId not in (Select UpdateId From UpdateStatus Where PCId=" + dt.Rows[0]["PCId"].ToString() + ") ");

                    // If the main copy failed, ret is 0, no pending file is copied and the form
                    // stays open with Finish enabled.
                    if (ret == 1)
                    {
                        if (updatetable.Rows.Count > 0)
                        {
                            for (int i = 0; i < updatetable.Rows.Count; i++)
                            {
                                // The extension chooses the folder: .rpt files come from Reports,
                                // image types from Resources, all others from the source root,
                                // mirrored into the same place under the startup folder.
                                string file_ext = Path.GetExtension(updatetable.Rows[i]["FileName"].ToString());

                                if (file_ext.Trim().ToLower()
                                    == ".rpt")
                                {

                                    string strFileName1 = Path.GetFileNameWithoutExtension(updatetable.Rows[i]["FileName"].ToString());

                                    string strCopySource1 = Path.GetDirectoryName(dtversion.Rows[0]["SourcePath"].ToString())
                                                                + "\\Reports\\"
                                                                + updatetable.Rows[i]["FileName"].ToString();
                                    string strCopyDestination1 = Application.StartupPath + "\\Reports";

                                    // CopyFiles copies the whole Reports folder, not only this
                                    // file.
                                    ret = CopyFiles(strCopySource1, strCopyDestination1, strFileName1);

                                    if (ret == 1)
                                    {
                                        objUpdateStatusProp.PCID = int.Parse(dt.Rows[0]["PCId"].ToString());
                                        objUpdateStatusProp.UpdateID = int.Parse(updatetable.Rows[i]["UpdateId"].ToString());
                                        objUpdateStatusProp.UpdateStatusDate = objDBL.GetServerDate();
                                        // Insert's result replaces ret, so the check after the
                                        // loop reads the value returned by the last insert.
                                        ret = objDBL.Insert(objUpdateStatusProp, objUpdateStatusProp.Table_name);
                                    }
                                    else
                                    {
                                        // A failed copy ends the application and stops the loop,
                                        // so later updates stay pending for the next run.
                                        label1.Text = "Sorry Updation was Unsuccessful ... ";
                                        Application.Exit();
                                        break;
                                    }
                                }
                                else if (file_ext.Trim().ToLower()
                                            == ".jpeg"
                                            || file_ext.Trim().ToLower()
                                            == ".jpg"
                                            || file_ext.Trim().ToLower()
                                            == ".jpe"
                                            || file_ext.Trim().ToLower()
                                            == ".gif"
                                            || file_ext.Trim().ToLower()
                                            == ".png"
                                            || file_ext.Trim().ToLower()
                                            == ".tif"
                                            || file_ext.Trim().ToLower()
                                            == ".tiff"
                                            || file_ext.Trim().ToLower()
                                            == ".bmp"
                                            || file_ext.Trim().ToLower()
                                            == ".rle"
                                            || file_ext.Trim().ToLower()
                                            == ".dib"
                    )
                                {

                                    string strFileName1 = Path.GetFileNameWithoutExtension(updatetable.Rows[i]["FileName"].ToString());

                                    string strCopySource1 = Path.GetDirectoryName(dtversion.Rows[0]["SourcePath"].ToString())
                                                                + "\\Resources\\"
                                                                + updatetable.Rows[i]["FileName"].ToString();
                                    string strCopyDestination1 = Application.StartupPath + "\\Resources";

                                    // As with reports, the whole Resources folder is copied.
                                    ret = CopyFiles(strCopySource1, strCopyDestination1, strFileName1);

                                    if (ret == 1)
                                    {
                                        objUpdateStatusProp.PCID = int.Parse(dt.Rows[0]["PCId"].ToString());
                                        objUpdateStatusProp.UpdateID = int.Parse(updatetable.Rows[i]["UpdateId"].ToString());
                                        objUpdateStatusProp.UpdateStatusDate = objDBL.GetServerDate();
                                        ret = objDBL.Insert(objUpdateStatusProp, objUpdateStatusProp.Table_name);
                                    }
                                    else
                                    {
                                        label1.Text = "Sorry Updation was Unsuccessful ... ";
                                        Application.Exit();
                                        break;
                                    }
                                }
                                else
                                {

                                    string strFileName1 = Path.GetFileNameWithoutExtension(updatetable.Rows[i]["FileName"].ToString());
                                    string strCopySource1 = Path.GetDirectoryName(dtversion.Rows[0]["SourcePath"].ToString())
                                                                + "\\"
                                                                + updatetable.Rows[i]["FileName"].ToString();
                                    string strCopyDestination1 = Application.StartupPath;

                                    // Here the entire source folder is copied again into the
                                    // startup folder.
                                    ret = CopyFiles(strCopySource1, strCopyDestination1, strFileName1);

                                    if (ret == 1)
                                    {
                                        objUpdateStatusProp.PCID = int.Parse(dt.Rows[0]["PCId"].ToString());
                                        objUpdateStatusProp.UpdateID = int.Parse(updatetable.Rows[i]["UpdateId"].ToString());
                                        objUpdateStatusProp.UpdateStatusDate = objDBL.GetServerDate();
                                        ret = objDBL.Insert(objUpdateStatusProp, objUpdateStatusProp.Table_name);
                                    }
                                    else
                                    {
                                        label1.Text = "Sorry Updation was Unsuccessful ... ";
                                        Application.Exit();
                                        break;
                                    }
                                }
                            }

                            // The success message appears only when the last step left ret at 1.
                            if (ret == 1)
                            {
                                label1.Text = "Updation Finished ...";
                                MessageBox.Show("Version Updated Successfully ... ", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                Application.Exit();
                            }
                        }
                        else
                        {
                            // No pending update files, so the copy result alone counts as success.
                            label1.Text = "Updation Finished ...";
                            MessageBox.Show("Version Updated Successfully ... ", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            Application.Exit();
                        }
                    }


                }

            }
            catch (Exception ex)
            {

                // Any exception, from parsing, a query or a copy, ends up here; the message is
                // shown and the application exits.
                label1.Text = "Sorry Updation was Unsuccessful ... ";

                btnFinish.Enabled = true;
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Application.Exit();
            }
        }

        /// <summary>
        /// The timer is started by the designer with a 3000 ms interval, so this first fires about
        /// three seconds after start.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            FilesUpdate();
        }

        /// <summary>
        /// The form has no control box, so this button and the Exit calls in FilesUpdate are the
        /// ways it closes.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }


    }
}
