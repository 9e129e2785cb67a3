using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// BlendSync and UpdateEXE work in their own folder, Application.StartupPath, which Mono takes from the
/// command line: their tests run in a process of their own, this assembly started from the test output
/// folder, beside the programs.
/// </summary>
public static class ChildProcess
{
    const string Passed = "child test passed";
    public static bool InChild { get; private set; }

    // args[0] is "Class.Method" of the test to run.
    public static int Main(string[] args)
    {
        InChild = true;
        string[] test = args[0].Split('.');
        Type type = typeof(ChildProcess).Assembly.GetType(test[0]);
        try
        {
            type.GetMethod(test[1]).Invoke(Activator.CreateInstance(type), null);
            Console.WriteLine(Passed);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException);
        }
        // The exit code is not the verdict: Mono's tray icon may crash the process as it ends, once a balloon was shown.
        return 0;
    }

    // In the test host: runs the calling test in a process of its own and returns true.
    public static bool Ran(Type type, [CallerMemberName] string test = null)
    {
        if (InChild)
            return false;
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.exe") + "\" " + type.Name + "." + test)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        using (Process child = Process.Start(start))
        {
            child.BeginErrorReadLine();
            string output = child.StandardOutput.ReadToEnd();
            child.WaitForExit();
            Assert.True(output.Contains(Passed), output);
        }
        return true;
    }

    // Runs work; each form that comes up on top while it runs (a dialog, a message box) is handed once to onForm.
    public static void WithForms(Action work, Action<Form> onForm)
    {
        HashSet<Form> seen = new HashSet<Form>();
        Exception failure = null;
        Stopwatch watch = Stopwatch.StartNew();
        using (Timer timer = new Timer { Interval = 200 })
        {
            timer.Tick += delegate
            {
                // A tray icon's balloon is a form of its own; it is passed over.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().DeclaringType != typeof(NotifyIcon));
                try
                {
                    if (watch.Elapsed.TotalSeconds > 30)
                        throw new TimeoutException("the program did not end");
                    if (top != null && top.Visible && seen.Add(top))
                        onForm(top);
                }
                catch (Exception e)
                {
                    failure = e;
                    Application.Exit();
                }
            };
            timer.Start();
            work();
        }
        if (failure != null)
            throw failure;
    }
}
