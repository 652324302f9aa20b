// Stand-in for Excel's COM interop (Microsoft.Office.Interop.Excel): Excel is a host program these
// machines lack. Only the members the report engine calls; workbooks are read and written as .xlsx
// through ClosedXML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        string Value { get; }
        string Version { get; }
        int Build { get; }
        string ProductCode { get; }
        string OperatingSystem { get; }
        bool IgnoreRemoteRequests { get; }
        bool Interactive { get; set; }
        RTD RTD { get; }
        bool ScreenUpdating { get; set; }
        bool UserControl { get; set; }
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        XlWindowState WindowState { get; }
    }

    public interface Application : _Application
    {
        bool AlertBeforeOverwriting { get; set; }
        bool DisplayFullScreen { get; set; }
        bool DisplayFunctionToolTips { get; set; }
        bool DisplayInfoWindow { get; set; }
        bool AskToUpdateLinks { get; set; }
        bool ShowStartupDialog { get; set; }
        bool DisplayAlerts { get; set; }
        XlCalculation Calculation { get; set; }
        void Quit();
    }

    /// <summary>
    /// The application keeps its UI flags and calculation mode as plain state; its workbooks are
    /// ClosedXML workbooks.
    /// </summary>
    public class ApplicationClass : Application
    {
        private readonly Workbooks _workbooks = new Workbooks();
        private readonly RTD _rtd = new RTD();

        public ApplicationClass()
        {
            Interactive = ScreenUpdating = AlertBeforeOverwriting = DisplayAlerts = true;
            DisplayFunctionToolTips = AskToUpdateLinks = true;
            Calculation = XlCalculation.xlCalculationAutomatic;
            WindowState = XlWindowState.xlNormal;
        }

        public string Value
        {
            get { return GetType().Assembly.GetName().Name; }
        }

        /// <summary>
        /// The version of the ClosedXML library that does the spreadsheet work.
        /// </summary>
        public string Version
        {
            get { return typeof(XLWorkbook).Assembly.GetName().Version.ToString(); }
        }

        public int Build
        {
            get { return typeof(XLWorkbook).Assembly.GetName().Version.Build; }
        }

        public string ProductCode
        {
            get { return GetType().Assembly.ManifestModule.ModuleVersionId.ToString("B"); }
        }

        public string OperatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public bool IgnoreRemoteRequests { get; set; }
        public bool Interactive { get; set; }
        public bool ScreenUpdating { get; set; }
        public bool UserControl { get; set; }
        public bool Visible { get; set; }
        public bool AlertBeforeOverwriting { get; set; }
        public bool DisplayFullScreen { get; set; }
        public bool DisplayFunctionToolTips { get; set; }
        public bool DisplayInfoWindow { get; set; }
        public bool AskToUpdateLinks { get; set; }
        public bool ShowStartupDialog { get; set; }
        public bool DisplayAlerts { get; set; }
        public XlCalculation Calculation { get; set; }
        public XlWindowState WindowState { get; set; }

        public RTD RTD
        {
            get { return _rtd; }
        }

        public Workbooks Workbooks
        {
            get { return _workbooks; }
        }

        /// <summary>
        /// The workbook opened last that is still open, or null.
        /// </summary>
        public Workbook ActiveWorkbook
        {
            get { return _workbooks.GetLast(); }
        }

        /// <summary>
        /// Closes every open workbook without saving.
        /// </summary>
        public void Quit()
        {
            foreach (Workbook book in _workbooks)
                book.Close(false, null, null);
        }
    }

    public sealed class RTD
    {
        public RTD()
        {
            ThrottleInterval = 2000;
        }

        public int ThrottleInterval { get; set; }
    }

    public sealed class Workbooks : IEnumerable
    {
        private readonly List<Workbook> _books = new List<Workbook>();

        public int Count
        {
            get { return _books.Count; }
        }

        /// <summary>
        /// Loads the .xlsx file; the other arguments keep Excel's defaults here.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            Workbook book = new Workbook(this, Path.GetFullPath(Filename));
            _books.Add(book);
            return book;
        }

        /// <summary>
        /// Enumerates a snapshot, so workbooks can be closed while enumerating.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _books.ToArray().GetEnumerator();
        }

        internal Workbook GetLast()
        {
            return _books.Count == 0 ? null : _books[_books.Count - 1];
        }

        internal void Remove(Workbook book)
        {
            _books.Remove(book);
        }
    }
}
