/*
 * Base exception for view-layer failures (view registration attributes, views).
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// Constructors forward unchanged to the FrameworkException overload with the same parameters.
    /// </summary>
    public class ViewException : FrameworkException
    {
        public ViewException()
            : base()
        {
        }

        public ViewException( string message )
            : base( message )
        {
        }

        public ViewException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        public ViewException( string message, int hr )
            : base( message, hr )
        {
        }

        public ViewException( string message, int hr, Exception innerException )
            : base( message, hr, innerException )
        {
        }

        public ViewException( string message, MethodBase methodBase )
            : base( message, methodBase )
        {
        }

        public ViewException( string message, MethodBase methodBase,
            Exception innerException )
            : base( message, methodBase, innerException )
        {
        }

        public ViewException( string message, int hr, MethodBase methodBase )
            : base( message, hr, methodBase )
        {
        }

        public ViewException( string message, int hr, MethodBase methodBase,
            Exception innerException )
            : base( message, hr, methodBase, innerException )
        {
        }
    }
}
