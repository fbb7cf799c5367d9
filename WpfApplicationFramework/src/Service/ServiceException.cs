/*
 * Base exception for service-layer failures, derived from FrameworkException.
 * ApplicationServiceException derives from it, so catching ServiceException also catches
 * application-service errors.
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.Service
{
    /// <summary>
    /// Constructors forward unchanged to the FrameworkException overload with the same parameters.
    /// The methodBase overloads let a thrower record the method it failed in, as
    /// StringResourceDictionary does with MethodBase.GetCurrentMethod().
    /// </summary>
    public class ServiceException : FrameworkException
    {
        public ServiceException()
            : base()
        {
        }

        public ServiceException( string message )
            : base( message )
        {
        }

        public ServiceException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        public ServiceException( string message, int hr )
            : base( message, hr )
        {
        }

        public ServiceException( string message, int hr, Exception innerException )
            : base( message, hr, innerException )
        {
        }

        public ServiceException( string message, MethodBase methodBase )
            : base( message, methodBase )
        {
        }

        public ServiceException( string message, MethodBase methodBase,
            Exception innerException )
            : base( message, methodBase, innerException )
        {
        }

        public ServiceException( string message, int hr, MethodBase methodBase )
            : base( message, hr, methodBase )
        {
        }

        public ServiceException( string message, int hr, MethodBase methodBase,
            Exception innerException )
            : base( message, hr, methodBase, innerException )
        {
        }
    }
}
