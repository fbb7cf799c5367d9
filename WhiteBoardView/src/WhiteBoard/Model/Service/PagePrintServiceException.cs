using System;
using System.Reflection;
using WpfApplicationFramework.Service;

namespace WhiteBoard.Model.Service
{
    /// <summary>
    /// ページ印刷サービス例外
    /// </summary>
    public class PagePrintServiceException : ServiceException
    {
        #region ・コンストラクタメソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PagePrintServiceException()
            : base()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        public PagePrintServiceException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="innerException">内部例外</param>
        public PagePrintServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="hr">Windowsシステムエラーコード</param>
        public PagePrintServiceException(string message, int hr)
            : base(message, hr)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="hr">Windowsシステムエラーコード</param>
        /// <param name="innerException">内部例外</param>
        public PagePrintServiceException(string message, int hr, Exception innerException)
            : base(message, hr, innerException)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="methodBase">例外出力発生メソッド情報</param>
        public PagePrintServiceException(string message, MethodBase methodBase)
            : base(message, methodBase)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="methodBase">例外出力発生メソッド情報</param>
        /// <param name="innerException">内部例外</param>
        public PagePrintServiceException(string message, MethodBase methodBase, Exception innerException)
            : base(message, methodBase, innerException)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="hr">Windowsシステムエラーコード</param>
        /// <param name="methodBase">例外出力発生メソッド情報</param>
        public PagePrintServiceException(string message, int hr, MethodBase methodBase)
            : base(message, hr, methodBase)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="hr">Windowsシステムエラーコード</param>
        /// <param name="methodBase">例外出力発生メソッド情報</param>
        /// <param name="innerException">内部例外</param>
        public PagePrintServiceException(string message, int hr, MethodBase methodBase, Exception innerException)
            : base(message, hr, methodBase, innerException)
        {
        }
        #endregion ・コンストラクタメソッド
    }
}
