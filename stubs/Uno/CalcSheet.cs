// Stand-in for the OpenOffice Calc UNO bridge: Calc is a host program these machines lack. Cell
// ranges and sheets act on the cells of a ClosedXML worksheet; UNO's zero-based columns and rows are
// ClosedXML's one-based ones less one.
using System;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;
using unoidl.com.sun.star.sheet;
using unoidl.com.sun.star.table;
using unoidl.com.sun.star.util;

namespace uno.util
{
    /// <summary>
    /// A block of cells; a single cell is a block of one. ClosedXML moves the block when cells are
    /// inserted or removed before it, as Calc does.
    /// </summary>
    internal class CellRange : PropertyBag, XCellRange, XCell, XCellRangeAddressable, XCellRangeData
    {
        private readonly IXLRange range;

        public CellRange(IXLRange range)
        {
            this.range = range;
        }

        protected virtual IXLRange GetCells()
        {
            return range;
        }

        public XCell getCellByPosition(int column, int row)
        {
            return new CellRange(GetCells().Cell(row + 1, column + 1).AsRange());
        }

        public XCellRange getCellRangeByPosition(int left, int top, int right, int bottom)
        {
            return new CellRange(GetCells().Range(top + 1, left + 1, bottom + 1, right + 1));
        }

        /// <summary>
        /// The name is an A1 address on the sheet, such as "$B$2:$D$5".
        /// </summary>
        public XCellRange getCellRangeByName(string name)
        {
            return new CellRange(GetCells().Worksheet.Range(name));
        }

        public CellRangeAddress getRangeAddress()
        {
            var address = GetCells().RangeAddress;
            return new CellRangeAddress
            {
                Sheet = (short) (GetCells().Worksheet.Position - 1),
                StartColumn = address.FirstAddress.ColumnNumber - 1,
                StartRow = address.FirstAddress.RowNumber - 1,
                EndColumn = address.LastAddress.ColumnNumber - 1,
                EndRow = address.LastAddress.RowNumber - 1
            };
        }

        /// <summary>
        /// Numbers, dates and booleans come as double, text as string, an empty cell as "". A formula
        /// gives its last calculated result.
        /// </summary>
        public Any[][] getDataArray()
        {
            var cells = GetCells();
            return Enumerable.Range(1, cells.RowCount())
                             .Select(row => Enumerable.Range(1, cells.ColumnCount())
                                                      .Select(column => new Any(ToUno(cells.Cell(row, column))))
                                                      .ToArray())
                             .ToArray();
        }

        private static object ToUno(IXLCell cell)
        {
            var value = cell.HasFormula ? cell.CachedValue ?? string.Empty : cell.Value;
            if (value is string) return value;
            if (value is DateTime) return ((DateTime) value).ToOADate();
            if (value is TimeSpan) return ((TimeSpan) value).TotalDays;
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Strings stay text even when they look like numbers; other values are stored as numbers.
        /// </summary>
        public void setDataArray(Any[][] array)
        {
            var cells = GetCells();
            for (int row = 0; row < array.Length; row++)
            {
                for (int column = 0; column < array[row].Length; column++)
                {
                    var value = array[row][column].Value;
                    var cell = cells.Cell(row + 1, column + 1);
                    if (value is string) cell.SetValue((string) value);
                    else cell.SetValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                }
            }
        }

        public CellContentType getType()
        {
            var cell = GetCells().FirstCell();
            if (cell.HasFormula) return CellContentType.FORMULA;
            if (cell.IsEmpty()) return CellContentType.EMPTY;
            return cell.DataType == XLDataType.Text ? CellContentType.TEXT : CellContentType.VALUE;
        }

        /// <summary>
        /// A formula comes with its leading "="; any other content as its text.
        /// </summary>
        public string getFormula()
        {
            var cell = GetCells().FirstCell();
            return cell.HasFormula ? "=" + cell.FormulaA1 : Convert.ToString(cell.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Text starting with "=" becomes a formula; any other text is entered as typed, so a number
        /// becomes a number.
        /// </summary>
        public void setFormula(string formula)
        {
            var cell = GetCells().FirstCell();
            if (formula.StartsWith("=")) cell.FormulaA1 = formula.Substring(1);
            else cell.Value = formula;
        }
    }

    /// <summary>
    /// The whole worksheet as a cell range, with the sheet's own calls. PageStyleName names the page
    /// style of the sheet's own name (CalcDocument.getStyleFamilies); CellProtection locks or
    /// unlocks all its cells.
    /// </summary>
    internal sealed class CalcSheet : CellRange, XSpreadsheet, XCellRangeMovement, XPrintAreas, XProtectable
    {
        private readonly IXLWorksheet sheet;

        public CalcSheet(IXLWorksheet sheet) : base(null)
        {
            this.sheet = sheet;
            base.setPropertyValue("PageStyleName", new Any(sheet.Name));
            base.setPropertyValue("CellProtection", new Any(new CellProtection {IsLocked = sheet.Style.Protection.Locked}));
        }

        protected override IXLRange GetCells()
        {
            return sheet.AsRange();
        }

        public override void setPropertyValue(string name, Any value)
        {
            base.setPropertyValue(name, value);
            if (name == "CellProtection") sheet.Style.Protection.Locked = ((CellProtection) value.Value).IsLocked;
        }

        /// <summary>
        /// Inserts whole rows or columns as many as the range spans, before its first row or column.
        /// </summary>
        public void insertCells(CellRangeAddress range, CellInsertMode mode)
        {
            if (mode == CellInsertMode.ROWS) sheet.Row(range.StartRow + 1).InsertRowsAbove(range.EndRow - range.StartRow + 1);
            else sheet.Column(range.StartColumn + 1).InsertColumnsBefore(range.EndColumn - range.StartColumn + 1);
        }

        /// <summary>
        /// Removes the range's whole rows or columns; what lies after moves up or left.
        /// </summary>
        public void removeRange(CellRangeAddress range, CellDeleteMode mode)
        {
            if (mode == CellDeleteMode.ROWS) sheet.Rows(range.StartRow + 1, range.EndRow + 1).Delete();
            else sheet.Columns(range.StartColumn + 1, range.EndColumn + 1).Delete();
        }

        /// <summary>
        /// Copies contents, formulas and formats; the destination is the top-left cell of the copy.
        /// </summary>
        public void copyRange(CellAddress destination, CellRangeAddress source)
        {
            sheet.Range(source.StartRow + 1, source.StartColumn + 1, source.EndRow + 1, source.EndColumn + 1)
                 .CopyTo(sheet.Cell(destination.Row + 1, destination.Column + 1));
        }

        public CellRangeAddress[] getPrintAreas()
        {
            return sheet.PageSetup.PrintAreas.Select(area => new CellRange(area).getRangeAddress()).ToArray();
        }

        public void protect(string password)
        {
            sheet.Protect(password);
        }
    }
}
