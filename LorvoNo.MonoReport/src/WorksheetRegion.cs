/*
 * Ties report blocks to Excel: the worksheet and Range types are the grid and cell types, and new
 * regions are ExcelRegion instances.
 */
using Microsoft.Office.Interop.Excel;

internal sealed class WorksheetRegion : ReportBlock<_Worksheet, Range>
{
    public WorksheetRegion(TemplateSheet<_Worksheet, Range> sheet)
        : base(sheet)
    {
    }

    public WorksheetRegion(TemplateSheet<_Worksheet, Range> sheet, string name, int? index, int offset)
        : base(sheet, name, index, offset)
    {
    }

    protected override ReportBlock<_Worksheet, Range> CreateEmptyClone()
    {
        // The clone is built with the one-argument constructor, so only the grid is passed on.
        return new WorksheetRegion(GetGrid());
    }

    protected override RegionBase<Range> CreateEmptyRegion()
    {
        return new ExcelRegion();
    }
}
