/*
 * Message naming an item for a ListBox to scroll into view; the item is a dependency property, so
 * it can be bound, and CreateInstanceCore copies it along with the message key.
 */
using System.Windows;
using System.Windows.Interactivity;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View
{
    /// <summary>
    /// 指定した項目を表示領域にスクロールさせるメッセージクラス
    /// </summary>
    internal class ScrollIntoViewMessage : InteractionMessage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ScrollIntoViewMessage(object item)
            : this(item,null)
        {
            // By the time this runs, the chained constructor has already stored the same item with
            // a null message key.
            this.Item = item;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ScrollIntoViewMessage(object item, string messageKey)
            : base(messageKey)
        {
            this.Item = item;
        }

        /// <summary>
        /// コピー処理の実装
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Builds the copy from the current Item and message key when the message is cloned.
            return new ScrollIntoViewMessage(Item, base.MessageKey);
        }

        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty,value);}
        }

        /// <summary>
        /// Defaults to null, which ScrollIntoViewAction ignores.
        /// </summary>
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register("Item",typeof(object),typeof(ScrollIntoViewMessage),new UIPropertyMetadata(null));
    }
}
