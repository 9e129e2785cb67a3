/*
 * Runs a self-update of the program named by PR_WithPName. It asks the user, downloads an archive,
 * then extracts it, stops the running program, backs up and replaces its database and executable,
 * restarts it and records the update. Progress between runs is kept as a status word in P001:
 * start, complete, notdownload, download or notupdate. B_MainUpdate reads that word after each
 * prompt and rewrites it for each outcome. A finished download calls B_MainUpdate again, so the
 * user is asked a second time, now about installing.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
namespace BlendSync
{
	public partial class FormBlendSync : Form
	{
		/// <summary>
		/// The user's yes/no answer and the P001 status together pick a branch. With status "start"
		/// and a yes, the archive is downloaded and the status becomes "download". The recursive
		/// call then asks again, and a second yes installs. Any pair that matches no branch, such
		/// as a yes with an unknown status, only closes the form.
		/// </summary>
		private void B_MainUpdate(bool MU_Update, string MU_ExeVersion)
		{
			frmAlerts frmAlerts = new frmAlerts();
			if (MU_Update)
			{
				frmAlerts.Is_Title = "A new version is already downloaded";
				frmAlerts.Is_Down = "update ?";
				frmAlerts.Is_Update = true;
			}
			else
			{
				frmAlerts.Is_Title = "A new version Available.";
				frmAlerts.Is_Down = "download ?";
				frmAlerts.Is_Update = false;
			}
			// Shows the target version next to the program name, for example "App (2.1)" when
			// MU_ExeVersion is "2.1".
			frmAlerts.Is_Ver = this.PR_WithPName + " (" + MU_ExeVersion + ")";
			frmAlerts._PR_AppVersion = this.PR_AppVersion;
			frmAlerts.ShowDialog();
			bool is_Ans = frmAlerts.Is_Ans;
			this.objlog.WriteLog("User Reply :" + is_Ans);
			// The status is read after the dialog closes, so the branch uses whatever P001 holds
			// at that moment.
			string status = this.ReadFileP001();
			this.objlog.WriteLog("Read P001Status. Now Status is " + status);
			// This permission string is only logged; it plays no part in choosing the branch
			// below.
			this.objlog.WriteLog("New version update Userpermission : " + FormBlendSync._AllowNewVersionDownloadStr);
			if (is_Ans && (status == "start" || status == "complete" || status == "notdownload"))
			{
				this.objlog.WriteLog("User Reply is : " + is_Ans + " and Status is :" + status);
				this.objlog.WriteLog("Downloading is New version");
				this.B_AddInGrid("Download New Version.");
				frmDownload frmDownload = new frmDownload();
				frmDownload.URl = this.objlk.LK_App;
				frmDownload.StorePath = this.B_VerUPPath;
				// Only an OK result counts as a finished download; any other dialog result closes
				// the form without changing P001.
				if (frmDownload.ShowDialog() == DialogResult.OK)
				{
					this.WriteFileP001("download");
					this.progressBar1.Value = 40;
					this.smoothProgressBar1.Value = 40;
					// MU_Update is true here, so the prompt asks whether to update. Because P001
					// now says "download", a yes leads into the install branch.
					this.B_MainUpdate(true, MU_ExeVersion);
				}
				else if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(this.Close));
				}
				else
				{
					this.Close();
				}
			}
			else if (is_Ans && (status == "download" || status == "notupdate"))
			{
				this.WindowState = FormWindowState.Normal;
				this.TopMost = true;
				this.notifyIcon1.Visible = false;
				this.objlog.WriteLog("User Reply is : " + is_Ans + " and Status is :" + status);
				this.objlog.WriteLog("Yes,Want to update.");
				this.B_AddInGrid("Extract Files New.");
				this.ExtractRarFile();
				this.objlog.WriteLog("Extract File Successfully.");
				this.progressBar1.Value = 50;
				this.smoothProgressBar1.Value = 50;
				this.objlog.WriteLog("Write Status Complete to P001 and V001");
				try
				{
					// If neither a DB nor an EXE folder came out of the archive, the extraction is
					// treated as failed. P001 is reset to "start" so the next run downloads again.
					// Any exception during this check is ignored and the install continues.
					if (!Directory.Exists(this.B_VerUPPath + "\\DB") && !Directory.Exists(this.B_VerUPPath + "\\EXE"))
					{
						this.WriteFileP001("start");
						this.B_AddInGrid("Extract Currepted. Genacc Can't Update.");
						this.objlog.WriteLog("Extract Currepted. Genacc Can't Update.");
						MessageBox.Show("The archive is either in unknown formate or damaged.\nGenacc Can't Update.", "BlendSync", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						if (this.InvokeRequired)
						{
							this.Invoke(new MethodInvoker(this.Close));
						}
						else
						{
							this.Close();
						}
						// Application.Exit ends the whole process after the form closes, and
						// return skips the remaining install steps.
						Application.Exit();
						return;
					}
				}
				catch (Exception)
				{
				}
				this.B_AddInGrid(this.PR_WithPName);
				try
				{
					// Every running process with the program's name is killed so its files can be
					// replaced. A failure stops the loop, and both the failure and the remaining
					// processes are ignored.
					foreach (Process process in Process.GetProcessesByName(this.PR_WithPName))
					{
						process.Kill();
					}
				}
				catch (Exception)
				{
				}
				this.progressBar1.Value = 55;
				this.smoothProgressBar1.Value = 55;
				this.objlog.WriteLog("Stop Main Application.");
				// The database and executable are both backed up before either is overwritten by
				// the update steps that follow.
				this.B_AddInGrid("Take Database Backup.");
				this.objlog.WriteLog("Take DB BackUp.");
				this.B_TakeDB_Bkp();
				this.progressBar1.Value = 60;
				this.smoothProgressBar1.Value = 60;
				this.B_AddInGrid("Take Exe Backup.");
				this.objlog.WriteLog("Take Exe BackUp.");
				this.B_TakeExe_Bkp();
				this.progressBar1.Value = 70;
				this.smoothProgressBar1.Value = 70;
				this.B_AddInGrid("Update Database.");
				this.objlog.WriteLog("Update Database.");
				this.B_UpDateDatabase();
				this.progressBar1.Value = 80;
				this.smoothProgressBar1.Value = 80;
				this.B_AddInGrid("Update Exe.");
				this.objlog.WriteLog("Update Exe.");
				this.B_UpdateExe();
				this.progressBar1.Value = 90;
				this.smoothProgressBar1.Value = 90;
				this.B_AddInGrid("Start Application.");
				this.objlog.WriteLog("Start Application.");
				this.B_getStart();
				this.progressBar1.Value = 100;
				this.smoothProgressBar1.Value = 100;
				this.B_AddInGrid("Update Successfully.");
				// Both status files are set to "complete" only after the program has restarted, so
				// the next prompt starts a fresh download cycle.
				this.WriteFileV001("complete");
				this.WriteFileP001("complete");
				this.label1.Text = "Complate.";
				this.objlog.WriteLog("VersionUpdateHistory");
				// The history row is written last. Its failures are swallowed inside the method
				// and do not affect the finished update.
				this.VersionUpdateHistory_Insert();
				if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(this.Close));
				}
				else
				{
					this.Close();
				}
			}
			else if ((!is_Ans && status == "start") || (!is_Ans && status == "complete"))
			{
				this.objlog.WriteLog("User Reply is : " + is_Ans + " and Status is :" + status);
				this.objlog.WriteLog("Not,Want to install/Download NewVersion");
				this.WriteFileP001("notdownload");
				this.objlog.WriteLog("Write Status notdownload to P001");
				this.objlog.WriteLog("Stop BlendSync.exe");
				if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(this.Close));
				}
				else
				{
					this.Close();
				}
			}
			else if (!is_Ans && status == "download")
			{
				this.objlog.WriteLog("User Reply is : " + is_Ans + " and Status is :" + status);
				this.objlog.WriteLog("Not,Want to Update");
				this.WriteFileP001("notupdate");
				this.objlog.WriteLog("Write Status notupdate to P001");
				this.objlog.WriteLog("Stop BlendSync.exe");
				if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(this.Close));
				}
				else
				{
					this.Close();
				}
			}
			else
			{
				this.objlog.WriteLog("Stop BlendSync.exe");
				if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(this.Close));
				}
				else
				{
					this.Close();
				}
			}
		}
		/// <summary>
		/// Appends a record of the update to a text file, creating the file first if it does not
		/// exist. The client id comes from the CPRID key in Config.ini under the program's section,
		/// with "0" as the default.
		/// </summary>
		private void WriteFileServ()
		{
			this.objlog.WriteLog(this.objlk.LK_LogFile);
			IniFile iniFile = new IniFile(Application.StartupPath + "\\Config.ini");
			string clientId = iniFile.ReadSetting(this.PR_WithPName, "CPRID", 200u, "0");
			this.objlog.WriteLog("Write Server Log :" + clientId);
			if (!File.Exists("http://updates.example/AutoUpdate/UpdateInfo.txt"))
			{
				File.Create("http://updates.example/AutoUpdate/UpdateInfo.txt").Close();
			}
			using (StreamWriter streamWriter = new StreamWriter("http://updates.example/AutoUpdate/UpdateInfo.txt", true))
			{
				streamWriter.WriteLine();
				streamWriter.WriteLine("Software Name : " + this.PR_WithPName);
				streamWriter.WriteLine("Client ID : " + clientId);
				// The 12-hour format with AM/PM writes, for example, "05/03/2024 02:07:09 PM".
				streamWriter.WriteLine("Update Date Time : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt"));
			}
		}
		/// <summary>
		/// Matches WriteFileServ, except that it also calls insert_update_delete on a new clConn
		/// before appending the record.
		/// </summary>
		private void WriteFileServ_Insrt()
		{
			this.objlog.WriteLog(this.objlk.LK_LogFile);
			IniFile iniFile = new IniFile(Application.StartupPath + "\\Config.ini");
			string clientId = iniFile.ReadSetting(this.PR_WithPName, "CPRID", 200u, "0");
			this.objlog.WriteLog("Write Server Log :" + clientId);
			if (!File.Exists("http://updates.example/AutoUpdate/UpdateInfo.txt"))
			{
				File.Create("http://updates.example/AutoUpdate/UpdateInfo.txt").Close();
			}
			clConn clConn = new clConn();
			clConn.insert_update_delete(" ");
			using (StreamWriter streamWriter = new StreamWriter("http://updates.example/AutoUpdate/UpdateInfo.txt", true))
			{
				streamWriter.WriteLine();
				streamWriter.WriteLine("Software Name : " + this.PR_WithPName);
				streamWriter.WriteLine("Client ID : " + clientId);
				streamWriter.WriteLine("Update Date Time : " + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt"));
			}
		}
		/// <summary>
		/// Inserts one SoftwareVersionUpdateHistory row into the database named by
		/// _GetCFISIValueStr. Every exception is swallowed, so a failed insert is silent.
		/// </summary>
		private void VersionUpdateHistory_Insert()
		{
			try
			{
				string customerCode = "";
				DataAccess dataAccess = new DataAccess();
				// Continues only when the SQL Server reports the same machine name as this
				// computer, so the row is written only from the machine that hosts the server.
				if (Conversions.ToString(dataAccess.getdata("SELECT SERVERPROPERTY('MACHINENAME')", this.PR_Con).Rows[0][0]) == Environment.MachineName)
				{
					// An empty or whitespace-only connection string skips the insert.
					string historyConnStr = dataAccess._GetCFISIValueStr();
					if (historyConnStr.Trim() != "")
					{
						// STUFF with FOR XML PATH joins all company names and all addresses into
						// comma-separated strings. Rows "A" and "B" give ",A,B", and STUFF removes
						// the first character to leave "A,B".
						DataTable data = dataAccess.getdata("select \n stuff((select ','+ isnull(company_name,'') from companymaster  for XML PATH('')),1,1,'')  as company_name,\n stuff((select ','+ isnull(Registration_Address,'')from companymaster  for XML PATH('')),1,1,'')  as Registration_Address ", this.PR_Con);
						if (data.Rows.Count > 0)
						{
							IniFile iniFile;
							// If the client-detail ini file is missing, the customer code stays
							// "".
							if (File.Exists(DataAccess.Clientdetail_IniFilePath))
							{
								iniFile = new IniFile(DataAccess.Clientdetail_IniFilePath);
								customerCode = iniFile.ReadSetting(this.PR_WithPName, "Clientcode", 65535u, "");
							}
							SqlConnection sqlConnection = new SqlConnection();
							try
							{
								sqlConnection.ConnectionString = historyConnStr;
								sqlConnection.Open();
								// Both VersionUpdateHistory and InsertTime use the server's
								// getdate(), and Remark is always 'BlendSync'.
								string cmdText = "insert into SoftwareVersionUpdateHistory (CompanyName,CompanyAddress,ProductName,Customer_Code,Version,VersionUpdateTime,InsertTime,InsertComputerName,Remark)\n values (@CompanyName,@CompanyAddress,@ProductName,@Customer_Code,@Version,getdate(),getdate(),@InsertComputerName,'BlendSync')";
								SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection);
								sqlCommand.Parameters.AddWithValue("@CompanyName", Conversions.ToString(data.Rows[0]["company_name"]));
								sqlCommand.Parameters.AddWithValue("@CompanyAddress", Conversions.ToString(data.Rows[0]["Registration_Address"]));
								sqlCommand.Parameters.AddWithValue("@ProductName", this.PR_WithPName ?? "");
								sqlCommand.Parameters.AddWithValue("@Customer_Code", customerCode ?? "");
								sqlCommand.Parameters.AddWithValue("@Version", this.PR_AppVersion ?? "");
								sqlCommand.Parameters.AddWithValue("@InsertComputerName", Environment.MachineName);
								sqlCommand.ExecuteNonQuery();
							}
							finally
							{
								if (sqlConnection != null)
								{
									sqlConnection.Dispose();
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Disposes the designer components only on an explicit dispose. The finally block makes
		/// sure base.Dispose always runs.
		/// </summary>
		[DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && this.components != null)
				{
					this.components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
