/// <summary>
/// Holds a sheet handle and the layout state that the parsing passes share. That state includes the
/// print area's row count, its zero-based start row and column, a column offset, and the copy count
/// per column region. It also keeps the parsed column and row regions. ApplyRangeToColumnRegions
/// gives the range to each column region. ApplyRangeToRowRegions gives it only to the children of
/// each row region, not to the row regions themselves. Each start is shifted by GetBaseOffset,
/// which is 0 here but overridable. OnBeforeApply and OnAfterApply do nothing here.
/// </summary>
internal class TemplateSheet<TSpreadsheet, TRange> : LicenseChecker where TRange : class
{
	private TSpreadsheet sheet;
	private int columnCount;
	private int columnOffset;
	private int rowCount;
	private int startColumn;
	private int startRow;
	private ReportBlock<TSpreadsheet, TRange>[] columnRegions;
	private ReportBlock<TSpreadsheet, TRange>[] rowRegions;

	internal TSpreadsheet GetSheet() { return sheet; }
	internal void SetSheet(TSpreadsheet value) { sheet = value; }

	public virtual int GetBaseOffset() {
		return 0;
	}

	public int GetColumnCount() { return columnCount; }
	public void SetColumnCount(int value) { columnCount = value; }
	public int GetColumnOffset() { return columnOffset; }
	public void SetColumnOffset(int value) { columnOffset = value; }
	public int GetRowCount() { return rowCount; }
	public void SetRowCount(int value) { rowCount = value; }
	public int GetStartColumn() { return startColumn; }
	public void SetStartColumn(int value) { startColumn = value; }
	public int GetStartRow() { return startRow; }
	public void SetStartRow(int value) { startRow = value; }
	public ReportBlock<TSpreadsheet, TRange>[] GetColumnRegions() { return columnRegions; }
	public void SetColumnRegions(ReportBlock<TSpreadsheet, TRange>[] value) { columnRegions = value; }
	public ReportBlock<TSpreadsheet, TRange>[] GetRowRegions() { return rowRegions; }
	public void SetRowRegions(ReportBlock<TSpreadsheet, TRange>[] value) { rowRegions = value; }

	public void ApplyRangeToColumnRegions(TRange range) {
		if (GetColumnRegions() != null) {
			foreach (ReportBlock<TSpreadsheet, TRange> region in GetColumnRegions()) {
				region.InitColumns(range, region.GetStartRow() - GetBaseOffset());
			}
		}
	}
	public void ApplyRangeToRowRegions(TRange range) {
		if (GetRowRegions() != null) {
			foreach (ReportBlock<TSpreadsheet, TRange> region in GetRowRegions()) {
				foreach (ReportBlock<TSpreadsheet, TRange> child in region.GetChildren()) {
					child.InitRows(range, child.GetStartRow() - GetBaseOffset());
				}
			}
		}
	}

	public virtual void OnBeforeApply() {
	}
	public virtual void OnAfterApply() {
	}
}
