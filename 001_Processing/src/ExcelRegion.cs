using System;
using System.Reflection;
using Microsoft.Office.Interop.Excel;

/// <summary>
/// Регион таблицы.
/// </summary>
sealed class ExcelRegion : RegionBase<Range>
{
	public override void InitColumnRanges(Range range, int columnIndex, int columnCount, int rowCount)
	{
		if (range == null) return;
		
		// Range indexes are 1-based, which is why callers add 1 to their 0-based index.
		Range columnRange = (Range)range[1, columnIndex];
		this.SetMainRange(columnRange.Resize[columnCount, rowCount]);
		this.SetScratchRange(this.GetMainRange().EntireColumn);
	}

	public override Range InsertCopyOfColumn(int columnOffset)
	{
		if (this.GetMainRange() == null || this.GetScratchRange() == null) return null;

		// Inserting over the template pushes it right; the insert result is cast to bool as Excel
		// returns it.
		if ((bool)this.GetScratchRange().Insert(XlInsertShiftDirection.xlShiftToRight, false))
		{
			// After the shift the inserted blank columns sit columnOffset columns left of the
			// template.
			Range columnRange = this.GetMainRange().Offset[Missing.Value, -columnOffset];
			using (ComObjectHolder<Range> clipboard = new ComObjectHolder<Range>(columnRange.EntireColumn))
			{
				// Copy goes through the clipboard, which is shared by all instances, so copies are
				// serialised.
				lock (ComExcelExporter.SyncRoot)
					if ((bool)this.GetScratchRange().Copy(clipboard.GetValue()))
					{
						return columnRange;
					}
			}
		}
		return null;
	}

	public override void InitRowRanges(Range range, int rowIndex, int rowCount, int columnCount)
	{
		if (range == null) return;

		Range rowRange = (Range)range[rowIndex, 1];
		this.SetMainRange(rowRange.Resize[rowCount, columnCount]);
		this.SetBackupRange(this.GetMainRange().EntireRow);
	}

	public override Range InsertCopyOfRow(int rowOffset)
	{
		if (this.GetMainRange() == null || this.GetBackupRange() == null) return null;

		// Rows are inserted above the template, pushing it down by the inserted count.
		if ((bool)this.GetBackupRange().Insert(XlInsertShiftDirection.xlShiftDown, false))
		{
			// The new blank rows now lie rowOffset rows above the template; the caller owns the
			// returned range.
			Range rowRange = this.GetMainRange().Offset[-rowOffset, Missing.Value];
			using (ComObjectHolder<Range> clipboard = new ComObjectHolder<Range>(rowRange.EntireRow))
			{
				lock (ComExcelExporter.SyncRoot)
					if ((bool)this.GetBackupRange().Copy(clipboard.GetValue()))
					{
						return rowRange;
					}
			}
		}
		return null;
	}

	public override void DeleteRows()
	{
		if (this.GetBackupRange() != null)
		{
			this.GetBackupRange().Delete(Missing.Value);
		}
	}

	public override void DeleteColumns()
	{
		if (this.GetScratchRange() != null)
		{
			this.GetScratchRange().Delete(Missing.Value);
		}
	}

	public override void ReleaseComObjects()
	{
		ComReleaser.ReleaseCom(this.GetMainRange());
		ComReleaser.ReleaseCom(this.GetBackupRange());
		ComReleaser.ReleaseCom(this.GetScratchRange());
		// References are nulled after release, so a second call or Delete* afterwards does
		// nothing.
		this.SetMainRange(null);
		this.SetBackupRange(null);
		this.SetScratchRange(null);
	}

	protected override bool IsFormula(int row, int column)
	{
		using (ComObjectHolder<Range> cell = new ComObjectHolder<Range>((Range)this.GetMainRange()[row, column]))
		{
			// HasFormula is cast to bool; a value other than a bool would throw here.
			return cell.GetValue() != null && (bool)cell.GetValue().HasFormula;
		}
	}

	public override object[,] GetValues()
	{
		return this.GetMainRange() == null ? null : ExcelRegionParser.WrapAsArray2D(this.GetMainRange().Value[Missing.Value]);
	}
}
