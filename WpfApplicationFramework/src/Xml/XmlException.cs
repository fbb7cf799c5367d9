/*
 * Exception for the Xml namespace built on FrameworkException. Overloads taking a format and args
 * run string.Format before the base constructor, and one overload forwards a MethodBase for the
 * module and method prefix.
 */
using System;

namespace WpfApplicationFramework.Xml
{

public class XmlException : FrameworkException
{
    #region Constructor

    public XmlException(string msg) : base(msg)
    {
    }

    public XmlException(string format, params object[] args) :
        base(string.Format(format, args))
    {
    }

    public XmlException(Exception innerException, string msg) : base(msg, innerException)
    {
    }
    public XmlException(string msg, System.Reflection.MethodBase methodBase, Exception innerException) :
        base(msg, methodBase, innerException)
    {
    }

    public XmlException(Exception innerException, string format, params object[] args) :
        base(string.Format(format, args), innerException)
    {
    }

    #endregion
}
}
