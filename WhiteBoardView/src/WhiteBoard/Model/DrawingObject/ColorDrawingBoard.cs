/*
 * A color drawing board that adds one board color, white by default, on top of the base board. The
 * color is carried to the copy when the board is cloned through the base copy step.
 */
using System.Windows.Media;
using System.Windows;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// カラーボードクラス
    /// </summary>
    internal class ColorDrawingBoard : DrawingBoard, IColorDrawingBoard
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ColorDrawingBoard() :
            base(DrawingBoardType.Color)
        {
            this.Color = Colors.White;
        }

        /// <summary>
        /// オブジェクトのコピー処理
        /// </summary>
        /// <param name="board">コピー先オブジェクト</param>
        protected override void OnCopyObject(DrawingBoard board)
        {
            base.OnCopyObject(board);

            // The cast assumes the target board is a ColorDrawingBoard, and any other target
            // throws InvalidCastException. The base call above runs first, so pages are copied
            // before the color.
            ColorDrawingBoard colorBoard = (ColorDrawingBoard)board;
            colorBoard.Color = this.Color;
        }

        #region ■IColorDrawingBoardインターフェース

        /// <summary>
        /// 描画ボード色
        /// </summary>
        public Color Color
        {
            get;
            set;
        }
        #endregion
    }
}
