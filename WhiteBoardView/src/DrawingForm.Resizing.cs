/*
 * These members reposition and resize drawing objects during drag operations, mostly the children
 * of a group, and check that a proposed size still fits the drawing surface. They also draw the
 * raster-operation selection frame and switch the form between layered and normal window styles.
 * TransformDrawingObjectGroup is the central routine. For resize handles it scales each child
 * through CalculateResizedBounds, snaps line endpoints onto the new bounds, and passes rotated
 * children to ResizeGroupedRotatedDrawingObject, which records RotationAngle2. That angle later
 * steers the Move branch and GetAdjustedDrawingObjectBounds. The Initial* properties are filled
 * only while they are still null, so the first call of a drag fixes them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Interop;

using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;

using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace WhiteBoard.View
{
    /// <summary>
    /// 描画画面フォーム クラス<br/>
    /// 下位バージョンサポート用Visual Studio 2008 c#
    /// </summary>
    internal partial class DrawingForm : DrawingFormBase
    {
        // ==============================================
        // メソッド
        // ==============================================

        /// <summary>
        /// グループ変形<br/>
        /// 移動・サイズ変更に対するグループ配下の描画オブジェクトの位置・サイズを再計算してセットする
        /// </summary>
        /// <param name="groupObj"></param>
        /// <param name="handleType"></param>
        /// <param name="oldBounds"></param>
        private void TransformDrawingObjectGroup(
            DrawingObjectGroupViewModel groupObj,
            SelectionHandleType handleType,
            RectangleF oldBounds)
        {
            // In the Move branch, sx and sy are the group's current size divided by its original
            // size. dx and dy are a child's original offset from the group's original corner.
            double sx, sy, dx, dy;

            // Handles that are neither Move nor a resize type (IsResize false) reach the return
            // below and change nothing.
            if (handleType != SelectionHandleType.Move)
            {
                if (handleType.IsResize())
                {
                    foreach (var obj in groupObj.DrawingObjects)
                    {
                        // InitialBounds is set only while it is null, so the many calls of one
                        // drag keep the bounds from the first call.
                        if (!obj.InitialBounds.HasValue)
                        {
                            obj.InitialBounds = obj.Bounds;
                        }

                        // Each child is rebuilt from its OriginalBounds plus offsets rather than
                        // from its current Bounds, so successive mouse steps do not compound
                        // scaling on top of scaling.
                        obj.Bounds = CalculateResizedBounds(obj, groupObj);
                        // A line's endpoints must be moved onto corners of the new bounds, because
                        // Bounds alone does not say which diagonal the line runs along.
                        LineDrawingObjectViewModel line = obj as LineDrawingObjectViewModel;
                        if (line != null)
                        {
                            if (!line.InitialStartPosition.HasValue)
                            {
                                line.InitialStartPosition = line.StartPosition;
                            }

                            if (!line.InitialEndPosition.HasValue)
                            {
                                line.InitialEndPosition = line.EndPosition;
                            }

                            // Floored coordinates are compared before the endpoints move. For
                            // example, start Y 10.2 and end Y 10.9 both floor to 10, so the line
                            // counts as horizontal and is flattened below.
                            bool isYEqual = (int)Math.Floor(line.StartPosition.Y) == (int)Math.Floor(line.EndPosition.Y);
                            bool isXEqual = (int)Math.Floor(line.StartPosition.X) == (int)Math.Floor(line.EndPosition.X);

                            // The direction is read from the old endpoints and preserved. A line
                            // running right and down maps to TopLeft→BottomRight, and one rising
                            // to the right maps to BottomLeft→TopRight. Equal X or equal Y values
                            // fall into the else branches.
                            if (line.StartPosition.X < line.EndPosition.X)
                            {
                                if (line.StartPosition.Y < line.EndPosition.Y)
                                {
                                    line.StartPosition = obj.Bounds.TopLeft;
                                    line.EndPosition = obj.Bounds.BottomRight;
                                }
                                else
                                {
                                    line.StartPosition = obj.Bounds.BottomLeft;
                                    line.EndPosition = obj.Bounds.TopRight;
                                }
                            }
                            else
                            {
                                if (line.StartPosition.Y < line.EndPosition.Y)
                                {
                                    line.StartPosition = obj.Bounds.TopRight;
                                    line.EndPosition = obj.Bounds.BottomLeft;
                                }
                                else
                                {
                                    line.StartPosition = obj.Bounds.BottomRight;
                                    line.EndPosition = obj.Bounds.TopLeft;
                                }
                            }

                            // 水平・垂直付近でのドラッグ＆ドロップで角度がガタつくのを防止する
                            if (isYEqual)
                            {
                                // CalculateResizedBounds gives every child a height of at least 1.
                                // Without this step, a horizontal line would end up with its ends
                                // one unit apart vertically.
                                line.EndPosition = new Point(line.EndPosition.X, line.StartPosition.Y);
                            }
                            if (isXEqual)
                            {
                                line.EndPosition = new Point(line.StartPosition.X, line.EndPosition.Y);
                            }
                            // The end point is passed through GetRevisedEndPosition together with
                            // the start point. The Rect(Point, Point) constructor then spans both
                            // points in either order, so Bounds matches the final line.
                            line.EndPosition = LineDrawingObjectViewModel.GetRevisedEndPosition(line.StartPosition, line.EndPosition);
                            obj.Bounds = new Rect(line.StartPosition, line.EndPosition);
                        }

                        // 回転されている描画オブジェクトはグループリサイズ用に再計算する
                        if ((obj.RotationAngle != 0 &&
                            (obj.Type == DrawingObjectType.Stroke || obj.Type == DrawingObjectType.Image)) ||
                            (obj.Type == DrawingObjectType.Shape &&
                            ((ShapeDrawingObjectViewModel)obj).ShapeType != ShapeType.Line))
                        {
                            double? rotationAngle2 = obj.RotationAngle2;
                            // The condition above admits every non-line shape, rotated or not, but
                            // this call returns false when RotationAngle is 0, so unrotated shapes
                            // keep the scaled bounds. RotationAngle2 is saved beforehand because
                            // the call overwrites it, and the saved value goes into
                            // InitialRotationAngle2 only while that is null.
                            if (ResizeGroupedRotatedDrawingObject(obj))
                            {
                                if (!obj.InitialRotationAngle2.HasValue)
                                {
                                    obj.InitialRotationAngle2 = rotationAngle2;
                                }
                            }
                        }
                    }
                }

                // Resize handling ends here; the code below runs only for Move.
                return;
            }

            // If the group's size differs from its original size, child offsets are scaled. For
            // example, an original width of 200 and a current width of 300 give sx 1.5, so a child
            // 40 units right of the group's origin lands 60 units right.
            sx = groupObj.Bounds.Width / groupObj.OriginalBounds.Width;
            sy = groupObj.Bounds.Height / groupObj.OriginalBounds.Height;

            foreach (var obj in groupObj.DrawingObjects)
            {
                if (!obj.InitialBounds.HasValue)
                {
                    obj.InitialBounds = obj.Bounds;
                }

                // A child that already has RotationAngle2 from an earlier rotated-group resize
                // keeps its size and computed placement. It is only shifted by the group's
                // movement since oldBounds; for example, a group X change from 100 to 130 adds 30
                // to the child's X.
                if (obj.RotationAngle2.HasValue)
                {
                    obj.Bounds = new Rect(obj.Bounds.X + (groupObj.Bounds.X - oldBounds.X),
                        obj.Bounds.Y + (groupObj.Bounds.Y - oldBounds.Y), obj.Bounds.Width, obj.Bounds.Height);
                }
                else
                {
                    // Other children are placed from their original offset plus PositionOffset,
                    // scaled by the group factors, while keeping their current width and height.
                    dx = obj.OriginalBounds.X - groupObj.OriginalBounds.X;
                    dy = obj.OriginalBounds.Y - groupObj.OriginalBounds.Y;

                    var offset = obj.PositionOffset ?? new Point();
                    obj.Bounds = new Rect(
                        groupObj.Bounds.X + ((dx + offset.X) * sx),
                        groupObj.Bounds.Y + ((dy + offset.Y) * sy),
                        obj.Bounds.Width, obj.Bounds.Height);
                }

                // Line endpoints are re-snapped exactly as in the resize branch, so a moved line
                // stays on the same diagonal and stays flat when it was horizontal or vertical.
                LineDrawingObjectViewModel line = obj as LineDrawingObjectViewModel;
                if (line != null)
                {
                    if (!line.InitialStartPosition.HasValue)
                    {
                        line.InitialStartPosition = line.StartPosition;
                    }

                    if (!line.InitialEndPosition.HasValue)
                    {
                        line.InitialEndPosition = line.EndPosition;
                    }

                    bool isYEqual = (int)Math.Floor(line.StartPosition.Y) == (int)Math.Floor(line.EndPosition.Y);
                    bool isXEqual = (int)Math.Floor(line.StartPosition.X) == (int)Math.Floor(line.EndPosition.X);

                    if (line.StartPosition.X < line.EndPosition.X)
                    {
                        if (line.StartPosition.Y < line.EndPosition.Y)
                        {
                            line.StartPosition = obj.Bounds.TopLeft;
                            line.EndPosition = obj.Bounds.BottomRight;
                        }
                        else
                        {
                            line.StartPosition = obj.Bounds.BottomLeft;
                            line.EndPosition = obj.Bounds.TopRight;
                        }
                    }
                    else
                    {
                        if (line.StartPosition.Y < line.EndPosition.Y)
                        {
                            line.StartPosition = obj.Bounds.TopRight;
                            line.EndPosition = obj.Bounds.BottomLeft;
                        }
                        else
                        {
                            line.StartPosition = obj.Bounds.BottomRight;
                            line.EndPosition = obj.Bounds.TopLeft;
                        }
                    }

                    // 水平・垂直付近でのドラッグ＆ドロップで角度がガタつくのを防止する
                    if (isYEqual)
                    {
                        line.EndPosition = new Point(line.EndPosition.X, line.StartPosition.Y);
                    }
                    if (isXEqual)
                    {
                        line.EndPosition = new Point(line.StartPosition.X, line.EndPosition.Y);
                    }
                    line.EndPosition = LineDrawingObjectViewModel.GetRevisedEndPosition(line.StartPosition, line.EndPosition);
                    obj.Bounds = new Rect(line.StartPosition, line.EndPosition);
                }
            }
        }

        /// <summary>
        /// 描画オブジェクトの最小サイズ取得
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <returns>最小サイズ</returns>
        private Size GetMinimumDrawingObjectSize(DrawingObjectViewModel drawObj)
        {
            // Non-text objects get a square of MIN_DRAWOBJ_SIZE. Text objects use the measured
            // extent of their text at _minFontSize instead.
            Size size = new Size(MIN_DRAWOBJ_SIZE, MIN_DRAWOBJ_SIZE);
            if (drawObj.Type == DrawingObjectType.Text)
            {
                // The cast relies on every object typed Text being a TextDrawingObjectViewModel;
                // any other class would throw InvalidCastException.
                TextDrawingObjectViewModel textObj = (TextDrawingObjectViewModel)drawObj;

                // デバイス コンテキストの情報をもとに描画領域の矩形サイズを返す
                System.Windows.Size sizef = TextDrawingObjectViewModel.CalculateSize(
                    this.BackBuffer.DeviceContext,
                    textObj.Text, textObj.FontFamilyName, _minFontSize, textObj.FontStyle);

                // Rounding up keeps the minimum from clipping the text; for example, 12.3 × 8.1
                // becomes 13 × 9.
                size = new Size((int)Math.Ceiling(sizef.Width), (int)Math.Ceiling(sizef.Height));
            }

            return size;
        }

        /// <summary>
        /// リサイズされた矩形サイズ計算<br/>
        /// マウスドラッグに対する矩形サイズを計算する<br/>
        /// マウスオーバー時に全オブジェクトに対して行う<br/>
        /// 選択方向に関してはSelectionHandleのフィールドの値を利用する
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <param name="groupObj">親のグループ描画オブジェクト</param>
        /// <returns>矩形サイズ</returns>
        private Rect CalculateResizedBounds(
            DrawingObjectViewModel drawObj,
            DrawingObjectGroupViewModel groupObj, Rect? groupBounds = null)
        {
            // Callers can pass a candidate group rectangle to compute child bounds without first
            // assigning it to the group; otherwise the group's current Bounds is used.
            if (!groupBounds.HasValue)
            {
                groupBounds = groupObj.Bounds;
            }

            double sx;
            double sy;

            double dx;
            double dy;

            // Example: group original (100,100,200,100) and target (100,100,300,50) give sx 1.5
            // and sy 0.5. A child originally at (140,120,40,20) with no offsets gets X 160, Y 110,
            // width 60, height 10.
            sx = groupBounds.Value.Width / groupObj.OriginalBounds.Width;
            sy = groupBounds.Value.Height / groupObj.OriginalBounds.Height;

            dx = drawObj.OriginalBounds.X - groupObj.OriginalBounds.X;
            dy = drawObj.OriginalBounds.Y - groupObj.OriginalBounds.Y;

            // Offsets are added in original, unscaled units before scaling, and a null offset
            // counts as zero.
            var po = drawObj.PositionOffset ?? new Point();
            var so = drawObj.SizeOffset ?? new Point();

            // Width and height never drop below 1, whatever the scale factors.
            return new Rect(
                groupBounds.Value.X + ((dx + po.X) * sx),
                groupBounds.Value.Y + ((dy + po.Y) * sy),
                Math.Max((drawObj.OriginalBounds.Width + so.X) * sx, 1),
                Math.Max((drawObj.OriginalBounds.Height + so.Y) * sy, 1));	// 回転で破綻しかねないため保護
        }

        /// <summary>
        /// リサイズされた（回転している）描画オブジェクトのリサイズ計算
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <param name="g">描画領域グラフィックオブジェクト</param>
        /// <returns>true 回転されている（グループリサイズ対象）、false 回転されていない（グループリサイズ対象でない）</returns>
        private bool ResizeGroupedRotatedDrawingObject(DrawingObjectViewModel drawObj, Graphics g = null)
        {
            // Returning false tells TransformDrawingObjectGroup to keep the bounds already
            // produced by CalculateResizedBounds.
            if (drawObj.RotationAngle == 0)
            {
                return false;
            }

            DrawingObjectGroupViewModel groupObj = drawObj.OwnerGroup;
            if (groupObj == null)
            {
                return false;
            }

            double dx;
            double dy;

            double sx;
            double sy;

            Point po = drawObj.PositionOffset ?? new Point();
            Point so = drawObj.SizeOffset ?? new Point();

            // Here dx and dy are the group's own translation, not a child offset as in
            // CalculateResizedBounds.
            dx = groupObj.Bounds.X - groupObj.OriginalBounds.X;
            dy = groupObj.Bounds.Y - groupObj.OriginalBounds.Y;

            sx = groupObj.Bounds.Width / groupObj.OriginalBounds.Width;
            sy = groupObj.Bounds.Height / groupObj.OriginalBounds.Height;

            // A square original counts as horizontal. The orientation decides which edge of the
            // transformed shape is used to measure its new angle.
            bool isHorizontalOriginalBounds = drawObj.OriginalBounds.Width >= drawObj.OriginalBounds.Height;

            using (GraphicsPath path = new GraphicsPath())
            using (GraphicsPath newPath = new GraphicsPath())
            using (Matrix mx = new Matrix())
            {
                // OriginalBoundsを回転マトリックスで変形してPath
                Rect newOriginalBounds = new Rect(
                    drawObj.OriginalBounds.X + po.X + dx,
                    drawObj.OriginalBounds.Y + po.Y + dy,
                    drawObj.OriginalBounds.Width + so.X,
                    drawObj.OriginalBounds.Height + so.Y);

                // GraphicsPath.AddRectangle adds the corners in the order top-left, top-right,
                // bottom-right, bottom-left. The point indexes used below depend on that order.
                path.AddRectangle(newOriginalBounds.ToRectangleF());
                // When a Graphics is supplied, each stage is drawn in its own color: red original,
                // blue rotated, green scaled, purple unrotated, dark gray pivot and bounds,
                // magenta final bounds.
                if (g != null)
                {
                    using (Pen pen = new Pen(Color.Red, 2f))
                        g.DrawPath(pen, path);
                }

                mx.Reset();
                // Matrix.RotateAt takes degrees and turns the rectangle about the center of its
                // own bounding box.
                mx.RotateAt((float)drawObj.RotationAngle, path.GetBounds().Center());
                path.Transform(mx);

                if (g != null)
                {
                    using (Pen pen = new Pen(Color.Blue, 2f))
                        g.DrawPath(pen, path);
                }

                newPath.AddPath(path, true);

                // 回転マトリックスがかかったPathに拡大縮小マトリックスを適用
                mx.Reset();
                // GDI+ prepends each operation by default, so points are first shifted by the
                // negated group corner, then scaled, then shifted back. The result is scaling
                // about the group's top-left corner. Unequal sx and sy turn a rotated rectangle
                // into a parallelogram, which is why the angle is measured again.
                mx.Translate((float)groupObj.Bounds.X, (float)groupObj.Bounds.Y);
                mx.Scale((float)sx, (float)sy);
                mx.Translate(-(float)groupObj.Bounds.X, -(float)groupObj.Bounds.Y);
                newPath.Transform(mx);

                if (g != null)
                {
                    using (Pen pen = new Pen(Color.Green, 2f))
                        g.DrawPath(pen, newPath);
                }

                // 回転されていたら逆回転する

                /*
                 *  0：左上
                    1：右上
                    2：右下
                    3：左下
                */
                double newAngle = 0d;
                // The angle is taken from the top edge (point 0 to point 1); for example, an edge
                // from (0,0) to (100,100) gives 45°. The vertical case uses the left edge (point 0
                // to point 3) minus 90, because an unrotated left edge points straight down,
                // giving 90 − 90 = 0.
                if (isHorizontalOriginalBounds)
                {
                    float ax = newPath.PathPoints[1].X - newPath.PathPoints[0].X;
                    float ay = newPath.PathPoints[1].Y - newPath.PathPoints[0].Y;

                    double rad = Math.Atan2(ay, ax);
                    newAngle = rad * 180 / Math.PI;
                }
                else
                {
                    float ax = newPath.PathPoints[3].X - newPath.PathPoints[0].X;
                    float ay = newPath.PathPoints[3].Y - newPath.PathPoints[0].Y;

                    double rad = Math.Atan2(ay, ax);
                    newAngle = rad * 180 / Math.PI;
                    newAngle -= 90;
                }

                mx.Reset();
                // Rotating back by the measured angle about the new center leaves a nearly
                // axis-aligned shape whose corners can be read as bounds.
                mx.RotateAt(-(float)newAngle, newPath.GetBounds().Center());
                newPath.Transform(mx);

                {
                    // RotationAngle2 keeps the measured angle; the Move branch and
                    // GetAdjustedDrawingObjectBounds read it later.
                    drawObj.RotationAngle2 = newAngle;

                    if (g != null)
                    {
                        using (Pen pen = new Pen(Color.Purple, 2f))
                            g.DrawPath(pen, newPath);
                    }

                    Rect newBounds;
                    // Horizontal case: X is the midpoint of the left edge's two X values, since a
                    // sheared left edge leans. Vertical case: Y is the midpoint of the top edge.
                    // Width always comes from the top edge and height from the left edge, and
                    // Math.Abs makes corner order irrelevant.
                    if (isHorizontalOriginalBounds)
                    {
                        newBounds = new Rect(
                            newPath.PathPoints[0].X + ((newPath.PathPoints[3].X - newPath.PathPoints[0].X) / 2),
                            newPath.PathPoints[0].Y,
                            Math.Abs(newPath.PathPoints[1].X - newPath.PathPoints[0].X),        // 注意：異常値になる場合（大きさを無限に大きくしていくと座標はint.MaxValueになる）あり
                            Math.Abs(newPath.PathPoints[3].Y - newPath.PathPoints[0].Y));
                    }
                    else
                    {
                        newBounds = new Rect(
                            newPath.PathPoints[0].X,
                            newPath.PathPoints[0].Y + ((newPath.PathPoints[1].Y - newPath.PathPoints[0].Y) / 2),
                            Math.Abs(newPath.PathPoints[1].X - newPath.PathPoints[0].X),        // 注意：異常値になる場合（大きさを無限に大きくしていくと座標はint.MaxValueになる）あり
                            Math.Abs(newPath.PathPoints[3].Y - newPath.PathPoints[0].Y));
                    }

                    // 回転の基点を描画
                    if (g != null)
                    {
                        using (Pen pen = new Pen(Color.DarkGray, 2f))
                        {
                            g.DrawEllipse(pen, newPath.PathPoints[0].X - 5f, newPath.PathPoints[0].Y - 5f, 10f, 10f);
                            g.DrawRectangle(pen, newBounds.ToRectangle());
                        }
                    }

                    // The object's Bounds is replaced by the recomputed rectangle, and the method
                    // reports true.
                    drawObj.Bounds = newBounds;

                    if (g != null)
                    {
                        using (Pen pen = new Pen(Color.Magenta, 2f))
                            g.DrawRectangle(pen, newBounds.ToRectangle());
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 描画オブジェクト矩形（調整後）取得
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <returns>矩形サイズ</returns>
        private Rect GetAdjustedDrawingObjectBounds(DrawingObjectViewModel drawObj)
        {
            Rect bounds;
            // Only grouped objects that carry RotationAngle2 are adjusted; all others return their
            // Bounds unchanged.
            if (drawObj.OwnerGroup == null || drawObj.RotationAngle2 == null)
            {
                return drawObj.Bounds;
            }

            using (GraphicsPath path = drawObj.GetGraphicsPath(0f, 0f))
            using (Matrix matrix = new Matrix())
            {
                Rect ownerBounds = drawObj.OwnerGroup.Bounds;
                RectangleF r = path.GetBounds();
                RectangleF r2 = r;
                float w = r.Width;
                float h = r.Height;

                // Left and top are pushed inside the owner group first, which can push the right
                // or bottom further out. The loop then shrinks the rectangle while keeping the w/h
                // ratio. For example, (0,0,100,50) inside an owner whose right edge is 80 becomes
                // 80 × 40.
                r2.X = (float)Math.Max(r2.X, ownerBounds.X);
                r2.Y = (float)Math.Max(r2.Y, ownerBounds.Y);
                // Edges are compared as truncated ints, so an overshoot of less than one unit ends
                // the loop.
                while ((int)r2.Right > (int)ownerBounds.Right || (int)r2.Bottom > (int)ownerBounds.Bottom)
                {
                    if (r2.Right > ownerBounds.Right)
                    {
                        r2.Width -= (float)(r2.Right - ownerBounds.Right);
                        r2.Height = r2.Width * h / w;
                    }
                    if (r2.Bottom > ownerBounds.Bottom)
                    {
                        r2.Height -= (float)(r2.Bottom - ownerBounds.Bottom);
                        r2.Width = r2.Height * w / h;
                    }
                }

                // These are the move and the scale that turn the path's bounds into the clamped
                // rectangle.
                float dx = r2.X - r.X;
                float dy = r2.Y - r.Y;
                float sx = r2.Width / r.Width;
                float sy = r2.Height / r.Height;

                // 親グループの領域内に収まるよう移動・縮小してから逆回転する
                matrix.Reset();
                matrix.Translate(dx, dy);
                // The bounds are read again after the move, so the scaling below is anchored at
                // the new top-left and that corner stays where clamping put it.
                path.Transform(matrix);

                r = path.GetBounds();   // 適用

                matrix.Reset();
                matrix.Translate(r.X, r.Y);
                matrix.Scale(sx, sy);
                matrix.Translate(-r.X, -r.Y);
                path.Transform(matrix);

                r = path.GetBounds();   // 適用

                matrix.Reset();
                // Rotating back by RotationAngle2 about the center gives the bounding box in
                // unrotated terms.
                matrix.RotateAt(
                    -(float)drawObj.RotationAngle2.Value,
                    r.Center());
                path.Transform(matrix);

                bounds = path.GetBounds().ToRect();
            }

            return bounds;
        }

        /// <summary>
        /// リサイズされた矩形の設定
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <param name="newBounds">矩形</param>
        /// <param name="handleType">操作方法</param>
        /// <returns>リサイズされた矩形が描画オブジェクトの領域内に収まっているか</returns>
        private bool SetResizedBounds(
            DrawingObjectViewModel drawObj, Rect newBounds, SelectionHandleType handleType)
        {
            if (drawObj.Type == DrawingObjectType.Group)
            {
                // For groups, only GestureResize is checked; group resizes through other handle
                // types are accepted unchecked.
                if (handleType == SelectionHandleType.GestureResize)
                {
                    // 描画領域外でも選択描画できるように

                    RectangleF clientRect = newBounds.ToRectangleF();
                    int margin = -15;

                    using (GraphicsPath path = new GraphicsPath())
                    using (Matrix mx = new Matrix())
                    {
                        // Because GDI+ prepends, the rectangle is scaled by _drawScale first and
                        // then shifted by the negated viewport. That puts it in the same space as
                        // backBufferRect.
                        mx.Translate(-_viewport.X, -_viewport.Y);
                        mx.Scale(_drawScale, _drawScale);

                        path.AddRectangle(clientRect);
                        path.Transform(mx);

                        clientRect = path.GetBounds();
                    }

                    // _backBuffer.Size is read under a lock on _backBuffer.
                    lock (_backBuffer)
                    {
                        // 拡大によって描画領域外にはみ出す場合はFalse

                        bool isScaleChanged = true;
                        // Shrinking in either dimension skips the fit test below, so a gesture can
                        // always make the group smaller.
                        if (newBounds.Width < drawObj.Bounds.Width || newBounds.Height < drawObj.Bounds.Height)
                        {
                            isScaleChanged = false;
                        }

                        RectangleF backBufferRect = new RectangleF(-_viewport.X, -_viewport.Y,
                            _backBuffer.Size.Width, _backBuffer.Size.Height);

                        // ビューポートで縮小 必ずマイナス指定
                        backBufferRect.Inflate(margin, margin);

                        if (isScaleChanged && !backBufferRect.Contains(clientRect))
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                RectangleF r = newBounds.ToRectangleF();
                // A positive margin lets a non-group object overhang the back buffer by up to 15
                // units on each side.
                int margin = 15;

                // The path is built at the candidate bounds and _drawScale, so the test uses the
                // shape's actual drawn extent rather than newBounds alone.
                using (GraphicsPath path = drawObj.GetGraphicsPath(
                    null, null, null, null, _drawScale, newBounds, 0, 0))
                {
                    r = path.GetBounds();
                }

                lock (_backBuffer)
                {
                    // 描画領域外にはみ出す場合はFalse
                    RectangleF backBufferRect = new RectangleF(
                        -margin, -margin,
                        _backBuffer.Size.Width + (margin * 2), _backBuffer.Size.Height + (margin * 2));

                    if (!backBufferRect.Contains(r))
                    {
                        return false;
                    }
                }
            }

            // Bounds changes only when the checks pass; a false result leaves the object
            // untouched.
            drawObj.Bounds = newBounds;

            return true;
        }

        /// <summary>
        /// 2点の座標から作図用選択枠矩形取得
        /// </summary>
        /// <param name="pt1">座標1</param>
        /// <param name="pt2">座標2</param>
        /// <returns>作図用選択枠矩形</returns>
        private Rectangle GetReversibleRectangle(System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            // Two drag corners become a rectangle with non-negative size; for example, (50,80) and
            // (20,30) give X 20, Y 30, width 30, height 50. Equal coordinates give zero width or
            // height.
            Rectangle rect = new Rectangle();
            if (pt1.X < pt2.X)
            {
                rect.X = pt1.X;
                rect.Width = pt2.X - pt1.X;
            }
            else
            {
                rect.X = pt2.X;
                rect.Width = pt1.X - pt2.X;
            }

            if (pt1.Y < pt2.Y)
            {
                rect.Y = pt1.Y;
                rect.Height = pt2.Y - pt1.Y;
            }
            else
            {
                rect.Y = pt2.Y;
                rect.Height = pt1.Y - pt2.Y;
            }

            return rect;
        }

        /// <summary>
        /// 作図用選択枠描画
        /// </summary>
        /// <param name="selectInfo">ドラッグ情報</param>
        /// <param name="redraw">１つ前のドラッグ位置を消去してドラッグ開始位置とドラッグ位置を再描画する場合はtrue<br/>
        /// falseの場合、１つ前のドラッグ位置を消すだけ</param>
        /// <returns>作図用選択枠矩形(画面座標)</returns>
        private Rectangle DrawReversibleRectangle(SelectionInfo selectInfo, bool redraw)
        {
            // With a transparent background, the frame is drawn on _selectDrawingForm instead of
            // this form.
            System.Windows.Forms.Control drawingForm = this;
            Rectangle reversibleRect = new Rectangle();
            if (DrawingPage.IsBackgroundTransparent)
            {
                drawingForm = _selectDrawingForm;
            }

            using (Graphics g = drawingForm.CreateGraphics())
            {
                // Drawing the same rectangle again with an XOR or NOT raster operation restores
                // the pixels, so the previous frame is erased by drawing it once more. The
                // returned rectangle is the last one drawn, or empty when there is no previous
                // position and redraw is false.
                if (selectInfo.PrevDragEndPosition != null)
                {
                    reversibleRect = this.DrawReversibleRectangle(
                        g, selectInfo.DragStartPosition, selectInfo.PrevDragEndPosition.Value);
                }

                if (redraw)
                {
                    // When redraw is true, DragEndPosition must have a value, or reading Value
                    // throws.
                    reversibleRect = this.DrawReversibleRectangle(
                        g, selectInfo.DragStartPosition, selectInfo.DragEndPosition.Value);

                    // ズーム倍率変更のダイアログ表示直後の
                    // 描画更新が更新されない為
                    PInvokeUtil.InvalidateRect(_hwnd, IntPtr.Zero, false);
                }
            }

            return reversibleRect;
        }

        /// <summary>
        /// 作図用選択枠描画
        /// </summary>
        /// <param name="g">グラフィックス</param>
        /// <param name="pt1">座標1</param>
        /// <param name="pt2">座標2</param>
        /// <returns>作図用選択枠矩形</returns>
        private Rectangle DrawReversibleRectangle(Graphics g, System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
#pragma warning disable 0618
            // The HDC taken from g must be returned through ReleaseHdc, which the finally block
            // guarantees even if a call in between throws.
            IntPtr hdc = g.GetHdc();
            try
            {
                Rectangle rect = this.GetReversibleRectangle(pt1, pt2);

                // 背景色のペンでXOR描画するため、背景色が黒の場合は線が見えなくなる
                // その場合は反転描画に切り替える
                PInvokeUtil.BinaryRasterOperations ROP = PInvokeUtil.BinaryRasterOperations.R2_XORPEN;
                System.Drawing.Color penColor = DrawingPage.BackgroundColor.ToDrawingColor();
                // A COLORREF keeps its color in the low 24 bits, so zero means black. Since x XOR
                // 0 equals x, a black pen would leave the screen unchanged, so R2_NOT inverts the
                // pixels instead.
                if ((penColor.ToWin32Color() & 0x00ffffff) == 0)
                {
                    ROP = PInvokeUtil.BinaryRasterOperations.R2_NOT;
                }
                // The previous raster operation and background mode are saved so they can be
                // restored on the shared HDC after drawing.
                int iROP = PInvokeUtil.GetROP2(hdc);
                PInvokeUtil.SetROP2(hdc, (int)ROP);

                // 背景モードを透過に変更する
                int iBkMode = PInvokeUtil.GetBkMode(hdc);
                PInvokeUtil.SetBkMode(hdc, (int)PInvokeUtil.BackGroundMode.TRANSPARENT);

                // ペン作成
                IntPtr pen = PInvokeUtil.CreatePen(PInvokeUtil.PenStyle.PS_SOLID, 1, (uint)penColor.ToWin32Color());
                // The old pen is selected back before the new one is deleted, because a GDI object
                // should not be deleted while it is selected into a DC.
                IntPtr oldPen = PInvokeUtil.SelectObject(hdc, pen);

                // 枠線描画
                PInvokeUtil.MoveToEx(hdc, rect.Left, rect.Top, IntPtr.Zero);
                PInvokeUtil.LineTo(hdc, rect.Right, rect.Top);
                PInvokeUtil.LineTo(hdc, rect.Right, rect.Bottom);
                PInvokeUtil.LineTo(hdc, rect.Left, rect.Bottom);
                PInvokeUtil.LineTo(hdc, rect.Left, rect.Top);

                PInvokeUtil.SelectObject(hdc, oldPen);
                PInvokeUtil.DeleteObject(pen);
                PInvokeUtil.SetBkMode(hdc, iBkMode);
                PInvokeUtil.SetROP2(hdc, iROP);

                return rect;
            }
            finally
            {
                g.ReleaseHdc(hdc);
            }
#pragma warning restore 0618
        }

        /// <summary>
        /// 背景タイプ設定<br/>
        /// (背景透過切替用)
        /// </summary>
        /// <param name="isBgdTransparent">背景透過を行うかどうか</param>
        /// <param name="redraw">再描画指示</param>
        private void SetBackgroundType(bool isBgdTransparent, bool redraw)
        {
            // The layered style follows the transparency flag, and the transparent style is always
            // cleared here.
            SetLayeredWindow(this.Handle, isBgdTransparent, false, redraw);

            // 選択画面がnullではない場合は表示非表示を切り替える
            if (_selectDrawingForm != null)
            {
                // The selection form is shown only while the background is transparent, which
                // matches where DrawReversibleRectangle draws the frame.
                if (isBgdTransparent)
                {
                    _selectDrawingForm.Visible = true;
                }
                else
                {
                    _selectDrawingForm.Visible = false;
                }
            }
        }

        /// <summary>
        /// レイヤウインドウ属性設定
        /// </summary>
        /// <param name="layered">レイヤウインドウ属性</param>
        /// <param name="transparent">透過表示(レイヤウィンドウ、レイヤー無しどちらもTransparent属性を付与可能)</param>
        /// <param name="redraw">再描画指示</param>
        private void SetLayeredWindow(IntPtr handle, bool layered, bool transparent, bool redraw)
        {
#pragma warning disable 6523
            // The style is read, modified and written back, so every extended-style bit other than
            // the two handled here is preserved.
            uint exStyle = (uint)PInvokeUtil.GetWindowLong(Handle, PInvokeUtil.GWL_EXSTYLE);

            if (layered)
            {
                exStyle |= (uint)PInvokeUtil.ExtendedWindowStyles.WS_EX_LAYERED;
            }
            else
            {
                exStyle &= ~(uint)PInvokeUtil.ExtendedWindowStyles.WS_EX_LAYERED;
            }

            if (transparent)
            {
                exStyle |= (uint)PInvokeUtil.ExtendedWindowStyles.WS_EX_TRANSPARENT;
            }
            else
            {
                exStyle &= ~(uint)PInvokeUtil.ExtendedWindowStyles.WS_EX_TRANSPARENT;
            }

            PInvokeUtil.SetWindowLong(Handle, PInvokeUtil.GWL_EXSTYLE, (int)exStyle);
            if (redraw)
            {
                // The redraw request is signalled through _drawEvent rather than by painting here.
                _drawEvent.Set();
            }
#pragma warning restore 6523
        }
    }
}
