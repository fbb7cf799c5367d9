/*
 * The delegates of the monitor's events.
 */
namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// TouchDown / TouchUp / TouchMove のイベントハンドラ
    /// </summary>
    public delegate void PenTouchEventHandler(object sender, PenTouchEventArgs e);

    /// <summary>
    /// MouseWheel のイベントハンドラ
    /// </summary>
    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);

    /// <summary>
    /// Manipulate のイベントハンドラ
    /// </summary>
    public delegate void ManipulateEventHandler(object sender, ManipulateEventArgs e);

    /// <summary>
    /// Gesture のイベントハンドラ
    /// </summary>
    public delegate void GestureEventHandler(object sender, GestureEventArgs e);
}
