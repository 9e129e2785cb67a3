/*
 * Copies a DataTable into a new Excel workbook through COM automation, then either shows it or
 * saves it to a file. Both public overloads call one private routine. That routine builds a
 * two-dimensional array with the column names in row 0 and the data below it. It works out the
 * letters of the last column and writes the whole block into one freshly added sheet with a single
 * range assignment. It then bolds the header row, fits the column widths, and either makes Excel
 * visible or saves, closes and quits it, with any exception giving false.
 */
namespace ExportToExcel
{
   using System;
   using System.Data;
   using System.Data.OleDb;
   using System.Data.Odbc;
   using Excel = Microsoft.Office.Interop.Excel;
   using System.Reflection;

   public class ExportToExcel
   {
      /// <summary>
      /// An empty path selects the visible-window branch, so this overload never writes a file.
      /// </summary>
      public bool ExportToExcelfile(System.Data.DataTable dt)
      {
         return MainExportToExcelfile(dt, "");
      }
      public bool ExportToExcelfile(System.Data.DataTable dt, String SavePath)
      {
         return MainExportToExcelfile(dt, SavePath);
      }
      private bool MainExportToExcelfile(System.Data.DataTable dt,
     String SavePath)
      {
         // Set only after every COM call has succeeded; the catch block leaves it false.
         bool flag = false;
         Excel.Application myexcel = null;
         Excel.Workbook wBook = null;
         try
         {
            myexcel =
                 new Excel.Application();
            wBook = myexcel.Workbooks.Add(
                   System.Reflection.Missing.Value);

            int idx = 0;
            // Row 0 holds the headers, so data row r lands at index r+1; with no data rows the
            // array still has the header row.
            object[,] _objExcel = new object[dt.Rows.Count + 1, dt.Columns.Count];
            for (var colNum = 0; colNum < dt.Columns.Count; colNum++)
            {
               _objExcel[0, colNum] = dt.Columns[colNum].ColumnName;
            }

            for (var colNum = 0; colNum < dt.Columns.Count; colNum++)
            {
               for (var rowNum = 0; rowNum < dt.Rows.Count; rowNum++)
               {
                  _objExcel[rowNum + 1, colNum] = dt.Rows[rowNum].ItemArray[colNum];
               }
            }

            string ExcelColumns = String.Empty;
            string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            int columnIndex = alphabet.Length;
            // At most two letters are produced: for 28 columns, (27/26)-1 = 0 gives A and 27%26 =
            // 1 gives B, so AB; for 3 columns the result is just C. With zero columns the index is
            // -1, Substring throws, and the method returns false.
            if (dt.Columns.Count > columnIndex)
            {
               ExcelColumns = alphabet.Substring(((dt.Columns.Count - 1) / columnIndex) - 1, 1);
            }
            ExcelColumns += alphabet.Substring(((dt.Columns.Count - 1) % columnIndex), 1);

            // The new sheet goes before the first one, which is deleted once it is no longer the
            // only sheet, so its name is free for the new one.
            var workSheet = (Excel.Worksheet)wBook.Sheets.Add(
               wBook.Sheets[++idx],
               System.Reflection.Missing.Value,
               1,
               Excel.XlSheetType.xlWorksheet);
            ((dynamic)wBook.Sheets.get__Default(2)).Delete();
            workSheet.Name = "Sheet1";

            // For 28 columns and 10 rows this is A1:AB11, which has the same shape as _objExcel.
            var endCell = String.Format("A1:{0}{1}", ExcelColumns, dt.Rows.Count + 1); // extra 1 è per la prima riga – name colonne
            // One assignment sends the whole array across COM, instead of one call per cell.
            workSheet[endCell, System.Reflection.Missing.Value].Value2 = _objExcel;

            ((Excel.Range)workSheet.Rows[1, System.Reflection.Missing.Value]).Font.Bold = true;

            // AutoFit the columns.
            Excel.Range range = workSheet[endCell, System.Reflection.Missing.Value];
            range.Columns.AutoFit();

            if (SavePath == "")
            {
               myexcel.Visible = true;
            }
            else
            {
               wBook.SaveAs(SavePath,
                         Excel.XlFileFormat.xlWorkbookNormal,
                   System.Reflection.Missing.Value,
                   System.Reflection.Missing.Value,
                   System.Reflection.Missing.Value,
                   System.Reflection.Missing.Value,
                   Excel.XlSaveAsAccessMode.xlExclusive,
                   System.Reflection.Missing.Value,
                   System.Reflection.Missing.Value,
                   System.Reflection.Missing.Value,
                   System.Reflection.Missing.Value,
                   System.Reflection.Missing.Value);
               // Closing the workbook before Quit, and clearing both references, lets the Excel
               // process end once its wrappers are freed.
               wBook.Close(true,
                   System.Reflection.Missing.Value,
                   System.Reflection.Missing.Value);
               wBook = null;
               myexcel.Quit();
               myexcel = null;
            }
            releaseObject(myexcel);
            // Forces collection and finalization of wrappers that only the garbage collector still
            // holds, so their COM references are released now.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            flag = true;
         }
         catch
         {
            // The hidden instance is closed without saving and quit, so it does not keep running.
            try
            {
               if (wBook != null)
                  wBook.Close(false,
                      System.Reflection.Missing.Value,
                      System.Reflection.Missing.Value);
            }
            catch
            { }
            try
            {
               if (myexcel != null)
                  myexcel.Quit();
            }
            catch
            { }
            releaseObject(myexcel);
         }
         // Any exception is reported as false.
         return flag;
      }
      /// <summary>
      /// Decrements the runtime callable wrapper's reference count; any exception from the release
      /// is swallowed, and a collection runs either way.
      /// </summary>
      private static void releaseObject(object obj)
      {
         try
         {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
            obj = null;
         }
         catch (Exception)
         {
            obj = null;
         }
         finally
         {
            GC.Collect();
         }
      }
   }
}
