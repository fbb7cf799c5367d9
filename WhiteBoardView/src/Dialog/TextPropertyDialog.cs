/*
 * Code-behind for a text-property window that floats beside the owner MainWindow's _textBox during
 * text editing and keeps returning keyboard focus to that text box. OnSourceInitialized places the
 * window near TextBounds in DPI-scaled units and clamps it to the primary screen. OnLoaded trims
 * the system menu and starts the focus and taskbar-activation timers. OnUnloaded and OnClosed end
 * the edit and undo the owner's Topmost and Activated changes. UpdateTextBox, reached through
 * TextBoxUpdateAction, applies font settings directly to the owner's text box.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using WpfApplicationFramework.View.Utility;
using WpfApplicationFramework;
using System.Windows.Threading;
using System.Threading;
using WhiteBoard.View;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// TextPropertyDialog.xaml の相互作用ロジック
    /// </summary>
    internal partial class TextPropertyDialog : ViewWindowBase
    {
        #region Members

        /// <summary>
        /// Static flag shared by every instance: OnLoaded sets it at its end and OnUnloaded clears
        /// it.
        /// </summary>
        private static bool _isExecuted;

        #endregion

        #region Constructor

        public TextPropertyDialog(MainWindow window)
        {
            // When the flag is set, the constructor only clears it and returns before setting
            // Owner or calling InitializeComponent, so that instance has no owner and no loaded
            // content.
            if (_isExecuted)
            {
                _isExecuted = false;
                return;
            }

            this.Owner = window;
            this.InitializeComponent();
            this.AutoMovableBounds = true;

            // Checked once at construction, so a language list that fills later does not re-enable
            // the button.
            if (SettingModel.AppProperties.CharRecognition.LanguageList.Length == 0)
            {
                SoftwareKeyboardButton.IsEnabled = false;
            }
        }

        #endregion

        #region Overridden

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            this.HookWndProc(true);

            if (this.TextBounds == null)
                return;

            var screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            var textBounds = this.TextBounds.Value;

            // PixelDensityを反映させる
            Double pixelDensityX;
            Double pixelDensityY;
            // Screen and text bounds are both divided by the DPI scale; for example, at a scale of
            // 1.5 a 2880-wide screen becomes 1920 wide.
            DPIUtil.GetDPIScale(out pixelDensityX, out pixelDensityY);

            screen.X = (int)(screen.X / pixelDensityX);
            screen.Y = (int)(screen.Y / pixelDensityY);
            screen.Width = (int)(screen.Width / pixelDensityX);
            screen.Height = (int)(screen.Height / pixelDensityY);

            textBounds.X /= pixelDensityX;
            textBounds.Y /= pixelDensityY;
            textBounds.Width /= pixelDensityX;
            textBounds.Height /= pixelDensityY;

            // Left-aligns with the text when the whole window fits. Otherwise the window is pushed
            // against the right edge; for example, text at X 1800 with a 300-wide window on a
            // 1920-wide screen gives Left 1620.
            if (textBounds.X + this.ActualWidth < screen.Width)
            {
                this.Left = textBounds.X;
            }
            else
            {
                this.Left = screen.Width - this.ActualWidth;
            }
            
            // Prefers a spot 10 units above the text. For example, text at Y 50 with a 200-high
            // window needs 210 units, so placement falls through to the other branches.
            if (textBounds.Y - (this.ActualHeight + 10) >= 0)
            {
                this.Top = textBounds.Y - (this.ActualHeight + 10);
            }
            else
            {
                // FontHeight is scaled like the bounds and serves as the text height when the
                // window goes below the text.
                var textHeight = this.FontHeight / pixelDensityY;
                if (!OperatingSystemExtensions.IsWindows10orLater(Environment.OSVersion))
                {
                    this.Top = textBounds.Y + (textHeight);
                }
                else
                {
                    // On Windows 10 or later, the next choice is 5 units left of the text,
                    // top-aligned with it.
                    if (textBounds.X - (this.ActualWidth + 5) >= 0)
                    {
                        this.Left = textBounds.X - (this.ActualWidth + 5);
                        this.Top = textBounds.Y;
                    }
                    else
                    {

                        var parent = this.Owner as MainWindow;
                        if (parent != null)
                        {

                            // Keeps the scaled text position but takes its size from the owner's
                            // _textBox ActualWidth and ActualHeight, which are not divided by the
                            // scale.
                            var parentBounds = textBounds;
                            parentBounds.Width = parent._textBox.ActualWidth;
                            parentBounds.Height = parent._textBox.ActualHeight;

                            // The window goes below the text box only if that height, the text
                            // height, the 5-unit gap and the window height together stay under the
                            // screen bottom; otherwise it moves to the top-right corner.
                            if (parentBounds.Height + textBounds.Height + 5 + this.ActualHeight < screen.Bottom)
                            {
                                this.Top = parentBounds.Top + parentBounds.Height + textHeight + 5;
                            }
                            else
                            {
                                this.Left = screen.Width - this.ActualWidth;
                                this.Top = 0;
                            }
                        }
                    }
                }
            }

            // The final clamp runs after every branch. Min is applied last, so a window wider than
            // the screen ends with a negative Left.
            this.Left = Math.Min(Math.Max(this.Left, 0), screen.Right - this.ActualWidth);
            this.Top = Math.Min(Math.Max(this.Top, 0), screen.Bottom - this.ActualHeight);
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // Removes four entries from the window's system menu by their command values.
            var systemMenuHandle = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            PInvokeUtil.DeleteMenu(systemMenuHandle, 0xF020, 0x00000000);
            PInvokeUtil.DeleteMenu(systemMenuHandle, 0xF030, 0x00000000);
            PInvokeUtil.DeleteMenu(systemMenuHandle, 0xF120, 0x00000000);
            PInvokeUtil.DeleteMenu(systemMenuHandle, 0xF000, 0x00000000);

            this.Topmost = true;

            this.EnableToggleTouchEffect(false);

            //リモートデスクトップの場合に描画がおかしくなるバグ対策
            if (!PInvokeUtil.DwmIsCompositionEnabled())
            {
                this.RenderMode = RenderMode.SoftwareOnly;
            }

            // On Windows 8 or later, the three style toggle buttons take the ToggleButtonStyle
            // resource; FindResource throws if that resource is missing.
            if (OperatingSystemExtensions.IsWindows8orLater(Environment.OSVersion))
            {
                BoldButton.Style = FindResource("ToggleButtonStyle") as Style;
                ItalicButton.Style = FindResource("ToggleButtonStyle") as Style;
                UnderLineButton.Style = FindResource("ToggleButtonStyle") as Style;
            }
            if (!OperatingSystemExtensions.IsWindows10orLater(Environment.OSVersion))
            {
                // This DispatcherTimer constructor starts the timer at once. With a zero interval,
                // the callback runs at Background priority to reactivate the owner and focus its
                // _textBox, and it stops itself only once it finds an owner.
                DispatcherTimer timer = new DispatcherTimer(TimeSpan.FromMilliseconds(0), DispatcherPriority.Background, delegate(object tSender, EventArgs tE)
                {
                    MainWindow parent = this.Owner as MainWindow;
                    if (parent != null)
                    {
                        DispatcherTimer _sender = tSender as DispatcherTimer;

                        parent.Activate();

                        parent._textBox.Focus();
                        _sender.Stop();
                    }
                }, this.Dispatcher);
                
            }
            else
            {
                var parent = this.Owner as MainWindow;
                if (parent != null)
                {
                    // While the dialog is open on Windows 10 or later, neither window stays
                    // topmost; OnClosed sets the owner back to Topmost.
                    this.Topmost = false;
                    parent.Topmost = false;

                    // Half a second after loading, this activates the window with class
                    // Shell_TrayWnd and then stops, so it fires once.
                    DispatcherTimer timer = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Background, delegate(object tSender, EventArgs tE)
                    {
                        DispatcherTimer _sender = tSender as DispatcherTimer;

                        IntPtr taskbar = PInvokeUtil.FindWindow("Shell_TrayWnd", "");
                        if (taskbar != IntPtr.Zero)
                        {
                            PInvokeUtil.SetForegroundWindow(taskbar);
                            PInvokeUtil.SetActiveWindow(taskbar);
                        }
                        _sender.Stop();
                    }, this.Dispatcher);

                    // Each later activation of the owner queues a refocus of its text box.
                    parent.Activated += this.MainWindowActivated;
                }
            }
            _isExecuted = true;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The finally block resets Topmost and the static flag even if EndTextEdit throws.
            try
            {
                var parent = this.Owner as MainWindow;
                if (parent != null)
                {
                    parent.EndTextEdit();
                }
            }
            finally
            {
                this.Topmost = false;
                _isExecuted = false;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            var parent = this.Owner as MainWindow;
            if (parent != null)
            {
                parent.Topmost = true;
                // Removes the handler added in OnLoaded; without this, the owner's Activated event
                // would keep calling into a closed dialog.
                parent.Activated -= this.MainWindowActivated;
            }
            base.OnClosed(e);
        }

        private void MainWindowActivated(object sender, EventArgs e)
        {
            // Invoke runs the lambda synchronously on the dialog's dispatcher. The zero-interval
            // timer it starts defers activation and focus to Background priority work.
            this.Dispatcher.Invoke(new Action(() =>
            {
                var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(0), DispatcherPriority.Background, delegate(object tSender, EventArgs tE)
                {
                    MainWindow parent = this.Owner as MainWindow;
                    DispatcherTimer _sender = tSender as DispatcherTimer;

                    if (parent != null)
                    {
                        parent.Activate();
                        parent._textBox.Focus();
                        _sender.Stop();
                    }
                }, this.Dispatcher);
            }));
        }

        // Windows10でWindow矩形外でバーチャルキーボードを閉じるとスタートボタンがクリックされたような状態になる
        // (下からWMDPICHANGEDメッセージが飛んでくる?)
        protected override IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Each of the two listed messages starts a one-shot 200 ms timer that brings the
            // Shell_TrayWnd window forward. The message still goes to the base handler in every
            // case, and handled is never set here.
            if(OperatingSystemExtensions.IsWindows10orLater(Environment.OSVersion))
            {
                switch (msg)
                {
                    // WM_DPICHANGED
                    // WM_NCMOUSEMOVE
                    case 0x02E0:
                    case 0x0A0:
                        var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Background, delegate(object tSender, EventArgs tE)
                        {
                            DispatcherTimer _sender = tSender as DispatcherTimer;

                            IntPtr taskbar = PInvokeUtil.FindWindow("Shell_TrayWnd", "");
                            if (taskbar != IntPtr.Zero)
                            {
                                PInvokeUtil.SetForegroundWindow(taskbar);
                                PInvokeUtil.SetActiveWindow(taskbar);
                            }
                            _sender.Stop();
                        },this.Dispatcher);
                    
                        break;
                    default:
                        break;
                }
            }
            return base.WndProc(hWnd, msg, wParam, lParam, ref handled);
        }

        #endregion

        #region Event Handler

        private void ShowSoftwareKeyboardButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var parent = this.Owner as MainWindow;
                if (parent != null)
                {
                    // After ShowTabTips and Activate, the loop polls IsActive up to 10 times at
                    // 100 ms, blocking the UI thread for up to about one second. It then focuses
                    // the text box whether or not the owner became active.
                    parent.ShowTabTips();
                    parent.Activate();
                    // InputFocusの完了を待つ
                    // 待たないと、フォントリストの表示などが失敗することがある。
                    for (int i = 0; i < 10; i++)
                    {
                        if (parent.IsActive)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    parent._textBox.Focus();
                }
            }
            catch (Exception)
            {
                // 意図的に何もしない
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only mouse-downs raised with the window itself as sender send focus back to the
                // owner's text box.
                if (sender == this)
                {
                    var parent = this.Owner as MainWindow;
                    if (parent != null)
                    {
                        parent.Activate();
                        parent._textBox.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Text rectangle before DPI division; when it is null, OnSourceInitialized skips
        /// positioning.
        /// </summary>
        public Rect? TextBounds { get; set; }

        public double FontHeight { get; set; }

        public PenID? PenID { get; set; }

        public bool IsAllowClose { get; set; }

        public bool IsCudEnabled { get; set; }

        /// <summary>
        /// Always the inverse of IsCudEnabled, with no setter of its own.
        /// </summary>
        public bool IsCudDisabled { get { return !this.IsCudEnabled; } }

        #endregion

        #region Public Methods

        public void UpdateTextBox(string fontFamilyName, double fontSize, System.Windows.Media.Color fontColor, bool isBold, bool isItalic, bool isUnderline)
        {
            var parent = this.Owner as MainWindow;
            if (parent != null)
            {
                // Each call replaces family, size, brush, weight and style outright. Underline is
                // applied by adding Underline to the existing TextDecorations, and removed by
                // clearing all decorations.
                parent._textBox.FontFamily = new System.Windows.Media.FontFamily(fontFamilyName);
                parent._textBox.FontSize = fontSize;
                parent._textBox.Foreground = new SolidColorBrush(fontColor);
                parent._textBox.FontWeight = isBold ? FontWeights.Bold : FontWeights.Normal;
                parent._textBox.FontStyle = isItalic ? FontStyles.Italic : FontStyles.Normal;
                if (isUnderline)
                {
                    parent._textBox.TextDecorations.Add(TextDecorations.Underline);
                }
                else
                {
                    parent._textBox.TextDecorations.Clear();
                }

                // Activation and focus return to the owner so typing continues in the text box
                // after a style change.
                parent.Activate();
                parent._textBox.Focus();
            }
        }

        #endregion
    }
}
