/*
 * Checks the helpers BlendSync uses on its settings files and versions: IniFile reading and
 * writing against temporary files, and FormBlendSync's static version and date comparisons. The
 * IniFile tests each use a file with a new Guid name in the temp folder and delete it at the end,
 * so no test depends on another.
 */
using System;
using System.IO;
using BlendSync;
using Xunit;

public class BlendSyncRulesTests
{
    [Fact]
    public void IniFileReadsValuesOfItsSectionAndFallsBackToTheDefault()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
        IniFile ini = new IniFile(path);
        // Reading through a path where no file exists yet returns the given default, and the read
        // must not create the file.
        Assert.Equal("0", ini.ReadSetting("Main", "Status", 200, "0"));
        Assert.False(File.Exists(path));

        // The section is spelled "main" and the key " status " with blanks, unlike the lookup, and
        // an earlier [Blend] section holds its own Version key. The reads below show that matching
        // ignores case and surrounding blanks and stays within the named section.
        File.WriteAllText(path, "[Blend]\r\nVersion=2.0.0.0\r\n\r\n[main]\r\n status = complete \r\nVersion=1.2.3.4\r\n");
        Assert.Equal("complete", ini.ReadSetting("Main", "STATUS", 200, "0"));
        Assert.Equal("1.2.3.4", ini.ReadSetting("Main", "Version", 200, "0"));
        // A size of 4 gives back the three characters "1.2", so one place of the size is not
        // filled with text.
        Assert.Equal("1.2", ini.ReadSetting("Main", "Version", 4, "0"));
        Assert.Equal("0", ini.ReadSetting("Main", "RDate", 200, "0"));
        Assert.Equal("0", ini.ReadSetting("Other", "Version", 200, "0"));
        File.Delete(path);
    }

    [Fact]
    public void IniFileWriteCreatesOrReplacesTheKeyInItsSection()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
        IniFile ini = new IniFile(path);
        ini.WriteSetting("Main", "Status", "start");
        // The appended [Blend] section has its own Status key, which the later write of "status"
        // to Main must leave alone.
        File.AppendAllText(path, "\r\n[Blend]\r\nStatus=complete\r\n");
        ini.WriteSetting("Main", "Version", "1.0.0.1");
        ini.WriteSetting("Main", "status", "download");
        ini.WriteSetting("Other", "Key", "value");
        // The replaced key keeps its place but takes the spelling of the last write, "status". The
        // new Version key goes after Main's last key and before the blank line. The new [Other]
        // section is appended at the end with no blank line before it.
        Assert.Equal(new[] { "[Main]", "status=download", "Version=1.0.0.1", "", "[Blend]", "Status=complete", "[Other]", "Key=value" }, File.ReadAllLines(path));
        File.Delete(path);
    }

    [Fact]
    public void CompareVersionsComparesPartByPart()
    {
        Assert.Equal(-1, FormBlendSync.CompareVersions("1.10.0.0", "2.0.0.0"));
        Assert.Equal(1, FormBlendSync.CompareVersions("1.0.0.1", "1.0.0.0"));
        // A leading blank on one side still compares as equal.
        Assert.Equal(0, FormBlendSync.CompareVersions(" 1.0.0.0", "1.0.0.0"));
        // When the first two parts are equal, the third part decides.
        Assert.Equal(-1, FormBlendSync.CompareVersions("1.0.0.0", "1.0.1.0"));
    }

    [Fact]
    public void CompareVersionsDateReadsTheArgumentsSlashedDate()
    {
        // The first argument is a compact yyyyMMdd date and the second a yyyy/MM/dd date. A day
        // later gives 1, the same day gives 0, and the last day of the year before gives -1.
        Assert.Equal(1, FormBlendSync.CompareVersionsDate("20240102", "2024/01/01"));
        Assert.Equal(0, FormBlendSync.CompareVersionsDate("20240101", "2024/01/01"));
        Assert.Equal(-1, FormBlendSync.CompareVersionsDate("20231231", "2024/01/01"));
    }
}
