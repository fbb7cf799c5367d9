/*
 * Code-behind of the settings dialog. It keeps every tab's content hidden at construction, steps
 * the view model through every tab index on load, and then, on a later dispatcher turn, restores
 * the initial tab and reveals the contents. It hooks the window procedure so that device-change
 * messages re-evaluate which tabs and options fit the connected pen and touch hardware. It
 * rescales through DialogScale when the display size changes. State shared with the XAML lives in
 * the DataContext, which must be a SettingDialogViewModel before OnLoaded and WndProc run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Service;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// SettingDialog.xaml の相互作用ロジック
    /// </summary>
    partial class SettingDialog : ViewDialogBase
    {
        /// <summary>
        /// 設定画面のラッパー
        /// </summary>
        public SettingDialog()
        {
            this.InitializeComponent();

            AutoMovableBounds = true;
            // Contents stay hidden until the deferred action in OnLoaded shows them; every item
            // must be a TabItem whose Content is a UIElement, or construction throws.
            foreach (var item in TabCtrl.Items)
            {
                TabItem tabitem = item as TabItem;
                ((UIElement)tabitem.Content).Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// 画面表示時の処理
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Runs once the window handle exists, the earliest point at which a window-procedure
            // hook can attach to it.
            HookWndProc(true);
        }

        /// <summary>
        /// 画面表示時の処理
        /// </summary>
        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // SysMenu の項目を削除する
            IntPtr hMenu = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
            // Deleted by command ID, so each item is found wherever it sits in the menu; an item
            // already absent only makes that call return failure.
            PInvokeUtil.DeleteMenu(hMenu, PInvokeUtil.SC_MINIMIZE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hMenu, PInvokeUtil.SC_MAXIMIZE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hMenu, PInvokeUtil.SC_RESTORE, PInvokeUtil.MF_BYCOMMAND);
            PInvokeUtil.DeleteMenu(hMenu, PInvokeUtil.SC_SIZE, PInvokeUtil.MF_BYCOMMAND);
            EnableToggleTouchEffect(false);
            //  [V4.2.0.0] Terminal Service切断の致命的エラー(外部のC# Exeから稼動した場合のみ) 回避対応 Win2008->GDI使用
            try
            {
                // With desktop composition off, this window switches to software-only rendering;
                // if the query throws, the render mode is left unchanged.
                bool bIsComposition = PInvokeUtil.DwmIsCompositionEnabled();
                if (bIsComposition == false)
                {
                    base.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
            }
            catch (Exception)
            {
                ;
            }

            // Hard cast: a DataContext of any other type throws here.
            var viewModel = (SettingDialogViewModel)DataContext;

            // Dataロードの時にタブコントロールでBindingとViewとで遅延が発生して、
            // データの保持ずれのが発生する為、すべてのIndex profileの情報を載せるための対策
            for (int i = 0; i < TabCtrl.Items.Count; i++)
            {
                // Selecting 0 through Count-1 makes each tab current once; after the loop the
                // selection rests on the last tab until the deferred action resets it.
                viewModel.SelectedTabIndex = i;
            }

            // Queued on the dispatcher, so it runs after this handler returns and after work
            // queued ahead of it, rather than inside the selection loop above.
            Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        viewModel.SelectedTabIndex = viewModel.InitialSelectedTabIndex;

                        // Dataロードの時にタブコントロールでBindingとViewとで遅延が発生して、
                        // データの保持ずれのが発生する為、すべてのコンテンツを表示する
                        foreach (var item in TabCtrl.Items)
                        {
                            TabItem tabitem = item as TabItem;
                            ((UIElement)tabitem.Content).Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                )
            );
        }

        protected override void OnDisplayChange(System.Drawing.Size newSize, int bpp)
        {
            // The new resolution arrives in device pixels and is passed straight to ChangeSize,
            // which compares it with the DPI-scaled dialog size.
            this.ChangeSize(new Size(newSize.Width, newSize.Height));

            base.OnDisplayChange(newSize, bpp);
        }

        /// <summary>
        /// Static, so one value is shared by every SettingDialog instance and kept between
        /// openings; null means no stored position.
        /// </summary>
        private static Nullable<Point> displayPosition = null;
        /// <summary>
        /// 起動時に設定ダイアログを表示しておく位置
        /// </summary>
        public static Nullable<Point> DisplayPosition
        {
            get { return displayPosition; }
            set { displayPosition = value; }
        }

        /// <summary>
        /// The default of 1.2 is the same value ChangeSize restores when the dialog fits on screen.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DialogScaleProperty =
                    System.Windows.DependencyProperty.Register(
                    "DialogScale",
                    typeof(double),
                    typeof(SettingDialog),
                    new System.Windows.UIPropertyMetadata(1.2));
        /// <summary>
        /// フォントサイズ
        /// </summary>
        public double DialogScale
        {
            get { return (double)base.GetValue(DialogScaleProperty); }
            set { base.SetValue(DialogScaleProperty, value); }
        }

        public void ChangeSize(Size screenSize)
        {
            try
            {
                double scaleX, scaleY;
                WpfApplicationFramework.View.Utility.DPIUtil.GetDPIScale(out scaleX, out scaleY);
                // Converts the dialog's size from device-independent units to pixels for
                // comparison with the screen; e.g. 700 units high at scale 1.25 gives 875 pixels.
                Size ActualSize = new Size(this.ActualWidth * scaleX, this.ActualHeight * scaleY);
                if (ActualSize.Height > screenSize.Height)
                {
                    // Shrink factor with a 20-pixel margin: a 1000-pixel-high dialog on an
                    // 800-pixel screen at scale 1.0 gives 800 / 1020 ≈ 0.784, which is then
                    // divided by scaleX.
                    double height = (double)screenSize.Height / (ActualSize.Height + 20);
                    height /= scaleX;
                    this.DialogScale = height;
                }
                else
                {
                    // When the dialog fits, the scale goes back to 1.2 even if it had been reduced
                    // before.
                    this.DialogScale = 1.2;
                }
            }
            catch (Exception)
            {
                // Any failure, such as in the DPI lookup, leaves DialogScale as it was.
                ;
            }
        }

        /// <summary>
        /// Only DBT_DEVNODES_CHANGED refreshes the device-dependent state; other device-change
        /// codes do nothing. For every WM_DEVICECHANGE the method returns zero without calling the
        /// base or setting handled, and all other messages go to the base procedure.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_DEVICECHANGE
            if (msg == 0x0219)
            {
                // DBT_DEVNODES_CHANGED
                if (wParam.ToInt32() == 0x0007)
                {
                    // 接続状態を更新する

                    var viewModel = (SettingDialogViewModel)DataContext;

                    /*
                     タッチデバイスが複数接続されている場合があるので、
                     各タッチデバイスの接続を確認しながら、
                     非接続の場合はチェックボックスを非アクティブにする
                    */

                    //ミナト LC300対応
                    if (SettingModel.CheckMinatoTouchFrame())
                    {
                        // When SettingModel's touch-frame check returns true, the menu-tab
                        // auto-hide option is made unavailable.
                        viewModel.IsMenuTabAutoHideEnabled2 = false;
                    }
                    else
                    {
                        // The checkbox value is reloaded from the saved user properties only when
                        // the option goes from unavailable to available, so repeated notifications
                        // don't overwrite a value changed meanwhile.
                        if (!viewModel.IsMenuTabAutoHideEnabled2)
                        {
                            //IsMenuTabAutoHideEnabled の最新状態に更新する
                            viewModel.IsMenuTabAutoHideEnabled =
                            SettingModel.UserProperties.General.IsMenuTabAutoHideEnabled;
                        }
                        viewModel.IsMenuTabAutoHideEnabled2 = true;
                    }

                    //ペンボタンタブの表示可否
                    if ((PenTouchMonitorUtil.IsLFBDeviceConnected() || PenTouchMonitorUtil.IsProjectorDeviceConnected()))
                    {
                        viewModel.IsHidePenTab = true;
                    }
                    else
                    {
                        viewModel.IsHidePenTab = false;
                    }

                    // CUDマークの表示可否
                    if (PenTouchMonitorUtil.IsCUDDeviceConnected())
                    {
                        viewModel.IsHideCudMark = true;
                    }
                    else
                    {
                        viewModel.IsHideCudMark = false;
                    }

                    // ジェスチャータブの表示可否
                    if (!Environment.OSVersion.IsWindows7orLater() ||     // Windows7より前なら、タブ非表示
                        (!PenTouchMonitorUtil.IsTouchFrameDeviceConnected() &&                      // タッチデバイスが全て未接続 or
                        !PenTouchMonitorUtil.IsLFBDeviceConnected() &&
                        !PenTouchMonitorUtil.IsProjectorDeviceConnected()))
                    {
                        // Hidden before Windows 7, or when no touch frame, LFB or projector device
                        // is connected.
                        viewModel.IsHideGestureTab = true;
                    }
                    else
                    {
                        viewModel.IsHideGestureTab = false;
                    }

                    // Moves the selection off tabs that just became hidden; the checks run in
                    // order, so with both tabs hidden and index 0 selected, the first gives 1 and
                    // the second gives 2.
                    if (viewModel.IsHidePenTab && viewModel.SelectedTabIndex == 0)
                    {
                        // ペンタブが隠されていて、このタブが開かれている場合、ジェスチャータブへ変更する
                        viewModel.SelectedTabIndex = 1;
                    }
                    if (viewModel.IsHideGestureTab && viewModel.SelectedTabIndex == 1)
                    {
                        // ジェスチャーが隠されていて、このタブが開かれている場合、
                        // ペンタブが表示されていればペンタブへ、
                        // ペンタブが隠されていれば3番目のタブへ変更する
                        viewModel.SelectedTabIndex = viewModel.IsHidePenTab ? 2 : 0;
                    }

                    // ジェスチャのタッチデバイス用チェック復帰
                    viewModel.UpdateCanUseGestureProperty();

                    // 左クリック用パームのデバイスチェック復帰
                    viewModel.UpdateCanUsePalmEraserProperty();
                }
            }
            else
            {
                // 今のところ、特に処理はされていない。画面の下位互換性確保のためコピーしています。
                return base.WndProc(hWnd, msg, wParam, lParam, ref handled);
            }

            // Device-change messages end here with a zero result.
            return IntPtr.Zero;
        }
    }
}
