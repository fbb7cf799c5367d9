/*
 * Holds the simple drawing menu's buttons and a menu position, and hands the buttons out as one
 * array for callers that treat them as a group.
 */
using System.Windows.Controls;
using System.Windows;
using WhiteBoard.Model.Settings;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// SimpleDrawingMenuPanel.xaml の相互作用ロジック
    /// </summary>
    partial class SimpleDrawingMenuPanel : UserControl
    {
        // 依存プロパティ
        public static readonly DependencyProperty MenuPositionProperty =
            DependencyProperty.Register("MenuPositionSimple", typeof(DrawingMenuPosition), typeof(UserControl), new UIPropertyMetadata(DrawingMenuPosition.None));

        public SimpleDrawingMenuPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// メニュー位置を取得または設定します。
        /// </summary>
        public DrawingMenuPosition MenuPosition
        {
            // The backing property is registered under the name MenuPositionSimple with
            // UserControl as its owner, so bindings by name must use MenuPositionSimple; its
            // default is None.
            get { return (DrawingMenuPosition)GetValue(MenuPositionProperty); }
            set { SetValue(MenuPositionProperty, value); }
        }

        /// <summary>
        /// ボタンを取得します。
        /// </summary>
        public MenuButtonBase[] GetMenuButtons()
        {
            // The array order differs from the markup: ColorPaletteButton comes before
            // ThicknessPaletteButton here but after it on screen, and the left gesture pair is
            // swapped, so an index does not equal a visual position.
            return new MenuButtonBase[]
            {
                DesktopModeChangeButton, WhiteBoardModeChangeButton, PPTModeChangeButton, UndoButton, RedoButton, ShapeToolButton, ObjectSelectButton,
                MarkerButton, HLMarkerButton, ColorPaletteButton, ThicknessPaletteButton, TextInsertButton, PageClearButton,
                GestureEnableButtonL, GestureDisableButtonL, GestureEnableButtonR, GestureDisableButtonR, FileButton, AppExitButton
            };
        }
    }
}
