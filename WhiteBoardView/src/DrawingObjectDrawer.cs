/*
 * Renders whiteboard drawing objects (freehand strokes, lines, rectangles, ellipses, triangles,
 * other shapes, text and images) onto a GDI+ Graphics. DrawObject reads the object's Type, and for
 * shapes its ShapeType, and hands the object to one private draw method per kind. Each of those
 * sets anti-aliasing on g, builds a pen or brush, draws, and disposes what it built. The pen
 * factories share one colour rule: a highlighter gets the fixed alpha, then a fading object's
 * alpha replaces it. Stroke drawing copies the point data under a reader lock and picks the
 * pressure or the plain path for each stroke; end shapes come from GetCustomLineCap and dash
 * patterns from GetDashStyle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Drawing;
using WpfApplicationFramework;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using Color = System.Drawing.Color;
using StringFormat = System.Drawing.StringFormat;

namespace WhiteBoard.View
{
    /// <summary>
    /// 通常画面への描画オブジェクト描画クラス
    /// </summary>
    internal static class DrawingObjectDrawer
    {
        /// <summary>
        /// ハイライトモード時の色の透過設定値(桁は右から2つ目移行を使用するため0～FFの間の16進数値で保持すること)
        /// </summary>
        public const int HILIGHT_ALPHA_VALUE = 0xA0;

        #region "public メソッド"
        /// <summary>
        /// 描画オブジェクトを描画します。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック.</param>
        /// <param name="drawObj">描画する描画オブジェクト.</param>
        public static void DrawObject(Graphics g, DrawingObject.DrawingObjectViewModel drawObj)
        {
            // Each cast depends on Type and ShapeType matching the object's runtime class; a
            // mismatch throws InvalidCastException. A Type that is none of Stroke, Shape, Text or
            // Image falls through every branch and nothing is drawn.
            if (drawObj.Type == DrawingObjectType.Stroke)
            {
                DrawingObject.StrokeDrawingObjectViewModel target = (DrawingObject.StrokeDrawingObjectViewModel)drawObj;
                DrawStroke(g, target);
            }
            else if (drawObj.Type == DrawingObjectType.Shape)
            {
                DrawingObject.ShapeDrawingObjectViewModel shapeObj = (DrawingObject.ShapeDrawingObjectViewModel)drawObj;
                if (shapeObj.ShapeType == ShapeType.Line)
                {
                    DrawingObject.LineDrawingObjectViewModel target = (DrawingObject.LineDrawingObjectViewModel)shapeObj;
                    DrawLine(g, target);
                }
                else if (shapeObj.ShapeType == ShapeType.Rectangle)
                {
                    DrawingObject.RectangleDrawingObjectViewModel target = (DrawingObject.RectangleDrawingObjectViewModel)shapeObj;
                    DrawRectangle(g, target);
                }
                else if (shapeObj.ShapeType == ShapeType.Ellipse)
                {
                    DrawingObject.EllipseDrawingObjectViewModel target = (DrawingObject.EllipseDrawingObjectViewModel)shapeObj;
                    DrawEllipse(g, target);
                }
                else if (shapeObj.ShapeType == ShapeType.Triangle)
                {
                    DrawingObject.TriangleDrawingObjectViewModel target = (DrawingObject.TriangleDrawingObjectViewModel)shapeObj;
                    DrawTriangle(g, target);
                }
                else
                {
                    // Any shape kind not matched above is drawn from the GraphicsPath the object
                    // builds for itself.
                    DrawShape(g, shapeObj);
                }
            }
            else if (drawObj.Type == DrawingObjectType.Text)
            {
                DrawingObject.TextDrawingObjectViewModel target = (DrawingObject.TextDrawingObjectViewModel)drawObj;
                DrawText(g, target);
            }
            else if (drawObj.Type == DrawingObjectType.Image)
            {
                DrawingObject.ImageDrawingObjectViewModel target = (DrawingObject.ImageDrawingObjectViewModel)drawObj;
                DrawImage(g, target);
            }
        }
        #endregion

        #region "private メソッド"
        /// <summary>
        /// ストローク描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        private static void DrawStroke(Graphics g, DrawingObject.StrokeDrawingObjectViewModel drawObj)
        {
            // These settings stay on g for whatever is drawn next on the same surface, so every
            // draw method sets them again for itself rather than relying on an earlier call.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
            DrawingObject.DrawingStrokeCollection drawingStrokes;
            try
            {
                // A timeout of -1 waits without limit. Only the copy is made while the lock is
                // held, so the lock is released before any drawing starts.
                drawObj.DrawingStrokesRWLock.AcquireReaderLock(-1);
                drawingStrokes = new DrawingObject.DrawingStrokeCollection(drawObj.DrawingStrokes);
            }
            finally
            {
                drawObj.DrawingStrokesRWLock.ReleaseReaderLock();
            }
            foreach (DrawingObject.DrawingStroke drawingStroke in drawingStrokes)
            {
                // 描画オブジェクトに内包されているストローク座標集合が
                // 1点の場合、それを2点に複製し、疑似的に線分にする。
                // このようにしないと1点を繋ぐ線がGraphisに描かれないため。
                if (drawingStroke.DrawingPoints.Count == 1)
                {
                    // The extra point is one pixel to the right and is appended to the stroke's
                    // own point list. After that the count is 2, so later draws of the same stroke
                    // do not add it again.
                    drawingStroke.DrawingPoints.Add(new System.Drawing.Point(drawingStroke.DrawingPoints[0].X + 1,
                                                              drawingStroke.DrawingPoints[0].Y) );
                }
                // The pressure path draws each pressure segment with its own pen width. The plain
                // path draws the stroke's whole point list with one pen.
                if (drawObj.UsePenPressure)
                {
                    DrawStrokeForPenPress(g, drawObj, drawingStroke);
                }
                else
                {
                    DrawStrokeForNomal(g, drawObj, drawingStroke);
                }
            }
        }


        /// <summary>
        /// ストローク描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <param name="stroke">描画オブジェクト構成要素:ストローク</param>
        private static void DrawStrokeForPenPress(Graphics g, DrawingObject.StrokeDrawingObjectViewModel drawObj, DrawingObject.DrawingStroke stroke)
        {
            // 筆圧情報に対するユーザ設定値を取得
            bool   isDirectPressure       = SettingModel.AppProperties.Pen.IsDirectPressure;            // 筆圧パーセンテージ有効設定
            // These values are read from the settings once per stroke and reused for every
            // pressure segment below.
            float  pressureFactorCoefficient = (float)SettingModel.AppProperties.Pen.PressureFactorCoefficient;    // 筆圧係数
            float  penPressureThicknessCoefficient = (float)SettingModel.AppProperties.Pen.PenPressureThicknessCoefficient;    // 筆圧太さ係数
            float  presFact;                                                                          // 筆圧となる変数

            // A fresh pen is built for each segment so that the width multiplications below start
            // from the base thickness each time instead of compounding from one segment to the
            // next.
            foreach (DrawingObject.DrawingPenPressurePoints penPressure in stroke.PenPressurePoints) {
                // ストローク線の描画に使うペンオブジェクト作成
                using (System.Drawing.Pen pen = CreateStrokeDrawPen(drawObj)) {
                    presFact = 1.0f;
                    // Within this class the method is only called when UsePenPressure is true, so
                    // this branch runs on every call made from here.
                    if (drawObj.UsePenPressure) {
                        pen.Width *= penPressureThicknessCoefficient; // 筆圧に対する線の太さ係数要素を上げる
                        // In direct mode the factor is scaled straight down, e.g. pressure 0.4
                        // with coefficient 0.5 gives presFact 0.2.
                        presFact = penPressure.PressureFactor * pressureFactorCoefficient;         // 筆圧値
                        // In this mode, coefficient 0.5 and pressure 0.4 give 0.5×0.4 + (1−0.5) =
                        // 0.7. For pressures from 0 to 1 the result ranges from 1 − coefficient up
                        // to 1.0.
                        if (!isDirectPressure) {
                            // 筆圧のパーセンテージ機能が無効にされた場合、
                            // 筆圧指数は筆圧パーセンテージにあわせ変動するように補正する。
                            // 筆圧Factorは 0.0～1.0の間のため、筆圧の最大係数と
                            // 1,0との差(つまり残りの係数)を足しこむことにより
                            // 筆圧パーセンテージが0であれば筆圧Factor=1
                            // 筆圧パーセンテージが10であれば筆圧Factor=0.000
                            presFact = (pressureFactorCoefficient * penPressure.PressureFactor) +
                                                      (1 - pressureFactorCoefficient);
                        }
                        // This check comes after both modes, so a coefficient of zero or less
                        // forces full width whatever the pressure.
                        if (pressureFactorCoefficient <= 0.0f) {
                            // 筆圧パーセンテージ0であれば、筆圧係数を1にし、
                            // 筆圧値を意図的に消す
                            presFact = 1.0f;
                        }
                    }
                    // The final width is (int)Thickness × thickness coefficient × presFact, e.g. 4
                    // × 1.5 × 0.7 = 4.2.
                    pen.Width *= presFact;                       // 筆圧情報に合わせ、太さ変数要素を更新

                    // 先端形状に応じて線の描画に使うペンオブジェクトを更新する
                    if (drawObj.EndTipStyle != TipStyle.None) {
                        if (drawObj.IsHighlighter) {
                            pen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
                        } else {
                            pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        }
                        // presFact is passed so the cap is scaled by 1/presFact. That offsets the
                        // width change above, because custom cap geometry is measured in multiples
                        // of the pen width.
                        using (var endCap = GetCustomLineCap(drawObj.EndTipStyle, presFact)) {
                            pen.CustomEndCap = endCap;
                        }
                    }

                    // 線の種類に応じて線の描画に使うペンオブジェクトを更新する
                    if (drawObj.Style != PenStyle.Solid) {
                        pen.DashStyle = GetDashStyle(drawObj.Style);
                    }

                    // 描画オブジェクトに内包されているストローク個々の筆圧情報集合を
                    // 1点の疑似線分である場合、それを2点に複製し、疑似的に線分にする。
                    // このようにしないと1点を繋ぐ線がGraphisに描かれないため。
                    if (penPressure.DrawingPointCollection.Count == 1) {
                        // This appends to the segment's own point collection, so the one-pixel
                        // extension persists after this draw and is not repeated, because the
                        // count is then 2.
                        penPressure.DrawingPointCollection.Add(new System.Drawing.Point(penPressure.DrawingPointCollection[0].X + 1,
                                                                                        penPressure.DrawingPointCollection[0].Y));
                    }
                    // 筆圧集合情報をストローク線を描画する
                    System.Drawing.Point[] points = penPressure.DrawingPointCollection.ToArray();
                    // 線形態(スムージングを行うか)に応じて、線を描画するグラフィックスのメソッドを切り替える
                    if (drawObj.IsSmoothing && points.Length >= 3) {
                        g.DrawCurve(pen, points);
                    } else {
                        // 筆圧指数と先端形状、直線表示に合わせて補正したペンを使ってストローク線を描画する
                        g.DrawLines(pen, points);
                    }
                }
            }
        }


        /// <summary>
        /// ストローク描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <param name="stroke">描画オブジェクト構成要素:ストローク</param>
        private static void DrawStrokeForNomal(Graphics g, DrawingObject.StrokeDrawingObjectViewModel drawObj, DrawingObject.DrawingStroke stroke)
        {
            // ストローク線の描画に使うペンオブジェクト作成
            using (System.Drawing.Pen pen = CreateStrokeDrawPen(drawObj))
            {
                // 先端形状に応じて線の描画に使うペンオブジェクトを更新する
                if (drawObj.StartTipStyle != TipStyle.None)
                {
                    // The cap is built with presFact 1, so no pressure scaling is applied to tips
                    // on this path.
                    pen.StartCap = System.Drawing.Drawing2D.LineCap.Custom;
                    using (var startCap = GetCustomLineCap(drawObj.StartTipStyle, 1.0f))
                    {
                        pen.CustomStartCap = startCap;
                    }
                }
                if (drawObj.EndTipStyle != TipStyle.None)
                {
                    pen.EndCap = System.Drawing.Drawing2D.LineCap.Custom;
                    using (var endCap = GetCustomLineCap(drawObj.EndTipStyle, 1.0f))
                    {
                        pen.CustomEndCap = endCap;
                    }
                }
                
                // 線の種類に応じて線の描画に使うペンオブジェクトを更新する
                if (drawObj.Style != PenStyle.Solid)
                {
                    pen.DashStyle = GetDashStyle(drawObj.Style);
                }

                // A stroke with no points draws nothing. A single point was already extended to
                // two by DrawStroke.
                System.Drawing.Point[] points = stroke.DrawingPoints.ToArray();
                if (points.Length > 0) {
                    // 線形態(スムージングを行うか)に応じて、線を描画するGraphics系メソッドを切り替える
                    if (drawObj.IsSmoothing && points.Length >= 3) {
                        g.DrawCurve(pen, points);
                    } else {
                        g.DrawLines(pen, points);
                    }
                }
            }
        }

        /// <summary>
        /// 直線描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        private static void DrawLine(Graphics g, DrawingObject.LineDrawingObjectViewModel drawObj)
        {
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter)
            {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            // The pen already carries colour, alpha and integer width from CreateLineDrawPen. Only
            // the caps for configured tips are replaced below.
            using (var pen = CreateLineDrawPen(drawObj))
            {
                // 先端形状に応じて線の描画に使うペンオブジェクトを更新する
                if (drawObj.StartTipStyle != TipStyle.None)
                {
                    pen.StartCap = System.Drawing.Drawing2D.LineCap.Custom;
                    using (var startCap = GetCustomLineCap(drawObj.StartTipStyle, 1.0f))
                    {
                        pen.CustomStartCap = startCap;
                    }
                }
                if (drawObj.EndTipStyle != TipStyle.None)
                {
                    pen.EndCap = System.Drawing.Drawing2D.LineCap.Custom;
                    using (var endCap = GetCustomLineCap(drawObj.EndTipStyle, 1.0f))
                    {
                        pen.CustomEndCap = endCap;
                    }
                }
                // 線の種類に応じて線の描画に使うペンオブジェクトを更新する
                pen.DashStyle = GetDashStyle(drawObj.PenStyle);
                
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
                g.DrawLine(pen, drawObj.StartPosition.ToDrawingPoint(), drawObj.EndPosition.ToDrawingPoint());
            }
        }
        
        /// <summary>
        /// 矩形描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        private static void DrawRectangle(Graphics g, DrawingObject.RectangleDrawingObjectViewModel drawObj)
        {
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter)
            {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            using (var pen = CreateShapeDrawPen(drawObj))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
                System.Drawing.RectangleF rect = drawObj.Bounds.ToRectangleF();
                // Only a dimension of exactly 1 is changed, e.g. a width of 1 becomes 0.2; every
                // other width is drawn as it is.
                if(rect.Width == 1) {
                    // 伸ばし等でmsに弾き出される値になってる可能性を考慮して、それっぽい補正を入れておく(その場合はhがおかしくなっている場合もあり)
                    rect.Width /= 5;
                }
                if(rect.Height == 1) {
                    // 伸ばし等でmsに弾き出される値になってる可能性を考慮して、それっぽい補正を入れておく
                    rect.Height /= 5;
                }
                // The float overload is used so that a fractional size such as 0.2 reaches GDI+
                // without being rounded.
                g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
            }
        }
        
        /// <summary>
        /// 楕円描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        private static void DrawEllipse(Graphics g, DrawingObject.EllipseDrawingObjectViewModel drawObj)
        {
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter)
            {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            using (var pen = CreateShapeDrawPen(drawObj))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
                g.DrawEllipse(pen, drawObj.Bounds.ToRectangle());
            }
        }

        /// <summary>
        /// 図形描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        private static void DrawShape(Graphics g, DrawingObject.ShapeDrawingObjectViewModel drawObj)
        {
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter)
            {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            // The pen and the path are both disposed when this block ends.
            using (var pen = CreateShapeDrawPen(drawObj))
            using (var path = drawObj.GetGraphicsPath(null, null, 0, null, 1d))   // the caller has rotated g
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
                g.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// 三角形描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        private static void DrawTriangle(Graphics g, DrawingObject.TriangleDrawingObjectViewModel drawObj)
        {
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter) {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            using (var pen = CreateShapeDrawPen(drawObj))
            using (var path = new System.Drawing.Drawing2D.GraphicsPath()) {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
                // The method fills the empty path created here; the path stays owned and disposed
                // by this method.
                drawObj.SetTriangleGrapicsPath(path);
                g.DrawPath(pen, path);
            }
        }


        /// <summary>
        /// テキスト描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        private static void DrawText(Graphics g, DrawingObject.TextDrawingObjectViewModel drawObj)
        {
            // Text is anti-aliased separately from shapes through TextRenderingHint.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            // 大きくして描画する場合にテキストの拡大率、図形の拡大率を合わせるために適用
            var xScale = drawObj.Bounds.Width / drawObj.OriginalBounds.Width;
            // Scales compare the current bounds with the bounds the text was laid out in, e.g. an
            // original height of 20 stretched to 40 gives yScale 2.
            var yScale = drawObj.Bounds.Height / drawObj.OriginalBounds.Height;
            // The font size follows only the vertical scale, e.g. 12 × 2 = 24 pixels. Horizontal
            // stretching affects only the offset below.
            var fontSize = (float)(drawObj.FontSize * yScale);
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter)
            {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            // Fade is applied after the highlighter, so when both are set the fade alpha wins.
            if (drawObj.IsFade)
            {
                color = Color.FromArgb(drawObj.AlphaValueForFade, color);
            }
            // GraphicsUnit.Pixel makes fontSize a pixel height, in the same units as the scaled
            // bounds.
            using (Font font = new Font(drawObj.FontFamilyName, fontSize, drawObj.FontStyle, GraphicsUnit.Pixel))
            using(SolidBrush fillBrush = new SolidBrush(color))
            {
                var textOffset = drawObj.TextDrawOffset;
                // The stored offset is scaled per axis, e.g. offset (4, 2) with xScale 2 and
                // yScale 1.5 places the text 8 right and 3 down from Bounds.Location.
                System.Drawing.PointF pt = new System.Drawing.PointF((float)(drawObj.Bounds.Location.X + textOffset.X*xScale),
                                                                     (float)(drawObj.Bounds.Location.Y + textOffset.Y*yScale));
                // GenericTypographic leaves out the extra padding that the default string format
                // adds around drawn text.
                g.DrawString(drawObj.Text, font, fillBrush, pt, StringFormat.GenericTypographic); // 開始位置は少し上下左右にずらして調整
            }
        }
        
        /// <summary>
        /// イメージ描画オブジェクトを描画する。
        /// </summary>
        /// <param name="g">描画に使用するグラフィック</param>
        /// <param name="drawObj">描画オブジェクト</param>
        private static void DrawImage(Graphics g, DrawingObject.ImageDrawingObjectViewModel drawObj)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
            // Rect is a struct, so changing this local copy leaves drawObj.Bounds untouched.
            Rect bounds = drawObj.Bounds;
            // 矩形の描画が画像領域より小さい場合、余白が発生するので
            // 画像の比率に合わせて中央にセンタリングして画像を表示する。
            if (drawObj.OriginalImageSize.Width < 40)
            {
                // Example: an image 20 wide in bounds 100 wide gives xScale 2.5 and width 50, so X
                // moves right by 25 and the image is centred.
                var xScale = bounds.Width / 40;
                var width = drawObj.OriginalImageSize.Width * xScale;
                bounds.X += (bounds.Width - width)/2;
                bounds.Width = width;
            }
            // The height gets the same threshold of 40 on its own, so one axis can be shrunk while
            // the other fills the bounds.
            if (drawObj.OriginalImageSize.Height < 40)
            {
                var yScale = bounds.Height / 40;
                var height = drawObj.OriginalImageSize.Height * yScale;
                bounds.Y += (bounds.Height - height) / 2;
                bounds.Height = height;
            }
            // 画像を描画する
            if (drawObj.Image != null)
            {
                // When Image is null nothing is drawn, though the bounds were still computed.
                g.DrawImage((System.Drawing.Image)drawObj.Image, bounds.ToRectangle());
            }
        }


        /// <summary>
        /// 先端描画に使うペンオブジェクトの作成
        /// </summary>
        /// <param name="style">先端形状指定情報</param>
        /// <param name="presFact">筆圧変数(1.0f未満であれば指定なし)デフォルト指定なし</param>
        /// <returns>先端形状情報を含んだペンオブジェクト</returns>
        private static System.Drawing.Drawing2D.CustomLineCap GetCustomLineCap(TipStyle style, float presFact = 1.0f)
        {
            System.Drawing.Drawing2D.CustomLineCap customCap = null;
            System.Drawing.Drawing2D.GraphicsPath gpath = new System.Drawing.Drawing2D.GraphicsPath();
            
            // 筆圧変数Fact補正
            if (presFact == 0.0f)
            {
                // This guard keeps the division below from dividing by zero.
                presFact = 1.0f;        // 筆圧未設定に対し"1.0f"を設定
            }
            // Example: presFact 0.5 gives scale 2, doubling the cap so it keeps its size against a
            // pen that is half as wide.
            var scale = 1.0f / presFact;        // 筆圧による線の太さ係数

            switch (style)
            {
                // Cap coordinates are in multiples of the pen width, so this circle spans four pen
                // widths around the line end.
                case TipStyle.Circle:
                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle(-2, -2, 4, 4);
                    gpath.AddEllipse(rect);
                    break;

                case TipStyle.Diamond:
                    var diamondPoints = new System.Drawing.Point[]
                    {
                        new System.Drawing.Point(0, 2),
                        new System.Drawing.Point(-2, 0),
                        new System.Drawing.Point(0, -2),
                        new System.Drawing.Point(2, 0),
                    };
                    gpath.AddPolygon(diamondPoints);
                    break;

                // SharpTriangle is an open V of two lines meeting at the origin, not a closed
                // shape.
                case TipStyle.SharpTriangle:
                    var stripePoints = new System.Drawing.Point[]
                    {
                        new System.Drawing.Point(-2, -2),
                        new System.Drawing.Point(0, 0),
                        new System.Drawing.Point(2, -2),
                    };
                    gpath.AddLines(stripePoints);
                    break;

            }

            // 先端形状のスケーリング実施
            System.Drawing.Drawing2D.Matrix scaleMatrix = new System.Drawing.Drawing2D.Matrix();
            // The whole path is scaled about the origin, e.g. scale 2 turns the 4-unit circle into
            // an 8-unit one. For Triangle the path is still empty and the transform has no effect.
            scaleMatrix.Scale(scale, scale);
            gpath.Transform(scaleMatrix);
            scaleMatrix.Dispose();

            // Circle and Diamond use the path as a fill path, so they are solid shapes.
            // SharpTriangle uses it as a stroke path, so it is drawn as lines. Triangle ignores
            // the path and uses an arrow cap of width and height 4 × scale. Any other style leaves
            // the result null.
            switch (style)
            {
                case TipStyle.Circle:
                case TipStyle.Diamond:
                    customCap = new System.Drawing.Drawing2D.CustomLineCap(gpath, null);
                    break;

                case TipStyle.SharpTriangle:
                    customCap = new System.Drawing.Drawing2D.CustomLineCap(null, gpath);
                    break;

                case TipStyle.Triangle:
                    customCap = new System.Drawing.Drawing2D.AdjustableArrowCap(4.0f * scale, 4.0f * scale);
                    break;

            }

            // The path is disposed here once the cap has been built from it.
            gpath.Dispose();
            return customCap;
        }

        /// <summary>
        /// ペンオブジェクトの線種形状更新
        /// </summary>
        /// <param name="style">線種形状情報</param>
        /// <returns>ペンオブジェクトの線種形状情報</returns>
        private static System.Drawing.Drawing2D.DashStyle GetDashStyle(PenStyle style)
        {
            // Styles not listed in the switch keep the Solid default.
            System.Drawing.Drawing2D.DashStyle dashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            switch (style)
            {
                case PenStyle.Solid:
                    dashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
                case PenStyle.Dot:
                    dashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
                case PenStyle.Dash:
                    dashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case PenStyle.DashDot:
                    dashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                    break;
                case PenStyle.DashDotDot:
                    dashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    break;
            }
            return dashStyle;
        }


        /// <summary>
        /// 描画オブジェクトをメインパネルへの描画に使うペンオブジェクトを生成する。
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <returns>ペンオブジェクト</returns>
        public static System.Drawing.Pen CreateDrawPen(DrawingObject.DrawingObjectViewModel drawObj)
        {
            // The same dispatch as DrawObject, but returning a new pen that the caller must
            // dispose.
            if (drawObj.Type == DrawingObjectType.Stroke)
            {
                DrawingObject.StrokeDrawingObjectViewModel target = (DrawingObject.StrokeDrawingObjectViewModel)drawObj;
                return CreateStrokeDrawPen(target);
            }
            else if (drawObj.Type == DrawingObjectType.Shape)
            {
                DrawingObject.ShapeDrawingObjectViewModel shapeObj = (DrawingObject.ShapeDrawingObjectViewModel)drawObj;
                if (shapeObj.ShapeType == ShapeType.Line)
                {
                    DrawingObject.LineDrawingObjectViewModel target = (DrawingObject.LineDrawingObjectViewModel)shapeObj;
                    return CreateLineDrawPen(target);
                }
                else
                {
                    // Every shape except a line, rectangles, ellipses and triangles included, gets
                    // the shape pen.
                    return CreateShapeDrawPen(shapeObj);
                }
            }
            else if (drawObj.Type == DrawingObjectType.Text)
            {
                DrawingObject.TextDrawingObjectViewModel target = (DrawingObject.TextDrawingObjectViewModel)drawObj;
                return CreateTextDrawPen(target);
            }
            else
            {
                // Images and any other type get no pen, so callers must handle null.
                return null;
            }
        }
        
        
        /// <summary>
        /// ストローク描画オブジェクトをメインパネルへの描画に使うペンオブジェクトを生成する。
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <returns>ペンオブジェクト</returns>
        public static System.Drawing.Pen CreateStrokeDrawPen(DrawingObject.StrokeDrawingObjectViewModel drawObj)
        {
            // 0xA0 is 160 of 255, so a highlighter is drawn at about 63% opacity unless fading
            // supplies its own alpha.
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter)
            {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            if (drawObj.IsFade)
            {
                color = Color.FromArgb(drawObj.AlphaValueForFade, color);
            }
            // Thickness is truncated to an int before use, e.g. 2.7 becomes a width of 2.
            System.Drawing.Pen pen = new System.Drawing.Pen(color, (int)drawObj.Thickness)
            {
                // 線の結合時のデフォルト形状は丸にする
                LineJoin = System.Drawing.Drawing2D.LineJoin.Round,
                StartCap = System.Drawing.Drawing2D.LineCap.Round,
                EndCap = System.Drawing.Drawing2D.LineCap.Round
            };
            // Highlighter strokes get square ends in place of the round ones set just above.
            if (drawObj.IsHighlighter)
            {
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
            }
            return pen;
        }
        
        /// <summary>
        /// 図形描画オブジェクトをメインパネルへの描画に使うペンオブジェクトを生成する。
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <returns>ペンオブジェクト</returns>
        public static System.Drawing.Pen CreateShapeDrawPen(DrawingObject.ShapeDrawingObjectViewModel drawObj)
        {
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter)
            {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            if (drawObj.IsFade)
            {
                color = Color.FromArgb(drawObj.AlphaValueForFade, color);
            }
            // A highlighter shape gets bevelled joins and flat ends; every other shape gets round
            // ones.
            return new System.Drawing.Pen(color, (int)drawObj.Thickness)
                       {
                           // 線の結合時のデフォルト形状は丸にする
                           LineJoin = drawObj.IsHighlighter ? System.Drawing.Drawing2D.LineJoin.Bevel : System.Drawing.Drawing2D.LineJoin.Round,
                           StartCap = drawObj.IsHighlighter ? System.Drawing.Drawing2D.LineCap.Flat : System.Drawing.Drawing2D.LineCap.Round,
                           EndCap = drawObj.IsHighlighter ? System.Drawing.Drawing2D.LineCap.Flat : System.Drawing.Drawing2D.LineCap.Round
                       };
        }
        
        /// <summary>
        /// 直線描画オブジェクトをメインパネルへの描画に使うペンオブジェクトを生成する。
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <returns>ペンオブジェクト</returns>
        public static System.Drawing.Pen CreateLineDrawPen(DrawingObject.LineDrawingObjectViewModel drawObj)
        {
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsHighlighter)
            {
                // 線の色に透過値を設定
                color = Color.FromArgb(HILIGHT_ALPHA_VALUE, color);
            }
            if (drawObj.IsFade)
            {
                color = Color.FromArgb(drawObj.AlphaValueForFade, color);
            }
            // Joins are round whether or not the line is a highlighter; only the caps change.
            return new System.Drawing.Pen(color, (int)drawObj.Thickness)
                       {
                           // 線の結合時のデフォルト形状は丸にする
                           LineJoin = System.Drawing.Drawing2D.LineJoin.Round,
                           StartCap = drawObj.IsHighlighter ? System.Drawing.Drawing2D.LineCap.Flat : System.Drawing.Drawing2D.LineCap.Round,
                           EndCap = drawObj.IsHighlighter ? System.Drawing.Drawing2D.LineCap.Flat : System.Drawing.Drawing2D.LineCap.Round
                       };
        }
        
        /// <summary>
        /// テキスト描画オブジェクトをメインパネルへの描画に使うペンオブジェクトを生成する。
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <returns>ペンオブジェクト</returns>
        public static System.Drawing.Pen CreateTextDrawPen(DrawingObject.TextDrawingObjectViewModel drawObj)
        {
            Color color = drawObj.Color.ToDrawingColor();
            if (drawObj.IsFade)
            {
                color = Color.FromArgb(drawObj.AlphaValueForFade, color);
            }
            // Text pens ignore highlighter and thickness; Pen(Color) produces a width of 1.
            return new System.Drawing.Pen(color);
        }
        #endregion
    }
}
