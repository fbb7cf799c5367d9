/*
 * Supplies the capture and record buttons of the screen-capture submenu and hit-tests a pen or
 * touch press against them. The press location is converted from screen coordinates into the
 * panel, and the first MenuButtonBase child of the stack panel whose rectangle contains it is
 * returned. A miss or any exception yields null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;

using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// ScreenCaptureSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    partial class ScreenCaptureSubMenuPanel : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ScreenCaptureSubMenuPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// サブメニューパネル上にあるメニューボタン群を返す。
        /// </summary>
        /// <returns>メニューボタン群</returns>
        public MenuButtonBase[] GetMenuButtons()
        {
            // Callers get the capture button first, then the record button.
            return new MenuButtonBase[]{ CaptureButton,RecordButton };
        }
        /// <summary>
        /// サブメニューパネル上にある当たり判定のあるボタンを返す。
        /// </summary>
        /// <returns>該当するボタン</returns>
        public MenuButtonBase GetHitButton(PenTouchEventArgs e)
        {
            MenuButtonBase hitButton = null;
            try
            {
                // This call throws if the panel is not connected to a presentation source, which
                // the catch below absorbs.
                Point pressPoint = PointFromScreen(
                    new Point(e.Location.X, e.Location.Y));
                
                foreach (UIElement item in stackPanel.Children)
                {
                    if (item is MenuButtonBase)
                    {
                        MenuButtonBase button
                            = item as MenuButtonBase;
                        // The rectangle uses the post-layout size, so a button that has not been
                        // laid out has zero width and height.
                        Point buttonLocationPoint = button.TranslatePoint(new Point(0, 0), this);
                        var buttonRect = new Rect(buttonLocationPoint.X,
                                                    buttonLocationPoint.Y,
                                                    button.ActualWidth,
                                                    button.ActualHeight);
                        if (buttonRect.Contains(pressPoint))
                        {
                            hitButton = button;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {}
            // Null covers both a press outside every button and a failure while hit-testing.
            return hitButton;
        }
    }
}
