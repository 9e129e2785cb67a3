/*
 * Declares the part of the Excel automation object model that the exporter uses: application,
 * workbook collection, workbooks, sheet collection, worksheets, ranges, fonts and a few enums.
 * Each interface is bound by its COM GUID, and TypeIdentifier marks it as an equivalent type, so
 * it matches the Excel type library by GUID rather than by assembly identity. Calls dispatch
 * through the listed DispIds. Parameters marked MarshalAs Struct travel as VARIANTs, which is why
 * most values are typed object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;


namespace Microsoft.Office.Interop.Excel
{
   [ComImport]
   [Guid("0002084D-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
   public interface Font
   {
      /// <summary>
      /// Typed object because the property is a VARIANT; the exporter only sets it to true for the
      /// header row.
      /// </summary>
      object Bold
      {
         [MethodImpl(MethodImplOptions.PreserveSig)]
         [return: MarshalAs(UnmanagedType.Struct)]
         [DispId(96)]
         get;
         [param: In]
         [param: MarshalAs(UnmanagedType.Struct)]
         [MethodImpl(MethodImplOptions.PreserveSig)]
         [DispId(96)]
         set;
      }
   }
   
   [Guid("00020846-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [ComImport]
   [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
   public interface Range : IEnumerable
   {
      /// <summary>
      /// Called on the Columns of the written range to size each column to its content.
      /// </summary>
      [DispId(237)]
      [MethodImpl(MethodImplOptions.PreserveSig)]
      [return: MarshalAs(UnmanagedType.Struct)]
      object AutoFit();
      Range Columns
      {
         [MethodImpl(MethodImplOptions.PreserveSig)]
         [return: MarshalAs(UnmanagedType.Interface)]
         [DispId(241)]
         get;
      }      
      /// <summary>
      /// The default member at DispId 0; the exporter calls it as Rows[1, Missing] to pick the
      /// first row, and the result comes back as object, so it must be cast to Range.
      /// </summary>
      [IndexerName("_Default")]
      object this[[In] [Optional] [MarshalAs(UnmanagedType.Struct)] object RowIndex, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object ColumnIndex]
      {
         [MethodImpl(MethodImplOptions.PreserveSig)]
         [return: MarshalAs(UnmanagedType.Struct)]
         [DispId(0)]
         get;
         [param: In]
         [param: Optional]
         [param: MarshalAs(UnmanagedType.Struct)]
         [MethodImpl(MethodImplOptions.PreserveSig)]
         [DispId(0)]
         set;
      }
      Font Font
      {
         [MethodImpl(MethodImplOptions.PreserveSig)]
         [DispId(146)]
         [return: MarshalAs(UnmanagedType.Interface)]
         get;
      }
      /// <summary>
      /// Receives the whole object[,] in one call; the exporter sizes the target range to the
      /// array's bounds.
      /// </summary>
      object Value2
      {
         [return: MarshalAs(UnmanagedType.Struct)]
         [DispId(1388)]
         [MethodImpl(MethodImplOptions.PreserveSig)]
         get;
         [MethodImpl(MethodImplOptions.PreserveSig)]
         [param: In]
         [param: MarshalAs(UnmanagedType.Struct)]
         [DispId(1388)]
         set;
      }

   }

   [Guid("000208D7-0000-0000-C000-000000000046")]
   [ComImport]
   [TypeIdentifier]
   public interface Sheets : IEnumerable
   {
      /// <summary>
      /// LCIDConversion(4) makes the runtime insert the locale identifier after the four declared
      /// arguments; the exporter passes the first sheet as Before, Missing for After and 1 for
      /// Count.
      /// </summary>
      [return: MarshalAs(UnmanagedType.IDispatch)]
      [LCIDConversion(4)]
      [DispId(181)]
      object Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Before,[In][Optional][MarshalAs(UnmanagedType.Struct)] object After,[In][Optional][MarshalAs(UnmanagedType.Struct)] object Count,[In][Optional][MarshalAs(UnmanagedType.Struct)] object Type);
      object this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
      {
         [return: MarshalAs(UnmanagedType.IDispatch)]
         [DispId(170)]
         get;
      }
      /// <summary>
      /// DispId 0 fetches a sheet by 1-based index as a bare IDispatch; the exporter deletes its
      /// result through a dynamic call.
      /// </summary>
      [DispId(0)]
      [SpecialName]
      [return: MarshalAs(UnmanagedType.IDispatch)]
      object get__Default([In][MarshalAs(UnmanagedType.Struct)] object Index);
   }
   
   [DefaultMember("_Default")]
   [TypeIdentifier]
   [Guid("000208DB-0000-0000-C000-000000000046")]
   [ComImport]
   public interface Workbooks : IEnumerable
   {
      /// <summary>
      /// Passing Missing for Template yields a new blank workbook.
      /// </summary>
      [LCIDConversion(1)]
      [DispId(181)]
      [return: MarshalAs(UnmanagedType.Interface)]
      Workbook Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Template);
   }
   
   /// <summary>
   /// Members carry Excel's numeric constants, which are the values sent across COM; the exporter
   /// uses only xlWorksheet.
   /// </summary>
   [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlSheetType")]
   public enum XlSheetType
   {
      xlChart = -4109,
      xlDialogSheet = -4116,
      xlExcel4IntlMacroSheet = 4,
      xlExcel4MacroSheet = 3,
      xlWorksheet = -4167
   }
   
   [Guid("000208DA-0000-0000-C000-000000000046")]
   [ComImport]
   [TypeIdentifier]
   public interface _Workbook
   {
      /// <summary>
      /// SaveChanges is true after SaveAs and false in the error path; Filename and RouteWorkbook
      /// are left as Missing.
      /// </summary>
      [DispId(277)]
      [LCIDConversion(3)]
      void Close([In][Optional][MarshalAs(UnmanagedType.Struct)] object SaveChanges,[In][Optional][MarshalAs(UnmanagedType.Struct)] object Filename,[In][Optional][MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);
      Sheets Sheets
      {
         [return: MarshalAs(UnmanagedType.Interface)]
         [DispId(485)]
         get;
      }
      
      /// <summary>
      /// Twelve arguments come before the locale identifier; AccessMode is a typed enum that
      /// defaults to xlNoChange, while the rest are VARIANTs that accept Missing.
      /// </summary>
      [DispId(1925)]
      [LCIDConversion(12)]
      void SaveAs([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Filename, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object FileFormat, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Password, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object WriteResPassword, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object ReadOnlyRecommended, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object CreateBackup, [In] [Optional] [DefaultParameterValue(XlSaveAsAccessMode.xlNoChange)] XlSaveAsAccessMode AccessMode, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object ConflictResolution, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object AddToMru, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object TextCodepage, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object TextVisualLayout, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Local);
   }
   
   [TypeIdentifier]
   [ComImport]
   [Guid("000208D8-0000-0000-C000-000000000046")]
   public interface _Worksheet
   {
      string Name
      {
         [return: MarshalAs(UnmanagedType.BStr)]
         [DispId(110)]
         get;
         [DispId(110)]
         [param: In]
         [param: MarshalAs(UnmanagedType.BStr)]
         set;
      }

      /// <summary>
      /// Exposed as the Range indexer so the exporter can write workSheet["A1:AB11", Missing] with
      /// an address string as Cell1.
      /// </summary>
      [IndexerName("Range")]
      Range this[[MarshalAs(UnmanagedType.Struct)][In] object Cell1, [MarshalAs(UnmanagedType.Struct)][Optional][In] object Cell2]
      {
         [return: MarshalAs(UnmanagedType.Interface)]
         [DispId(197)]
         get;
      }
      Range Rows
      {
         [return: MarshalAs(UnmanagedType.Interface)]
         [DispId(258)]
         get;
      }
      [DispId(117)]
      [LCIDConversion(0)]
      void Delete();
   }
   
   /// <summary>
   /// new Application() creates the CoClass; with no COM here that is the managed stand-in in
   /// stubs/Excel.
   /// </summary>
   [ComImport]
   [Guid("000208D5-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   [CoClass(typeof(ApplicationClass))]
   public interface Application
   {
      Workbooks Workbooks
      {
         [return: MarshalAs(UnmanagedType.Interface)]
         [DispId(572)]
         get;
      }
      /// <summary>
      /// Setting this to true leaves Excel open for the user when no save path is given.
      /// </summary>
      bool Visible
      {
         [LCIDConversion(0)]
         [DispId(558)]
         get;
         [LCIDConversion(0)]
         [DispId(558)]
         [param: In]
         set;
      }
      /// <summary>
      /// Ends the Excel process after the workbook is closed, in both the save path and the error
      /// path.
      /// </summary>
      [DispId(302)]
      void Quit();
   }
   
   /// <summary>
   /// Adds no members; it shares _Workbook's GUID and is the type that Workbooks.Add returns.
   /// </summary>
   [ComImport]
   [Guid("000208DA-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   public interface Workbook : _Workbook
   {
   }
   
   [ComImport]
   [Guid("000208D8-0000-0000-C000-000000000046")]
   [TypeIdentifier]
   public interface Worksheet : _Worksheet
   {
   }
   
   [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlFileFormat")]
   public enum XlFileFormat
   {
      xlWorkbookNormal = -4143
   }
   
   /// <summary>
   /// xlExclusive is passed to SaveAs; xlNoChange is that parameter's default.
   /// </summary>
   [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlSaveAsAccessMode")]
   public enum XlSaveAsAccessMode
   {
      xlExclusive = 3,
      xlNoChange = 1,
      xlShared = 2
   }
   
}
