/*
 * Base for right-click menus on the drawing form. Show records a pending screen position and pen
 * ID under a lock. ShowContextMenu consumes that position at most once per Show, whether triggered
 * through the given form's BeginInvoke, a one-shot 500 ms timer, or a click on the drawing form.
 * Before displaying, it gives up when another pen is drawing or selecting, lets the derived class
 * build its items, and clamps the position to the primary screen. While the menu is open, OnOpened
 * and OnClosed switch pen touch and keyboard shortcuts off and on in the main window's view model,
 * force an arrow cursor, and make touch moves drive the mouse cursor.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Forms;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.View.Dialog;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Service;
using Timer = System.Windows.Forms.Timer;

namespace WhiteBoard.View
{
    /// <summary>
    /// 右クリックメニューのベースクラスの定義
    /// <summary>
    abstract class ContextMenuBase : ContextMenuStrip
    {
        /// <summary>
        /// 右クリックメニュー項目を初期化する
        /// <summary>
        protected abstract void OnInitializeMenuItems();

        /// <summary>
        /// Guards _displayPos, which Show writes and ShowContextMenu reads and clears, possibly
        /// from different call paths such as a timer tick and a click.
        /// </summary>
        private object _lockDisplayPos = new object();
        /// <summary>
        /// Pending display position. Null means no menu is waiting to be shown; while it holds a
        /// value, further Show calls are ignored.
        /// </summary>
        private Point? _displayPos;

        /// <summary>
        /// 描画フォーム
        /// <summary>
        protected readonly DrawingForm _drawForm;

        /// <summary>
        /// True between OnOpened and OnClosed once the cursors have been replaced. It stops a
        /// second OnOpened from saving the arrow cursor as the one to restore.
        /// </summary>
        private bool _isCursorChanged;
        private Cursor _prevCursor;

        /// <summary>
        /// 後片付け処理
        /// <summary>
        protected override void Dispose(System.Boolean disposing)
        {
            // Unhooks the click handler added in the constructor, so the drawing form no longer
            // calls into this menu after disposal.
            if (disposing == true)
            {
                this._drawForm.Click -= new EventHandler(this.DrawingForm_Click);
            }

            // 親の後片付け処理を実行する。
            base.Dispose(disposing);
        }

        /// <summary>
        /// 右クリックメニュー開閉変更時処理
        /// <summary>
        protected override void OnOpened(EventArgs e)
        {

            // The flag keeps the handler from being added twice if OnOpened runs again before
            // OnClosed.
            if (this._isTouchMoveListened == false)
            {
                IPenTouchMonitor penTouchMonitor =
                    ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");

                if (penTouchMonitor != null)
                {
                    // While the menu is open, each touch move moves the mouse cursor to the touch
                    // point. The flag is set even when the service is not found; OnClosed then
                    // looks it up again and skips removal.
                    penTouchMonitor.TouchMove += new PenTouchEventHandler(this.PenTouchMonitor_TouchMove);
                }
                
                _isTouchMoveListened = true;
            }

            MainWindowViewModel mainWindowViewModel;
            mainWindowViewModel = this._drawForm.MainWindow.DataContext as MainWindowViewModel;
            if (mainWindowViewModel != null)
            {
                // Pen touch input and keyboard shortcuts on the main window are suppressed while
                // the menu is open and re-enabled in OnClosed.
                mainWindowViewModel.IgnorePenTouch = true;
                mainWindowViewModel.IgnoreKeyboardShortCut = true;
            }

            // Static flag shared by all instances; OnClosed sets it back to false.
            MainWindowViewModel.IsShowCursor = true;

            if (this._isCursorChanged == false)
            {
                

                // Both the drawing form's WinForms cursor and the WPF override cursor are saved
                // here and restored in OnClosed.
                this._prevCursor = this._drawForm.Cursor;
                this._drawForm.Cursor = Cursors.Arrow;

                this._prevWpfCursor = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                this._isCursorChanged = true;
            }

            this._drawForm.ManipulationController.IsSkipStartTextInsertion = true;

            base.OnOpened(e);
        }

        /// <summary>
        /// 右クリックメニュー開閉変更時処理
        /// <summary>
        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {

            if (this._isTouchMoveListened == true)
            {
                IPenTouchMonitor penTouchMonitor =
                    ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");

                if (penTouchMonitor != null)
                {
                    // A new delegate built from the same target and method compares equal, so this
                    // removes the handler added in OnOpened.
                    penTouchMonitor.TouchMove -= new PenTouchEventHandler(this.PenTouchMonitor_TouchMove);
                }
                this._isTouchMoveListened = false;
            }

            MainWindowViewModel mainWindowViewModel;
            mainWindowViewModel = this._drawForm.MainWindow.DataContext as MainWindowViewModel;
            if (mainWindowViewModel != null)
            {
                mainWindowViewModel.IgnorePenTouch = false;
                mainWindowViewModel.IgnoreKeyboardShortCut = false;
            }

            MainWindowViewModel.IsShowCursor = false;

            // Restores the cursors only if OnOpened replaced them, so a close without a matching
            // open leaves them alone.
            if (this._isCursorChanged == true)
            {
                this._drawForm.Cursor = this._prevCursor;

                System.Windows.Input.Mouse.OverrideCursor = this._prevWpfCursor;
                this._isCursorChanged = false;
            }

            base.OnClosed(e);
        }

        /// <summary>
        /// 描画フォームクリック時処理
        /// <summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベントデータ</param>
        private void DrawingForm_Click(object sender, EventArgs e)
        {
            // Shows the menu only if Show left a pending position; otherwise ShowContextMenu
            // returns at once.
            this.ShowContextMenu();
        }

        /// <summary>
        /// インスタンスを初期化する
        /// <summary>
        /// <param name="drawForm">描画フォーム</param>
        public ContextMenuBase(DrawingForm drawForm)
        {
            this._drawForm = drawForm;
            // Any click on the drawing form can complete a pending Show that was given neither a
            // form nor the timer option.
            this._drawForm.Click += new EventHandler(this.DrawingForm_Click);
        }
        /// <summary>
        /// タッチ操作時処理
        /// <summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベントデータ</param>
        private void PenTouchMonitor_TouchMove(object sender, PenTouchEventArgs e)
        {
            // Moves the system mouse cursor to the touch location.
            Cursor.Position = e.Location;
        }

        /// <summary>
        /// 筆ＩＤを取得する
        /// <summary>
        public PenID? PenID { get; private set; }

        /// <summary>
        /// 右クリックメニューを表示する
        /// <summary>
        /// <param name="pos">右クリックメニュー表示座標</param>
        /// <param name="penId">筆ＩＤ</param>
        /// <param name="form">表示処理実行フォーム</param>
        /// <param name="userTimer">タイマー動作を行う項目か</param>
        public void Show(Point pos, PenID? penId, DrawingForm form = null, bool userTimer = false)
        {
            // Only the first Show since the last display takes effect. Calls made while a position
            // is pending are dropped, including their pen ID.
            lock (this._lockDisplayPos)
            {
                if (this._displayPos.HasValue == false)
                {
                    this._displayPos = pos;
                    this.PenID = penId;

                    // When neither form nor userTimer is given, nothing is scheduled, and the
                    // stored position waits for the next drawing form click.
                    if (form != null)
                    {
                        // フォーム動作指定時はフォームと同期
                        form.BeginInvoke((Action)(() =>
                        {
                            // Queued onto the form's UI thread, so Show returns before the menu
                            // appears.
                            this.ShowContextMenu();
                        }));
                    }
                    else if (userTimer)
                    {
                        // PenA検索用動作
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer( );
                        // Fires once after 500 ms: the tick shows the menu, then stops and
                        // disposes the timer.
                        timer.Interval = 500;
                        timer.Tick += new EventHandler(
                            (object sender, EventArgs e) =>
                            {
                                this.ShowContextMenu();
                                timer.Stop();
                                timer.Dispose();
                            }
                        );

                        timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// 右クリックメニューを表示する
        /// <summary>
        private void ShowContextMenu()
        {
            Point pos;
            lock (this._lockDisplayPos)
            {
                // Returns when no position is pending, for example when a click arrives with
                // nothing queued or the position was already consumed.
                if (this._displayPos.HasValue == false)
                {
                    return;
                }

                pos = this._displayPos.Value;
                // Clearing inside the lock means two callers cannot both take the same position.
                this._displayPos = null;
            }

            // This check runs only when manipulation is disabled. If any pen other than the one
            // that opened the menu is drawing or selecting, the menu is not shown, and the already
            // consumed position is discarded.
            if (this._drawForm.ManipulationController.IsManipulationEnabled == false)
            {
                // 編集中のペンがある場合はメニューを表示しない
                foreach (PenInfo pen in this._drawForm.Pens)
                {
                    // When PenID is null it differs from any non-null pen ID, so every such pen is
                    // checked.
                    if (this.PenID != pen.Id)
                    {
                        if (pen.IsDrawing == true || pen.IsSelecting == true)
                        {
                            return;
                        }
                    }
                }
            }

            // Items are built before Bounds is read below for the screen clamp.
            this.OnInitializeMenuItems();

            // 右クリックメニュー位置の補正
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            // Keeps the menu inside the primary screen. With Right at 1920 and a menu width of
            // 200, an X of 1800 becomes 1720; Y is clamped the same way against the bottom edge.
            if (pos.X + this.Bounds.Width > bounds.Right)
            {
                pos.X = bounds.Right - this.Bounds.Width;
            }

            if (pos.Y + this.Bounds.Height > bounds.Bottom)
            {
                pos.Y = bounds.Bottom - this.Bounds.Height;
            }

            // Displays relative to the drawing form at the clamped position.
            this.Show(this._drawForm, pos);
        }

        /// <summary>
        /// Set while PenTouchMonitor_TouchMove is subscribed, between OnOpened and OnClosed.
        /// </summary>
        private bool _isTouchMoveListened = false;

        /// <summary>
        /// Mouse.OverrideCursor value saved in OnOpened and put back in OnClosed; it may be null.
        /// </summary>
        private System.Windows.Input.Cursor _prevWpfCursor;
    }
}
