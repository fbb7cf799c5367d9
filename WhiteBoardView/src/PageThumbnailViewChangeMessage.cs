/*
 * Message that carries a requested thumbnail view type and whether the change should animate. Both
 * values are dependency properties, so they can be bound when the message is declared in markup.
 * CreateInstanceCore lets the Freezable machinery copy the message together with its key.
 */
using System.Windows;
using System.Windows.Interactivity;

using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View
{
    /// <summary>
    /// PageThumbnailListView の切り替えを通知するメッセージクラス
    /// </summary>
    internal class PageThumbnailViewChangeMessage : InteractionMessage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PageThumbnailViewChangeMessage(PageThumbnailViewType viewType, bool isAnimation)
            : this(viewType, isAnimation, null)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PageThumbnailViewChangeMessage(PageThumbnailViewType viewType, bool isAnimation,string messageKey)
            : base(messageKey)
        {
            // Assigning through the dependency properties replaces their defaults of None and
            // false.
            this.ViewType = viewType;
            this.IsAnimation = isAnimation;
        }

        /// <summary>
        /// コピー処理の実装
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to create the new instance; the current ViewType,
            // IsAnimation and message key are passed so the copy starts with the same values.
            return new PageThumbnailViewChangeMessage(ViewType, IsAnimation, base.MessageKey);
        }

        /// <summary>
        /// View の切り替えタイプ
        /// </summary>
        public PageThumbnailViewType ViewType
        {
            get { return (PageThumbnailViewType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        /// <summary>
        /// View の切り替えタイプ
        /// </summary>
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register("ViewType",typeof(PageThumbnailViewType),typeof(PageThumbnailViewChangeMessage),new UIPropertyMetadata(PageThumbnailViewType.None));

        /// <summary>
        /// トランジションアニメーションを行うかどうか
        /// </summary>
        public bool IsAnimation
        {
            get { return (bool)GetValue(IsAnimationProperty); }
            set { SetValue(IsAnimationProperty, value); }
        }

        /// <summary>
        /// トランジションアニメーションを行うかどうかのDependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsAnimationProperty =
            DependencyProperty.Register("IsAnimation", typeof(bool), typeof(PageThumbnailViewChangeMessage), new UIPropertyMetadata(false));
    }
}
