/*
 * Carries the handle of a desktop window picked by the user through a routed event; the handle is
 * fixed at construction, while the click location and two flags, cancel and delayed
 * selection-frame close, have public setters and both flags start false.
 */
using System;
using System.Windows;

namespace WhiteBoard.View
{
    /// <summary>
    /// Desktopウィンドウ選択完了通知用イベント引数クラス
    /// </summary>
    class DesktopWindowSelectedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="hwnd">Desktopウィンドウハンドル</param>
        public DesktopWindowSelectedEventArgs(IntPtr hwnd, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            WindowHandle = hwnd;
        }

        /// <summary>
        /// Desktopウィンドウハンドルを取得します。
        /// </summary>
        public IntPtr WindowHandle { get; private set; }
        public bool IsSelectionFrameDelayClose { get; set; } = false;
        public Point ClickLocation { get; set; }
        public bool IsCanceled { get; set; } = false;
    }
}
