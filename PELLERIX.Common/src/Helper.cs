using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml;

namespace PELLERIX.Common
{
    /// <summary>
    /// Shared helpers of the program's WPF parts.
    /// </summary>
    public partial class Helper
    {
        #region XML

        /// <summary>
        /// An empty document that starts with the UTF-8 XML declaration.
        /// </summary>
        public static XmlDocument createEmptyDocument()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            return doc;
        }

        /// <summary>
        /// Appends a new element in namespaceURI (written with prefix, none when empty) to parent.
        /// </summary>
        public static XmlElement addElement(XmlDocument doc, XmlElement parent, string prefix, string name, string namespaceURI)
        {
            XmlElement element = doc.CreateElement(prefix, name, namespaceURI);
            parent.AppendChild(element);
            return element;
        }

        /// <summary>
        /// As above, with value as the element's text.
        /// </summary>
        public static XmlElement addElement(XmlDocument doc, XmlElement parent, string prefix, string name, string namespaceURI, string value)
        {
            XmlElement element = addElement(doc, parent, prefix, name, namespaceURI);
            element.InnerText = value;
            return element;
        }

        public static void addAttribute(XmlDocument doc, XmlElement element, string name, string value)
        {
            XmlAttribute attribute = doc.CreateAttribute(name);
            attribute.Value = value;
            element.Attributes.Append(attribute);
        }

        private static bool matches(XmlNode node, string name, bool localName)
        {
            return (node is XmlElement) && ((localName ? node.LocalName : node.Name) == name);
        }

        /// <summary>
        /// The first child element of parent with that name, or null. With localName the name is
        /// compared without its namespace prefix, so "TPX" finds &lt;ns3:TPX&gt;.
        /// </summary>
        public static XmlElement getElement(XmlElement parent, string name, bool localName)
        {
            if (parent != null)
            {
                foreach (XmlNode node in parent.ChildNodes)
                {
                    if (matches(node, name, localName))
                    {
                        return (XmlElement)node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// All child elements of parent with that name, in document order.
        /// </summary>
        public static List<XmlElement> getElements(XmlElement parent, string name)
        {
            List<XmlElement> list = new List<XmlElement>();
            if (parent != null)
            {
                foreach (XmlNode node in parent.ChildNodes)
                {
                    if (matches(node, name, false))
                    {
                        list.Add((XmlElement)node);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Text of the child element, or "" when there is none.
        /// </summary>
        public static string getElementValue(XmlElement parent, string name, bool localName)
        {
            XmlElement element = getElement(parent, name, localName);
            return (element != null) ? element.InnerText : "";
        }

        /// <summary>
        /// The child element's text as an integer; 0 when it is missing or no integer.
        /// </summary>
        public static int getElementIntValue(XmlElement parent, string name)
        {
            int value;
            return int.TryParse(getElementValue(parent, name, false), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// The child element's text as a number with '.' as decimal separator; 0 when it is
        /// missing or no number.
        /// </summary>
        public static double getElementDoubleValue(XmlElement parent, string name, bool localName)
        {
            double value;
            return double.TryParse(getElementValue(parent, name, localName), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
        }

        #endregion

        #region Threads

        /// <summary>
        /// Queues the delegate on the WPF application's main thread. Without a running WPF
        /// application every thread counts as the main thread, and the delegate runs at once.
        /// </summary>
        public static void callDelegate(Delegate d, params object[] args)
        {
            if (d == null)
            {
                return;
            }
            if (!wpfLoaded() || !beginInvokeOnMainThread(d, args))
            {
                d.DynamicInvoke(args);
            }
        }

        /// <summary>
        /// No WPF application can be running while PresentationFramework is not loaded; testing
        /// this first keeps such processes from loading it.
        /// </summary>
        private static bool wpfLoaded()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.GetName().Name == "PresentationFramework")
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool beginInvokeOnMainThread(Delegate d, object[] args)
        {
            Application app = Application.Current;
            if (app == null)
            {
                return false;
            }
            app.Dispatcher.BeginInvoke(d, args);
            return true;
        }

        #endregion
    }
}
