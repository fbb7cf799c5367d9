using System.Windows.Ink;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画ボード・描画ページ・描画オブジェクトの生成
    /// </summary>
    internal static class DrawingObjectFactory
    {
        /// <summary>
        /// 描画ボードを生成する
        /// </summary>
        /// <param name="type">描画ボードタイプ</param>
        /// <returns>生成した描画ボード</returns>
        public static IDrawingBoard CreateDrawingBoard(DrawingBoardType type)
        {
            switch (type)
            {
                case DrawingBoardType.Color:
                    return new ColorDrawingBoard();
                case DrawingBoardType.Desktop:
                    return new DesktopDrawingBoard();
                case DrawingBoardType.PowerPoint:
                    return new PowerPointDrawingBoard();
            }
            throw new DrawingObjectModelException(string.Format("Invalid drawing board type. >> {0}", type));
        }

        /// <summary>
        /// 描画ボードを生成する
        /// </summary>
        /// <typeparam name="T">描画ボードのインターフェース</typeparam>
        /// <param name="type">描画ボードタイプ</param>
        /// <returns>生成した描画ボード</returns>
        public static T CreateDrawingBoard<T>(DrawingBoardType type) where T : IDrawingBoard
        {
            return (T)CreateDrawingBoard(type);
        }

        /// <summary>
        /// 描画ページを生成する
        /// </summary>
        /// <returns>生成した描画ページ</returns>
        public static IDrawingPage CreateDrawingPage()
        {
            return new DrawingPage();
        }

        /// <summary>
        /// ペン描画オブジェクトを生成する
        /// </summary>
        /// <returns>生成した描画オブジェクト</returns>
        public static IStrokeDrawingObject CreateStrokeDrawingObject()
        {
            return new StrokeDrawingObject();
        }

        /// <summary>
        /// ストロークを1つ持つペン描画オブジェクトを生成する
        /// </summary>
        /// <param name="stroke">ストローク</param>
        /// <returns>生成した描画オブジェクト</returns>
        public static IStrokeDrawingObject CreateStrokeDrawingObject(Stroke stroke)
        {
            return new StrokeDrawingObject(stroke);
        }

        /// <summary>
        /// ストロークを持つペン描画オブジェクトを生成する
        /// </summary>
        /// <param name="strokes">ストローク一覧</param>
        /// <returns>生成した描画オブジェクト</returns>
        public static IStrokeDrawingObject CreateStrokeDrawingObject(StrokeCollection strokes)
        {
            return new StrokeDrawingObject(strokes);
        }

        /// <summary>
        /// 図形描画オブジェクトを生成する
        /// </summary>
        /// <param name="type">図形タイプ</param>
        /// <returns>生成した描画オブジェクト</returns>
        public static IShapeDrawingObject CreateShapeDrawingObject(ShapeType type)
        {
            switch (type)
            {
                case ShapeType.Line:
                    return new LineDrawingObject();
                case ShapeType.Rectangle:
                    return new RectangleDrawingObject();
                case ShapeType.Ellipse:
                    return new EllipseDrawingObject();
                case ShapeType.Triangle:
                    return new TriangleDrawingObject();
                case ShapeType.OvalCallout:
                    return new OvalCalloutDrawingObject();
                case ShapeType.RightTriangle:
                    return new RightTriangleDrawingObject();
            }
            throw new DrawingObjectModelException(string.Format("Invalid shape type. >> {0}", type));
        }

        /// <summary>
        /// 図形描画オブジェクトを生成する
        /// </summary>
        /// <typeparam name="T">図形描画オブジェクトのインターフェース</typeparam>
        /// <param name="type">図形タイプ</param>
        /// <returns>生成した描画オブジェクト</returns>
        public static T CreateShapeDrawingObject<T>(ShapeType type) where T : IShapeDrawingObject
        {
            return (T)CreateShapeDrawingObject(type);
        }

        /// <summary>
        /// 文字列描画オブジェクトを生成する
        /// </summary>
        /// <returns>生成した描画オブジェクト</returns>
        public static ITextDrawingObject CreateTextDrawingObject()
        {
            return new TextDrawingObject();
        }

        /// <summary>
        /// 画像描画オブジェクトを生成する
        /// </summary>
        /// <returns>生成した描画オブジェクト</returns>
        public static IImageDrawingObject CreateImageDrawingObject()
        {
            return new ImageDrawingObject();
        }

        /// <summary>
        /// 描画オブジェクトのグループを生成する
        /// </summary>
        /// <returns>生成したグループ</returns>
        public static IDrawingObjectGroup CreateDrawingObjectGroup()
        {
            return new DrawingObjectGroup();
        }
    }
}
