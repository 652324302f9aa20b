/*
 * Abstract base for a template region over a range type T. It holds the main range, the entire-row
 * and entire-column ranges, and a cached formula mask. Subclasses supply the sheet operations:
 * inserting copies, deleting, reading values and testing for formulas. BuildFormulaMask combines
 * GetValues and IsFormula to classify the region's cells once.
 */
using System;

/// <summary>
/// ColumnRange - RowRange  - бизнес объекты
/// </summary>
/// <typeparam name="T"></typeparam>
internal abstract class RegionBase<T> where T : class
{
    private T _mainRange;
    private T _entireRows;
    private T _entireColumns;
    private CellBounds[] _formulaMask;

    #region ColumnRange Methods

    public abstract void InitColumnRanges(
        T columnTemplateRange, int colIndex, int templateRows, int templateCols);

    public abstract T InsertCopyOfColumn(int count);

    public abstract void InitRowRanges(T rowTemplateRange, int rowIndex, int templateRows, int templateCols);

    public abstract T InsertCopyOfRow(int count);

    public abstract void DeleteRows();

    public abstract void DeleteColumns();

    #endregion

    public abstract void ReleaseComObjects();

    protected abstract bool IsFormula(int row, int col);

    public abstract object[,] GetValues();

    /// <summary>
    /// Формирует массив перемнных частей
    /// </summary>
    public virtual void BuildFormulaMask()
    {
        // Runs only when a main range is set, and only once, since a stored mask is not rebuilt
        // unless SetFormulaMask clears it.
        if (_mainRange != null && _formulaMask == null)
        {
            const int nonEmpty = 1;
            const int empty = 2;

            object[,] vals = GetValues();

            if (vals != null && vals.Rank == 2)
            {
                // Formula cells keep the array's default 0. Other cells get 1 when their text
                // holds a placeholder and 2 otherwise, and non-string values reach
                // ContainsPlaceholder as null. SplitIntoRegions then receives the array along with
                // the two codes.
                int[,] array = GridPartitioner.CreateMatchingArray<int>(vals);

                for (int row = vals.GetLowerBound(0); row <= vals.GetUpperBound(0); row++)
                {
                    for (int col = vals.GetLowerBound(1); col <= vals.GetUpperBound(1); col++)
                    {
                        // The values array's own indexes are passed to IsFormula, so they must
                        // match the subclass's cell addressing. SheetRangeAdapter's zero-based
                        // arrays line up with getCellByPosition.
                        if (!IsFormula(row, col))
                            array[row, col] = (ReportProcessor<Microsoft.Office.Interop.Excel._Worksheet, Microsoft.Office.Interop.Excel.Range>.ContainsPlaceholder(vals[row, col] as string)) ?
                                nonEmpty : empty;
                    }
                }

                _formulaMask = GridPartitioner.SplitIntoRegions(array, nonEmpty, empty);
            }
        }
    }

    public T GetMainRange()
    {
        return _mainRange;
    }

    public void SetMainRange(T value)
    {
        _mainRange = value;
    }

    public T GetEntireRows()
    {
        return _entireRows;
    }

    public void SetEntireRows(T value)
    {
        _entireRows = value;
    }

    public T GetEntireColumns()
    {
        return _entireColumns;
    }

    public void SetEntireColumns(T value)
    {
        _entireColumns = value;
    }

    public CellBounds[] GetFormulaMask()
    {
        return _formulaMask;
    }

    public void SetFormulaMask(CellBounds[] value)
    {
        _formulaMask = value;
    }
}
