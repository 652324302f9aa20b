/*
 * Prepares an Excel worksheet for a report. Before the template is applied, it deletes the whole
 * leading columns and rows up to the start column and row. After the template is applied, it has
 * each row region release its COM objects.
 */
using System.Reflection;
using Microsoft.Office.Interop.Excel;

internal sealed class ExcelSheetTrimmer : TemplateSheet<_Worksheet, Range>
{
    private const string FirstCellReference = "$A$1";

    public ExcelSheetTrimmer(_Worksheet sheet)
    {
        SetSheet(sheet);
    }

    public override int GetBaseOffset()
    {
        // Returns 1, matching Excel's 1-based row and column numbers.
        return 1;
    }

    public override void OnBeforeApply()
    {
        if (GetSheet() == null)
            return;

        // Удаление не используемых столбцов и строк
        if (GetStartColumn() > 0)
        {
            // The columns from A through the start column are deleted first, then rows 1 through
            // the start row; a start of 0 deletes nothing.
            string columnsEndpoint = CellReferenceFormatter.JoinRange(FirstCellReference, CellReferenceFormatter.FormatReference(GetStartColumn(), 1, true, true));
            GetSheet().get_Range(columnsEndpoint, Missing.Value).EntireColumn.Delete(Missing.Value);
        }
        if (GetStartRow() > 0)
        {
            string rowsEndpoint = CellReferenceFormatter.JoinRange(FirstCellReference, CellReferenceFormatter.FormatReference(1, GetStartRow(), true, true));
            GetSheet().get_Range(rowsEndpoint, Missing.Value).EntireRow.Delete(Missing.Value);
        }
    }

    public override void OnAfterApply()
    {
        // Null regions mean there is nothing to release, and null entries in the list are skipped.
        if (GetRowRegions() == null)
            return;

        foreach (ReportBlock<_Worksheet, Range> subReport in GetRowRegions())
        {
            if (subReport != null)
                subReport.ReleaseComObjects();
        }
    }
}
