/*
 * Wraps a block of Excel cells held as interop Range objects. The Init methods fix a main range
 * and its entire rows or columns. The InsertCopy methods insert blank whole rows or columns at
 * that spot and copy the original band into them. ReleaseComObjects frees the held ranges and
 * clears them, so the null checks in the other methods make them do nothing afterwards.
 */
using System;
using System.Reflection;
using Microsoft.Office.Interop.Excel;

/// <summary>
/// Регион таблицы.
/// </summary>
sealed class ExcelRegion : RegionBase<Range>
{
	public override void InitColumnRanges(Range range, int columnIndex, int rowCount, int columnCount)
	{
		if (range == null) return;
		
		// Indexing is 1-based from the range's top-left cell. Resize then spans columnCount
		// columns starting at columnIndex, over rowCount rows.
		Range columnRange = (Range)range[1, columnIndex];
		this.SetMainRange(columnRange.Resize[rowCount, columnCount]);
		this.SetEntireColumns(this.GetMainRange().EntireColumn);
	}

	public override Range InsertCopyOfColumn(int columnOffset)
	{
		if (this.GetMainRange() == null || this.GetEntireColumns() == null) return null;

		// The entire columns are shifted right. The returned range lies columnOffset columns left
		// of the main range; ReportBlock passes the block's total span here, the same width it
		// used when building the range.
		if ((bool)this.GetEntireColumns().Insert(XlInsertShiftDirection.xlShiftToRight, false))
		{
			Range columnRange = this.GetMainRange().Offset[Missing.Value, -columnOffset];
			using (ComObjectHolder<Range> clipboard = new ComObjectHolder<Range>(columnRange.EntireColumn))
			{
				// Copy calls guarded by this shared lock never run at the same time.
				lock (ComExcelExporter.SyncRoot)
					if ((bool)this.GetEntireColumns().Copy(clipboard.GetValue()))
					{
						return columnRange;
					}
			}
		}
		// Null means the insert or the copy reported failure, or the ranges were not set.
		return null;
	}

	public override void InitRowRanges(Range range, int rowIndex, int rowCount, int columnCount)
	{
		if (range == null) return;

		Range rowRange = (Range)range[rowIndex, 1];
		this.SetMainRange(rowRange.Resize[rowCount, columnCount]);
		this.SetEntireRows(this.GetMainRange().EntireRow);
	}

	public override Range InsertCopyOfRow(int rowOffset)
	{
		if (this.GetMainRange() == null || this.GetEntireRows() == null) return null;

		if ((bool)this.GetEntireRows().Insert(XlInsertShiftDirection.xlShiftDown, false))
		{
			// Mirrors the column case: the copy target is rowOffset rows above the main range.
			Range rowRange = this.GetMainRange().Offset[-rowOffset, Missing.Value];
			using (ComObjectHolder<Range> clipboard = new ComObjectHolder<Range>(rowRange.EntireRow))
			{
				lock (ComExcelExporter.SyncRoot)
					if ((bool)this.GetEntireRows().Copy(clipboard.GetValue()))
					{
						return rowRange;
					}
			}
		}
		return null;
	}

	public override void DeleteRows()
	{
		if (this.GetEntireRows() != null)
		{
			this.GetEntireRows().Delete(Missing.Value);
		}
	}

	public override void DeleteColumns()
	{
		if (this.GetEntireColumns() != null)
		{
			this.GetEntireColumns().Delete(Missing.Value);
		}
	}

	/// <summary>
	/// Clearing after releasing turns the insert and delete methods into no-ops until Init runs
	/// again.
	/// </summary>
	public override void ReleaseComObjects()
	{
		ComReleaser.ReleaseCom(this.GetMainRange());
		ComReleaser.ReleaseCom(this.GetEntireRows());
		ComReleaser.ReleaseCom(this.GetEntireColumns());
		this.SetMainRange(null);
		this.SetEntireRows(null);
		this.SetEntireColumns(null);
	}

	protected override bool IsFormula(int row, int column)
	{
		using (ComObjectHolder<Range> cell = new ComObjectHolder<Range>((Range)this.GetMainRange()[row, column]))
		{
			// A missing cell counts as not holding a formula.
			return cell.GetValue() != null && (bool)cell.GetValue().HasFormula;
		}
	}

	public override object[,] GetValues()
	{
		// Returns null when no main range is set.
		return this.GetMainRange() == null ? null : ExcelRegionParser.WrapAsArray2D(this.GetMainRange().Value[Missing.Value]);
	}
}
