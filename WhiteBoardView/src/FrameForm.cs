/*
 * Draws a red rectangular outline around another window as a borderless, click-through-looking
 * overlay that covers the primary screen. Its background matches the TransparencyKey, so only the
 * outline is visible. SetBounds(IntPtr) reads the target window's rectangle through Win32 calls,
 * grows it by the pen width and clips it to the primary screen. It stores the result in
 * _frameBounds, repaints, and moves the overlay in the z-order right above the target. OnPaint
 * draws whatever _frameBounds holds. With DelayClose set, a close request is postponed by three
 * seconds, and the frame is refreshed from the remembered WindowHandle before the wait.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using Form = System.Windows.Forms.Form;
using Screen = System.Windows.Forms.Screen;

using WhiteBoard.Model.Utility;

namespace WhiteBoard.View
{
    public class FrameForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// 枠の太さ
        /// </summary>
        const int PEN_WIDTH = 2;

        /// <summary>
        /// GetAncestor に渡すルートオーナーの取得フラグ
        /// </summary>
        const uint GA_ROOTOWNER = 3;

        /// <summary>
        /// Rectangle drawn by OnPaint. It is in screen coordinates and is used directly as client
        /// coordinates because OnLoad places the form at the primary screen's origin.
        /// </summary>
        private System.Drawing.Rectangle _frameBounds;

        /// <summary>
        /// Assigned only here, so the primary-screen clipping in SetBounds(IntPtr) and
        /// SetBoundsForDelay always runs.
        /// </summary>
        private bool _limitPrimary = true;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Timer of a pending delayed close. It is kept so Dispose can stop it and the Tick handler
        /// can clear it.
        /// </summary>
        private System.Windows.Forms.Timer _delayTimer;

        #region Initialize FrameForm

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FrameForm()
        {
            WindowHandle = IntPtr.Zero;
            DelayClose = false;

            //
            // InitializeComponent() 呼び出しの必要があります。
            //
            InitializeComponent();
        }

        /// <summary>
        /// Form 読込時に呼出されます。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            System.Drawing.Rectangle screenBounds = Screen.PrimaryScreen.Bounds;
            // base. is required here, because this class's own SetBounds(int, int, int, int) only
            // changes the drawn rectangle and never resizes the form.
            base.SetBounds(screenBounds.X, screenBounds.Y, screenBounds.Width, screenBounds.Height);
            // Double buffering plus painting only in WM_PAINT keeps the outline from flickering
            // when Invalidate repaints it after each bounds change.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// Form 描画時に呼出されます。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (Pen pen = new Pen(Color.Red, PEN_WIDTH))
            {
                Rectangle r = this._frameBounds;
                // Shrinks the rectangle by one pixel on each side, so the 2-pixel pen, which is
                // centred on the outline, lands inside _frameBounds instead of straddling its
                // edge.
                r.Inflate(-1, -1);
                e.Graphics.DrawRectangle(pen, r);
            }

        } // void OnPaint(PaintEventArgs)

        #endregion

        /// <summary>
        /// Window ハンドルを取得します。
        /// </summary>
        public IntPtr WindowHandle
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, the next close request is cancelled and replayed after a 3000 ms timer. The
        /// Tick handler resets this to false.
        /// </summary>
        public bool DelayClose
        {
            get;
            set;
        }

        private void FrameForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DelayClose)
            {
                // Cancelling keeps the form open. The timer below performs the real Close later.
                e.Cancel = true;

                Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 3000;
                timer.Tick += (se, ev) =>
                {
                    if (_delayTimer != null)
                    {
                        _delayTimer.Stop();
                        _delayTimer = null;
                    }
                    // Must be cleared before Close. Otherwise this handler would cancel the close
                    // again and start another timer.
                    DelayClose = false;
                    this.Close();
                };

                // 現在のWindowサイズを取得する
                SetBoundsForDelay();
                // The timer is also stored in _delayTimer, so Dispose can stop it before its Tick
                // calls Close on a disposed form.
                timer.Start();
                _delayTimer = timer;
            }
        }

        /// <summary>
        /// 上位のWindowにフレームのサイズを合わせます。
        /// </summary>
        /// <param name="hwnd">ウィンドウハンドル</param>
        public void SetTopWindowBounds(IntPtr hwnd)
        {
            // GA_ROOTOWNER walks the parent and owner chain to the top-level window, so the frame
            // surrounds the whole window. When GetAncestor yields zero, the given handle itself is
            // used.
            IntPtr rootHwnd = PInvokeUtil.GetAncestor(hwnd, GA_ROOTOWNER);
            if (rootHwnd == IntPtr.Zero)
                rootHwnd = hwnd;

            SetBounds(rootHwnd);
        }

        /// <summary>
        /// Windowハンドルを指定して、枠の大きさを指定したWindowサイズにします。
        /// </summary>
        /// <param name="hwnd">Window ハンドル</param>
        public void SetBounds(IntPtr hwnd)
        {
            // Remembered here so SetBoundsForDelay can re-read the same window's rectangle later.
            this.WindowHandle = hwnd;

            // With a zero handle the RECT stays all zero. The inflate step then gives (-2,-2,4,4),
            // and clipping reduces that to a 2x2 rectangle at the screen origin.
            PInvokeUtil.RECT clientRect = new PInvokeUtil.RECT();
            if (hwnd != IntPtr.Zero)
            {
                PInvokeUtil.GetWindowRect(new HandleRef(this, hwnd), out clientRect);
            }

            Rectangle bounds = new Rectangle(clientRect.X, clientRect.Y, clientRect.Width, clientRect.Height);
            // Places the outline PEN_WIDTH pixels outside the window. For example, a window at
            // (100,100,800,600) becomes (98,98,804,604).
            bounds.Inflate(PEN_WIDTH, PEN_WIDTH);

            // Trims whatever lies outside the primary screen. For example, (-52,8,404,304) becomes
            // (0,8,352,304): the width loses the 52 pixels left of the screen.
            if (_limitPrimary)
            {
                var innerBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                if (bounds.X < innerBounds.X)
                {
                    bounds.Width -= (innerBounds.X - bounds.X);
                    bounds.X = innerBounds.X;
                }

                if (bounds.X + bounds.Width > innerBounds.X + innerBounds.Width)
                {
                    bounds.Width = ((innerBounds.X + innerBounds.Width) - bounds.X);
                }

                if (bounds.Y < innerBounds.Y)
                {
                    bounds.Height -= (innerBounds.Y - bounds.Y);
                    bounds.Y = innerBounds.Y;
                }

                if (bounds.Y + bounds.Height > innerBounds.Y + innerBounds.Height)
                {
                    bounds.Height = ((innerBounds.Y + innerBounds.Height) - bounds.Y);
                }
            }

            // Repaints only when the rectangle actually changed, so repeated calls with an unmoved
            // window cost nothing.
            if (_frameBounds != bounds)
            {
                this._frameBounds = bounds;
                this.Invalidate();
            }

            if (hwnd != IntPtr.Zero)
            {
                // GW_HWNDPREV gives the window just above the target in the z-order. Inserting
                // after it puts the frame directly above the target. HWND_TOP is used when nothing
                // is above.
                IntPtr prevHwnd = PInvokeUtil.GetWindow(hwnd, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV);
                if (prevHwnd == IntPtr.Zero)
                    prevHwnd = PInvokeUtil.HWND_TOP;

                // NOMOVE and NOSIZE make SetWindowPos change only the z-order. NOACTIVATE keeps
                // focus in the target window.
                PInvokeUtil.SetWindowPos(this.Handle, prevHwnd,
                    0, 0, 0, 0,
                    PInvokeUtil.SWP_NOMOVE | PInvokeUtil.SWP_NOSIZE | PInvokeUtil.SWP_NOACTIVATE);
            }

        } // void SetBounds(IntPtr)

        /// <summary>
        /// 範囲を指定します。
        /// </summary>
        /// <param name="x">左端の範囲</param>
        /// <param name="y">上端の範囲</param>
        /// <param name="width">範囲の幅</param>
        /// <param name="height">範囲の高さ</param>
        public void SetBounds(int x, int y, int width, int height)
        {
            // Sets the drawn rectangle as given. There is no inflation, no clipping and no z-order
            // change, and WindowHandle is left untouched.
            this._frameBounds = new System.Drawing.Rectangle(x, y, width, height);
            this.Invalidate();
        } // void SetBounds(int, int, int, int)

        /// <summary>
        /// Delay 専用の Windowサイズを設定します。
        /// </summary>
        public void SetBoundsForDelay()
        {
            // Clips the window rectangle first and inflates it afterwards, so unlike
            // SetBounds(IntPtr) the result can reach PEN_WIDTH pixels past the primary screen
            // edge. The z-order is not changed.
            Rectangle bounds = this._frameBounds;
            if (this.WindowHandle != IntPtr.Zero)
            {
                PInvokeUtil.RECT clientRect = new PInvokeUtil.RECT();
                PInvokeUtil.GetWindowRect(new HandleRef(this, this.WindowHandle), out clientRect);
                bounds = new Rectangle(clientRect.X, clientRect.Y, clientRect.Width, clientRect.Height);

                if (_limitPrimary)
                {
                    var innerBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                    if (bounds.X < innerBounds.X)
                    {
                        bounds.Width -= (innerBounds.X - bounds.X);
                        bounds.X = innerBounds.X;
                    }

                    if (bounds.X + bounds.Width > innerBounds.X + innerBounds.Width)
                    {
                        bounds.Width = ((innerBounds.X + innerBounds.Width) - bounds.X);
                    }

                    if (bounds.Y < innerBounds.Y)
                    {
                        bounds.Height -= (innerBounds.Y - bounds.Y);
                        bounds.Y = innerBounds.Y;
                    }

                    if (bounds.Y + bounds.Height > innerBounds.Y + innerBounds.Height)
                    {
                        bounds.Height = ((innerBounds.Y + innerBounds.Height) - bounds.Y);
                    }
                }
                bounds.Inflate(PEN_WIDTH, PEN_WIDTH);

                if (this._frameBounds != bounds)
                {
                    this._frameBounds = bounds;
                    this.Invalidate();
                }
            }
            else
            {
                // Without a handle the current rectangle is inflated again, so each call grows it
                // by PEN_WIDTH on every side.
                bounds.Inflate(PEN_WIDTH, PEN_WIDTH);
                if (this._frameBounds != bounds)
                {
                    this._frameBounds = bounds;
                    this.Invalidate();
                }
            }
        }

        #region コンポーネント デザイナーで生成されたコード 

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            // Stops a pending delayed close, so its Tick cannot call Close during or after
            // disposal.
            if (this._delayTimer != null)
                this._delayTimer.Stop();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);

        }

        /// <summary>
        /// TransparencyKey equals BackColor, so every unpainted pixel is transparent. The zero
        /// ClientSize is replaced by the screen bounds in OnLoad.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrameForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrameForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FrameForm";
            this.TransparencyKey = System.Drawing.SystemColors.Control;
            this.FormClosing += FrameForm_FormClosing;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
