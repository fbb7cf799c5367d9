namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// デスクトップボードクラス
    /// </summary>
    internal class DesktopDrawingBoard : DrawingBoard
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DesktopDrawingBoard()
            : base(DrawingBoardType.Desktop)
        {
        }
    }
}
