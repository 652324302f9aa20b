/*
 * Fills a template sheet with data. Process stores the options, which every other method reads,
 * and then hands control to the subclass. FillSheet walks each row block's data source. For each
 * record it inserts a copy of the child block whose key matches, tracks the nesting on a stack,
 * and fills the copy's top and bottom regions. It then deletes the template child rows and fires
 * the sheet's apply hooks. FillRegion replaces placeholder strings through TryFormatValue and
 * writes the results cell by cell, or per formula-mask segment, through the abstract setters.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using log4net;

using LorvoNo.Infrastructure.Utils;
using LorvoNo.Infrastructure.Utils.Context;
using LorvoNo.Infrastructure.Utils.Formatters;
using LorvoNo.MonoReport.Processing;

/// <summary>
/// Базовый класс для обработки шаблонов.
/// </summary>
abstract class ReportProcessor<TTable, TItem>
	: ITemplateProcessor
	where TItem : class
{
	private ProcessingOptions options;

	#region Logging

	private static readonly ILog log = log4net.LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

	#endregion

	#region Public Properties
	
	protected ProcessingOptions GetOptions() { return this.options; }
	private void SetOptions( ProcessingOptions data ) { this.options = data; }

	#endregion

	/// <summary>
	/// The options must be set here before any fill method runs, since they are read without a null
	/// check.
	/// </summary>
	public void Process(ProcessingOptions data)
	{
		if (data == null) throw new ArgumentNullException("data");

		this.SetOptions(data);
		this.Process();
	}

	protected abstract void Process();

	protected void FillSheet(TemplateSheet<TTable, TItem> sheet)
	{
		if (sheet == null || sheet.GetRowRegions() == null) return;

		// Formula masks are rebuilt only when segment ranges are enabled in the options.
		if (this.GetOptions().SegmentRanges)
		{
			this.RefreshSegments(sheet);
		}

		foreach (ReportBlock<TTable, TItem> block in sheet.GetRowRegions())
		{
			using (DataSourceBinding dataSource = this.GetOptions().CreateDataSource<TTable, TItem>(block))
			{
				if (dataSource == null)
				{
					continue;
				}

				var parentScopeStack = new Stack<ReportBlock<TTable, TItem>>();

				while (dataSource.MoveNext())
				{
					ReportBlock<TTable, TItem> currentScope = null;

					while (parentScopeStack.Count > 0)
					{
						var parentScope = parentScopeStack.Peek();
						int? parentKey = parentScope.GetKey();
						int? currentKey = dataSource.Current.GetStartRow();

						// A null on either side makes the lifted >= false. So the record nests
						// under the parent when both keys are null-free and parentKey <
						// currentKey, or when exactly one key is null. Example: parent 2 and
						// record 3 insert a copy inside the parent. A record of 2 instead closes
						// the parent and tests the next one down.
						if (!(parentKey >= currentKey) && (parentKey.HasValue || currentKey.HasValue))
						{
							currentScope = parentScope.InsertCopyForKey(currentKey);
							break;
						}

						parentScopeStack.Pop();
						// A closed scope loses its template child rows and releases its COM
						// ranges.
						parentScope.ClearChildRows(true);
						parentScope.ReleaseComObjects();
					}

					// When no open scope accepts the record, the copy comes from the top-level
					// block.
					currentScope = currentScope
						?? block.InsertCopyForKey(dataSource.Current.GetStartRow());
					// A record whose key has no matching child block is skipped.
					if (currentScope == null)
					{
						continue;
					}

					parentScopeStack.Push(currentScope);
					this.FillRegion(currentScope.GetTopRegion(), dataSource.Current);
					this.FillRegion(currentScope.GetBottomRegion(), dataSource.Current);

					this.InsertHPageBreaks(sheet, currentScope);
				}

				// Scopes still open after the last record are closed the same way.
				while (parentScopeStack.Count > 0)
				{
					var parentScope = parentScopeStack.Pop();
					parentScope.ClearChildRows(true);
					parentScope.ReleaseComObjects();
				}
			}
		}

		foreach (var block in sheet.GetRowRegions())
		{
			foreach (var child in block.GetChildren())
			{
				// Non-recursive: only each template child's own top and bottom rows are deleted,
				// which leaves the inserted copies in place.
				child.ClearRows(false);
			}
		}

		sheet.OnBeforeApply();
		sheet.OnAfterApply();
	}

	protected void RefreshSegments(TemplateSheet<TTable, TItem> sheet)
	{
		if (sheet.GetRowRegions() == null) return;

		foreach (var block in sheet.GetRowRegions())
		{
			foreach (var child in block.GetChildren())
			{
				child.Refresh();
			}
		}
	}

	protected abstract void InsertHPageBreaks(TemplateSheet<TTable, TItem> sheet, ReportBlock<TTable, TItem> currentScope);

	protected void FillRegion(RegionBase<TItem> region, ITemplateContext dataSource)
	{
		if (region == null)
			return;

		object[,] values = region.GetValues();

		if (values == null || values.Rank != 2)
			return;

		for (int i = values.GetLowerBound(0); i <= values.GetUpperBound(0); i++)
		{
			for (int j = values.GetLowerBound(1); j <= values.GetUpperBound(1); j++)
			{
				string newValue;

				if (this.TryFormatValue(values[i, j] as string, dataSource, out newValue))
				{
					// Without a mask, each changed cell is written at once. With a mask, the
					// changes collect in values and are written per segment below.
					if (region.GetFormulaMask() == null)
					{
						this.SetRegionItemValue(region, i, j, newValue);
					}
					else
					{
						values[i, j] = newValue;
					}
				}
			}
		}

		if (region.GetFormulaMask() != null)
		{
			foreach (var segmentRange in region.GetFormulaMask())
			{
				// Dimensions are rows then columns, keeping the lower bounds of the source array.
				var segmentValues = (object[,])Array.CreateInstance(
					typeof(object)
					, new[] { segmentRange.GetRowCount(), segmentRange.GetColumnCount() }
					, new[] { values.GetLowerBound(0), values.GetLowerBound(1) });

				for (int i = segmentRange.MinRow; i <= segmentRange.MaxRow; i++)
				{
					for (int j = segmentRange.MinColumn; j <= segmentRange.MaxColumn; j++)
					{
						// Segment cells are shifted to the array's lower bounds. With MinRow 3 and
						// a lower bound of 1, row 3 lands at index 1.
						segmentValues[i - segmentRange.MinRow + values.GetLowerBound(0), j - segmentRange.MinColumn + values.GetLowerBound(1)] = values[i, j];
					}
				}

				this.SetRegionSegmentValues(region, segmentRange, segmentValues);
			}
		}
	}

	protected bool TryFormatValue(string value, IContext dataSource, out string newValue)
	{
		newValue = null;

		try
		{
			// Cells without the placeholder marker stay untouched, and newValue stays null.
			if (!ContainsPlaceholder(value))
			{
				return false;
			}

			newValue = NameFormatProcessor.Format(value, this.GetOptions().GetDateFormatLibrary() ?? FormatLibrary.Default, dataSource);

			// An empty result still counts as formatted and is written to the cell.
			if (!string.IsNullOrEmpty(newValue))
			{
				newValue = newValue.Replace(StringTable.GetString(-670002381), StringTable.GetString(-670002584));

				// A result that starts with '=' gets a prefix from the string table.
				if (newValue.Length > 0 && newValue[0] == '=')
				{
					newValue = StringTable.GetString(-670002390) + newValue;
				}
			}

			return true;
		}
		catch (Exception ex)
		{
			// Failures are logged, and the cell is left as it was.
			if (log.IsErrorEnabled)
				log.Error(StringTable.GetString(-670002398) + value + StringTable.GetString(-670002428), ex);

			return false;
		}
	}

	internal static bool ContainsPlaceholder(string value)
	{
		// Null or empty text never holds a placeholder.
		return !string.IsNullOrEmpty(value) && value.Contains(StringTable.GetString(-670001921));
	}

	protected abstract void SetRegionItemValue(RegionBase<TItem> region, int row, int column, string value);
	protected abstract void SetRegionSegmentValues(RegionBase<TItem> region, CellBounds range, object[,] values);
}
