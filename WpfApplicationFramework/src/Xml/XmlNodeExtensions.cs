using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

namespace WpfApplicationFramework.Xml
{
    /// <summary>
    /// Extension class for XmlNode
    /// </summary>
	public static class XmlNodeExtensions
    {
		/// <summary>
		/// Retrieves an attribute from the XML node.
		/// </summary>
		/// <param name="node">The XML node.</param>
		/// <param name="name">The name of the attribute being retrieved. This can include namespace prefix.</param>
		/// <returns></returns>
		/// <exception cref="WpfApplicationFramework.Xml.XmlException"></exception>
		public static string GetAttributeValue(this XmlNode node, string name)
        {
            try
            {
                string val = null;
                var xe = node as XmlElement;
                if (xe != null)
                {
                    val = xe.GetAttribute(name);
                }
                else
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (string.Compare(attr.Name, name, true) == 0)
                        {
                            val = attr.Value;
                            break;
                        }
                    }
                }

                #region Check access result.

                if (val == null)
                    throw new KeyNotFoundException(string.Format("<{0}> attribute not found.", name));

                #endregion

                return val;
            }
            catch (Exception e)
            {
                throw new XmlException(e.Message, MethodBase.GetCurrentMethod(), e);
            }
        }

        /// <summary>
        /// Adds an attribute with the given value to the element.
        /// </summary>
        public static XmlAttribute AddAttribute(this XmlElement element, XmlDocument document, string name, string value)
        {
            if (document == null)
                document = element.OwnerDocument;
            var attribute = document.CreateAttribute(name);
            attribute.Value = value;
            element.Attributes.Append(attribute);
            return attribute;
        }

        /// <summary>
        /// Adds a child element to the element and returns it.
        /// </summary>
        public static XmlElement AddChildElement(this XmlElement element, XmlDocument document, string name)
        {
            return AddChildElement(element, document, name, null);
        }

        /// <summary>
        /// Adds a child element holding the given text to the element and returns it.
        /// </summary>
        public static XmlElement AddChildElement(this XmlElement element, XmlDocument document, string name, string innerText)
        {
            if (document == null)
                document = element.OwnerDocument;
            var child = document.CreateElement(name);
            element.AppendChild(child);
            if (innerText != null)
                child.AppendChild(document.CreateTextNode(innerText));
            return child;
        }

        /// <summary>
        /// Gets the first child element with the given name (ignoring case); throws an
        /// <see cref="XmlException"/> when there is none.
        /// </summary>
        public static XmlElement GetChildElement(this XmlElement element, string name)
        {
            return GetChildElement(element, name, true);
        }

        /// <summary>
        /// Gets the first child element with the given name (ignoring case); when there is none,
        /// throws an <see cref="XmlException"/> if throwException is set, else returns null.
        /// </summary>
        public static XmlElement GetChildElement(this XmlElement element, string name, bool throwException)
        {
            foreach (XmlNode item in element.ChildNodes)
            {
                if (item.NodeType == XmlNodeType.Element && string.Compare(item.Name, name, true) == 0)
                    return (XmlElement)item;
            }
            if (throwException)
                throw new XmlException(string.Format("<{0}> node not found.", name));
            return null;
        }

        /// <summary>
        /// Gets the child elements with the given name (ignoring case), in document order.
        /// </summary>
        public static List<XmlElement> GetChildElements(this XmlElement element, string name)
        {
            var elements = new List<XmlElement>();
            foreach (XmlNode item in element.ChildNodes)
            {
                if (item.NodeType == XmlNodeType.Element && string.Compare(item.Name, name, true) == 0)
                    elements.Add((XmlElement)item);
            }
            return elements;
        }
    }
}
