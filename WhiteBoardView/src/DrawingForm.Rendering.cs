/*
 * Renders the current drawing page into a shared back buffer on a dedicated thread, and also
 * starts text insertion for a pen. A System.Timers timer turns a pending `_redraw` flag into a
 * signal on `_drawEvent`. `DrawThreadProc` waits for that signal and runs `RenderPage`.
 * `RenderPage` holds `_renderLock` and then `_backBuffer` while it paints the background, image
 * objects, the remaining objects, and finally the selection frames and handles grouped by owner
 * pen. If the page's object list cannot be read-locked in time, the whole render is retried after
 * a pause; after a render it resets `_redrawCompleteEvent` and invalidates the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;
using ControlTimer = System.Timers.Timer;

namespace WhiteBoard.View {
    // ------------------------------------
    // DrawingFormのパーシャルクラス
    // ------------------------------------
    // このファイルでは、DrawingFormのメソッド定義のみを行ってください。
    // ------------------------------------
    internal partial class DrawingForm : DrawingFormBase {
        #region テキスト挿入開始

        /// <summary>指定したペンIDでテキスト挿入を開始できるかどうかを判定し、できるだけテキスト挿入を開始します。</summary>
        /// <param name="penId">テキスト挿入を開始するペンのID。</param>
        /// <param name="location">テキスト入力欄を挿入する位置(描画上の座標)。</param>
        /// <returns>テキスト挿入が開始されたならtrue。</returns>
        private bool StartTextInsertion(PenID penId, Point location) {
            // The text box starts as a 20×20 rectangle with its top-left corner at the requested
            // page position.
            var bounds = new System.Windows.Rect(location.X, location.Y, 20, 20);
            // Settings are stored in per-pen slots: pen IDs 1–4 use their own slot, and every
            // other ID, or a non-pen owner, falls back to slot 0. For example, pen ID 3 reads
            // index 3, while pen ID 7 reads index 0.
            var penIndex = 0;
            if (penId.IsPen) {
                if ((1 <= penId.ID) && (penId.ID <= 4)) {
                    penIndex = penId.ID;
                }
            }
            // Uses the font last used by this pen slot; a null or empty name falls back to the
            // default font family.
            var fontFamiliy = SettingModel.UserProperties.TextInsert.LastFontFamilyName[penIndex];
            if (string.IsNullOrEmpty(fontFamiliy)) {
                fontFamiliy = TextDrawingObjectViewModel.GetDefaultFontFamilyName();
            }

            // Bounds and OriginalBounds start equal. Fading is off at full alpha 255, so the new
            // text starts fully visible.
            var newTextObj = new TextDrawingObjectViewModel() {
                Text = string.Empty,
                FontFamilyName = fontFamiliy,
                FontSize = SettingModel.UserProperties.TextInsert.LastFontSize[penIndex],
                FontStyle = SettingModel.UserProperties.TextInsert.LastFontStyle[penIndex],
                Color = SettingModel.UserProperties.TextInsert.LastFontColor[penIndex],
                IsHighlighter = false,
                Bounds = bounds,
                OriginalBounds = bounds,
                OwnerId = penId,
                IsFade = false,
                AlphaValueForFade = 255,
            };
            // Hands the empty text object to the main window for editing; the location is
            // converted to a WPF point.
            MainWindow.StartTextEdit(newTextObj, penId, location.ToWindowsPoint());

            // Every path through this method returns true.
            return true;
        }

        #endregion

        #region Event handler

        /// <summary>手動で再描画を開始するためのタイマのイベント処理。</summary>
        /// <param name="sender">イベント送信元。</param>
        /// <param name="e">イベントの状態情報を格納しているオブジェクト。</param>
        private void RedrawElapsed(object sender, System.Timers.ElapsedEventArgs e) {
            // Clearing the flag before signalling collapses any number of redraw requests made
            // between timer ticks into a single wake-up of the draw thread.
            if (_redraw) {
                _redraw = false;
                _drawEvent.Set();
            }
        }

        #endregion

        #region Draw thread etc

        /// <summary>内部の描画スレッドのプロシージャ。</summary>
        private void DrawThreadProc() {
            // The 1 ms wait timeout makes the loop check `_endDrawThread` about once per
            // millisecond, so the thread can stop even when no redraw is requested.
            while (!_endDrawThread) {
                if (_drawEvent.WaitOne(1)) {
                    // Exceptions from rendering are swallowed so the draw thread keeps running
                    // after a failed frame.
                    try {
                        RenderPage();
                    }
                    catch (Exception) {
                    }
                    // Set after every attempt, failed or not, so anything waiting for a render to
                    // finish is released.
                    _renderCompleteEvent.Set();
                }
            }
        }

        /// <summary>
        /// Repeats until the objects could be drawn with the page's reader lock held; the
        /// background is repainted on each attempt.
        /// </summary>
        private void RenderPage() {
            while (true) {
                var isIncomplete = false;
                // Takes `_renderLock` first and `_backBuffer` second, and holds both for the whole
                // paint.
                lock (_renderLock) {
                    lock (_backBuffer) {
                        using (Graphics g = Graphics.FromHdc(_backBuffer.DeviceContext)) {
                            // Clipping to `_viewport` limits every drawing operation below to the
                            // visible region of the back buffer.
                            g.Clip = new Region(_viewport);
                            if (_drawPage != null) {
                                // Magnification is read once so the background and the objects are
                                // scaled by the same factor within this pass.
                                double magnification = _drawPage.Magnification;
                                DrawBackground(g, _drawPage, magnification);
                                if (!DrawObjects(g, _drawPage, magnification)) {
                                    // 描画オブジェクト一覧のロックを取得できなかったとき
                                    isIncomplete = true;
                                }
                            }
                            else {
                                // With no page assigned, the visible region is simply cleared to
                                // transparent.
                                g.Clear(Color.Transparent);
                            }
                        }
                        // Marked as drawn even when the object pass was incomplete and a retry
                        // follows.
                        _backBuffer.IsDrawed = true;
                    }
                }

                // ロック取得に失敗したときは少し待って再描画する
                if (!isIncomplete) {
                    break;
                }
                // Waits 100 ms before retrying the whole render, background included.
                Thread.Sleep(100);
            }
            // The redraw-complete event is reset and the control is invalidated only after a full,
            // successful render.
            _redrawCompleteEvent.Reset();
            Invalidate();
        }

        /// <summary>
        /// Picture backgrounds (template, custom picture, or None with a nonzero template number)
        /// are copied from the page's bitmap. All other background types are filled with a solid
        /// colour.
        /// </summary>
        private void DrawBackground(Graphics g, DrawingPageViewModel page, double magnification) {
            float ratio = (float)magnification;
            if (page.BackgroundType == BackgroundType.Template ||
                page.BackgroundType == BackgroundType.CustomPicture ||
                (page.BackgroundType == BackgroundType.None &&
                 page.BackgroundTemplateNumber != 0)) {

                SafeBitmapHandle bgImage = page.BackgroundImage;
                if (bgImage != null) {
                    // While the HDC is held, the Graphics object cannot be used; it is released in
                    // the finally block.
                    IntPtr hDC = g.GetHdc();
                    IntPtr hTargetDC = IntPtr.Zero;
                    IntPtr hOldSourceObj = IntPtr.Zero;
                    try {
                        // The bitmap is selected into a memory DC compatible with the target DC.
                        // The previously selected object is kept so it can be restored.
                        hTargetDC = PInvokeUtil.CreateCompatibleDC(hDC);
                        hOldSourceObj = PInvokeUtil.SelectObject(hTargetDC, bgImage.Handle);
                        // The source rectangle is the viewport divided by the magnification,
                        // stretched onto the viewport itself. For example, at magnification 2, a
                        // viewport of (100,50,800,600) reads bitmap area (50,25,400,300) and
                        // doubles it.
                        bool ret = PInvokeUtil.StretchBlt(
                            hDC, _viewport.X, _viewport.Y, _viewport.Width, _viewport.Height,
                            hTargetDC,
                            (int)(_viewport.X / ratio), (int)(_viewport.Y / ratio), (int)(_viewport.Width / ratio), (int)(_viewport.Height / ratio),
                            PInvokeUtil.TernaryRasterOperations.SRCCOPY);
                    }
                    finally {
                        // The original object is selected back before the memory DC is deleted,
                        // and the HDC is returned to the Graphics object last.
                        if (hOldSourceObj != IntPtr.Zero) {
                            PInvokeUtil.SelectObject(hTargetDC, hOldSourceObj);
                        }
                        if (hTargetDC != IntPtr.Zero) {
                            PInvokeUtil.DeleteDC(hTargetDC);
                        }
                        g.ReleaseHdc(hDC);
                    }
                }
            }
            else {
                try {
                    // The transform is reset in the finally block, so later drawing starts from
                    // the identity transform.
                    g.ScaleTransform(ratio, ratio);
                    Color backgroundColor = page.BackgroundColor.ToDrawingColor();
                    // 一時的な背景色が付いているならそちらを使用
                    if (page.PriorityBackgroundColor.HasValue) {
                        // A temporary priority colour, when set, overrides the page's normal
                        // background colour.
                        backgroundColor = page.PriorityBackgroundColor.Value.ToDrawingColor();
                    }
                    g.Clear(backgroundColor);
                }
                finally {
                    g.ResetTransform();
                }
            }
        }

        /// <summary>
        /// Returns false only when the page's reader lock is not obtained within 100 ms, which
        /// makes RenderPage retry. Otherwise it draws and returns true.
        /// </summary>
        private bool DrawObjects(Graphics g, DrawingPageViewModel page, double magnification) {
            List<DrawingObjectViewModel> drawingObjs;
            try {
                // ReaderWriterLock signals a timeout by throwing ApplicationException; that
                // exception is logged and treated as "try again later".
                page.DrawingObjectsRWLock.AcquireReaderLock(100);
            }
            catch (ApplicationException exc) {
                System.Diagnostics.Trace.WriteLine(exc);
                return false;
            }
            try {
                // A snapshot copy lets drawing proceed after the reader lock is released in the
                // finally block below.
                drawingObjs = new List<DrawingObjectViewModel>(page.DrawingObjects);
            }
            finally {
                page.DrawingObjectsRWLock.ReleaseReaderLock();
            }

            List<DrawingObjectViewModel> selectedObjects = new List<DrawingObjectViewModel>();
            try {
                // The per-pen group table is rebuilt on every render. Only selected objects that
                // have an owner ID are grouped, keyed by that owner.
                lock (_groupInfoDict) {
                    _groupInfoDict.Clear();
                    foreach (var drawObj in drawingObjs) {
                        if (drawObj.IsSelected) {
                            if (drawObj.OwnerId.HasValue) {
                                GroupInfo gi = null;
                                if (!_groupInfoDict.TryGetValue(drawObj.OwnerId.Value, out gi)) {
                                    gi = new GroupInfo(drawObj.OwnerId.Value);
                                    _groupInfoDict.Add(gi.PenID, gi);
                                }
                                gi.SelectedObjects.Add(drawObj);
                                // Each object whose bounds are locked is also added to
                                // `selectedObjects`, so the outer finally unlocks every one even
                                // if drawing throws.
                                drawObj.LockBounds();

                                selectedObjects.Add(drawObj);
                                // A group counts as transforming if any of its members is
                                // transforming.
                                gi.IsTransforming |= drawObj.IsTransforming;
                                // Accumulates the union of the bounds of the group's selected
                                // objects.
                                gi.SelectedObjectsBounds = DrawingObjectViewModel.GetDrawingObjectBound(drawObj, gi.SelectedObjectsBounds);
                            }
                        }
                    }
                }

                // 画像オブジェクトの描画
                foreach (DrawingObjectViewModel obj in drawingObjs) {
                    // Images are drawn in a first pass so that every other object type is painted
                    // on top of them.
                    var image = obj as ImageDrawingObjectViewModel;
                    if (image != null) {
                        try {
                            // An image whose bitmap is null is loaded at its original size. Its
                            // data size is added to the board's loaded-size counter, a failure
                            // skips only that image, and the image lock is always released.
                            image.LockImage();
                            if (image.Image == null) {
                                image.LoadImage((string)null, new System.Windows.Size(image.OriginalBounds.Width, image.OriginalBounds.Height));
                                DrawingBoard.LoadedImageDataSize += image.ImageDataSize;
                            }
                            // Rubber bands are suppressed here because selection decorations are
                            // drawn later, per group.
                            DrawObject(g, obj, page, false, magnification, false);
                        }
                        catch (Exception) {
                        }
                        finally {
                            image.UnlockImage();
                        }
                    }
                }

                //線オブジェクトの描画
                foreach (DrawingObjectViewModel obj in drawingObjs) {
                    if (obj.Type != DrawingObjectType.Image) {
                        // For non-image objects, the image data size returned by the draw call is
                        // added to the board's counter.
                        DrawingBoard.LoadedImageDataSize += DrawObject(g, obj, page, false, magnification, false);
                    }
                }

                // Selection decorations are drawn only when at least one selected, owned object
                // exists.
                if (_groupInfoDict.Count > 0) {
                    Color borderColor = Color.Black;
                    // White dashes are used on black or green backgrounds, and black dashes
                    // otherwise.
                    if (page.BackgroundType == BackgroundType.Black || page.BackgroundType == BackgroundType.Green) {
                        borderColor = Color.White;
                    }
                    using (var pen = new Pen(borderColor, 2f)) {
                        pen.DashStyle = DashStyle.Dash;
                        foreach (var key in _groupInfoDict.Keys) {
                            GroupInfo value = null;
                            if (_groupInfoDict.TryGetValue(key, out value)) {
                                Rectangle bounds = Rectangle.Truncate(value.SelectedObjectsBounds);
                                foreach (DrawingObjectViewModel obj in value.SelectedObjects) {
                                    // A group of two or more objects is treated as a
                                    // multi-selection, which hides most single-object handles.
                                    DrawSelectionRubberBand(g, obj, page, (value.SelectedObjects.Count >= 2), magnification);
                                }
                                // The group frame and button are expressed in unscaled page units,
                                // so magnification is applied here and reset after each group.
                                g.ScaleTransform((float)magnification, (float)magnification);

                                // A combined dashed frame is drawn only for multi-selections with
                                // a positive width and height.
                                if (value.SelectedObjects.Count >= 2 && bounds.Width > 0 && bounds.Height > 0) {
                                    g.DrawRectangle(pen, bounds);
                                }

                                if (value.SelectedObjects.Count >= 2 && bounds.Width > 0 && bounds.Height > 0) {
                                    // The group's menu button sits 10 units to the right of the
                                    // group frame, top-aligned, and takes its size from the button
                                    // image.
                                    var rect = new Rectangle(bounds.Right + 10, bounds.Top, _contextMenuButton.Width, _contextMenuButton.Height);
                                    System.Drawing.Rectangle screenBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                                    // If the button is not inside the primary screen's bounds and
                                    // the group is larger than 80×80, it moves 74 left and 10
                                    // down. For example, a frame right edge of 1900 gives X 1910,
                                    // which becomes 1836.
                                    if (!screenBounds.Contains(rect) && bounds.Width > 80 && bounds.Height > 80) {
                                        rect.Offset(-74, 10);
                                    }

                                    // The alternate button image is used when any selected object
                                    // has a state other than None.
                                    bool isAnyFade = false;
                                    foreach (DrawingObjectViewModel obj in value.SelectedObjects) {
                                        if (obj.State != DrawingObjectState.None) {
                                            isAnyFade = true;
                                        }
                                    }
                                    if (isAnyFade) {
                                        g.DrawImage(_contextMenuButton2, rect);
                                    }
                                    else {
                                        g.DrawImage(_contextMenuButton, rect);
                                    }
                                    // The button rectangle actually drawn is recorded on the
                                    // group.
                                    value.ContextMenuButtonBounds = rect;
                                }
                                g.ResetTransform();
                            }
                        }
                    }
                }
            }
            finally {
                // Releases the bounds locks taken while grouping, on both the success and the
                // failure path.
                foreach (DrawingObjectViewModel obj in selectedObjects) {
                    obj.UnlockBounds();
                }
            }
            // Reached only after the reader lock succeeded; failures of individual images do not
            // change this result.
            return true;
        }

        /// <summary>
        /// Delegates to the four-argument overload and returns the image data size it reports. The
        /// rubber band is added only when requested and the object is selected.
        /// </summary>
        private long DrawObject(Graphics g, DrawingObjectViewModel obj, DrawingPageViewModel page, bool isMultiSelect, double magnification, bool drawRubberBand = true) {
            long drawedImageDataSize = DrawObject(g, obj, null, magnification);
            if (drawRubberBand && obj.IsSelected) {
                DrawSelectionRubberBand(g, obj, page, isMultiSelect, magnification);
            }
            return drawedImageDataSize;
        }

        private void DrawSelectionRubberBand(Graphics g, DrawingObjectViewModel obj, DrawingPageViewModel page, bool isMultiSelect, double magnification) {
            // Selection graphics are drawn in page units scaled by magnification; the transform is
            // reset at the end.
            g.ScaleTransform((float)magnification, (float)magnification);

            // 選択矩形を回転
            if ((obj.Type != DrawingObjectType.Shape || ((ShapeDrawingObjectViewModel)obj).ShapeType != ShapeType.Line)) {
                var text = obj as TextDrawingObjectViewModel;
                if (text == null || !(text.IsUnroated)) {

                    System.Windows.Point center = obj.RotationCenter ?? obj.Bounds.Center();
                    g.TranslateTransform((float)center.X, (float)center.Y);
                    g.RotateTransform((float)(obj.RotationAngle + obj.RotationAngleDifference));
                    g.TranslateTransform(-(float)center.X, -(float)center.Y);
                }
            }

            // 選択時の矩形の線については、背景色によって白か黒にする
            Color borderColor = Color.Black;
            // Starts from black, which is kept unless one of the cases below switches it to white.
            if (page.BackgroundType == BackgroundType.Black || page.BackgroundType == BackgroundType.Green) {
                borderColor = Color.White;
            }

            else if (page.BackgroundType == BackgroundType.White && page.BackgroundColor == System.Windows.Media.Colors.DarkGreen || page.BackgroundColor == System.Windows.Media.Colors.Black) {
                // White is also used for a White background type with a DarkGreen colour. Because
                // && binds tighter than ||, a Black BackgroundColor gives white whatever the
                // background type is.
                borderColor = Color.White;
            }

            // 回転、移動を行うアンカを表示
            DrawSelectionRubberBand(g, obj, borderColor, isMultiSelect);

            // Clears the scale and rotation so later drawing on `g` is not affected.
            g.ResetTransform();
        }

        /// <summary>
        /// Draws in whatever transform the caller set up: a dashed frame, then handles styled by
        /// type.
        /// </summary>
        private void DrawSelectionRubberBand(Graphics g, DrawingObjectViewModel obj, Color borderColor, bool isMultiSelect) {
            var handleFillColor = Color.LightGreen;
            var contextMenuColor = Color.FromArgb(255, 255, 127, 73);
            // 線オブジェクトの時は、矩形を表示しない
            bool existsBounds = true;
            // A stroke object with no strokes gets neither a frame nor handles.
            if (obj.Type == DrawingObjectType.Stroke && ((StrokeDrawingObjectViewModel)obj).Strokes.Count == 0) {
                return;
            }
            else if (obj.Type == DrawingObjectType.Shape && ((ShapeDrawingObjectViewModel)obj).ShapeType == ShapeType.Line) {
                // Line shapes skip the dashed frame but still get their handles.
                existsBounds = false;
            }
            SelectionHandleInfo[] anchors;
            // Returns the frame rectangle and, through the out parameter, the handle list; a null
            // or empty list draws only the frame.
            System.Windows.Rect bounds = obj.GetSelectionBounds(out anchors);
            if (existsBounds) {
                using (var pen = new Pen(borderColor, 2f)) {
                    pen.DashStyle = DashStyle.Dash;
                    g.DrawRectangle(pen, bounds.ToRectangle());
                }
            }
            if (anchors != null && anchors.Length > 0) {
                using (var radialBrush = new SolidBrush(handleFillColor)) {
                    using (var contextMenuButtonBrush = new SolidBrush(contextMenuColor)) {
                        using (var handlePen = new Pen(borderColor)) {
                            foreach (var anchor in anchors) {
                                Rectangle rect = anchor.Bounds.ToRectangle();
                                // In a multi-selection, only line-tip handles are drawn. Rotate
                                // handles are orange ellipses, and other handles are green
                                // squares.
                                if (anchor.Type == SelectionHandleType.Rotate) {
                                    // 回転アンカ
                                    if (!isMultiSelect) {
                                        g.FillEllipse(contextMenuButtonBrush, rect);
                                        g.DrawEllipse(handlePen, rect);
                                    }
                                }
                                else if (anchor.Type == SelectionHandleType.MoveLineTip) {
                                    // 線オブジェクトの端を移動するアンカ
                                    g.FillEllipse(radialBrush, rect);
                                    g.DrawEllipse(handlePen, rect);
                                }
                                else if (anchor.Type == SelectionHandleType.ShowContextMenu) {
                                    // コンテキストメニューアンカ
                                    if (!isMultiSelect) {
                                        // Text, line shapes, and objects larger than 80 in both
                                        // dimensions get a repositioned menu button. Any other
                                        // object has its stored offset cleared.
                                        if (obj.Type == DrawingObjectType.Text ||
                                            (obj.Type == DrawingObjectType.Shape && ((ShapeDrawingObjectViewModel)obj).ShapeType == ShapeType.Line)
                                            || (obj.Bounds.Width > 80 && obj.Bounds.Height > 80)) {
                                            // コンテキストメニューアンカの位置を調整する
                                            AdjustContextMenuButtonBounds(ref rect, obj);
                                        }
                                        else {
                                            // オフセットをnullにする
                                            obj.ContextMenuButtonOffset = null;
                                        }
                                        // An object whose state is not None shows the alternate
                                        // button image.
                                        if (obj.State != DrawingObjectState.None) {
                                            g.DrawImage(_contextMenuButton2, rect);
                                        }
                                        else {
                                            g.DrawImage(_contextMenuButton, rect);
                                        }
                                        // Stores the button rectangle as drawn, after any
                                        // adjustment, on the object.
                                        obj.ContextMenuButtonBounds = rect;
                                    }
                                }
                                else if (!isMultiSelect) {
                                    // その他のアンカ
                                    g.FillRectangle(radialBrush, rect);
                                    g.DrawRectangle(handlePen, rect);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rotates the button rectangle with the object, takes the bounding box, and shifts it by
        /// the viewport location. If that box does not fit in the back buffer, offset (-80,20) is
        /// tried; if that still does not fit, offset (0,-40) is used without a further check.
        /// </summary>
        private void AdjustContextMenuButtonBounds(ref Rectangle bounds, DrawingObjectViewModel drawObj) {
            var backBufRect = new Rectangle(new Point(0, 0), _backBuffer.Size);
            System.Windows.Point center = drawObj.RotationCenter ?? drawObj.Bounds.Center();
            Rectangle buttonRect = bounds;
            using (var path = new GraphicsPath()) {
                path.AddRectangle(bounds);
                using (var matrix = new Matrix()) {
                    matrix.Translate((float)center.X, (float)center.Y);
                    matrix.Rotate((float)(drawObj.RotationAngle + drawObj.RotationAngleDifference));
                    matrix.Translate(-(float)center.X, -(float)center.Y);
                    path.Transform(matrix);
                }
                // Ceiling rounds outward, so the integer box fully contains the rotated rectangle.
                buttonRect = Rectangle.Ceiling(path.GetBounds());
                // The check is made in back-buffer coordinates, so the viewport origin is added
                // before comparing.
                buttonRect.Offset(_viewport.Location);
            }

            Point? offset = null;
            if (!backBufRect.Contains(buttonRect)) {
                // バックバッファからはみ出す場合は左下へずらす
                offset = new Point(-80, 20);
                // The second candidate is built from the unrotated input bounds plus the offset,
                // then rotated the same way.
                buttonRect = new Rectangle(bounds.X + offset.Value.X, bounds.Y + offset.Value.Y, bounds.Width, bounds.Height);
                using (var path = new GraphicsPath()) {
                    path.AddRectangle(buttonRect);
                    using (var matrix = new Matrix()) {
                        matrix.Translate((float)center.X, (float)center.Y);
                        matrix.Rotate((float)(drawObj.RotationAngle + drawObj.RotationAngleDifference));
                        matrix.Translate(-(float)center.X, -(float)center.Y);
                        path.Transform(matrix);
                    }
                    buttonRect = Rectangle.Ceiling(path.GetBounds());
                    buttonRect.Offset(_viewport.Location);
                }
                if (!backBufRect.Contains(buttonRect)) {
                    // それでもはみ出す場合は上へずらす
                    offset = new Point(0, -40);
                }
            }
            // A null offset records that the button was left in its default place.
            drawObj.ContextMenuButtonOffset = offset;
            if (offset != null) {
                // The chosen offset moves the caller's rectangle, which is then used for drawing
                // and stored on the object.
                bounds.Offset(offset.Value);
            }
        }

        #endregion
    }
}
