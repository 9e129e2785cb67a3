using System;
using System.Data;
using System.IO;

// Exports a table of three rows and three columns once shown (the stand-in prints the sheet) and once saved to
// example.xls in the current folder, then prints the results and the saved file.
class Program
{
    static void Main()
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("Id");
        dt.Columns.Add("Name");
        dt.Columns.Add("Version");
        dt.Rows.Add(1, "BlendSync", "1.0.0.1");
        dt.Rows.Add(2, "UpdateEXE", "1.0.0.2");
        dt.Rows.Add(3, "MgtLog", "1.0.0.3");

        ExportToExcel.ExportToExcel export = new ExportToExcel.ExportToExcel();
        Console.WriteLine("Shown: " + export.ExportToExcelfile(dt));
        Console.WriteLine("Saved: " + export.ExportToExcelfile(dt, "example.xls"));
        Console.Write(File.ReadAllText("example.xls"));
    }
}
