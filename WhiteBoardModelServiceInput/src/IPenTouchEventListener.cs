/*
 * A view that takes pen and touch input handed on by the main window. Each method returns true
 * when the view handled the event, and the main window then stops passing it on.
 */
namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// ペン・タッチイベントの受け手
    /// </summary>
    public interface IPenTouchEventListener
    {
        /// <summary>
        /// TouchDown を処理します。処理した場合は true。
        /// </summary>
        bool TouchDown(object sender, PenTouchEventArgs e);

        /// <summary>
        /// TouchUp を処理します。処理した場合は true。
        /// </summary>
        bool TouchUp(object sender, PenTouchEventArgs e);

        /// <summary>
        /// TouchMove を処理します。処理した場合は true。
        /// </summary>
        bool TouchMove(object sender, PenTouchEventArgs e);
    }
}
