// Stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel): Excel is a host program these
// machines lack. Only the members the report engine calls; workbooks are read and written as .xlsx
// through ClosedXML.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A block of cells on a ClosedXML sheet. ClosedXML moves the block when cells are inserted or
    /// deleted before it, as Excel does. Row and column arguments are 1-based and relative to the
    /// block's top-left cell.
    /// </summary>
    public sealed class Range
    {
        private enum CountOf { Cells, Rows, Columns }

        private readonly IXLRange _range;
        private readonly CountOf _countOf;

        internal Range(IXLRange range) : this(range, CountOf.Cells)
        {
        }

        private Range(IXLRange range, CountOf countOf)
        {
            _range = range;
            _countOf = countOf;
        }

        [IndexerName("_Default")]
        public object this[int RowIndex, int ColumnIndex]
        {
            get { return get_Item(RowIndex, ColumnIndex); }
        }

        public object get_Item(int RowIndex, int ColumnIndex)
        {
            return At(RowIndex - 1, ColumnIndex - 1, 1, 1);
        }

        public RangeSelector Resize
        {
            get { return new RangeSelector(get_Resize); }
        }

        /// <summary>
        /// The block of the given size at the same top-left cell; a missing size is kept.
        /// </summary>
        public Range get_Resize(object RowSize, object ColumnSize)
        {
            return At(0, 0, RowSize is int ? (int)RowSize : RowCount(), ColumnSize is int ? (int)ColumnSize : ColumnCount());
        }

        /// <summary>
        /// The block of the same size moved by the given rows and columns; a missing offset is 0.
        /// </summary>
        public RangeSelector Offset
        {
            get
            {
                return new RangeSelector((rows, columns) =>
                    At(rows is int ? (int)rows : 0, columns is int ? (int)columns : 0, RowCount(), ColumnCount()));
            }
        }

        public Range EntireRow
        {
            get { return new Range(Sheet().Range(Row, 1, LastRow(), XLHelper.MaxColumnNumber)); }
        }

        public Range EntireColumn
        {
            get { return new Range(Sheet().Range(1, Column, XLHelper.MaxRowNumber, LastColumn())); }
        }

        public Range Rows
        {
            get { return new Range(_range, CountOf.Rows); }
        }

        public Range Columns
        {
            get { return new Range(_range, CountOf.Columns); }
        }

        public int Row
        {
            get { return _range.RangeAddress.FirstAddress.RowNumber; }
        }

        public int Column
        {
            get { return _range.RangeAddress.FirstAddress.ColumnNumber; }
        }

        /// <summary>
        /// Cells, or rows or columns for a range taken from Rows or Columns.
        /// </summary>
        public int Count
        {
            get { return _countOf == CountOf.Rows ? RowCount() : _countOf == CountOf.Columns ? ColumnCount() : RowCount() * ColumnCount(); }
        }

        /// <summary>
        /// Inserts blank cells of this block's size at its place, shifting the block down or right.
        /// </summary>
        public object Insert(object Shift, object CopyOrigin)
        {
            // Whole rows and columns go through the sheet's rows and columns, which ClosedXML
            // shifts reliably.
            if (Equals(Shift, XlInsertShiftDirection.xlShiftToRight) && RowCount() == XLHelper.MaxRowNumber)
                Sheet().Column(Column).InsertColumnsBefore(ColumnCount());
            else if (Equals(Shift, XlInsertShiftDirection.xlShiftToRight))
                _range.InsertColumnsBefore(ColumnCount());
            else if (ColumnCount() == XLHelper.MaxColumnNumber)
                Sheet().Row(Row).InsertRowsAbove(RowCount());
            else
                _range.InsertRowsAbove(RowCount());
            return true;
        }

        /// <summary>
        /// Copies values, formulas and formats to the block that starts at the destination's
        /// top-left cell.
        /// </summary>
        public object Copy(object Destination)
        {
            _range.CopyTo(((Range)Destination)._range.FirstCell());
            return true;
        }

        /// <summary>
        /// Removes the cells; whole columns shift the cells right of them left, anything else
        /// shifts the cells below up.
        /// </summary>
        public void Delete(object Shift)
        {
            if (RowCount() == XLHelper.MaxRowNumber)
                Sheet().Columns(Column, LastColumn()).Delete();
            else if (ColumnCount() == XLHelper.MaxColumnNumber)
                Sheet().Rows(Row, LastRow()).Delete();
            else
                _range.Delete(XLShiftDeletedCells.ShiftCellsUp);
        }

        public RangeValue Value
        {
            get { return new RangeValue(get_Value); }
        }

        /// <summary>
        /// A single cell gives its value; a block gives a 1-based object[rows, columns]. Empty
        /// cells are null.
        /// </summary>
        public object get_Value(object RangeValueDataType)
        {
            return Read(false);
        }

        /// <summary>
        /// Writes a scalar to every cell, or a two-dimensional array of any lower bounds cell by
        /// cell. Text that starts with "=" becomes a formula; other text that reads as a number,
        /// date or boolean is stored as one, as Excel does.
        /// </summary>
        public void set_Value(object RangeValueDataType, object value)
        {
            Array values = value as Array;
            for (int row = 0; row < RowCount(); row++)
            {
                for (int column = 0; column < ColumnCount(); column++)
                {
                    if (values == null)
                        Write(_range.Cell(row + 1, column + 1), value);
                    else if (row < values.GetLength(0) && column < values.GetLength(1))
                        Write(_range.Cell(row + 1, column + 1), values.GetValue(values.GetLowerBound(0) + row, values.GetLowerBound(1) + column));
                }
            }
        }

        /// <summary>
        /// As Value, with dates as serial numbers.
        /// </summary>
        public object Value2
        {
            get { return Read(true); }
            set { set_Value(null, value); }
        }

        /// <summary>
        /// True when every cell holds a formula, false when none does, null when some do.
        /// </summary>
        public object HasFormula
        {
            get
            {
                int formulas = _range.CellsUsed(cell => cell.HasFormula).Count();
                return formulas == 0 ? false : formulas == RowCount() * ColumnCount() ? (object)true : null;
            }
        }

        public object Locked
        {
            get { return _range.FirstCell().Style.Protection.Locked; }
            set { _range.Style.Protection.Locked = (bool)value; }
        }

        public Borders Borders
        {
            get { return new Borders(_range); }
        }

        /// <summary>
        /// The address in A1 or R1C1 style, absolute unless RowAbsolute or ColumnAbsolute is false.
        /// Relative R1C1 references count from RelativeTo, or from A1.
        /// </summary>
        public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle,
            object External, object RelativeTo)
        {
            Range origin = RelativeTo as Range;
            bool rowAbsolute = !Equals(RowAbsolute, false);
            bool columnAbsolute = !Equals(ColumnAbsolute, false);
            string first = FormatAddress(Row, Column, rowAbsolute, columnAbsolute, ReferenceStyle, origin);
            string last = FormatAddress(LastRow(), LastColumn(), rowAbsolute, columnAbsolute, ReferenceStyle, origin);
            return first == last ? first : first + ":" + last;
        }

        public string get_AddressLocal(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle,
            object External, object RelativeTo)
        {
            return get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);
        }

        private static string FormatAddress(int row, int column, bool rowAbsolute, bool columnAbsolute,
            XlReferenceStyle style, Range origin)
        {
            if (style == XlReferenceStyle.xlR1C1)
            {
                return "R" + FormatR1C1Part(row, origin == null ? 1 : origin.Row, rowAbsolute)
                    + "C" + FormatR1C1Part(column, origin == null ? 1 : origin.Column, columnAbsolute);
            }

            return (columnAbsolute ? "$" : "") + XLHelper.GetColumnLetterFromNumber(column)
                + (rowAbsolute ? "$" : "") + row;
        }

        private static string FormatR1C1Part(int index, int originIndex, bool absolute)
        {
            return absolute ? index.ToString() : index == originIndex ? "" : "[" + (index - originIndex) + "]";
        }

        private IXLWorksheet Sheet()
        {
            return _range.Worksheet;
        }

        private int RowCount()
        {
            return _range.RowCount();
        }

        private int ColumnCount()
        {
            return _range.ColumnCount();
        }

        private int LastRow()
        {
            return _range.RangeAddress.LastAddress.RowNumber;
        }

        private int LastColumn()
        {
            return _range.RangeAddress.LastAddress.ColumnNumber;
        }

        private Range At(int rowOffset, int columnOffset, int rows, int columns)
        {
            return new Range(Sheet().Range(Row + rowOffset, Column + columnOffset,
                Row + rowOffset + rows - 1, Column + columnOffset + columns - 1));
        }

        private object Read(bool serialDates)
        {
            if (RowCount() == 1 && ColumnCount() == 1)
                return ReadCell(_range.FirstCell(), serialDates);

            object[,] values = (object[,])Array.CreateInstance(typeof(object), new[] { RowCount(), ColumnCount() }, new[] { 1, 1 });
            for (int row = 1; row <= RowCount(); row++)
            {
                for (int column = 1; column <= ColumnCount(); column++)
                    values[row, column] = ReadCell(_range.Cell(row, column), serialDates);
            }
            return values;
        }

        private static object ReadCell(IXLCell cell, bool serialDates)
        {
            if (cell.IsEmpty())
                return null;
            object value = cell.Value;
            return serialDates && value is DateTime ? ((DateTime)value).ToOADate() : value;
        }

        private static void Write(IXLCell cell, object value)
        {
            string text = value as string;
            if (text != null && text.StartsWith("=") && text.Length > 1)
                cell.FormulaA1 = text.Substring(1);
            else if (value == null)
                cell.Clear(XLClearOptions.Contents);
            else
                cell.Value = value;
        }
    }

    /// <summary>
    /// Stands for an indexed property of two arguments (Resize[rows, columns], Offset[rows,
    /// columns]), which C# cannot declare.
    /// </summary>
    public sealed class RangeSelector
    {
        private readonly Func<object, object, Range> _select;

        internal RangeSelector(Func<object, object, Range> select)
        {
            _select = select;
        }

        public Range this[object RowIndex, object ColumnIndex]
        {
            get { return _select(RowIndex, ColumnIndex); }
        }
    }

    /// <summary>
    /// Stands for the indexed property Value[RangeValueDataType], which C# cannot declare.
    /// </summary>
    public sealed class RangeValue
    {
        private readonly Func<object, object> _read;

        internal RangeValue(Func<object, object> read)
        {
            _read = read;
        }

        public object this[object RangeValueDataType]
        {
            get { return _read(RangeValueDataType); }
        }
    }

    public sealed class Borders
    {
        private readonly IXLRange _range;

        internal Borders(IXLRange range)
        {
            _range = range;
        }

        public Border this[XlBordersIndex Index]
        {
            get { return new Border(_range, Index); }
        }
    }

    /// <summary>
    /// One outer edge of a range. Colors are Excel's BGR numbers (255 is red).
    /// </summary>
    public sealed class Border
    {
        private readonly IXLRange _range;
        private readonly XlBordersIndex _edge;

        internal Border(IXLRange range, XlBordersIndex edge)
        {
            _range = range;
            _edge = edge;
        }

        /// <summary>
        /// Excel's weights: 1 hairline, 2 thin (also for no line), -4138 medium, 4 thick.
        /// </summary>
        public object Weight
        {
            get
            {
                string style = ReadStyle().ToString();
                return style == "Hair" ? 1 : style.StartsWith("Medium") ? -4138 : style == "Thick" || style == "Double" ? 4 : 2;
            }
        }

        public object Color
        {
            get
            {
                System.Drawing.Color color = ReadColor().Color;
                return (double)(color.R | color.G << 8 | color.B << 16);
            }
            set
            {
                int bgr = Convert.ToInt32(value);
                XLColor color = XLColor.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
                // ClosedXML keeps a color only on a drawn line; as in Excel, an edge without one
                // gets a thin line.
                XLBorderStyleValues style = ReadStyle() == XLBorderStyleValues.None ? XLBorderStyleValues.Thin : ReadStyle();
                IXLBorder border = EdgeCells().Style.Border;
                if (_edge == XlBordersIndex.xlEdgeTop)
                    border.SetTopBorder(style).Border.SetTopBorderColor(color);
                else if (_edge == XlBordersIndex.xlEdgeBottom)
                    border.SetBottomBorder(style).Border.SetBottomBorderColor(color);
                else if (_edge == XlBordersIndex.xlEdgeLeft)
                    border.SetLeftBorder(style).Border.SetLeftBorderColor(color);
                else
                    border.SetRightBorder(style).Border.SetRightBorderColor(color);
            }
        }

        private IXLRangeBase EdgeCells()
        {
            if (_edge == XlBordersIndex.xlEdgeTop)
                return _range.FirstRow();
            if (_edge == XlBordersIndex.xlEdgeBottom)
                return _range.LastRow();
            if (_edge == XlBordersIndex.xlEdgeLeft)
                return _range.FirstColumn();
            return _range.LastColumn();
        }

        private XLBorderStyleValues ReadStyle()
        {
            IXLBorder border = EdgeCells().FirstCell().Style.Border;
            return _edge == XlBordersIndex.xlEdgeTop ? border.TopBorder : _edge == XlBordersIndex.xlEdgeBottom ? border.BottomBorder
                : _edge == XlBordersIndex.xlEdgeLeft ? border.LeftBorder : border.RightBorder;
        }

        private XLColor ReadColor()
        {
            IXLBorder border = EdgeCells().FirstCell().Style.Border;
            return _edge == XlBordersIndex.xlEdgeTop ? border.TopBorderColor : _edge == XlBordersIndex.xlEdgeBottom ? border.BottomBorderColor
                : _edge == XlBordersIndex.xlEdgeLeft ? border.LeftBorderColor : border.RightBorderColor;
        }
    }
}
