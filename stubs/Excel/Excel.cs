// A stand-in for Excel, which can't run here (there is no Excel and no COM under Mono): the managed class that
// Excel.Application's CoClass names, with the workbooks, sheets and ranges ExportToExcel uses. A sheet keeps its
// cells, its name and its bold row; SaveAs writes the cells as tab-separated text, one line per row, and
// Visible = true prints the same lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
   public class ApplicationClass : Application
   {
      private readonly WorkbooksClass workbooks = new WorkbooksClass();
      private bool visible;
      public Workbooks Workbooks { get { return workbooks; } }
      public bool Visible
      {
         get { return visible; }
         set
         {
            visible = value;
            if (value)
               foreach (WorkbookClass book in workbooks.Books)
                  foreach (string line in book.Sheets.Active.Lines()) Console.WriteLine(line);
         }
      }
      // Excel's setting of how many sheets a new workbook has; Running counts the instances not yet quit.
      public static int SheetsInNewWorkbook = 3;
      public static int Running;
      public ApplicationClass() { Running++; }
      public void Quit() { Running--; }
   }

   public class WorkbooksClass : Workbooks
   {
      public readonly List<WorkbookClass> Books = new List<WorkbookClass>();
      public Workbook Add(object Template) { Books.Add(new WorkbookClass()); return Books[Books.Count - 1]; }
      IEnumerator IEnumerable.GetEnumerator() { return Books.GetEnumerator(); }
   }

   public class WorkbookClass : Workbook
   {
      public readonly SheetsClass Sheets = new SheetsClass();
      Sheets _Workbook.Sheets { get { return Sheets; } }
      public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
         object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
         object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
      {
         File.WriteAllLines((string)Filename, Sheets.Active.Lines());
      }
      public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
   }

   // A new workbook has SheetsInNewWorkbook sheets; Add makes the new sheet the active one.
   public class SheetsClass : Sheets
   {
      public readonly List<WorksheetClass> List = new List<WorksheetClass>();
      public WorksheetClass Active;
      private int made;
      public SheetsClass() { for (int i = 0; i < ApplicationClass.SheetsInNewWorkbook; i++) List.Add(New()); Active = List[0]; }
      private WorksheetClass New() { return new WorksheetClass(this) { Name = "Sheet" + ++made }; }
      // One worksheet, before Before, as the code calls it.
      public object Add(object Before, object After, object Count, object Type)
      {
         Active = New();
         List.Insert(List.IndexOf((WorksheetClass)Before), Active);
         return Active;
      }
      public object this[object Index] { get { return List[(int)Index - 1]; } }
      public object get__Default(object Index) { return this[Index]; }
      IEnumerator IEnumerable.GetEnumerator() { return List.GetEnumerator(); }
   }

   public class WorksheetClass : Worksheet
   {
      private readonly SheetsClass sheets;
      private readonly Dictionary<Tuple<int, int>, object> cells = new Dictionary<Tuple<int, int>, object>();
      private int lastRow, lastColumn;
      public int BoldRow;
      public WorksheetClass(SheetsClass sheets) { this.sheets = sheets; }
      public string Name { get; set; }
      public void Delete()
      {
         if (sheets.List.Count == 1)
            throw new InvalidOperationException("The last sheet of a workbook can't be deleted.");
         sheets.List.Remove(this);
         if (sheets.Active == this) sheets.Active = sheets.List[0];
      }
      // Cell1 is an address such as "A1:AD4" (rows and columns from 1).
      public Range this[object Cell1, object Cell2]
      {
         get
         {
            string[] ends = ((string)Cell1).Split(':');
            int[] first = Cell(ends[0]), last = Cell(ends[ends.Length - 1]);
            return new RangeClass(this, first[0], first[1], last[0], last[1]);
         }
      }
      public Range Rows { get { return new RangeClass(this, 1, 1, 1048576, 16384); } }
      private static int[] Cell(string address)
      {
         int column = 0, i = 0;
         for (; char.IsLetter(address[i]); i++) column = column * 26 + address[i] - 'A' + 1;
         return new[] { int.Parse(address.Substring(i)), column };
      }
      public void Set(int row, int column, object value)
      {
         cells[Tuple.Create(row, column)] = value;
         lastRow = Math.Max(lastRow, row);
         lastColumn = Math.Max(lastColumn, column);
      }
      public string[] Lines()
      {
         return Enumerable.Range(1, lastRow).Select(row => string.Join("\t", Enumerable.Range(1, lastColumn).Select(column =>
            cells.TryGetValue(Tuple.Create(row, column), out object value) ? Convert.ToString(value) : ""))).ToArray();
      }
   }

   // A block of cells; it is its own Font, whose Bold marks its first row as the sheet's bold row.
   public class RangeClass : Range, Font
   {
      private readonly WorksheetClass sheet;
      private readonly int top, left, bottom, right;
      public RangeClass(WorksheetClass sheet, int top, int left, int bottom, int right)
      {
         this.sheet = sheet;
         this.top = top; this.left = left; this.bottom = bottom; this.right = right;
      }
      public Range Columns { get { return this; } }
      public object AutoFit() { return true; }
      public Font Font { get { return this; } }
      public object Bold { get { return sheet.BoldRow == top; } set { if (true.Equals(value)) sheet.BoldRow = top; } }
      // Item(RowIndex), as on Rows: that row of the range.
      public object this[object RowIndex, object ColumnIndex]
      {
         get { int row = top + (int)RowIndex - 1; return new RangeClass(sheet, row, left, row, right); }
         set { throw new NotSupportedException(); }
      }
      // Array cells beyond the range are dropped; cells of the sheet outside it stay as they were.
      public object Value2
      {
         get { throw new NotSupportedException(); }
         set
         {
            object[,] values = (object[,])value;
            for (int r = 0; r < values.GetLength(0) && top + r <= bottom; r++)
               for (int c = 0; c < values.GetLength(1) && left + c <= right; c++)
                  sheet.Set(top + r, left + c, values[r, c]);
         }
      }
      IEnumerator IEnumerable.GetEnumerator() { throw new NotSupportedException(); }
   }
}
