using System.Windows.Media;
using System.Windows;

namespace WhiteBoard.Model.DrawingObject
{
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
            this.FillColor = Colors.Transparent;
        }

        /// <summary>
        /// <see cref="T:WhiteBoard.Model.DrawingObject.DrawingObject"/> クラスのオブジェクトの内容をコピーします
        /// <summary>
        /// <param name="content">描画オブジェクトデータ<param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);
         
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
    class OvalCalloutDrawingObject : ShapeDrawingObject, ITriangleDrawingObject
    {
        /// <summary>
        /// 吹き出し描画オブジェクトインスタンスの初期化
        /// <summary>
        public OvalCalloutDrawingObject()
            : base(ShapeType.OvalCallout)
        {
            this.FillColor = Colors.Transparent;
        }

        /// <summary>
        /// <see cref="T:WhiteBoard.Model.DrawingObject.DrawingObject"/> クラスのオブジェクトの内容をコピーします
        /// <summary>
        /// <param name="content">描画オブジェクトデータ<param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);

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
