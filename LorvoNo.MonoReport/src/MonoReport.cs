/*
 * Spreadsheet reports are filled from templates through two backends: UNO office documents
 * (WorkbookExporter) and Excel through COM (ComExcelExporter). Each backend opens a copy of the
 * template and switches off recalculation. It then turns each processed sheet into a report
 * generator with its own parser and hands it to the inherited FillSheet. FillSheet writes cells
 * back through the SetRegionItemValue and SetRegionSegmentValues overrides, after which the
 * backend saves the document and releases the office objects. SpreadsheetLicenseProvider builds a
 * license from an encrypted "license" resource, using SettingsFileParser to read its key:value
 * lines.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;
using System.Threading;
using System.Timers;
using System.Web;
using System.Web.Hosting;

using Excel = Microsoft.Office.Interop.Excel;
using log4net;
using uno;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.container;
using unoidl.com.sun.star.document;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.sheet;
using unoidl.com.sun.star.table;
using uretypes = unoidl.com.sun.star.uno;
using LorvoNo.Infrastructure.Utils;

/// <summary>
/// Deletes the template rows and columns that lie before the sheet's start row and start column, so
/// the region's content moves to the top-left corner.
/// </summary>
internal sealed class SheetTrimmer : TemplateSheet<XSpreadsheet, SheetRange> {
    private SheetRange region;

    public SheetTrimmer(XSpreadsheet sheet){
        this.SetSheet(sheet);
    }

    public SheetRange GetRegion(){
        return region;
    }

    public void SetRegion(SheetRange region){
        this.region = region;
    }

    /// <summary>
    /// Does nothing until both a sheet and a region are set. Columns are deleted first and rows
    /// second; each step uses its own start index.
    /// </summary>
    public override void OnBeforeApply(){
        if (this.GetSheet() == null || this.GetRegion() == null){
            return;
        }

        // With CellDeleteMode.COLUMNS whole columns are removed, so only the column bounds matter.
        // For example, start column 3 removes columns 0, 1 and 2.
        if (GetStartColumn() > 0){
            var range = new CellRangeAddress();
            range.Sheet = this.GetRegion().GetRangeAddress().Sheet;
            range.EndColumn = this.GetStartColumn() - 1;
            var cellRange = range;
            ((XCellRangeMovement) this.GetSheet()).removeRange(cellRange, CellDeleteMode.COLUMNS);
        }

        // With CellDeleteMode.ROWS whole rows are removed. For example, start row 2 removes rows 0
        // and 1 and shifts everything below them up.
        if (GetStartRow() > 0){
            var range = new CellRangeAddress();
            range.Sheet = this.GetRegion().GetRangeAddress().Sheet;
            range.EndRow = this.GetStartRow() - 1;
            var cellRange = range;
            ((XCellRangeMovement) this.GetSheet()).removeRange(cellRange, CellDeleteMode.ROWS);
        }
    }
}

internal sealed class SettingsFileParser{
    public SettingsFileParser(){
    }

    public Dictionary<string, string> ReadSettingsFile(string resourceFileName){
        return ParseSettings(File.ReadAllText(resourceFileName, EmbeddedKeys.AsciiEncoding));
    }

    /// <summary>
    /// Each non-empty line must be "key:value" and is split at its first colon, so "A:b:c" gives
    /// key "A" and value "b:c". Neither part is trimmed.
    /// </summary>
    public Dictionary<string, string> ParseSettings(string items){
        // Splitting on both CR and LF and dropping empty entries handles both LF and CRLF line
        // endings and skips blank lines.
        var parts = items.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
        // Keys are compared case-insensitively, so "serial" and "Serial" count as the same key.
        var dict = new Dictionary<string, string>(parts.Length, StringComparer.InvariantCultureIgnoreCase);
        foreach (var s in parts){
            var sep = s.IndexOf(':');
            // Rejects a line with no colon, an empty key (colon at index 0) or an empty value
            // (colon as the last character).
            if (sep < 1 || sep >= s.Length - 1){
                throw new ArgumentException(
                    string.Format("Неверный формат ключа и значения темплейта [{0}]", s),
                    "items");
            }

            // Dictionary.Add throws on a repeated key, so a duplicate line aborts parsing with
            // ArgumentException.
            dict.Add(s.Substring(0, sep), s.Substring(sep + 1));
        }

        return dict;
    }
}

internal static class ComReleaser{
    /// <summary>
    /// Releases one runtime-callable-wrapper reference. A null or non-COM argument is ignored, so
    /// callers can pass a possibly unset variable from a finally block.
    /// </summary>
    public static void ReleaseCom(object unk){
        if (unk != null && Marshal.IsComObject(unk)){
            Marshal.ReleaseComObject(unk);
        }
    }
}

[DefaultMember("Item")]
internal sealed class ColumnSetCache{
    /// <summary>
    /// Holds one ColumnSet per sheet index, created on first request.
    /// </summary>
    private readonly Dictionary<int, ColumnSetCache.ColumnSet> columnSets =
        new Dictionary<int, ColumnSetCache.ColumnSet>();

    public ColumnSetCache(){
    }

    /// <summary>
    /// Always returns the same instance for a given sheet index, so data added through one caller
    /// is visible to the next.
    /// </summary>
    public ColumnSetCache.ColumnSet GetOrCreate(int sheetIndex){
        ColumnSetCache.ColumnSet columnSet;
        if (!this.columnSets.TryGetValue(sheetIndex, out columnSet)){
            this.columnSets.Add(sheetIndex, columnSet = new ColumnSetCache.ColumnSet());
        }

        return columnSet;
    }

    internal sealed class ColumnSet{
        private DataTable table;
        private int rowCount;
        /// <summary>
        /// Names are kept unique and in first-added order.
        /// </summary>
        private readonly List<string> names = new List<string>();

        public ColumnSet(){
        }

        public DataTable GetTable(){
            return this.table;
        }

        public void SetTable(DataTable table){
            this.table = table;
        }

        public int GetRowCount(){
            return this.rowCount;
        }

        public void SetRowCount(int rowCount){
            this.rowCount = rowCount;
        }

        public void AddName(string name){
            if (!this.names.Contains(name)) this.names.Add(name);
        }

        /// <summary>
        /// Returns a copy, so changing the array does not change the set.
        /// </summary>
        public string[] GetNames(){
            return this.names.ToArray();
        }
    }
}

internal class WorkbookExporter : ReportProcessor<XSpreadsheet, SheetRange> {
    public WorkbookExporter(){
    }

    /// <summary>
    /// A desktop is taken from a shared pool when running under ASP.NET hosting and created
    /// directly otherwise. The finally block returns the desktop to the pool only in the hosted
    /// case.
    /// </summary>
    protected override void Process(){
        DesktopHolder client = null;
        string tempFileName = null;
        bool dateSettingNeeded = false;
        try{
            client = HostingEnvironment.IsHosted ? DesktopPool.Instance.Get() : new DesktopHolder();
            // A filter name found for the output extension means the result must be exported. The
            // template is then copied to a random temporary name and later stored to the real
            // output path with that filter. With no filter, the copy is written straight to the
            // output name and stored in place.
            var filterName = OfficeBridge.LookupMapping(Path.GetExtension(GetOptions().OutputFileName));
            tempFileName = string.IsNullOrEmpty(filterName)
                               ? null
                               : GetOptions().OutputFileName + ".dummy." + Path.GetRandomFileName();
            var saveTo = string.IsNullOrEmpty(tempFileName) ? GetOptions().OutputFileName : tempFileName;
            var document = OfficeBridge.CopyAndLoadSpreadsheet(client.GetDesktop(), GetOptions().TemplateFileName, saveTo);
            var calc = (XCalculatable) document;
            var setProp = (XPropertySet) document;
            // These document properties are set before any content is written.
            setProp.setPropertyValue("AddParaSpacingToTableCells", new Any(false));
            setProp.setPropertyValue("AddParaTableSpacing", new Any(false));
            setProp.setPropertyValue("AddParaTableSpacingAtStart", new Any(false));
            setProp.setPropertyValue("RedlineProtectionKey", new Any(false));
            // When no date format library is set, one is created from the document's NullDate.
            // dateSettingNeeded makes sure the finally block clears it again, so the next run
            // reads its own document's NullDate.
            if (GetOptions().GetDateFormatLibrary() == null){
                GetOptions().SetDateFormatLibrary(
                    new ExcelDateFormatLibrary(NullDateToDateTime(setProp.getPropertyValue("NullDate"))));
                dateSettingNeeded = true;
            }

            // The action lock, locked controllers and disabled automatic calculation keep the
            // office from redrawing or recalculating after every cell write. The previous
            // calculation setting is restored after the sheets are filled.
            try{
                ((XActionLockable) document).addActionLock();
                ((XModel) document).lockControllers();
                var autoCalcEnabled = calc.isAutomaticCalculationEnabled();
                calc.enableAutomaticCalculation(false);
                this.GetOptions().CallProcessEvent(this.GetOptions().BeforeProcessingWorkbook, document);
                var sheetsCollection = (XIndexAccess) document.getSheets();
                // Only the sheet at index 0 is processed unless LicenseChecker reports a trial
                // license, in which case every sheet is processed.
                for (int i = 0; i < sheetsCollection.getCount() && (i == 0 || LicenseChecker.GetInstance().IsTrialLicense()); i++){
                    var sheet = (XSpreadsheet) sheetsCollection.getByIndex(i).Value;
                    var sheetProcessor = new SpreadsheetTemplateParser();
                    var reportGen = sheetProcessor.ParseSheetTemplate(sheet, this.GetOptions());
                    this.FillSheet(reportGen);
                }

                this.GetOptions().CallProcessEvent(this.GetOptions().AfterProcessingWorkbook, document);
                calc.enableAutomaticCalculation(autoCalcEnabled);
                if (LicenseChecker.GetInstance().IsLicenseInvalid()) OfficeBridge.PrepareSheetStyles(document);
                // Without a filter the loaded copy is saved to its own location. With a filter,
                // storeToURL writes a converted file to the output path given as an absolute file
                // URI.
                if (string.IsNullOrEmpty(filterName)){
                    ((XStorable) document).store();
                } else{
                    var filterOption = new PropertyValue[1];
                    filterOption[0] = new PropertyValue();
                    filterOption[0].Name = "FilterName";
                    filterOption[0].Value = new Any(filterName);
                    ((XStorable) document).storeToURL(new Uri(this.GetOptions().OutputFileName).AbsoluteUri, filterOption);
                }

                ((XModel) document).unlockControllers();
                ((XActionLockable) document).removeActionLock();
            } finally{
                ((unoidl.com.sun.star.util.XCloseable) document).close(false);
            }
        } finally{
            // The temporary copy is removed whether or not processing succeeded.
            TempFileCleaner.DeleteFileIfExists(tempFileName);
            if (dateSettingNeeded) this.GetOptions().SetDateFormatLibrary(null);
            if (HostingEnvironment.IsHosted && client != null){
                DesktopPool.Instance.Return(client);
            }
        }
    }

    /// <summary>
    /// The fallback of 30 December 1899 is used when the property does not hold a UNO Date.
    /// </summary>
    private static DateTime NullDateToDateTime(Any nulldate){
        unoidl.com.sun.star.util.Date date = nulldate.Value as unoidl.com.sun.star.util.Date;
        return date == null ? new DateTime(1899, 12, 30) : new DateTime(date.Year, date.Month, date.Day);
    }

    /// <summary>
    /// The body is empty, so no page breaks are inserted for UNO sheets.
    /// </summary>
    protected override void InsertHPageBreaks(TemplateSheet<XSpreadsheet, SheetRange> decorator,
                                              ReportBlock<XSpreadsheet, SheetRange> analyticRegion) {}

    /// <summary>
    /// Returns silently when the region or its main range is missing. Note that the UNO
    /// getCellByPosition takes the column before the row.
    /// </summary>
    protected override void SetRegionItemValue(RegionBase<SheetRange> region, int rowIndex, int columnIndex,
                                               string value){
        if (region == null || region.GetMainRange() == null || region.GetMainRange().GetRange() == null) return;
        // setDataArray takes rows of cells, so a single value is wrapped in a 1x1 array.
        Any[][] data = new[] {new[] {GetData(value)}};
        var range = (XCellRangeData) region.GetMainRange().GetRange().getCellByPosition(columnIndex, rowIndex);
        range.setDataArray(data);
    }

    /// <summary>
    /// Converts each value with GetData and writes the whole block in one setDataArray call. For
    /// example, a segment with MinColumn 1, MinRow 2, MaxColumn 3 and MaxRow 4 is a 3x3 range and
    /// takes a 3x3 value array.
    /// </summary>
    protected override void SetRegionSegmentValues(RegionBase<SheetRange> region, CellBounds segment, object[,] values){
        if (values == null || values.Rank != 2 || region == null || region.GetMainRange() == null ||
            region.GetMainRange().GetRange() == null) return;
        // The jagged array is indexed by the loop variables directly, so values with zero-based
        // bounds map cell for cell.
        var data = new Any[values.GetLength(0)][];
        for (int i = values.GetLowerBound(0); i <= values.GetUpperBound(0); i++){
            data[i] = new Any[values.GetLength(1)];
            for (int j = values.GetLowerBound(1); j <= values.GetUpperBound(1); j++){
                data[i][j] = GetData(Convert.ToString(values[i, j]));
            }
        }

        var range = region.GetMainRange().GetRange().getCellRangeByPosition(
            segment.MinColumn,
            segment.MinRow,
            segment.MaxColumn,
            segment.MaxRow);
        ((XCellRangeData) range).setDataArray(data);
    }

    /// <summary>
    /// Text is tried as a number before being stored as text, so numeric strings become numeric
    /// cells.
    /// </summary>
    private static Any GetData(string value){
        double dataDbl;
        float dataFlt;
        int dataSi;
        long dataSbi;
        // double.TryParse uses the current culture and is tried first, so "42" is stored as the
        // double 42.0.
        if (double.TryParse(value, out dataDbl)){
            return new Any(dataDbl);
        }

        if (float.TryParse(value, out dataFlt)){
            return new Any(dataFlt);
        }

        if (int.TryParse(value, out dataSi)){
            return new Any(dataSi);
        }

        if (long.TryParse(value, out dataSbi)){
            return new Any(dataSbi);
        }

        // Anything that is not a number is passed on as a UNO string value.
        return new Any(typeof (string), value);
    }
}

/// <summary>
/// Builds a ValidLicense from an encrypted settings text stored as a manifest resource of a loaded
/// assembly.
/// </summary>
internal sealed class SpreadsheetLicenseProvider : LicenseProvider {
    private readonly string key = "baiizGQAAQALoQuC+fr81ejJBLqAFaFwlZvsm7RwDGTWA/G6sjb/Yw==";

    public SpreadsheetLicenseProvider(){
    }

    /// <summary>
    /// Returns null when context or type is null. Out-of-memory and stack-overflow exceptions
    /// always propagate; any other failure propagates only when allowExceptions is set and
    /// otherwise gives null.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions){
        if (context == null || type == null) return null;
        try{
            // The executing assembly's full name must carry the expected public key token;
            // otherwise there is no license.
            if (!IsServerAssembly(Assembly.GetExecutingAssembly().FullName)) return null;
            string xmlItems = null;
            // The first loaded assembly that yields non-empty license text wins. The text is
            // decrypted with the embedded key and parsed as key:value lines.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var asm in assemblies){
                xmlItems = GetLicenseItems(asm);
                if (!string.IsNullOrEmpty(xmlItems)) break;
            }

            if (string.IsNullOrEmpty(xmlItems)) return null;
            var crypt = new EncryptedTextReader(Convert.FromBase64String(key));
            var items = crypt.DecryptBase64Text(xmlItems);
            return ProcessStringLicense(items);
        } catch (OutOfMemoryException){
            throw;
        } catch (StackOverflowException){
            throw;
        } catch (Exception){
            if (allowExceptions) throw;
            return null;
        }
    }

    /// <summary>
    /// Returns the contents of the first manifest resource whose name contains "license" in any
    /// letter case.
    /// </summary>
    private static string GetLicenseItems(Assembly asm){
        string[] resourceNames;
        try{
            // Dynamic assemblies throw NotSupportedException here, and they are treated as having
            // no license resource.
            resourceNames = asm.GetManifestResourceNames();
        } catch (NotSupportedException){
            return null;
        }

        foreach (var item in resourceNames){
            if (item.ToLower().Contains("license")){
                Stream stream = null;
                try{
                    stream = asm.GetManifestResourceStream(item);
                    // If the matching resource has no stream the method returns null without
                    // trying other resources. The stream is disposed in the finally block.
                    return stream == null ? null : new StreamReader(stream).ReadToEnd();
                } finally{
                    if (stream != null) stream.Dispose();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// A license needs a Serial key and a LicenseType that contains "STANDARD".
    /// </summary>
    private static License ProcessStringLicense(string items){
        SettingsFileParser parser = new SettingsFileParser();
        var dict = parser.ParseSettings(items);
        if (!dict.ContainsKey("Serial")) return null;
        if (!dict.ContainsKey("LicenseType") || !dict["LicenseType"].Contains("STANDARD")) return null;
        // Serial is an expiry date in yyMMdd form and must be later than today. A badly formatted
        // Serial throws FormatException, which GetLicense handles.
        if (DateTime.ParseExact(dict["Serial"], "yyMMdd", null) <= DateTime.Today) return null;
        string value;
        // If a Platform is given, "asp" rejects hosted use and "wnd" rejects non-hosted use,
        // compared in lowercase.
        if (dict.TryGetValue("Platform", out value)){
            value = value.ToLowerInvariant();
            if (value.Contains("asp") && HostingEnvironment.IsHosted) return null;
            if (value.Contains("wnd") && !HostingEnvironment.IsHosted) return null;
        }

        // Missing or unparsable flags count as false. A LicenseType that also contains "EX"
        // enables export.
        return new ValidLicense(
            dict.TryGetValue("QAlwaysStrictAssert", out value) && ParseHelper.Parse<bool>(value, false),
            dict.TryGetValue("QAllowPartialCreation", out value) && ParseHelper.Parse<bool>(value, false),
            dict["LicenseType"].Contains("EX"));
    }

    /// <summary>
    /// Takes the text from the last ";PublicKeyToken=" marker in the name and compares it with a
    /// fixed token string. A name without the marker gives false.
    /// </summary>
    private static bool IsServerAssembly(string exeAssembly){
        int idx = exeAssembly.LastIndexOf(";PublicKeyToken=");
        if (idx < 0) return false;
        string substr = exeAssembly.Substring(idx, 31);
        return substr == ";PublicKeyToken=69770270c57d270e";
    }

    internal sealed class ValidLicense : License {
        private readonly bool webEnabled;
        private readonly bool trialEnabled;
        private readonly bool exportEnabled;

        internal ValidLicense(bool webEnabled, bool trialEnabled, bool exportEnabled){
            this.webEnabled = webEnabled;
            this.trialEnabled = trialEnabled;
            this.exportEnabled = exportEnabled;
        }

        /// <summary>
        /// There is nothing to release, so Dispose does nothing.
        /// </summary>
        public override void Dispose(){}

        public override string LicenseKey{
            get { return "9876543210-1234-1111-2222-333333333333"; }
        }

        internal bool IsWebEnabled(){
            return webEnabled;
        }

        internal bool IsTrialEnabled(){
            return trialEnabled;
        }

        internal bool IsExportEnabled(){
            return exportEnabled;
        }
    }
}

/// <summary>
/// Drives Excel through COM interop and releases every COM object it touches in finally blocks.
/// </summary>
internal class ComExcelExporter : ReportProcessor<Excel._Worksheet, Excel.Range> {
    public ComExcelExporter(){
    }

    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    internal static readonly object SyncRoot = new object();

    /// <summary>
    /// The thread culture is switched to en-US while Excel is driven and restored in the innermost
    /// finally, even if closing Excel fails.
    /// </summary>
    protected override void Process(){
        var currentCulture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
        ExcelAutomation.ExcelAppState excelConn = null;
        Excel.Application app = null;
        Excel.Workbook doc = null;
        try{
            // Hosted runs borrow an application from a pool. Other runs start their own instance,
            // which is closed at the end rather than returned.
            if (HostingEnvironment.IsHosted){
                app = ExcelApplicationPool.Instance.Get();
            } else{
                excelConn = ExcelAutomation.StartApplication();
                app = excelConn.GetApplication();
            }

            doc = ExcelAutomation.CopyAndOpenWorkbook(app, GetOptions().TemplateFileName, GetOptions().OutputFileName);
            // Manual calculation, together with per-sheet EnableCalculation being false, stops
            // Excel from recalculating during the writes. Both are switched back on afterwards.
            app.Calculation = Excel.XlCalculation.xlCalculationManual;
            GetOptions().CallProcessEvent(GetOptions().BeforeProcessingWorkbook, doc);
            // Excel sheet indexes start at 1. Only the first sheet is processed unless
            // LicenseChecker reports a trial license.
            for (int i = 1;
                 i <= doc.Sheets.Count &&
                 (i == 1 || LicenseChecker.GetInstance().IsTrialLicense());
                 i++){
                var sheet = (Excel.Worksheet) doc.Sheets[i];
                try{
                    sheet.EnableCalculation = false;
                    var sheetProcessor = new ExcelRegionParser();
                    var reportGen = sheetProcessor.ProcessSheet(sheet, GetOptions());
                    FillSheet(reportGen);
                } finally{
                    sheet.EnableCalculation = true;
                    ComReleaser.ReleaseCom(sheet);
                }
            }

            GetOptions().CallProcessEvent(GetOptions().AfterProcessingWorkbook, doc);
            app.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
            // All sheets are protected before saving when the license is invalid.
            if (LicenseChecker.GetInstance().IsLicenseInvalid()) ExcelAutomation.ProtectAllSheets(doc);
            doc.Save();
        } finally{
            // After the output workbook is closed, every workbook still open in the application is
            // closed unsaved and released, so a pooled instance goes back empty. Errors here are
            // logged instead of thrown, so the application is still closed or returned.
            try{
                if (doc != null){
                    doc.Close(false, Missing.Value, Missing.Value);
                    ComReleaser.ReleaseCom(doc);
                }

                if (app != null){
                    var books = app.Workbooks;
                    foreach (Excel.Workbook wb in books){
                        wb.Close(false, Missing.Value, Missing.Value);
                        ComReleaser.ReleaseCom(wb);
                    }

                    ComReleaser.ReleaseCom(books);
                }
            } catch (Exception ex){
                if (logger.IsErrorEnabled) logger.Error("Error fixing workbook processing", ex);
            }

            try{
                if (excelConn != null){
                    ExcelAutomation.CloseApplication(excelConn);
                } else if (HostingEnvironment.IsHosted && app != null){
                    ExcelApplicationPool.Instance.Return(app);
                }
            } finally{
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }
    }

    /// <summary>
    /// Adds horizontal page breaks at column 1 of the given row numbers, relative to the region's
    /// main range.
    /// </summary>
    protected override void InsertHPageBreaks(TemplateSheet<Excel._Worksheet, Excel.Range> decorator,
                                              ReportBlock<Excel._Worksheet, Excel.Range> analyticRegion){
        if (decorator == null || decorator.GetSheet() == null || analyticRegion == null) return;
        if (analyticRegion.GetTopRegion() != null && analyticRegion.GetTopRegion().GetMainRange() != null){
            foreach (var rowNum in analyticRegion.GetRowBreaks()){
                using (var cellAddress =
                           new ComObjectHolder<object>(
                               analyticRegion.GetTopRegion().GetMainRange().get_Item(rowNum, 1))){
                    decorator.GetSheet().HPageBreaks.Add(cellAddress.GetValue());
                }
            }
        }

        if (analyticRegion.GetBottomRegion() != null && analyticRegion.GetBottomRegion().GetMainRange() != null){
            // Each value from GetColumnBreaks is used as the row of the bottom region's main
            // range, column 1, and a horizontal break is added there.
            foreach (var rowNum in analyticRegion.GetColumnBreaks()){
                using (var cellAddress =
                           new ComObjectHolder<object>(
                               analyticRegion.GetBottomRegion().GetMainRange().get_Item(rowNum, 1))){
                    decorator.GetSheet().HPageBreaks.Add(cellAddress.GetValue());
                }
            }
        }
    }

    protected override void SetRegionItemValue(RegionBase<Excel.Range> region, int rowIndex, int columnIndex,
                                               string value){
        Excel.Range cell = null;
        try{
            // Excel Range.Item takes the row before the column, the reverse of the UNO override,
            // and counts relative to the region's main range.
            cell = (Excel.Range) region.GetMainRange().get_Item(rowIndex, columnIndex);
            cell.set_Value(Missing.Value, value);
        } finally{
            ComReleaser.ReleaseCom(cell);
        }
    }

    protected override void SetRegionSegmentValues(RegionBase<Excel.Range> region, CellBounds segment,
                                                   object[,] values){
        Excel.Range first = null;
        Excel.Range resized = null;
        try{
            first = (Excel.Range) region.GetMainRange().get_Item(
                segment.MinRow,
                segment.MinColumn);
            // The top-left cell is resized to the segment's size so the whole value array is
            // written in one call. For example, MinRow 2, MinColumn 3 with 4 rows and 2 columns
            // covers a 4x2 block.
            resized = first.get_Resize(segment.GetRowCount(), segment.GetColumnCount());
            resized.set_Value(Missing.Value, values);
        } finally{
            ComReleaser.ReleaseCom(first);
            ComReleaser.ReleaseCom(resized);
        }
    }
}

/// <summary>
/// Rewrites data in place and returns the same array. Each byte is XORed with a seed byte, the
/// previous input byte plus 3, and a byte from a linear congruential generator.
/// </summary>
internal static class ByteTransform{
    public static byte[] Transform(byte[] seed, byte[] data){
        // seed must hold at least three bytes: byte 1 is the fixed mix, and bytes 0 and 2 form the
        // low and high bytes of the initial state.
        byte mix = seed[1];
        int length = data.Length;
        // Because + binds tighter than ^, this is (length + 11) XOR (mix + 7), truncated to a
        // byte. The result is also shifted left by 3 and added to the state.
        byte previous = (byte) (length + 11 ^ (int) (mix + 7));
        uint state = seed[0] | (uint) ((uint) seed[2] << 8);
        state += (uint) ((uint) previous << 3);
        ushort bits = 0;
        for (int i = 0; i < length; i++){
            // The generator advances on every even index. Its high 16 bits then supply two
            // keystream bytes, the low byte first and the high byte at the next index.
            if ((i & 1) == 0){
                state = state * 214013u + 2531011u;
                bits = (ushort) (state >> 16);
            }

            byte low = (byte) bits;
            bits = (ushort) (bits >> 8);
            byte current = data[i];
            data[i] = (byte) (current ^ (int) mix ^ (int) (previous + 3) ^ (int) low);
            // previous holds the untransformed input byte, so each output depends on the input
            // that came before it.
            previous = current;
        }

        return data;
    }
}

/// <summary>
/// ReportBlock for UNO sheets that supplies UNO-specific clones and regions to the base class.
/// </summary>
internal sealed class SheetRegionClone :
    ReportBlock<XSpreadsheet, SheetRange> {
    public SheetRegionClone(TemplateSheet<XSpreadsheet, SheetRange> delegate_) : base(delegate_){
    }

    public SheetRegionClone(TemplateSheet<XSpreadsheet, SheetRange> delegate_, string selector, int? bottomRowOffset,
                            int columnOffset) : base(delegate_, selector, bottomRowOffset,
                                                     columnOffset){
    }

    /// <summary>
    /// A clone shares this block's grid but starts empty.
    /// </summary>
    protected override ReportBlock<XSpreadsheet, SheetRange> CreateEmptyClone(){
        return new SheetRegionClone(this.GetGrid());
    }

    /// <summary>
    /// New regions are SheetRangeAdapter instances.
    /// </summary>
    protected override RegionBase<SheetRange> CreateEmptyRegion(){
        return new SheetRangeAdapter();
    }
}
