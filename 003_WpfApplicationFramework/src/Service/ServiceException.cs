/*
 * Defines the exception type for service failures without adding members of its own. Each
 * constructor passes its arguments unchanged to the matching FrameworkException constructor. A
 * service error can therefore carry a message, an hr value, the MethodBase where it arose and an
 * inner exception, in any of the offered combinations.
 */
using System;
using System.Reflection;


namespace WpfApplicationFramework.Service
{

/// <summary>
/// ApplicationServiceException derives from this type, so a handler that catches ServiceException
/// also receives application service failures.
/// </summary>
public class ServiceException :
    FrameworkException
{
    public ServiceException()
    {}

    public ServiceException(string message) :
        base(message)
    {}

    public ServiceException(string message, Exception innerException) :
        base(message, innerException)
    {}

    public ServiceException(string message, int hr) :
        base(message, hr)
    {}

    public ServiceException(string message, int hr, Exception innerException) :
        base(message, hr, innerException)
    {}

    public ServiceException(string message, MethodBase methodBase) :
        base(message, methodBase)
    {}

    public ServiceException(string message, MethodBase methodBase, Exception innerException) :
        base(message, methodBase, innerException)
    {}

    public ServiceException(string message, int hr, MethodBase methodBase) :
        base(message, hr, methodBase)
    {}

    public ServiceException(string message, int hr, MethodBase methodBase, Exception innerException) :
        base(message, hr, methodBase, innerException)
    {}
}

}
