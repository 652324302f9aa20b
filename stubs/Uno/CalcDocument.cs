// Stand-in for the OpenOffice Calc UNO bridge: Calc is a host program these machines lack. A loaded
// spreadsheet document is a ClosedXML workbook read from the file, whatever the file's name; store
// and storeToURL write it back as xlsx content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.container;
using unoidl.com.sun.star.document;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.sheet;
using unoidl.com.sun.star.style;
using unoidl.com.sun.star.util;

namespace uno.util
{
    internal sealed class CalcDocument : PropertyBag, XComponent, XSpreadsheetDocument, XCalculatable,
                                         XActionLockable, XModel, XStorable, XCloseable, XStyleFamiliesSupplier
    {
        private readonly string fileName;
        private readonly ICollection<object> openDocuments;
        private readonly XLWorkbook workbook;

        /// <summary>
        /// The file is read into memory first: ClosedXML reads its source stream again when it saves,
        /// and by then the file itself may have been overwritten. NullDate follows the workbook's date system.
        /// </summary>
        public CalcDocument(string fileName, ICollection<object> openDocuments)
        {
            this.fileName = fileName;
            this.openDocuments = openDocuments;
            workbook = new XLWorkbook(new MemoryStream(File.ReadAllBytes(fileName)));
            var nullDate = workbook.Use1904DateSystem ? new DateTime(1904, 1, 1) : new DateTime(1899, 12, 30);
            setPropertyValue("NullDate", new Any(new Date
            {
                Day = (ushort) nullDate.Day, Month = (ushort) nullDate.Month, Year = (short) nullDate.Year
            }));
        }

        public XIndexAccess getSheets()
        {
            return new IndexList(workbook.Worksheets.Select(sheet => (object) new CalcSheet(sheet)).ToList());
        }

        public bool isAutomaticCalculationEnabled()
        {
            return workbook.CalculateMode != XLCalculateMode.Manual;
        }

        public void enableAutomaticCalculation(bool enabled)
        {
            workbook.CalculateMode = enabled ? XLCalculateMode.Auto : XLCalculateMode.Manual;
        }

        // There is no view and no undo stack to hold back here, so the locks have nothing to do.
        public void addActionLock()
        {
        }

        public void removeActionLock()
        {
        }

        public void lockControllers()
        {
        }

        public void unlockControllers()
        {
        }

        public void store()
        {
            SaveAs(fileName);
        }

        /// <summary>
        /// The FilterName argument is not applied: the content is always written as xlsx.
        /// </summary>
        public void storeToURL(string url, PropertyValue[] arguments)
        {
            SaveAs(new Uri(url).LocalPath);
        }

        /// <summary>
        /// The stream is left open: ClosedXML reads the stream it last saved to when it saves again.
        /// </summary>
        private void SaveAs(string path)
        {
            var stream = new MemoryStream();
            workbook.SaveAs(stream);
            File.WriteAllBytes(path, stream.ToArray());
        }

        public void close(bool deliverOwnership)
        {
            workbook.Dispose();
            openDocuments.Remove(this);
        }

        /// <summary>
        /// Each sheet has its own page settings in xlsx, so each sheet has a page style of its own
        /// name.
        /// </summary>
        public XNameAccess getStyleFamilies()
        {
            var pageStyles = workbook.Worksheets.ToDictionary(sheet => sheet.Name, sheet => (object) new PageStyle(sheet));
            return new NameContainer(new Dictionary<string, object> {{"PageStyles", new NameContainer(pageStyles)}});
        }
    }

    /// <summary>
    /// HeaderIsShared is the opposite of the sheet's different odd and even page headers. HeaderIsOn
    /// is only kept: an xlsx header shows whenever it has text.
    /// </summary>
    internal sealed class PageStyle : PropertyBag, XStyle
    {
        private readonly IXLWorksheet sheet;

        public PageStyle(IXLWorksheet sheet)
        {
            this.sheet = sheet;
            base.setPropertyValue("HeaderIsOn", new Any(true));
            base.setPropertyValue("HeaderIsShared", new Any(!sheet.PageSetup.DifferentOddEvenPagesOnHF));
            base.setPropertyValue("RightPageHeaderContent",
                                  new Any(typeof(XHeaderFooterContent), new HeaderContent(sheet.PageSetup.Header)));
        }

        public override void setPropertyValue(string name, Any value)
        {
            base.setPropertyValue(name, value);
            if (name == "HeaderIsShared") sheet.PageSetup.DifferentOddEvenPagesOnHF = !(bool) value.Value;
        }
    }

    /// <summary>
    /// Edits the sheet's header in place, so setting the content back on the style changes nothing
    /// more. It is its own right text, the one part that is written.
    /// </summary>
    internal sealed class HeaderContent : XHeaderFooterContent, unoidl.com.sun.star.text.XTextRange
    {
        private readonly IXLHeaderFooter header;

        public HeaderContent(IXLHeaderFooter header)
        {
            this.header = header;
        }

        public unoidl.com.sun.star.text.XTextRange getRightText()
        {
            return this;
        }

        public void setString(string text)
        {
            header.Right.Clear(XLHFOccurrence.AllPages);
            header.Right.AddText(text, XLHFOccurrence.AllPages);
        }
    }
}
