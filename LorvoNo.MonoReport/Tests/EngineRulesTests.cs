/*
 * Tests the engine's helpers that need no licence: reading template markers, splitting a cell mask
 * into rectangles, writing A1 references, turning row groups into columns, walking data rows and
 * parsing settings and date formats. Each test builds its own small input in place, calls the
 * helper and checks the exact result, so the tests share no state and can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LorvoNo.Infrastructure.Utils;
using LorvoNo.Infrastructure.Utils.Context;
using NUnit.Framework;

namespace LorvoNo.MonoReport.Tests
{
    /// <summary>
    /// The engine's rules that run before, or without, the licence check.
    /// </summary>
    [TestFixture]
    public class EngineRulesTests
    {
        [Test]
        public void ReferenceParserReadsShortAndNamedMarkers()
        {
            int value;
            // Each kind takes its own short marker, and the number inside the braces comes back in
            // value.
            Assert.IsTrue(ReferenceParser.TryParseReference(ReferenceKind.Columns, "${2}", out value));
            Assert.AreEqual(2, value);
            Assert.IsTrue(ReferenceParser.TryParseReference(ReferenceKind.Rows, "$*{3}", out value));
            Assert.AreEqual(3, value);
            Assert.IsTrue(ReferenceParser.TryParseReference(ReferenceKind.Data, "#{5}", out value));
            Assert.AreEqual(5, value);
            // Data and RepeatRow are the same enum value, so the named marker "RepeatRow(n)" is
            // accepted for Data.
            Assert.IsTrue(ReferenceParser.TryParseReference(ReferenceKind.Data, "RepeatRow(7)", out value));
            Assert.AreEqual(7, value);
            Assert.IsTrue(ReferenceParser.TryParseReference(ReferenceKind.HeaderRow, "%{4}", out value));
            Assert.AreEqual(4, value);
            // Break markers carry no number, so only the result is checked; the lowercase name
            // shows that case is not significant here.
            Assert.IsTrue(ReferenceParser.TryParseReference(ReferenceKind.Break, "repeatcontainer", out value));
            Assert.IsTrue(ReferenceParser.TryParseReference(ReferenceKind.Break, "{Repeat}", out value));

            // A marker of another kind, a missing number and empty text are no references.
            Assert.IsFalse(ReferenceParser.TryParseReference(ReferenceKind.Columns, "#{5}", out value));
            // Empty parentheses hold no number, so even the matching name is refused.
            Assert.IsFalse(ReferenceParser.TryParseReference(ReferenceKind.HeaderRow, "VerticalRepeatRow()", out value));
            Assert.IsFalse(ReferenceParser.TryParseReference(ReferenceKind.Data, "#{x}", out value));
            Assert.IsFalse(ReferenceParser.TryParseReference(ReferenceKind.Data, null, out value));
            // A failed parse leaves value at 0, not at the 5 that the last successful call wrote.
            Assert.AreEqual(0, value);
        }

        [Test]
        public void GridPartitionerCoversPlaceholdersAndSkipsFormulas()
        {
            // The mask is 1-based in both dimensions, like the arrays that cell reads give back.
            object[,] values = (object[,])Array.CreateInstance(typeof(object), new[] { 3, 3 }, new[] { 1, 1 });
            // The copy keeps the source's lengths and lower bounds, so here it also runs from 1 to
            // 3.
            int[,] mask = GridPartitioner.CreateMatchingArray<int>(values);
            Assert.AreEqual(1, mask.GetLowerBound(0));
            Assert.AreEqual(3, mask.GetUpperBound(1));

            // 1 is a placeholder cell, 2 a plain one and 0 a formula, as RegionBase marks them.
            int[] cells = { 1, 1, 0, 1, 1, 2, 2, 0, 1 };
            // The cells are laid out row by row: [1,1,0], [1,1,2], [2,0,1].
            for (int i = 0; i < cells.Length; i++)
                mask[i / 3 + 1, i % 3 + 1] = cells[i];

            // Row 1 gives columns 1 to 2, and the formula at column 3 ends that run. Row 2 gives
            // the same columns once its trailing plain cell is cut off, so the rectangle grows to
            // row 2. In row 3 the formula at column 2 leaves only column 3, which starts a new
            // rectangle.
            CellBounds[] regions = GridPartitioner.SplitIntoRegions(mask, 1, 2);

            Assert.AreEqual(2, regions.Length);
            Assert.AreEqual(new[] { 1, 2, 1, 2 }, new[] { regions[0].MinRow, regions[0].MaxRow, regions[0].MinColumn, regions[0].MaxColumn });
            Assert.AreEqual(new[] { 3, 3, 3, 3 }, new[] { regions[1].MinRow, regions[1].MaxRow, regions[1].MinColumn, regions[1].MaxColumn });
        }

        [Test]
        public void CellReferenceFormatterWritesA1References()
        {
            // Column 3 gives 'A'+2 = 'C' and then (3-1)/26 = 0 ends the loop.
            Assert.AreEqual("$C$1", CellReferenceFormatter.FormatReference(3, 1, true, true));
            Assert.AreEqual("AB$10", CellReferenceFormatter.FormatReference(28, 10, false, true));
            // 702 gives 701%26 = 25 ('Z'), then 701/26 = 26 gives another 'Z', then 25/26 = 0 ends
            // the loop.
            Assert.AreEqual("$ZZ7", CellReferenceFormatter.FormatReference(702, 7, true, false));
            // 703 gives 'A', then 27 gives 'A', then 1 gives 'A', so the result is "AAA".
            Assert.AreEqual("AAA1", CellReferenceFormatter.FormatReference(703, 1, false, false));
            Assert.AreEqual("$A$1:$B$2", CellReferenceFormatter.JoinRange("$A$1", "$B$2"));

            // The first unquoted comma ends the scan, so the second area and its sheet name are
            // never read.
            Assert.AreEqual("$A$1:$D$9", CellReferenceFormatter.NormalizeReference("'Q 1'!$A$1:$D$9,'Q 1'!$F$1"));
            // The '!' and ',' inside the quotes are skipped, and the '!' after the closing quote
            // sets the start.
            Assert.AreEqual("$B$2:$C$3", CellReferenceFormatter.NormalizeReference("'a,b!'!$B$2:$C$3"));
            Assert.AreEqual("$B$2", CellReferenceFormatter.NormalizeReference("$B$2"));
            Assert.IsNull(CellReferenceFormatter.NormalizeReference(string.Empty));
        }

        [Test]
        public void TryCollapseRowGroupsTurnsMeasureRowsIntoColumns()
        {
            DataTable source = new DataTable();
            source.Columns.Add("measure_name", typeof(string));
            source.Columns.Add("value", typeof(int));
            source.Rows.Add("a", 1);
            source.Rows.Add("a", 2);
            source.Rows.Add("b", 3);
            source.Rows.Add("b", 4);

            DataTable flipped;
            int count;
            // "absent" names no column, yet the call still succeeds.
            Assert.IsTrue(DataTableUtil.TryCollapseRowGroups(source, new[] { "value", "absent" }, out flipped, out count));

            Assert.AreEqual(2, count);
            Assert.AreEqual(2, flipped.Rows.Count);
            // As asserted, each group gives one row: the first row's own values, then the group's
            // values in order, here 1 and 2 for "a".
            Assert.AreEqual(new object[] { "a", 1, 1, 2 }, flipped.Rows[0].ItemArray);
            Assert.AreEqual(new object[] { "b", 3, 3, 4 }, flipped.Rows[1].ItemArray);

            // No measure names, or no measure_name column, collapse nothing.
            Assert.IsFalse(DataTableUtil.TryCollapseRowGroups(source, new string[0], out flipped, out count));
            source.Columns.Remove("measure_name");
            Assert.IsFalse(DataTableUtil.TryCollapseRowGroups(source, new[] { "value" }, out flipped, out count));
            // The failed call sets flipped to null.
            Assert.IsNull(flipped);
        }

        [Test]
        public void DataRowEnumeratorIndexesByNumberUpToTheLimit()
        {
            DataTable table = new DataTable();
            table.Columns.Add("number", typeof(string));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add("1", "first");
            table.Rows.Add("x", "second");
            table.Rows.Add("3", "third");
            DataTable report = new DataTable();
            report.Columns.Add("title", typeof(string));
            report.Rows.Add("Report");

            // Arguments: the parent context, the table, and a limit of two rows.
            DataSourceBinding rows = new DataRowEnumerator(new DataRowContext(report.Rows[0]), table, 2);

            Assert.IsTrue(rows.MoveNext());
            Assert.AreEqual(1, rows.Current.GetStartRow());
            Assert.AreEqual("first", rows.Current.Get("name"));
            // "title" is not a column of the table, so it is read from the report row of the
            // parent context.
            Assert.AreEqual("Report", rows.Current.Get("title"));
            Assert.IsTrue(rows.MoveNext());
            // "x" is not a number, so this row has no start row.
            Assert.IsNull(rows.Current.GetStartRow());
            // The limit stops the third row, and a reset gives the full count again.
            Assert.IsFalse(rows.MoveNext());
            // Past the end, Current is null.
            Assert.IsNull(rows.Current);
            rows.Reset();
            Assert.IsTrue(rows.MoveNext());
            Assert.IsTrue(rows.MoveNext());
            Assert.IsFalse(rows.MoveNext());

            // Without a limit every row is read, and without a number column no row is indexed.
            table.Columns.Remove("number");
            rows = new DataRowEnumerator(null, table);
            int read = 0;
            while (rows.MoveNext())
            {
                // Without the "number" column, no row gets a start row.
                Assert.IsNull(rows.Current.GetStartRow());
                read++;
            }
            Assert.AreEqual(3, read);
        }

        [Test]
        public void ParseSettingsSplitsAtTheFirstColon()
        {
            // Empty lines are skipped, both "\r\n" and "\n" end a line, and only the first colon
            // splits a line, so the URL keeps its port.
            Dictionary<string, string> settings = new SettingsFileParser().ParseSettings("Serial:251231\r\n\r\nUrl:http://host:80\n");

            Assert.AreEqual(2, settings.Count);
            // The key was written "Serial", so lookups ignore case.
            Assert.AreEqual("251231", settings["serial"]);
            Assert.AreEqual("http://host:80", settings["Url"]);

            // An empty value, an empty key and keys that differ only in case are each rejected.
            Assert.Throws<ArgumentException>(() => new SettingsFileParser().ParseSettings("Serial:"));
            Assert.Throws<ArgumentException>(() => new SettingsFileParser().ParseSettings(":251231"));
            Assert.Throws<ArgumentException>(() => new SettingsFileParser().ParseSettings("a:1\nA:2"));
        }

        [Test]
        public void EdateKeyGivesSpreadsheetSerials()
        {
            // 1899-12-30 is day 0 of spreadsheet serial dates.
            ExcelDateFormatLibrary library = new ExcelDateFormatLibrary(new DateTime(1899, 12, 30));
            DataTable table = new DataTable();
            table.Columns.Add("shipped", typeof(DateTime));
            table.Columns.Add("gender", typeof(string));
            table.Rows.Add(new DateTime(2000, 1, 1, 6, 0, 0), "m");

            // The engine formats cells as ReportProcessor does, with the library as provider.
            string text = NameFormatProcessor.Format("{shipped:EDATE};{gender:gender|he|she}", library, new DataRowContext(table.Rows[0]));

            // From 1899-12-30 to 2000-01-01 is 36526 days, and 06:00 adds 0.25. string.Format
            // writes the decimal mark of the current culture, and the formatter's output must
            // match it.
            Assert.AreEqual(string.Format("{0};he", 36526.25m), text);
            Assert.IsTrue(library.IsRecognizable("edate"));
            // "edate" is known only to the date library, not to the default library.
            Assert.IsFalse(FormatLibrary.Default.IsRecognizable("edate"));
            // A value that is not a date is returned unchanged.
            Assert.AreEqual("text", new ExcelDateFormatter(new DateTime(1899, 12, 30)).Format("text", "edate"));
        }
    }
}
