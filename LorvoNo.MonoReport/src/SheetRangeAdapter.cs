/*
 * Implements the region operations for UNO spreadsheets over SheetRange. The Init methods cut the
 * main range out of a template range. The InsertCopy methods open new rows or columns at the main
 * range and copy the shifted original back into them. The Delete methods remove whole rows or
 * columns, and IsFormula and GetValues feed the base class's formula mask.
 */
using Microsoft.Office.Interop.Excel;

/// <summary>
/// ColumnRange - RowRange  - бизнес объекты
/// </summary>
internal sealed class SheetRangeAdapter : RegionBase<SheetRange>
{
    public override void InitColumnRanges(SheetRange columnTemplateRange, int colIndex, int templateRows, int templateCols)
    {
        // colIndex is one-based, while getCellByPosition is zero-based and relative to the
        // template range. For example, colIndex 3 with templateCols 2 and templateRows 5 selects
        // columns 2 to 3 and rows 0 to 4.
        if (columnTemplateRange != null && columnTemplateRange.GetRange() != null)
        {
            SheetRange cr = new SheetRange(columnTemplateRange.GetSheet());
            cr.SetRange(columnTemplateRange.GetRange().getCellRangeByPosition(colIndex - 1, 0,
                colIndex + templateCols - 2, templateRows - 1));
            SetMainRange(cr);
        }
    }

    public override SheetRange InsertCopyOfColumn(int count)
    {
        if (GetMainRange() != null)
        {
            unoidl.com.sun.star.table.CellRangeAddress sourceCellRange = GetMainRange().GetRangeAddress();
            unoidl.com.sun.star.table.CellRangeAddress destinationCellRange =
                OfficeBridge.CloneRangeAddress(sourceCellRange);

            unoidl.com.sun.star.sheet.XCellRangeMovement insertCellRangeMovement =
                (unoidl.com.sun.star.sheet.XCellRangeMovement)GetMainRange().GetSheet();

            // COLUMNS mode inserts whole columns at the range's address, shifting the original
            // content right by the range's width.
            insertCellRangeMovement.insertCells(destinationCellRange,
                unoidl.com.sun.star.sheet.CellInsertMode.COLUMNS);

            SheetRange crResult =
                new SheetRange(GetMainRange().GetSheet());
            // The result is resolved by name at the destination address. After the insert, that
            // address covers the new columns rather than the shifted original.
            crResult.SetRange(((unoidl.com.sun.star.table.XCellRange)
                   GetMainRange().GetSheet()).getCellRangeByName(OfficeBridge.ToRangeAddressString(destinationCellRange)));

            unoidl.com.sun.star.table.CellAddress destAdr = new unoidl.com.sun.star.table.CellAddress();
            destAdr.Sheet = destinationCellRange.Sheet;
            destAdr.Column = destinationCellRange.StartColumn;
            destAdr.Row = 0;

            unoidl.com.sun.star.table.CellRangeAddress sourceRange = new unoidl.com.sun.star.table.CellRangeAddress();
            sourceRange.Sheet = sourceCellRange.Sheet;
            sourceRange.StartRow = 0;
            // The shifted original lies count columns to the right only when count equals the
            // range width. With the range on columns 2 to 3 and count 2, columns 4 to 5, rows 0 to
            // 65535, are copied to column 2, row 0.
            sourceRange.StartColumn = sourceCellRange.StartColumn + count;
            sourceRange.EndRow = 65535;
            sourceRange.EndColumn = sourceCellRange.EndColumn + count;

            insertCellRangeMovement.copyRange(destAdr, sourceRange);

            return crResult;
        }
        else return null;
    }

    public override void InitRowRanges(SheetRange rowTemplateRange, int rowIndex, int templateRows, int templateCols)
    {
        if (rowTemplateRange != null && rowTemplateRange.GetRange() != null)
        {
            SheetRange rr = new SheetRange(rowTemplateRange.GetSheet());
            // Rows use the same one-based conversion: rowIndex 4 with templateRows 2 selects rows
            // 3 to 4 of the template range, across columns 0 to templateCols - 1.
            rr.SetRange(rowTemplateRange.GetRange().getCellRangeByPosition(0, rowIndex - 1,
                templateCols - 1, rowIndex + templateRows - 2));
            SetMainRange(rr);
        }
    }

    public override SheetRange InsertCopyOfRow(int count)
    {
        if (GetMainRange() != null)
        {
            unoidl.com.sun.star.table.CellRangeAddress sourceCellRange = GetMainRange().GetRangeAddress();
            unoidl.com.sun.star.table.CellRangeAddress destinationCellRange =
                 OfficeBridge.CloneRangeAddress(sourceCellRange);

            unoidl.com.sun.star.sheet.XCellRangeMovement insertCellRangeMovement =
                (unoidl.com.sun.star.sheet.XCellRangeMovement)GetMainRange().GetSheet();

            insertCellRangeMovement.insertCells(destinationCellRange,
                unoidl.com.sun.star.sheet.CellInsertMode.ROWS);

            SheetRange crResult =
                new SheetRange(GetMainRange().GetSheet());
            crResult.SetRange(((unoidl.com.sun.star.table.XCellRange)
                   GetMainRange().GetSheet()).getCellRangeByName(OfficeBridge.ToRangeAddressString(destinationCellRange)));

            unoidl.com.sun.star.table.CellAddress destAdr = new unoidl.com.sun.star.table.CellAddress();
            destAdr.Sheet = destinationCellRange.Sheet;
            destAdr.Column = 0;
            destAdr.Row = destinationCellRange.StartRow;

            unoidl.com.sun.star.table.CellRangeAddress sourceRange = new unoidl.com.sun.star.table.CellRangeAddress();
            sourceRange.Sheet = sourceCellRange.Sheet;
            // As with columns, the shifted original lies count rows below only when count equals
            // the range height. Columns 0 to 255 of those rows are copied back to column 0 of the
            // inserted rows.
            sourceRange.StartRow = sourceCellRange.StartRow + count;
            sourceRange.StartColumn = 0;
            sourceRange.EndRow = sourceCellRange.EndRow + count;
            sourceRange.EndColumn = 255;

            insertCellRangeMovement.copyRange(destAdr, sourceRange);

            return crResult;
        }
        else return null;
    }

    public override void DeleteRows()
    {
        // ROWS mode removes every whole row the main range covers and shifts the rows below up.
        // Without a main range nothing happens.
        if (GetMainRange() != null)
        {
            ((unoidl.com.sun.star.sheet.XCellRangeMovement)
                GetMainRange().GetSheet()).removeRange(GetMainRange().GetRangeAddress(),
                unoidl.com.sun.star.sheet.CellDeleteMode.ROWS);
        }
    }

    public override void DeleteColumns()
    {
        // COLUMNS mode removes every whole column the main range covers and shifts the columns to
        // the right leftwards.
        if (GetMainRange() != null)
        {
            ((unoidl.com.sun.star.sheet.XCellRangeMovement)
                GetMainRange().GetSheet()).removeRange(GetMainRange().GetRangeAddress(),
                unoidl.com.sun.star.sheet.CellDeleteMode.COLUMNS);
        }
    }

    public override void ReleaseComObjects()
    {
    }

    protected override bool IsFormula(int row, int col)
    {
        // row and col are zero-based and relative to the main range, and getCellByPosition takes
        // the column first.
        unoidl.com.sun.star.table.XCell cell =
            GetMainRange().GetRange().getCellByPosition(col, row);

        // A missing cell counts as a formula, so BuildFormulaMask leaves it unclassified.
        return cell == null ? true : cell.getType()
            == unoidl.com.sun.star.table.CellContentType.FORMULA;
    }

    public override object[,] GetValues()
    {
        return SpreadsheetTemplateParser.GetRangeValues(GetMainRange());
    }
}
