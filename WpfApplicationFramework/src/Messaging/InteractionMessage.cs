/*
 * Defines the base message carried between screens: a Freezable with a MessageKey dependency
 * property and a Handled flag that only this assembly can set. Because it is a Freezable, copies
 * are made through CreateInstanceCore, and Handled, a plain property, is never part of a copy.
 */
using System;
using System.Windows;

namespace WpfApplicationFramework.Messaging
{
    /// <summary>
    /// 対話メッセージを表すクラス。
    /// </summary>
    public class InteractionMessage : Freezable
    {
        /// <summary>
        /// Defaults to null, so a message created without a key has none.
        /// </summary>
        public static readonly DependencyProperty MessageKeyProperty = DependencyProperty.Register(
            "MessageKey",
            typeof(string),
            typeof(InteractionMessage),
            new UIPropertyMetadata(null));

        /// <summary>
        /// <see cref="InteractionMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        public InteractionMessage()
        {
        }

        /// <summary>
        /// <see cref="InteractionMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="messageKey">メッセージキーを表す文字列。</param>
        public InteractionMessage(string messageKey)
        {
            this.MessageKey = messageKey;
        }

        protected override Freezable CreateInstanceCore()
        {
            // Only MessageKey is passed on, so a copy starts with Handled false.
            return new InteractionMessage(this.MessageKey);
        }

        /// <summary>
        /// メッセージキーを表す文字列を取得または設定します。
        /// </summary>
        public string MessageKey
        {
            get { return (string)this.GetValue(MessageKeyProperty); }
            set { this.SetValue(MessageKeyProperty, value); }
        }

        /// <summary>
        /// メッセージの送信者が、メッセージを処理したな場合は true を返し、それ以外の場合は false を返します。
        /// </summary>
        public Boolean Handled { get; internal set; }
    }
}
