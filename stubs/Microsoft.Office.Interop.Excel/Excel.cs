// Stand-in for Microsoft.Office.Interop.Excel: Excel is a host program that no registry serves.
// It holds only the members that Form1.Export.cs calls and hands the work on to ClosedXML, which
// writes a real .xlsx file. Row and column numbers are 1-based, as in Excel.
using System;
using System.IO;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152 }

    public enum XlFileFormat { xlWorkbookNormal = -4143, xlWorkbookDefault = 51 }

    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

    public class Application
    {
        public Application() { Workbooks = new Workbooks(); }

        public Workbooks Workbooks { get; private set; }

        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Add() { return new Workbook(); }
    }

    public class Workbook
    {
        readonly XLWorkbook book = new XLWorkbook();

        internal Workbook()
        {
            book.AddWorksheet("Sheet1");
            Sheets = new Sheets(book);
        }

        public Sheets Sheets { get; private set; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            if (FileFormat is XlFileFormat && (XlFileFormat)FileFormat == XlFileFormat.xlWorkbookNormal)
                throw new NotSupportedException("The Excel stand-in writes only the .xlsx format: " + Path.GetFileName((string)Filename));
            book.SaveAs((string)Filename);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { book.Dispose(); }
    }

    public class Sheets
    {
        readonly XLWorkbook book;

        internal Sheets(XLWorkbook book) { this.book = book; }

        public Worksheet this[object index] { get { return new Worksheet(book.Worksheet(Convert.ToInt32(index))); } }
    }

    public class Worksheet
    {
        readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet) { this.sheet = sheet; }

        public string Name { get { return sheet.Name; } set { sheet.Name = value; } }

        public Range Cells { get { return new Range(sheet, sheet.Style, null, null); } }

        public Range Columns { get { return new Range(sheet, sheet.Style, null, null); } }
    }

    /// <summary>The whole sheet, one column, or one cell.</summary>
    public class Range
    {
        readonly IXLWorksheet sheet;
        readonly IXLStyle style;
        readonly IXLCell cell;
        readonly IXLColumn column;

        internal Range(IXLWorksheet sheet, IXLStyle style, IXLCell cell, IXLColumn column)
        {
            this.sheet = sheet;
            this.style = style;
            this.cell = cell;
            this.column = column;
        }

        /// <summary>Cells[row, column]: one cell. Setting it sets that cell's value.</summary>
        public dynamic this[object row, object column]
        {
            get
            {
                IXLCell one = sheet.Cell(Convert.ToInt32(row), Convert.ToInt32(column));
                return new Range(sheet, one.Style, one, null);
            }
            set { ((Range)this[row, column]).Value = value; }
        }

        /// <summary>Columns[n]: the n-th column.</summary>
        public dynamic this[object index]
        {
            get
            {
                IXLColumn one = sheet.Column(Convert.ToInt32(index));
                return new Range(sheet, one.Style, null, one);
            }
        }

        public object Value
        {
            get { return cell == null ? null : cell.GetString(); }
            set
            {
                // Text is kept as text, as the sheet's "@" format asks, so hex such as "00FF" keeps its zeros.
                if (value == null) cell.Clear(XLClearOptions.Contents);
                else cell.SetValue(Convert.ToString(value)).SetDataType(XLDataType.Text);
            }
        }

        public object NumberFormat { set { style.NumberFormat.Format = (string)value; } }

        public object HorizontalAlignment
        {
            set
            {
                XlHAlign align = (XlHAlign)value;
                style.Alignment.Horizontal = align == XlHAlign.xlHAlignCenter ? XLAlignmentHorizontalValues.Center
                    : align == XlHAlign.xlHAlignLeft ? XLAlignmentHorizontalValues.Left : XLAlignmentHorizontalValues.Right;
            }
        }

        public object ColumnWidth { set { column.Width = Convert.ToDouble(value); } }

        public Interior Interior { get { return new Interior(style); } }
    }

    public class Interior
    {
        readonly IXLStyle style;

        internal Interior(IXLStyle style) { this.style = style; }

        /// <summary>An OLE colour, 0x00BBGGRR, as ColorTranslator.ToOle gives it.</summary>
        public object Color
        {
            set
            {
                int ole = Convert.ToInt32(value);
                style.Fill.BackgroundColor = XLColor.FromArgb(ole & 0xFF, (ole >> 8) & 0xFF, (ole >> 16) & 0xFF);
            }
        }
    }
}
