/*
 * Narrows ServiceException to failures of the application service. Its nine constructors mirror
 * ServiceException's overloads one for one and pass every argument straight through, so message,
 * hr, MethodBase and inner exception reach FrameworkException unchanged. Code that only knows
 * ServiceException can still catch it.
 */
using System;
using System.Reflection;


namespace WpfApplicationFramework.Service.Application
{

public class ApplicationServiceException :
    ServiceException
{
    /// <summary>
    /// The parameterless form leaves message and inner exception to the base class defaults.
    /// </summary>
    public ApplicationServiceException()
    {}

    public ApplicationServiceException(string message) :
        base(message)
    {}

    public ApplicationServiceException(string message, Exception innerException) :
        base(message, innerException)
    {}

    public ApplicationServiceException(string message, int hr) :
        base(message, hr)
    {}

    public ApplicationServiceException(string message, int hr, Exception innerException) :
        base(message, hr, innerException)
    {}

    public ApplicationServiceException(string message, MethodBase methodBase) :
        base(message, methodBase)
    {}

    public ApplicationServiceException(string message, MethodBase methodBase, Exception innerException) :
        base(message, methodBase, innerException)
    {}

    public ApplicationServiceException(string message, int hr, MethodBase methodBase) :
        base(message, hr, methodBase)
    {}

    public ApplicationServiceException(string message, int hr, MethodBase methodBase, Exception innerException) :
        base(message, hr, methodBase, innerException)
    {}
}

}
