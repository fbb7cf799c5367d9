using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 三角形描画オブジェクトクラス
    /// </summary>
    internal class TriangleDrawingObject : ShapeDrawingObject, ITriangleDrawingObject
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TriangleDrawingObject()
            : base(ShapeType.Triangle)
        {
            this.FillColor = Colors.Transparent;
        }

        /// <summary>
        /// オブジェクトコピー処理(派生クラス用)
        /// </summary>
        /// <param name="content">コピー先オブジェクト</param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);

            var triContent = (TriangleDrawingObject)content;
            triContent.FillColor = this.FillColor;
            triContent.CornerRadius = this.CornerRadius;
        }

        #region ■ITriangleDrawingObjectインターフェース

        /// <summary>
        /// 塗り潰し色
        /// </summary>
        public Color FillColor { get; set; }

        /// <summary>
        /// 角丸率
        /// </summary>
        public double CornerRadius { get; set; }

        #endregion
    }
}
