/*
 * Finishes a pen's selection gesture on the drawing form. The gesture is either a tap or a drag. A
 * tap toggles which object the pen owns, or opens the context menu when nothing changed. A drag
 * turns the accumulated move, line-tip, rotate or resize differences into undoable edit-history
 * entries, applies them and clears the per-object difference state. Work is serialized in a fixed
 * order: it drops the pen's pending select points under the reader/writer lock, waits until no
 * selection pass is processing this pen, then applies transforms under the render lock. It
 * finishes by marking the page dirty and clearing the pen's selection bookkeeping.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Linq.Expressions;
using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.EditHistory;
using WpfApplicationFramework;
using WhiteBoard.Model.Application;

using Point = System.Windows.Point;

namespace WhiteBoard.View
{
    internal partial class DrawingForm : DrawingFormBase
    {
        /// <summary>
        /// Returns false only when no selection info exists for the pen, and then changes nothing
        /// beyond the touch-mode flag, the timer counter and the pending points. A drag is
        /// recognized by a non-null DragEndPosition on the selection info. showContextMenuType 0
        /// picks the menu owner by input kind, any positive value always passes this form, and a
        /// negative value suppresses the menu. endPos must have a value whenever the menu branch
        /// runs, because its Value is read there.
        /// </summary>
        private bool EndSelection(PenInfo penInfo, System.Drawing.Point? endPos, int endTime, int showContextMenuType = 0)
        {
            // Cleared first so touch-select handling stops treating this pen as selecting while
            // the rest of the teardown runs.
            penInfo.IsTouchSelectMode = false;

            // The counter is decremented only for a pen that still has selection info, and that
            // info is removed at the end by the single-argument overload. So each selection
            // releases its share of the redraw timer once. The counter is clamped at zero, and the
            // timer stops when no selection needs it.
            if (_selectInfoDict.ContainsKey(penInfo.Id))
            {
                _redrawTimerCounter--;
                if (_redrawTimerCounter <= 0)
                {
                    _redrawTimer.Stop();
                    _redrawTimerCounter = 0;
                }
            }

            try
            {
                // A timeout of -1 waits indefinitely for the writer lock. Removing the pen's
                // pending points here keeps any later selection pass from picking them up after
                // the gesture has ended.
                _selectPointsDictRWLock.AcquireWriterLock(-1);
                _selectPointsDict.Remove(penInfo.Id);
            }
            finally
            {
                _selectPointsDictRWLock.ReleaseWriterLock();
            }

            try
            {
                // Busy-waits in 10 ms steps while another pass is still processing this pen's key.
                // The selection state read next is then not changed underneath it. Any exception
                // thrown while polling is ignored and the method continues.
                while (_selectProcessingKey.HasValue && _selectProcessingKey.Value == penInfo.Id)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception)
            {
            }


            // A missing selection means there is nothing to finish, so the caller gets false and
            // the page is neither marked dirty nor cleaned up.
            SelectionInfo selectInfo = GetSelectionInfo(penInfo.Id);
            if (selectInfo == null)
            {
                return false;
            }

            // With no drag end recorded the gesture counts as a tap, so no transform or edit
            // history is produced on this path.
            if (selectInfo.DragEndPosition == null)
            {
                bool needRendering = false;

                // Clears the selection of objects this pen owns or that carry the empty pen id.
                // Objects owned by other pens stay selected, so several pens can each keep their
                // own selection.
                IEnumerable<DrawingObjectViewModel> drawObjs = _drawPage.GetSelectedDrawingObjects(penInfo.Id);
                foreach (DrawingObjectViewModel drawObj in drawObjs)
                {
                    if ((drawObj.OwnerId == penInfo.Id) || (drawObj.OwnerId == PenID.Empty))
                    {
                        drawObj.IsSelected = false;
                        drawObj.OwnerId = null;
                        needRendering = true;
                    }
                }

                // A tap on an object gives it to this pen. This covers an object that is
                // unselected and one that another pen holds, since a foreign OwnerId forces
                // reselection even when IsSelected is true.
                if (selectInfo.TouchDownDrawingObject != null)
                {
                    DrawingObjectViewModel drawObj = selectInfo.TouchDownDrawingObject;
                    if (!drawObj.IsSelected || (drawObj.OwnerId.HasValue && (drawObj.OwnerId.Value != penInfo.Id)))
                    {
                        drawObj.IsSelected = true;
                        drawObj.OwnerId = penInfo.Id;
                        needRendering = true;
                    }
                }
                else if (!needRendering && (showContextMenuType >= 0))
                {
                    // The pen's cursor is erased before the menu appears so the two are not drawn
                    // over each other.
                    _cursorDrawingForm.EraseCursor(penInfo.Id);

                    if (showContextMenuType == 0)
                    {
                        // For type 0, a touch pen shows the menu with no owner form, while every
                        // other pen shows it with this form as owner.
                        if (penInfo.Id.IsTouch)
                        {
                            _drawFormContextMenu.Show(endPos.Value, penInfo.Id, null, false);
                        }
                        else
                        {
                            _drawFormContextMenu.Show(endPos.Value, penInfo.Id, this, false);
                        }
                    }
                    else
                    {
                        _drawFormContextMenu.Show(endPos.Value, penInfo.Id, this, false);
                    }
                }

                // Signals the drawing thread only when selection flags actually changed, which
                // avoids a redraw for a tap that altered nothing.
                if (needRendering)
                {
                    _drawEvent.Set();
                }
            }
            else
            {
                // The page is taken from the main window's current board here, while the tap
                // branch and the regroup step use the _drawPage field.
                MainWindowViewModel mainWindow = MainWindow.DataContext as MainWindowViewModel;
                DrawingPageViewModel drawPage = mainWindow.CurrentBoard.CurrentPage;
                List<DrawingObjectViewModel> transformDrawObjs = selectInfo.TransformDrawingObjects;
                // The handle grabbed at touch-down decides how the drag is interpreted, both for
                // the move history below and for the transform pass under the render lock.
                SelectionHandleInfo actHandle = selectInfo.TouchDownSelectionHandle;

                // 編集履歴を生成する
                if (actHandle.Type == SelectionHandleType.Move)
                {
                    // All move entries go into one group so a single undo reverts the whole
                    // multi-object move. The group is added to the history even if no entry was
                    // created.
                    EditHistoryGroup editCommands = new EditHistoryGroup();

                    foreach (DrawingObjectViewModel transDrawObj in transformDrawObjs)
                    {
                        LineDrawingObjectViewModel transLineObj = transDrawObj as LineDrawingObjectViewModel;
                        if (transLineObj != null)
                        {
                            // A line stores its tips separately, so its move is recorded as one
                            // tip entry per end whose initial position was captured (true marks
                            // the start tip). It gets no bounds-based move entry.
                            if (transLineObj.InitialStartPosition != null)
                                editCommands.Add(new MoveLineTipDrawingObjectEditHistoryEntry(
                                    transDrawObj, true, transLineObj.InitialStartPosition.Value,
                                    transLineObj.StartPosition));
                            if (transLineObj.InitialEndPosition != null)
                                editCommands.Add(new MoveLineTipDrawingObjectEditHistoryEntry(
                                    transDrawObj, false, transLineObj.InitialEndPosition.Value,
                                    transLineObj.EndPosition));
                        }
                        else if (transDrawObj.PositionDifference != null)
                        {
                            // The moved location is the original bounds plus the drag offset. For
                            // example, OriginalBounds at (100, 50) with a PositionDifference of
                            // (30, -10) gives (130, 40), which is recorded alongside the current
                            // Bounds.Location.
                            Point newPos = new Point(
                                transDrawObj.OriginalBounds.X + transDrawObj.PositionDifference.Value.X,
                                transDrawObj.OriginalBounds.Y + transDrawObj.PositionDifference.Value.Y);
                            editCommands.Add(new MoveDrawingObjectEditHistoryEntry(transDrawObj, newPos,
                                transDrawObj.Bounds.Location));
                        }

                        DrawingObjectGroupViewModel transGroupObj = transDrawObj as DrawingObjectGroupViewModel;
                        if (transGroupObj != null)
                        {
                            foreach (DrawingObjectViewModel child in transGroupObj.DrawingObjects)
                            {

                                {
                                    // Group children get property-level entries only when their
                                    // captured initial value differs from the current one.
                                    // Children that were not touched, or that never had an initial
                                    // value captured, add nothing.
                                    if ((child.InitialBounds != null) && (child.InitialBounds.Value != child.Bounds))
                                    {
                                        string propName = PropertySupport.ExtractPropertyName(() => child.Bounds);
                                        editCommands.Add(new ModifyPropertyEditHistoryEntry(child, propName,
                                            child.InitialBounds.Value, child.Bounds));
                                    }

                                    LineDrawingObjectViewModel childLineObj = child as LineDrawingObjectViewModel;
                                    if (childLineObj != null)
                                    {
                                        if (childLineObj.InitialStartPosition != null)
                                        {
                                            if (childLineObj.InitialStartPosition.Value != childLineObj.StartPosition)
                                            {
                                                string propName = PropertySupport.ExtractPropertyName(() => childLineObj.StartPosition);
                                                editCommands.Add(new ModifyPropertyEditHistoryEntry(child, propName,
                                                    childLineObj.InitialStartPosition.Value, childLineObj.StartPosition));
                                            }
                                        }

                                        if (childLineObj.InitialEndPosition != null)
                                        {
                                            if (childLineObj.InitialEndPosition.Value != childLineObj.EndPosition)
                                            {
                                                string propName = PropertySupport.ExtractPropertyName(() => childLineObj.EndPosition);
                                                editCommands.Add(new ModifyPropertyEditHistoryEntry(child, propName,
                                                    childLineObj.InitialEndPosition.Value, childLineObj.EndPosition));
                                            }
                                        }
                                    }

                                }

                            }
                        }
                    }

                    // The move group is added before the transform pass. ClearObjectDifference
                    // later clears the initial values these entries were built from.
                    drawPage.AddEditHistory(editCommands);
                }

                // 変形状態を反映する

                lock (_renderLock)
                {
                    // Held for the whole pass so rendering never sees an object whose bounds, tips
                    // or angle are half updated.
                    foreach (DrawingObjectViewModel transDrawObj in transformDrawObjs)
                    {
                        // A line-tip drag adds each tip entry to the page history on its own
                        // instead of grouping them. A non-line object under this handle only has
                        // its differences cleared.
                        if (selectInfo.TouchDownSelectionHandle.Type == SelectionHandleType.MoveLineTip)
                        {
                            LineDrawingObjectViewModel transLineObj = transDrawObj as LineDrawingObjectViewModel;
                            if (transLineObj != null)
                            {
                                if (transLineObj.InitialStartPosition != null)
                                    drawPage.AddEditHistory(new MoveLineTipDrawingObjectEditHistoryEntry(
                                        transDrawObj, true, transLineObj.InitialStartPosition.Value,
                                        transLineObj.StartPosition));
                                if (transLineObj.InitialEndPosition != null)
                                    drawPage.AddEditHistory(new MoveLineTipDrawingObjectEditHistoryEntry(
                                        transDrawObj, false, transLineObj.InitialEndPosition.Value,
                                        transLineObj.EndPosition));
                            }
                        }
                        else if ((selectInfo.TouchDownSelectionHandle.Type == SelectionHandleType.Rotate) ||
                            (selectInfo.TouchDownSelectionHandle.Type == SelectionHandleType.GestureRotate))
                        {
                            // The drag's angle delta is folded into the stored angle after the
                            // entry is recorded. For example, 30 degrees plus a difference of 15
                            // gives 45, recorded as 30 to 45 and then applied.
                            double oldAngle = transDrawObj.RotationAngle;
                            double newAngle = oldAngle + transDrawObj.RotationAngleDifference;
                            drawPage.AddEditHistory(new RotateDrawingObjectEditHistoryEntry(
                                transDrawObj, oldAngle, newAngle));
                            transDrawObj.RotationAngle = newAngle;
                        }
                        else if (selectInfo.TouchDownSelectionHandle.Type.IsResize())
                        {
                            // One group per object bundles its resize with any child edits and
                            // regroup entries, so one undo restores that object.
                            EditHistoryGroup editHistory = new EditHistoryGroup();

                            if ((transDrawObj.PositionDifference != null) && (transDrawObj.SizeDifference != null))
                            {
                                // The target bounds come from the original bounds plus both
                                // differences. For example, original (10, 20, 100, 50) with a
                                // position difference of (-5, 0) and a size difference of (5, 10)
                                // gives (5, 20, 105, 60).
                                Rect newBounds = new Rect(
                                    transDrawObj.OriginalBounds.X + transDrawObj.PositionDifference.Value.X,
                                    transDrawObj.OriginalBounds.Y + transDrawObj.PositionDifference.Value.Y,
                                    transDrawObj.OriginalBounds.Width + transDrawObj.SizeDifference.Value.X,
                                    transDrawObj.OriginalBounds.Height + transDrawObj.SizeDifference.Value.Y);

                                // Clearing the rotation center can move where the rotated shape
                                // appears. The path bounds are measured before and after, and the
                                // object is shifted by the gap so it stays visually in place.
                                if (transDrawObj.RotationCenter != null)
                                {
                                    RectangleF formerBounds;
                                    using (GraphicsPath path = transDrawObj.GetGraphicsPath())
                                    {
                                        formerBounds = path.GetBounds();
                                    }
                                    transDrawObj.RotationCenter = null;

                                    RectangleF laterBounds;
                                    using (GraphicsPath path = transDrawObj.GetGraphicsPath())
                                    {
                                        laterBounds = path.GetBounds();
                                    }
                                    // For example, path bounds at X 40 before and X 35 after give
                                    // adjustX 5, which moves the object right by 5 to cancel the
                                    // jump.
                                    float adjustX = formerBounds.X - laterBounds.X;
                                    float adjustY = formerBounds.Y - laterBounds.Y;

                                    transDrawObj.Bounds = new Rect(
                                        transDrawObj.Bounds.X + adjustX,
                                        transDrawObj.Bounds.Y + adjustY,
                                        transDrawObj.Bounds.Width,
                                        transDrawObj.Bounds.Height);

                                    // Group children are stored in absolute coordinates, so each
                                    // child gets the same shift as the group or it would separate
                                    // from its group.
                                    DrawingObjectGroupViewModel transGroupObj = transDrawObj as DrawingObjectGroupViewModel;
                                    if (transGroupObj != null)
                                    {
                                        foreach (DrawingObjectViewModel gobj in transGroupObj.DrawingObjects)
                                        {
                                            gobj.Bounds = new Rect(
                                                gobj.Bounds.X + adjustX,
                                                gobj.Bounds.Y + adjustY,
                                                gobj.Bounds.Width,
                                                gobj.Bounds.Height);

                                            LineDrawingObjectViewModel gline = gobj as LineDrawingObjectViewModel;
                                            if (gline != null)
                                            {
                                                // Both tips are shifted, the end is passed through
                                                // GetRevisedEndPosition, and the line's bounds are
                                                // rebuilt from its endpoints so bounds and tips stay
                                                // consistent.
                                                gline.StartPosition = new Point(
                                                    gline.StartPosition.X + adjustX,
                                                    gline.StartPosition.Y + adjustY);
                                                gline.EndPosition = new Point(
                                                    gline.EndPosition.X + adjustX,
                                                    gline.EndPosition.Y + adjustY);

                                                gline.EndPosition = LineDrawingObjectViewModel.GetRevisedEndPosition(
                                                    gline.StartPosition, gline.EndPosition);

                                                gline.Bounds = new Rect(gline.StartPosition, gline.EndPosition);
                                            }
                                        }
                                    }
                                }

                                // A resize entry is recorded only when width or height actually
                                // changed. A handle drag that left the size unchanged adds no
                                // resize step. newBounds was computed before the recentering
                                // shift, so only the size is compared.
                                if ((newBounds.Width != transDrawObj.Bounds.Width) ||
                                    (newBounds.Height != transDrawObj.Bounds.Height))
                                {
                                    editHistory.Add(new ResizeDrawingObjectEditHistoryEntry(
                                        transDrawObj, newBounds, transDrawObj.Bounds));
                                }
                            }

                            // Group resizing scales the children, so their bounds, tips and
                            // per-child angle changes are recorded into the same history group.
                            if (transDrawObj.Type == DrawingObjectType.Group)
                            {
                                DrawingObjectGroupViewModel transGroupObj = (DrawingObjectGroupViewModel)transDrawObj;
                                bool hasAngleEdit = false;

                                foreach (DrawingObjectViewModel child in transGroupObj.DrawingObjects)
                                {

                                    if (child.InitialBounds != null)
                                    {
                                        if (child.InitialBounds.Value != child.Bounds)
                                        {
                                            string propName = PropertySupport.ExtractPropertyName(() => child.Bounds);
                                            editHistory.Add(new ModifyPropertyEditHistoryEntry(child, propName,
                                                child.InitialBounds.Value, child.Bounds));
                                        }
                                    }

                                    LineDrawingObjectViewModel childLineObj = child as LineDrawingObjectViewModel;
                                    if (childLineObj != null)
                                    {
                                        if (childLineObj.InitialStartPosition != null)
                                        {
                                            if (childLineObj.InitialStartPosition.Value != childLineObj.StartPosition)
                                            {
                                                string propName = PropertySupport.ExtractPropertyName(() => childLineObj.StartPosition);
                                                editHistory.Add(new ModifyPropertyEditHistoryEntry(child, propName,
                                                    childLineObj.InitialStartPosition.Value, childLineObj.StartPosition));
                                            }
                                        }

                                        if (childLineObj.InitialEndPosition != null)
                                        {
                                            if (childLineObj.InitialEndPosition.Value != childLineObj.EndPosition)
                                            {
                                                string propName = PropertySupport.ExtractPropertyName(() => childLineObj.EndPosition);
                                                editHistory.Add(new ModifyPropertyEditHistoryEntry(child, propName,
                                                    childLineObj.InitialEndPosition.Value, childLineObj.EndPosition));
                                            }
                                        }
                                    }

                                    {
                                        // Detects any change in the child's nullable angle,
                                        // including a change between null and a value, and records
                                        // the old and new values.
                                        if ((child.RotationAngle2 != child.InitialRotationAngle2) ||
                                            (child.RotationAngle2 == null) != (child.InitialRotationAngle2 == null))
                                        {
                                            string propName = PropertySupport.ExtractPropertyName(() => child.RotationAngle2);
                                            editHistory.Add(new ModifyPropertyEditHistoryEntry(child, propName,
                                                child.InitialRotationAngle2, child.RotationAngle2));
                                        }
                                    }

                                    // Any child with a second rotation angle marks the group for
                                    // regrouping, whether or not that angle changed during this
                                    // drag.
                                    if (child.RotationAngle2 != null)
                                    {
                                        hasAngleEdit = true;
                                    }
                                }

                                // 回転した場合には全体の Bounds が変わるので、再グルーピングを行う
                                if (hasAngleEdit)
                                {
                                    // The group's on-screen bounds are captured before regrouping
                                    // so they can be restored if regrouping moves a rotated group.
                                    RectangleF formerBounds;
                                    using (GraphicsPath path = transGroupObj.GetGraphicsPath())
                                    {
                                        formerBounds = path.GetBounds();
                                    }

                                    // Regrouping recomputes the group's bounds from its rotated
                                    // children. It receives the history group so its changes can
                                    // be recorded with the resize.
                                    _drawPage.RegroupDrawingObject(transGroupObj, transGroupObj.IsSelected, editHistory);

                                    // さらに回転角度が 0 でない場合は、全体の Bounds がずれてしまった分を補正する
                                    if (transGroupObj.RotationAngle != 0)
                                    {
                                        RectangleF laterBounds;
                                        using (GraphicsPath path = transGroupObj.GetGraphicsPath())
                                        {
                                            laterBounds = path.GetBounds();
                                        }
                                        float adjustX = formerBounds.X - laterBounds.X;
                                        float adjustY = formerBounds.Y - laterBounds.Y;

                                        transGroupObj.Bounds = new Rect(
                                            transGroupObj.Bounds.X + adjustX,
                                            transGroupObj.Bounds.Y + adjustY,
                                            transGroupObj.Bounds.Width,
                                            transGroupObj.Bounds.Height);

                                        {
                                            foreach (DrawingObjectViewModel gobj in transGroupObj.DrawingObjects)
                                            {
                                                gobj.Bounds = new Rect(
                                                    gobj.Bounds.X + adjustX,
                                                    gobj.Bounds.Y + adjustY,
                                                    gobj.Bounds.Width,
                                                    gobj.Bounds.Height);

                                                LineDrawingObjectViewModel gline = gobj as LineDrawingObjectViewModel;
                                                if (gline != null)
                                                {
                                                    gline.StartPosition = new Point(
                                                        gline.StartPosition.X + adjustX,
                                                        gline.StartPosition.Y + adjustY);
                                                    gline.EndPosition = new Point(
                                                        gline.EndPosition.X + adjustX,
                                                        gline.EndPosition.Y + adjustY);

                                                    gline.EndPosition = LineDrawingObjectViewModel.GetRevisedEndPosition(
                                                        gline.StartPosition, gline.EndPosition);

                                                    gline.Bounds = new Rect(gline.StartPosition, gline.EndPosition);
                                                }
                                            }
                                        }
                                    }
                                }

                                // 実際に表示されているサイズと Bounds を見比べて、
                                // 全体の Bounds が表示領域に入るように座標をずらす
                                { 
                                    // If the group ended up completely outside the target display,
                                    // it is pushed back so that its nearest edge lines up with the
                                    // display edge. A group that still overlaps the display is
                                    // left where it is.
                                    Rectangle displayRect = ApplicationModel.TargetDisplay.Bounds;
                                    if(!transGroupObj.Bounds.IntersectsWith(displayRect.ToRect()))
                                    {
                                        double adjustX = 0;
                                        double adjustY = 0;

                                        if (transGroupObj.Bounds.Right < displayRect.Left) 
                                        {
                                            adjustX = displayRect.Left - transGroupObj.Bounds.Left;
                                        }
                                        else if (transGroupObj.Bounds.Left > displayRect.Right) 
                                        {
                                            // For example, with a display spanning X 0 to 1920 and
                                            // a group spanning 2000 to 2200, adjustX is 1920 -
                                            // 2200 = -280. The group then spans 1720 to 1920, just
                                            // inside the right edge.
                                            adjustX = displayRect.Right - transGroupObj.Bounds.Right;
                                        }

                                        if (transGroupObj.Bounds.Bottom < displayRect.Top) 
                                        {
                                            adjustY = displayRect.Top - transGroupObj.Bounds.Top;
                                        }
                                        else if (transGroupObj.Bounds.Top > displayRect.Bottom)
                                        {
                                            adjustY = displayRect.Bottom - transGroupObj.Bounds.Bottom;
                                        }

                                        // The same offset moves the group and each child, and line
                                        // tips are shifted and revised so the children follow the
                                        // group.
                                        transGroupObj.Bounds = new Rect(
                                            transGroupObj.Bounds.X + adjustX,
                                            transGroupObj.Bounds.Y + adjustY,
                                            transGroupObj.Bounds.Width,
                                            transGroupObj.Bounds.Height);

                                        {
                                            foreach (DrawingObjectViewModel gobj in transGroupObj.DrawingObjects)
                                            {
                                                gobj.Bounds = new Rect(
                                                    gobj.Bounds.X + adjustX,
                                                    gobj.Bounds.Y + adjustY,
                                                    gobj.Bounds.Width,
                                                    gobj.Bounds.Height);

                                                LineDrawingObjectViewModel gline = gobj as LineDrawingObjectViewModel;
                                                if (gline != null)
                                                {
                                                    gline.StartPosition = new Point(
                                                        gline.StartPosition.X + adjustX,
                                                        gline.StartPosition.Y + adjustY);
                                                    gline.EndPosition = new Point(
                                                        gline.EndPosition.X + adjustX,
                                                        gline.EndPosition.Y + adjustY);

                                                    gline.EndPosition = LineDrawingObjectViewModel.GetRevisedEndPosition(
                                                        gline.StartPosition, gline.EndPosition);

                                                    gline.Bounds = new Rect(gline.StartPosition, gline.EndPosition);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Each object's resize group is added to the history even when it
                            // holds no entries.
                            drawPage.AddEditHistory(editHistory);
                        }

                        // 差分情報を消去する

                        ClearObjectDifference(transDrawObj);
                    }
                }

                // Signals the drawing thread once after the whole transform pass so the final
                // state is rendered.
                _drawEvent.Set();
            }

            // Called with false for both the tap and the drag path before the selection state is
            // torn down.
            DrawReversibleRectangle(selectInfo, false);

            MainWindowViewModel vm = _mainWindow.DataContext as MainWindowViewModel;
            DrawingPageViewModel dpm = vm.CurrentBoard.CurrentPage;
            // Any finished selection, tap or drag, marks the current page for auto-save and
            // thumbnail refresh, even if nothing changed.
            dpm.IsDirtyForProjectAutoSave = true;
            dpm.IsDirtyForPageThumbnail = true;
            // The tick count is cast to int, so after the millisecond counter passes the int range
            // the stored time becomes negative.
            dpm.LastUpdateTime = (int) PInvokeUtil.GetTickCount();
            // The single-argument overload ends the pen's transforming state and removes its
            // selection info. This runs last because the code above still reads that info.
            EndSelection(penInfo);

            return true;
        }

        /// <summary>
        /// Resets the per-drag state of a transformed object once its edits are recorded. The next
        /// drag then starts from zero differences with no captured initial values.
        /// </summary>
        private void ClearObjectDifference(DrawingObjectViewModel transObj)
        {
            transObj.PositionDifference = null;
            transObj.SizeDifference = null;
            transObj.RotationAngleDifference = 0;

            // Only a line object of Shape type has its bounds rebuilt from its tips, and only a
            // Group has its children's captured values cleared. Other types only have their
            // differences reset.
            if (transObj.Type == DrawingObjectType.Shape)
            {
                LineDrawingObjectViewModel transLineObj = transObj as LineDrawingObjectViewModel;
                if (transLineObj != null)
                {
                    // A Rect built from two points spans both tips in either order. For example,
                    // tips (50, 10) and (20, 40) give a Rect at (20, 10) that is 30 wide and 30
                    // high.
                    transLineObj.Bounds = new Rect(transLineObj.StartPosition, transLineObj.EndPosition);
                    transLineObj.InitialStartPosition = null;
                    transLineObj.InitialEndPosition = null;
                }
            }
            else if (transObj.Type == DrawingObjectType.Group)
            {
                // The cast is direct because the Group type implies a group view model. Each
                // child's captured bounds and second angle are reset, and line children get
                // tip-based bounds again.
                DrawingObjectGroupViewModel transGroupObj = (DrawingObjectGroupViewModel)transObj;
                foreach (DrawingObjectViewModel child in transGroupObj.DrawingObjects)
                {

                    child.InitialBounds = null;
                    child.InitialRotationAngle2 = null;

                    LineDrawingObjectViewModel childLineObj = child as LineDrawingObjectViewModel;
                    if (childLineObj != null)
                    {
                        childLineObj.Bounds = new Rect(childLineObj.StartPosition, childLineObj.EndPosition);
                        childLineObj.InitialStartPosition = null;
                        childLineObj.InitialEndPosition = null;
                    }

                }
            }
        }


        /// <summary>
        /// Clears the pen's selection bookkeeping without touching history or selection flags. When
        /// the pen has selection info, its transform objects stop being marked as transforming.
        /// </summary>
        private void EndSelection(PenInfo penInfo)
        {
            SelectionInfo selectInfo;
            if (_selectInfoDict.TryGetValue(penInfo.Id, out selectInfo))
            {
                foreach (DrawingObjectViewModel drawObj in selectInfo.TransformDrawingObjects)
                {
                    drawObj.IsTransforming = false;
                }
            }

            // The entry is removed even when the lookup found nothing, and IsSelecting is cleared
            // unconditionally, so the method can run for a pen with no selection.
            _selectInfoDict.Remove(penInfo.Id);
            penInfo.IsSelecting = false;
        }
    }
}
