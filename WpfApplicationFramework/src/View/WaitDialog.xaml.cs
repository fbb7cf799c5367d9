/*
 * Positions itself over its owner once loaded, removes the system menu from its native window, and
 * runs the supplied Execute action with ExecuteParameter on a new background thread. When the
 * action returns or throws, the worker goes back to the UI thread through the Dispatcher, sets
 * _allowClosing and closes the window. OnClosing cancels every close attempt until that flag is
 * set, so the window can only be dismissed by the action finishing. Execute, ExecuteParameter and
 * ThreadApartmentState are read once in OnLoaded, so they must be set before the window loads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Linq.Expressions;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// WaitDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class WaitDialog : ViewDialogBase
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(WaitDialog), new UIPropertyMetadata(null));
        /// <summary>
        /// The action is invoked on the worker thread, not the UI thread, and the window stays open
        /// until it returns or throws.
        /// </summary>
        public static readonly DependencyProperty ExecuteProperty = DependencyProperty.Register("Execute", typeof(Action<object>), typeof(WaitDialog), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ExecuteParameterProperty = DependencyProperty.Register("ExecuteParameter", typeof(object), typeof(WaitDialog), new UIPropertyMetadata(null));
        /// <summary>
        /// Takes precedence over PositionOffset and is used only when both its width and height are
        /// greater than zero.
        /// </summary>
        public static readonly DependencyProperty OwnerWindowBoundsProperty = DependencyProperty.Register("OwnerWindowBounds", typeof(Rect?), typeof(WaitDialog), new UIPropertyMetadata(null));
        public static readonly DependencyProperty PositionOffsetProperty = DependencyProperty.Register("PositionOffset", typeof(Vector?), typeof(WaitDialog), new UIPropertyMetadata(null));
        /// <summary>
        /// The default of Unknown is passed unchanged to SetApartmentState.
        /// </summary>
        public static readonly DependencyProperty ThreadApartmentStateProperty = DependencyProperty.Register("ThreadApartmentState", typeof(ApartmentState), typeof(WaitDialog), new UIPropertyMetadata(ApartmentState.Unknown));

        /// <summary>
        /// P/Invoke declarations used only to read and rewrite the window's style bits.
        /// </summary>
        private class Win32API
        {
            public const int GWL_STYLE = (-16);
            public const int WS_SYSMENU = 0x80000;
            [DllImport("user32.dll", SetLastError = true)]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
            [DllImport("user32.dll")]
            public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        }
        /// <summary>
        /// Close gate read by OnClosing; it is set to true only on the UI thread, immediately
        /// before the worker-triggered Close.
        /// </summary>
        bool _allowClosing;

        public WaitDialog(Window owner)
            : base(owner)
        {
            InitializeComponent();
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (OwnerWindowBounds != null && OwnerWindowBounds.Value.Width > 0 && OwnerWindowBounds.Value.Height > 0)
            {
                var bounds = OwnerWindowBounds.Value;
                WindowStartupLocation = WindowStartupLocation.Manual;
                // Max minus Min is the absolute size difference, so this centers the dialog in the
                // bounds. For example, a bounds width of 800 and a dialog width of 300 give X +
                // 250. A dialog wider than the bounds is still shifted right: 200 against 300
                // gives X + 50.
                Left = bounds.X + (Math.Max(bounds.Width, Width) - Math.Min(bounds.Width, Width)) / 2;
                Top = bounds.Y + (Math.Max(bounds.Height, Height) - Math.Min(bounds.Height, Height)) / 2;
            }
            else if (PositionOffset != null && WindowStartupLocation == WindowStartupLocation.CenterOwner && (Owner != null))
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                // Example: an owner at Left 100, 1000 wide, a dialog 400 wide and an offset X of 20
                // give Left = 100 + 300 + 20 = 420.
                Left = Owner.Left + (Owner.ActualWidth - ActualWidth) / 2 + PositionOffset.Value.X;
                Top = Owner.Top + (Owner.ActualHeight - ActualHeight) / 2 + PositionOffset.Value.Y;
            }

            IntPtr windowHandle = new WindowInteropHelper(this).Handle;

            // Remove the close box
            int nKeepStyle = Win32API.GetWindowLong(windowHandle, Win32API.GWL_STYLE);
            // Clearing WS_SYSMENU hides the caption buttons and the system menu. Alt+F4 still
            // raises Closing, which OnClosing cancels.
            Win32API.SetWindowLong(windowHandle, Win32API.GWL_STYLE, (nKeepStyle & ~Win32API.WS_SYSMENU));

            // The values are copied on the UI thread because a DependencyObject's GetValue cannot
            // be called from the worker thread.
            var execute = Execute;
            var executeParameter = ExecuteParameter;
            var thread = new Thread(new ThreadStart(() =>
            {
                if (execute != null)
                {
                    try
                    {
                        execute(executeParameter);
                    }
                    catch (Exception ex)
                    {
                        ExecuteException = ex;
                    }
                }
                // Invoke blocks the worker until the flag is set and Close has run on the UI
                // thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    _allowClosing = true;
                    this.Close();
                }));
            }));
            // Reset before the worker starts, so any close requested while the action runs is
            // cancelled.
            _allowClosing = false;
            // SetApartmentState must be called before Start.
            thread.SetApartmentState(ThreadApartmentState);
            thread.Start();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Applied after the base handlers run, so it replaces whatever Cancel value any
            // Closing handler chose.
            e.Cancel = !_allowClosing;
        }

        /// <summary>
        /// What the action threw, or null. WaitDialogAction throws it again once ShowDialog returns.
        /// </summary>
        public Exception ExecuteException { get; private set; }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Action<object> Execute
        {
            get { return (Action<object>)GetValue(ExecuteProperty); }
            set { SetValue(ExecuteProperty, value); }
        }

        public object ExecuteParameter
        {
            get { return GetValue(ExecuteParameterProperty); }
            set { SetValue(ExecuteParameterProperty, value); }
        }

        public Rect? OwnerWindowBounds
        {
            get { return (Rect?)GetValue(OwnerWindowBoundsProperty); }
            set { SetValue(OwnerWindowBoundsProperty, value); }
        }

        public Vector? PositionOffset
        {
            get { return (Vector?)GetValue(PositionOffsetProperty); }
            set { SetValue(PositionOffsetProperty, value); }
        }

        public ApartmentState ThreadApartmentState
        {
            get { return (ApartmentState)GetValue(ThreadApartmentStateProperty); }
            set { SetValue(ThreadApartmentStateProperty, value); }
        }
    }
}
