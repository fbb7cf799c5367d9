/*
 * The enumerations of pen and touch input. PenType, PenGeneration and ManipulationEventType take
 * their values straight from the native input monitor library by cast, so they keep its numbers.
 */
using System;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// ペン・タッチイベントの種別
    /// </summary>
    public enum PenTouchEventType
    {
        /// <summary>
        /// 不明 (an event the monitor does not raise)
        /// </summary>
        None = 0,

        TouchDown,

        TouchUp,

        TouchMove,
    }

    /// <summary>
    /// PenIDの種類
    /// </summary>
    public enum PenIDType
    {
        /// <summary>
        /// 空 (PenID.Empty)
        /// </summary>
        None = 0,

        Mouse,

        Pen,

        Touch,
    }

    /// <summary>
    /// ペンの種別 (native nPenType)
    /// </summary>
    public enum PenType
    {
        Normal = 0,

        Eraser = 2,

        Black = 3,

        Red = 4,

        Blue = 5,

        Yellow = 7,
    }

    /// <summary>
    /// ペンの世代 (native nPenGeneration)
    /// </summary>
    public enum PenGeneration
    {
        PB1 = 0,

        PB2 = 1,
    }

    /// <summary>
    /// Manipulation イベントの種別 (native ManipulationEventType)
    /// </summary>
    public enum ManipulationEventType
    {
        Started = 1,

        Completed = 2,

        Delta = 4,
    }

    /// <summary>
    /// PenTouchMonitor の動作フラグ
    /// </summary>
    [Flags]
    public enum PenTouchMonitorFlags
    {
        /// <summary>
        /// シングルタッチ動作 (forwarded to the multi-touch monitor)
        /// </summary>
        SingleTouch = 0x1,

        /// <summary>
        /// Manipulation 処理を無効にする (forwarded to the multi-touch monitor)
        /// </summary>
        ManipulationDisabled = 0x2,

        /// <summary>
        /// ペン入力を無視する
        /// </summary>
        IgnorePenInput = 0x4,

        /// <summary>
        /// タッチ入力を無視する
        /// </summary>
        IgnoreTouchInput = 0x8,

        /// <summary>
        /// 不明デバイスのマウス入力を受け付ける
        /// </summary>
        EnableUnknownDeviceMouseInput = 0x10,

        /// <summary>
        /// ジェスチャー有効 (the gesture setting)
        /// </summary>
        GestureEnabled = 0x20,

        /// <summary>
        /// ジェスチャー無効 (the gesture setting)
        /// </summary>
        GestureDisabled = 0x40,
    }

    /// <summary>
    /// タッチジェスチャの種類の組み合わせ (native GestureType)
    /// </summary>
    [Flags]
    public enum GestureType : uint
    {
        Zoom = 0x00000001,

        Pan = 0x00000002,

        Rotate = 0x00000004,
    }
}
