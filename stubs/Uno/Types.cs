// Stand-in for the OpenOffice Calc UNO bridge: Calc is a host program these machines lack. These
// are the UNO types the report engine calls, with only the members it calls; Bootstrap.cs,
// CalcDocument.cs and CalcSheet.cs back them with ClosedXML.
using System;
using Any = uno.Any;

namespace uno
{
    /// <summary>
    /// A value of any UNO type.
    /// </summary>
    public struct Any
    {
        private readonly object value;

        public Any(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// The CLI type travels with the value itself here, so the given type is not kept apart.
        /// </summary>
        public Any(Type type, object value) : this(value)
        {
        }

        public object Value
        {
            get { return value; }
        }
    }
}

namespace unoidl.com.sun.star.uno
{
    public interface XComponentContext
    {
        lang.XMultiServiceFactory getServiceManager();
    }
}

namespace unoidl.com.sun.star.lang
{
    public interface XComponent
    {
    }

    public interface XMultiServiceFactory
    {
        object createInstance(string serviceName);
    }
}

namespace unoidl.com.sun.star.beans
{

    public interface XPropertySet
    {
        XPropertySetInfo getPropertySetInfo();
        void setPropertyValue(string name, Any value);
        Any getPropertyValue(string name);
    }

    public interface XPropertySetInfo
    {
        Property[] getProperties();
    }

    public class Property
    {
        public string Name;
    }

    public class PropertyValue
    {
        public string Name;
        public Any Value;
    }
}

namespace unoidl.com.sun.star.container
{

    public interface XIndexAccess
    {
        int getCount();
        Any getByIndex(int index);
    }

    public interface XNameAccess
    {
        Any getByName(string name);
    }

    public interface XNameContainer : XNameAccess
    {
    }
}

namespace unoidl.com.sun.star.document
{
    public interface XActionLockable
    {
        void addActionLock();
        void removeActionLock();
    }
}

namespace unoidl.com.sun.star.frame
{
    using beans;
    using lang;

    public interface XDesktop
    {
        container.XIndexAccess getComponents();
    }

    public interface XComponentLoader
    {
        XComponent loadComponentFromURL(string url, string targetFrameName, int searchFlags, PropertyValue[] arguments);
    }

    public interface XModel
    {
        void lockControllers();
        void unlockControllers();
    }

    public interface XStorable
    {
        void store();
        void storeToURL(string url, PropertyValue[] arguments);
    }
}

namespace unoidl.com.sun.star.util
{
    public interface XCloseable
    {
        void close(bool deliverOwnership);
    }

    public interface XProtectable
    {
        void protect(string password);
    }

    public class Date
    {
        public ushort Day;
        public ushort Month;
        public short Year;
    }

    public class CellProtection
    {
        public bool IsLocked;
    }
}

namespace unoidl.com.sun.star.style
{
    public interface XStyleFamiliesSupplier
    {
        container.XNameAccess getStyleFamilies();
    }

    public interface XStyle
    {
    }
}

namespace unoidl.com.sun.star.text
{
    public interface XTextRange
    {
        void setString(string text);
    }
}

namespace unoidl.com.sun.star.table
{

    public interface XCellRange
    {
        XCell getCellByPosition(int column, int row);
        XCellRange getCellRangeByPosition(int left, int top, int right, int bottom);
        XCellRange getCellRangeByName(string range);
    }

    public interface XCell
    {
        CellContentType getType();
        string getFormula();
        void setFormula(string formula);
    }

    public enum CellContentType
    {
        EMPTY,
        VALUE,
        TEXT,
        FORMULA
    }

    /// <summary>
    /// Zero-based sheet, column and row numbers of a block of cells.
    /// </summary>
    public class CellRangeAddress
    {
        public short Sheet;
        public int StartColumn;
        public int StartRow;
        public int EndColumn;
        public int EndRow;
    }

    public class CellAddress
    {
        public short Sheet;
        public int Column;
        public int Row;

        public CellAddress()
        {
        }

        public CellAddress(short sheet, int column, int row)
        {
            Sheet = sheet;
            Column = column;
            Row = row;
        }
    }
}

namespace unoidl.com.sun.star.sheet
{
    using table;

    public interface XSpreadsheetDocument
    {
        container.XIndexAccess getSheets();
    }

    public interface XCalculatable
    {
        bool isAutomaticCalculationEnabled();
        void enableAutomaticCalculation(bool enabled);
    }

    public interface XSpreadsheet : XCellRange
    {
    }

    public interface XCellRangeMovement
    {
        void insertCells(CellRangeAddress range, CellInsertMode mode);
        void removeRange(CellRangeAddress range, CellDeleteMode mode);
        void copyRange(CellAddress destination, CellRangeAddress source);
    }

    public interface XPrintAreas
    {
        CellRangeAddress[] getPrintAreas();
    }

    public interface XCellRangeAddressable
    {
        CellRangeAddress getRangeAddress();
    }

    public interface XCellRangeData
    {
        Any[][] getDataArray();
        void setDataArray(Any[][] array);
    }

    public interface XHeaderFooterContent
    {
        text.XTextRange getRightText();
    }

    public enum CellInsertMode
    {
        /// <summary>
        /// This stub enum has only ROWS and COLUMNS, numbered 0 and 1, whereas the UNO enum also
        /// has NONE, DOWN and RIGHT, which puts ROWS at 3 and COLUMNS at 4.
        /// </summary>
        ROWS,
        COLUMNS
    }

    public enum CellDeleteMode
    {
        /// <summary>
        /// This stub enum has only ROWS and COLUMNS, numbered 0 and 1, whereas the UNO enum also
        /// has NONE, UP and LEFT, which puts ROWS at 3 and COLUMNS at 4.
        /// </summary>
        ROWS,
        COLUMNS
    }
}
