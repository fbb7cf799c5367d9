/*
 * Exception type for failures in the settings model. Each of its nine constructors forwards its
 * arguments unchanged to the matching ModelException constructor. They accept combinations of a
 * message, an inner exception, an integer hr and the MethodBase of the failing method, so callers
 * can catch it either as a ModelException or as this narrower type.
 */
using System;
using WpfApplicationFramework;
using WpfApplicationFramework.Model;

namespace WhiteBoard.Model.Settings
{
    public class SettingModelException : ModelException
    {
        public SettingModelException() : base() { }

        public SettingModelException(string message) : base(message) { }

        public SettingModelException(string message, System.Exception innerException) : base(message, innerException) { }

        public SettingModelException(string message, Int32 hr) : base(message, hr) { }

        public SettingModelException(string message, Int32 hr, System.Exception innerException) : base(message, hr, innerException) { }

        public SettingModelException(string message, System.Reflection.MethodBase methodBase) : base(message, methodBase) { }
        
        public SettingModelException(string message, System.Reflection.MethodBase methodBase, System.Exception innerException) : base(message, methodBase, innerException) { }

        public SettingModelException(string message, int hr, System.Reflection.MethodBase methodBase) : base(message, hr, methodBase) { }

        public SettingModelException(string message, int hr, System.Reflection.MethodBase methodBase, System.Exception innerException) : base(message, hr, methodBase, innerException) { }

    }
}
