/*
 * A drawing board of the PowerPoint type that also holds the path of its presentation file and
 * carries that path over when the board is copied.
 */
using System;
using WhiteBoard.Model.Settings;

namespace WhiteBoard.Model.DrawingObject
{
    internal interface IPowerPointDrawingBoard : IDrawingBoard
    {
    }

    [Serializable]
    internal class PowerPointDrawingBoard : DrawingBoard, IPowerPointDrawingBoard
    {
        public PowerPointDrawingBoard() : base(DrawingBoardType.PowerPoint) { }

        protected override void OnCopyObject(DrawingBoard board)
        {
            base.OnCopyObject(board);

            // The target must be a PowerPointDrawingBoard, or this cast throws. The path string is
            // shared with the target rather than duplicated.
            PowerPointDrawingBoard impl = (PowerPointDrawingBoard)board;
            impl.FilePath = this.FilePath;
        }

        #region 機能プロパティ

        /// <summary>
        /// パワーポイントのファイルパスを取得／設定します
        /// </summary>
        public string FilePath { get; set; }

        #endregion
    }
}
