/*
 * Provides the drawing menu tab and the converters its XAML binds to. Three converters turn the
 * board type into visibility, showing the extra buttons only on PowerPoint boards (the recorder
 * button only in full screen), and one picks corner rounding by menu side. DrawingMenuTab
 * registers its buttons with the base class for hover handling and reports its size per board
 * type. It also moves every dialog's display position to the touch point before a click runs, and
 * saves the dragged tab's top on the current board for its side.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// Rounds the corners that face away from the screen edge: a left menu gets its right corners
    /// rounded at radius 5, and any other side gets its left corners rounded. A value that fails
    /// the cast yields a zero CornerRadius.
    /// </summary>
    [ValueConversion(typeof(DrawingMenuPosition), typeof(Thickness))]
    internal class MenuTabCornerRadiusValueConverter: WpfApplicationFramework.View.ValueConverterBase
    {
        protected override object OnConvert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if ((DrawingMenuPosition)value == DrawingMenuPosition.Left)
                {
                    return new CornerRadius(0.0, 5.0, 5.0, 0.0);
                }
                else
                {
                    return new CornerRadius(5.0, 0.0, 0.0, 5.0);
                }
            }
            catch (System.Exception)
            {
                return new CornerRadius();
            }
        }
    }

    /// <summary>
    /// Visible only for a PowerPoint board. Any other board type, or a value that fails the cast,
    /// collapses the element.
    /// </summary>
    [ValueConversion(typeof(DrawingBoardType), typeof(Visibility))]
    internal class MenuTabButtonVisibilityValueConverter1 : WpfApplicationFramework.View.ValueConverterBase
    {
        protected override object OnConvert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var b = (DrawingBoardType)value;

                return b == DrawingBoardType.PowerPoint ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (System.Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// The first bound value must cast to DrawingMenuType or the result is Collapsed, but only the
    /// board type in the second value decides the result, Visible for PowerPoint. With fewer than
    /// two values the index throws and the element also collapses.
    /// </summary>
    [ValueConversion(typeof(DrawingBoardType), typeof(Visibility))]
    internal class MenuTabButtonVisibilityValueConverter2 : WpfApplicationFramework.View.MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var m = (DrawingMenuType)values[0];
                var b = (DrawingBoardType)values[1];

                if (b == DrawingBoardType.PowerPoint) { return Visibility.Visible; }
                return Visibility.Collapsed;
            }
            catch (System.Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Expects board type, full-screen flag and a boolean third value, and a missing or mistyped
    /// one collapses the button through the catch. The button shows only on a PowerPoint board in
    /// full screen, so PowerPoint with fullScreen false stays Collapsed.
    /// </summary>
    [ValueConversion(typeof(object[]), typeof(Visibility))]
    internal class MenuTabRecorderButtonVisibilityValueConverter : WpfApplicationFramework.View.MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var b = (DrawingBoardType)values[0];
                var fullScreen = (bool)values[1];
                var isInitializing = (bool)values[2];
                if (b == DrawingBoardType.PowerPoint)
                {
                    // 録画
                    if (fullScreen)
                    {
                        return Visibility.Visible;
                    }
                }

                return Visibility.Collapsed;
            }
            catch (System.Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }


    internal partial class DrawingMenuTab : MenuTabBase
    {
        public DrawingMenuTab()
        {
            InitializeComponent();

            // _tabButton decides which button starts drags and raises the tab Click. The base
            // class updates hover and clears state only for buttons in _buttons, so every button
            // that should react must be added here.
            this._tabButton = this.MenuTabButton;

            this._buttons.Add(this.MenuTabButton);

            // パワポの場合のみ
            this._buttons.Add(this.PageNextButton);
            this._buttons.Add(this.PageBackButton);
            this._buttons.Add(this.PageThumbButton);
            this._buttons.Add(this.PPTExitButton);
            this._buttons.Add(this.RecorderButton);
        }

        /// <summary>
        /// PowerPoint and Color boards both use the tab button's width, and any other board type
        /// gives 0.
        /// </summary>
        public override double GetTabWidth(DrawingBoardType type)
        {
            double width = 0;
            if (type == DrawingBoardType.PowerPoint)
            {
                width = MenuTabButton.MenuButtonWidth;
            }
            else if (type == DrawingBoardType.Color)
            {
                width = MenuTabButton.MenuButtonWidth;
            }

            return width;
        }

        public override double GetTabHeight(DrawingBoardType type)
        {
            double height = 0;
            if (type == DrawingBoardType.PowerPoint)
            {
                // On a PowerPoint board this sums the heights of five stacked buttons, so five
                // 60-unit buttons give 300. A Color board counts only the tab button, and other
                // types give 0.
                height = PageNextButton.MenuButtonHeight + PageBackButton.MenuButtonHeight + MenuTabButton.MenuButtonHeight
                       + PageThumbButton.MenuButtonHeight + PPTExitButton.MenuButtonHeight;
            }
            else if (type == DrawingBoardType.Color)
            {
                height = MenuTabButton.MenuButtonHeight;
            }

            return height;
        }

        protected override void OnClick(MenuButtonBase button, PenInfo penInfo, Point pos, PenTouchEventArgs e)
        {
            // ダイアログをボタンを押した位置に表示させる
            var p = e.Location.ToWindowsPoint();

            // These are set before base.OnClick because that call executes the button's command,
            // which may open one of these dialogs; setting them afterwards would be too late for
            // that command.
            WpfApplicationFramework.Messaging.Actions.IO.SelectionDialogAction.DisplayPosition = p;
            MessageBox.DisplayPosition = p;
            WhiteBoard.View.Dialog.AppVersionDialog.DisplayPosition = p;
            WhiteBoard.View.Dialog.SettingDialog.DisplayPosition = p;
            WhiteBoard.View.Dialog.FileSaveMsgDialog.DisplayPosition = p;
            WhiteBoard.View.Dialog.PowerPointFileSaveMsgDialog.DisplayPosition = p;
            WhiteBoard.View.Dialog.ScreenCaptureDialog.DisplayPosition = p;
            WhiteBoard.View.Dialog.ScreenRecorderDialog.DisplayPosition = p;
            WhiteBoard.View.Dialog.EducationToolsDialog.DisplayPosition = p;
            WhiteBoard.View.Dialog.GestureHelpDialog.DisplayPosition = p;
            base.OnClick(button, penInfo, pos, e);
        }

        protected override void OnDragging(PenInfo penInfo, double top)
        {
            // The base call raises Dragging first, and then the top is saved for the menu's side,
            // truncated by the int cast so 123.7 becomes 123. Without a MainWindowViewModel
            // nothing is saved, and exceptions are swallowed.
            base.OnDragging(penInfo, top);

            try
            {
                var dc = this.DataContext as MainWindowViewModel;
                if (dc != null)
                {
                    if (MenuPanel.MenuPosition == DrawingMenuPosition.Left)
                    {
                        dc.CurrentBoard.LeftMenuTabPosition = (int) top;
                    }
                    else if (MenuPanel.MenuPosition == DrawingMenuPosition.Right)
                    {
                        dc.CurrentBoard.RightMenuTabPosition = (int) top;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
