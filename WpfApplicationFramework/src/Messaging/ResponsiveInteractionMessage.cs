/*
 * Adds a response slot array to an interaction message so that the receiver can write a result
 * back for the sender to read. The non-generic base sizes the array, and the generic class gives
 * typed access to its first slot. Public constructors always create exactly one slot.
 */
using System.Windows;

namespace WpfApplicationFramework.Messaging
{
    /// <summary>
    /// レスポンシブ対話メッセージを表すクラス。
    /// </summary>
    /// <remarks>
    /// 送信者に対してレスポンスを返すことが可能な、対話メッセージクラス。
    /// </remarks>
    public abstract class ResponsiveInteractionMessage : InteractionMessage
    {
        /// <summary>
        /// <see cref="ResponsiveInteractionMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="resCount">レスポンスの数を表す数値。</param>
        internal ResponsiveInteractionMessage(int resCount)
            : this(resCount, null)
        {
        }

        /// <summary>
        /// <see cref="ResponsiveInteractionMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="resCount">レスポンスの数を表す数値。</param>
        /// <param name="messageKey">メッセージキーを表す文字列。</param>
        internal ResponsiveInteractionMessage(int resCount, string messageKey)
            : base(messageKey)
        {
            // Every slot starts as null until a receiver fills it.
            this.Responses = new object[resCount];
        }

        /// <summary>
        /// メッセージの送信者としてのレスポンスを取得または設定します。
        /// </summary>
        internal object[] Responses { get; set; }
    }

    /// <summary>
    /// レスポンシブ対話メッセージを表すクラス。
    /// </summary>
    public class ResponsiveInteractionMessage<T> : ResponsiveInteractionMessage
    {
        /// <summary>
        /// <see cref="ResponsiveInteractionMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        public ResponsiveInteractionMessage()
            : this(1, null)
        {
        }

        /// <summary>
        /// <see cref="ResponsiveInteractionMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="messageKey">メッセージキーを表す文字列。</param>
        public ResponsiveInteractionMessage(string messageKey)
            : this(1, messageKey)
        {
        }

        /// <summary>
        /// <see cref="ResponsiveInteractionMessage{T}"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="resCount">レスポンスの数を表す数値。</param>
        /// <param name="messageKey">メッセージキーを表す文字列。</param>
        protected ResponsiveInteractionMessage(int resCount, string messageKey)
            : base(resCount, messageKey)
        {
        }

        /// <summary>
        /// A copy starts with an empty response slot. Freezable cloning brings over only dependency
        /// properties such as MessageKey, not Responses.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ResponsiveInteractionMessage<T>();
        }

        /// <summary>
        /// メッセージの送信者としてのレスポンスを取得または設定します。
        /// </summary>
        public T Response
        {
            get
            {
                // Always slot 0; a subclass that passed resCount 0 to the protected constructor
                // has no slot, and both accessors would then throw.
                object res = this.Responses[0];
                // An unset (null) or mismatched slot gives default(T); for Boolean that is false,
                // so "no answer" reads the same as "false".
                if (res is T)
                {
                    return (T)res;
                }
                else
                {
                    return default(T);
                }
            }
            // Stores the value as an object in slot 0 and replaces any earlier response.
            set { this.Responses[0] = value; }
        }
    }
}
