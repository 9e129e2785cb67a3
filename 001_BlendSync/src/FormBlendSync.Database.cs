/*
 * The form's database update steps work here. Definitions of selected views are saved as ALTER
 * scripts in the CustomView folder, and those scripts are later run back against the database. The
 * application database is backed up either by copying its data folder through a generated batch
 * file or by a SQL BACKUP to a .BAK file, and each step is shown in a status grid. Most methods
 * share the form's connection field cn and command field cmd, close and reopen cn before using it,
 * and log exceptions through objlog instead of rethrowing them. B_LoadBlend sets up both progress
 * bars and runs the blend and app update steps at 10 and 20 percent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Net.NetworkInformation;

using System.Text.RegularExpressions;
using System.Diagnostics;




namespace BlendSync
{
    public partial class FormBlendSync : Form
    {
        #region Update Custom Views
        /// <summary>
        /// Each non-blank .txt file in the CustomView folder beside the executable goes to
        /// B_MultiQuery. The single try covers the whole loop, so a missing folder or an unreadable
        /// file stops the remaining files and is only logged.
        /// </summary>
        void UpdateCustomView()
        {
            try
            {
                String dirPath = Program.executablepath + "\\CustomView";
                DirectoryInfo di = new DirectoryInfo(dirPath);
                int i;
                FileInfo[] files = di.GetFiles();
                for (i = 0; i < files.Length; i++)
                {
                    String Extension = files[i].Extension;
                    // The extension check is case-sensitive, so a file ending in ".TXT" is not
                    // run.
                    if (Extension == ".txt")
                    {
                        string strQuery = File.ReadAllText(files[i].FullName);
                        if (strQuery.Trim() != "")
                            B_MultiQuery(strQuery, files[i].Name);
                    }
                }
            }
            catch (Exception ex)
            {
                objlog.WriteLog(ex.ToString());
            }

        }
        #endregion




        #region Procedure

        /// <summary>
        /// Fills a DataTable from the SQL on the shared connection with an 800-second timeout and
        /// replaces cmd. The connection is left open, and errors reach the caller.
        /// </summary>
        System.Data.DataTable getdata(string str)
        {
            DataTable data = new DataTable();
            SqlDataAdapter ad = new SqlDataAdapter();
            if (cn.State == ConnectionState.Open) cn.Close();
            cn.Open();
            cmd = new SqlCommand(str, cn);
            if (cn.State == ConnectionState.Open) cn.Close();
            cn.Open();
            cmd.CommandTimeout = 800;
            ad.SelectCommand = cmd;
            ad.Fill(data);
            return data;
        }


        /// <summary>
        /// Only when PR_WithPName is "genacc" (trimmed, any case) does this list the named views,
        /// each with an sp_helptext command. Each command is run and the definition lines are
        /// written to "&lt;view name&gt;.txt" in the folder UpdateCustomView reads. For any other
        /// name the table stays empty and nothing is written.
        /// </summary>
        void BackupCustomView()
        {
    
            string dirPath = Program.executablepath + "\\CustomView";
            DirectoryInfo di = new DirectoryInfo(dirPath);
            DataTable query = new DataTable();
            DataTable exQuery = new DataTable();
            String FileName = "";
            
            if (PR_WithPName.Trim().ToLower() == "genacc")
            {
   
                query = getdata("Select 'sp_helptext '+Name text,name from sysobjects where type='v' and name in('viewRptSalesBill') order by Name");
            }
            int i = 0;
            while (i < query.Rows.Count)
            {
                // Each view has its own try, so one failure is logged and the next view is still
                // tried.
                try
                {
                    FileName = query.Rows[i]["name"].ToString() + ".txt";

                    exQuery = getdata(query.Rows[i]["text"].ToString());
                    if (exQuery.Rows.Count > 0)
                    {
                        // Overwrites any existing file, using ISO-8859-1 encoding.
                        StreamWriter strWriter = new StreamWriter(dirPath + "\\" + FileName, false, System.Text.Encoding.GetEncoding("iso-8859-1"));
                        try
                        {
                            string strWriterData = "";
                             for (int i1 = 0; i1 < exQuery.Rows.Count; i1++)
                            {
                                // A line containing " view " is lowercased and each "create" on it
                                // becomes "alter", so the saved script changes an existing view
                                // instead of failing on CREATE. For example, "CREATE VIEW
                                // viewRptSalesBill" becomes "alter view viewrptsalesbill". Other
                                // lines keep their case.
                                if (exQuery.Rows[i1][0].ToString().ToLower().Contains(" view "))
                                    strWriterData += exQuery.Rows[i1][0].ToString().ToLower().Replace("create", "alter");
                                else
                                    strWriterData += exQuery.Rows[i1][0].ToString();
                            }
                            strWriter.Write(strWriterData);
                        }
                        finally
                        {
                            if (strWriter != null)
                                strWriter.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    objlog.WriteLog(ex.ToString());
                }
                i++;
            }
            // Closes the connection that getdata left open.
            cn.Close();
        }

        void B_MultiQuery(string str, string FName)
        {
            try
            {
                if (cn.State == ConnectionState.Open) cn.Close();
                cn.Open();
                // The split runs on ';' and on the word "go" followed by whitespace, case-insensitive,
                // outside string literals and "--" comments (kept as they are), so a script is cut
                // into separate commands there.
                IEnumerable<string> commandTexts = Regex.Replace(str, "('[^']*'|--[^\\r\\n]*)|;|\\bgo\\s", m => m.Groups[1].Success ? m.Value : "\0", RegexOptions.IgnoreCase | RegexOptions.Multiline).Split('\0');
                // For example, "select 1; select 'a;b' go\nselect 2" gives "select 1", " select
                // 'a;b' " and "select 2", because the ';' inside quotes is kept.
                foreach (string commandText in commandTexts)
                {
                    // Blank fragments, such as those from ";;" or a trailing separator, are
                    // skipped.
                    if (commandText.Trim() != "")
                    {
                        cmd = new SqlCommand(commandText.Trim(), cn);
                        try
                        {
                            // Each fragment runs on its own; a failing fragment is caught and logged,
                            // and the rest still run.
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            objlog.WriteLog(ex.ToString());
                        }
                    }
                }
                cn.Close();
            }

            catch (Exception ex)
            {
                // Reached only when reopening the connection fails, so no fragment runs.
                objlog.WriteLog(ex.ToString());
            }
        }

        void B_MultiQuery(string str)
        {
               B_MultiQuery(str,"");
        }

        /// <summary>
        /// Sets the previous last row to "Complete" and adds a row with the given text and status
        /// "Process", so only the newest step shows as running. Off the UI thread the same work
        /// goes through Invoke, which waits until the UI thread has done it.
        /// </summary>
        void B_AddInGrid(string Particuler)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    
                    if (dgvStatus.Rows.Count > 0)
                        dgvStatus.Rows[dgvStatus.Rows.Count - 1].Cells["gtxtStatus"].Value = "Complete";
                     dgvStatus.Rows.Add();
                    dgvStatus.Rows[dgvStatus.Rows.Count - 1].Cells["gtxtParticular"].Value = Particuler;
                     dgvStatus.Rows[dgvStatus.Rows.Count - 1].Cells["gtxtStatus"].Value = "Process";
                }));
            }
            else
            {
                if (dgvStatus.Rows.Count > 0)
                    dgvStatus.Rows[dgvStatus.Rows.Count - 1].Cells["gtxtStatus"].Value = "Complete";
                dgvStatus.Rows.Add();
                dgvStatus.Rows[dgvStatus.Rows.Count - 1].Cells["gtxtParticular"].Value = Particuler;
                dgvStatus.Rows[dgvStatus.Rows.Count - 1].Cells["gtxtStatus"].Value = "Process";
            }
        }

        #endregion

        void B_TakeDB_Bkp()
        {
            // Only the exact, case-sensitive "Yes" picks the folder copy; any other value, null
            // included, picks the .BAK backup.
            if (PR_IsMDF == "Yes")
            {
                B_CopyMDFLDF_With_Bat();
            }
            else
            {
                B_BackUp_BAK_File();
            }
        }

        /// <summary>
        /// batch_a.bat, written beside the executable, xcopies a folder under PR_AppLocation into
        /// B_Appbkp. The switches copy subfolders, overwrite without prompting and continue on
        /// errors, and the batch runs hidden. The folder is the second segment of the third '|'
        /// part of PR_Con. For example, "D:\AppData\Db" gives "AppData". If there are fewer parts,
        /// the index error is caught and only its message is logged.
        /// </summary>
        void B_CopyMDFLDF_With_Bat()
        {
            try
            {



                if (File.Exists(Program.executablepath + "\\batch_a.bat") == false)
                {
                }
                else
                    File.Delete(Program.executablepath + "\\batch_a.bat");

                //Opening The File
               
                StreamWriter sw = new StreamWriter(Program.executablepath + "\\batch_a.bat", false, System.Text.Encoding.GetEncoding("iso-8859-1"));

                try
                {
                    string[] conParts = PR_Con.Split('|');
                    string[] path = conParts[2].Split('\\');


                    sw.WriteLine(" cls \n " + " @echo off \n " + " set newline=^& echo. \n " + " ping 127.0.0.1 -n 1 > nul \n" + " echo on \n " + "xcopy \"" +PR_AppLocation + @"\" + path[1] + "\" " + "\"" + B_Appbkp + "\"" + " /E/Y/C");
                    // Closed before the process starts so the batch text is flushed to disk; the
                    // second Close in finally does nothing more.
                    sw.Close();

                    Process pro = new Process();
                    ProcessStartInfo start = new ProcessStartInfo();
                    start.FileName = Program.executablepath + "\\batch_a.bat";

                    start.CreateNoWindow = true;
                    start.WindowStyle = ProcessWindowStyle.Hidden;
                    //Start the Process
                    pro.StartInfo = start;
                    // The update waits for the batch to finish, so the copy is done before it goes on.
                    pro.Start();
                    pro.WaitForExit();
                }
                finally
                {
                    if (sw != null)
                        sw.Close();
                }
            }
            catch (Exception ex)
            {

                objlog.WriteLog(ex.Message);
            }
        }


        /// <summary>
        /// The file name uses the server's weekday, for example "Acc_bkpforUpdate_Monday.BAK". WITH
        /// INIT overwrites it on the same weekday, so at most seven files rotate. B_Appbkp is
        /// joined without a separator, so it has to end in a backslash. The path is resolved on the
        /// SQL Server machine.
        /// </summary>
        void B_BackUp_BAK_File()
        {
            

            try
            {
                DataAccess d = new DataAccess();
                DataTable dt = d.getdata("SELECT DATENAME(dw, GETDATE())", PR_Con);
                string backup_file = PR_AppDBName + "_bkpforUpdate_" + dt.Rows[0][0].ToString() + ".BAK";
                objlog.WriteLog(B_Appbkp + backup_file);
                // Doubling ']' in the bracketed name and "'" in the quoted path keeps such
                // characters from ending the identifier or literal early. A null database name
                // becomes empty.
                d.insert_update_delete("BACKUP DATABASE [" + (PR_AppDBName ?? "").Replace("]", "]]") + "] TO DISK = '" + (B_Appbkp + backup_file).Replace("'", "''") + "' WITH INIT", PR_Con);




            }
            catch (Exception e)
            {
                objlog.WriteLog(e.Message);

            }
        }
        void B_LoadBlend()
        {
            
            objlk.SetLinks(PR_WithPName);

            // Both bars share the range 0 to 100, and later steps set them to the same value.
            smoothProgressBar1.Minimum = progressBar1.Minimum = 0;
            smoothProgressBar1.Maximum = progressBar1.Maximum = 100;

            B_InTray();
            B_CreateFolder();

            smoothProgressBar1.Value = progressBar1.Value = 10;
            B_Blend_Update();

            smoothProgressBar1.Value = progressBar1.Value = 20;
            B_App_Update();
         }


    }
}
