/*
 * Checks MgtLog's LogDetail on a temporary file. The constructor creates the file, and each
 * WriteLog call appends one line that starts with [dd_MM_yyyy] and a second bracketed field.
 * ReadLog and TotalLines read back the same lines. The assembly attribute turns off parallel test
 * runs for all test classes.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using MgtLog;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MgtLogTests
{
    [Fact]
    public void WriteLogAppendsDatedLinesThatReadLogAndTotalLinesSee()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        LogDetail log = new LogDetail(path);
        Assert.True(File.Exists(path));
        Assert.Equal(0, log.TotalLines());

        log.WriteLog("first");
        log.WriteLog("second");

        string[] lines = log.ReadLog().TrimEnd().Split('\n');
        Assert.Equal(2, log.TotalLines());
        Assert.Matches(new Regex(@"^\[\d\d_\d\d_\d{4}\] \[[^\]]+\] first\r?$"), lines[0]);
        Assert.EndsWith("] second", lines[1].TrimEnd('\r'));
        Assert.StartsWith(DateTime.Now.ToString("[dd_MM_yyyy]"), lines[0]);
        File.Delete(path);
    }
}
