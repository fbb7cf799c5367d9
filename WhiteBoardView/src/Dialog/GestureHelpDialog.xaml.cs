/*
 * Runs the gesture help window. It takes the main window's view model as its data context and
 * hooks the window procedure once the native handle exists. While loaded, it listens to the
 * pen/touch monitor so that pen positions over its close button drive that button's mouse-over
 * state. On each touch move it first clears highlights on the owning MainWindow and its
 * sub-dialogs, then hit-tests its own button. When its size changes it moves to the shared
 * DisplayPosition, clamped inside the primary screen minus any visible side menus.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using WpfApplicationFramework;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Utility;
using WhiteBoard.Model.Service.Input;
using System.Windows.Interop;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// GestureHelpDialog.xaml の相互作用ロジック
    /// </summary>
    internal partial class GestureHelpDialog : ViewDialogBase
    {
        /// <summary>
        /// The parameterless form passes a null view model, so the dialog starts with no data
        /// context.
        /// </summary>
        public GestureHelpDialog()
            : this(null)
        {
        }

        public GestureHelpDialog(MainWindowViewModel vm)
        {
            // The data context is set before InitializeComponent, so bindings in the markup see
            // the view model as soon as it loads.
            this.DataContext = vm;
        
            this.AutoMovableBounds = true;
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook goes here rather than in the constructor because the native window handle
            // only exists from SourceInitialized on.
            this.HookWndProc(true);
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            this.EnableToggleTouchEffect(false);

            // If the composition query throws, the exception is dropped and the render mode stays
            // as it was; when composition is reported off, rendering falls back to software.
            try
            {
                if (!WhiteBoard.Model.Utility.PInvokeUtil.DwmIsCompositionEnabled())
                {
                    this.RenderMode = RenderMode.SoftwareOnly;
                }
            }
            catch (Exception)
            {
            }

            //ボタンマウスオーバー関連
            var service = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            // Subscribed on load and removed on unload, so the dialog stops reacting to pens once
            // it leaves the visual tree.
            service.TouchMove += new PenTouchEventHandler(this.PenTouchMonitor_TouchMove);
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            //ボタンマウスオーバー関連
            var service = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            // A newly created delegate still removes the earlier one, because delegate equality
            // compares target and method.
            service.TouchMove -= new PenTouchEventHandler(this.PenTouchMonitor_TouchMove);
        
            base.OnUnloaded(sender, e);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog also closes it.
            DialogResult = true;
        }

        private void GestureHelpDialog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var dialog = sender as GestureHelpDialog;
            if (dialog == null) return;

            // Positioning only runs when a caller has set the static DisplayPosition; otherwise
            // the dialog keeps the place WPF gave it.
            if (DisplayPosition != null)
            {
                var screen = System.Windows.Forms.Screen.PrimaryScreen;
                var bounds = screen.Bounds;
                var posOrg = DisplayPosition.Value;
                var clearance = 20;

                // The position and the primary-screen bounds are divided by the scale factors so
                // they share the units of Left and Top; at a scale of 1.5, a pixel X of 2700
                // becomes 1800.
                double hr, vr;
                DPIUtil.GetDPIScale(out hr, out vr);
                posOrg.X = posOrg.X / hr;
                posOrg.Y = posOrg.Y / vr;
                bounds.X = (int)(bounds.X / hr);
                bounds.Y = (int)(bounds.Y / vr);
                bounds.Width = (int)(bounds.Width / hr);
                bounds.Height = (int)(bounds.Height / vr);

                //dialogがメニューにかぶらないようにする
                var menu = dialog.Owner as MainWindow;
                if (menu != null)
                {
                    if (menu._menuL.IsVisible)
                    {
                        var bb = VisualTreeHelper.GetDescendantBounds(menu._menuL);
                        bb = menu._menuL.TransformToAncestor(menu).TransformBounds(bb);
                        // The usable area's left edge is set to the left menu's width and the
                        // width shrinks by the same amount; with an 80-wide menu on a 1920 screen,
                        // X becomes 80 and Width 1840.
                        bounds.X = (int)bb.Width;
                        bounds.Width -= (int)bb.Width;
                    }
                    if (menu._menuR.IsVisible)
                    {
                        var bb = VisualTreeHelper.GetDescendantBounds(menu._menuR);
                        bb = menu._menuR.TransformToAncestor(menu).TransformBounds(bb);
                        bounds.Width -= (int)bb.Width;
                    }
                    if (menu._menuDesktop.IsVisible)
                    {
                        var bb = VisualTreeHelper.GetDescendantBounds(menu._menuDesktop);
                        bb = menu._menuDesktop.TransformToAncestor(menu).TransformBounds(bb);
                        // A desktop menu on the left also pushes the left edge out by the
                        // clearance, while one on the right only shortens the width.
                        if (menu._menuDesktop.MenuPosition == Model.Settings.DrawingMenuPosition.Left)
                        {
                            bounds.X = (int)bb.Width + clearance;
                            bounds.Width -= (int)bb.Width;
                        }
                        else
                        {
                            bounds.Width -= (int)bb.Width;
                        }
                    }
                }

                // Keeps the dialog inside the bounds with clearance at the right and bottom:
                // posOrg.X 1800, Right 1920 and a width of 400 give min(1800, 1920 - 20 - 400) =
                // 1500. Min is applied last, so if the dialog is wider than the area, the
                // right-side limit wins over the left edge.
                dialog.Left = Math.Min(Math.Max(posOrg.X, bounds.X), bounds.Right - clearance - dialog.ActualWidth);
                dialog.Top = Math.Min(Math.Max(posOrg.Y, bounds.Y), bounds.Bottom - clearance - dialog.ActualHeight);
            }
        }

        #region ボタンマウスオーバー関連

        private void PenTouchMonitor_TouchMove(object sender, PenTouchEventArgs e)
        {
            // Monitor events may arrive off the UI thread, so the handler runs directly on the
            // dispatcher thread and otherwise marshals synchronously with Invoke; exceptions are
            // swallowed on both paths and never reach the monitor.
            if (Dispatcher.CheckAccess())
            {
                try
                {
                    this.OnTouchMove(sender, e);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(
                () =>
                {
                    try
                    {
                        this.OnTouchMove(sender, e);
                    }
                    catch (Exception)
                    {
                    }
                }));
            }
        }

        private void OnTouchMove(object sender, PenTouchEventArgs e)
        {
            //MainWindowのButton初期化
            var mw = this.Owner as MainWindow;
            if (mw != null)
            {
                // Highlights on the main window and on each of its sub-dialogs that is not null
                // are cleared on every move, before this dialog's own button is tested.
                mw.ClearMouseOver();
                if (mw.CaptureDialog != null)
                {
                    mw.CaptureDialog.ClearButtonHilight();
                }
                if (mw.RecorderDialog != null)
                { 
                    mw.RecorderDialog.ClearButtonHilight();
                }
                if (mw.EducationToolsDialog != null)
                {
                    mw.EducationToolsDialog.ClearButtonHilight();
                }
            }

            var buttons = new [] 
            {
                this.CloseButton,
            };

            foreach (var button in buttons)
            {
                var rect = button.GetRectOnScreen();

                // Both sides of the test are screen positions. A hit on an enabled button records
                // the pen ID; anything else removes it, so a pen leaving the button, or a button
                // turning disabled, drops that pen's hover state.
                if (rect.Contains(e.Location.ToWindowsPoint()) && button.IsEnabled)
                {
                    button.AddMouseOverPenId(e.PenID);
                }
                else
                {
                    button.RemoveMouseOverPenId(e.PenID);
                }
            }
        }

        #endregion

        /// <summary>
        /// Static, so one position is shared by every instance; null skips positioning in the size
        /// handler.
        /// </summary>
        public static Point? DisplayPosition { get; set; }
    }
}
