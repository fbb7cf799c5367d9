/*
 * Partial-class methods of the whiteboard drawing form that keep its companion windows and drawing
 * state in step with each other. Zoom and SetWindowPosition change the draw scale, back buffer and
 * viewport, then pass the new scale and offset on to the cursor, object and selection forms and
 * signal _drawEvent so drawing runs again. Several methods use Win32 calls to order windows: this
 * form, the main WPF window, the cursor form and a PowerPoint slide show window.
 * RecognizeHandwriting runs a modal flow: it gathers strokes, has them recognized, then replaces
 * them with a text object recorded as one undoable edit group. The selection helpers derive state
 * changes and bounding rectangles from the current page's drawing objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.Dialog;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.EditHistory;
using WpfApplicationFramework;
using WpfApplicationFramework.View.Helper;
using Canvas = System.Windows.Controls.Canvas;
using FormWindowState = System.Windows.Forms.FormWindowState;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;
using Size = System.Drawing.Size;
using WindowsPoint = System.Windows.Point;

namespace WhiteBoard.View {
    partial class DrawingForm : DrawingFormBase {
        /// <summary>
        /// Reads the window's extended style bits and reports whether the WS_EX_LAYERED flag is
        /// set.
        /// </summary>
        private bool IsLayerdWindow(IntPtr handle)
        {
            int exStyle = PInvokeUtil.GetWindowLong(handle, PInvokeUtil.GWL_EXSTYLE);
            return ((exStyle & PInvokeUtil.WS_EX_LAYERED) != 0);
        }

        /// <summary>
        /// Changes the draw scale and places the viewport inside the back buffer, which is the page
        /// drawn at that scale. With no vpLocation it keeps the same content point centred.
        /// Example: viewport 800x600 at (0,0), scale 1 to 2, form width 800: centre (400,300)
        /// scales to (800,600), giving location (400,300); the back buffer is 1600 wide, so X may
        /// range from 0 to 800.
        /// </summary>
        private void SetMagnification(float magnification, Point? vpLocation, bool redraw) {
            var prevScale = _drawScale;
            // The back buffer is rebuilt only when the scale really changes, so calls that only
            // move the viewport keep the existing buffer.
            if (_drawScale != magnification) {
                _drawScale = magnification;
                // Other code that locks _backBuffer never sees the buffer halfway through being
                // recreated.
                lock (_backBuffer) {
                    _backBuffer.Create(new Size(
                        (int)(Width * _drawScale),
                        (int)(Height * _drawScale)
                    ));
                }
            }

            if (!vpLocation.HasValue) {
                var prevSize = new SizeF(_viewport.Width * prevScale, _viewport.Height * prevScale);
                var newSize = new SizeF(_viewport.Width * _drawScale, _viewport.Height * _drawScale);
                // The ratio newSize/prevSize is just the new scale divided by the old one. When
                // the scale has not changed it is 1, and the centre stays where it was apart from
                // integer truncation.
                var magX = (float)newSize.Width / prevSize.Width;
                var magY = (float)newSize.Height / prevSize.Height;
                var prevCenter = _viewport.Center();
                prevCenter.X = (int)(prevCenter.X * magX);
                prevCenter.Y = (int)(prevCenter.Y * magY);
                vpLocation = new Point(
                    prevCenter.X - _viewport.Width / 2,
                    prevCenter.Y - _viewport.Height / 2
                );
            }

            // The viewport is clamped so it starts at or after 0 and ends at or before the back
            // buffer's far edge.
            _viewport.X = Math.Min(Math.Max(vpLocation.Value.X, 0), _backBuffer.Size.Width - _viewport.Width);
            _viewport.Y = Math.Min(Math.Max(vpLocation.Value.Y, 0), _backBuffer.Size.Height - _viewport.Height);

            // The cursor form gets both the scale and the viewport origin and is refreshed at
            // once. The object form gets the origin as its draw offset and is not refreshed here.
            if (_cursorDrawingForm != null) {
                _cursorDrawingForm.DrawingScale = magnification;
                _cursorDrawingForm.Viewport = _viewport.Location;
                _cursorDrawingForm.Refresh();
            }
            if (_objDrawingForm != null) {
                _objDrawingForm.DrawingScale = magnification;
                _objDrawingForm.DrawOffset = _viewport.Location;
            }

            if (redraw)
                _drawEvent.Set();
        }

        /// <summary>
        /// Returns the angle of pos around origin in degrees, in the range -180 to 180, from Atan2
        /// of the offset. With GDI's downward Y axis, positive angles turn clockwise on screen.
        /// Example: pos (10,10), origin (0,0) gives 45. PointF is a struct, so shifting pos does
        /// not change the caller's value.
        /// </summary>
        private double GetRotateAngle(PointF pos, PointF origin) {
            pos.X -= origin.X;
            pos.Y -= origin.Y;
            return Math.Atan2(pos.Y, pos.X) * 180 / Math.PI;
        }

        /// <summary>
        /// Attaches this thread's input to the current foreground window's thread so that Activate
        /// can bring this form forward. The attachment is removed at the end on every path that
        /// does not throw.
        /// </summary>
        public void SetForeground() {
            int tID = PInvokeUtil.GetWindowThreadProcessId(PInvokeUtil.GetForegroundWindow(), IntPtr.Zero);
            int fID = AppDomain.GetCurrentThreadId();
            PInvokeUtil.AttachThreadInput(fID, tID, true);

            if (_mainWindow != null) {
                var mainWindowHandle = new Win32Window(_mainWindow);
                // This form is activated first and the main window last, so the main window
                // finishes above it. In PowerPoint mode the slide show window is placed directly
                // below this form in between.
                Activate();
                Invalidate();

                try {
                    if (_drawBoard.DrawingBoard.Type == DrawingBoardType.PowerPoint) {
                        var drawBoard = _drawBoard as PowerPointDrawingBoardViewModel;
                        var slideShowHandle = drawBoard.PowerPointControl.GetSlideShowWindow();
                        if (slideShowHandle != IntPtr.Zero) {
                            // Passing this form's Handle as the insert-after window puts the slide
                            // show window directly beneath it in the z-order, without moving,
                            // resizing or activating it.
                            PInvokeUtil.SetWindowPos(
                                slideShowHandle,
                                Handle,
                                0,
                                0,
                                0,
                                0,
                                PInvokeUtil.SWP_NOSIZE | PInvokeUtil.SWP_NOMOVE | PInvokeUtil.SWP_NOACTIVATE
                            );
                        }
                    }
                }
                catch (Exception e) {
                }
                _mainWindow.Activate();
            }

            PInvokeUtil.AttachThreadInput(fID, tID, false);
        }

        /// <summary>
        /// Minimizes each companion form that exists, then this form.
        /// </summary>
        public void SetWindowMinimized() {
            if (_cursorDrawingForm != null) {
                _cursorDrawingForm.WindowState = FormWindowState.Minimized;
            }
            if (_selectDrawingForm != null) {
                _selectDrawingForm.WindowState = FormWindowState.Minimized;
            }
            if (_objDrawingForm != null) {
                _objDrawingForm.WindowState = FormWindowState.Minimized;
            }
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Not a true maximize: the window is put in the Normal state and stretched to the primary
        /// screen's bounds.
        /// </summary>
        public void SetWindowMaximized() {
            SetWindowPosition(Screen.PrimaryScreen.Bounds);
        }


        /// <summary>
        /// Gives this form, the main WPF window, its canvas and the object, selection and cursor
        /// forms the same rectangle. It then rebuilds the back buffer and viewport and picks the
        /// menu size. _mainWindow and _selectDrawingForm are used without null checks, so both must
        /// exist before this is called.
        /// </summary>
        public void SetWindowPosition(Rectangle rect) {
            var bounds = rect;
            // Each window is set to Normal before its bounds are assigned, so it appears at those
            // bounds rather than staying minimized.
            WindowState = FormWindowState.Normal;
            Left = bounds.X;
            Top = bounds.Y;
            Width = bounds.Width;
            Height = bounds.Height;

            _mainWindow.WindowState = System.Windows.WindowState.Normal;
            _mainWindow.Left = bounds.X;
            _mainWindow.Top = bounds.Y;
            _mainWindow.Width = bounds.Width;
            _mainWindow.Height = bounds.Height;

            var vModel = _mainWindow.DataContext as MainWindowViewModel;
            // The canvas is sized to the window and starts at (0,0) inside it, whatever the
            // window's screen position.
            vModel.CanvasBounds = new Rect(0, 0, bounds.Width, bounds.Height);
            Canvas.SetLeft(_mainWindow._canvas, vModel.CanvasBounds.X);
            Canvas.SetTop(_mainWindow._canvas, vModel.CanvasBounds.Y);
            _mainWindow._canvas.Width = vModel.CanvasBounds.Width;
            _mainWindow._canvas.Height = vModel.CanvasBounds.Height;

            if (_objDrawingForm != null) {
                _objDrawingForm.WindowState = FormWindowState.Normal;
                _objDrawingForm.SetWindowPosition(bounds);
            }
            _selectDrawingForm.WindowState = FormWindowState.Normal;
            _selectDrawingForm.Left = bounds.X;
            _selectDrawingForm.Top = bounds.Y;
            _selectDrawingForm.Width = bounds.Width;
            _selectDrawingForm.Height = bounds.Height;
            if (_cursorDrawingForm != null) {
                _cursorDrawingForm.WindowState = FormWindowState.Normal;
                _cursorDrawingForm.Left = bounds.X;
                _cursorDrawingForm.Top = bounds.Y;
                _cursorDrawingForm.Width = bounds.Width;
                _cursorDrawingForm.Height = bounds.Height;
            }

            // The back buffer is sized from the new form size times the current scale. Example: a
            // 1920x1080 form at scale 1.5 gives a 2880x1620 buffer.
            lock (_backBuffer) {
                _backBuffer.Create(new Size(
                    (int)(Width * _drawScale),
                    (int)(Height * _drawScale)
                ));
            }
            // The viewport takes the window bounds directly, including their screen X and Y.
            _viewport = bounds;

            var type = SettingModel.UserProperties.General.DrawingMenuType;
            // Screens 800 px tall or less swap the Simple menu for SimpleS, and taller screens
            // swap it back. Example: a 1366x768 screen with Simple chosen shows SimpleS. Other
            // menu types pass through unchanged, and the stored user setting is not changed.
            if(bounds.Height <= 800) {
                if(type == DrawingMenuType.Simple) {
                    type = DrawingMenuType.SimpleS;
                }
            }
            else {
                if (type == DrawingMenuType.SimpleS) {
                    type = DrawingMenuType.Simple;
                }
            }

            var mainViewModel = _mainWindow.DataContext as MainWindowViewModel;
            if (mainViewModel != null) {
                mainViewModel.MainMenuType = type;
            }

            Redraw();
        }


        /// <summary>
        /// Raises the cursor form to the top of the z-order without activating, moving, sizing or
        /// redrawing it. Any failure, such as a missing cursor form, is caught and ignored.
        /// </summary>
        public void SetForegroundCursor() {
            try {
                PInvokeUtil.SetWindowPos(_cursorDrawingForm.Handle, PInvokeUtil.HWND_TOP, 0, 0, 0, 0, PInvokeUtil.SWP_NOACTIVATE | PInvokeUtil.SWP_NOREDRAW | PInvokeUtil.SWP_NOSIZE | PInvokeUtil.SWP_NOMOVE);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Returns true when no window lies directly above the cursor form, using GW_HWNDPREV. A
        /// window above still counts as acceptable if it belongs to the named process or is listed
        /// in _ignoreTopHwnd with a count of more than 2. Any exception, and a missing cursor form,
        /// give false.
        /// </summary>
        public bool IsCursorTop() {
            bool ret = false;
            try {
                if (_cursorDrawingForm != null) {
                    var c = _cursorDrawingForm;
                    var hwnd = PInvokeUtil.GetWindow(c.Handle, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV);
                    if (hwnd == IntPtr.Zero) {
                        ret = true;
                    }
                    else {
                        int pID;
                        PInvokeUtil.GetWindowThreadProcessId(hwnd, out pID);
                        Process process = Process.GetProcessById(pID);
                        // The process name match ignores case.
                        if (String.Compare(process.ProcessName, "TabTip", true) == 0) {       //Windows 8のソフトキーボードが最前面にあるならOK
                            ret = true;
                        }
                        else if (_ignoreTopHwnd.ContainsKey(hwnd) && (_ignoreTopHwnd[hwnd] > 2)) {      //連続3回以上、所定のウィンドウが最前面にあるならOK
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception) {
            }
            return ret;
        }

        /// <summary>
        /// Places the PowerPoint slide show window directly below this form twice. The first call
        /// is asynchronous and may activate the slide show window. The second is synchronous and
        /// does not activate it. SWP_NOOWNERZORDER leaves owner windows where they are.
        /// </summary>
        public void PPTSlideWindowActivate() {
            try {
                if (_drawBoard.DrawingBoard.Type == DrawingBoardType.PowerPoint) {
                    PowerPointDrawingBoardViewModel drawBoard = _drawBoard as PowerPointDrawingBoardViewModel;
                    IntPtr slideShowHandle = drawBoard.PowerPointControl.GetSlideShowWindow();
                    if (slideShowHandle != IntPtr.Zero) {
                        PInvokeUtil.SetWindowPos(slideShowHandle, Handle, 0, 0, 0, 0, PInvokeUtil.SWP_NOSIZE | PInvokeUtil.SWP_NOMOVE | PInvokeUtil.SWP_NOREDRAW | PInvokeUtil.SWP_NOOWNERZORDER | PInvokeUtil.SWP_ASYNCWINDOWPOS);
                        PInvokeUtil.SetWindowPos(slideShowHandle, Handle, 0, 0, 0, 0, PInvokeUtil.SWP_NOSIZE | PInvokeUtil.SWP_NOMOVE | PInvokeUtil.SWP_NOACTIVATE | PInvokeUtil.SWP_NOOWNERZORDER);
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// The scale and viewport change happens under _renderLock, so rendering that takes the
        /// same lock never sees a half-updated state. The page then stores the new viewport
        /// location.
        /// </summary>
        public void Zoom(float magnification, Point? location) {
            lock (_renderLock) {
                SetMagnification(magnification, location, true);
            }
            if (_drawPage != null)
                _drawPage.ViewportLocation = _viewport.Location;
        }

        /// <summary>
        /// Returns false when no stroke can be used or the user cancels the dialog, and true once
        /// the strokes have been replaced by a text object. Strokes are accepted one by one or as
        /// whole groups. A group counts only if every member is a stroke, and an empty group is
        /// skipped. bounds is the union of the accepted objects' path bounds and later places both
        /// the dialog and the text.
        /// </summary>
        public bool RecognizeHandwriting(IEnumerable<DrawingObjectViewModel> drawObjs, PenID penId)
        {
            //文字認識する対象となる描画オブジェクトを選別する。
            //手書きストローク以外、グループ化された手書きストローク以外は除外する
            List<StrokeDrawingObjectViewModel> strokeObjs = new List<StrokeDrawingObjectViewModel>();
            RectangleF bounds = RectangleF.Empty;
            foreach (var obj in drawObjs)
            {
                if (obj.Type == DrawingObjectType.Stroke)
                {
                    StrokeDrawingObjectViewModel strokeDrawObj = (StrokeDrawingObjectViewModel)obj;
                    strokeObjs.Add(strokeDrawObj);
                }
                else if (obj.Type == DrawingObjectType.Group)
                {
                    DrawingObjectGroupViewModel groupObj = obj as DrawingObjectGroupViewModel;
                    List<StrokeDrawingObjectViewModel> strokes = new List<StrokeDrawingObjectViewModel>();
                    foreach (var groupDrawObj in groupObj.DrawingObjects)
                    {
                        StrokeDrawingObjectViewModel strokeDrawObj = groupDrawObj as StrokeDrawingObjectViewModel;
                        if (strokeDrawObj == null)
                        {
                            strokes.Clear();
                            break;
                        }
                        else
                        {
                            strokes.Add(strokeDrawObj);
                        }
                    }
                    if (strokes.Count == 0)
                    {
                        continue;
                    }
                    strokeObjs.AddRange(strokes);
                }
                else
                {
                    // 手書きストローク以外は文字認識できない。
                    continue;
                }

                // Only accepted objects reach this point, because the other branches continue. For
                // a group, the path of the whole group is measured.
                var elementGraphicsPath = obj.GetGraphicsPath(0, 0);
                try {
                    if (bounds.IsEmpty) {
                        bounds = elementGraphicsPath.GetBounds();
                    }
                    else {
                        bounds = RectangleF.Union(bounds, elementGraphicsPath.GetBounds());
                    }
                }
                finally {
                    // The path is disposed even if measuring it throws.
                    if(elementGraphicsPath != null) {
                        elementGraphicsPath.Dispose();
                    }
                }
            }
            if (strokeObjs.Count == 0)
            {
                return false;
            }

            //手書きストロークを書いた順にソート
            strokeObjs.Sort(delegate(StrokeDrawingObjectViewModel s1, StrokeDrawingObjectViewModel s2) {
                                // The sort is ascending by StartTime, so strokeObjs[0] is the
                                // earliest stroke. Its colour, highlighter flag and page position
                                // are used further on.
                                return (s1.StartTime > s2.StartTime) ? 1 :
                                       (s1.StartTime < s2.StartTime) ? -1 : 0;
                            });

            var ptCharRecognizer = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            var mainViewModel = _mainWindow.DataContext as MainWindowViewModel;
            try {
                // While the dialog is open, pen and touch input, keyboard shortcuts and the side
                // panels are switched off. Drawing, selection, menu touches, scrolling and region
                // capture in progress are all forced to finish. The finally block below turns
                // everything back on on every exit path, including the early return.
                mainViewModel.IgnorePenTouch = true;
                mainViewModel.IgnoreKeyboardShortCut = true;
                MainWindowViewModel.IsShowCursor = true;
                _mainWindow.EnableCapturePanel(false);
                _mainWindow.EnableRecorderPanel(false);
                _mainWindow.EnableEducationToolsPanel(false);
                ForceCompleteDrawingObjects();
                ForceCompleteSelection();
                _mainWindow.CancelMenuTouchDown();
                ForceCompleteScroll();
                CancelRegionCapture();
                // While the dialog is open these handlers let a pen's select switch swap it to the
                // Select tool for a moment.
                ptCharRecognizer.TouchDown += RecognizeHandwriting_TouchDown;
                ptCharRecognizer.TouchUp += RecognizeHandwriting_TouchUp;

                // The dialog opens 10 px right of the strokes' bounds and 54 px below their top.
                var dlgPosition = new WindowsPoint()
                {
                    X = bounds.Right + 10,
                    Y = bounds.Top + 54
                };
                
                var dlg = new CharRecognitionDialog(dlgPosition){Owner = _mainWindow};
                try {
                    //認識対象の文字列を取得
                    int language = SettingModel.UserProperties.CharRecognition.Language;
                    // A language value of 0 means the application locale ID is used.
                    if (language == 0) {
                        language = SettingModel.AppProperties.General.AppLocaleID;
                    }
                    using (var charRecognizer = new HandwritingRecognizer(language)) {
                        System.Windows.Ink.StrokeCollection strokesList = new System.Windows.Ink.StrokeCollection();
                        foreach (var strokeObj in strokeObjs)  {
                            // Each stroke set is cloned and moved by the distance its object has
                            // travelled since it was created, so recognition sees the current
                            // positions while the object's own strokes stay unchanged. Example:
                            // original location (100,100) and current (150,120) give a translation
                            // of (50,20).
                            var clonedStrokes = strokeObj.Strokes.Clone();
                            Vector diff = strokeObj.Bounds.Location - strokeObj.OriginalBounds.Location;
                            Matrix move = new Matrix();
                            move.Translate(diff.X, diff.Y);
                            clonedStrokes.Transform(move, true);
                            strokesList.Add(clonedStrokes);
                        }
                        dlg.SetTexts(charRecognizer.Recognize(strokesList));
                    }
                }
                catch (Exception e) {
                }
                // If recognition threw, the dialog still opens with no suggestions. Cancelling or
                // picking an empty text ends the method here, after the finally block has run.
                if ((dlg.ShowDialog() != true) || (string.IsNullOrEmpty(dlg.SelectedText)))  {
                    return false;
                }

                //認識文字を表示するテキストボックスを作成
                TextDrawingObjectViewModel textObj = new TextDrawingObjectViewModel() {
                    Text = dlg.SelectedText,
                    FontFamilyName = TextDrawingObjectViewModel.GetDefaultFontFamilyName(),
                    FontStyle = SettingModel.UserProperties.CharRecognition.DefaultFontStyle,
                    Color = strokeObjs[0].Color,
                    IsHighlighter = strokeObjs[0].IsHighlighter,
                    IsSelected = true,
                    OwnerId = penId
                };

                // 文字のサイズを調整
                textObj.FontSize = textObj.CalculateFontSize(BackBuffer.DeviceContext, bounds.Size);
                // The font size is fitted to the size of the strokes' bounds, and it never goes
                // below _minFontSize.
                textObj.FontSize = Math.Max(textObj.FontSize, (double)_minFontSize);

                Rectangle bound = Screen.PrimaryScreen.Bounds;      // 表示範囲
                Rect destBounds = textObj.CalculateBounds(BackBuffer.DeviceContext, bounds.Location.ToWindowsPoint());

                // 大きな文字は横に広げる
                if( destBounds.Width > bound.Width ){
                    Rect maxBounds = new Rect( destBounds.X, destBounds.Y, bound.Width, bound.Height  );
                    destBounds = textObj.LayoutText(BackBuffer.DeviceContext, maxBounds);
                }

                // Keeps the text on the primary screen, at least 10 px from the right and bottom
                // edges. Example: screen width 1920, text width 300, X 1700 gives min(1700, 1610)
                // = 1610.
                destBounds.X = Math.Min(Math.Max(destBounds.X, 0), bound.Right - destBounds.Width - 10);
                destBounds.Y = Math.Min(Math.Max(destBounds.Y, 0), bound.Bottom - destBounds.Height - 10);
                textObj.OriginalBounds = destBounds;
                textObj.Bounds = textObj.OriginalBounds;

                //すべての描画オブジェクトを選択解除
                UnselectAll(penId);

                //作成した描画オブジェクトをEditHistoryに記録
                EditHistoryGroup editHistories = new EditHistoryGroup();
                // hash is used as a set of groups that have already been removed, so a group
                // holding several recognized strokes is removed and recorded only once.
                var hash = new Dictionary<DrawingObjectGroupViewModel, DrawingObjectGroupViewModel>();
                // drawObjIndex is the z-order slot of the earliest stroke, or of its group, taken
                // before anything is removed. It is -1 if the object is not on the page.
                int drawObjIndex = -1;
                var firstObj = strokeObjs[0];
                if (firstObj.OwnerGroup != null) {
                    if (!hash.ContainsKey(firstObj.OwnerGroup)) {
                        drawObjIndex = _drawPage.DrawingObjects.IndexOf(firstObj.OwnerGroup);
                    }
                }
                else {
                    drawObjIndex = _drawPage.DrawingObjects.IndexOf(firstObj);
                }
                // The loop walks from the latest stroke to the earliest. Each removal entry
                // records the object's index just before it is taken out, so undo can put it back
                // in the same slot.
                for (int i = strokeObjs.Count - 1; i >= 0; i--) {
                    var obj = strokeObjs[i];
                    if (obj.OwnerGroup != null) {
                        if (!hash.ContainsKey(obj.OwnerGroup)) {
                            var entry = new RemoveDrawingObjectEditHistoryEntry(obj.OwnerGroup);
                            var index = _drawPage.DrawingObjects.IndexOf(obj.OwnerGroup);
                            if (index >= 0) {
                                entry.Index = index;
                            }
                            _drawPage.RemoveDrawingObject(obj.OwnerGroup, false);
                            editHistories.Add(entry);
                            hash.Add(obj.OwnerGroup, obj.OwnerGroup);
                        }
                    }
                    else {
                        var entry = new RemoveDrawingObjectEditHistoryEntry(obj);
                        var index = _drawPage.DrawingObjects.IndexOf(obj);
                        if (index >= 0) {
                            entry.Index = index;
                        }
                        _drawPage.RemoveDrawingObject(obj, false);
                        editHistories.Add(entry);
                    }
                }
                if (drawObjIndex >= 0) {
                    //文字認識に使用した手書きオブジェクトが置かれているインデックスに文字列表示用テキストボックスを配置
                    //取得したZ-Indexで差し込みが失敗した場合、文字列バウンディングボックスを追加する
                    try
                    {
                        // The index was taken before the removals, so it can now be past the end
                        // of the list. Example: [A,S1,B,S2] with S1 at 1 becomes [A,B], and
                        // inserting at 1 gives [A,T,B]. If the first stroke had been at index 3 of
                        // four objects, inserting at 3 into two would throw, and the text is
                        // appended instead.
                        _drawPage.InsertDrawingObject(textObj, drawObjIndex, false);
                        editHistories.Add(new AddDrawingObjectEditHistoryEntry(textObj, drawObjIndex));
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        // 取得したZ-Indexが反映できない場合、文字列バウンディングボックスを追加する
                        _drawPage.AddDrawingObject(textObj, false);
                        editHistories.Add(new AddDrawingObjectEditHistoryEntry(textObj));
                    }
                }
                else {
                    _drawPage.AddDrawingObject(textObj, false);
                    editHistories.Add(new AddDrawingObjectEditHistoryEntry(textObj));
                }
                // All removals and the addition go into one history group, so a single undo brings
                // back the strokes and removes the text.
                _drawPage.AddEditHistory(editHistories);
            }
            finally {
                ptCharRecognizer.TouchDown -= RecognizeHandwriting_TouchDown;
                ptCharRecognizer.TouchUp -= RecognizeHandwriting_TouchUp;
                _mainWindow.EnableCapturePanel(true);
                _mainWindow.EnableRecorderPanel(true);
                _mainWindow.EnableEducationToolsPanel(true);
                MainWindowViewModel.IsShowCursor = false;
                mainViewModel.IgnorePenTouch = false;
                mainViewModel.IgnoreKeyboardShortCut = false;
            }
            return true;
        }
        /// <summary>
        /// When a pen touches down with its tip switch off and its select switch on, and it is not
        /// already in button mode, its settings are saved and it switches to the Select tool.
        /// </summary>
        private void RecognizeHandwriting_TouchDown(object sender, PenTouchEventArgs e)
        {
            var penInfo = Pens.GetPen(e.PenID);
            if(!penInfo.IsButtonSelectMode && !e.TipSwitch && e.ObjectSelectSwitch) {
                _prevPenInfo.AddPenInfo(penInfo);
                penInfo.SetDrawingTool(DrawingTool.Select, penInfo.ShapeType, false);
                penInfo.IsButtonSelectMode = true;

            }
        }
        /// <summary>
        /// When the select switch is released, the saved pen settings come back only if the tool is
        /// still Select. Button mode is cleared either way.
        /// </summary>
        private void RecognizeHandwriting_TouchUp(object sender, PenTouchEventArgs e)
        {
            var penInfo = Pens.GetPen(e.PenID);
            if(penInfo.IsButtonSelectMode && !e.ObjectSelectSwitch) {

                if(penInfo.Tool == DrawingTool.Select) {
                    _prevPenInfo.SetPrevious(Pens, penInfo.Id);
                }
                penInfo.IsButtonSelectMode = false;
            }
        }

        /// <summary>
        /// The same as the three-argument overload with the change recorded in the edit history.
        /// </summary>
        public void SetObjectsState(IEnumerable<DrawingObjectViewModel> objs, DrawingObjectState state) {
            SetObjectsState(objs, state, true);
        }

        /// <summary>
        /// Gives every object, and each direct member of a group, the new state. All changes go
        /// into one history group, added to the main view model's current page only when
        /// editHistory is true. A redraw is always signalled.
        /// </summary>
        public void SetObjectsState(IEnumerable<DrawingObjectViewModel> objs, DrawingObjectState state, bool editHistory) {
            var editHistories = new EditHistoryGroup();
            foreach (var obj in objs) {
                if (obj.Type == DrawingObjectType.Group) {
                    foreach (var groupObj in ((DrawingObjectGroupViewModel)obj).DrawingObjects) {
                        DrawingObjectViewModelExtensions.SetProperty(groupObj, editHistories, () => groupObj.State, state);
                    }
                }
                DrawingObjectViewModelExtensions.SetProperty(obj, editHistories, () => obj.State, state);
            }
            var viewModel = _mainWindow.DataContext as MainWindowViewModel;
            if (viewModel != null && editHistory) {
                viewModel.CurrentBoard.CurrentPage.AddEditHistory(editHistories);
            }
            _drawEvent.Set();
        }

        /// <summary>
        /// Returns the smallest rectangle that contains the bounds of all objects. Example:
        /// (0,0)-(10,10) and (5,-2)-(20,8) give Rect(0,-2,20,12). An empty list gives
        /// Rect(0,0,0,0).
        /// </summary>
        public Rect GetSelectObjectsRect(IList<DrawingObjectViewModel> drawObjs) {
            double x = 0, y = 0, x2 = 0, y2 = 0;
            for (int i = 0; i < drawObjs.Count; i++) {
                var drawObj = drawObjs[i];
                if (i == 0) {
                    x = drawObj.Bounds.TopLeft.X;
                    y = drawObj.Bounds.TopLeft.Y;
                    x2 = drawObj.Bounds.BottomRight.X;
                    y2 = drawObj.Bounds.BottomRight.Y;
                }
                else {
                    if (drawObj.Bounds.TopLeft.X < x)
                        x = drawObj.Bounds.TopLeft.X;
                    if (drawObj.Bounds.TopLeft.Y < y)
                        y = drawObj.Bounds.TopLeft.Y;
                    if (x2 < drawObj.Bounds.BottomRight.X)
                        x2 = drawObj.Bounds.BottomRight.X;
                    if (y2 < drawObj.Bounds.BottomRight.Y)
                        y2 = drawObj.Bounds.BottomRight.Y;
                }
            }
            return new Rect(x, y, x2 - x, y2 - y);
        }

        /// <summary>
        /// Returns a new list of the current page's selected objects, in page order. An empty list
        /// means nothing is selected.
        /// </summary>
        private List<DrawingObjectViewModel> GetSelectedObjects() {
            var objs = new List<DrawingObjectViewModel>();
            foreach (var obj in _drawPage.DrawingObjects) {
                if (obj.IsSelected)
                    objs.Add(obj);
            }
            return objs;
        }

    }
}
