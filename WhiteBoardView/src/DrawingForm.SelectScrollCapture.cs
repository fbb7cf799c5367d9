/*
 * Handles pen-driven object selection, viewport scrolling, region screenshots and the
 * handwriting-recognition frame for the drawing form. Input handlers queue raw points per pen into
 * _selectPointsDict through DoSelection. A background loop in SelectThreadProc drains each pen's
 * queue down to its newest point and runs SelectionDrawObject, which starts a drag, moves or
 * transforms the pen's selected objects, or updates a rubber-band selection. Scrolling is a
 * Start/Do/End sequence keyed on _scrollPenID; it shifts the viewport within the back buffer and
 * paces frames with _renderCompleteEvent and _drawEvent. Region capture and the auto-text frame
 * each hold a single SelectionInfo owned by one pen, drawn as a reversible rectangle during the
 * drag and turned into a save command or a recognition dialog when the drag ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Threading;
using System.Xml.Serialization;
using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Dialog;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using Point = System.Drawing.Point;

namespace WhiteBoard.View
{
    /// <summary>
    /// 描画フォームクラスです。
    /// </summary>
    internal partial class DrawingForm : DrawingFormBase
    {
        /// <summary>
        /// 選択処理を行う。
        /// </summary>
        /// <param name="penInfo">ペン情報。</param>
        /// <param name="pos">座標値</param>
        /// <param name="time">ターム値</param>
        /// <returns>常に true を返します。</returns>
        private bool DoSelection(PenInfo penInfo, Point pos, int time)
        {
            // Points are queued only for pens that have a selection session in _selectInfoDict.
            // Other pens are ignored but still report success, so callers never see a failure from
            // this method.
            if (!_selectInfoDict.ContainsKey(penInfo.Id))
            {
                return true;
            }

            List<System.Windows.Point> selectionPointList;
            try
            {
                // The writer lock guards creating and adding a pen's list. SelectThreadProc copies
                // the keys and looks up lists under the reader lock, so it never reads the
                // dictionary while it is being changed.
                _selectPointsDictRWLock.AcquireWriterLock(Timeout.Infinite);
                if (!_selectPointsDict.TryGetValue(penInfo.Id, out selectionPointList))
                {
                    selectionPointList = new List<System.Windows.Point>();
                    _selectPointsDict.Add(penInfo.Id, selectionPointList);
                }
            }
            finally
            {
                // Released in finally so an exception while adding cannot leave the dictionary
                // locked for the selection thread.
                _selectPointsDictRWLock.ReleaseWriterLock();
            }

            // コレクションの投入処理を行います。
            if (selectionPointList != null)
            {
                // Locks the list instance itself, the same object SelectThreadProc locks when it
                // takes the last point and clears the list. An append therefore cannot interleave
                // with that take-and-clear, and no dictionary lock is held meanwhile.
                lock (selectionPointList)
                {
                    // Every point is appended, but the consumer keeps only the newest one per pass
                    // and discards the rest.
                    selectionPointList.Add(pos.ToWindowsPoint());
                }
            }

            return true;
        }

        /// <summary>
        /// 描画オブジェクトの選択を行う。
        /// </summary>
        /// <param name="penInfo">ペン情報。</param>
        /// <param name="pos">座標値。</param>
        /// <returns>処理に成功した場合は true、それ以外で false を返します。</returns>
        private bool SelectionDrawObject(PenInfo penInfo, Point pos)
        {
            // 選択情報取得処理です。
            SelectionInfo selectionInfo = GetSelectionInfo(penInfo.Id);
            // Returns false when the pen has no selection session, so the caller can tell that
            // nothing was processed.
            if (selectionInfo == null)
            {
                return false;
            }

            // DragEndPositionがnullの場合の処理です(ドラッグ開始後、始めて入力された座標位置の処理を行います)。
            if (!selectionInfo.DragEndPosition.HasValue)
            {
                // ドラッグ開始座標をチェックしてドラッグ操作の判定を行います。
                if (Math.Abs(pos.X - selectionInfo.DragStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance
                    || Math.Abs(pos.Y - selectionInfo.DragStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // Until the pointer leaves the system minimum drag distance on either axis (X
                    // and Y are checked separately), DragEndPosition stays null and the call
                    // changes nothing. For example, with a horizontal threshold of 4 and a start
                    // at (100,100), a point at (103,101) does nothing, while (105,100) starts the
                    // drag.
                    selectionInfo.DragEndPosition = pos;

                    // A drag that began on an object that is already selected becomes a move or
                    // transform of the whole selection. Any other drag becomes a rubber-band
                    // selection.
                    if (selectionInfo.TouchDownDrawingObject != null && selectionInfo.TouchDownDrawingObject.IsSelected)
                    {
                        // 描画オブジェクトをドラッグしている場合の処理です。
                        if (selectionInfo.TouchDownDrawingObject.OwnerId != penInfo.Id)
                        {
                            // 色替えを行います。
                            List<DrawingObjectViewModel> selectedObjects = _drawPage.GetSelectedDrawingObjects(selectionInfo.TouchDownDrawingObject.OwnerId);
                            foreach (DrawingObjectViewModel selectedObject in selectedObjects)
                            {
                                // Every object selected by the other pen is reassigned to this
                                // pen, so the whole group is then gathered below as this pen's
                                // selection.
                                selectedObject.OwnerId = penInfo.Id;
                            }
                        }

                        // 変形対象の描画オブジェクトリストを作成します。
                        List<DrawingObjectViewModel> transformDrawObjects = selectionInfo.TransformDrawingObjects;
                        // The list lives on the SelectionInfo and is reused, so it is cleared
                        // before being refilled with this pen's current selection.
                        transformDrawObjects.Clear();
                        transformDrawObjects.AddRange(_drawPage.GetSelectedDrawingObjects(penInfo.Id));
                        foreach (DrawingObjectViewModel transformDrawObject in transformDrawObjects)
                        {
                            // IsTransforming keeps these objects out of the rubber-band hit test
                            // below and out of IsTouchSelectionHandle while the drag lasts.
                            transformDrawObject.IsTransforming = true;
                        }
                        // The combined bounds at scale _drawScale are computed once at drag start.
                        // They stay fixed as the reference for clamping moves and for every
                        // TransformDrawingObject call in this drag.
                        selectionInfo.TransformDrawingObjectsBounds = DrawingObjectViewModel.GetDrawingObjectBounds(transformDrawObjects, _drawScale);
                    }
                    else
                    {
                        // A touch with a tool other than Select that did not land on a selected
                        // object is rejected instead of starting a rubber band.
                        if (penInfo.Id.IsTouch && penInfo.Tool != DrawingTool.Select)
                        {
                            return false;
                        }

                        // 描画オブジェクトの選択解除を行います。
                        List<DrawingObjectViewModel> selectedObjects = _drawPage.GetSelectedDrawingObjects(penInfo.Id);
                        // Starting a new rubber band clears this pen's existing selection and
                        // releases its ownership before new objects are picked.
                        foreach (DrawingObjectViewModel selectedObject in selectedObjects)
                        {
                            selectedObject.IsSelected = false;
                            selectedObject.OwnerId = null;
                        }
                    }

                    // Set because selection, ownership or transform state changed when the drag
                    // started.
                    _redraw = true;
                }
            }
            else
            {
                // ドラッグ中の座標を保持します。
                selectionInfo.DragEndPosition = pos;

                // Subsequent points of a drag: either transform the gathered objects or update the
                // rubber band.
                List<DrawingObjectViewModel> transformDrawObjects = selectionInfo.TransformDrawingObjects;
                if (transformDrawObjects.Count > 0)
                {
                    // With two or more objects only the Move handle is allowed. Any other handle
                    // type ends the selection at once and reports success.
                    if (transformDrawObjects.Count != 1)
                    {
                        SelectionHandleInfo selHandle = selectionInfo.TouchDownSelectionHandle;
                        if (selHandle.Type != SelectionHandleType.Move)
                        {
                            EndSelection(penInfo);
                            return true;
                        }
                    }

                    // 描画オブジェクトを変形中の処理を行います。
                    foreach (DrawingObjectViewModel transformDrawObject in transformDrawObjects)
                    {
                        // A single object flagged DisableMove cancels the update for this point
                        // and leaves every object where it was, although DragEndPosition has
                        // already been updated.
                        if ((transformDrawObject.State & DrawingObjectState.DisableMove) != DrawingObjectState.None)
                        {
                            return true; // 移動不可能なオブジェクトの場合はここでキャンセルします。
                        }
                    }

                    SelectionHandleInfo selHandle2 = selectionInfo.TouchDownSelectionHandle;
                    if (selHandle2.Type == SelectionHandleType.Move)
                    {
                        // 描画範囲外に移動しないように移動量を補正します。
                        RectangleF orgBounds = selectionInfo.TransformDrawingObjectsBounds;
                        // Shifts the original bounds by the drag delta, clamps the shifted origin
                        // inside the back buffer, then converts it back into an end position.
                        // Example: bounds X=50 and width 100, buffer width 400, start X=200, end
                        // X=0. Then dx=-200, x=-150 is clamped to 0, and the end X becomes
                        // 0+(200-50)=150, so the actual move is -50.
                        int dx = selectionInfo.DragEndPosition.Value.X - selectionInfo.DragStartPosition.X;
                        int dy = selectionInfo.DragEndPosition.Value.Y - selectionInfo.DragStartPosition.Y;
                        float x = orgBounds.X + dx;
                        float y = orgBounds.Y + dy;
                        x = Math.Min(Math.Max(x, 0), _backBuffer.Size.Width - orgBounds.Width);
                        y = Math.Max(Math.Min(y, _backBuffer.Size.Height - orgBounds.Height), 0);
                        selectionInfo.DragEndPosition = new Point((int)(x + (selectionInfo.DragStartPosition.X - orgBounds.X)), (int)(y + (selectionInfo.DragStartPosition.Y - orgBounds.Y)));
                    }

                    foreach (DrawingObjectViewModel transformDrawObject in transformDrawObjects)
                    {
                        // Every object is transformed from the same start point, handle type and
                        // original group bounds, so the group moves as one.
                        this.TransformDrawingObject(transformDrawObject, selectionInfo.TouchDownSelectionHandle.Type, selectionInfo.DragStartPosition, selectionInfo.DragEndPosition.Value, selectionInfo.TransformDrawingObjectsBounds);
                    }
                    _redraw = true;
                }
                else
                {
                    // Same rule as at drag start: a touch with a tool other than Select cannot
                    // drive a rubber band.
                    if (penInfo.Id.IsTouch && penInfo.Tool != DrawingTool.Select)
                    {
                        return false;
                    }

                    #region 描画オブジェクトを選択中の処理

                    // The rectangle returned by DrawReversibleRectangle is used as the selection
                    // area. PrevDragEndPosition is recorded right after the call, in the same way
                    // as in DoRegionCapture and DoAutoChart.
                    System.Windows.Rect oldSelectionRect = DrawReversibleRectangle(selectionInfo, true).ToRect();
                    selectionInfo.PrevDragEndPosition = selectionInfo.DragEndPosition;

                    // Grown by one unit on each side so that objects whose bounds lie exactly on
                    // the band's edge still count as contained.
                    oldSelectionRect.Inflate(1, 1);
                    bool redraw = false;
                    foreach (DrawingObjectViewModel drawingObject in _drawPage.DrawingObjects)
                    {
                        // Objects being transformed or fading are neither selected nor released
                        // here.
                        if (!drawingObject.IsTransforming && !drawingObject.IsFade)
                        {
                            bool isSelect = false;
                            System.Windows.Rect drawObjectRect;
                            // Bounds come from the object's graphics path in page coordinates.
                            // They are scaled by _drawScale and then shifted by the viewport
                            // offset; for example, X=120 at scale 2 with viewport X=100 gives 140
                            // in view coordinates.
                            using (GraphicsPath gp = drawingObject.GetGraphicsPath(0, 0))
                            {
                                drawObjectRect = gp.GetBounds().ToRect();
                            }
                            drawObjectRect.X = drawObjectRect.X * _drawScale - _viewport.X;
                            drawObjectRect.Y = drawObjectRect.Y * _drawScale - _viewport.Y;
                            drawObjectRect.Width *= _drawScale;
                            drawObjectRect.Height *= _drawScale;

                            // Objects fully inside the band are selected outright. Objects that
                            // only partly overlap it fall back to the object's own HitTest.
                            if (oldSelectionRect.Contains(drawObjectRect))
                            {
                                isSelect = true;
                            }
                            else if (oldSelectionRect.IntersectsWith(drawObjectRect))
                            {
                                // IsSelected is cleared around HitTest and then restored, so the
                                // test runs as for an unselected object and the selection state is
                                // left as it was.
                                bool orgIsSelect = drawingObject.IsSelected;
                                drawingObject.IsSelected = false;
                                isSelect = drawingObject.HitTest(oldSelectionRect, _viewport.Location.ToWindowsPoint(), _drawScale);
                                drawingObject.IsSelected = orgIsSelect;
                            }

                            if (isSelect)
                            {
                                // 選択済みで、所有者が無いか自身が所有している描画オブジェクトの場合は処理を無視します。
                                if (drawingObject.IsSelected && (drawingObject.OwnerId == null || drawingObject.OwnerId == penInfo.Id))
                                {
                                    continue;
                                }

                                // 自動グルーピングされたストロークは選択しません。
                                bool doNotSelect = false;
                                // Auto-grouped strokes are never selected by the rubber band.
                                if (drawingObject.Type == DrawingObjectType.Stroke)
                                {
                                    StrokeDrawingObjectViewModel stroke = (StrokeDrawingObjectViewModel)drawingObject;
                                    if (stroke.IsAutoGrouping)
                                    {
                                        doNotSelect = true;
                                    }
                                }

                                if (!doNotSelect)
                                {
                                    drawingObject.IsSelected = true;
                                    drawingObject.OwnerId = penInfo.Id;
                                    redraw = true;
                                }
                            }
                            else
                            {
                                // 対象のIDの選択状態を解除する処理を行います。
                                if (drawingObject.OwnerId == penInfo.Id && drawingObject.IsSelected)
                                {
                                    drawingObject.IsSelected = false;
                                    drawingObject.OwnerId = null;
                                    redraw = true;
                                }
                            }
                        }
                    }

                    // The shared redraw flag is raised only when at least one object changed
                    // state.
                    if (redraw)
                    {
                        _redraw = true;
                    }

                    #endregion
                }
            }

            return true;
        }


        /// <summary>
        /// ペンで選択中の描画オブジェクトのコンテキストメニューボタン操作を行う
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">座標値</param>
        /// <param name="redraw">再描画するかどうかを返す</param>
        /// <returns>ボタンが押された場合は false、それ以外は null を返す</returns>
        private bool? DoSelectedObjectButtonOperation(PenInfo penInfo, Point pos, ref bool redraw)
        {
            GroupInfo groupInfo;
            // The group info is cloned under the dictionary lock, so the hit test below works on a
            // snapshot that other threads cannot change.
            lock (_groupInfoDict)
            {
                if (!_groupInfoDict.TryGetValue(penInfo.Id, out groupInfo)) {
                    // A null result means no button was hit and the caller should keep handling
                    // the input.
                    return null;
                }
                else
                {
                    groupInfo = groupInfo.Clone();
                }
            }

            // Context menu buttons do not respond while the group is being transformed.
            if (groupInfo.IsTransforming)
            {
                return null;
            }

            if (groupInfo.SelectedObjects.Count == 1)
            {
                #region 単独選択操作の処理
                using (GraphicsPath path = new GraphicsPath())
                using (Matrix matrix = new Matrix())
                {
                    DrawingObjectViewModel drawObj = groupInfo.SelectedObjects[0];

                    // The matrix maps the button rectangle from page space to view space. It
                    // rotates about the rotation centre (or the bounds centre) by the stored angle
                    // plus the in-progress difference, then scales by _drawScale, then shifts by
                    // the viewport. GDI+ Matrix calls prepend by default, so they are written in
                    // reverse of the order in which they apply to points.
                    System.Windows.Point center = drawObj.RotationCenter.HasValue ? drawObj.RotationCenter.Value : drawObj.Bounds.Center();
                    matrix.Translate(-_viewport.X, -_viewport.Y);
                    matrix.Scale(_drawScale, _drawScale);
                    matrix.Translate((float)center.X, (float)center.Y);
                    matrix.Rotate((float)(drawObj.RotationAngle + drawObj.RotationAngleDifference));
                    matrix.Translate(-(float)center.X, -(float)center.Y);

                    // An object without button bounds has no button to hit.
                    if (drawObj.ContextMenuButtonBounds == null)
                    {
                        return null;
                    }

                    path.AddRectangle(drawObj.ContextMenuButtonBounds.Value);
                    path.Transform(matrix);
                    // IsVisible tests the transformed outline, so a rotated button is hit only
                    // inside its rotated shape.
                    if (path.IsVisible(pos))
                    {
                        // ボタンが押された場合の処理です。
                        var rect = path.GetBounds().ToRect();
                        // The menu is anchored at the bottom-left of the button's axis-aligned
                        // view bounds. Returning false tells the caller that the button consumed
                        // the press.
                        var p = rect.BottomLeft.ToDrawingPoint();

                        _drawObjContextMenu.SetTargetDrawingObject(groupInfo.SelectedObjects, p, penInfo.Id);
                        return false;
                    }
                }
                #endregion
            }
            else if (groupInfo.SelectedObjects.Count > 1)
            {
                #region 複数選択操作の処理

                // The group button is not rotated, so only the viewport shift and the scale are
                // applied.
                using (GraphicsPath path = new GraphicsPath())
                using (Matrix matrix = new Matrix())
                {
                    matrix.Translate(-_viewport.X, -_viewport.Y);
                    matrix.Scale(_drawScale, _drawScale);

                    path.AddRectangle(groupInfo.ContextMenuButtonBounds);
                    path.Transform(matrix);

                    if (path.IsVisible(pos))
                    {
                        // ボタンが押された場合の処理です
                        var rect = path.GetBounds().ToRect();
                        var p = rect.BottomLeft.ToDrawingPoint();

                        _drawObjContextMenu.SetTargetDrawingObject(groupInfo.SelectedObjects, p, penInfo.Id);
                        return false;
                    }
                }
                #endregion
            }

            return null;
        }
        
        /// <summary>
        /// 自分が選択中の描画オブジェクトで、開始座標がいずれかの拡大縮小回転ハンドルに含まれるか判定する
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">座標値</param>
        /// <param name="selectedDrawObj">含まれている場合は選択中の描画オブジェクトを返す</param>
        /// <param name="selectionHandleInfo">含まれている場合はハンドル情報を返す</param>
        /// <returns>含まれている場合は true、それ以外は false</returns>
        private bool IsTouchSelectionHandle(PenInfo penInfo, Point pos, out DrawingObjectViewModel selectedDrawObj, out SelectionHandleInfo selectionHandleInfo)
        {
            // The outputs are initialised first so that a false result leaves no object set.
            selectedDrawObj = null;
            selectionHandleInfo = new SelectionHandleInfo();

            var selectedObjects = this.GetSelectedObjects();

            foreach (DrawingObjectViewModel drawingObject in selectedObjects)
            {
                // The first object in GetSelectedObjects order that passes the filters and whose
                // handle contains pos wins. Transforming objects, fading objects and auto-grouped
                // strokes are skipped, the same exclusions used for rubber-band selection.
                if (drawingObject.IsSelected &&
                        !drawingObject.IsTransforming &&
                        !drawingObject.IsFade &&
                        (drawingObject.Type != DrawingObjectType.Stroke || !((StrokeDrawingObjectViewModel)drawingObject).IsAutoGrouping) &&
                        drawingObject.GetSelectionHandle(pos.ToWindowsPoint(), _viewport.Location.ToWindowsPoint(), _drawScale, false, out selectionHandleInfo, null))
                {
                    selectedDrawObj = drawingObject;
                    return true;
                }
            }

            return false;
        }        

        /// <summary>
        /// 座標収集処理スレッドです。
        /// </summary>
        private void SelectThreadProc()
        {
            // A single key list is reused for every pass to take a snapshot of the pens that have
            // queued points.
            List<PenID> selectionPenIDs = new List<PenID>();

            // Polls about once per millisecond until _endSelectThread is set.
            while (!_endSelectThread)
            {
                Thread.Sleep(1);
                try
                {
                    // 移動対象のキーリストを作成します。
                    try
                    {
                        // Keys are copied under the reader lock, so the per-pen work below runs
                        // without holding the lock while DoSelection adds new pens. The continue
                        // still passes through both finally blocks.
                        _selectPointsDictRWLock.AcquireReaderLock(Timeout.Infinite);

                        if (_selectPointsDict.Count == 0)
                        {
                            continue;
                        }

                        selectionPenIDs.Clear();
                        selectionPenIDs.AddRange(_selectPointsDict.Keys);
                    }
                    finally
                    {
                        _selectPointsDictRWLock.ReleaseReaderLock();
                    }

                    // Records which pen is being processed. It is null between passes and is reset
                    // in the outer finally after any exception.
                    _selectProcessingKey = null;

                    List<System.Windows.Point> points;
                    foreach (PenID penID in selectionPenIDs)
                    {
                        if (_endSelectThread)
                        {
                            // Returning from inside the loop still runs the outer finally, which
                            // clears the processing key.
                            return;
                        }

                        _selectProcessingKey = penID;

                        System.Windows.Point selectionPoint = new System.Windows.Point();

                        // 座標リストから末尾アイテムを取り出し、以降リストをクリアします。
                        try
                        {
                            _selectPointsDictRWLock.AcquireReaderLock(Timeout.Infinite);
                            // A pen in the snapshot may have no list by the time it is looked up,
                            // in which case it is skipped.
                            if (!_selectPointsDict.TryGetValue(penID, out points))
                            {
                                continue;
                            }
                        }
                        finally
                        {
                            _selectPointsDictRWLock.ReleaseReaderLock();
                        }

                        lock (points)
                        {
                            if (points == null || points.Count <= 0)
                            {
                                continue;
                            }

                            // Only the newest point is used and the queue is emptied. If three
                            // moves arrived since the last pass, the two older ones are dropped
                            // and selection is computed once.
                            selectionPoint = points[points.Count - 1];
                            points.Clear();
                        }

                        // 最新の座標で描画オブジェクトの選択処理を行います。
                        this.SelectionDrawObject(Pens[penID], new Point((int)selectionPoint.X, (int)selectionPoint.Y));
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Exceptions from one pass are swallowed so that the loop keeps running, and
                    // the key is cleared either way.
                    _selectProcessingKey = null;
                }
            }
        }

        /// <summary>
        /// スクロールを開始する。
        /// </summary>
        /// <param name="penInfo">ペン情報。</param>
        /// <param name="startPos">開始座標</param>
        /// <param name="startTime">開始ターム</param>
        /// <returns>常に true を返します。</returns>
        private bool StartScrolling(PenInfo penInfo, Point startPos, int startTime)
        {
            // Drawing, selection and region capture in progress for any pen are completed or
            // cancelled before the scroll starts.
            ForceCompleteDrawingObjects(null, false);
            ForceCompleteSelection(null);
            UnselectAll(null);
            CancelRegionCapture();

            // Scrolling is armed only when _drawScale is not 1.0. Otherwise the call still returns
            // true, but _scrollPenID stays unset and DoScrolling ignores this pen.
            if (_drawScale != 1.0)
            {
                _scrollPenID = penInfo.Id;
                _scrollStartPos = startPos;
                _orgViewportPos = _viewport.Location;
                // The pen is marked as drawing until EndScrolling clears it.
                penInfo.IsDrawing = true;

                return true;
            }

            return true;
        }

        /// <summary>
        /// スクロールを終了する。
        /// </summary>
        /// <param name="penInfo">ペン情報。</param>
        /// <param name="endPos">終了座標。</param>
        /// <param name="endTime">終了時間。</param>
        /// <param name="viewportLocation">ビューポートの位置。</param>
        /// <returns>スクロール終了可能な場合は true、それ以外の場合は false を返します。</returns>
        private bool EndScrolling(PenInfo penInfo, Point endPos, int endTime, Point? viewportLocation = null)
        {
            // Only the pen that started the scroll can end it. Any other pen gets false and the
            // state is left unchanged.
            if (_scrollPenID == penInfo.Id)
            {
                if (viewportLocation != null)
                {
                    // An optional final location overrides the one computed by DoScrolling.
                    _viewport.Location = viewportLocation.Value;
                }

                if (_objDrawingForm != null)
                {
                    // The overlay forms receive the final viewport so that their drawing lines up
                    // with the scrolled page.
                    _objDrawingForm.DrawOffset = _viewport.Location;
                }

                if (_cursorDrawingForm != null)
                {
                    _cursorDrawingForm.Viewport = _viewport.Location;
                }

                // Clearing the state makes DoScrolling reject any further points from this pen.
                _scrollPenID = null;
                _scrollStartPos = null;
                _orgViewportPos = null;
                penInfo.IsDrawing = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// スクロール処理を実行する。
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">座標値</param>
        /// <param name="time">終了ターム</param>
        /// <returns>処理が行われた場合は true、それ以外は false を返します。</returns>
        private bool DoScrolling(PenInfo penInfo, Point pos, int time)
        {
            if (_scrollPenID != penInfo.Id)
            {
                return false;
            }

            // If the previous frame has not finished rendering, the point is dropped but reported
            // as handled. The offset is always computed from the start position rather than added
            // up, so the next accepted point still lands correctly.
            if (!_renderCompleteEvent.WaitOne(0))
            {
                return true;
            }

            // ビューポートの座標を計算します。
            this._viewport.X = _orgViewportPos.Value.X - (pos.X - _scrollStartPos.Value.X);
            // The viewport moves opposite to the pen, measured from where the scroll began. For
            // example, with original viewport 300, start 100 and pen at 160, the new value is
            // 300-60=240.
            this._viewport.Y = _orgViewportPos.Value.Y - (pos.Y - _scrollStartPos.Value.Y);
            // Both axes are clamped to the range 0 to buffer size minus viewport size. With buffer
            // width 2000 and viewport width 1000, an X of 1200 becomes 1000 and an X of -50
            // becomes 0.
            this._viewport.X = Math.Min(Math.Max(_viewport.X, 0), _backBuffer.Size.Width - _viewport.Width);
            this._viewport.Y = Math.Min(Math.Max(_viewport.Y, 0), _backBuffer.Size.Height - _viewport.Height);

            if (_drawPage != null)
            {
                _drawPage.ViewportLocation = this._viewport.Location;
            }

            // The event is reset before the draw is signalled, so the next DoScrolling skips
            // points until this frame reports that rendering is complete.
            _renderCompleteEvent.Reset();
            _drawEvent.Set();
            return true;
        }

        /// <summary>
        /// 領域スクリーンショットの選択を開始する。
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="startPos">開始座標</param>
        /// <param name="startTime">開始ターム</param>
        /// <returns>処理に成功した場合は true、それ以外で false を返します。</returns>
        private bool StartRegionCapture(PenInfo penInfo, Point startPos, int startTime)
        {
            // Only one region capture can run at a time; a second pen is refused.
            if (_regionCaptureInfo != null)
            {
                return false;
            }

            // Start and end are the same point, so the first rectangle drawn is empty.
            _regionCaptureInfo = new SelectionInfo(penInfo.Id)
            {
                DragStartPosition = startPos,
                DragEndPosition = startPos,
            };

            return true;
        }
        
        /// <summary>
        /// 領域スクリーンショットの選択を終了する。
        /// </summary>
        /// <param name="penInfo">ペン情報。</param>
        /// <param name="endPos">終了座標</param>
        /// <param name="endTime">終了時間</param>
        /// <returns>処理に成功した場合は true、それ以外で false を返します。</returns>
        private bool EndRegionCapture(PenInfo penInfo, Point endPos, int endTime)
        {
            // Only the pen that owns the capture can end it.
            if (_regionCaptureInfo == null || _regionCaptureInfo.PenID != penInfo.Id)
            {
                return false;
            }

            // 画像保存対象の矩形領域情報を生成します。
            System.Windows.Rect rect = new System.Windows.Rect(
                _regionCaptureInfo.DragStartPosition.ToWindowsPoint(),
                endPos.ToWindowsPoint());
            // System.Windows.Rect normalises its two corners, so dragging up-left gives the same
            // rectangle as dragging down-right. The offset then moves it from view to buffer
            // coordinates.
            rect.Offset(new System.Windows.Vector(_viewport.X, _viewport.Y));
            
            System.Drawing.Size size = this.Size;
            // The limit is the form size multiplied by _drawScale; a 1000x800 form at scale 2
            // gives 2000x1600.
            System.Drawing.Size viewSize = new System.Drawing.Size((int)(size.Width * _drawScale), (int)(this.Size.Height * _drawScale));
            
            // 矩形領域情報の値をチェックし、描画範囲を超えている場合は矩形領域の補正を行います。
            if (rect.X + rect.Width > viewSize.Width)
            {
                // Only the right and bottom edges are trimmed. For example, X=1900 with width 200
                // against a limit of 2000 leaves width 100.
                rect.Width = viewSize.Width - rect.X;
            }

            if (rect.Y + rect.Height > viewSize.Height)
            {
                rect.Height = viewSize.Height - rect.Y;
            }

            // After trimming, a rectangle narrower or shorter than 2 is treated as a tap and
            // nothing is saved.
            if (rect.Width >= 2 && rect.Height >= 2)
            {
                // コマンドを実行して領域スクリーンショットを保存します。
                MainWindowViewModel mainWindowViewModel = _mainWindow.DataContext as MainWindowViewModel;
                // Both dialog types are positioned at the drag end point before the save command
                // runs.
                if (mainWindowViewModel != null)
                {
                    // ダイアログ表示位置を指定します。
                    MessageBox.DisplayPosition = endPos.ToWindowsPoint();
                    FileSaveMsgDialog.DisplayPosition = endPos.ToWindowsPoint();

                    // The parameters are added in a fixed order: pen id, menu position None, the
                    // pen's capture file type, then the rectangle in buffer coordinates.
                    CommandParameterCollection commandParam = new CommandParameterCollection();
                    commandParam.Add(penInfo.Id);
                    commandParam.Add(DrawingMenuPosition.None);
                    commandParam.Add(penInfo.RegionCaptureFileType);
                    commandParam.Add(rect);

                    CommandManager.Execute(mainWindowViewModel.PictureSaveCommand, commandParam);
                }
            }

            // The rubber band is removed either by invalidating the overlay form when the
            // background is transparent or by drawing the reversible rectangle again with false.
            // The capture is then cleared in both cases, even if nothing was saved.
            if (DrawingPage.BackgroundType == BackgroundType.Transparent)
            {
                _selectDrawingForm.Invalidate();
            }
            else
            {
                DrawReversibleRectangle(_regionCaptureInfo, false);
            }
            _regionCaptureInfo = null;

            return true;
        }

        /// <summary>
        /// ドラッグ操作で領域の選択を行う(領域キャプチャー用)
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">座標位置</param>
        /// <param name="time">ターム値</param>
        /// <returns>処理に成功しているかどうかを返す</returns>
        private bool DoRegionCapture(PenInfo penInfo, Point pos, int time)
        {
            if (_regionCaptureInfo == null || _regionCaptureInfo.PenID != penInfo.Id)
            {
                return false;
            }

            // Each move updates the end point and redraws the band, then records it as
            // PrevDragEndPosition for the next call.
            _regionCaptureInfo.DragEndPosition = pos;
            DrawReversibleRectangle(_regionCaptureInfo, true);
            _regionCaptureInfo.PrevDragEndPosition = _regionCaptureInfo.DragEndPosition;
            return true;
        }
        
        /// <summary>
        /// ドラッグ操作から自動文字入力用の枠選択を開始する
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="startPos">開始座標</param>
        /// <param name="startTime">開始ターム</param>
        /// <returns>処理に成功しているかどうかを返す</returns>
        private bool StartAutoChart(PenInfo penInfo, Point startPos, int startTime)
        {
            // 2つ以上の自動テキスト入力は出来ないようにする
            if (_autoTextInfo != null)
            {
                // A second auto-text frame is refused while one is active.
                return false;
            }

            _autoTextInfo = new SelectionInfo(penInfo.Id)
            {
                DragStartPosition = startPos,
                DragEndPosition = startPos,
            };

            return true;
        }
        
        /// <summary>
        /// ドラッグ操作から自動文字入力用の枠選択を終了する
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="endPos">終了座標</param>
        /// <param name="endTime">終了ターム</param>
        /// <returns>処理に成功しているかどうかを返す</returns>
        private bool EndAutoChart(PenInfo penInfo, Point endPos, int endTime)
        {
            // Only the pen that owns the frame can end it.
            if (_autoTextInfo == null || _autoTextInfo.PenID != penInfo.Id)
            {
                return false;
            }

            // The band is removed before recognition, so the modal dialog opens over a clean page.
            if (DrawingPage.IsBackgroundTransparent)
            {
                _selectDrawingForm.Invalidate();
            }
            else
            {
                DrawReversibleRectangle(_autoTextInfo, false);
            }

            // rect stays in view coordinates and is used only for the minimum-size check. rect2 is
            // moved to buffer coordinates and trimmed in the same way as in EndRegionCapture.
            System.Windows.Rect rect = new System.Windows.Rect(
                _autoTextInfo.DragStartPosition.ToWindowsPoint(),
                endPos.ToWindowsPoint());
            Rect? compareRect = null;

            System.Windows.Rect rect2 = new System.Windows.Rect(
                _autoTextInfo.DragStartPosition.ToWindowsPoint(),
                endPos.ToWindowsPoint());
            rect2.Offset(new System.Windows.Vector(_viewport.X, _viewport.Y));
            
            System.Drawing.Size size = this.Size;
            System.Drawing.Size viewSize = new System.Drawing.Size((int)(size.Width * _drawScale), (int)(this.Size.Height * _drawScale));
            
            if (rect2.X + rect2.Width > viewSize.Width)
            {
                rect2.Width = viewSize.Width - rect2.X;
            }

            if (rect2.Y + rect2.Height > viewSize.Height)
            {
                rect2.Height = viewSize.Height - rect2.Y;
            }

            // Dividing by _drawScale converts the trimmed rectangle to page coordinates to match
            // stroke Bounds; X=400 at scale 2 becomes 200.
            compareRect = new Rect(rect2.X / _drawScale, rect2.Y / _drawScale, rect2.Width / _drawScale, rect2.Height / _drawScale);
            if (compareRect == null)
            {
                return false;
            }

            // 自動文字入力処理
            StrokeCollection strokeCollection = new StrokeCollection();
            List<DrawingObjectViewModel> targetDrawingObjectModels = new List<DrawingObjectViewModel>();
            // Frames narrower or shorter than 2 in view coordinates gather no strokes, which leads
            // to the early return below.
            if (rect.Width >= 2 && rect.Height >= 2)
            {
                // The page's objects are copied so that the loop works on a fixed snapshot.
                List<DrawingObjectViewModel> drawingObjects =
                    new List<DrawingObjectViewModel>(_drawPage.DrawingObjects);

                foreach (DrawingObjectViewModel drawingObject in drawingObjects)
                {
                    if (drawingObject.DrawingObject.Type == DrawingObjectType.Stroke)
                    {
                        StrokeDrawingObject strokeDrawingObject = drawingObject.DrawingObject as StrokeDrawingObject;
                        if (strokeDrawingObject != null)
                        {
                            var strokeRect = strokeDrawingObject.Bounds;
                            // Only strokes lying entirely inside the frame are gathered; partly
                            // covered strokes are ignored.
                            if (compareRect.Value.Contains(strokeRect))
                            {
                                strokeCollection.Add(strokeDrawingObject.Strokes);
                                // 対象を保存
                                targetDrawingObjectModels.Add(drawingObject);
                            }
                        }
                    }
                }
            }

            // 対象のストロークが無い場合は処理を終了します。
            if (strokeCollection.Count == 0)
            {
                // With no strokes there is nothing to recognise, so the frame is cleared and false
                // is returned without touching the UI.
                _autoTextInfo = null;
                return false;
            }

            MainWindowViewModel viewModel = _mainWindow.DataContext as MainWindowViewModel;
            try
            {
                // Pen, touch and keyboard-shortcut input is suspended and three panels are
                // disabled while the modal dialog is open. The finally block restores each one and
                // clears _autoTextInfo on every exit, including the early return when nothing is
                // chosen.
                viewModel.IgnorePenTouch = true;
                viewModel.IgnoreKeyboardShortCut = true;
                MainWindowViewModel.IsShowCursor = true;
                _mainWindow.EnableCapturePanel(false);
                _mainWindow.EnableRecorderPanel(false);
                _mainWindow.EnableEducationToolsPanel(false);

                // 確認用画面を表示する
                var charRecognitionDialog = new CharRecognitionDialog();
                charRecognitionDialog.Owner = this._mainWindow;
                try
                {
                    // Any failure in recognition is swallowed, so the dialog is still shown, just
                    // without texts from the recognizer.
                    HandwritingRecognizer handwritingRecognizer =
                        new HandwritingRecognizer(1033);
                    try
                    {
                        charRecognitionDialog.SetTexts(handwritingRecognizer.Recognize(strokeCollection));
                    }
                    finally
                    {
                        if (handwritingRecognizer != null)
                        {
                            // The recognizer is disposed in finally whether or not Recognize
                            // throws.
                            handwritingRecognizer.Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Blocks until the user closes the dialog.
                charRecognitionDialog.ShowDialog();

                // An empty choice ends here and returns true. The finally block still restores
                // input and triggers a redraw.
                if (string.IsNullOrEmpty(charRecognitionDialog.SelectedText))
                {
                    return true;
                }

                // 文字列が未選択以外は自動文字入力処理を行う
                List<int> numbers = new List<int>();
                string workString = string.Empty;
                // Consecutive digits are collected, and each run is converted when a non-digit
                // follows; "12,3x" yields 12 and 3. A run too large for Int32 fails to convert, is
                // skipped, and the buffer is still reset.
                for (int i = 0; i < charRecognitionDialog.SelectedText.Length; i++)
                {
                    if (char.IsDigit(charRecognitionDialog.SelectedText[i]))
                    {
                        workString += charRecognitionDialog.SelectedText[i];
                    }
                    else
                    {
                        if (workString != string.Empty)
                        {
                            try
                            {
                                numbers.Add(Convert.ToInt32(workString));
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                workString = string.Empty;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _mainWindow.EnableCapturePanel(true);
                _mainWindow.EnableRecorderPanel(true);
                _mainWindow.EnableEducationToolsPanel(true);
                MainWindowViewModel.IsShowCursor = false;
                viewModel.IgnorePenTouch = false;
                viewModel.IgnoreKeyboardShortCut = false;

                _autoTextInfo = null;
                // The event is reset and the draw signalled so that the page is repainted after
                // the dialog closes.
                _renderCompleteEvent.Reset();
                _drawEvent.Set();
            }

            return true;
        }
        
        /// <summary>
        /// ドラッグ操作で自動文字入力用の枠選択を行う
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">座標位置</param>
        /// <param name="time">ターム値</param>
        /// <returns>処理に成功しているかどうかを返す</returns>
        private bool DoAutoChart(PenInfo penInfo, Point pos, int time)
        {
            if (_autoTextInfo == null || _autoTextInfo.PenID != penInfo.Id)
            {
                return false;
            }

            // Same pattern as DoRegionCapture: update the end point, redraw the band, then
            // remember it as the previous end for the next move.
            _autoTextInfo.DragEndPosition = pos;
            DrawReversibleRectangle(_autoTextInfo, true);
            _autoTextInfo.PrevDragEndPosition = _autoTextInfo.DragEndPosition;
            return true;
        }
    }
}
