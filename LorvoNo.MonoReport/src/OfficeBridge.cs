/*
 * Static helpers that drive an office suite over UNO. They bootstrap and probe a desktop, and open
 * spreadsheets hidden, optionally from a copy of the template. They convert zero-based range
 * addresses to one-based reference strings, stamp each sheet's page header with
 * LicenseChecker.FooterText and lock the sheet, and dump property sets to the debug log. The
 * export filter map is filled once in the static constructor and read through LookupMapping.
 */
using System;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.uno;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.table;
using log4net;
using System.Collections;
using unoidl.com.sun.star.sheet;
using unoidl.com.sun.star.style;
using unoidl.com.sun.star.container;
using Any = uno.Any;

/// <summary>
/// Отчетная книга
/// </summary>
internal sealed class OfficeBridge : CellReferenceFormatter
{
    #region Statics

    private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private static readonly Hashtable _exportFilters;

    static OfficeBridge()
    {
        Hashtable exportFilters = new Hashtable(2);
        exportFilters.Add(StringTable.GetString(-670002748), StringTable.GetString(-670002767));
        exportFilters.Add(StringTable.GetString(-670002777), StringTable.GetString(-670002797));
        _exportFilters = Hashtable.Synchronized(exportFilters);
    }

    #endregion

    #region Methods

    internal static string LookupMapping(string name)
    {
        // Null or empty names return null without a lookup. An unknown name also returns null,
        // because the Hashtable indexer yields null for a missing key.
        return string.IsNullOrEmpty(name) ? null : (string)_exportFilters[name];
    }

    internal static XDesktop ConnectToDesktop()
    {
        // The registry environment is applied first, before bootstrap starts the UNO connection.
        RegistryEnvironment.ApplyRegistryEnvironment();
        XComponentContext context = uno.util.Bootstrap.bootstrap();

        XMultiServiceFactory multiServiceFactory = (XMultiServiceFactory)context.getServiceManager();
        XComponent component = (XComponent)multiServiceFactory.createInstance("com.sun.star.frame.Desktop");

        return (XDesktop)component;
    }

    internal static bool IsDesktopAlive(XDesktop systemDesktop)
    {
        try
        {
            // Any exception from this call, including a NullReferenceException for a null desktop,
            // is treated as a dead desktop.
            systemDesktop.getComponents();
        }
        catch
        {
            return false;
        }

        return true;
    }

    internal static XSpreadsheetDocument LoadSpreadsheet(XDesktop systemDesktop, string fileReportTemplate)
    {
        if (systemDesktop == null)
            throw new ArgumentNullException("systemDesktop");
        else
        {
            // Opens the document without a visible window. Both numeric options are parsed from
            // "0" as shorts, so each Any carries a 16-bit integer.
            PropertyValue[] piv = new PropertyValue[3];

            piv[0] = new PropertyValue();
            piv[0].Name = "Hidden";
            piv[0].Value = new Any(true);

            piv[1] = new PropertyValue();
            piv[1].Name = "FilterOptions";
            piv[1].Value = new Any(short.Parse("0"));

            piv[2] = new PropertyValue();
            piv[2].Name = "MacroExecutionMode";
            piv[2].Value = new Any(short.Parse("0"));

            XComponent xComponent = ((XComponentLoader)systemDesktop).loadComponentFromURL(
                new Uri(fileReportTemplate).AbsoluteUri, "_blank", 0, piv);

            return (XSpreadsheetDocument)xComponent;
        }
    }

    internal static XSpreadsheetDocument CopyAndLoadSpreadsheet(XDesktop systemDesktop, string fileReportTemplate, string fileReportTemplateCopy)
    {
        // File.Copy without overwrite throws if the copy path already exists. The document then
        // opens from the copy, so the template file on disk is left unchanged.
        System.IO.File.Copy(fileReportTemplate, fileReportTemplateCopy);

        return LoadSpreadsheet(systemDesktop, fileReportTemplateCopy);
    }

    internal static string ToRangeAddressString(CellRangeAddress cellRange)
    {
        if (cellRange == null)
            throw new ArgumentNullException("cellRange");

        // UNO addresses are zero-based while FormatReference takes one-based indexes, so column 0,
        // row 0 is passed as 1, 1.
        return JoinRange(FormatReference(cellRange.StartColumn + 1, cellRange.StartRow + 1, true, true),
            FormatReference(cellRange.EndColumn + 1, cellRange.EndRow + 1, true, true));
    }

    internal static CellAddress ToCellAddress(CellRangeAddress cra)
    {
        if (cra == null) return null;

        // Keeps only the top-left corner of the range.
        return new CellAddress(cra.Sheet, cra.StartColumn, cra.StartRow);
    }

    internal static void PrepareSheetStyles(XSpreadsheetDocument doc)
    {
        XStyleFamiliesSupplier supplier = (XStyleFamiliesSupplier)doc;
        XNameAccess styleFamilies = supplier.getStyleFamilies();

        Any anyStyleFamily = styleFamilies.getByName("PageStyles");

        XNameContainer styleFamily = (unoidl.com.sun.star.container.XNameContainer)anyStyleFamily.Value;

        // Each sheet is handled through its own page style name. Sheets that share a style have
        // the same header written more than once.
        XIndexAccess indexSheetsColl = (XIndexAccess)doc.getSheets();

        for (int i = 0; i < indexSheetsColl.getCount(); i++)
        {
            Any anySheet = indexSheetsColl.getByIndex(i);
            XSpreadsheet sheet = (XSpreadsheet)anySheet.Value;

            Any anyPageStyle = ((XNameAccess)styleFamily).getByName((string)((XPropertySet)sheet).getPropertyValue("PageStyleName").Value);

            XStyle pageStyle = (XStyle)anyPageStyle.Value;
            ((XPropertySet)pageStyle).setPropertyValue("HeaderIsOn", new Any(true));
            ((XPropertySet)pageStyle).setPropertyValue("HeaderIsShared", new Any(true));
            // The header content is fetched, changed, and assigned back to the style property, so
            // the page style stores the new right-hand text.
            Any anyHeaderFooterContent = ((XPropertySet)pageStyle).getPropertyValue("RightPageHeaderContent");
            XHeaderFooterContent headerFooter = (unoidl.com.sun.star.sheet.XHeaderFooterContent)anyHeaderFooterContent.Value;
            ((unoidl.com.sun.star.text.XTextRange)headerFooter.getRightText()).setString(LicenseChecker.FooterText);

            ((XPropertySet)pageStyle).setPropertyValue("RightPageHeaderContent", new Any(typeof(XHeaderFooterContent), headerFooter));

            ((XPropertySet)sheet).setPropertyValue("CellProtection", new Any(typeof(unoidl.com.sun.star.util.CellProtection),
                new unoidl.com.sun.star.util.CellProtection { IsLocked = true }));
            ((unoidl.com.sun.star.util.XProtectable)sheet).protect(Guid.NewGuid().ToString());
        }
    }

    internal static CellRangeAddress CloneRangeAddress(CellRangeAddress cr)
    {
        if (cr == null) return null;

        // Returns a separate address object, so callers can hand the copy to sheet operations
        // while keeping the source address unchanged.
        return new CellRangeAddress
        {
            Sheet = cr.Sheet,
            StartRow = cr.StartRow,
            StartColumn = cr.StartColumn,
            EndRow = cr.EndRow,
            EndColumn = cr.EndColumn
        };
    }

    internal static void LogPropertiesDebug(object key)
    {
        // Property reading is skipped entirely unless debug logging is enabled.
        if (_logger.IsDebugEnabled)
        {
            StringBuilder sb = new StringBuilder("\r\n------" + key + "------\r\n");
            AppendProperties(sb, key as XPropertySet, 0);
            _logger.Debug(sb);
        }
    }

    private static void AppendProperties(StringBuilder sb, XPropertySet propertySet, int ident)
    {
        if (propertySet != null)
        {
            Property[] properties = propertySet.getPropertySetInfo().getProperties();

            foreach (Property prop in properties)
            {
                object valuePropName = propertySet.getPropertyValue(prop.Name).Value;
                sb.Append(string.Empty.PadLeft(ident)).AppendFormat("{0} : {1}\r\n", prop.Name, valuePropName);
                // Values that are themselves property sets are listed recursively, indented four
                // more spaces per level. Any other value ends the recursion.
                AppendProperties(sb, valuePropName as XPropertySet, ident + 4);
            }
        }
    }
    #endregion Methods
}
