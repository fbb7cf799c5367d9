/*
 * Pen and touch hit testing for the print submenu. A screen position from the input event is
 * converted into panel coordinates and compared against the laid-out rectangle of each button in
 * the stack panel. The first button containing the point is returned, or null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// PrintSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class PrintSubMenuPanel : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrintSubMenuPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// メニューボタンを取得します。
        /// </summary>
        /// <returns>メニューボタン一覧を取得します。</returns>
        public MenuButtonBase[] GetMenuButtons()
        {
            // Fixed two-button list, independent of what stackPanel currently holds.
            return new MenuButtonBase[]
            {
                this.PrintButton,
                this.PrintCustomButton
            };
        }

        /// <summary>
        /// メニューアイテムの中で、指定位置にあるメニューボタンを取得します。
        /// </summary>
        /// <param name="e">位置情報</param>
        /// <returns>メニューボタンを取得します。見つからない場合は null を返します。</returns>
        public MenuButtonBase GetHitButton(PenTouchEventArgs e)
        {
            MenuButtonBase resultButton = null;

            try
            {
                // PointFromScreen throws when the panel is not connected to a presentation source.
                // The catch below turns that into a null result.
                System.Windows.Point mousePoint = this.PointFromScreen(new System.Windows.Point(e.Location.X, e.Location.Y));

                // Non-button children are skipped. The first match in child order wins.
                foreach (var element in this.stackPanel.Children)
                {
                    if (!(element is MenuButtonBase))
                        continue;

                    var button = element as MenuButtonBase;
                    // Top-left corner of the button relative to the panel, combined with its
                    // rendered size. For example, a button at (0,40) sized 120x40 contains the
                    // point (10,60).
                    Point buttonPosition = button.TranslatePoint(new Point(0.0, 0.0), this);
                    Rect rect = new Rect(buttonPosition.X, buttonPosition.Y, button.ActualWidth, button.ActualHeight);
                    if (rect.Contains(mousePoint))
                    {
                        resultButton = button;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // 例外は握りつぶす
            }

            return resultButton;
        }
    }
}
