/*
 * Base exception for model-layer failures (ModelBase and the application's models).
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.Model
{
    /// <summary>
    /// Constructors forward unchanged to the FrameworkException overload with the same parameters.
    /// </summary>
    public class ModelException : FrameworkException
    {
        public ModelException()
            : base()
        {
        }

        public ModelException( string message )
            : base( message )
        {
        }

        public ModelException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        public ModelException( string message, int hr )
            : base( message, hr )
        {
        }

        public ModelException( string message, int hr, Exception innerException )
            : base( message, hr, innerException )
        {
        }

        public ModelException( string message, MethodBase methodBase )
            : base( message, methodBase )
        {
        }

        public ModelException( string message, MethodBase methodBase,
            Exception innerException )
            : base( message, methodBase, innerException )
        {
        }

        public ModelException( string message, int hr, MethodBase methodBase )
            : base( message, hr, methodBase )
        {
        }

        public ModelException( string message, int hr, MethodBase methodBase,
            Exception innerException )
            : base( message, hr, methodBase, innerException )
        {
        }
    }
}
