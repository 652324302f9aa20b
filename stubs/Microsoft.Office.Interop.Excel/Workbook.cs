// Stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel): Excel is a host program these
// machines lack. Only the members the report engine calls; workbooks are read and written as .xlsx
// through ClosedXML.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Workbook
    {
        XlFileFormat FileFormat { get; }
        string FullName { get; }
        Sheets Sheets { get; }
    }

    /// <summary>
    /// A workbook held in memory by ClosedXML and written back to its file as .xlsx content.
    /// </summary>
    public sealed class Workbook : _Workbook
    {
        private readonly Workbooks _owner;
        private readonly XLWorkbook _book;
        private readonly Dictionary<IXLWorksheet, Worksheet> _sheets = new Dictionary<IXLWorksheet, Worksheet>();
        private string _path;

        internal Workbook(Workbooks owner, string path)
        {
            _owner = owner;
            _path = path;
            // ClosedXML reads the stream it loaded from or last saved to again on each save, so
            // both stay open in memory.
            _book = new XLWorkbook(new MemoryStream(File.ReadAllBytes(path)));
        }

        /// <summary>
        /// The stand-in reads and writes only Open XML workbook content.
        /// </summary>
        public XlFileFormat FileFormat
        {
            get { return XlFileFormat.xlOpenXMLWorkbook; }
        }

        public string FullName
        {
            get { return _path; }
        }

        public Sheets Sheets
        {
            get { return new Sheets(this); }
        }

        public Sheets Worksheets
        {
            get { return Sheets; }
        }

        internal XLWorkbook GetBook()
        {
            return _book;
        }

        /// <summary>
        /// One wrapper per sheet, so the sheet's own state lasts as long as the workbook.
        /// </summary>
        internal Worksheet GetSheet(IXLWorksheet sheet)
        {
            Worksheet result;
            if (!_sheets.TryGetValue(sheet, out result))
                _sheets.Add(sheet, result = new Worksheet(this, sheet));
            return result;
        }

        public void Save()
        {
            MemoryStream stream = new MemoryStream();
            _book.SaveAs(stream);
            File.WriteAllBytes(_path, stream.ToArray());
        }

        /// <summary>
        /// Saves under the new name, which becomes the workbook's file.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            _path = Path.GetFullPath((string)Filename);
            Save();
        }

        /// <summary>
        /// Saves first only when SaveChanges is true, then drops the workbook from memory.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool && (bool)SaveChanges)
                Save();
            _owner.Remove(this);
            _book.Dispose();
        }
    }

    public sealed class Sheets : IEnumerable
    {
        private readonly Workbook _workbook;

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count
        {
            get { return _workbook.GetBook().Worksheets.Count; }
        }

        /// <summary>
        /// A 1-based position or a sheet name.
        /// </summary>
        public object this[object Index]
        {
            get
            {
                IXLWorksheets sheets = _workbook.GetBook().Worksheets;
                return _workbook.GetSheet(Index is string ? sheets.Worksheet((string)Index) : sheets.Worksheet((int)Index));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _workbook.GetBook().Worksheets.Select(_workbook.GetSheet).ToList().GetEnumerator();
        }
    }
}
