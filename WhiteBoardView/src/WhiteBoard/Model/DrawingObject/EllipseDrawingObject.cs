/*
 * An ellipse shape object that adds a fill color, transparent by default, to the shape base class.
 * It copies the fill color to the target when the copy step runs during cloning.
 */
using System.Windows.Media;
using System.Windows.Shapes;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 図形描画オブジェクトクラス
    /// </summary>
    internal class EllipseDrawingObject : ShapeDrawingObject, IEllipseDrawingObject
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EllipseDrawingObject()
            : base(ShapeType.Ellipse)
        {
            this.FillColor = Colors.Transparent;
        }

        /// <summary>
        /// オブジェクトコピー処理(派生クラス用)
        /// </summary>
        /// <param name="content"></param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);
            // The base copy runs first so the shared shape fields are set. The cast then assumes
            // the target was created as an EllipseDrawingObject, and any other type throws here.
            EllipseDrawingObject ellipseContent = (EllipseDrawingObject)content;
            ellipseContent.FillColor = FillColor;
        }

        #region ■プロパティ

        /// <summary>
        /// 塗り潰し色
        /// </summary>
        public Color FillColor
        {
            get;
            set;
        }
        #endregion

    }
}
