/*
 * Checks ExportToExcel.ExportToExcelfile against the Excel interop types, whose ApplicationClass
 * has static SheetsInNewWorkbook and Running members that the tests set and read. Table builds a
 * DataTable of "row.column" cells. Saved exports the table to a temporary .xls and returns its
 * lines, which the assertions read as tab-separated text.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

public class ExportToExcelTests
{
    static DataTable Table(int columns, int rows)
    {
        DataTable dt = new DataTable();
        for (int c = 0; c < columns; c++) dt.Columns.Add("C" + c);
        for (int r = 0; r < rows; r++)
        {
            DataRow row = dt.NewRow();
            // Each cell holds its own row and column, such as "1.28", so any shift or loss of a
            // column shows in the text.
            for (int c = 0; c < columns; c++) row[c] = r + "." + c;
            dt.Rows.Add(row);
        }
        return dt;
    }

    static string[] Saved(DataTable dt)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
        Assert.True(new ExportToExcel.ExportToExcel().ExportToExcelfile(dt, path));
        string[] lines = File.ReadAllLines(path);
        File.Delete(path);
        return lines;
    }

    [Fact]
    public void SavedFileHoldsTheHeaderRowAndTheDataRowsInOrder()
    {
        Assert.Equal(new[] { "C0\tC1\tC2", "0.0\t0.1\t0.2", "1.0\t1.1\t1.2", "2.0\t2.1\t2.2" }, Saved(Table(3, 3)));
    }

    [Fact]
    public void ANewWorkbookOfOneSheetExportsToo()
    {
        // SheetsInNewWorkbook is static and shared by all tests, so it is set back to 3 in the
        // finally block.
        Microsoft.Office.Interop.Excel.ApplicationClass.SheetsInNewWorkbook = 1;
        try
        {
            Assert.Equal(new[] { "C0", "0.0" }, Saved(Table(1, 1)));
        }
        finally
        {
            Microsoft.Office.Interop.Excel.ApplicationClass.SheetsInNewWorkbook = 3;
        }
    }

    [Fact]
    public void MoreThan26ColumnsKeepsEveryColumn()
    {
        string[] lines = Saved(Table(30, 2));
        Assert.Equal(3, lines.Length);
        Assert.Equal(30, lines[0].Split('\t').Length);
        // Columns 27 to 30 come after the 26th letter column, and all four must still appear at
        // the end of the header.
        Assert.EndsWith("\tC26\tC27\tC28\tC29", lines[0]);
        Assert.EndsWith("\t1.28\t1.29", lines[2]);
    }

    [Fact]
    public void FailingExportReturnsFalse()
    {
        // The path lies inside a folder that is never created, so the save fails.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out.xls");
        // Counting the running instances before and after shows that a failed export does not
        // leave an extra instance running.
        int running = Microsoft.Office.Interop.Excel.ApplicationClass.Running;
        Assert.False(new ExportToExcel.ExportToExcel().ExportToExcelfile(Table(3, 3), path));
        Assert.Equal(running, Microsoft.Office.Interop.Excel.ApplicationClass.Running);
    }
}
