/*
 * A panel placed on a Canvas that the user can move and resize with pens or touches, clamped to
 * the target display area. MainWindow sends pen events through the explicit IPenTouchEventListener
 * methods. Each method looks up the pen's PenInfo and passes it to OnTouchDown, OnTouchMove or
 * OnTouchUp. Touch down records a drag, move applies it through TransformScreenShade, and touch up
 * by the same pen ends it. The same handlers track pressed and hovered pen ids on the edge and
 * close buttons. ChangeWindowBounds rescales the panel when the display area changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework;
using WpfApplicationFramework.View.Helper;
using WhiteBoard.View.DrawingObject;
using System.Windows.Media;
using WhiteBoard.Model.Utility;
using WhiteBoard.Model.Application;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// ScreenShadePanel.xaml の相互作用ロジック
    /// </summary>
    partial class ScreenShadePanel : UserControl, IPenTouchEventListener
    {
        /// <summary>
        /// Smallest width and height that TransformScreenShade and ChangeWindowBounds let the panel
        /// take.
        /// </summary>
        internal const int MIN_WIDTH = 222;
        internal const int MIN_HEIGHT = 222;

        /// <summary>
        /// Drag state: OnTouchDown sets all four fields together, and OnTouchUp clears them
        /// together, but only for the pen stored in _dragPenId. While _dragMode is null, no drag is
        /// active and a new touch down may start one.
        /// </summary>
        private System.Windows.Point? _dragStartPos = null;
        private SelectionHandleType? _dragMode = null;
        private PenID? _dragPenId = null;
        private Rect? _initialBounds = null;

        public ScreenShadePanel()
        {
            InitializeComponent();
            // Each of the nine grid cells gets the handle type that OnTouchDown reads from the hit
            // Grid's Tag to choose the drag mode. The corner and edge cells resize the panel, and
            // the center cell moves it.
            GridTopLeft.Tag = SelectionHandleType.ResizeTopLeft;
            GridTopCenter.Tag = SelectionHandleType.ResizeTopCenter;
            GridTopRight.Tag = SelectionHandleType.ResizeTopRight;
            GridCenterLeft.Tag = SelectionHandleType.ResizeCenterLeft;
            GridCenterCenter.Tag = SelectionHandleType.Move;
            GridCenterRight.Tag = SelectionHandleType.ResizeCenterRight;
            GridBottomLeft.Tag = SelectionHandleType.ResizeBottomLeft;
            GridBottomCenter.Tag = SelectionHandleType.ResizeBottomCenter;
            GridBottomRight.Tag = SelectionHandleType.ResizeBottomRight;

            // The edge buttons carry the same handle types as the matching edge cells.
            LeftButton.Tag = SelectionHandleType.ResizeCenterLeft;
            RightButton.Tag = SelectionHandleType.ResizeCenterRight;
            TopButton.Tag = SelectionHandleType.ResizeTopCenter;
            BottomButton.Tag = SelectionHandleType.ResizeBottomCenter;
        }

        /// <summary>
        /// If no MainWindow ancestor is found, the handler does nothing.
        /// </summary>
        private void ScreenShadePanel_Unloaded(object sender, RoutedEventArgs e)
        {
            var mainWindow = this.FindVisualAncestor<MainWindow>();
            if (mainWindow != null)
            {
                mainWindow.CloseScreenShadeDialog();
            }
        }

        /// <summary>
        /// Closing works the same way as on unload: MainWindow closes the dialog if it is an
        /// ancestor of this panel.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = this.FindVisualAncestor<MainWindow>();
            if (mainWindow != null)
            {
                mainWindow.CloseScreenShadeDialog();
            }
        }

        #region --- タッチ入力受け取り[IPenTouchEventListener] ---

        /// <summary>
        /// Input is handled only when sender is a MainWindow whose DataContext holds the pen list.
        /// A non-MainWindow sender or any exception makes this return false.
        /// </summary>
        bool IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e)
        {
            try
            {
                var window = sender as MainWindow;
                if (window == null) { return false; }

                var penInfo = ((MainWindowViewModel)window.DataContext).Pens.GetPen(e.PenID);
                return OnTouchDown(penInfo, e);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same lookup as TouchDown. A failed lookup or exception returns false before any pressed
        /// state or drag state is cleared.
        /// </summary>
        bool IPenTouchEventListener.TouchUp(object sender, PenTouchEventArgs e)
        {
            try
            {
                var window = sender as MainWindow;
                if (window == null) { return false; }

                var penInfo = ((MainWindowViewModel)window.DataContext).Pens.GetPen(e.PenID);
                return OnTouchUp(penInfo, e);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same lookup as TouchDown, then hover tracking and drag transformation happen in
        /// OnTouchMove.
        /// </summary>
        bool IPenTouchEventListener.TouchMove(object sender, PenTouchEventArgs e)
        {
            try
            {
                var window = sender as MainWindow;
                if (window == null) { return false; }

                var penInfo = ((MainWindowViewModel)window.DataContext).Pens.GetPen(e.PenID);
                return OnTouchMove(penInfo, e);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True only while a drag is active and its handle type reports itself as a resize.
        /// </summary>
        public bool IsResizing
        {
            get
            {
                return _dragMode.HasValue && _dragMode.Value.IsResize();
            }
        }

        #endregion

        #region --- 内部処理 ---

        /// <summary>
        /// Marks the enabled buttons under the touch as pressed by this pen, and may start a drag.
        /// It always closes the main window's submenu and returns true.
        /// </summary>
        private bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
        {
            ButtonBase[] buttons =
            {
                LeftButton,
                RightButton,
                TopButton,
                BottomButton,
                CloseButton,
            };
            foreach (var button in buttons)
            {
                if (button.IsEnabled)
                {
                    // ボタン有効、かつタッチ位置がボタン内ならプレス状態にする
                    var logRect = button.GetRectOnScreen();
                    if (logRect.Contains(e.Location.ToWindowsPoint()))
                    {
                        button.AddButtonPressedPenId(e.PenID);
                    }
                }
            }

            // Only one drag runs at a time: a second pen touching down during a drag does not
            // replace the first pen's drag.
            if (_dragMode == null)
            {
                var hitElem = this.HitTest(e.GetPosition(this));
                var grid = hitElem as Grid;
                // When the hit element is not itself a Grid, the nearest Grid ancestor decides the
                // handle. So touching a child inside a cell acts on that cell.
                if (grid == null) { grid = hitElem.FindVisualAncestor<Grid>(); }
                if (grid != null && grid.Tag != null && grid.Tag is SelectionHandleType)
                {
                    PInvokeUtil.RECT currentRect;
                    PInvokeUtil.GetWindowRect(
                        new System.Runtime.InteropServices.HandleRef(this, this.GetWindowHandle()), out currentRect);

                    // The start point and bounds are captured once. Each later move computes the
                    // new bounds from these values, not from the previous move, so movement does
                    // not accumulate rounding.
                    _dragStartPos = e.Location.ToWindowsPoint();
                    _initialBounds = new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), this.ActualWidth, this.ActualHeight);
                    _dragMode = (SelectionHandleType)grid.Tag;
                    _dragPenId = penInfo.Id;
                }
            }

            // 変形操作時等に行われるメニュー消去を行う
            var mainWindow = this.FindVisualAncestor<MainWindow>();
            if (mainWindow != null)
            {
                mainWindow.CloseSubMenu();
            }

            return true;
        }

        /// <summary>
        /// Every button drops this pen from its pressed set, enabled or not. The drag ends only
        /// when the lifting pen is the one that started it. The method always returns false.
        /// </summary>
        private bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
        {
            ButtonBase[] buttons =
            {
                LeftButton,
                RightButton,
                TopButton,
                BottomButton,
                CloseButton,
            };
            foreach (var button in buttons)
            {
                button.RemoveButtonPressedPenId(e.PenID);
            }

            if (_dragPenId == penInfo.Id)
            {
                _dragStartPos = null;
                _dragMode = null;
                _initialBounds = null;
                _dragPenId = null;
            }

            return false;
        }

        /// <summary>
        /// Clears hover highlights in the main window and its other dialogs. It then sets this
        /// pen's hover on the buttons and applies the drag if this pen owns it. It always returns
        /// true.
        /// </summary>
        private bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
        {
            var mainWindow = this.FindVisualAncestor<MainWindow>();
            if (mainWindow != null)
            {
                mainWindow.ClearMouseOver();
                if (mainWindow.CaptureDialog != null)
                {
                    mainWindow.CaptureDialog.ClearButtonHilight();
                }
                if (mainWindow.RecorderDialog != null)
                {
                    mainWindow.RecorderDialog.ClearButtonHilight();
                }
                if (mainWindow.EducationToolsDialog != null)
                {
                    mainWindow.EducationToolsDialog.ClearButtonHilight();
                }
            }

            // マウスオーバー状態更新
            ButtonBase[] buttons =
            {
                LeftButton,
                RightButton,
                TopButton,
                BottomButton,
                CloseButton,
            };
            foreach (var button in buttons)
            {
                // ボタン有効、かつタッチ位置がボタン内ならオーバー状態にする
                var rect = button.GetRectOnScreen();
                // The pen is added as hovering only over an enabled button. Otherwise it is
                // removed, so leaving a button or a button becoming disabled clears the hover.
                if (rect.Contains(e.Location.ToWindowsPoint()) && button.IsEnabled)
                {
                    button.AddMouseOverPenId(e.PenID);
                }
                else
                {
                    button.RemoveMouseOverPenId(e.PenID);
                }
            }

            // Every drag field must be set and the pen must match, so moves from other pens only
            // update hover state.
            if (_dragPenId == penInfo.Id && _dragStartPos != null && _dragMode != null && _initialBounds != null)
            {
                TransformScreenShade(_dragStartPos.Value, e.Location.ToWindowsPoint(), _initialBounds.Value, _dragMode.Value);
            }
            return true;
        }

        /// <summary>
        /// Resets the highlight state on the four edge buttons and the close button.
        /// </summary>
        public void ClearButtonHilight()
        {
            ButtonBase[] buttons =
            {
                LeftButton,
                RightButton,
                TopButton,
                BottomButton,
                CloseButton,
            };
            foreach (var button in buttons)
            {
                button.ClearHilight();
            }
        }

        /// <summary>
        /// Hit test in Canvas coordinates against the panel's current position and rendered size. A
        /// panel that is not visible never reports a hit.
        /// </summary>
        public bool InRange(System.Windows.Point pos)
        {
            if (!IsVisible) { return false; }
            Rect bounds = new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), this.ActualWidth, this.ActualHeight);

            if (bounds.Contains(pos))
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Computes new bounds from the bounds at touch down plus the pointer offset. Each handle
        /// keeps its opposite edges fixed, holds the size at MIN_WIDTH by MIN_HEIGHT or more, and
        /// keeps the panel inside the target display. A moved edge that ends within 30 of a display
        /// edge snaps onto it.
        /// </summary>
        private void TransformScreenShade(
            System.Windows.Point startPos,
            System.Windows.Point curPos,
            Rect initialBounds,
            SelectionHandleType mode)
        {
            // 移動できる範囲を対象ディスプレイの表示領域内とする。
            var monitorArea = ApplicationModel.TargetDisplay.Bounds;

            var minSize = new Size(MIN_WIDTH, MIN_HEIGHT);
            var bounds = GetCurrentBounds();
            var newBounds = initialBounds;
            // The offset is measured from the touch-down point, so it is the total drag distance.
            var offset = curPos - startPos;

            // 画面内に収まるように座標とサイズを調整していく

            if (mode == SelectionHandleType.Move)
            {
                // Position is clamped between the display's left/top and its right/bottom minus
                // the current size. Example: display X 0 to 1920, width 400, initial X 100, offset
                // -200: Max(-100, 0) gives 0.
                newBounds.X = Math.Min(Math.Max(initialBounds.X + offset.X, monitorArea.X), monitorArea.Right - bounds.Width);
                newBounds.Y = Math.Min(Math.Max(initialBounds.Y + offset.Y, monitorArea.Y), monitorArea.Bottom - bounds.Height);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Left - monitorArea.Left) < 30) { newBounds.X = monitorArea.Left; }
                if (Math.Abs(newBounds.Top - monitorArea.Top) < 30) { newBounds.Y = monitorArea.Top; }
                if (Math.Abs(newBounds.Right - monitorArea.Right) < 30) { newBounds.X = monitorArea.Right - newBounds.Width; }
                if (Math.Abs(newBounds.Bottom - monitorArea.Bottom) < 30) { newBounds.Y = monitorArea.Bottom - newBounds.Height; }
            }
            else if (mode == SelectionHandleType.ResizeTopLeft)
            {
                // Width grows as the left edge moves left, at least MIN_WIDTH, and at most the
                // distance from the display's left to the fixed right edge.
                newBounds.Width = Math.Min(Math.Max(initialBounds.Width - offset.X, minSize.Width), initialBounds.Right - monitorArea.X);
                newBounds.Height = Math.Min(Math.Max(initialBounds.Height - offset.Y, minSize.Height), initialBounds.Bottom - monitorArea.Y);
                // X is capped at Right - MIN_WIDTH so the right edge stays fixed at minimum size.
                // Example: X 300, width 400, offset +300: width Max(100, 222) = 222, X Min(600,
                // 478) = 478, right edge stays at 700.
                newBounds.X = Math.Max(Math.Min(initialBounds.X + offset.X, initialBounds.Right - minSize.Width), monitorArea.X);
                newBounds.Y = Math.Max(Math.Min(initialBounds.Y + offset.Y, initialBounds.Bottom - minSize.Height), monitorArea.Y);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Left - monitorArea.Left) < 30)
                {
                    // Snapping to the left edge widens by the distance from the initial X to the
                    // display left, so the right edge stays where it was. Example: initial X 100,
                    // width 400: width 500 at X 0.
                    newBounds.Width = initialBounds.Width + Math.Abs(initialBounds.X - monitorArea.Left);
                    newBounds.X = monitorArea.Left;
                }
                if (Math.Abs(newBounds.Top - monitorArea.Top) < 30)
                {
                    newBounds.Height = initialBounds.Height + Math.Abs(initialBounds.Y - monitorArea.Top);
                    newBounds.Y = monitorArea.Top;
                }
            }
            else if (mode == SelectionHandleType.ResizeBottomLeft)
            {
                newBounds.Width = Math.Min(Math.Max(initialBounds.Width - offset.X, minSize.Width), initialBounds.Right - monitorArea.X);
                newBounds.Height = Math.Min(Math.Max(initialBounds.Height + offset.Y, minSize.Height), monitorArea.Bottom - initialBounds.Y);
                newBounds.X = Math.Max(Math.Min(initialBounds.X + offset.X, initialBounds.Right - minSize.Width), monitorArea.X);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Left - monitorArea.Left) < 30)
                {
                    newBounds.Width = initialBounds.Width + Math.Abs(initialBounds.X - monitorArea.Left);
                    newBounds.X = monitorArea.Left;
                }
                if (Math.Abs(newBounds.Bottom - monitorArea.Bottom) < 30)
                {
                    // The height grows by the gap between the initial bottom and the display
                    // bottom. For a panel starting inside the display, the top stays fixed and the
                    // bottom lands on the display bottom.
                    newBounds.Height = initialBounds.Height + Math.Abs(initialBounds.Bottom - monitorArea.Bottom);
                }
            }
            else if (mode == SelectionHandleType.ResizeTopRight)
            {
                newBounds.Width = Math.Min(Math.Max(initialBounds.Width + offset.X, minSize.Width), monitorArea.Right - initialBounds.X);
                newBounds.Height = Math.Min(Math.Max(initialBounds.Height - offset.Y, minSize.Height), initialBounds.Bottom - monitorArea.Y);
                newBounds.Y = Math.Max(Math.Min(initialBounds.Y + offset.Y, initialBounds.Bottom - minSize.Height), monitorArea.Y);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Right - monitorArea.Right) < 30)
                {
                    // The width grows by the gap between the initial right edge and the display
                    // right. X is not changed, so the right edge lands on the display edge while
                    // the left stays fixed.
                    newBounds.Width = initialBounds.Width + Math.Abs(initialBounds.Right - monitorArea.Right);
                }
                if (Math.Abs(newBounds.Top - monitorArea.Top) < 30)
                {
                    newBounds.Height = initialBounds.Height + Math.Abs(initialBounds.Y - monitorArea.Top);
                    newBounds.Y = monitorArea.Top;
                }
            }
            else if (mode == SelectionHandleType.ResizeBottomRight)
            {
                newBounds.Width = Math.Min(Math.Max(initialBounds.Width + offset.X, minSize.Width), monitorArea.Right - initialBounds.X);
                newBounds.Height = Math.Min(Math.Max(initialBounds.Height + offset.Y, minSize.Height), monitorArea.Bottom - initialBounds.Y);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Right - monitorArea.Right) < 30)
                {
                    newBounds.Width = initialBounds.Width + Math.Abs(initialBounds.Right - monitorArea.Right);
                }
                if (Math.Abs(newBounds.Bottom - monitorArea.Bottom) < 30)
                {
                    newBounds.Height = initialBounds.Height + Math.Abs(initialBounds.Bottom - monitorArea.Bottom);
                }
            }
            else if (mode == SelectionHandleType.ResizeCenterLeft)
            {
                // Same width and X rules as the left side of the corner handles, with the height
                // and Y left at their initial values.
                newBounds.Width = Math.Min(Math.Max(initialBounds.Width - offset.X, minSize.Width), initialBounds.Right - monitorArea.X);
                newBounds.X = Math.Max(Math.Min(initialBounds.X + offset.X, initialBounds.Right - minSize.Width), monitorArea.X);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Left - monitorArea.Left) < 30)
                {
                    newBounds.Width = initialBounds.Width + Math.Abs(initialBounds.X - monitorArea.Left);
                    newBounds.X = monitorArea.Left;
                }
            }
            else if (mode == SelectionHandleType.ResizeCenterRight)
            {
                newBounds.Width = Math.Min(Math.Max(initialBounds.Width + offset.X, minSize.Width), monitorArea.Right - initialBounds.X);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Right - monitorArea.Right) < 30)
                {
                    newBounds.Width = initialBounds.Width + Math.Abs(initialBounds.Right - monitorArea.Right);
                }
            }
            else if (mode == SelectionHandleType.ResizeTopCenter)
            {
                // Same height and Y rules as the top side of the corner handles, with the width
                // and X left at their initial values.
                newBounds.Height = Math.Min(Math.Max(initialBounds.Height - offset.Y, minSize.Height), initialBounds.Bottom - monitorArea.Y);
                newBounds.Y = Math.Max(Math.Min(initialBounds.Y + offset.Y, initialBounds.Bottom - minSize.Height), monitorArea.Y);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Top - monitorArea.Top) < 30)
                {
                    newBounds.Height = initialBounds.Height + Math.Abs(initialBounds.Y - monitorArea.Top);
                    newBounds.Y = monitorArea.Top;
                }
            }
            else if (mode == SelectionHandleType.ResizeBottomCenter)
            {
                // Only the height changes, and it is capped so the bottom does not pass the
                // display bottom.
                newBounds.Height = Math.Min(Math.Max(initialBounds.Height + offset.Y, minSize.Height), monitorArea.Bottom - initialBounds.Y);

                // 端にくっつく動作を追加
                if (Math.Abs(newBounds.Bottom - monitorArea.Bottom) < 30)
                {
                    newBounds.Height = initialBounds.Height + Math.Abs(initialBounds.Bottom - monitorArea.Bottom);
                }
            }

            // The result is written as Canvas position plus Width/Height.
            // ActualWidth/ActualHeight, which GetCurrentBounds reads, follow only after layout.
            Canvas.SetLeft(this, newBounds.Left);
            Canvas.SetTop(this, newBounds.Top);
            this.Width = newBounds.Width;
            this.Height = newBounds.Height;
        }

        /// <summary>
        /// 表示領域の変更に合わせて表示領域を更新
        /// </summary>
        /// <param name="newBounds"></param>
        /// <param name="oldBounds"></param>
        internal void ChangeWindowBounds(System.Drawing.Rectangle newBounds, System.Drawing.Rectangle oldBounds)
        {
            // Display areas smaller than the application's minimum resolution are ignored, and the
            // panel keeps its current placement.
            var minSize = ApplicationModel.MinimumDisplayResolution;
            if (newBounds.Width < minSize.Width || newBounds.Height < minSize.Height)
            {
                return;
            }

            // サイズ変化に応じて表示領域を調整する
            var widthRatio = (double)newBounds.Width / (double)oldBounds.Width;
            var heightRatio = (double)newBounds.Height / (double)oldBounds.Height;
            var bounds = GetCurrentBounds();
            System.Drawing.Rectangle newTargetRange = new System.Drawing.Rectangle(
                (int)(newBounds.X + (bounds.X - oldBounds.X) * widthRatio),
                (int)(newBounds.Y + (bounds.Y - oldBounds.Y) * heightRatio),
                (int)(bounds.Width * widthRatio),
                (int)(bounds.Height * heightRatio));

            // サイズの調整
            newTargetRange.Width = Math.Max(Math.Min(newTargetRange.Width, newBounds.Width), MIN_WIDTH);
            newTargetRange.Height = Math.Max(Math.Min(newTargetRange.Height, newBounds.Height), MIN_HEIGHT);
            // 位置の調整
            if (newTargetRange.Left < newBounds.Left)
            {
                newTargetRange.X = newBounds.Left;
            }
            if (newTargetRange.Right > newBounds.Right)
            {
                newTargetRange.X = newBounds.Right - newTargetRange.Width;
            }
            if (newTargetRange.Top < newBounds.Top)
            {
                newTargetRange.Y = newBounds.Top;
            }
            if (newTargetRange.Bottom > newBounds.Bottom)
            {
                newTargetRange.Y = newBounds.Bottom - newTargetRange.Height;
            }
            Canvas.SetLeft(this, newTargetRange.Left);
            Canvas.SetTop(this, newTargetRange.Top);
            this.Width = newTargetRange.Width;
            this.Height = newTargetRange.Height;
        }

        /// <summary>
        /// Current Canvas position with the rendered size, the same rectangle OnTouchDown captures
        /// and InRange tests.
        /// </summary>
        private Rect GetCurrentBounds()
        {
            return new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), ActualWidth, ActualHeight);
        }
    }
}
