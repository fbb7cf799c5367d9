/*
 * Shows help popups for the hyperlinks in the pen settings panel after a 300 ms delay. A
 * mouse-enter or click on a hyperlink hands the hyperlink's parent element to ShowTooltip, which
 * restarts one shared DispatcherTimer with that element stored in its Tag. Leaving the link stops
 * the timer and closes the popup. When the timer ticks, ShowTooltipTick builds one shared Popup if
 * none exists and matches the element's name to a help panel: pen help shows below, pairing help
 * shows above. It then points the popup at the element and opens it, fading in only when UI
 * animation is turned on in the user settings.
 */
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Threading;
using WhiteBoard.Model.Settings;
using System.Windows.Controls;
using System.Windows;
using Primitives = System.Windows.Controls.Primitives;

namespace WhiteBoard.View.Dialog.Setting
{
    /// <summary>
    /// PenSettingPanel.xaml の相互作用ロジック
    /// </summary>
    partial class PenSettingPanel : UserControl
    {
        #region 初期化処理

        public PenSettingPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region ツールチップ関連

        /// <summary>
        /// One popup serves every link; it is created on the first tick, and its Child is swapped
        /// between the pen and pairing help panels.
        /// </summary>
        private Primitives.Popup _toolTip = null;
        /// <summary>
        /// One delay timer, created on the first ShowTooltip call; its Tag holds the element whose
        /// help should open when it ticks.
        /// </summary>
        private DispatcherTimer _timer = null;


        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // A Hyperlink is not a FrameworkElement, so its Parent is used as the popup target and
            // name source; a parent that is not a FrameworkElement arrives as null and the tick
            // then shows nothing.
            var hyperlink = sender as Hyperlink;
            if (hyperlink != null)
                ShowTooltip(hyperlink.Parent as FrameworkElement);
        }
        private void Hyperlink_MouseEnter(object sender, MouseEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            if (hyperlink != null)
                ShowTooltip(hyperlink.Parent as FrameworkElement);
        }
        private void Hyperlink_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseTooltip();
        }
        private void ShowTooltip(FrameworkElement element)
        {
            // Stopping and then starting restarts the full 300 ms wait, so sweeping across several
            // links shows help only for the last one.
            if (_timer != null)
                _timer.Stop();
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Interval = System.TimeSpan.FromMilliseconds(300);
                _timer.Tick += new System.EventHandler(ShowTooltipTick);
            }
            _timer.Tag = element;
            _timer.Start();
        }

        private void CloseTooltip()
        {
            if (_timer != null)
                _timer.Stop();

            if (_toolTip != null)
            {
                // Animation is cleared before closing, so the popup vanishes at once even if it
                // was opened with a fade.
                _toolTip.PopupAnimation = Primitives.PopupAnimation.None;
                _toolTip.IsOpen = false;
            }
        }

        private void ShowTooltipTick(object sender, System.EventArgs e)
        {
            try
            {
                var timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    // The timer is stopped first, so one hover opens the popup once rather than
                    // every 300 ms.
                    timer.Stop();
                    var element = timer.Tag as FrameworkElement;
                    // An element without a name cannot be matched to a help panel, so nothing is
                    // shown.
                    if (element == null || string.IsNullOrEmpty(element.Name))
                        return;

                    if (_toolTip == null)
                    {
                        _toolTip = new Primitives.Popup() { Placement = Primitives.PlacementMode.Bottom, AllowsTransparency = true, };
                        _toolTip.LostFocus += (s, e2) =>
                        {
                            CloseTooltip();
                        };
                    }

                    // The comparison ignores case, and both pen links share one pen help panel;
                    // the panel's Name records which link it was last opened for.
                    if (string.Compare(element.Name, _PB1Link.Name, true) == 0 || string.Compare(element.Name, _PB2Link.Name, true) == 0)
                    {
                        var help = _toolTip.Child as PenHelpPanel;
                        // The Child is a new pen help panel, placed below the target, when it is
                        // empty or currently holds the pairing panel.
                        if (help == null)
                        {
                            _toolTip.Child = new PenHelpPanel();
                            _toolTip.Placement = Primitives.PlacementMode.Bottom;
                            _toolTip.AllowsTransparency = true;
                            help = _toolTip.Child as PenHelpPanel;
                        }
                        if (help != null)
                        {
                            // When the same link's help is already open, it is left alone, so
                            // there is no close-and-reopen flicker.
                            if (string.Compare(help.Name, element.Name, true) == 0 && _toolTip.IsOpen == true)
                                return;
                            // The popup is closed before it is retargeted, so it reopens at the
                            // new element.
                            CloseTooltip();
                            _toolTip.PlacementTarget = element;
                            help.Name = element.Name;
                        }
                    }
                    else if (string.Compare(element.Name, _PairingLink.Name, true) == 0)
                    {
                        var help = _toolTip.Child as ParingHelpPanel;
                        if (help == null)
                        {
                            _toolTip.Child = new ParingHelpPanel();
                            // Pairing help opens above its link rather than below.
                            _toolTip.Placement = Primitives.PlacementMode.Top;
                            _toolTip.AllowsTransparency = true;
                            help = _toolTip.Child as ParingHelpPanel;
                        }
                        if (help != null)
                        {
                            if (string.Compare(help.Name, element.Name, true) == 0 && _toolTip.IsOpen == true)
                                return;
                            CloseTooltip();
                            _toolTip.PlacementTarget = element;
                            help.Name = element.Name;
                        }
                    }

                    // The animation is read from the current user setting on every open, so a
                    // changed setting applies the next time help appears.
                    if (SettingModel.UserProperties.General.IsUIAnimationEnabled)
                        _toolTip.PopupAnimation = Primitives.PopupAnimation.Fade;
                    else
                        _toolTip.PopupAnimation = Primitives.PopupAnimation.None;

                    try
                    {
                        // Failures while opening are swallowed here, and the outer catch swallows
                        // the rest, so nothing escapes the timer tick.
                        _toolTip.IsOpen = true;
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
            catch
            {
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        #endregion
    }
}
