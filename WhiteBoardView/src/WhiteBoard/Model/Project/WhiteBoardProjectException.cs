using System;
using System.Reflection;

namespace WhiteBoard.Model.Project
{
    /// <summary>
    /// 電子黒板プロジェクト操作で発生する例外。
    /// </summary>
    public class WhiteBoardProjectException : WpfApplicationFramework.Model.ModelException
    {
        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public WhiteBoardProjectException()
        {
            // nop
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        public WhiteBoardProjectException( string message )
            : base( message )
        {
            // nop
        }
        
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        /// <param name="innerException">
        /// 内部例外。
        /// </param>
        public WhiteBoardProjectException( string message, Exception innerException )
            : base( message, innerException )
        {
            // nop
        }
        
       /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        /// <param name="hr">
        /// HRESULT値。
        /// </param>
        public WhiteBoardProjectException( string message, int hr )
            : base( message, hr )
        {
            // nop
        }
        
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        /// <param name="hr">
        /// HRESULT値。
        /// </param>
        /// <param name="innerException">
        /// 内部例外。
        /// </param>
        public WhiteBoardProjectException( string message, int hr, Exception innerException )
            : base( message, hr, innerException )
        {
            // nop
        }
        
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        /// <param name="methodBase">
        /// メソッド情報。
        /// </param>
        public WhiteBoardProjectException( string message, MethodBase methodBase )
            : base( message, methodBase )
        {
            // nop
        }
        
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        /// <param name="methodBase">
        /// メソッド情報。
        /// </param>
        /// <param name="innerException">
        /// 内部例外。
        /// </param>
        public WhiteBoardProjectException( string message, MethodBase methodBase, Exception innerException )
            : base( message, methodBase, innerException )
        {
            // nop
        }
        
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        /// <param name="hr">
        /// HRESULT値。
        /// </param>
        /// <param name="methodBase">
        /// メソッド情報。
        /// </param>
        public WhiteBoardProjectException( string message, int hr, MethodBase methodBase )
            : base( message, hr, methodBase )
        {
            // nop
        }
        
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        /// <param name="hr">
        /// HRESULT値。
        /// </param>
        /// <param name="methodBase">
        /// メソッド情報。
        /// </param>
        /// <param name="innerException">
        /// 内部例外。
        /// </param>
        public WhiteBoardProjectException( string message, int hr, MethodBase methodBase, Exception innerException )
            : base( message, hr, methodBase, innerException )
        {
            // nop
        }
    }
}
