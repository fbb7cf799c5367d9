/*
 * Declares an exception type that adds no state or logic of its own: every constructor passes its
 * arguments unchanged to the matching FrameworkException constructor.
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// ビュー モデルに例外を発生させたときの情報を報告します。<br/>
    /// 発生した例外の補足を目的とするクラスではありません。
    /// </summary>
    public class ViewModelException : FrameworkException
    {
        /// <summary>
        /// Takes no arguments, so whatever the base class sets by default stays in place.
        /// </summary>
        public ViewModelException() { }
        public ViewModelException(string message) : base(message) { }
        public ViewModelException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The int hr is forwarded as the error code.
        /// </summary>
        public ViewModelException(string message, int hr) : base(message, hr) { }
        public ViewModelException(string message, int hr, Exception innerException) : base(message, hr, innerException) { }
        /// <summary>
        /// A caller can pass MethodBase.GetCurrentMethod() here to record where the exception was
        /// raised.
        /// </summary>
        public ViewModelException(string message, MethodBase methodBase) : base(message, methodBase) { }
        public ViewModelException(string message, MethodBase methodBase, Exception innerException) : base(message, methodBase, innerException) { }
        public ViewModelException(string message, int hr, MethodBase methodBase) : base(message, hr, methodBase) { }
        public ViewModelException(string message, int hr, MethodBase methodBase, Exception innerException) : base(message, hr, methodBase, innerException) { }
    }
}
