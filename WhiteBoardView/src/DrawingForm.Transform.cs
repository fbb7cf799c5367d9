/*
 * Applies one step of a mouse or touch drag to a drawing object on the whiteboard: moving it,
 * moving one tip of a line, resizing it from any of eight handles or a pinch gesture, or rotating
 * it. Each call works from the drag's start point and the object's state when the drag began, not
 * from the previous call, so repeated calls with a growing end point give one cumulative change
 * rather than stacked increments. The start state is cached on the object the first time a drag
 * step runs (PositionDifference, SizeDifference, and for lines
 * InitialStartPosition/InitialEndPosition) and is read again on every later step. Screen deltas
 * are divided by _drawScale to get object units, and for resize handles they are first rotated
 * into the object's own unrotated frame. Groups then get their members updated through
 * TransformDrawingObjectGroup.
 */
using System;
using System.Drawing;
using System.Linq;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;
using System.Windows;
using WhiteBoard.Model.DrawingObject;
using System.Windows.Interop;
using DrawingObjectGroupViewModel = WhiteBoard.View.DrawingObject.DrawingObjectGroupViewModel;
using System.Windows.Media;
using Point = System.Windows.Point;
namespace WhiteBoard.View
{
    internal partial class DrawingForm : DrawingFormBase
    {
        /// <summary>
        /// Maps a drag from startPos to endPos, given in screen pixels, onto drawObj according to
        /// which handle is held. drawObjBounds is not read here; the group step uses the Bounds
        /// captured at entry instead.
        /// </summary>
        private void TransformDrawingObject(DrawingObject.DrawingObjectViewModel drawObj,
            SelectionHandleType handleType, System.Drawing.Point startPos, System.Drawing.Point endPos, RectangleF drawObjBounds)
        {
            // Cached only while null, so it records how far Bounds had moved from OriginalBounds
            // when this drag began. Later steps add dx/dy to this fixed baseline instead of to the
            // already moved Bounds, so the offset is not applied twice.
            if (drawObj.PositionDifference == null)
            {
                drawObj.PositionDifference = new Vector(
                   drawObj.Bounds.X - drawObj.OriginalBounds.X,
                   drawObj.Bounds.Y - drawObj.OriginalBounds.Y);
            }

            // Same caching for size. Example: OriginalBounds 100x50 and Bounds 120x50 give
            // SizeDifference (20, 0), which the resize branches add back to reach the
            // start-of-drag size.
            if (drawObj.SizeDifference == null)
            {
                drawObj.SizeDifference = new Vector(
                   drawObj.Bounds.Width - drawObj.OriginalBounds.Width,
                   drawObj.Bounds.Height - drawObj.OriginalBounds.Height);
            }
            // Captured before any branch changes Bounds and handed to the group step at the end as
            // the group's prior bounds.
            System.Windows.Rect drawObjbounds = drawObj.Bounds;
            // 図形のいずれかのハンドルを押下している場合か、図形を移動している場合
            // 移動量を求める
            float dx = (endPos.X - startPos.X) / _drawScale;
            float dy = (endPos.Y - startPos.Y) / _drawScale;
            // The object's bounds as they were when the drag began, rebuilt from OriginalBounds
            // and the cached differences; its center is the pivot for the rotation below.
            Rect temBounds = new Rect(
               drawObj.OriginalBounds.X + drawObj.PositionDifference.Value.X,
                drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y,
                drawObj.OriginalBounds.Width + drawObj.SizeDifference.Value.X,
                drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y);
            PointF drawObjCenter = temBounds.Center().ToDrawingPointF();


            // The angle is negated so that the start and end points are turned back by the
            // object's rotation, into its unrotated frame, where the resize handles move along the
            // object's own width and height.
            double radians =  -drawObj.RotationAngle * Math.PI / 180.0;
            float x = startPos.X - drawObjCenter.X;
            float y = startPos.Y - drawObjCenter.Y;
            double cosRadians = Math.Cos(radians);
            double sinRadians = Math.Sin(radians);
            // Standard 2D rotation of the start point about the center. Example: at RotationAngle
            // 90, cos is 0 and sin is -1, so an offset of (10, 0) becomes (0, -10).
            double tempX = x * cosRadians - y * sinRadians;
            double tempY = x * sinRadians + y * cosRadians;
            PointF startPosition = new PointF((float)(tempX + drawObjCenter.X),
                (float)(tempY + drawObjCenter.Y));
            float endX = endPos.X - drawObjCenter.X;
            float endy = endPos.Y - drawObjCenter.Y;
            // The end point is rotated the same way. Since the rotation is linear,
            // rotatedDx/rotatedDy equal the screen delta rotated; a horizontal 10 px drag on an
            // object rotated by 90 becomes rotatedDy of -10/_drawScale.
            double endTempX = endX * cosRadians - endy * sinRadians;
            double endTempY = endX * sinRadians + endy * cosRadians;
            PointF endPosition = new PointF((float)(endTempX + drawObjCenter.X),
                 (float)(endTempY + drawObjCenter.Y));
            float rotatedDx = (endPosition.X - startPosition.X) / _drawScale;
            float rotatedDy = (endPosition.Y - startPosition.Y) / _drawScale;
            // Kept so every resize branch can set RotationCenter to the center the object had
            // before this drag, rather than the center of the resized bounds.
            PointF centerWithoutRotation = drawObjCenter;

            // Moving uses the plain dx/dy, not the rotated deltas, because a translation moves the
            // object in screen axes whatever its rotation.
            if (handleType == SelectionHandleType.Move)
            {
                if (drawObj is LineDrawingObjectViewModel)
                {
                    LineDrawingObjectViewModel lineDrawingObject = drawObj as LineDrawingObjectViewModel;
                    // Both endpoints are cached on the first move step, so each later step offsets
                    // the original endpoints by the total drag.
                    if (lineDrawingObject.InitialStartPosition == null
                        || lineDrawingObject.InitialEndPosition == null)
                    {
                        lineDrawingObject.InitialStartPosition = lineDrawingObject.StartPosition;
                        lineDrawingObject.InitialEndPosition = lineDrawingObject.EndPosition;
                    }
                    lineDrawingObject.StartPosition = new System.Windows.Point(
                        lineDrawingObject.InitialStartPosition.Value.X + dx,
                        lineDrawingObject.InitialStartPosition.Value.Y + dy);
                    lineDrawingObject.EndPosition = new System.Windows.Point(
                        lineDrawingObject.InitialEndPosition.Value.X + dx,
                        lineDrawingObject.InitialEndPosition.Value.Y + dy);

                    // The end point is passed through GetRevisedEndPosition together with the new
                    // start, and its result replaces the plain offset end point.
                    lineDrawingObject.EndPosition =
                        LineDrawingObjectViewModel.GetRevisedEndPosition(
                        lineDrawingObject.StartPosition,
                        lineDrawingObject.EndPosition);
                }
                else
                {

                    // Only the position changes; width and height are kept from the current
                    // Bounds.
                    drawObj.Bounds = new Rect(
                       drawObj.OriginalBounds.X + drawObj.PositionDifference.Value.X + dx,
                       drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y + dy,
                        drawObj.Bounds.Width,
                        drawObj.Bounds.Height);
                }
            }
            else if (handleType == SelectionHandleType.MoveLineTip)
            {
                System.Drawing.Point ptDrawObjectEnd;
                LineDrawingObjectViewModel lineObj = (LineDrawingObjectViewModel)drawObj;
                // The press point converted to object coordinates by adding the viewport offset
                // and dividing by the scale, so it can be compared with the line's endpoint
                // coordinates.
                ptDrawObjectEnd = new System.Drawing.Point(
                    (int)((_viewport.X + startPos.X) / _drawScale), (int)((_viewport.Y + startPos.Y) / _drawScale));
                // 線オブジェクトの先頭位置または終端位置を移動する場合
                // 当たり判定問題対策
                // 線オブジェクトの初期値をセットする
                if (lineObj.InitialStartPosition == null && lineObj.InitialEndPosition == null)
                {
                    // Decides which tip the drag grabbed, and only on the first step, while
                    // neither initial position is cached. The nearer endpoint is cached; on a tie
                    // the start tip wins because the test is <=. If a move step has already cached
                    // both positions, this block is skipped and the start tip is the one moved.
                    double distFromStart =
                        Math.Sqrt(
                            Math.Pow(ptDrawObjectEnd.X - lineObj.StartPosition.X, 2) +
                            Math.Pow(ptDrawObjectEnd.Y - lineObj.StartPosition.Y, 2));
                    double distFromEnd =
                        Math.Sqrt(
                            Math.Pow(ptDrawObjectEnd.X - lineObj.EndPosition.X, 2) +
                            Math.Pow(ptDrawObjectEnd.Y - lineObj.EndPosition.Y, 2));
                    if (distFromStart <= distFromEnd)
                    {
                        lineObj.InitialStartPosition = lineObj.StartPosition;

                    }
                    else
                    {
                        lineObj.InitialEndPosition = lineObj.EndPosition;

                    }
                }
                // Only the tip whose initial position was cached moves; the other endpoint keeps
                // its current value.
                if (lineObj.InitialStartPosition != null)
                {
                    // 当たり判定問題対策
                    int isLessHalfPixelHeight = 0;
                    // The casts truncate toward zero, so this checks whether the moved start would
                    // fall on the same whole pixel as the end. If so, Y gets one extra unit so the
                    // two tips never share a pixel. Example: start (10.2, 5.7) and end (10.9, 5.1)
                    // both truncate to (10, 5), so the start's Y becomes 6.7.
                    if ((int)(lineObj.InitialStartPosition.Value.X + dx) == (int)lineObj.EndPosition.X
                        && (int)(lineObj.InitialStartPosition.Value.Y + dy) == (int)lineObj.EndPosition.Y)
                    {
                        isLessHalfPixelHeight = 1;
                    }
                    lineObj.StartPosition = new Point(
                        lineObj.InitialStartPosition.Value.X + dx, lineObj.InitialStartPosition.Value.Y + dy + isLessHalfPixelHeight); ;
                }
                else
                {
                    if (lineObj.InitialEndPosition != null)
                    {

                        int isLessHalfPixelHeight = 0;
                        // Same same-pixel test with the roles swapped: the moved end tip is
                        // compared with the fixed start tip.
                        if ((int)(lineObj.StartPosition.X) == (int)(lineObj.InitialEndPosition.Value.X + dx)
                            && (int)(lineObj.StartPosition.Y) == (int)(lineObj.InitialEndPosition.Value.Y + dy))
                        {
                            isLessHalfPixelHeight = 1;
                        }
                        lineObj.EndPosition = new Point(
                       lineObj.InitialEndPosition.Value.X + dx, lineObj.InitialEndPosition.Value.Y + dy + isLessHalfPixelHeight);
                    }
                }
            }
            else if (handleType == SelectionHandleType.ResizeTopLeft)
            {
                // 左上の四隅ハンドルを押下している場合
                // サイズを変更する
                var minSize = this.GetMinimumDrawingObjectSize(drawObj);
                // Height grows as the pointer goes up (negative rotatedDy) and is clamped to the
                // minimum height. Width follows the current aspect ratio. Example: Bounds 200x100
                // and a new height of 150 give width 300.
                double height = Math.Max(drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y - rotatedDy, minSize.Height);
                double width = height * drawObj.Bounds.Width / drawObj.Bounds.Height;
                // If keeping the aspect ratio would push the width below its minimum, the step is
                // dropped and Bounds stays as the last accepted step left it. Example: minimum
                // 50x20 on a 200x100 object clamps height to 20, width becomes 40, and the method
                // returns.
                if (width < minSize.Width)
                {
                    return;
                }
                // Marks text objects as resized, or, for a group, only its direct members of Text
                // type; nested groups' members are not visited here.
                if (drawObj.Type == DrawingObjectType.Text)
                {
                    ((TextDrawingObjectViewModel)drawObj).IsResized = true;
                }
                else if (drawObj.Type == DrawingObjectType.Group)
                {
                    foreach (var ob in ((DrawingObjectGroupViewModel)drawObj).DrawingObjects)
                    {
                        if (ob.Type == DrawingObjectType.Text)
                        {
                            ((TextDrawingObjectViewModel)ob).IsResized = true;
                        }
                    }
                }
                // The right edge stays fixed, so the left edge is the right edge minus the new
                // width.
                double left = drawObj.Bounds.BottomRight.X - width;
                // Min keeps the top from passing bottom minus height. Once height is clamped to
                // its minimum, the top stops at bottom minus that minimum and the object stops
                // shrinking instead of sliding down.
                double top = Math.Min(drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y + rotatedDy, drawObj.Bounds.BottomRight.Y - height);
                SetResizedBounds(drawObj, new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);

            }
            else if (handleType == SelectionHandleType.ResizeBottomLeft)
            {
                // 左下の四隅ハンドルを押下している場合
                // サイズを変更する
                var minSize = this.GetMinimumDrawingObjectSize(drawObj);
                // For a bottom handle, height grows when the pointer moves down, so rotatedDy is
                // added rather than subtracted.
                double height = Math.Max(drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y + rotatedDy, minSize.Height);
                double width = height * drawObj.Bounds.Width / drawObj.Bounds.Height;
                if (width < minSize.Width)
                {
                    return;
                }
                if (drawObj.Type == DrawingObjectType.Text)
                {
                    ((TextDrawingObjectViewModel)drawObj).IsResized = true;
                }
                else if (drawObj.Type == DrawingObjectType.Group)
                {
                    foreach (var ob in ((DrawingObjectGroupViewModel)drawObj).DrawingObjects)
                    {
                        if (ob.Type == DrawingObjectType.Text)
                        {
                            ((TextDrawingObjectViewModel)ob).IsResized = true;
                        }
                    }
                }
                // The right edge and the current top stay fixed; only the left edge and bottom
                // move.
                double left = drawObj.Bounds.BottomRight.X - width;
                double top = drawObj.Bounds.Y;
                SetResizedBounds(drawObj,
                    new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);
            }
            else if (handleType == SelectionHandleType.ResizeTopRight)
            {
                // 右上の四隅ハンドルを押下している場合
                // サイズを変更する
                var minSize = this.GetMinimumDrawingObjectSize(drawObj);
                // The top handle again takes height from the negated vertical delta, as in the
                // top-left case.
                double height = Math.Max(drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y - rotatedDy, minSize.Height);
                double width = height * drawObj.Bounds.Width / drawObj.Bounds.Height;
                if (width < minSize.Width)
                {
                    return;
                }
                if (drawObj.Type == DrawingObjectType.Text)
                {
                    ((TextDrawingObjectViewModel)drawObj).IsResized = true;
                }
                else if (drawObj.Type == DrawingObjectType.Group)
                {
                    foreach (var ob in ((DrawingObjectGroupViewModel)drawObj).DrawingObjects)
                    {
                        if (ob.Type == DrawingObjectType.Text)
                        {
                            ((TextDrawingObjectViewModel)ob).IsResized = true;
                        }
                    }
                }
                // The left edge stays at its start-of-drag position; with the aspect ratio kept,
                // the right edge follows the new width.
                double left = drawObj.OriginalBounds.X + drawObj.PositionDifference.Value.X;
                // Same clamp as the top-left case, measured against the current bottom edge.
                double top = Math.Min(drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y + rotatedDy, drawObj.Bounds.BottomLeft.Y - height);

                SetResizedBounds(drawObj,
                    new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);
            }
            else if (handleType == SelectionHandleType.ResizeBottomRight)
            {
                // 右下の四隅ハンドルを押下している場合
                // サイズを変更する
                var minSize = this.GetMinimumDrawingObjectSize(drawObj);
                // Top-left corner fixed; only width and height change, both through the
                // aspect-ratio rule.
                double height = Math.Max(drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y + rotatedDy, minSize.Height);
                double width = height * drawObj.Bounds.Width / drawObj.Bounds.Height;
                if (width < minSize.Width)
                {
                    return;
                }
                if (drawObj.Type == DrawingObjectType.Text)
                {
                    ((TextDrawingObjectViewModel)drawObj).IsResized = true;
                }
                else if (drawObj.Type == DrawingObjectType.Group)
                {
                    foreach (var ob in ((DrawingObjectGroupViewModel)drawObj).DrawingObjects)
                    {
                        if (ob.Type == DrawingObjectType.Text)
                        {
                            ((TextDrawingObjectViewModel)ob).IsResized = true;
                        }
                    }
                }
                // Both anchors come from the start-of-drag position, so the corner opposite the
                // handle never moves during the drag.
                double left = drawObj.OriginalBounds.X + drawObj.PositionDifference.Value.X;
                double top = drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y;
                SetResizedBounds(drawObj, new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);
            }
            else if (handleType == SelectionHandleType.ResizeCenterLeft)
            {
                // 左端のハンドルを押下している場合
                // サイズを変更する
                var minSize = this.GetMinimumDrawingObjectSize(drawObj);
                // Edge handles change one dimension only, with no aspect ratio and no early
                // return; width is clamped to its minimum.
                double width = Math.Max(drawObj.OriginalBounds.Width + drawObj.SizeDifference.Value.X - rotatedDx, minSize.Width);
                double height = drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y;
                // The right edge is held fixed. Example: with right at 300 and width clamped to
                // 40, left can go no further right than 260.
                double left = Math.Min(drawObj.OriginalBounds.X + drawObj.PositionDifference.Value.X + rotatedDx, drawObj.Bounds.Right - width);
                double top = drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y;

                SetResizedBounds(drawObj,
                    new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);
            }
            else if (handleType == SelectionHandleType.ResizeCenterRight)
            {
                // 右端のハンドルを押下している場合
                // サイズを変更する
                var minSize = this.GetMinimumDrawingObjectSize(drawObj);
                // The left edge is fixed, so the width follows the horizontal delta directly,
                // clamped to its minimum.
                double width = Math.Max(drawObj.OriginalBounds.Width + drawObj.SizeDifference.Value.X + rotatedDx, minSize.Width);
                double height = drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y;
                double left = drawObj.OriginalBounds.X + drawObj.PositionDifference.Value.X;
                double top = drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y;
                SetResizedBounds(drawObj,
                     new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);
            }
            else if (handleType == SelectionHandleType.ResizeTopCenter)
            {
                // 上端のハンドルを押下している場合
                // サイズを変更する
                var minSize = this.GetMinimumDrawingObjectSize(drawObj);
                // Width is kept at its start-of-drag value; only the top edge moves.
                double width = drawObj.OriginalBounds.Width + drawObj.SizeDifference.Value.X;
                double height = Math.Max(drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y - rotatedDy, minSize.Height);
                double left = drawObj.OriginalBounds.X + drawObj.PositionDifference.Value.X;
                // The bottom edge is kept fixed the same way the left-edge case keeps the right
                // edge fixed.
                double top = Math.Min(drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y + rotatedDy, drawObj.Bounds.Bottom - height);

                SetResizedBounds(drawObj,
                    new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);

            }
            else if (handleType == SelectionHandleType.ResizeBottomCenter)
            {
                // 下端のハンドルを押下している場合
                // サイズを変更する
                var minSize = this.GetMinimumDrawingObjectSize(drawObj);
                double width = drawObj.OriginalBounds.Width + drawObj.SizeDifference.Value.X;
                // Only the bottom edge moves; the top-left corner keeps its start-of-drag
                // position.
                double height = Math.Max(drawObj.OriginalBounds.Height + drawObj.SizeDifference.Value.Y + rotatedDy, minSize.Height);
                double left = drawObj.OriginalBounds.X + drawObj.PositionDifference.Value.X;
                double top = drawObj.OriginalBounds.Y + drawObj.PositionDifference.Value.Y;
                SetResizedBounds(drawObj,
                    new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);
            }
            else if (handleType == SelectionHandleType.GestureResize)
            {
                // A pinch gesture scales OriginalBounds by the manipulation's cumulative scale
                // factors, not by pointer deltas, and keeps the current center fixed.
                System.Drawing.Size minSize = this.GetMinimumDrawingObjectSize(drawObj);
                Point baseCenter = drawObj.Bounds.Center();
                double width = drawObj.OriginalBounds.Width * drawObj.ManipulationScaleX;
                double height = drawObj.OriginalBounds.Height * drawObj.ManipulationScaleY;

                // If either scaled side is below its minimum, the whole step is dropped, rather
                // than clamped as in the handle cases.
                if (width < minSize.Width || height < minSize.Height)
                {
                    return;
                }
                if (drawObj.Type == DrawingObjectType.Text)
                {
                    ((TextDrawingObjectViewModel)drawObj).IsResized = true;
                }
                else if (drawObj.Type == DrawingObjectType.Group)
                {
                    foreach (var ob in ((DrawingObjectGroupViewModel)drawObj).DrawingObjects)
                    {
                        if (ob.Type == DrawingObjectType.Text)
                        {
                            ((TextDrawingObjectViewModel)ob).IsResized = true;
                        }
                    }
                }
                // Centers the new size on the old center. Example: OriginalBounds 100x50 at scale
                // 1.5 gives 150x75, and with the center at (200, 100) left is 125 and top is 62.5.
                double left = baseCenter.X - width / 2;
                double top = baseCenter.Y - height / 2;

                SetResizedBounds(drawObj,
                    new System.Windows.Rect(left, top, width, height), handleType);
                drawObj.RotationCenter = new Point(centerWithoutRotation.X, centerWithoutRotation.Y);
            }
            else if (handleType == SelectionHandleType.Rotate)
            {
                // Bounds scaled into window pixels, so the pivot and the viewport-adjusted pointer
                // points share one coordinate space for the angle calculation.
                Rect boundsInWindow = new System.Windows.Rect(drawObj.Bounds.X * _drawScale, drawObj.Bounds.Y * _drawScale,
                    drawObj.Bounds.Width * _drawScale, drawObj.Bounds.Height * _drawScale);
                PointF drawObjectCenterInWindow =
                    boundsInWindow.Center().ToDrawingPointF();
                double startAngle = GetRotateAngle(
                    new System.Drawing.PointF(startPos.X + _viewport.X, startPos.Y + _viewport.Y),
                    drawObjectCenterInWindow);
                double endAngle = GetRotateAngle(
                    new System.Drawing.PointF(endPos.X + _viewport.X,
                    endPos.Y + _viewport.Y),
                    drawObjectCenterInWindow);
                // Angle swept from the press point to the current point around the object's
                // center; it is relative to the drag start, so it is stored as a difference and
                // not added to RotationAngle.
                double dAngle = endAngle - startAngle;

                // Builds the object's outline at the proposed angle only to test its extent; the
                // using block disposes the path afterwards.
                using (System.Drawing.Drawing2D.GraphicsPath graphicsPath =
                    drawObj.GetGraphicsPath(null, null, drawObj.RotationAngle + dAngle, null, _drawScale))
                {
                    // Locking on _backBuffer keeps this read of the buffer size serialized with
                    // any other code that locks the same object.
                    lock (_backBuffer)
                    {
                        // 回転後の描画がバックバッファの描画範囲を越えていない場合のみ回転を行う
                        RectangleF rotateTargetRect = new RectangleF(
                            0, 0, _backBuffer.Size.Width, _backBuffer.Size.Height);
                        if (rotateTargetRect.Contains(graphicsPath.GetBounds()))
                        {
                            // When the rotated outline would leave the buffer, this step is
                            // ignored and the previous RotationAngleDifference stays in effect.
                            drawObj.RotationAngleDifference = dAngle;
                        }

                    }
                }
            }
            else if (handleType == SelectionHandleType.GestureRotate)
            {
                // Touch rotation takes its angle straight from the manipulation data instead of
                // from pointer angles, but goes through the same buffer-bounds check before being
                // applied.
                float gestureRotationAngle = drawObj.ManipulationRotationAngle;
                using (System.Drawing.Drawing2D.GraphicsPath graphicsPath =
                    drawObj.GetGraphicsPath(null, null, drawObj.RotationAngle + gestureRotationAngle, null, _drawScale))
                {
                    lock (_backBuffer)
                    {
                        // 回転後の描画がバックバッファの描画範囲を越えていない場合のみ回転を行う
                        RectangleF rotateTargetRect = new RectangleF(
                            0, 0, _backBuffer.Size.Width, _backBuffer.Size.Height);
                        if (rotateTargetRect.Contains(graphicsPath.GetBounds()))
                        {
                            drawObj.RotationAngleDifference = gestureRotationAngle;
                        }

                    }
                }
            }

            // Runs after every handle type, including steps where nothing was applied. It passes
            // the bounds captured before this call's changes, so the group step has the group's
            // previous frame to set against its new Bounds.
            if (drawObj is DrawingObjectGroupViewModel)
            {

                TransformDrawingObjectGroup((DrawingObjectGroupViewModel)drawObj,
                    handleType, drawObjbounds.ToRectangleF());
            }
        }
    }
}
