/*
 * Exception for application-service failures, one level below ServiceException and two below
 * FrameworkException.
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.Service.Application
{
    /// <summary>
    /// StringResourceDictionary throws this with MethodBase.GetCurrentMethod() and an inner
    /// exception, so that overload carries both the failing method and the original cause. All
    /// overloads forward unchanged to ServiceException and add no state.
    /// </summary>
    public class ApplicationServiceException : ServiceException
    {
        public ApplicationServiceException()
            : base()
        {
        }

        public ApplicationServiceException( string message )
            : base( message )
        {
        }

        public ApplicationServiceException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        public ApplicationServiceException( string message, int hr )
            : base( message, hr )
        {
        }

        public ApplicationServiceException( string message, int hr, Exception innerException )
            : base( message, hr, innerException )
        {
        }

        public ApplicationServiceException( string message, MethodBase methodBase )
            : base( message, methodBase )
        {
        }

        public ApplicationServiceException( string message, MethodBase methodBase,
            Exception innerException )
            : base( message, methodBase, innerException )
        {
        }

        public ApplicationServiceException( string message, int hr, MethodBase methodBase )
            : base( message, hr, methodBase )
        {
        }

        public ApplicationServiceException( string message, int hr, MethodBase methodBase,
            Exception innerException )
            : base( message, hr, methodBase, innerException )
        {
        }
    }
}
