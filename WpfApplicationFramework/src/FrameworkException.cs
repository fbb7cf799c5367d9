/*
 * Exception type that can carry an HRESULT and the module and method it was raised in, and folds
 * them into its message. Constructors taking an hr or a MethodBase build the message with one of
 * two FormatMessage overloads; the others pass the message straight to Exception. Each constructor
 * then sets HResult, which stays 0 unless an hr is given. ModuleName and MethodName are filled
 * only when a non-null MethodBase is supplied.
 */
using System.Reflection;
using System;

namespace WpfApplicationFramework
{
    public class FrameworkException : Exception
    {

        #region Constructor

        public FrameworkException()
        {
            // Replaces the default HResult that Exception assigns with 0, so only constructors
            // given an hr report a non-zero code.
            base.HResult = 0;
        }

        public FrameworkException(string message)
            : this(message, (Exception)null)
        {
        }

        public FrameworkException(string message, Exception innerException) : base(message, innerException)
        {
            base.HResult = 0;
        }

        public FrameworkException(string message, int hr)
            : this(message, hr, (Exception)null)
        {
        }

        /// <summary>
        /// The message gets the hr appended in eight hex digits. For example, message "Load failed"
        /// with hr 255 becomes "Load failed(0x000000FF)".
        /// </summary>
        public FrameworkException(string message, int hr, Exception innerException) : base(FormatMessage(message, hr, null), innerException)
        {
            base.HResult = hr;
        }

        public FrameworkException(string message, MethodBase methodBase)
            : this(message, methodBase, null)
        {
        }

        public FrameworkException(string message, MethodBase methodBase, Exception innerException) : base(FormatMessage(message, methodBase), innerException)
        {
            base.HResult = 0;

            // Without a MethodBase only the formatted message is kept, and ModuleName and
            // MethodName stay null.
            if (methodBase != null)
            {
                this.ModuleName = methodBase.Module.Name;
                this.MethodName = string.Format("{0}.{1}", methodBase.DeclaringType.Name, methodBase.Name);
            }
        }

        public FrameworkException(string message, int hr, MethodBase methodBase)
            : this(message, hr, methodBase, null)
        {
        }

        public FrameworkException(string message, int hr, MethodBase methodBase, Exception innerException) : base(FormatMessage(message, hr, methodBase), innerException)
        {
            base.HResult = hr;

            if (methodBase != null)
            {
                this.ModuleName = methodBase.Module.Name;
                this.MethodName = string.Format("{0}.{1}", methodBase.DeclaringType.Name, methodBase.Name);
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// Hides the inherited HResult with a getter-only property, so code typed as
        /// FrameworkException can read the code but not set it.
        /// </summary>
        public new int HResult
        {
            get { return base.HResult; }
        }

        public string ModuleName
        {
            get;
            private set;
        }

        public string MethodName
        {
            get;
            private set;
        }

        #endregion

        #region Privates

        /// <summary>
        /// With a MethodBase the message is prefixed with the module, declaring type and method,
        /// for example "[App.dll] Loader.Load : Load failed(0x000000FF)".
        /// </summary>
        private static string FormatMessage(string message, int hr, MethodBase methodBase)
        {
            if (methodBase != null)
            {
                return string.Format("[{0}] {1}.{2} : {3}(0x{4:X8})", methodBase.Module.Name, methodBase.DeclaringType.Name, methodBase.Name, message, hr);
            }
            else
            {
                return string.Format("{0}(0x{1:X8})", message, hr);
            }
        }

        /// <summary>
        /// Builds the same prefix without the hr suffix; with no MethodBase the message is returned
        /// unchanged.
        /// </summary>
        private static string FormatMessage(string message, MethodBase methodBase)
        {
            if (methodBase != null)
            {
                return string.Format("[{0}] {1}.{2} : {3}", methodBase.Module.Name, methodBase.DeclaringType.Name, methodBase.Name, message);
            }
            else
            {
                return message;
            }
        }

        #endregion
    }
}
