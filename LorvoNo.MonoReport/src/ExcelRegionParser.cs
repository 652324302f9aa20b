/*
 * Reads a worksheet's print area into an ExcelSheetTrimmer. The trimmer records the area's size,
 * its zero-based start, and template regions named in header cells above and to the left of the
 * area. ProcessSheet parses the band above the area into column regions and the band to its left
 * into row regions. It then binds column regions to the print range, registers table fields and
 * expands the column regions. Only after that does it bind the row regions. Every COM object it
 * obtains, including per-cell ranges during copying, is passed to ComReleaser in a finally block.
 */
using System;
using System.Reflection;
using LorvoNo.MonoReport.Processing;
using Microsoft.Office.Interop.Excel;
using log4net;

internal sealed class ExcelRegionParser : TemplateRegionParser<_Worksheet, Range>
{
	private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	/// <summary>
	/// The base parser calls this once for each new run of equal header text, so every parsed
	/// region on an Excel sheet is a WorksheetRegion.
	/// </summary>
	protected override ReportBlock<_Worksheet, Range> CreateParsedTemplateRegion(TemplateSheet<_Worksheet, Range> sheet, string templateText, int? headerRow, int row) {
		return new WorksheetRegion(sheet, templateText, headerRow, row);
	}

	/// <summary>
	/// Returns null when the worksheet is null or its normalized print area is empty, so callers
	/// must handle a sheet that has no template.
	/// </summary>
	internal ExcelSheetTrimmer ProcessSheet(_Worksheet worksheet, ProcessingOptions options) {
		// mark Microsoft.Office.Interop.Excel.PageSetup returned from _Worksheet.PageSetup for release
		PageSetup pageSetup = null;
		// mark Microsoft.Office.Interop.Excel.Range returned from _Worksheet.get_Range() for release
		Range printRange = null;
		// mark Microsoft.Office.Interop.Excel.Range returned from _Worksheet.get_Range() for release
		Range columnHeaderRange = null;
		// mark Microsoft.Office.Interop.Excel.Range returned from _Worksheet.get_Range() for release
		Range rowHeaderRange = null;
		try {
			if (worksheet == null)
				return null;

			pageSetup = worksheet.PageSetup;
			string area = CellReferenceFormatter.NormalizeReference(pageSetup.PrintArea);
			if (Log.IsDebugEnabled)
				Log.Debug("Worksheet '" + worksheet.Name + "' range '" + area);

			if (String.IsNullOrEmpty(area))
				return null;

			printRange = worksheet.get_Range(area, Missing.Value);

			ExcelSheetTrimmer result = new ExcelSheetTrimmer(worksheet);
			// Range.Column and Range.Row are 1-based, so the starts become zero-based; for print
			// area C4:H20 this gives column offset 6, row count 17, start column 2 and start row
			// 3.
			result.SetColumnOffset(printRange.Columns.Count);
			result.SetRowCount(printRange.Rows.Count);
			result.SetStartColumn(printRange.Column - 1);
			result.SetStartRow(printRange.Row - 1);

			// A header band above exists only when the area does not begin in row 1; assigning
			// inside the condition keeps the range in the local that the finally releases.
			if (result.GetStartRow() > 0 && (columnHeaderRange = GetColumnHeaderRange(worksheet, printRange)) != null) {
				// get_Value returns an object[,] for a multi-cell range but a bare value for a
				// single cell, hence the wrapping.
				result.SetColumnRegions(ParseColumnRegions(result, WrapAsArray2D(columnHeaderRange.get_Value(Missing.Value))));
			}

			if (result.GetStartColumn() > 0 && (rowHeaderRange = GetRowHeaderRange(worksheet, printRange)) != null) {
				result.SetRowRegions(ParseRowRegions(result, WrapAsArray2D(rowHeaderRange.get_Value(Missing.Value))));
			}

			// Column regions are bound to the print range before the field-binding and expansion
			// steps that read their cell ranges.
			result.ApplyRangeToColumnRegions(printRange);

			BindTableFields(result, options);
			ExpandTemplateRegions(result, options);

			result.ApplyRangeToRowRegions(printRange);

			return result;
		} finally {
			ComReleaser.ReleaseCom(pageSetup);
			ComReleaser.ReleaseCom(printRange);
			ComReleaser.ReleaseCom(columnHeaderRange);
			ComReleaser.ReleaseCom(rowHeaderRange);
		}
	}
	/// <summary>
	/// Builds a 1x1 array with lower bounds 1 to match Excel's 1-based arrays, so the parse loops
	/// treat a one-cell header like any other; a null value becomes a null cell, which parsing
	/// skips.
	/// </summary>
	internal static object[,] WrapAsArray2D(object value2) {
		if (value2 is object[,])
			return (object[,])value2;

		object[,] headerTexts = (object[,])Array.CreateInstance(typeof(object), new int[] { 1, 1 }, new int[] { 1, 1 });
		headerTexts[1, 1] = value2;

		return headerTexts;
	}
	/// <summary>
	/// For print area C4:H20 this covers columns 3 to 8 of rows 1 to 3, the cells directly above
	/// the area.
	/// </summary>
	private static Range GetColumnHeaderRange(_Worksheet worksheet, Range printRange) {
		string columnHeaderRange = CellReferenceFormatter.JoinRange(CellReferenceFormatter.FormatReference(printRange.Column, 1, true, true),
		                         CellReferenceFormatter.FormatReference(printRange.Column + printRange.Columns.Count - 1, printRange.Row - 1, true, true));
		return worksheet.get_Range(columnHeaderRange, Missing.Value);
	}
	/// <summary>
	/// For print area C4:H20 this covers columns 1 to 2 of rows 4 to 20, the cells directly left of
	/// the area.
	/// </summary>
	private static Range GetRowHeaderRange(_Worksheet worksheet, Range printRange) {
		string rowHeaderRange = CellReferenceFormatter.JoinRange(CellReferenceFormatter.FormatReference(1, printRange.Row, true, true),
		                      CellReferenceFormatter.FormatReference(printRange.Column - 1, printRange.Row + printRange.Rows.Count - 1, true, true));
		return worksheet.get_Range(rowHeaderRange, Missing.Value);
	}

	/// <summary>
	/// Clones the region, then visits every cell of the clone's main range across GetTotalSpan
	/// columns and rewrites constant "{Name}" texts for copy index.
	/// </summary>
	protected override void CopyCrossColumnAndReplacePatterns(int index, ReportBlock<_Worksheet, Range> region) {
		ReportBlock<_Worksheet, Range> copy = region.CloneWithColumn();
		if (copy.GetFullRegion() != null && copy.GetFullRegion().GetMainRange() != null) {
			int rowCount = copy.GetFullRegion().GetMainRange().Rows.Count;
			for (int row = 1; row <= rowCount; row++) {
				for (int column = 1; column <= copy.GetTotalSpan(); column++) {
					Range cell = null;
					try {
						cell = copy.GetFullRegion().GetMainRange()[row, column] as Range;
						// Formula cells are skipped because assigning Value2 would overwrite the
						// formula with text.
						if (cell != null && !(bool)cell.HasFormula) {
							string formula = Convert.ToString(cell.Value2);
							if (TryRewriteTagValue(index, formula, out formula))
								cell.Value2 = formula;
						}
					} finally {
						ComReleaser.ReleaseCom(cell);
					}
				}
			}
		}
	}
}
