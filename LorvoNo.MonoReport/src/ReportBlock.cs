using System;
using System.Collections.Generic;

/// <summary>
/// Область листа, на которую распространяются параметры обработки.
/// Область листа может быть разделена на сегменты (значения кол-ва сегментов определяется из данных).
/// Для каждого сегмента может указываться диапазон данных. 
/// </summary>
abstract class ReportBlock<TTable, TItem>
	where TItem : class
{
	/// <summary>
	/// Nested segments; their spans count toward this block's total span and are laid out after the
	/// first range in list order.
	/// </summary>
	private readonly List<ReportBlock<TTable, TItem>> children = new List<ReportBlock<TTable, TItem>>();
	private readonly List<int> rowBreaks = new List<int>();
	private readonly List<int> columnBreaks = new List<int>();

	private TemplateSheet<TTable, TItem> table;
	private string name;
	/// <summary>
	/// Segment key matched by InsertCopyForKey; null is a valid key and matches only a null
	/// argument.
	/// </summary>
	private int? key;
	private int startRow;
	private int endRow;
	/// <summary>
	/// Zero or less means no second range; HasSecondRange, GetSecondSpan and InitRows all test
	/// this.
	/// </summary>
	private int secondStart;
	private int secondEnd;
	private RegionBase<TItem> topRegion;
	private RegionBase<TItem> bottomRegion;
	private RegionBase<TItem> fullRegion;

	protected abstract RegionBase<TItem> CreateEmptyRegion();

	protected abstract ReportBlock<TTable, TItem> CreateEmptyClone();

	/// <summary>
	/// Создатель области листа.
	/// </summary>
	/// <param name="table"> Таблица.</param>
	protected ReportBlock(TemplateSheet<TTable, TItem> table)
	{
		if (table == null) throw new ArgumentNullException("table");

		this.SetGrid(table);
		this.InitRegions();
	}

	/// <summary>
	/// Создатель области листа.
	/// </summary>
	/// <param name="table"> Таблица.</param>
	/// <param name="dataItemName"> Имя области.</param>
	/// <param name="dataItemValue"> Значение параметра, определяющее область.</param>
	/// <param name="rowOffset"> Сдвиг области.</param>
	protected ReportBlock(TemplateSheet<TTable, TItem> table, string dataItemName, int? dataItemValue, int rowOffset)
		: this(table)
	{
		this.SetName(dataItemName);
		this.SetKey(dataItemValue);

		// End row is set to the offset as well, so a new block starts out one row tall (first span
		// 1).
		this.SetEndRow(rowOffset);
		this.SetStartRow(rowOffset);
	}

	public TemplateSheet<TTable, TItem> GetGrid() { return this.table; }

	private void SetGrid(TemplateSheet<TTable, TItem> value) { this.table = value; }

	public string GetName() { return this.name; }

	public void SetName(string value) { this.name = value; }

	public int? GetKey() { return this.key; }

	public void SetKey(int? value) { this.key = value; }

	public int GetStartRow() { return this.startRow; }

	public void SetStartRow(int value) { this.startRow = value; }

	public int GetEndRow() { return this.endRow; }

	public void SetEndRow(int value) { this.endRow = value; }

	public int GetSecondStart() { return this.secondStart; }

	public void SetSecondStart(int value) { this.secondStart = value; }

	public int GetSecondEnd() { return this.secondEnd; }

	public void SetSecondEnd(int value) { this.secondEnd = value; }

	public bool HasSecondRange()
	{
		// Row 0 is never taken as a real second start, so a second range beginning at 0 is
		// ignored.
		return this.GetSecondStart() > 0;
	}

	public int GetFirstSpan()
	{
		// Inclusive span: rows 5..7 give 3.
		return this.GetEndRow() - this.GetStartRow() + 1;
	}

	public int GetSecondSpan()
	{
		return this.HasSecondRange() ? this.GetSecondEnd() - this.GetSecondStart() + 1 : 0;
	}

	public int GetTotalSpan()
	{
		// Recursive over all descendants; e.g. first span 3, second span 2 and children of 4 give
		// 9.
		return this.GetFirstSpan() + this.GetSecondSpan() + this.GetChildSpan();
	}

	private int GetChildSpan()
	{
		// One-element array so the lambda can accumulate into it.
		var segmentRowCount = new[] { 0 };
		this.GetChildren().ForEach(childSegment => segmentRowCount[0] += childSegment.GetTotalSpan());

		return segmentRowCount[0];
	}

	public RegionBase<TItem> GetTopRegion() { return this.topRegion; }

	private void SetTopRegion(RegionBase<TItem> value) { this.topRegion = value; }

	public RegionBase<TItem> GetBottomRegion() { return this.bottomRegion; }

	private void SetBottomRegion(RegionBase<TItem> value) { this.bottomRegion = value; }

	public RegionBase<TItem> GetFullRegion() { return this.fullRegion; }

	private void SetFullRegion(RegionBase<TItem> value) { this.fullRegion = value; }

	public List<ReportBlock<TTable, TItem>> GetChildren() { return this.children; }

	public List<int> GetRowBreaks() { return this.rowBreaks; }

	public List<int> GetColumnBreaks() { return this.columnBreaks; }

	private void InitRegions()
	{
		this.SetTopRegion(this.CreateEmptyRegion());
		this.SetBottomRegion(this.CreateEmptyRegion());
		this.SetFullRegion(this.CreateEmptyRegion());
	}

	/// <summary>
	/// Добавляет указанную строку в качестве разрыва страницы.
	/// </summary>
	/// <param name="row"> Строка.</param>
	public void AddRowBreak(int row)
	{
		// Breaks are stored as 1-based offsets inside whichever range holds the row: row 7 in a
		// first range starting at 5 is stored as 3. Breaks in the second range go to the column
		// breaks, which are read for the bottom region. Rows outside both ranges are dropped. With
		// no second range, both its bounds are 0, so only row 0 could match that branch.
		if ((row >= this.GetStartRow()) && (row <= this.GetEndRow()))
		{
			this.GetRowBreaks().Add(row - this.GetStartRow() + 1);
		}
		else if ((row >= this.GetSecondStart()) && (row <= this.GetSecondEnd()))
		{
			this.GetColumnBreaks().Add(row - this.GetSecondStart() + 1);
		}
	}

	public void InitColumns(TItem tableItem, int columnIndex)
	{
		// Column ranges are laid out over every grid row, and the total span is passed as the
		// column width.
		this.GetFullRegion().InitColumnRanges(tableItem, columnIndex + 1, this.GetGrid().GetRowCount(), this.GetTotalSpan());
	}

	/// <summary>
	/// Инициализирует область.
	/// </summary>
	public void InitRows(TItem tableItem, int rowIndex)
	{
		// The full region covers first range, children and second range; the top region covers
		// only the first range.
		this.GetFullRegion().InitRowRanges(tableItem, rowIndex + 1, this.GetTotalSpan(), this.GetGrid().GetColumnOffset());
		this.GetTopRegion().InitRowRanges(tableItem, rowIndex + 1, this.GetFirstSpan(), this.GetGrid().GetColumnOffset());

		if (this.HasSecondRange())
		{
			this.GetBottomRegion().InitRowRanges(
				tableItem
				, rowIndex + this.GetFirstSpan() + this.GetChildSpan() + 1
				, this.GetSecondSpan()
				, this.GetGrid().GetColumnOffset());
		}

		int childRow = rowIndex + this.GetFirstSpan();
		foreach (var s in this.GetChildren())
		{
			// Children are laid out below this block's first range in list order, each after the
			// total span of the ones before it.
			s.InitRows(tableItem, childRow);
			childRow += s.GetTotalSpan();
		}
	}

	public void Refresh()
	{
		this.GetTopRegion().BuildFormulaMask();

		if (this.HasSecondRange())
		{
			this.GetBottomRegion().BuildFormulaMask();
		}

		foreach (var s in this.GetChildren())
		{
			s.Refresh();
		}
	}

	/// <summary>
	/// Создает новый сегмент с указанным значением параметра <paramref name="dataItemValue"/>.
	/// </summary>
	/// <param name="dataItemValue"> Значение параметра по которому определяется сегмент. </param>
	/// <returns>Возвращает новый сегмент.</returns>
	public ReportBlock<TTable, TItem> InsertCopyForKey(int? dataItemValue)
	{
		foreach (var s in this.GetChildren())
		{
			// Only the first child whose key equals the value is copied; null returns if none
			// match.
			if (s.GetKey() != dataItemValue)
			{
				continue;
			}

			TItem headerRegionItem = null;

			try
			{
				var childSegment = s.CloneBlock();

				// The copy is inserted above the template rows, so the template keeps its position
				// for later copies.
				headerRegionItem = s.GetFullRegion().InsertCopyOfRow(s.GetTotalSpan());
				childSegment.InitRows(headerRegionItem, 0);
				return childSegment;
			}
			finally
			{
				// The range handed to the clone is released here, so the clone must not keep it
				// beyond InitRows.
				ComReleaser.ReleaseCom(headerRegionItem);
			}
		}

		return null;
	}

	/// <summary>
	/// Создает область, которая является дубликатом текущей области.
	/// </summary>
	/// <returns>Возвращает новую область.</returns>
	public ReportBlock<TTable, TItem> CloneWithColumn()
	{
		if (this.GetFullRegion() == null)
		{
			return null;
		}

		TItem tableItem = null;

		try
		{
			var child = this.CloneBlock();

			tableItem = this.GetFullRegion().InsertCopyOfColumn(this.GetTotalSpan());
			child.InitColumns(tableItem, 0);

			return child;
		}
		finally
		{
			ComReleaser.ReleaseCom(tableItem);
		}
	}

	/// <summary>
	/// Deep copy of layout, formula masks, breaks and children; COM ranges are not copied and are
	/// set later by InitRows or InitColumns.
	/// </summary>
	private ReportBlock<TTable, TItem> CloneBlock()
	{
		var clone = this.CreateEmptyClone();
		clone.SetName(this.GetName());
		clone.SetKey(this.GetKey());
		clone.SetStartRow(this.GetStartRow());
		clone.SetEndRow(this.GetEndRow());
		clone.SetSecondStart(this.GetSecondStart());
		clone.SetSecondEnd(this.GetSecondEnd());

		clone.GetTopRegion().SetFormulaMask(this.GetTopRegion().GetFormulaMask());
		clone.GetBottomRegion().SetFormulaMask(this.GetBottomRegion().GetFormulaMask());
		clone.GetFullRegion().SetFormulaMask(this.GetFullRegion().GetFormulaMask());

		clone.GetRowBreaks().AddRange(this.GetRowBreaks());
		clone.GetColumnBreaks().AddRange(this.GetColumnBreaks());

		foreach (var child in this.GetChildren())
		{
			clone.GetChildren().Add(child.CloneBlock());
		}

		return clone;
	}

	/// <summary>
	/// Делает область пустой.
	/// </summary>
	/// <param name="recursive"> При истине очищает также дочерние сегменты.</param>
	public void ClearRows(bool recursive)
	{
		// The second range is deleted even when there is none; DeleteRows skips regions that have
		// no range.
		this.GetTopRegion().DeleteRows();
		this.GetBottomRegion().DeleteRows();

		if (recursive)
		{
			this.ClearChildRows(true);
		}
	}

	/// <summary>
	/// Очищает дочерние сегменты области.
	/// </summary>
	/// <param name="recursive">Передается дочерним сегментам.</param>
	public void ClearChildRows(bool recursive)
	{
		this.GetChildren().ForEach(child => child.ClearRows(recursive));
	}

	/// <summary>
	/// Определяет индекс строки по имени области.
	/// </summary>
	public bool TryGetRowIndex(ReferenceKind kind, out int index)
	{
		// A negative parsed index counts as failure.
		return ReferenceParser.TryParseReference(kind, this.GetName(), out index) && !(index < 0);
	}

	public virtual void ReleaseComObjects()
	{
		this.GetTopRegion().ReleaseComObjects();
		this.GetBottomRegion().ReleaseComObjects();
		this.GetFullRegion().ReleaseComObjects();

		this.GetChildren().ForEach(child => child.ReleaseComObjects());
	}
}
