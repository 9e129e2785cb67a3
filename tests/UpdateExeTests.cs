/*
 * Checks that frmUpdateExe's Load handler rewrites the config file of its AppDomain. The old
 * appSettings keys are renamed to DBServer, DBName, DBUser and DBPassword with their values kept,
 * and a connstate key with the value MasterDB is added. LoadProbe exposes the protected OnLoad so
 * Load runs without the form being shown, and RaiseLoadOfNewForm does this inside a second
 * AppDomain whose config is the temporary file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UpdateEXE;
using Xunit;

public class UpdateExeTests
{
    class LoadProbe : frmUpdateExe
    {
        public void RaiseLoad() { OnLoad(EventArgs.Empty); }
    }

    static void RaiseLoadOfNewForm()
    {
        // The using block disposes the form once Load has run.
        using (LoadProbe form = new LoadProbe())
            form.RaiseLoad();
    }

    [Fact]
    public void LoadRenamesTheOldSettingsAndAddsConnstate()
    {
        string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
        File.WriteAllText(config, "<configuration><!-- settings --><appSettings>"
            + "<add key=\"ServerName\" value=\"srv\" /><add key=\"DataBaseName\" value=\"db\" />"
            + "<add key=\"UserId\" value=\"usr\" /><add key=\"Password\" value=\"pwd\" />"
            + "</appSettings></configuration>");
        // frmUpdateExe_Load edits the config file of its AppDomain, so it runs in one whose config is that file.
        AppDomain domain = AppDomain.CreateDomain("UpdateEXE", null, new AppDomainSetup
        {
            ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
            ConfigurationFile = config
        });
        try
        {
            // DoCallBack takes a static method, so the work lives in RaiseLoadOfNewForm.
            domain.DoCallBack(RaiseLoadOfNewForm);
        }
        finally
        {
            // The domain is unloaded before the file is read back and deleted.
            AppDomain.Unload(domain);
        }
        var settings = XDocument.Load(config).Descendants("add")
            .Select(a => (string)a.Attribute("key") + "=" + (string)a.Attribute("value"));
        // The keys must come back in this order, with the added connstate last.
        Assert.Equal(new[] { "DBServer=srv", "DBName=db", "DBUser=usr", "DBPassword=pwd", "connstate=MasterDB" }, settings);
        File.Delete(config);
    }
}
