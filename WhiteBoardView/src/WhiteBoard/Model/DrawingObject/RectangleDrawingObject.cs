/*
 * A rectangle drawing object with a fill color and a corner radius. It passes the Rectangle shape
 * type to its base and starts with a transparent fill. Copying extends the base copy with these
 * two values.
 */
using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 矩形ドローイングオブジェクト。
    /// (非公開)
    /// </summary>
    internal class RectangleDrawingObject : ShapeDrawingObject, IRectangleDrawingObject
    {
        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public RectangleDrawingObject()
            : base( ShapeType.Rectangle )
        {
            this.FillColor = Colors.Transparent;
        }

        /// <summary>
        /// このオブジェクトのコンテンツをもう一つのインスタンスへコピーします。
        /// </summary>
        /// <param name="content">
        /// コピー先。
        /// </param>
        protected override void OnCopyObject( DrawingObject content )
        {
            base.OnCopyObject( content );

            // The target must be a RectangleDrawingObject; any other type throws
            // InvalidCastException after the base copy has already run.
            var works = (RectangleDrawingObject)content;
            works.FillColor = this.FillColor;
            works.CornerRadius = this.CornerRadius;
        }

        #region IRectangleDrawingObject メンバ

        /// <summary>
        /// 塗り潰し色。
        /// </summary>
        public Color FillColor
        {
            get;
            set;
        }

        /// <summary>
        /// 角丸半径。
        /// 0.0 ... 角丸を行わない。
        /// </summary>
        public double CornerRadius
        {
            get;
            set;
        }

        #endregion
    }
}
