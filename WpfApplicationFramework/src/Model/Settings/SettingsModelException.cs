/*
 * Exception for failures while loading, reading or saving settings (SettingsModelBase).
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.Model.Settings
{
    /// <summary>
    /// Constructors forward unchanged to the ModelException overload with the same parameters.
    /// </summary>
    public class SettingsModelException : ModelException
    {
        public SettingsModelException()
            : base()
        {
        }

        public SettingsModelException( string message )
            : base( message )
        {
        }

        public SettingsModelException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        public SettingsModelException( string message, int hr )
            : base( message, hr )
        {
        }

        public SettingsModelException( string message, int hr, Exception innerException )
            : base( message, hr, innerException )
        {
        }

        public SettingsModelException( string message, MethodBase methodBase )
            : base( message, methodBase )
        {
        }

        public SettingsModelException( string message, MethodBase methodBase,
            Exception innerException )
            : base( message, methodBase, innerException )
        {
        }

        public SettingsModelException( string message, int hr, MethodBase methodBase )
            : base( message, hr, methodBase )
        {
        }

        public SettingsModelException( string message, int hr, MethodBase methodBase,
            Exception innerException )
            : base( message, hr, methodBase, innerException )
        {
        }
    }
}
