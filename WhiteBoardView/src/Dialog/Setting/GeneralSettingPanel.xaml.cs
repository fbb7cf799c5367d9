/*
 * Code-behind for the general settings tab. It grows the dialog's tab height, opens the background
 * colour dialog, and manages one delayed help popup for the hyperlinks. Hovering over or clicking
 * a link restarts a single 300 ms timer whose Tag holds the link's parent element. When the timer
 * fires, the popup is created on first use and its child is chosen by the element's name:
 * PenHelpPanel for the two pen links, ParingHelpPanel for the pairing link. Leaving a link stops
 * the timer and closes the popup. _timer and _toolTip are created lazily and reused.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WhiteBoard.Model.Settings;

namespace WhiteBoard.View.Dialog.Setting
{
    /// <summary>
    /// GeneralSettingPanel.xaml の相互作用ロジック
    /// </summary>
    partial class GeneralSettingPanel : UserControl
    {
        public GeneralSettingPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コントロールの幅・高さが変更された時の処理です。
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SettingDialogViewModel vm = this.DataContext as SettingDialogViewModel;
            if (vm != null)
            {
                // Only ever grows, so TabPanelHeight ends up as the tallest height seen and the
                // dialog does not shrink when tabs change.
                if (vm.TabPanelHeight < e.NewSize.Height)
                {
                    vm.TabPanelHeight = e.NewSize.Height;
                }
            }
        }

        /// <summary>
        /// 背景色ボタンがクリックされた時の処理です。選んだ色とテンプレートを設定画面に戻します。
        /// </summary>
        private void BgdColorButton_Click(object sender, RoutedEventArgs e)
        {
            SettingDialogViewModel vm = this.DataContext as SettingDialogViewModel;
            var dialog = new BgdColorSelectDialog(Window.GetWindow(this));
            // Passes the colour-universal-design setting so the dialog can adjust its palette.
            dialog.IsCudEnabled = SettingModel.UserProperties.Current.IsCudEnabled;
            // With no view model, the && short-circuits and the dialog is never shown.
            if (vm != null && dialog.ShowDialog() == true)
            {
                vm.MasterBackgroundColor = dialog.SelectedColor;
                vm.MasterBackgroundTemplateNumber = dialog.SelectedTemplateNumber;
            }
        }

        /// <summary>
        /// ハイパーリンクがクリックされた時の処理です。
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;

            if (link != null)
            {
                // The parent (the element containing the link) is passed on because its Name
                // decides which help panel appears.
                ShowTooltip(link.Parent as FrameworkElement);
            }
        }
        /// <summary>
        /// マウスがハイパーリンクに入った時の処理です。
        /// </summary>
        private void Hyperlink_MouseEnter(object sender, MouseEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                ShowTooltip(link.Parent as FrameworkElement);
            }
        }
        /// <summary>
        /// マウスがハイパーリンクから出た時の処理です。
        /// </summary>
        private void Hyperlink_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseTooltip();
        }

        /// <summary>
        /// ポップアップ表示
        /// </summary>
        /// <param name="element"></param>
        private void ShowTooltip(FrameworkElement element)
        {
            // Restarting the single timer means only the last hovered link within 300 ms gets its
            // popup.
            if (_timer != null)
                _timer.Stop();

            if (_timer == null)
            {
                DispatcherTimer newTimer = new DispatcherTimer();
                newTimer.Interval = TimeSpan.FromMilliseconds(300);
                newTimer.Tick += new EventHandler(ShowTooltipTick);
                _timer = newTimer;
            }

            // The Tag carries the target element to ShowTooltipTick.
            _timer.Tag = element;
            _timer.Start();
        }
        /// <summary>
        /// ポップアップクローズ
        /// </summary>
        private void CloseTooltip()
        {
            if (_timer != null)
                _timer.Stop();

            if (_toolTip != null)
            {
                // The animation is switched off first so the popup disappears at once instead of
                // fading out.
                _toolTip.PopupAnimation = PopupAnimation.None;
                _toolTip.IsOpen = false;
            }
        }
        private void ShowTooltipTick(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    // Stops the timer so each restart fires only once.
                    timer.Stop();
                    FrameworkElement targetElement = timer.Tag as FrameworkElement;
                    // Targets are identified by Name, so an unnamed element cannot be matched and
                    // is skipped.
                    if (targetElement == null || string.IsNullOrEmpty(targetElement.Name))
                        return;
                    if (_toolTip == null)
                    {
                        // Tooltip作成
                        _toolTip = new Popup() { Placement = PlacementMode.Bottom, AllowsTransparency = true };
                        // Closes the popup when it loses focus, the same way leaving the link
                        // does.
                        _toolTip.LostFocus += (s2, e2) =>
                        {
                            this.CloseTooltip();
                        };
                    }
                    if (string.Compare(targetElement.Name, this._PB1Link.Name, true) == 0
                        || string.Compare(targetElement.Name, this._PB2Link.Name, true) == 0)
                    {
                        PenHelpPanel help = _toolTip.Child as PenHelpPanel;
                        // Switching between the two help types replaces the child. The pen help
                        // opens below its link and the pairing help above.
                        if (help == null)
                        {
                            _toolTip.Child = new PenHelpPanel();
                            _toolTip.Placement = PlacementMode.Bottom;
                            _toolTip.AllowsTransparency = true;
                            help = _toolTip.Child as PenHelpPanel;
                        }
                        if (help != null)
                        {
                            // help.Name records which link the panel is showing; if that link's
                            // popup is already open, nothing changes.
                            if (string.Compare(help.Name, targetElement.Name, true) == 0 && _toolTip.IsOpen)
                            {
                                return;
                            }
                            // Closes the popup before retargeting so it reopens at the new link.
                            CloseTooltip();
                            _toolTip.PlacementTarget = targetElement;
                            help.Name = targetElement.Name;
                        }
                    }
                    else if (string.Compare(targetElement.Name, this._PairingLink.Name, true) == 0)
                    {
                        ParingHelpPanel help = _toolTip.Child as ParingHelpPanel;
                        if (help == null)
                        {
                            _toolTip.Child = new ParingHelpPanel();
                            _toolTip.Placement = PlacementMode.Top;
                            _toolTip.AllowsTransparency = true;
                            help = _toolTip.Child as ParingHelpPanel;
                        }
                        if (help != null)
                        {
                            if (string.Compare(help.Name, targetElement.Name, true) == 0 && _toolTip.IsOpen)
                            {
                                return;
                            }
                            CloseTooltip();
                            _toolTip.PlacementTarget = targetElement;
                            help.Name = targetElement.Name;
                        }
                    }

                    if (SettingModel.UserProperties.General.IsUIAnimationEnabled)
                    {
                        _toolTip.PopupAnimation = PopupAnimation.Fade;
                    }
                    else
                    {
                        _toolTip.PopupAnimation = PopupAnimation.None;
                    }
                    // Failures while opening the popup are swallowed and it simply stays closed.
                    try
                    {
                        _toolTip.IsOpen = true;
                    }
                    catch (Exception)
                    { }
                }
            }
            catch { }
        }
        private Popup _toolTip = null;
        private DispatcherTimer _timer = null;
    }
}
