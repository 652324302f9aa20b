using System;
using System.Collections;
using System.Collections.Generic;
using LorvoNo.Infrastructure.Utils.Context;
using System.Data;

/// <summary>
/// Enumerates table rows as template contexts. Each context is indexed by its "number" column when
/// that column exists and parses as an integer.
/// </summary>
internal sealed class DataRowEnumerator : IEnumerator<ITemplateContext>, DataSourceBinding
{
    #region Private fields

    private readonly IContext _context;
    private readonly IEnumerator _rowEnum;
    private readonly bool _hasNumberColumn;

    /// <summary>
    /// A null max means every row is returned. A max of 0 returns no rows.
    /// </summary>
    private readonly int? _max;
    private bool _isFinite;
    private int _countdown;

    private ITemplateContext _current;

    #endregion Private fields

    #region Constructors

    /// <summary>
    /// Constructs an enumerator based on a <see cref="System.Data.DataTable">DataTable</see>.
    /// </summary>
    /// <param name="context">Enumeration context.</param>
    /// <param name="table">The <see cref="System.Data.DataTable">DataTable</see> whose rows are to be enumerated.</param>
    public DataRowEnumerator(IContext context, DataTable table)
        : this(context, table, null)
    {
    }

    /// <summary>
    /// Constructs an enumerator based on a <see cref="System.Data.DataTable">DataTable</see>.
    /// </summary>
    /// <param name="context">Enumeration context.</param>
    /// <param name="table">The <see cref="System.Data.DataTable">DataTable</see> whose rows are to be enumerated.</param>
    /// <param name="max">The maximum number of rows to enumerate.</param>
    public DataRowEnumerator(IContext context, DataTable table, int? max)
    {
        if (table == null)
            throw new ArgumentNullException("table");

        this._context = context;
        // The column check is done once here. Tables without a "number" column give every row a
        // null index.
        this._hasNumberColumn = table.Columns.Contains("number");
        this._rowEnum = table.Rows.GetEnumerator();
        this._max = max;
        this._Initialize();
    }

    private void _Initialize()
    {
        _isFinite = _max != null;
        if (_isFinite)
            _countdown = _max.Value;
    }

    #endregion Constructors

    #region IEnumerable Members

    /// <summary>
    ///   <para>Determines whether the enumerator can be moved to the next element.</para>
    /// </summary>
    /// <returns>
    ///   <para>A <see cref="System.Boolean"/> value whose value indicates whether the enumerator can be moved to the next element.</para>
    /// </returns>
    public bool MoveNext()
    {
        if (_isFinite)
        {
            // The limit is checked before the row enumerator advances, so no more than max rows
            // are ever read from the table.
            if (_countdown <= 0)
            {
                _SetCurrent(null);
                return false;
            }

            _countdown--;
        }

        var success = _rowEnum.MoveNext();
        if (success)
        {
            var row = (DataRow)_rowEnum.Current;
            var item = new IndexedContext(new DataRowContext(_context, row));
            item.SetOptionalIndex(_GetNumber(row));
            _SetCurrent(item);
        }
        else
        {
            _SetCurrent(null);
        }

        return success;
    }

    /// <summary>
    /// Returns null for DBNull, empty or non-integer values instead of throwing.
    /// </summary>
    private int? _GetNumber(DataRow row)
    {
        int value;
        if (_hasNumberColumn
            && int.TryParse(Convert.ToString(row["number"]), out value))
        {
            return value;
        }
        else
            return null;
    }

    /// <summary>
    ///   <para>Sets the enumerator to its initial position, one position before the first element in the collection.</para>
    /// </summary>
    /// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created.</exception>
    public void Reset()
    {
       _rowEnum.Reset();
       _SetCurrent(null);
       // Re-initialising restores the full countdown, so a reset enumerator can return up to max
       // rows again.
       _Initialize();
    }

    /// <summary>
    ///   <para>Gets the element in the collection at the current position of the enumerator.</para>
    /// </summary>
    object System.Collections.IEnumerator.Current
    {
        get { return Current; }
    }

    /// <summary>
    ///   <para>Gets the element in the collection at the current position of the enumerator.</para>
    /// </summary>
    public ITemplateContext Current
    {
        get { return this._current; }
    }

    private void _SetCurrent(ITemplateContext @object)
    {
        this._current = @object;
    }

    #endregion IEnumerable Members

    public void Dispose()
    {
        // ничего
    }
}
