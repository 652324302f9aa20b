// Stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel): Excel is a host program these
// machines lack. Only the members the report engine calls; workbooks are read and written as .xlsx
// through ClosedXML.
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Worksheet
    {
        string Name { get; }
        PageSetup PageSetup { get; }
        HPageBreaks HPageBreaks { get; }
        Range get_Range(object Cell1, object Cell2);
    }

    public sealed class Worksheet : _Worksheet
    {
        private readonly Workbook _workbook;
        private readonly IXLWorksheet _sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            _workbook = workbook;
            _sheet = sheet;
            EnableCalculation = true;
        }

        public string Name
        {
            get { return _sheet.Name; }
        }

        public bool EnableCalculation { get; set; }
        public bool DisplayPageBreaks { get; set; }
        public bool DisplayAutomaticPageBreaks { get; set; }

        public PageSetup PageSetup
        {
            get { return new PageSetup(_sheet.PageSetup); }
        }

        public HPageBreaks HPageBreaks
        {
            get { return new HPageBreaks(_sheet.PageSetup); }
        }

        /// <summary>
        /// The cells with content or formatting; A1 on an empty sheet.
        /// </summary>
        public Range UsedRange
        {
            get { return new Range(_sheet.RangeUsed(true) ?? _sheet.Range(1, 1, 1, 1)); }
        }

        /// <summary>
        /// An A1 address ("$A$1:$D$10"), or two corners.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            return new Range(_sheet.Range(Cell2 is string ? Cell1 + ":" + Cell2 : (string)Cell1));
        }

        /// <summary>
        /// Copies the sheet before or after a sheet of any open workbook; a taken name gets " (2)",
        /// " (3)" and so on.
        /// </summary>
        public void Copy(object Before, object After)
        {
            Worksheet target = After as Worksheet ?? (Worksheet)Before;
            XLWorkbook book = target._workbook.GetBook();
            string name = _sheet.Name;
            for (int n = 2; book.Worksheets.Contains(name); n++)
                name = _sheet.Name + " (" + n + ")";
            _sheet.CopyTo(book, name, target._sheet.Position + (After is Worksheet ? 1 : 0));
        }

        /// <summary>
        /// Protects the sheet with the password. Drawing objects and scenarios stay editable when
        /// their arguments are false; each Allow argument that is true allows that action.
        /// Selecting cells is always allowed.
        /// </summary>
        public void Protect(object Password, object DrawingObjects, object Contents, object Scenarios,
            object UserInterfaceOnly, object AllowFormattingCells, object AllowFormattingColumns,
            object AllowFormattingRows, object AllowInsertingColumns, object AllowInsertingRows,
            object AllowInsertingHyperlinks, object AllowDeletingColumns, object AllowDeletingRows,
            object AllowSorting, object AllowFiltering, object AllowUsingPivotTables)
        {
            XLSheetProtectionElements allowed = XLSheetProtectionElements.SelectEverything
                | Allow(Equals(DrawingObjects, false), XLSheetProtectionElements.EditObjects)
                | Allow(Equals(Scenarios, false), XLSheetProtectionElements.EditScenarios)
                | Allow(Equals(AllowFormattingCells, true), XLSheetProtectionElements.FormatCells)
                | Allow(Equals(AllowFormattingColumns, true), XLSheetProtectionElements.FormatColumns)
                | Allow(Equals(AllowFormattingRows, true), XLSheetProtectionElements.FormatRows)
                | Allow(Equals(AllowInsertingColumns, true), XLSheetProtectionElements.InsertColumns)
                | Allow(Equals(AllowInsertingRows, true), XLSheetProtectionElements.InsertRows)
                | Allow(Equals(AllowInsertingHyperlinks, true), XLSheetProtectionElements.InsertHyperlinks)
                | Allow(Equals(AllowDeletingColumns, true), XLSheetProtectionElements.DeleteColumns)
                | Allow(Equals(AllowDeletingRows, true), XLSheetProtectionElements.DeleteRows)
                | Allow(Equals(AllowSorting, true), XLSheetProtectionElements.Sort)
                | Allow(Equals(AllowFiltering, true), XLSheetProtectionElements.AutoFilter)
                | Allow(Equals(AllowUsingPivotTables, true), XLSheetProtectionElements.PivotTables);
            _sheet.Protect(Password as string, XLProtectionAlgorithm.Algorithm.SimpleHash, allowed);
        }

        private static XLSheetProtectionElements Allow(bool allowed, XLSheetProtectionElements element)
        {
            return allowed ? element : XLSheetProtectionElements.None;
        }
    }

    public sealed class PageSetup
    {
        private readonly IXLPageSetup _setup;

        internal PageSetup(IXLPageSetup setup)
        {
            _setup = setup;
        }

        /// <summary>
        /// The print areas as absolute A1 addresses joined by commas; "" when there is none.
        /// </summary>
        public string PrintArea
        {
            get { return string.Join(",", _setup.PrintAreas.Select(area => area.RangeAddress.ToStringFixed())); }
        }

        public string RightFooter
        {
            get { return _setup.Footer.Right.GetText(XLHFOccurrence.OddPages); }
            set
            {
                _setup.Footer.Right.Clear(XLHFOccurrence.AllPages);
                _setup.Footer.Right.AddText(value, XLHFOccurrence.AllPages);
            }
        }
    }

    public sealed class HPageBreaks
    {
        private readonly IXLPageSetup _setup;

        internal HPageBreaks(IXLPageSetup setup)
        {
            _setup = setup;
        }

        /// <summary>
        /// Adds a page break above the row of the given cell.
        /// </summary>
        public void Add(object Before)
        {
            _setup.AddHorizontalPageBreak(((Range)Before).Row - 1);
        }
    }
}
