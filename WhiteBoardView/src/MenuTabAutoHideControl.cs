/*
 * Shows the left or right menu tab when the pointer comes within a set width of the canvas edge,
 * and hides it again after a timeout. SetEvent is fed pen and touch events; it records the newest
 * event per side and shows that side's tab. A DispatcherTimer on the window's dispatcher ticks at
 * the timeout interval, and Timer_Tick hides any side whose newest event is older than the
 * timeout. In Desktop mode a single tab is used, and the edge zones follow the primary monitor's
 * work area instead of the canvas. Disposal stops the timer before calling ShowMenuTab for both
 * sides, so no timer restart happens.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework;

namespace WhiteBoard.View
{
    class MenuTabAutoHideControl : DisposableObject
    {
        readonly private MainWindow _mainWindow;
        /// <summary>
        /// Width of each edge zone, in the same units as the event locations and bounds.
        /// </summary>
        readonly private int _menuTabShowWidth;
        /// <summary>
        /// Used both as the timer interval in milliseconds and as the age limit compared against
        /// the tick count.
        /// </summary>
        readonly private int _menuTabHideTimeout;

        /// <summary>
        /// Newest event seen in the left zone. It is null until the first one arrives and is never
        /// cleared afterward.
        /// </summary>
        private PenTouchEventArgs _lastestPenEventL;
        private PenTouchEventArgs _lastestPenEventR;
        private DispatcherTimer _timer;

        public MenuTabAutoHideControl(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            _menuTabShowWidth = SettingModel.AppProperties.General.MenuTabShowWidth;
            _menuTabHideTimeout = SettingModel.AppProperties.General.MenuTabHideTimeout;
            this.IsAnimation = SettingModel.UserProperties.General.IsUIAnimationEnabled;

            // This constructor overload also starts the timer, so ticks begin as soon as the
            // object exists.
            _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(_menuTabHideTimeout),
                DispatcherPriority.Background, Timer_Tick, mainWindow.Dispatcher);
        }

        protected override void OnDisposeManagedResource()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }

            // Called with the timer already null, so showing the tabs here, without animation,
            // never restarts it.
            ShowMenuTab(DrawingMenuPosition.Left, false);
            ShowMenuTab(DrawingMenuPosition.Right, false);

            base.OnDisposeManagedResource();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            var mainWindowViewModel = _mainWindow.DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
            {
                return;
            }

            // Timer_Tick hides a side once its newest event is older than the timeout. For
            // example, with a timeout of 3000, an event at 10000 and a tick count of 13500, the
            // age of 3500 exceeds 3000, so the tab is hidden. A side that has never had an event
            // is hidden on every tick.
            var tickCount = (int)PInvokeUtil.GetTickCount();
            if (_lastestPenEventL == null || tickCount - _lastestPenEventL.Timestamp > _menuTabHideTimeout)
            {
                // 条件がそろったので隠す
                HideMenuTab(DrawingMenuPosition.Left, IsAnimation);
            }
            if (_lastestPenEventR == null || tickCount - _lastestPenEventR.Timestamp > _menuTabHideTimeout)
            {
                // 条件がそろったので隠す
                HideMenuTab(DrawingMenuPosition.Right, IsAnimation);
            }
        }

        public bool IsAnimation { get; set; }

        // 座標を受けて、Tabの表示非表示を制御する。以下のIF条件を満たすと表示される。
        // ・マウスが左右端から設定幅以内の領域に入っている
        public void SetEvent(PenTouchEventArgs e)
        {
            // 雑に呼ばれるので、不必要な比較を減らすためにMainWindowViewModel.CanvasBoundsをローカルにとっておく
            var mainWindowViewModel = _mainWindow.DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
            {
                return;
            }
            // Read once and kept locally because this runs for every pointer event.
            var bounds = mainWindowViewModel.CanvasBounds;
            if (mainWindowViewModel.CurrentBoardType == DrawingBoardType.Desktop)
            {
                // デスクトップモード時は左右下のタブもWorkAreaにつけるためモニタのWorkAreaをもとにする
                bounds = PInvokeUtil.GetPrimaryMonitorWorkArea().ToRect();
            }

            // The left zone runs from left to left plus the show width, inclusive. It is checked
            // first and returns early, so if the two zones overlap on a narrow canvas the left tab
            // wins.
            var left = bounds.Left;
            if (left <= e.Location.X)
            {
                var pt = e.Location;
                if (pt.X <= left + _menuTabShowWidth)
                {
                    // The stored event is only replaced by one with a later timestamp, so an
                    // out-of-order event cannot shorten a tab's lifetime.
                    if (_lastestPenEventL == null || _lastestPenEventL.Timestamp < e.Timestamp)
                    {
                        _lastestPenEventL = e;
                    }
                    ShowMenuTab(DrawingMenuPosition.Left, IsAnimation);
                    return;
                }
            }
            var right = bounds.Right;
            // The right zone runs from right minus the show width to right, inclusive. With bounds
            // 0 to 1920 and a width of 20, x = 1905 shows the right tab, x = 10 shows the left
            // tab, and x = 500 shows neither.
            if (right - _menuTabShowWidth <= e.Location.X)
            {
                if (e.Location.X <= right)
                {
                    if (_lastestPenEventR == null || _lastestPenEventR.Timestamp < e.Timestamp)
                    {
                        _lastestPenEventR = e;
                    }
                    ShowMenuTab(DrawingMenuPosition.Right, IsAnimation);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows a tab only if both the tab and its menu panel are hidden. The timer restarts only
        /// when a tab is actually shown; while a tab stays visible, it is kept open by the fresh
        /// timestamps from SetEvent instead.
        /// </summary>
        private void ShowMenuTab(DrawingMenuPosition pos, bool isAnimation)
        {
            var mainWindowViewModel = _mainWindow.DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
            {
                return;
            }
            bool timerAware = false;
            if (mainWindowViewModel.CurrentBoardType == DrawingBoardType.Desktop)
            {
                // In Desktop mode there is one tab, and its menu panel's position decides which
                // side's request applies to it.
                if (_mainWindow._menuTabDesktop.MenuPanel.MenuPosition == pos)
                {
                    if (_mainWindow._menuTabDesktop.IsVisible == false
                        && _mainWindow._menuTabDesktop.MenuPanel.IsVisible == false)
                    {
                        _mainWindow._menuTabDesktop.Show(isAnimation);
                        timerAware = true;
                    }
                }
            }
            else
            {
                if (pos == DrawingMenuPosition.Left)
                {
                    if (_mainWindow._menuTabL.IsVisible == false
                        && _mainWindow._menuTabL.MenuPanel.IsVisible == false)
                    {
                        _mainWindow._menuTabL.Show(isAnimation);
                        timerAware = true;
                    }
                }
                else if (pos == DrawingMenuPosition.Right)
                {
                    if (_mainWindow._menuTabR.IsVisible == false
                        && _mainWindow._menuTabR.MenuPanel.IsVisible == false)
                    {
                        _mainWindow._menuTabR.Show(isAnimation);
                        timerAware = true;
                    }
                }
            }

            // マウスが左または右領域に入っていたらタイマリセット
            if (_timer != null)
            {
                if (timerAware)
                {
                    _timer.Stop();
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// Hides the matching tab without checking whether it is visible, because Timer_Tick calls
        /// this on every tick once a side has timed out.
        /// </summary>
        private void HideMenuTab(DrawingMenuPosition pos, bool isAnimation)
        {
            var mainWindowViewModel = _mainWindow.DataContext as MainWindowViewModel;
            if (mainWindowViewModel == null)
            {
                return;
            }
            if (mainWindowViewModel.CurrentBoardType == DrawingBoardType.Desktop)
            {
                if (_mainWindow._menuTabDesktop.MenuPanel.MenuPosition == pos)
                {
                    _mainWindow._menuTabDesktop.Hide(isAnimation);
                }
            }
            else
            {
                if (pos == DrawingMenuPosition.Left)
                {
                    _mainWindow._menuTabL.Hide(isAnimation);
                }
                else if (pos == DrawingMenuPosition.Right)
                {
                    _mainWindow._menuTabR.Hide(isAnimation);
                }
            }
        }

        /// <summary>
        /// Stop followed by Start resets the countdown, so the next tick comes a full interval from
        /// now.
        /// </summary>
        public void RestartTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Start();
            }
        }
    }
}
