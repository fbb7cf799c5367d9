/*
 * Drawing objects for shapes. The abstract base fixes the shape type at construction, sets default
 * stroke color, thickness and style, and copies those plus the highlighter flag in OnCopyObject.
 * The right triangle and oval callout classes add a fill color, which starts transparent, and a
 * corner radius. They extend the copy by calling the base copy first and then copying their own
 * two properties.
 */
using System.Windows.Media;
using System.Windows;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 図形描画オブジェクトの基底クラス
    /// </summary>
    internal abstract class ShapeDrawingObject : DrawingObject, IShapeDrawingObject
    {
        /// <summary>
        /// 図形タイプ
        /// </summary>
        private readonly ShapeType _shapeType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="shapeType">図形タイプ</param>
        protected ShapeDrawingObject(ShapeType shapeType)
            : base(DrawingObjectType.Shape)
        {
            // Readonly, so the shape type is set once from the derived constructor's argument and
            // never changes.
            _shapeType = shapeType;
            // Defaults are black, 1.0 and solid; IsHighlighter starts false.
            this.Color = Colors.Black;
            this.Thickness = 1.0;
            this.Style = PenStyle.Solid;
        }

        /// <summary>
        /// オブジェクトコピー処理(派生クラス用)
        /// </summary>
        /// <param name="content">コピー先オブジェクト</param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);

            // The cast throws InvalidCastException if the target is not a ShapeDrawingObject, so
            // the target must be of a compatible type.
            var shapeContent = (ShapeDrawingObject)content;
            shapeContent.Color = this.Color;
            shapeContent.Thickness = this.Thickness;
            shapeContent.Style = this.Style;
            shapeContent.IsHighlighter = this.IsHighlighter;
        }

        #region ■IShapeDrawingObjectインターフェース

        /// <summary>
        /// Returns the type fixed in the constructor; there is no setter.
        /// </summary>
        public ShapeType ShapeType
        {
            get { return _shapeType; }
        }

        public Color Color { get; set; }

        public double Thickness { get; set; }

        public PenStyle Style { get; set; }

        public bool IsHighlighter { get; set; }

        #endregion
    }

    /// <summary>
    /// 右三角形描画オブジェクトクラスの定義
    /// <summary>
    class RightTriangleDrawingObject : ShapeDrawingObject, IRightTriangleDrawingObject
    {
        /// <summary>
        /// 右三角形描画オブジェクトインスタンスの初期化
        /// <summary>
        public RightTriangleDrawingObject()
            : base(ShapeType.RightTriangle)
        {
            // Starts unfilled; CornerRadius keeps its default of 0.
            this.FillColor = Colors.Transparent;
        }

        /// <summary>
        /// <see cref="T:WhiteBoard.Model.DrawingObject.DrawingObject"/> クラスのオブジェクトの内容をコピーします
        /// <summary>
        /// <param name="content">描画オブジェクトデータ<param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);
         
            // The cast throws unless the target is a RightTriangleDrawingObject. The shared shape
            // properties were already copied by the base call.
            RightTriangleDrawingObject recContent = (RightTriangleDrawingObject)content;
            recContent.FillColor = this.FillColor;
            recContent.CornerRadius = this.CornerRadius;
        }

        /// <summary>
        /// 図形の塗り潰し色を取得または設定する
        /// <summary>
        public Color FillColor { get; set; }

        /// <summary>
        /// 図形の角丸率を取得または設定する
        /// <summary>
        public double CornerRadius { get; set; }
    }

    /// <summary>
    /// 吹き出し描画オブジェクトクラスの定義
    /// <summary>
    class OvalCalloutDrawingObject : ShapeDrawingObject, IOvalCalloutDrawingObject
    {
        /// <summary>
        /// 吹き出し描画オブジェクトインスタンスの初期化
        /// <summary>
        public OvalCalloutDrawingObject()
            : base(ShapeType.OvalCallout)
        {
            // Same defaults as the right triangle: transparent fill and a corner radius of 0.
            this.FillColor = Colors.Transparent;
        }

        /// <summary>
        /// <see cref="T:WhiteBoard.Model.DrawingObject.DrawingObject"/> クラスのオブジェクトの内容をコピーします
        /// <summary>
        /// <param name="content">描画オブジェクトデータ<param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);

            // The cast throws unless the target is an OvalCalloutDrawingObject; base properties
            // are copied first, as in the right triangle.
            OvalCalloutDrawingObject recContent = (OvalCalloutDrawingObject)content;
            recContent.FillColor = this.FillColor;
            recContent.CornerRadius = this.CornerRadius;
        }
        /// <summary>
        /// 図形の塗り潰し色を取得または設定する
        /// <summary>
        public Color FillColor { get; set; }

        /// <summary>
        /// 図形の角丸率を取得または設定する
        /// <summary>
        public double CornerRadius { get; set; }
    }

   
}
