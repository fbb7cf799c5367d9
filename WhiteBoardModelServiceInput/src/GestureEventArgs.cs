/*
 * A touch gesture from the native gesture monitor. CreateGestureEventArgs picks the class by the
 * native event type: pan, zoom and rotate carry their own parameters, every other type is passed
 * on as a plain GestureEventArgs. Type and state keep the native numbers.
 */
using System;
using System.Drawing;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// ジェスチャの種別 (native GestureEventType)
    /// </summary>
    public enum GestureEventType
    {
        ZoomGesture = 3,

        PanGesture = 4,

        RotateGesture = 5,
    }

    /// <summary>
    /// ジェスチャの状態 (native GestureStateFlags)
    /// </summary>
    [Flags]
    public enum GestureProgressState
    {
        Begin = 0x1,

        End = 0x4,
    }

    /// <summary>
    /// ジェスチャイベントの情報
    /// </summary>
    public class GestureEventArgs : EventArgs
    {
        internal GestureEventArgs(InputMonitorWrapper.GestureEvent ev)
        {
            this.EventType = (GestureEventType)ev.nEventType;
            this.State = (GestureProgressState)ev.dwState;
        }

        /// <summary>
        /// ジェスチャの種別
        /// </summary>
        public GestureEventType EventType { get; private set; }

        /// <summary>
        /// ジェスチャの状態
        /// </summary>
        public GestureProgressState State { get; private set; }

        /// <summary>
        /// ネイティブのジェスチャ情報から種別に応じたイベント情報を作成します。
        /// </summary>
        internal static GestureEventArgs CreateGestureEventArgs(InputMonitorWrapper.GestureEvent ev)
        {
            switch (ev.nEventType)
            {
                case InputMonitorWrapper.GestureEventType.Pan:
                    return new PanGestureEventArgs(ev);

                case InputMonitorWrapper.GestureEventType.Zoom:
                    return new ZoomGestureEventArgs(ev);

                case InputMonitorWrapper.GestureEventType.Rotate:
                    return new RotateGestureEventArgs(ev);

                default:
                    return new GestureEventArgs(ev);
            }
        }
    }

    /// <summary>
    /// パンジェスチャの情報
    /// </summary>
    public class PanGestureEventArgs : GestureEventArgs
    {
        internal PanGestureEventArgs(InputMonitorWrapper.GestureEvent ev)
            : base(ev)
        {
            this.Location = new Point(ev.Pan.lLocationX, ev.Pan.lLocationY);
        }

        /// <summary>
        /// 位置
        /// </summary>
        public Point Location { get; private set; }
    }

    /// <summary>
    /// ズームジェスチャの情報
    /// </summary>
    public class ZoomGestureEventArgs : GestureEventArgs
    {
        internal ZoomGestureEventArgs(InputMonitorWrapper.GestureEvent ev)
            : base(ev)
        {
            this.Center = new Point(ev.Zoom.lCenterX, ev.Zoom.lCenterY);
            this.Factor = ev.Zoom.dZoomFactor;
        }

        /// <summary>
        /// 中心
        /// </summary>
        public Point Center { get; private set; }

        /// <summary>
        /// 拡大率
        /// </summary>
        public double Factor { get; private set; }
    }

    /// <summary>
    /// 回転ジェスチャの情報
    /// </summary>
    public class RotateGestureEventArgs : GestureEventArgs
    {
        internal RotateGestureEventArgs(InputMonitorWrapper.GestureEvent ev)
            : base(ev)
        {
            this.Center = new Point(ev.Rotate.lCenterX, ev.Rotate.lCenterY);
        }

        /// <summary>
        /// 中心
        /// </summary>
        public Point Center { get; private set; }
    }
}
