/*
 * Exposes three image-format save buttons and finds which one a pen or touch point falls on, by
 * mapping the screen point into panel coordinates and testing each button's rectangle in turn.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using WhiteBoard.Model.Service.Input;
using System.Windows;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// PictureRegionSaveSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    partial class PictureRegionSaveSubMenuPanel : UserControl
    {
        public PictureRegionSaveSubMenuPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ボタンを取得します。
        /// </summary>
        public MenuButtonBase[] GetMenuButtons()
        {
            return new MenuButtonBase[] { JpegSaveButton, PngSaveButton, BmpSaveButton };
        }

        public MenuButtonBase GetHitButton(PenTouchEventArgs e)
        {
            MenuButtonBase hitButton = null;

            try
            {
                // PointFromScreen throws when the panel is not connected to a presentation source;
                // the empty catch then makes the method return null.
                Point drawingPoint = PointFromScreen(new Point(e.Location.X, e.Location.Y));
                foreach (UIElement element in stackPanel.Children)
                {
                    if (element is MenuButtonBase)
                    {
                        MenuButtonBase hit = element as MenuButtonBase;
                        // The button's top-left corner is translated into panel space so its
                        // rectangle and the input point share one coordinate system.
                        Point btnPos = hit.TranslatePoint(new Point(0, 0), this);
                        Rect area = new Rect(btnPos.X, btnPos.Y, hit.ActualWidth, hit.ActualHeight);
                        if (area.Contains(drawingPoint))
                        {
                            hitButton = hit;
                            // The first button containing the point wins; null is returned when
                            // none does.
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return hitButton;
        }
    }
}
