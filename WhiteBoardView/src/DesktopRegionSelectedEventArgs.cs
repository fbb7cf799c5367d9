/*
 * Carries a picked desktop rectangle through a routed event; the bounds are fixed at construction,
 * while the cancel and delayed selection-frame close flags start false and can be set by whoever
 * raises or handles the event.
 */
using System.Windows;

namespace WhiteBoard.View
{
    /// <summary>
    /// Desktop領域選択完了通知用イベント引数クラス
    /// </summary>
    class DesktopRegionSelectedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="rect">Desktop選択領域</param>
        public DesktopRegionSelectedEventArgs(Rect bounds, RoutedEvent routedEvent)
            : base(routedEvent)
        {
            Bounds = bounds;
        }


        /// <summary>
        /// Desktop選択領域を取得します。
        /// </summary>
        public Rect Bounds { get; private set; }

        public bool IsSelectionFrameDelayClose { get; set; } = false;
        public bool IsCanceled { get; set; } = false;
    }
}
