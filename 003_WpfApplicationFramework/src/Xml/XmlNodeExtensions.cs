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
    }
}
