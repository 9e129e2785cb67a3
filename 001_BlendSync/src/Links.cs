namespace BlendSync
{
    /// <summary>
    /// Addresses on the update server: BlendSync's own settings and program, and the settings,
    /// package and log of the product it updates.
    /// </summary>
    public class Links
    {
        public string LK_BS_V001 = "";
        public string LK_BS_P001 = "";
        public string LK_BlendApp = "";
        public string LK_App = "";
        public string LK_LogFile = "";

        public void SetLinks(string productName)
        {
            LK_BS_V001 = "http://updates.example/BlendSync/BlendSync_V001.ini";
            LK_BlendApp = "http://updates.example/BlendSync/BlendSync.exe";
            LK_BS_P001 = "http://updates.example/" + productName + "/BlendSync_P001.ini";
            LK_App = "http://updates.example/" + productName + "/VersionUpdate.zip";
            LK_LogFile = "http://updates.example/AutoUpdate/UpdateInfo.txt";
        }
    }
}
