/*
 * Flattens a DataTable in which consecutive rows share a "measure_name" into wider rows. Each run
 * of same-named rows becomes one output row that keeps the first row's own values and adds
 * numbered "N_measure" columns holding the measure values of each run member. GetNumOfMeasures
 * fixes the run length from the leading rows, and GenerateColumns builds the extra columns from
 * it. TryCollapseRowGroups then walks the rows once, starting a new output row whenever the name
 * changes or the run length is reached.
 */
using System.Collections.Generic;
using System.Data;
using LorvoNo.Infrastructure.Utils;

internal static class DataTableUtil
{
    internal static bool TryCollapseRowGroups(DataTable src, string[] measures, out DataTable flipped, out int numOfMeasures)
    {
        flipped = null;
        numOfMeasures = 0;

        // Returns false with flipped null and numOfMeasures 0 when there is no grouping column or
        // no measure to spread.
        if (src == null || (measures == null) || (measures.Length == 0) || (!src.Columns.Contains("measure_name")))
        {
            return false;
        }

        // определяем кол-во измерений
        if ((numOfMeasures = GetNumOfMeasures(src)) == 0)
            return false;

        // генерируем колонки результата
        DataColumn[] cols = GenerateColumns(src, measures, numOfMeasures);

        if (cols == null || (cols.Length == 0))
            return false;

        // переписываем строки
        // Группируем по названию с переносом при достижении кол-ва измерений
        flipped = src.Clone();
        flipped.Columns.AddRange(cols);

        int cnt = 0;
        string prevName = null;
        DataRow curDataRow = null;

        foreach (DataRow row in src.Rows)
        {
            string curName = StringUtil.GetStringOrEmpty(row["measure_name"]);

            // Example: names A, A, B, B with measures {"v"} give numOfMeasures 2. Rows 1 and 2
            // fill 0_v and 1_v of the first output row, and row 3 starts a second row because the
            // name changes. A later run of three same-named rows would wrap on its third row
            // because cnt reaches 2.
            if (curDataRow == null || prevName != curName || (cnt == numOfMeasures))
            {
                flipped.Rows.Add(curDataRow = flipped.NewRow());
                curDataRow.ItemArray = row.ItemArray; // без изменения

                cnt = 0;
            }

            foreach (string measure in measures)
            {
                if (src.Columns.Contains(measure))
                {
                    // This must produce the same names as FormatColumnName. Measures missing from
                    // src are skipped here just as GenerateColumns skips them.
                    string col = string.Format("{0}_{1}", cnt, measure);
                    curDataRow[col] = row[measure];
                }
            }

            cnt++;
            prevName = curName;
        }

        return true;
    }

    // Вычисление кол-ва первых строк перед тем, как начнется повторение значений "measure_name"
    private static int GetNumOfMeasures(DataTable src)
    {
        // Counts the leading rows until the name first changes. An empty table gives 0, and a
        // table with a single name gives its full row count.
        int res = 0;
        string prevValue = null;

        foreach (DataRow row in src.Rows)
        {
            string curValue = StringUtil.GetStringOrEmpty(row["measure_name"]);

            if (prevValue != null && prevValue != curValue)
                break;

            res++;

            prevValue = curValue;
        }

        return res;
    }

    // Генерация колонок вида "N_Имя"
    private static DataColumn[] GenerateColumns(DataTable src, IEnumerable<string>  measures, int numOfMeasures)
    {
        // A generated name already present in src is not added again, so values for it are written
        // into that existing source column. A duplicate entry in measures adds the same name
        // twice, which makes Columns.AddRange throw.
        List<DataColumn> res = new List<DataColumn>();

        foreach (string measure in measures)
        {
            if (!src.Columns.Contains(measure))
            {
                continue;
            }

            DataColumn baseCol = src.Columns[measure];

            for (int i = 0; i < numOfMeasures; i++)
            {
                string name = FormatColumnName(i, measure);

                if (src.Columns.Contains(name))
                {
                    continue;
                }

                res.Add(new DataColumn(name, baseCol.DataType));
            }
        }

        return res.ToArray();
    }

    internal static string FormatColumnName(int row, string measure)
    {
        return string.Format("{0}_{1}", row, measure);
    }
}
