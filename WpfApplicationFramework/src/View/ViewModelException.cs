/*
 * Exception type for view-model failures, derived from FrameworkException. DelegateCommand throws
 * it for any failure of its delegates, wrapping other exceptions so that callers catch one type.
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// Each constructor passes its arguments to the FrameworkException constructor of the same
    /// shape, so message, hr, methodBase and the inner exception mean exactly what they mean there;
    /// nothing is added at this level.
    /// </summary>
    public class ViewModelException : FrameworkException
    {
        public ViewModelException()
            : base()
        {
        }

        public ViewModelException( string message )
            : base( message )
        {
        }

        public ViewModelException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        public ViewModelException( string message, int hr )
            : base( message, hr )
        {
        }

        public ViewModelException( string message, int hr, Exception innerException )
            : base( message, hr, innerException )
        {
        }

        public ViewModelException( string message, MethodBase methodBase )
            : base( message, methodBase )
        {
        }

        public ViewModelException( string message, MethodBase methodBase,
            Exception innerException )
            : base( message, methodBase, innerException )
        {
        }

        public ViewModelException( string message, int hr, MethodBase methodBase )
            : base( message, hr, methodBase )
        {
        }

        public ViewModelException( string message, int hr, MethodBase methodBase,
            Exception innerException )
            : base( message, hr, methodBase, innerException )
        {
        }
    }
}
