/*
 * Code-behind for the file submenu, which exposes its menu buttons and enables or disables them by
 * board type. GetMenuButtons returns a fixed list of the nine file buttons. SetEnableButtonMode
 * turns project and import buttons off for PowerPoint boards and back on otherwise. GetHitButton
 * maps a pen or touch event in screen coordinates to the button under it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    partial class FileSubMenuPanel : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileSubMenuPanel()
        {
            InitializeComponent();
        }

        // ---
        // public

        #region メソッド
        public MenuButtonBase[] GetMenuButtons()
        {
            // A new array is built on each call, always in this order with nine entries.
            return new MenuButtonBase[]{
                this.ImageImportButton,
                this.ProjectCreateButton,
                this.ProjectLoadButton,
                this.ProjectSaveButton,
                this.ProjectSaveAsButton,
                this.PDFSaveAllButton,
                this.PDFSaveButton,
                this.PictureSaveButton,
                this.TextSaveButton,
            };
        }

        /// <summary>
        /// For PowerPoint boards only the five import and project buttons are disabled; the PDF and
        /// picture buttons keep whatever state they had. In every other mode eight buttons are
        /// enabled. TextSaveButton is not touched in either branch.
        /// </summary>
        public void SetEnableButtonMode(DrawingBoardType type)
        {
            if (type == WhiteBoard.Model.DrawingObject.DrawingBoardType.PowerPoint)
            {
                ImageImportButton.IsEnabled = false;
                ProjectCreateButton.IsEnabled = false;
                ProjectLoadButton.IsEnabled = false;
                ProjectSaveButton.IsEnabled = false;
                ProjectSaveAsButton.IsEnabled = false;
            }
            else
            {
                ImageImportButton.IsEnabled = true;
                ProjectCreateButton.IsEnabled = true;
                ProjectLoadButton.IsEnabled = true;
                ProjectSaveButton.IsEnabled = true;
                ProjectSaveAsButton.IsEnabled = true;
                PDFSaveAllButton.IsEnabled = true;
                PDFSaveButton.IsEnabled = true;
                PictureSaveButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns the first MenuButtonBase among the stack panel's direct children whose bounds
        /// contain the event point, or null if none does or if any step throws.
        /// </summary>
        public MenuButtonBase GetHitButton(PenTouchEventArgs e)
        {
            MenuButtonBase ret = null;
            try{
                // The event location is in screen coordinates, so it is turned into this panel's
                // coordinates to match the button rectangles below.
                var loc = this.PointFromScreen(new System.Windows.Point(e.Location.X, e.Location.Y));
                foreach (var ctrl in this.stackPanel.Children)
                {
                    // Children that are not menu buttons are skipped, so separators and other
                    // elements never match.
                    if (ctrl is MenuButtonBase)
                    {
                        var btn = ctrl as MenuButtonBase;
                        // Gets each button's top-left corner in panel coordinates. For example, a
                        // button at (0, 40) sized 200 by 40 gives the rectangle from (0, 40) to
                        // (200, 80), which contains a point at (10, 50).
                        var _pos = btn.TranslatePoint(new System.Windows.Point(0, 0), this);
                        var rect = new Rect(_pos.X, _pos.Y, btn.ActualWidth, btn.ActualHeight);
                        if (rect.Contains(loc))
                        {
                            ret = btn;
                            break;
                        }
                    }
                }
            }catch (Exception){
            }

            return ret;
        }
        #endregion
    }
}
