/*
 * Shows a help popup for the palm-eraser link after a 300 ms delay on hover or click, and hides it
 * when the pointer leaves. A single DispatcherTimer, restarted on each show request, carries the
 * target element in its Tag. Its tick lazily creates one reused Popup holding a
 * PalmEraserHelpPanel and opens it below the target. Leaving before the delay stops the timer, so
 * a brief pass shows nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using WhiteBoard.Model.Settings;

namespace WhiteBoard.View.Dialog.Setting
{
    /// <summary>
    ///     GestureSettingPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class GestureSettingPanel : UserControl
    {
        /// <summary>
        /// Both fields are created on first use and reused for the panel's lifetime.
        /// </summary>
        private Popup _toolTip;
        private DispatcherTimer _timer;
        #region public Methods(Constructor)

        public GestureSettingPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region private Methods

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #region Private Methods

        private void PalmEraserLink_Click(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null)
            {
                // The popup targets the hyperlink's parent; a parent that is not a
                // FrameworkElement becomes null, and the tick then does nothing.
                ShowTooltip(link.Parent as FrameworkElement);
            }
        }

        private void PalmEraserLink_MouseEnter(object sender, MouseEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null)
            {
                ShowTooltip(link.Parent as FrameworkElement);
            }
        }

        private void PalmEraserLink_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseTooltip();
        }

        private void ShowTooltip(FrameworkElement element)
        {
            // Restarting the one timer makes repeated enter or click events reset the delay
            // instead of queueing extra ticks.
            if (_timer != null)
            {
                _timer.Stop();
            }

            if (_timer == null)
            {
                var timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(300);
                timer.Tick += ShowTooltipTick;
                _timer = timer;
            }

            // Only the latest target is kept; the tick reads it back from Tag.
            _timer.Tag = element;
            _timer.Start();
        }

        private void CloseTooltip()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }

            if (_toolTip != null)
            {
                // Animation is switched off before closing so the popup disappears at once rather
                // than fading.
                _toolTip.PopupAnimation = PopupAnimation.None;
                _toolTip.IsOpen = false;
            }
        }

        private void ShowTooltipTick(object sender, EventArgs e)
        {
            try
            {
                var dt = sender as DispatcherTimer;
                if (dt != null)
                {
                    // Stopped on its first tick, so the timer acts as a one-shot delay.
                    dt.Stop();

                    var element = dt.Tag as FrameworkElement;
                    if (element == null || String.IsNullOrEmpty(element.Name))
                    {
                        return;
                    }

                    if (_toolTip == null)
                    {
                        _toolTip = new Popup {Placement = PlacementMode.Bottom, AllowsTransparency = true};
                        _toolTip.LostFocus += (s2, e2) => CloseTooltip();
                    }

                    // Content is set up only when the target is PalmEraserLink; otherwise the
                    // popup opens with whatever child it already holds.
                    if (element == this.PalmEraserLink)
                    {
                        PalmEraserHelpPanel info = _toolTip.Child as PalmEraserHelpPanel;
                        if (info == null)
                        {
                            _toolTip.Child = new PalmEraserHelpPanel();
                            _toolTip.Placement = PlacementMode.Bottom;
                            _toolTip.AllowsTransparency = true;
                            info = _toolTip.Child as PalmEraserHelpPanel;
                        }

                        if (info != null)
                        {
                            // When the popup is already open for the same name, compared ignoring
                            // case, it is left as it is instead of being closed and reopened.
                            if (string.Compare(info.Name, element.Name, true) == 0 && _toolTip.IsOpen)
                            {
                                return;
                            }

                            CloseTooltip();
                            _toolTip.PlacementTarget = element;
                            info.Name = element.Name;
                        }
                    }

                    // Fades in only when UI animation is enabled in the user settings.
                    if (SettingModel.UserProperties.General.IsUIAnimationEnabled)
                    {
                        _toolTip.PopupAnimation = PopupAnimation.Fade;
                    }
                    else
                    {
                        _toolTip.PopupAnimation = PopupAnimation.None;
                    }
                    try
                    {
                        // Failures while opening the popup are swallowed, and the outer catch
                        // covers the rest of the tick, so no exception leaves this handler.
                        _toolTip.IsOpen = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            } catch {
            }
        }

        #endregion

        #endregion
    }
}
