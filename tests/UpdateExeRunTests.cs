/*
 * Runs UpdateEXE's entry point end to end against a local database server started from
 * SqlServerStandIn.exe. WithDatabase picks a port, starts the server, and loads Schema.sql and the
 * test's rows into UpdateDB. It also lays out a release folder and the installed program, then
 * rewrites this AppDomain's config file so UpdateEXE connects to that server. RunUpdateExe
 * collects the texts of the message boxes, and AppliedUpdates reads back the UpdateStatus rows the
 * program recorded. RELEASE and USER in the row scripts become the release folder and the current
 * Windows user name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.Linq;
using UpdateEXE;
using Xunit;

// UpdateEXE's run against the SQL Server stand-in; each test runs in a process of its own (see ChildProcess).
public class UpdateExeRunTests
{
    static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// The folder gets a new Guid name in each process, and each test runs in its own process.
    /// </summary>
    static readonly string Release = Path.Combine(Path.GetTempPath(), "Release-" + Guid.NewGuid());

    // Starts the stand-in with the schema and the rows, lays out the release and the installed program,
    // points the config file at the stand-in under the old key names, runs body and stops the stand-in.
    static void WithDatabase(string rows, Action body)
    {
        // Port 0 lets the operating system pick a free port, which is read and then freed for the
        // server to bind.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        using (Process server = StandIn("serve " + port + " " + data))
        {
            try
            {
                // The first line the server prints is awaited before any script is run against it.
                server.StandardOutput.ReadLine();
                File.WriteAllText(Path.Combine(data, "rows.sql"), rows.Replace("RELEASE", Release).Replace("USER", WindowsIdentity.GetCurrent().Name));
                // The schema goes first, because the row script inserts into its tables. A nonzero
                // exit code from either script fails the test.
                foreach (string script in new[] { Path.Combine(Here, "Database", "Schema.sql"), Path.Combine(data, "rows.sql") })
                    using (Process exec = StandIn("exec " + port + " UpdateDB \"" + script + "\""))
                    {
                        exec.WaitForExit();
                        Assert.Equal(0, exec.ExitCode);
                    }

                // In the program folder, Reports and Resources are emptied; in the release, they
                // are created. The test files place .rpt updates in Reports and .png updates in
                // Resources.
                foreach (string folder in new[] { "Reports", "Resources" })
                {
                    if (Directory.Exists(Path.Combine(Here, folder)))
                        Directory.Delete(Path.Combine(Here, folder), true);
                    Directory.CreateDirectory(Path.Combine(Here, folder));
                    Directory.CreateDirectory(Path.Combine(Release, folder));
                }
                // Notes.txt is removed, so its presence later shows that a copy took place.
                File.Delete(Path.Combine(Here, "Notes.txt"));
                File.Copy(Path.Combine(Here, "MgtLogExample.exe"), Path.Combine(Here, "Shop.exe"), true);
                // The installed Shop.exe is dated 2024-01-10 12:00, and the release dates are
                // compared with this. A release dated 2024-01-11 is copied, but one dated
                // 2024-01-10, meaning midnight, is not.
                File.SetLastWriteTime(Path.Combine(Here, "Shop.exe"), new DateTime(2024, 1, 10, 12, 0, 0));
                File.Copy(Path.Combine(Here, "MgtLogExample.exe"), Path.Combine(Release, "Shop.exe"), true);
                File.WriteAllText(Path.Combine(Release, "Notes.txt"), "notes");
                File.WriteAllText(Path.Combine(Release, "Reports", "Sales.rpt"), "report");
                File.WriteAllText(Path.Combine(Release, "Resources", "Logo.png"), "image");

                XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                // Any earlier appSettings section is removed, so exactly one remains.
                config.Root.Elements("appSettings").Remove();
                config.Root.Add(new XElement("appSettings",
                    Setting("ServerName", "127.0.0.1," + port), Setting("DataBaseName", "UpdateDB"),
                    Setting("UserId", "sa"), Setting("Password", "x")));
                config.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                body();
            }
            finally
            {
                // Killing the server in the finally block keeps it from outliving a failed test.
                server.Kill();
            }
        }
    }

    static Process StandIn(string arguments)
    {
        return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Here, "SqlServerStandIn.exe") + "\" " + arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
    }

    static XElement Setting(string key, string value)
    {
        return new XElement("add", new XAttribute("key", key), new XAttribute("value", value));
    }

    // Starts UpdateEXE as its Main does; returns the texts of the message boxes it showed, each closed in turn.
    static List<string> RunUpdateExe()
    {
        List<string> messages = new List<string>();
        // Main takes no arguments here, so it is invoked with null.
        ChildProcess.WithForms(() => typeof(frmUpdateExe).Assembly.EntryPoint.Invoke(null, null), form =>
        {
            // The main form is left open. Every other form is a message box whose text is read by
            // reflection from its non-public field msgbox_text before the box is closed.
            if (form is frmUpdateExe)
                return;
            messages.Add((string)form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form));
            form.Close();
        });
        return messages;
    }

    static string[] AppliedUpdates()
    {
        // Each row becomes "PCId UpdateId recent", where recent is True when the status date lies
        // within five minutes of now, in either direction.
        return new DBL.DBL().ExecuteDataTable("Select PCId, UpdateId, UpdateStatusDate From UpdateStatus Order By UpdateId").Rows.Cast<DataRow>()
            .Select(r => r[0] + " " + r[1] + " " + (Math.Abs((DateTime.Now - Convert.ToDateTime(r[2])).TotalMinutes) < 5)).ToArray();
    }

    /// <summary>
    /// One PC row for the current user, installed on 2024-01-05 with version 1.0.0.0.
    /// </summary>
    const string Pc = "INSERT INTO PCMaster (PCName, InstallDate, ExeVersion) VALUES ('USER', '2024-01-05', '1.0.0.0')\nGO\n";

    [Fact]
    public void PendingUpdatesAreCopiedToTheirFoldersAndRecordedOnce()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        // Three updates are dated 2024-02-01, one written with slashes, which is after the install
        // date. Old.rpt, dated 2024-01-01, comes before it.
        WithDatabase(Pc + "INSERT INTO VersionMaster (Version, SourcePath, [Date]) VALUES ('1.0.0.1', 'RELEASE/Shop.exe', '2024-01-01')\nGO\n"
            + "INSERT INTO UpdateMaster (FileName, UpdateDate) VALUES ('Sales.rpt', '2024-02-01'), ('Logo.png', '2024/02/01'), ('Notes.txt', '2024-02-01'), ('Old.rpt', '2024-01-01')", () =>
        {
            Assert.Equal(new[] { "Version Updated Successfully ... " }, RunUpdateExe());
            Assert.Equal("report", File.ReadAllText(Path.Combine(Here, "Reports", "Sales.rpt")));
            Assert.Equal("image", File.ReadAllText(Path.Combine(Here, "Resources", "Logo.png")));
            Assert.Equal("notes", File.ReadAllText(Path.Combine(Here, "Notes.txt")));
            // Only UpdateIds 1 to 3 are recorded for PC 1; Old.rpt, id 4, is not applied.
            Assert.Equal(new[] { "1 1 True", "1 2 True", "1 3 True" }, AppliedUpdates());

            // A second run finds all three already recorded and adds no rows.
            Assert.Equal(new[] { "Version Updated Successfully ... " }, RunUpdateExe());
            Assert.Equal(3, AppliedUpdates().Length);
        });
    }

    [Fact]
    public void ANewerReleaseDateCopiesTheRelease()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        // The version is the same, but 2024-01-11 is after Shop.exe's write time of 2024-01-10
        // 12:00, so the release is copied, Notes.txt included.
        WithDatabase(Pc + "INSERT INTO VersionMaster (Version, SourcePath, [Date]) VALUES ('1.0.0.0', 'RELEASE/Shop.exe', '2024-01-11')", () =>
        {
            Assert.Equal(new[] { "Version Updated Successfully ... " }, RunUpdateExe());
            Assert.True(File.Exists(Path.Combine(Here, "Notes.txt")));
        });
    }

    [Fact]
    public void TheSameVersionAndAnOlderDateCopyNothing()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        // 2024-01-10 means midnight, which is before Shop.exe's 12:00 write time that day, so
        // nothing is copied.
        WithDatabase(Pc + "INSERT INTO VersionMaster (Version, SourcePath, [Date]) VALUES ('1.0.0.0', 'RELEASE/Shop.exe', '2024-01-10')", () =>
        {
            Assert.Equal(new[] { "Version Updated Successfully ... " }, RunUpdateExe());
            Assert.False(File.Exists(Path.Combine(Here, "Notes.txt")));
        });
    }

    [Fact]
    public void AMissingUpdateFileIsReportedAndNotRecorded()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        WithDatabase(Pc + "INSERT INTO VersionMaster (Version, SourcePath, [Date]) VALUES ('1.0.0.0', 'RELEASE/Shop.exe', '2024-01-01')\nGO\n"
            + "INSERT INTO UpdateMaster (FileName, UpdateDate) VALUES ('Missing.rpt', '2024-02-01')", () =>
        {
            // The reported path is the release folder, then Reports, then the file name, joined
            // with backslashes.
            Assert.Equal(new[] { "Source File Doesn't exist at " + Release + "\\Reports\\Missing.rpt" }, RunUpdateExe());
            Assert.Empty(AppliedUpdates());
        });
    }

    [Fact]
    public void AFileThatCannotBeCopiedIsReportedAndNotRecorded()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        WithDatabase(Pc + "INSERT INTO VersionMaster (Version, SourcePath, [Date]) VALUES ('1.0.0.0', 'RELEASE/Shop.exe', '2024-01-01')\nGO\n"
            + "INSERT INTO UpdateMaster (FileName, UpdateDate) VALUES ('Notes.txt', '2024-02-01')", () =>
        {
            // A folder where the file goes: the copy fails.
            Directory.CreateDirectory(Path.Combine(Here, "Notes.txt"));
            try
            {
                // A failed copy shows a message in place of the success message and records no
                // row.
                Assert.DoesNotContain("Version Updated Successfully ... ", RunUpdateExe());
                Assert.Empty(AppliedUpdates());
            }
            finally
            {
                // The folder is removed, so later runs can create Notes.txt.
                Directory.Delete(Path.Combine(Here, "Notes.txt"));
            }
        });
    }

    [Fact]
    public void AnOlderUpdaterInTheReleaseIsNotCopiedOverThisOne()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        WithDatabase(Pc + "INSERT INTO VersionMaster (Version, SourcePath, [Date]) VALUES ('1.0.0.0', 'RELEASE/Shop.exe', '2024-01-01')", () =>
        {
            // 0.9.9.99 is older than this UpdateEXE's 1.0.0.0, though its digits make the larger number.
            new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new System.CodeDom.Compiler.CompilerParameters { OutputAssembly = Path.Combine(Release, "UpdateEXE.exe") },
                "[assembly: System.Reflection.AssemblyFileVersion(\"0.9.9.99\")]");
            // The run still ends with only the success message.
            Assert.Equal(new[] { "Version Updated Successfully ... " }, RunUpdateExe());
        });
    }
}
