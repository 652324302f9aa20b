/*
 * Parses one UNO spreadsheet into a SheetTrimmer. The first print area becomes the body. The rows
 * above it and the columns to its left are read as marker headers and parsed into column and row
 * regions, and then the base parser binds table fields and expands template regions. The class
 * also supplies SheetRegionClone as the region type and rewrites tag placeholders in copied column
 * cells. Column regions receive the print range before binding and expansion, and row regions only
 * afterwards.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using LorvoNo.MonoReport.Processing;
using log4net;

/// <summary>
/// Флиппинг
/// </summary>
internal sealed class SpreadsheetTemplateParser : TemplateRegionParser<unoidl.com.sun.star.sheet.XSpreadsheet, SheetRange>
{
    private static readonly ILog _logger =
        LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    protected override ReportBlock<unoidl.com.sun.star.sheet.XSpreadsheet, SheetRange> CreateParsedTemplateRegion(
        TemplateSheet<unoidl.com.sun.star.sheet.XSpreadsheet, SheetRange> template, string templateText,
        int? headerRow, int row)
    {
        // Factory hook that the base parser calls for each parsed region.
        return new SheetRegionClone(template, templateText,
            headerRow, row);
    }

    #region Methods

    internal SheetTrimmer ParseSheetTemplate(unoidl.com.sun.star.sheet.XSpreadsheet xSpreadsheet, ProcessingOptions options)
    {
        if (xSpreadsheet == null) return null;

        string printAreasName = null;
        unoidl.com.sun.star.table.CellRangeAddress printAreas = null;

        // Only the first print area is used, and a sheet without one yields null.
        unoidl.com.sun.star.table.CellRangeAddress[] arrayPrintAreas = ((unoidl.com.sun.star.sheet.XPrintAreas)xSpreadsheet).getPrintAreas();

        if ((arrayPrintAreas != null) && (arrayPrintAreas.Length > 0))
        {
            printAreas = arrayPrintAreas[0];
            printAreasName = OfficeBridge.ToRangeAddressString(printAreas);
        }

        if (printAreas == null || string.IsNullOrEmpty(printAreasName)) return null;

        if (_logger.IsDebugEnabled) _logger.Debug("Процессинг листа: " + printAreas.Sheet + ", диапазон " + printAreasName);

        unoidl.com.sun.star.table.XCellRange cr = ((unoidl.com.sun.star.table.XCellRange)xSpreadsheet).getCellRangeByName(printAreasName);

        SheetTrimmer result = new SheetTrimmer(xSpreadsheet);
        SheetRange printRange = new SheetRange(xSpreadsheet);
        result.SetRegion(printRange);

        printRange.SetRange(cr);

        // Example: a print area on columns 1 to 4 and rows 2 to 9 gives a width of 4 and 8 rows.
        result.SetColumnOffset(printAreas.EndColumn - printAreas.StartColumn + 1);
        result.SetRowCount(printAreas.EndRow - printAreas.StartRow + 1);
        result.SetStartColumn(printAreas.StartColumn);
        result.SetStartRow(printAreas.StartRow);

        SheetRange columnHeader;
        SheetRange rowHeader;

        // A column header is built only when the print area does not start on the first row. The
        // builder itself never returns null, so the null test is only a guard.
        if ((result.GetStartRow() > 0) && (null != (columnHeader = BuildColumnHeader(xSpreadsheet, printAreas))))
        {
            result.SetColumnRegions(ParseColumnRegions(result, GetRangeValues(columnHeader)));
        }

        // A row header is built only when the print area does not start in the first column.
        if ((result.GetStartColumn() > 0) && (null != (rowHeader = BuildRowHeader(xSpreadsheet, printAreas))))
        {
            result.SetRowRegions(ParseRowRegions(result, GetRangeValues(rowHeader)));
        }

        result.ApplyRangeToColumnRegions(result.GetRegion());

        BindTableFields(result, options);
        ExpandTemplateRegions(result, options);

        result.ApplyRangeToRowRegions(result.GetRegion());

        return result;
    }

    private static SheetRange BuildColumnHeader(unoidl.com.sun.star.sheet.XSpreadsheet xSpreadsheet, unoidl.com.sun.star.table.CellRangeAddress printAreas)
    {
        unoidl.com.sun.star.table.CellRangeAddress columnHeaderAdr = new unoidl.com.sun.star.table.CellRangeAddress();
        columnHeaderAdr.Sheet = printAreas.Sheet;
        columnHeaderAdr.StartColumn = printAreas.StartColumn;
        columnHeaderAdr.StartRow = 0;
        columnHeaderAdr.EndColumn = printAreas.EndColumn;
        // Covers every row above the print area, across its columns. A print area starting on row
        // 2 gives header rows 0 to 1.
        columnHeaderAdr.EndRow = printAreas.StartRow - 1;

        if (_logger.IsDebugEnabled) _logger.Debug("Заголовок колонок: " + OfficeBridge.ToRangeAddressString(columnHeaderAdr));

        SheetRange columnHeader = new SheetRange(xSpreadsheet);
        columnHeader.SetRange(((unoidl.com.sun.star.table.XCellRange)xSpreadsheet).getCellRangeByName(OfficeBridge.ToRangeAddressString(columnHeaderAdr)));

        return columnHeader;
    }

    private static SheetRange BuildRowHeader( unoidl.com.sun.star.sheet.XSpreadsheet xSpreadsheet, unoidl.com.sun.star.table.CellRangeAddress printAreas)
    {
        unoidl.com.sun.star.table.CellRangeAddress rowHeaderAdr = new unoidl.com.sun.star.table.CellRangeAddress();
        rowHeaderAdr.Sheet = printAreas.Sheet;
        rowHeaderAdr.StartColumn = 0;
        rowHeaderAdr.StartRow = printAreas.StartRow;
        // Covers every column to the left of the print area, across its rows. A print area
        // starting on column 3 gives header columns 0 to 2.
        rowHeaderAdr.EndColumn = printAreas.StartColumn - 1;
        rowHeaderAdr.EndRow = printAreas.EndRow;

        if (_logger.IsDebugEnabled) _logger.Debug("Заголовок строк: " + OfficeBridge.ToRangeAddressString(rowHeaderAdr));

        SheetRange rowHeader = new SheetRange(xSpreadsheet);
        rowHeader.SetRange(((unoidl.com.sun.star.table.XCellRange)xSpreadsheet).getCellRangeByName(OfficeBridge.ToRangeAddressString(rowHeaderAdr)));

        return rowHeader;
    }

    internal static object[,] GetRangeValues(SheetRange range)
    {
        if (range == null || range.GetRange() == null) return null;

        unoidl.com.sun.star.table.CellRangeAddress cellRange = range.GetRangeAddress();

        // The array is zero-based and sized from the address; for example, rows 2 to 4 and columns
        // 0 to 1 give a 3 by 2 array.
        int m = cellRange.EndRow - cellRange.StartRow + 1;
        int n = cellRange.EndColumn - cellRange.StartColumn + 1;
        
        object[,] values = new object[m, n];

        uno.Any[][] dta = ((unoidl.com.sun.star.sheet.XCellRangeData)range.GetRange()).getDataArray();

        // Both loops stop at the smaller of the address size and the returned data. Cells that
        // getDataArray does not return stay null.
        if (dta != null)
            for (int i = 0; i < m && i < dta.Length; i++)
            {
                uno.Any[] anyRows = dta[i];
                if (anyRows != null)
                    for (int j = 0; j < n && j < anyRows.Length; j++)
                        values[i, j] = anyRows[j].Value;
            }

        return values;
    }

    protected override void CopyCrossColumnAndReplacePatterns(int index, ReportBlock<unoidl.com.sun.star.sheet.XSpreadsheet, SheetRange> region)
    {
        ReportBlock<unoidl.com.sun.star.sheet.XSpreadsheet, SheetRange> copy = region.CloneWithColumn();

        // Nothing is rewritten when the clone has no full region, no main range or no address.
        if ((null != copy.GetFullRegion()) && (null != copy.GetFullRegion().GetMainRange()))
        {
            unoidl.com.sun.star.table.CellRangeAddress cellRange = copy.GetFullRegion().GetMainRange().GetRangeAddress();

            if (null == cellRange) return;

            int m = cellRange.EndRow - cellRange.StartRow + 1;

            for (int i = 0; i < m; i++)
            {
                // Columns run up to the clone's total span rather than the range width, with cells
                // addressed relative to the clone's main range.
                for (int j = 0; j < copy.GetTotalSpan(); j++)
                {
                    unoidl.com.sun.star.table.XCell curCell = copy.GetFullRegion().GetMainRange().GetRange().getCellByPosition(j, i);
                    // Formula cells are left as they are. For other cells, getFormula returns the
                    // cell content as text.
                    if (null == curCell || curCell.getType() == unoidl.com.sun.star.table.CellContentType.FORMULA) continue;

                    string str = System.Convert.ToString(curCell.getFormula());

                    // The cell is written back only when TryRewriteTagValue returns true for the
                    // copy's index.
                    if (TryRewriteTagValue(index, str, out str))
                    {
                        curCell.setFormula(str);
                    }
                }
            }
        }
    }

    #endregion
}
