// Stand-in for the OpenOffice Calc UNO bridge: Calc is a host program these machines lack. Bootstrap
// starts no office process; its desktop loads spreadsheet files through ClosedXML (CalcDocument.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.container;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.uno;

namespace uno.util
{
    public static class Bootstrap
    {
        public static XComponentContext bootstrap()
        {
            return new ComponentContext();
        }
    }

    /// <summary>
    /// The context is its own service manager: the desktop is the one service it makes, and any
    /// other name gives null, as an unknown service does in UNO.
    /// </summary>
    internal sealed class ComponentContext : XComponentContext, XMultiServiceFactory
    {
        public XMultiServiceFactory getServiceManager()
        {
            return this;
        }

        public object createInstance(string serviceName)
        {
            return serviceName == "com.sun.star.frame.Desktop" ? new Desktop() : null;
        }
    }

    /// <summary>
    /// Loads file:// URLs as spreadsheet documents and lists the ones not closed yet. Load
    /// arguments (Hidden, macro mode, filter options) concern the office window and are ignored.
    /// </summary>
    internal sealed class Desktop : XComponent, XDesktop, XComponentLoader
    {
        private readonly List<object> components = new List<object>();

        public XIndexAccess getComponents()
        {
            return new IndexList(components.ToList());
        }

        public XComponent loadComponentFromURL(string url, string targetFrameName, int searchFlags,
                                               PropertyValue[] arguments)
        {
            var document = new CalcDocument(new Uri(url).LocalPath, components);
            components.Add(document);
            return document;
        }
    }

    internal sealed class IndexList : XIndexAccess
    {
        private readonly IList<object> items;

        public IndexList(IList<object> items)
        {
            this.items = items;
        }

        public int getCount()
        {
            return items.Count;
        }

        public Any getByIndex(int index)
        {
            return new Any(items[index]);
        }
    }

    internal sealed class NameContainer : XNameContainer
    {
        private readonly IDictionary<string, object> items;

        public NameContainer(IDictionary<string, object> items)
        {
            this.items = items;
        }

        public Any getByName(string name)
        {
            return new Any(items[name]);
        }
    }

    /// <summary>
    /// Properties kept by name. Reading a name that was never set throws KeyNotFoundException.
    /// </summary>
    internal class PropertyBag : XPropertySet, XPropertySetInfo
    {
        private readonly Dictionary<string, Any> values = new Dictionary<string, Any>();

        public XPropertySetInfo getPropertySetInfo()
        {
            return this;
        }

        public Property[] getProperties()
        {
            return values.Keys.Select(name => new Property {Name = name}).ToArray();
        }

        public virtual void setPropertyValue(string name, Any value)
        {
            values[name] = value;
        }

        public Any getPropertyValue(string name)
        {
            return values[name];
        }
    }
}
