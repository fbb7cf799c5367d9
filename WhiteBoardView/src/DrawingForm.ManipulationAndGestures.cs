/*
 * Turns touch manipulation and gesture events into canvas zooming, canvas scrolling, page turns,
 * and selection, moving, resizing or rotation of drawing objects on the drawing form.
 * ManipulationControl.OnManipulateDelta works as a state machine on CurrentManipulationType. While
 * the type is None it cancels drawing, sets up a gesture pen and starts a selection, then moves to
 * ObjectSelection. From ObjectSelection it picks a concrete manipulation once the cumulative
 * translation, rotation or scale passes a threshold, and later deltas go to the matching Do
 * method. GestureControl does the same for pan, zoom and rotate gesture events, keeping the Begin
 * arguments and a pen until End; GroupInfo holds a pen's selected objects and their bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Service.Office;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model;
using WhiteBoard.View;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WhiteBoard.Properties;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.Diagnostics.Contracts;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace WhiteBoard.View
{
    internal partial class DrawingForm
    {
        public partial class ManipulationControl
        {
            #region Nested types

            /// <summary>
            /// Manipulation states that OnManipulateDelta moves through. None means nothing has
            /// been decided yet. ObjectSelection is the waiting phase after the touch-down
            /// selection, until a threshold picks one of the other states.
            /// </summary>
            public enum ManipulationType
            {
                None = 0,

                CanvasZooming,
                CanvasScrolling,
                PageTransition,

                ObjectSelection,
                ObjectTranslation,
                ObjectResizing,
                ObjectRotation,
            }

            #endregion

            #region Instance method

            /// <summary>
            /// Handles each manipulation delta in three phases: start the manipulation while the
            /// state is None, classify it while the state is ObjectSelection, and apply it for
            /// every other state. Events that carry no real change, or that fall inside the
            /// palm-eraser invalid region, are dropped before any phase runs.
            /// </summary>
            private void OnManipulateDelta(ManipulateEventArgs e)
            {
                // An event is useful only if its expansion, rotation or scale differs from the
                // neutral value (0 for deltas and angles, 1 for scale factors).
                bool isAvailableCondition = false;
                if (e.ExpansionDelta != 0 || e.CumulativeExpansion != 0 || e.RotationDelta != 0 || e.CumulativeRotation != 0 || e.ScaleDelta != 1 || e.CumulativeScale != 1)
                {
                    isAvailableCondition = true;
                }

                
                // Positions are compared in hundredths of a unit after int truncation, so tiny
                // jitter is ignored. For example, 10.004 and 10.009 both become 1000.
                Point prevPos = new Point((int)(_prevLocation.X * 100), (int)(_prevLocation.Y * 100));
                Point currentPos = new Point((int)(e.Location.X * 100), (int)(e.Location.Y * 100));
                // The previous location is updated before the early returns below, so discarded
                // events still move the comparison point forward.
                _prevLocation = e.Location;

                // A change of location with zero translation delta also counts as a useful event.
                if (prevPos != currentPos && (e.TranslationDelta.X == 0 && e.TranslationDelta.Y == 0))
                {
                    isAvailableCondition = true;
                }
                if (isAvailableCondition == false)
                {
                    return;
                }

                // Touches that start in the region the palm eraser marks as invalid are ignored
                // entirely.
                if (true == _drawForm.ContainPalmEraserInvalidRegion(e.Location.ToDrawingPoint()))
                {
                    return;
                }

                if (ManipulationType.None == CurrentManipulationType)
                {
                    // A manipulation can only begin within ManipulationCheckTimeout of _startTime.
                    // Later events with no state decided are dropped.
                    if (e.Timestamp - _startTime > Settings.Default.ManipulationCheckTimeout)
                    {
                        return;
                    }
                    _drawForm.CursorDrawingForm.EraseCursor();

                    // The undo count is taken before CancelDrawing so that the check below can
                    // tell whether cancelling the in-progress strokes added undoable entries.
                    int prevUndoCount = _drawForm.DrawingPage.UndoableCount;
                    CancelDrawing();
                    // The touch selection pen is flagged as a gesture pen that hit-tests against
                    // object bounds, using the gesture-specific selection margin.
                    _penInfo = GetPenInfo();
           
                    _penInfo.IsGesture = true;
                    _penInfo.IsObjectBoundsHitTest = true;
                    _penInfo.ObjectSelectionMargin = Settings.Default.ObjectSelectionGestureMargin;

                    // The current selection is captured only when the list is still empty, so a
                    // list collected earlier in this touch is kept.
                    if (_selectedObjs.Count == 0)
                        _selectedObjs.AddRange(_drawForm.GetSelectedObjects());

                    // A scroll still running on a Scroll-tool pen is ended before selection
                    // starts.
                    if (_penInfo.Tool == DrawingTool.Scroll)
                    {
                        _drawForm.EndScrolling(_penInfo, Point.Empty, 0, ViewportLocation);
                    }

                    var vm = (MainWindowViewModel)_drawForm._mainWindow.DataContext;
                    vm.AutoGroupingObjectDecide(_penInfo.Id);

                    // Any running selection is ended, forced to complete and the touch selection
                    // cleared. Both target fields are then reset so this phase starts from a clean
                    // state.
                    _drawForm.EndSelection(_penInfo, null, 0);
                    _drawForm.ForceCompleteSelection();
                    _drawForm.UnselectTouchSelection();
                    _manipulateTargetObject = null;
                    _orgTouchDownDrawingObject = null;

                    // When gestures are enabled and IsNeedUndo is set, the entries added by
                    // CancelDrawing are undone if the undo count changed.
                    if (SettingModel.UserProperties.Gesture.IsEnabled && IsNeedUndo && _drawForm.DrawingPage.UndoableCount != prevUndoCount)
                    {
                        _drawForm.DrawingPage.Undo(false);
                    }

                    // The selection starts at the touch-down point _startPos, not at the current
                    // location, so the object under the first finger becomes the candidate.
                    if (_drawForm.StartSelection(_penInfo, _startPos.ToDrawingPoint(), e.Timestamp, null))
                    {
                        SelectionInfo si = _drawForm.GetSelectionInfo(_penInfo.Id);
                        if (si != null && si.TouchDownDrawingObject != null && _selectedObjs.Count > 0)
                        {
                            // The object hit at touch-down is not among the previously selected
                            // objects. If the start point lies inside the bounds of the first
                            // selected object, the touch is redirected to that object. Otherwise
                            // the hit object itself becomes the target.
                            if (_selectedObjs.IndexOf(si.TouchDownDrawingObject) < 0)
                            {
                                if (_selectedObjs[0].HitTestBounds(_startPos.ToWindowsPoint(), _drawForm.Viewport.Location.ToWindowsPoint(), _drawForm._drawScale, null))
                                {
                                    // The redirect happens for every tool except the Select tool
                                    // on an image. The originally hit object is kept in
                                    // _orgTouchDownDrawingObject and deselected.
                                    if (_penInfo.Tool != DrawingTool.Select || _selectedObjs[0].Type != DrawingObjectType.Image)
                                    {
                                        _orgTouchDownDrawingObject = si.TouchDownDrawingObject;
                                        _orgTouchDownDrawingObject.IsSelected = false;
                                        si.TouchDownDrawingObject = _selectedObjs[0];
                                    }
                                    if (_penInfo.Tool == DrawingTool.Select)
                                    {
                                        // With the Select tool, the redirect happens only when the
                                        // precise hit test (with the selection margin) misses the
                                        // touched object.
                                        if(false == si.TouchDownDrawingObject.HitTest(_startPos.ToWindowsPoint(), _drawForm.Viewport.Location.ToWindowsPoint(), _drawForm._drawScale, si.ObjectSelectionMargin, null))
                                        {
                                            _orgTouchDownDrawingObject = si.TouchDownDrawingObject;
                                            _orgTouchDownDrawingObject.IsSelected = false;
                                            si.TouchDownDrawingObject = _selectedObjs[0];
                                        }
                                    }
                                    _manipulateTargetObject = si.TouchDownDrawingObject;
                                }
                                else  if(si.TouchDownDrawingObject.HitTest(_startPos.ToWindowsPoint(), _drawForm.Viewport.Location.ToWindowsPoint(), _drawForm._drawScale, si.ObjectSelectionMargin, null))
                                {
                                    // The touch landed on a different object than the earlier
                                    // selection. A first selected object owned by a touch pen is
                                    // deselected so only the new target stays selected.
                                    if (_selectedObjs[0].OwnerId != null)
                                    {
                                        if (_selectedObjs[0].OwnerId.Value.IsTouch == true)
                                        {
                                            _selectedObjs[0].IsSelected = false;
                                        }
                                    }
                                    _manipulateTargetObject = si.TouchDownDrawingObject;
                                }
                            }
                            else
                            {
                                // The touched object is already part of the selection, so it is
                                // the target as it is.
                                _manipulateTargetObject = si.TouchDownDrawingObject;
                            }
                        }
                        // If nothing became the target, the selection is ended and everything
                        // selected by this pen is cleared. The state still moves to
                        // ObjectSelection.
                        if (_manipulateTargetObject == null)
                        {
                            _drawForm.EndSelection(_penInfo, _startPos.ToDrawingPoint(), 0);
                            _drawForm.UnselectAll(_penInfo.Id);
                        }
                        CurrentManipulationType = ManipulationType.ObjectSelection;
                    }
                }
                else if (ManipulationType.ObjectSelection == CurrentManipulationType)
                {
                    

                    // Classification phase. Translation is tested first, then rotation, then
                    // scale, so a drag wins over a pinch or twist reported in the same event.
                    SelectionInfo si = _drawForm.GetSelectionInfo(_penInfo.Id);
                    if (_manipulateTargetObject != null)
                    {
                        // The target is marked selected again on every delta while the
                        // manipulation is being classified.
                        _manipulateTargetObject.IsSelected = true;
                    }
                    // The threshold scales with screen width through _translationFactor. For
                    // example, a threshold of 10 on a 3840-wide display (factor 2) becomes 20.
                    float adjustedThreshold = _translationThreshold * _translationFactor;

                    if (Math.Abs(e.CumulativeTranslation.X) > adjustedThreshold || Math.Abs(e.CumulativeTranslation.Y) > adjustedThreshold)
                    {
                        if (IsPanManipulationEnabled)
                        {
                            // Moving the touched target object becomes object translation.
                            // Otherwise, a zoomed-in canvas scrolls. At scale 1 or less, only a
                            // horizontal move past the threshold starts a page transition, and a
                            // vertical-only move leaves the state unchanged.
                            if (si != null && si.TouchDownDrawingObject == _manipulateTargetObject)
                            {
                                CurrentManipulationType = ManipulationType.ObjectTranslation;
                            }
                            else
                            {
                                if (_drawForm.DrawingScale > 1.0)
                                {
                                    _drawForm.StartScrolling(_penInfo, e.Location.ToDrawingPoint(), e.Timestamp);
                                    CurrentManipulationType = ManipulationType.CanvasScrolling;
                                }
                                else if (Math.Abs(e.CumulativeTranslation.X) > adjustedThreshold)
                                {
                                    CurrentManipulationType = ManipulationType.PageTransition;
                                }
                            }
                        }
                    }
                    else if (Math.Abs(e.CumulativeRotation / Math.PI * 180) > _rotationThreshold)
                    {
                        
                        // Rotation is converted from radians to degrees before the threshold test;
                        // 0.5 rad is about 28.6 degrees. Rotation starts only on the touched
                        // target and only when its DisableRotate flag is clear.
                        if (IsRotateManipulationEnabled && si != null && si.TouchDownDrawingObject == _manipulateTargetObject && 0 == (si.TouchDownDrawingObject.State & DrawingObjectState.DisableRotate))
                        {
                            si.TouchDownSelectionHandle = new SelectionHandleInfo(SelectionHandleType.GestureRotate);
                            CurrentManipulationType = ManipulationType.ObjectRotation;
                        }
                    }
                    else if (e.CumulativeScale < 1 && e.CumulativeScale < _scaleDownThreshold || e.CumulativeScale > 1 && e.CumulativeScale > _scaleUpThreshold)
                    {
                        // Scale triggers when the cumulative scale drops below the scale-down
                        // threshold or rises above the scale-up threshold. It resizes the touched
                        // target, or zooms the canvas when the target is something else or there
                        // is none.
                        if (IsZoomManipulationEnabled)
                        {
                            if (si != null && si.TouchDownDrawingObject == _manipulateTargetObject)
                            {
                                if (0 == (si.TouchDownDrawingObject.State & DrawingObjectState.DisableResize))
                                {
                                    // The object's current scale relative to its original bounds
                                    // is stored so that the pinch multiplies onto it. For example,
                                    // bounds width 200 over original width 100 gives 2.0, and a
                                    // pinch of 1.5 then sets ManipulationScaleX to 3.0.
                                    _objZoomInitScale.Width = (float)(si.TouchDownDrawingObject.Bounds.Width / si.TouchDownDrawingObject.OriginalBounds.Width);
                                    _objZoomInitScale.Height = (float)(si.TouchDownDrawingObject.Bounds.Height / si.TouchDownDrawingObject.OriginalBounds.Height);
                                    si.TouchDownSelectionHandle = new SelectionHandleInfo(SelectionHandleType.GestureResize);
                                    CurrentManipulationType = ManipulationType.ObjectResizing;
                                }
                            }
                            else
                            {
                                // The canvas scale and pinch location at zoom start are kept as
                                // the base for DoCanvasZooming.
                                _startCanvasScale = _drawForm._drawScale;
                                _canvasZoomLocation = e.Location;
                                CurrentManipulationType = ManipulationType.CanvasZooming;
                                // On Windows 7 the window is re-registered for touch with flag
                                // value 0 while zooming. EndCanvasZooming registers it again with
                                // 1.
                                if(OperatingSystemExtensions.IsWindows7(Environment.OSVersion))
                                {
                                    PInvokeUtil.UnregisterTouchWindow(_drawForm.Handle);
                                    PInvokeUtil.RegisterTouchWindow(_drawForm.Handle, 0);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Apply phase: each further delta is routed by the state chosen above.
                    switch (CurrentManipulationType)
                    {
                        case ManipulationType.CanvasZooming:
                            DoCanvasZooming(e);
                            break;
                        case ManipulationType.CanvasScrolling:
                            DoCanvasScrolling(e);
                            break;
                        case ManipulationType.PageTransition:
                            DoPageTransition(e);
                            break;
                        case ManipulationType.ObjectTranslation:
                            _drawForm.DoSelection(_penInfo, e.Location.ToDrawingPoint(), e.Timestamp);
                            break;
                        case ManipulationType.ObjectResizing:
                            {
                                SelectionInfo si = _drawForm.GetSelectionInfo(_penInfo.Id);
                                if (si != null)
                                {
                                    // The cumulative pinch scale is applied to both axes on top of
                                    // the initial object scale, so the aspect ratio is kept.
                                    float scale = (float)e.CumulativeScale;
                                    si.TouchDownDrawingObject.ManipulationScaleX = _objZoomInitScale.Width * scale;
                                    si.TouchDownDrawingObject.ManipulationScaleY = _objZoomInitScale.Height * scale;
                                    
                                    _drawForm.DoSelection(_penInfo, e.Location.ToDrawingPoint(), e.Timestamp);
                                }
                                break;
                            }
                        case ManipulationType.ObjectRotation:
                            {
                                SelectionInfo si = _drawForm.GetSelectionInfo(_penInfo.Id);
                                if (si != null)
                                {
                                    // The cumulative rotation in degrees is set as the absolute
                                    // angle on each event, not added to the previous one.
                                    float angle = (float)(e.CumulativeRotation / Math.PI * 180);
                                    si.TouchDownDrawingObject.ManipulationRotationAngle = angle;
                                    _drawForm.DoSelection(_penInfo, e.Location.ToDrawingPoint(), e.Timestamp);
                                }
                                break;
                            }
                    }
                }
            }

            #region Canvas scaling method

            /// <summary>
            /// Undoes the Windows 7 touch registration change made when canvas zooming started. It
            /// does nothing on other systems.
            /// </summary>
            private void EndCanvasZooming(ManipulateEventArgs e)
            {
                if (OperatingSystemExtensions.IsWindows7(Environment.OSVersion))
                {
                    PInvokeUtil.UnregisterTouchWindow(_drawForm.Handle);
                    PInvokeUtil.RegisterTouchWindow(_drawForm.Handle, 1);
                }
            }

            /// <summary>
            /// Computes the new canvas scale as the start scale times the cumulative pinch,
            /// truncated to two decimals and clamped to 1.0–3.0. For example, 1.5 × 1.337 = 2.0055,
            /// which becomes 2.00. The viewport is shifted so the pinch location stays fixed on
            /// screen.
            /// </summary>
            private void DoCanvasZooming(ManipulateEventArgs e)
            {
                MainWindowViewModel vm = (MainWindowViewModel)_drawForm._mainWindow.DataContext;

                float dScale = (float)e.CumulativeScale;
                float scale = _startCanvasScale * dScale;
                scale = ((int)(scale * 100)) / 100.0f;
                scale = Math.Min(Math.Max(1.0f, scale), 3.0f);

                int prevScale = (int)(_prevCanvasScale * 100);
                int currentScale = (int)(scale * 100);
                // No zoom is sent when the scale is unchanged at two-decimal precision, which
                // avoids redundant redraws.
                if (prevScale == currentScale)
                {
                    return;
                }

                Point loc = Point.Empty;
                Point prevLoc = Point.Empty;

                // A previous scale of 0 (no zoom applied yet) is treated as 1, so the previous
                // shift becomes 0.
                double prevScaleFactor = _prevCanvasScale == 0 ? 1 : _prevCanvasScale;
                prevLoc.X = (int)(e.Location.X * prevScaleFactor - e.Location.X);
                prevLoc.Y = (int)(e.Location.Y * prevScaleFactor - e.Location.Y);

                // Removing the shift caused by the previous scale at the pinch point gives the
                // offset at scale 1.
                int prevOffsetX = _drawForm.Viewport.X - prevLoc.X;
                int prevOffsetY = _drawForm.Viewport.Y - prevLoc.Y;

                // The shift for the new scale is added back. For example, with location X 400,
                // previous scale 1.5 and viewport X 200, the base offset is 200 − (600 − 400) = 0.
                // At scale 2.0, loc.X becomes 800 − 400 + 0 = 400.
                loc.X = (int)(e.Location.X * scale - e.Location.X) + prevOffsetX;
                loc.Y = (int)(e.Location.Y * scale - e.Location.Y) + prevOffsetY;

                double truncatedScaleFactor = ((int)(scale * 100)) / 100.0;
                vm.Zoom(_penInfo.Id, loc, truncatedScaleFactor);
                _prevCanvasScale = scale;
            }

            #endregion

            #region Canvas scrolling method

            /// <summary>
            /// Ends the scroll. If the viewport had reached a display edge, the horizontal distance
            /// moved since reaching it decides whether the page turns. The edge point is then
            /// cleared.
            /// </summary>
            private void EndCanvasScrolling(ManipulateEventArgs e)
            {
                _drawForm.EndScrolling(_penInfo, e.Location.ToDrawingPoint(), e.Timestamp, null);
                if (_scrollEdgePos.HasValue)
                {
                    TransitionPage(e.Location.X - _scrollEdgePos.Value.X);
                    _scrollEdgePos = null;
                }
            }

            /// <summary>
            /// Scrolls the canvas, then checks whether the viewport touches the display's left edge
            /// or its right edge scaled by the draw scale.
            /// </summary>
            private void DoCanvasScrolling(ManipulateEventArgs e)
            {
                _drawForm.DoScrolling(_penInfo, e.Location.ToDrawingPoint(), e.Timestamp);

                Rectangle displayBounds = ApplicationModel.TargetDisplay.Bounds;
                MainWindowViewModel vm = _drawForm._mainWindow.DataContext as MainWindowViewModel;
                if (_drawForm.Viewport.Left == displayBounds.Left || _drawForm.Viewport.Right == (int)(displayBounds.Right * _drawForm._drawScale))
                {
                    // The first event at an edge records where the finger was. Later events show
                    // the page-turn indicator for the distance moved past that point.
                    if (_scrollEdgePos.HasValue == false)
                    {
                        _scrollEdgePos = e.Location;
                    }
                    else
                    {
                        UpdatePageTransitionIndicator(e.Location.X - _scrollEdgePos.Value.X);
                    }
                }
                else
                {
                    // Leaving the edge forgets the edge point and hides the page number and both
                    // arrows.
                    _scrollEdgePos = null;

                    vm.IsShowPageNumber = false;
                    vm.IsShowNextPageTransitionArrow = false;
                    vm.IsShowPrevPageTransitionArrow = false;
                }
            }

            #endregion

            #region Page Transition method

            /// <summary>
            /// While a page transition is in progress, the indicator follows the cumulative
            /// horizontal translation.
            /// </summary>
            private void DoPageTransition(ManipulateEventArgs e)
            {
                UpdatePageTransitionIndicator(e.CumulativeTranslation.X);
            }

            /// <summary>
            /// On release, the cumulative horizontal translation decides whether the page actually
            /// turns.
            /// </summary>
            private void EndPageTransition(ManipulateEventArgs e)
            {
                TransitionPage(e.CumulativeTranslation.X);
            }

            /// <summary>
            /// Shows or hides the page-turn arrows and page number for a horizontal distance dx. It
            /// returns true only when |dx| reaches the width-scaled PageTransitionGestureThreshold.
            /// Positive dx (moving right) targets the previous page and negative dx targets the
            /// next page.
            /// </summary>
            private bool UpdatePageTransitionIndicator(float dx)
            {
                MainWindowViewModel vm = _drawForm._mainWindow.DataContext as MainWindowViewModel;
                float pageTransitionThreshold = Settings.Default.PageTransitionGestureThreshold * _translationFactor;
                if (Math.Abs(dx) >= pageTransitionThreshold)
                {
                    vm.IsShowPageNumber = false;

                    if (dx >= 0)
                    {
                        vm.IsShowNextPageTransitionArrow = false;

                        // The previous arrow appears only when a page before the current one
                        // exists. It never appears on a PowerPoint board.
                        if (vm.CurrentBoard.CurrentPageIndex > 0 && vm.CurrentBoardType != DrawingBoardType.PowerPoint)
                        {
                            vm.IsShowPageNumber = true;
                            vm.IsShowPrevPageTransitionArrow = true;
                        }
                    }
                    else
                    {
                        vm.IsShowPrevPageTransitionArrow = false;

                        // The page limit is the MaxPageCount setting, or the board's own count for
                        // PowerPoint. Because of the board-type test below, PowerPoint boards
                        // never show the next arrow or page number.
                        int pageMax = Settings.Default.MaxPageCount;
                        if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
                        {
                            pageMax = vm.CurrentBoard.MaxPageCount;
                        }
                        if (vm.CurrentBoard.CurrentPageIndex + 1 < pageMax && vm.CurrentBoardType != DrawingBoardType.PowerPoint)
                        {
                            vm.IsShowPageNumber = true;
                            vm.IsShowNextPageTransitionArrow = true;
                        }
                    }

                    return true;
                }
                else
                {
                    vm.IsShowPageNumber = false;
                    vm.IsShowNextPageTransitionArrow = false;
                    vm.IsShowPrevPageTransitionArrow = false;

                    return false;
                }
            }

            /// <summary>
            /// Hides both arrows, then turns the page when |dx| reaches the width-scaled threshold.
            /// For example, with a threshold of 100 and factor 1, dx = −150 moves to the next page
            /// and dx = 80 does nothing. Returns true only when a page command was executed.
            /// </summary>
            private bool TransitionPage(float dx)
            {
                MainWindowViewModel vm = _drawForm._mainWindow.DataContext as MainWindowViewModel;
                vm.IsShowNextPageTransitionArrow = false;
                vm.IsShowPrevPageTransitionArrow = false;

                DrawingBoardViewModel board = vm.CurrentBoard;
                float pageTransitionThreshold = Settings.Default.PageTransitionGestureThreshold * _translationFactor;
                if (Math.Abs(dx) >= pageTransitionThreshold)
                {
                    if (dx >= 0)
                    {
                        //　PowerPointボードで 1 ページ目にいるときは無視
                        if (board.Type == DrawingBoardType.PowerPoint && board.CurrentPageIndex == 0)
                        {
                            return false;
                        }
                        vm.PageBackCommand.Execute(new CommandParameterCollection());
                    }
                    else
                    {
                        //　PowerPointボードで最大ページにいるときは無視
                        if (board.Type == DrawingBoardType.PowerPoint && board.CurrentPageIndex == board.MaxPageCount - 1)
                        {
                            return false;
                        }
                        vm.PageNextCommand.Execute(new CommandParameterCollection { PenID.Empty,DrawingMenuPosition.None, true });
                    }
                    return true;
                }

                return false;
            }

            #endregion

            #region Helper method

            /// <summary>
            /// Fetches the touch selection pen from the view model's pen collection by its fixed
            /// touch selection ID.
            /// </summary>
            private PenInfo GetPenInfo()
            {
                MainWindowViewModel vm = _drawForm._mainWindow.DataContext as MainWindowViewModel;
                return vm.Pens.GetPen(PenInfo.GetTouchSelectionPenID());
            }

            /// <summary>
            /// Force-completes every drawing object still in progress, then clears the completed
            /// list, so a touch that turns into a gesture leaves no partial stroke.
            /// </summary>
            private void CancelDrawing()
            {
                _drawForm.ForceCompleteDrawingObjects(null, true);
                _drawForm.ClearCompletedDrawingObjects();
            }

            /// <summary>
            /// Sets the factor that scales distance thresholds to screen width, relative to 1920. A
            /// width of 2560 gives about 1.333. Zero or a negative width falls back to the target
            /// display's width.
            /// </summary>
            public void UpdateTranslationFactor(int screenWidth = 0)
            {
                if (screenWidth <= 0)
                {
                    screenWidth = ApplicationModel.TargetDisplay.Bounds.Width;
                }
                _translationFactor = (float)screenWidth / 1920;
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Handles pan, zoom and rotate gesture events. Each gesture's state is kept in
        /// CurrentGestureType and the fields below, from its Begin event to its End event.
        /// </summary>
        public class GestureControl
        {
            private readonly DrawingForm _drawForm;
            /// <summary>
            /// Begin event of the current pan, kept for the horizontal distance used in
            /// EndPanGesture. It is null outside a pan.
            /// </summary>
            private PanGestureEventArgs _beginPanEventArgs;
            private ZoomGestureEventArgs _beginZoomEventArgs;
            private RotateGestureEventArgs _beginRotateEventArgs;
            private PenInfo _penInfo;
            /// <summary>
            /// Pinch factor of the previous zoom event. NaN means no baseline yet, so the next
            /// event only records one.
            /// </summary>
            private double _prevZoomFactor;

            public GestureControl(DrawingForm drawForm)
            {
                _drawForm = drawForm;
            }

            #region Nested types

            public enum GestureType
            {
                None = 0,

                CanvasZooming,
                CanvasScrolling,
                PageTransition,

                ObjectTranslation,
                ObjectResizing,
                ObjectRotation,
            }

            #endregion

            #region Instance property

            public GestureType CurrentGestureType { get; private set; }

            #endregion

            #region Instance method

            /// <summary>
            /// Dispatches on event type, then on progress state. The Begin flag is checked before
            /// End, so an event carrying both counts as a Begin. Events with neither flag are
            /// updates. Other event types are ignored.
            /// </summary>
            public void OnGesture(GestureEventArgs e)
            {
                if (e.EventType == GestureEventType.PanGesture)
                {
                    PanGestureEventArgs panGestureEventArgs = (PanGestureEventArgs)e;

                    if ((e.State & GestureProgressState.Begin) != 0)
                    {
                        BeginPanGesture(panGestureEventArgs);
                    }
                    else if ((e.State & GestureProgressState.End) != 0)
                    {
                        EndPanGesture(panGestureEventArgs);
                    }
                    else
                    {
                        DoPanGesture(panGestureEventArgs);
                    }
                }
                else if (e.EventType == GestureEventType.ZoomGesture)
                {
                    ZoomGestureEventArgs zoomGestureEventArgs = (ZoomGestureEventArgs)e;

                    if ((e.State & GestureProgressState.Begin) != 0)
                    {
                        BeginZoomGesture(zoomGestureEventArgs);
                    }
                    else if ((e.State & GestureProgressState.End) != 0)
                    {
                        EndZoomGesture(zoomGestureEventArgs);
                    }
                    else
                    {
                        DoZoomGesture(zoomGestureEventArgs);
                    }
                }
                else if (e.EventType == GestureEventType.RotateGesture)
                {
                    RotateGestureEventArgs rotateGestureEventArgs = (RotateGestureEventArgs)e;

                    if ((e.State & GestureProgressState.Begin) != 0)
                    {
                        BeginRotateGesture(rotateGestureEventArgs);
                    }
                    else if ((e.State & GestureProgressState.End) != 0)
                    {
                        EndRotateGesture(rotateGestureEventArgs);
                    }
                    else
                    {
                        DoRotateGesture(rotateGestureEventArgs);
                    }
                }
            }

            #region Page Transition method

            /// <summary>
            /// A zoomed-in canvas scrolls with a fresh touch pen set to the Scroll tool. Otherwise
            /// the pan is treated as a page transition.
            /// </summary>
            private void BeginPanGesture(PanGestureEventArgs e)
            {
                _beginPanEventArgs = e;

                if (_drawForm.DrawingScale > 1.0)
                {
                    _penInfo = CreatePenInfo();
                    _penInfo.SetDrawingTool(DrawingTool.Scroll, ShapeType.None);
                    _drawForm.StartScrolling(_penInfo, e.Location, (int)PInvokeUtil.GetTickCount());
                    CurrentGestureType = GestureType.CanvasScrolling;
                }
                else
                {
                    CurrentGestureType = GestureType.PageTransition;
                }
            }

            /// <summary>
            /// Ends scrolling, or turns the page if the pan moved at least 50 units horizontally.
            /// Moving right goes back and moving left goes forward. The state and begin arguments
            /// are reset in every case.
            /// </summary>
            private void EndPanGesture(PanGestureEventArgs e)
            {
                if (CurrentGestureType == GestureType.CanvasScrolling)
                {
                    _drawForm.EndScrolling(_penInfo, e.Location, (int)PInvokeUtil.GetTickCount(), null);
                }
                else if (CurrentGestureType == GestureType.PageTransition)
                {
                    Point location = e.Location;

                    if (Math.Abs(location.X - _beginPanEventArgs.Location.X) >= 50)
                    {
                        MainWindowViewModel vm = (MainWindowViewModel)_drawForm._mainWindow.DataContext;
                        if (location.X > _beginPanEventArgs.Location.X)
                        {
                            vm.PageBackCommand.Execute(new CommandParameterCollection());
                        }
                        else if (location.X < _beginPanEventArgs.Location.X)
                        {
                            vm.PageNextCommand.Execute(new CommandParameterCollection { PenID.Empty,DrawingMenuPosition.None, false });
                        }
                    }
                }

                CurrentGestureType = GestureType.None;
                _beginPanEventArgs = null;
            }

            /// <summary>
            /// Only scrolling pans act on updates; page transitions decide everything at the end.
            /// </summary>
            private void DoPanGesture(PanGestureEventArgs e)
            {
                if (CurrentGestureType == GestureType.CanvasScrolling)
                {
                    _drawForm.DoScrolling(_penInfo, e.Location, (int)PInvokeUtil.GetTickCount());
                }
            }

            #endregion

            #region Canvas zooming method

            /// <summary>
            /// Tries selection at the pinch center with the false flag, then retries with true.
            /// Canvas zooming starts only when no object was hit; otherwise CurrentGestureType
            /// keeps its previous value.
            /// </summary>
            private void BeginZoomGesture(ZoomGestureEventArgs e)
            {
                _beginZoomEventArgs = e;

                _penInfo = CreatePenInfo();
                _penInfo.SetDrawingTool(DrawingTool.Select, ShapeType.None);
                var si = new SelectionInfo(_penInfo.Id);
                if (!_drawForm.StartSelection(si, e.Center, false))
                {
                    _drawForm.StartSelection(si, e.Center, true);
                }
               
                if (si.TouchDownDrawingObject == null)
                {
                    CurrentGestureType = GestureType.CanvasZooming;
                    _prevZoomFactor = Double.NaN;
                }
            }

            /// <summary>
            /// Clears the zoom state and baseline, so the next zoom starts fresh.
            /// </summary>
            private void EndZoomGesture(ZoomGestureEventArgs e)
            {
                CurrentGestureType = GestureType.None;
                _prevZoomFactor = Double.NaN;
            }

            /// <summary>
            /// Zooms one step per event, based only on direction: a factor that did not decrease
            /// zooms in, and a smaller one zooms out. The first event after Begin only records the
            /// baseline.
            /// </summary>
            private void DoZoomGesture(ZoomGestureEventArgs e)
            {
                if (CurrentGestureType == GestureType.CanvasZooming)
                {
                    if (!Double.IsNaN(_prevZoomFactor))
                    {
                        MainWindowViewModel vm = (MainWindowViewModel)_drawForm._mainWindow.DataContext;
                        if (e.Factor - _prevZoomFactor >= 0)
                        {
                            vm.ZoomIn(_penInfo.Id, e.Center);
                        }
                        else
                        {
                            vm.ZoomOut(_penInfo.Id, e.Center);
                        }
                    }
                    _prevZoomFactor = e.Factor;
                }
            }

            #endregion

            #region Object rotation method

            /// <summary>
            /// Starts a selection at the rotation center with a fresh Select-tool pen. The state
            /// becomes ObjectRotation only if the selection started.
            /// </summary>
            private void BeginRotateGesture(RotateGestureEventArgs e)
            {
                _beginRotateEventArgs = e;

                _penInfo = CreatePenInfo();
                _penInfo.SetDrawingTool(DrawingTool.Select, ShapeType.None);
                if (_drawForm.StartSelection(_penInfo, e.Center, (int)PInvokeUtil.GetTickCount(), null))
                {
                    CurrentGestureType = GestureType.ObjectRotation;
                }
            }

            /// <summary>
            /// Ends the selection begun in BeginRotateGesture, at the final center.
            /// </summary>
            private void EndRotateGesture(RotateGestureEventArgs e)
            {
                if (CurrentGestureType == GestureType.ObjectRotation)
                {
                    _drawForm.EndSelection(_penInfo, e.Center, (int)PInvokeUtil.GetTickCount(), 0);
                }
            }

            private void DoRotateGesture(RotateGestureEventArgs e)
            {
            }

            #endregion

            #region Support method

            /// <summary>
            /// Creates a new touch pen with index −1 on each call, so each gesture gets its own
            /// pen.
            /// </summary>
            private PenInfo CreatePenInfo()
            {
                return new PenInfo(new PenID(PenIDType.Touch, -1));
            }

            #endregion

            #endregion
        }

        public partial class GroupInfo : ICloneable
        {
            /// <summary>
            /// A new group starts with an empty object list and empty bounds for the given pen.
            /// </summary>
            public GroupInfo(PenID penId)
            {
                PenID = penId;
                SelectedObjects = new List<DrawingObjectViewModel>();
                SelectedObjectsBounds = RectangleF.Empty;
            }

            /// <summary>
            /// Copy used by Clone. The new list holds the same object references, so adding or
            /// removing objects in the copy does not change the original's list.
            /// </summary>
            private GroupInfo(GroupInfo groupInfo)
            {
                PenID = groupInfo.PenID;
                SelectedObjects = new List<DrawingObjectViewModel>(groupInfo.SelectedObjects);
                SelectedObjectsBounds = groupInfo.SelectedObjectsBounds;
                IsTransforming = groupInfo.IsTransforming;
                GroupButtonBounds = groupInfo.GroupButtonBounds;
                CharRecognizeButtonBounds = groupInfo.CharRecognizeButtonBounds;
                ContextMenuButtonBounds = groupInfo.ContextMenuButtonBounds;
            }

            /// <summary>
            /// Cloning is exposed only through the ICloneable interface, and it returns the copy
            /// made by the private constructor.
            /// </summary>
            object ICloneable.Clone()
            {
                return new GroupInfo(this);
            }

            #region Instance property

            public PenID PenID { get; set; }
            /// <summary>
            /// The list can only be replaced in the constructors. Callers change its contents in
            /// place.
            /// </summary>
            public List<DrawingObjectViewModel> SelectedObjects { get; private set; }
            public RectangleF SelectedObjectsBounds { get; set; }
            public bool IsTransforming { get; set; }
            public Rectangle GroupButtonBounds { get; set;}
            #endregion
        }
    }
}
