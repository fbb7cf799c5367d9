/*
 * Defines a window-close message that carries only a message key from InteractionMessage, with no
 * other data of its own. Its constructors pass the key to the base class, and its Freezable clone
 * hook builds a new instance from that key.
 */
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.View.Utility;
using WhiteBoard.View.Dialog;

using System.Windows.Interactivity;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
    /// <summary>
    ///  ウィンドウ閉じる用メッセージクラスの定義
    /// </summary>
    class WindowCloseMessage : InteractionMessage
    {
        /// <summary>
        /// インスタンスの初期化
        /// </summary>
        public WindowCloseMessage()
            : this(null)
        {
        }

        /// <summary>
        /// インスタンスの初期化
        /// </summary>
        /// <param name="messageKey">メッセージキー</param>
        public WindowCloseMessage(string messageKey)
            : base(messageKey)
        {
        }

        /// <summary>
        /// インスタンスを複製する
        /// </summary>
        /// <returns>複製したインスタンス</returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // The copy is built through the key-taking constructor with this instance's
            // MessageKey, so the clone carries the same key as the original.
            return new WindowCloseMessage(this.MessageKey);
        }
    }
}
