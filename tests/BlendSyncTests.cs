/*
 * Drives the whole BlendSync program from its entry point. Each test reruns itself in a separate
 * process through ChildProcess.Ran, and there the static constructor starts a local HTTP server
 * over the Site folder. Serve writes the server's settings files, Run invokes Main with a command
 * line, and the onForm callback inspects and clicks whatever form comes up on top. The results are
 * then read from files under Application.StartupPath: the dated VerUpdate folder, the application
 * settings copied there, MLF.txt and the batch files the program writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BlendSync;
using Xunit;

public class BlendSyncTests
{
    /// <summary>
    /// The folder gets a new Guid name in each process, so each child test serves its own folder.
    /// </summary>
    static readonly string Site = Path.Combine(Path.GetTempPath(), "BlendSyncSite-" + Guid.NewGuid());
    /// <summary>
    /// The tests read the downloaded files from this folder, named after the "Shop" argument and
    /// today's date in yyyyMMdd form.
    /// </summary>
    static readonly string UpdateFolder = Path.Combine(Application.StartupPath, "BlendTemp", "Shop", DateTime.Now.ToString("yyyyMMdd"), "VerUpdate");
    static readonly string[] Args = { "Data#Source=.;Initial#Catalog=Shop", "No", "Shop", "1.0.0.0", "2024/01/01", "/opt/Shop", "Shop" };

    static BlendSyncTests()
    {
        // The host process only launches the children, so it starts no server.
        if (!ChildProcess.InChild)
            return;
        // The update server stand-in, reached as the proxy of http://updates.example/ as http_proxy does.
        int port = ((IPEndPoint)UpdateServer.Start(0, Site).LocalEndpoint).Port;
        // Every WebRequest that has no proxy of its own now goes to the local server, whatever
        // host its URL names.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    // The server's settings files; what an earlier run left in the program folder is cleared.
    static void Serve(string blendVersion, string appVersion, string appStatus = "start", string appDate = "20240101")
    {
        Directory.CreateDirectory(Path.Combine(Site, "BlendSync"));
        Directory.CreateDirectory(Path.Combine(Site, "Shop"));
        File.WriteAllText(Path.Combine(Site, "BlendSync", "BlendSync_V001.ini"), "[Blend]\r\nStatus=complete\r\nVersion=" + blendVersion + "\r\nRDate=20240101\r\n");
        // The application's settings. The tests change its Status, Version and RDate to steer the
        // program.
        File.WriteAllText(Path.Combine(Site, "Shop", "BlendSync_P001.ini"), "[Main]\r\nStatus=" + appStatus + "\r\nVersion=" + appVersion + "\r\nRDate=" + appDate + "\r\n");
        if (Directory.Exists(Path.Combine(Application.StartupPath, "BlendTemp")))
            Directory.Delete(Path.Combine(Application.StartupPath, "BlendTemp"), true);
        // File.Delete raises no error when the file does not exist, so the first run needs no
        // check here.
        File.Delete(Path.Combine(Application.StartupPath, "MLF.txt"));
    }

    // Runs BlendSync's Main; each form that comes up on top is handed once to onForm.
    static void Run(string[] args, Action<Form> onForm)
    {
        // The entry point is invoked in this process and on this thread, so Main's message loop
        // runs here and the WithForms timer ticks inside that loop.
        ChildProcess.WithForms(() => typeof(FormBlendSync).Assembly.EntryPoint.Invoke(null, new object[] { args }), onForm);
    }

    /// <summary>
    /// Finds the button by control name anywhere in the form's tree. If no such button exists, the
    /// indexing throws, and WithForms passes that failure on to the test.
    /// </summary>
    static void Click(Form form, string button)
    {
        ((Button)form.Controls.Find(button, true)[0]).PerformClick();
    }

    static NotifyIcon TrayIcon(Form form)
    {
        // notifyIcon1 is a private field, so it is read by reflection. If the name does not match,
        // GetField returns null and the call throws.
        return (NotifyIcon)typeof(FormBlendSync).GetField("notifyIcon1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    static string AppStatus()
    {
        // Reads the settings file the program copies into UpdateFolder. An empty string means the
        // file or the key is missing.
        return new IniFile(Path.Combine(UpdateFolder, "BlendSync_P001.ini")).ReadSetting("Main", "Status", 200, "");
    }

    [Fact]
    public void SevenArgumentStartWithNoUpdateShowsItsStepsAndStaysInTheTray()
    {
        // In the host, this runs the test in a child process and returns. The rest of the test
        // runs only in the child, and every test below follows this pattern.
        if (ChildProcess.Ran(GetType()))
            return;
        Serve("1.0.0.0", "1.0.0.0");
        // These are files the program writes into its own folder. They are deleted first, so
        // finding them later shows that this run made them.
        string[] made = { "batch.bat", "batch_a.bat", Path.Combine("CustomView", "sql_view.txt") };
        foreach (string file in made)
            File.Delete(Path.Combine(Application.StartupPath, file));
        string[] rows = null;
        bool inTray = false;
        Run(Args, form =>
        {
            DataGridView grid = (DataGridView)form.Controls.Find("dgvStatus", true)[0];
            // Each row becomes "step status", as read from the grid when the main form first
            // shows.
            rows = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["gtxtParticular"].Value + " " + r.Cells["gtxtStatus"].Value).ToArray();
            inTray = TrayIcon(form).Visible;
            // button1 ends the run.
            Click(form, "button1");
        });
        // The last step is still at "Process" when the form first shows.
        Assert.Equal(new[] { "Extract Files. Complete", "BlendSync Settings. Complete", "Read Files. Complete", "Check Version. Process" }, rows);
        Assert.True(inTray);
        Assert.True(File.Exists(Path.Combine(UpdateFolder, "BlendSync_V001.ini")));
        Assert.Equal("start", AppStatus());
        // With equal versions and dates, this line is logged and the status stays "start".
        Assert.Contains("No New Version Available.", File.ReadAllText(Path.Combine(Application.StartupPath, "MLF.txt")));
        // The files made at the start are closed again: they can be written.
        foreach (string file in made)
            new StreamWriter(Path.Combine(Application.StartupPath, file)).Close();
    }

    [Fact]
    public void NewerBlendSyncIsDownloadedAndItsRestartWritten()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        Serve("9.0.0.0", "1.0.0.0");
        File.WriteAllText(Path.Combine(Site, "BlendSync", "BlendSync.exe"), "new BlendSync");
        Run(Args, form => Click(form, "button1"));
        Assert.Equal("new BlendSync", File.ReadAllText(Path.Combine(UpdateFolder, "BlendSync.exe")));
        // The restart line passes all seven arguments on, in their order, separated by spaces.
        Assert.Contains("start BlendSync.exe Data#Source=.;Initial#Catalog=Shop No Shop 1.0.0.0 2024/01/01 /opt/Shop Shop",
            File.ReadAllText(Path.Combine(Application.StartupPath, "c_blend.bat")));
    }

    [Fact]
    public void NewerReleaseDateOfTheSameVersionAsksToDownloadIt()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        // Same version, but 20240102 is a day after the 2024/01/01 argument, so a download is
        // offered.
        Serve("1.0.0.0", "1.0.0.0", appDate: "20240102");
        frmAlerts alert = null;
        Run(Args, form =>
        {
            // The cast requires the alert to be the first visible form on top. btnNo then ends the
            // run.
            alert = (frmAlerts)form;
            Click(form, "btnNo");
        });
        Assert.Equal("A new version Available.", alert.Is_Title);
        Assert.Equal("Shop (1.0.0.0)", alert.Is_Ver);
        Assert.Equal("download ?", alert.Is_Down);
        Assert.Equal("1.0.0.0", alert._PR_AppVersion);
    }

    [Fact]
    public void YesDownloadsTheNewVersionThenAsksToInstallIt()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        Serve("1.0.0.0", "1.0.0.1");
        // A 300000-byte body in a repeating 0 to 255 pattern, compared byte for byte after the
        // download.
        File.WriteAllBytes(Path.Combine(Site, "Shop", "VersionUpdate.zip"), Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray());
        List<string> titles = new List<string>();
        Run(Args, form =>
        {
            if (form is frmAlerts)
            {
                titles.Add(((frmAlerts)form).Is_Title);
                // Yes on the first alert starts the download. The second alert offers the install,
                // and No declines it, which leaves the status at "notupdate".
                Click(form, titles.Count == 1 ? "btnYes" : "btnNo");
            }
        });
        Assert.Equal(new[] { "A new version Available.", "A new version is already downloaded" }, titles);
        Assert.Equal(File.ReadAllBytes(Path.Combine(Site, "Shop", "VersionUpdate.zip")), File.ReadAllBytes(Path.Combine(UpdateFolder, "VersionUpdate.zip")));
        Assert.Equal("notupdate", AppStatus());
    }

    [Fact]
    public void AFailedDownloadKeepsTheStatusAndAsksNoMore()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        // No VersionUpdate.zip is served here, so the download fails.
        Serve("1.0.0.0", "1.0.0.1");
        int alerts = 0;
        Run(Args, form =>
        {
            // Only the first alert gets Yes. Any other form, such as an error box, is closed, and
            // the count then shows that no second alert came.
            if (form is frmAlerts && ++alerts == 1)
                Click(form, "btnYes");
            else
                form.Close();
        });
        Assert.Equal(1, alerts);
        Assert.Equal("start", AppStatus());
    }

    [Fact]
    public void YesAfterAnEarlierNotupdateInstallsAndStopsAtADamagedArchive()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        Serve("1.0.0.0", "1.0.0.1");
        Directory.CreateDirectory(UpdateFolder);
        File.WriteAllText(Path.Combine(UpdateFolder, "BlendSync_P001.ini"), "[Main]\r\nStatus=notupdate\r\nVersion=1.0.0.1\r\nRDate=20240101\r\n");
        Run(Args, form =>
        {
            if (form is frmAlerts)
                Click(form, "btnYes");
            else
                form.Close();
        });
        string log = File.ReadAllText(Path.Combine(Application.StartupPath, "MLF.txt"));
        Assert.Contains("Yes,Want to update.", log);
        Assert.Contains("Extract Currepted.", log);
        Assert.Equal("start", AppStatus());
    }

    [Fact]
    public void DecliningTheNewVersionWritesNotdownloadAndCloses()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        Serve("1.0.0.0", "1.0.0.1");
        // No on the first alert writes "notdownload" and ends the run.
        Run(Args, form => Click(form, "btnNo"));
        Assert.Equal("notdownload", AppStatus());
    }

    [Fact]
    public void ForceFullAsksEvenForTheSameVersion()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        Serve("1.0.0.0", "1.0.0.0");
        bool asked = false;
        // An eighth argument "Y" forces the offer even though the versions and dates match.
        Run(Args.Concat(new[] { "Y" }).ToArray(), form =>
        {
            // asked holds only the kind of the last form handed over, so the assertion also
            // requires that no other form comes up after the alert.
            asked = form is frmAlerts;
            Click(form, asked ? "btnNo" : "button1");
        });
        Assert.True(asked);
    }

    [Fact]
    public void TwoArgumentStartDownloadsTheProgramAndStartsIt()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        Serve("1.0.0.0", "1.0.0.0");
        // Any executable serves as the downloaded program. Once started, it is expected to write
        // "Update finished." to example.log in its working directory.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MgtLogExample.exe"), Path.Combine(Site, "Shop", "Support.exe"), true);
        string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string folder = Environment.CurrentDirectory;
        // The started program inherits this working directory, so its log lands in the new empty
        // folder.
        Environment.CurrentDirectory = work;
        try
        {
            // The two-argument form gives the URL and the file name to save under, and no form
            // needs handling.
            Run(new[] { "http://updates.example/Shop/Support.exe", "Support.exe" }, form => { });
        }
        finally
        {
            Environment.CurrentDirectory = folder;
        }
        Assert.Equal(File.ReadAllBytes(Path.Combine(Site, "Shop", "Support.exe")), File.ReadAllBytes(Path.Combine(Application.StartupPath, "Support.exe")));
        string log = Path.Combine(work, "example.log");
        // The program runs on its own, so the log is polled up to 100 times at 100 ms intervals,
        // about ten seconds.
        for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("Update finished.")); i++)
            Thread.Sleep(100);
        Assert.Contains("Update finished.", File.ReadAllText(log));
    }

    [Fact]
    public void HideGoesToTheTrayAndDoubleClickingTheIconRestores()
    {
        if (ChildProcess.Ran(GetType()))
            return;
        Serve("1.0.0.0", "1.0.0.0");
        bool hidden = false, restored = false;
        Run(Args, form =>
        {
            NotifyIcon icon = TrayIcon(form);
            // button2 hides the form and shows the tray icon.
            Click(form, "button2");
            hidden = !form.Visible && icon.Visible;
            // OnDoubleClick is not public, so the double click a user would make is raised by
            // reflection.
            typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icon, new object[] { EventArgs.Empty });
            restored = form.Visible && form.WindowState == FormWindowState.Normal && !icon.Visible;
            // button1 ends the run.
            Click(form, "button1");
        });
        Assert.True(hidden);
        Assert.True(restored);
    }
}
