namespace WhiteBoard.View.Menu
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using WhiteBoard.Model.Settings;

    /// <summary>
    /// メインメニューの端にあるメニュー非表示ボタン
    /// </summary>
    internal class MainMenuHideButton : MenuButtonBase
    {
        /// <summary>
        /// 非表示にするメニューの位置
        /// </summary>
        public static readonly DependencyProperty MenuPositionProperty =
            DependencyProperty.Register(
                "MenuPosition",
                typeof(DrawingMenuPosition),
                typeof(MainMenuHideButton),
                new UIPropertyMetadata(DrawingMenuPosition.None));

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainMenuHideButton()
            : base()
        {
            this.Content = new Border() { Width = 20, Background = Brushes.Transparent };
        }

        /// <summary>
        /// 非表示にするメニューの位置を取得または設定します。
        /// </summary>
        public DrawingMenuPosition MenuPosition
        {
            get { return (DrawingMenuPosition)this.GetValue(MenuPositionProperty); }
            set { this.SetValue(MenuPositionProperty, value); }
        }
    }
}
