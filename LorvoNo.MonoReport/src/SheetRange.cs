/*
 * Pairs a required spreadsheet with an optional cell range on it. The sheet is fixed at
 * construction, while the range can be set or replaced at any time. GetRangeAddress returns null
 * until a range is set.
 */
using System;

internal sealed class SheetRange
{
    private unoidl.com.sun.star.sheet.XSpreadsheet _sheet;
    private unoidl.com.sun.star.table.XCellRange _range;

    public SheetRange(unoidl.com.sun.star.sheet.XSpreadsheet sheet)
    {
        // A null sheet throws ArgumentNullException, with the parameter name taken from
        // StringTable.
        if (sheet == null) throw new ArgumentNullException(StringTable.GetString(-669999256));
        SetSheet(sheet);
    }

    public unoidl.com.sun.star.sheet.XSpreadsheet GetSheet()
    {
        return _sheet;
    }

    private void SetSheet(unoidl.com.sun.star.sheet.XSpreadsheet value)
    {
        _sheet = value;
    }

    public unoidl.com.sun.star.table.XCellRange GetRange()
    {
        return _range;
    }

    public void SetRange(unoidl.com.sun.star.table.XCellRange value)
    {
        _range = value;
    }

    public unoidl.com.sun.star.table.CellRangeAddress GetRangeAddress()
    {
        return GetRange() == null
            ? null
            : ((unoidl.com.sun.star.sheet.XCellRangeAddressable)GetRange()).getRangeAddress();
    }
}
