using System;

namespace WhiteBoard.Model.Project
{
    /// <summary>
    /// ドローイングオブジェクトソリューションの新しい形式検出例外。
    /// </summary>
    public class WhiteBoardProjectNewerVersionException : WhiteBoardProjectException
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public WhiteBoardProjectNewerVersionException()
        {
            // nop
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="message">
        /// エラーメッセージ。
        /// </param>
        public WhiteBoardProjectNewerVersionException( string message )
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
        public WhiteBoardProjectNewerVersionException( string message, Exception innerException )
            : base( message, innerException )
        {
            // nop
        }
    }
}
