/*
 * Trigger action that, when its trigger fires on an element hosted inside a MainWindow, asks the
 * MenuVisibleManager singleton to reset the menu position. Elements without such an ancestor are
 * ignored.
 */
using System.Windows;
using System.Windows.Interactivity;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// メニューの配置変更を行います。
    /// </summary>
    class MenuArrangeAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// キャンバスの境界範囲を取得または設定します。
        /// </summary>
        public Rect CanvasBounds
        {
            get { return (Rect)GetValue(CanvasBoundsProperty); }
            set { SetValue(CanvasBoundsProperty, value); }
        }

        /// <summary>
        /// キャンバスの境界範囲の Dependency プロパティ
        /// </summary>
        public static readonly DependencyProperty CanvasBoundsProperty = 
            DependencyProperty.Register("CanvasBounds", typeof(Rect), typeof(MenuArrangeAction), new UIPropertyMetadata(default(Rect)));

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuArrangeAction() : base() { }

        /// <summary>
        /// 要素がドラッグ＆ドロップされた時に、呼出されます。
        /// </summary>
        /// <param name="parameter">未使用</param>
        protected override void Invoke(object parameter)
        {
            // A null result means the associated element has no MainWindow above it, and the
            // action then does nothing.
            MainWindow win = base.AssociatedObject.FindVisualAncestor<MainWindow>();
            if (win == null)
                return;

            MenuVisibleManager.Instance.ResetMenuPosition();

        } // void Invoke(object)

    } // class MenuArrangeAction

} // namespace WhiteBoard.View.Menu
