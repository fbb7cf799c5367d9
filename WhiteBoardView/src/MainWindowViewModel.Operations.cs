/*
 * Handles editing and dialog operations for the main window view model: proportional resizing of
 * drawing objects, saving a window capture to an image file, the projector alert, the settings
 * dialog and pen color changes. The dialog and save paths share one pattern. They set
 * IgnorePenTouch and IgnoreKeyboardShortCut, show the cursor and disable the capture, recorder and
 * education tool panels. In a finally block they re-enable those panels and start
 * _delayIgnoreFalseTimer instead of clearing the ignore flags directly. The settings dialog and
 * projector alert also force any in-progress drawing, selection, menu touch, scroll and region
 * capture to finish first, so nothing is left half-done while the dialog is modal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Messaging;
using WpfApplicationFramework;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.View;
using Point = System.Windows.Point;
using Window = System.Windows.Window;

namespace WhiteBoard.View
{
    internal partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// オブジェクトの大きさを変更する
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="offsetOldSize"></param>
        /// <param name="offsetNewSize"></param>
        /// <param name="ratioX"></param>
        /// <param name="ratioY"></param>
        private void ChangeDrawingObjectBounds(DrawingObjectViewModel obj, System.Drawing.Size offsetOldSize, System.Drawing.Size offsetNewSize, double ratioX, double ratioY)
        {
            // Text objects are flagged so that they scale by ratioX on both axes, keeping their
            // aspect ratio; other objects scale each axis by its own ratio.
            bool rateFlag = false;
            if (obj.Type == DrawingObjectType.Text)
            {
                rateFlag = true;
            }
            Rect rect = obj.Bounds;
            // The position is mapped by removing the old offset, scaling, then adding the new
            // offset. For example, Left 110, old offset width 10, ratioX 2 and new offset width 20
            // give (110 - 10) * 2 + 20 = 220.
            rect.X = ((obj.Bounds.Left - offsetOldSize.Width) * ratioX) + offsetNewSize.Width;
            rect.Y = ((obj.Bounds.Top - offsetOldSize.Height) * ratioY) + offsetNewSize.Height;
            if (rateFlag)
            {
                // 文字のみ縦横比指定変更
                rect.Width = obj.Bounds.Width * ratioX;
                // Height deliberately uses ratioX. A 40x20 text box with ratioX 1.5 and ratioY 2
                // becomes 60x30, not 60x40.
                rect.Height = obj.Bounds.Height * ratioX;
            }
            else
            {
                rect.Width = obj.Bounds.Width * ratioX;
                rect.Height = obj.Bounds.Height * ratioY;
            }

            // 文字のリサイズフラグを立てる(つながっちゃう文字を改行するため)
            if (obj.Type == DrawingObjectType.Text && rect != obj.Bounds)
            {
                ((TextDrawingObjectViewModel)obj).IsResized = true;
            }
            // The IsResized check above compares rect with the old Bounds, so it must run before
            // this assignment overwrites them.
            obj.Bounds = rect;

            // Start and end points are rescaled by ratioX and ratioY alone, without offsetOldSize
            // or offsetNewSize, and the line's Bounds are then rebuilt from those points.
            if (obj.Type == DrawingObjectType.Shape && ((ShapeDrawingObjectViewModel)obj).ShapeType == ShapeType.Line)
            {
                LineDrawingObjectViewModel line = (LineDrawingObjectViewModel)obj;
                // These flags record, before scaling, whether the line is horizontal or vertical
                // at whole-pixel level. For example, Y values of 10.2 and 10.9 both floor to 10,
                // so the line counts as horizontal.
                bool heightFlag = ((int)Math.Floor(line.StartPosition.Y) == (int)Math.Floor(line.EndPosition.Y));
                bool widthFlag = ((int)Math.Floor(line.StartPosition.X) == (int)Math.Floor(line.EndPosition.X));
                line.StartPosition = new Point(line.StartPosition.X * ratioX, line.StartPosition.Y * ratioY);
                line.EndPosition = new Point(line.EndPosition.X * ratioX, line.EndPosition.Y * ratioY);
                // After scaling, fractional differences could drift apart, so the end point is
                // snapped back onto the start point's Y (or X below) to keep the line exactly
                // horizontal or vertical.
                if (heightFlag)
                {
                    line.EndPosition = new Point(line.EndPosition.X, line.StartPosition.Y);
                }
                if (widthFlag)
                {
                    line.EndPosition = new Point(line.StartPosition.X, line.EndPosition.Y);
                }
                // The end position passes through GetRevisedEndPosition before the bounds are
                // derived from it, so newRect reflects the revised point.
                line.EndPosition = LineDrawingObjectViewModel.GetRevisedEndPosition(line.StartPosition, line.EndPosition);
                Rect newRect = new Rect(line.StartPosition, line.EndPosition);
                // A Rect built from two points on a horizontal or vertical line has a zero height
                // or width. With start (5,10) and end (50,10) the result is 45x0, which the clamp
                // turns into 45x1.
                newRect.Width = Math.Max(newRect.Width, 1.0);
                newRect.Height = Math.Max(newRect.Height, 1.0);
                line.Bounds = newRect;
            }
            else if (obj.Type == DrawingObjectType.Group)
            {
                // The group's own Bounds were already changed above; each child is then recursed
                // with the same offsets and ratios, and nested groups recurse further.
                DrawingObjectGroupViewModel group = (DrawingObjectGroupViewModel)obj;
                foreach (DrawingObjectViewModel changeObj in group.DrawingObjects)
                {
                    ChangeDrawingObjectBounds(changeObj, offsetOldSize, offsetNewSize, ratioX, ratioY);
                }
            }
        }

        /// <summary>
        /// 作図状態になっている図形の確定。
        /// </summary>
        public void ForceCompleteDrawingObjects()
        {
            // Delegates completion of in-progress drawing objects to the main form.
            _mainForm.CompleteDrawingObjects();
        }

        /// <summary>
        /// ウィンドウ画像を保存します。
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="formatType"></param>
        public void SaveWindowImage(IntPtr hwnd, PictureFileFormatType formatType)
        {
            // GetTempFileName creates an empty temporary file whose path receives the native
            // window capture; the finally block deletes it whatever the outcome.
            string tempPath = Path.GetTempFileName();

            try
            {
                // Pen, touch and shortcut input are suppressed while the capture and save run.
                this.IgnorePenTouch = true;
                this.IgnoreKeyboardShortCut = true;

                IsShowCursor = true;

                this._mainForm.MainWindow.EnableCapturePanel(false);
                this._mainForm.MainWindow.EnableRecorderPanel(false);
                this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                // 保存ファイルパス生成
                string path;
                // The free-space minimum is 10 * 1024 * 1024 = 10,485,760 bytes. If the check
                // fails, the method returns without a message here, but the finally block still
                // deletes the temp file and restores the panels.
                long writableMinSize = 1024 * 1024 * 10; // 10MB
                if (!CheckDocumentDirectoryPath(SettingModel.UserProperties.General.DocumentDirectoryPath, writableMinSize))
                {
                    return;
                }
                FileType type;
                // Unknown formats fall back to JPEG, so type is always one of the three cases
                // handled by the extension switch below.
                switch (formatType)
                {
                    case PictureFileFormatType.JPEG: type = FileType.JPEG; break;
                    case PictureFileFormatType.PNG: type = FileType.PNG; break;
                    case PictureFileFormatType.BMP: type = FileType.BMP; break;
                    default: type = FileType.JPEG; break;
                }

                string ext;
                switch (type)
                {
                    case FileType.JPEG: ext = ".jpg"; break;
                    case FileType.PNG: ext = ".png"; break;
                    case FileType.BMP: ext = ".bmp"; break;
                    default: throw new ArgumentException("Invalid file type.");
                }

                // The target file name is built by CreateUniqueFilePath from the document
                // directory, the extension and the current time.
                path = CreateUniqueFilePath(SettingModel.UserProperties.General.DocumentDirectoryPath, ext, DateTime.Now);
                // 一時ファイルの画像データ出力

                int ret = PInvokeUtil.SaveWindowImage(tempPath, hwnd, IntPtr.Zero);
                // A negative return from the native capture is treated as failure; the
                // Win32Exception is caught below and reported as a save failure.
                if (ret < 0)
                {
                    throw new Win32Exception(ret);
                }

                // 保存
                using (var fileStream = new FileStream(tempPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad makes EndInit read the whole image into memory, so the stream can be
                    // closed by the using block and the temp file deleted afterwards.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = fileStream;
                    image.EndInit();
                    SavePictureFile(image, path, type);
                }

                // The success message is shown only when every step above completed without an
                // exception.
                Messenger.RaiseInformationMessage(Resource.String.Message.FileSaved, null, MessageBoxImage.Asterisk);
            }
            catch (Exception)
            {
                // Any exception from the capture, decode or save is reported with the failure
                // message and not rethrown.
                Messenger.RaiseInformationMessage(Resource.String.Message.Error.FileSaveFailed, null, MessageBoxImage.Hand);
            }
            finally
            {
                // Deletion errors are swallowed so that the panel restore and timer start below
                // always run.
                try
                {
                    File.Delete(tempPath);
                }
                catch (Exception)
                {
                }
                this._mainForm.MainWindow.EnableCapturePanel(true);
                this._mainForm.MainWindow.EnableRecorderPanel(true);
                this._mainForm.MainWindow.EnableEducationToolsPanel(true);

                // The cursor returns to IsPrevShowCursor here, whereas
                // ShowProjectorConnectionAlert and ShowSettingDialog set it to false.
                IsShowCursor = IsPrevShowCursor;

                // The ignore flags are left set; the delay timer is started instead of resetting
                // them here.
                _delayIgnoreFalseTimer.Start();
            }
        }

        /// <summary>
        /// ペン入力無視状態および無効にするキーボードショートカットの状態を強制設定します。
        /// </summary>
        internal void ForceEnabledIgnorePen(bool enebled)
        {
            // Enabling sets the ignore flags and force-finishes drawing, selection, menu touch,
            // scroll and region capture, then decides auto grouping, so no operation stays
            // half-done while input is ignored.
            if (enebled)
            {
                this.IgnorePenTouch = true;
                this.IgnoreKeyboardShortCut = true;

                Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                this._mainForm.MainWindow.CancelMenuTouchDown();
                this._mainForm.ForceCompleteScroll();
                this._mainForm.CancelRegionCapture();
                this.AutoGroupingObjectDecide();
            }
            else
            {
                // Disabling clears both flags immediately, without going through the delay timer.
                this.IgnorePenTouch = false;
                this.IgnoreKeyboardShortCut = false;
            }
        }

        /// <summary>
        /// キャプチャパネルの使用可能状態を強制設定します。
        /// </summary>
        internal void EnableCapturePanel(bool enebled)
        {
            this._mainForm.MainWindow.EnableCapturePanel(enebled);
        }

        /// <summary>
        /// 録画パネルの使用可能状態を強制設定します。
        /// </summary>
        internal void EnableRecorderPanel(bool enebled)
        {
            this._mainForm.MainWindow.EnableRecorderPanel(enebled);
        }

        /// <summary>
        /// 教育ツールパネルの使用可能状態を強制設定します。
        /// </summary>
        internal void EnableEducationToolsPanel(bool enebled)
        {
            this._mainForm.MainWindow.EnableEducationToolsPanel(enebled);
        }

        /// <summary>
        /// プロジェクタ接続確認ダイアログを表示する
        /// </summary>
        internal void ShowProjectorConnectionAlert(Window owner)
        {
            // The finally block restores the panels and starts the delay timer even if the message
            // box throws.
            try
            {
                this.IgnorePenTouch = true;
                this.IgnoreKeyboardShortCut = true;

                IsShowCursor = true;

                this._mainForm.MainWindow.EnableCapturePanel(false);
                this._mainForm.MainWindow.EnableRecorderPanel(false);
                this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                this._mainForm.MainWindow.CancelMenuTouchDown();
                this._mainForm.ForceCompleteScroll();
                this._mainForm.CancelRegionCapture();
                this.AutoGroupingObjectDecide();

                // DisplayPosition is saved before Show and put back afterwards, so later message
                // boxes see the same value as before this dialog.
                Point? prev = MessageBox.DisplayPosition;
                MessageBox.Show(owner, Resource.String.Message.Warning.ProjectorConnected, null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                MessageBox.DisplayPosition = prev;
            }
            finally
            {
                _delayIgnoreFalseTimer.Start();

                IsShowCursor = false;

                this._mainForm.MainWindow.EnableCapturePanel(true);
                this._mainForm.MainWindow.EnableRecorderPanel(true);
                this._mainForm.MainWindow.EnableEducationToolsPanel(true);
            }
        }

        /// <summary>
        /// ペン入力無視タイミング取り消しタイマーを開始します。
        /// </summary>
        public void StartDelayIgnoreFalseTimer()
        {
            // The timer is checked for null before starting; the other methods here call Start on
            // it directly.
            if (this._delayIgnoreFalseTimer != null)
            {
                this._delayIgnoreFalseTimer.Start();
            }
        }

        /// <summary>
        /// Expects parameters[0] to be a PenID and an optional int tab index at parameters[2];
        /// parameters[1] is not read here.
        /// </summary>
        private void ShowSettingDialog(CommandParameterCollection parameters)
        {
            try
            {
                // This early return happens before any state changes, but the finally block still
                // runs, so the timer starts, the cursor is hidden and the panels are re-enabled
                // anyway.
                if (parameters == null || parameters.Count == 0)
                {
                    return;
                }

                var id = (PenID)parameters[0];
                int settingTabIndexInitialValue = parameters.Count >= 3 ? (int)parameters[2] : 0;

                this.IgnorePenTouch = true;
                this.IgnoreKeyboardShortCut = true;
                IsShowCursor = true;

                this._mainForm.MainWindow.EnableCapturePanel(false);
                this._mainForm.MainWindow.EnableRecorderPanel(false);
                this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                this._mainForm.MainWindow.CancelMenuTouchDown();
                this._mainForm.ForceCompleteScroll();
                this._mainForm.CancelRegionCapture();
                this.AutoGroupingObjectDecide();

                // IsCudEnabled is true only when the view model's current flag matches the saved
                // setting. HasDrawingObjects counts objects on the Color board, whichever board is
                // current.
                var viewModel = new Dialog.SettingDialogViewModel(this)
                {
                    InitialSelectedTabIndex = settingTabIndexInitialValue
                    ,IsPenExtensionEnabled = false
                    ,IsCudEnabled = this.IsCudEnabled == WhiteBoard.Model.Settings.SettingModel.UserProperties.General.IsCudEnabled
                    ,HasDrawingObjects = _boards[DrawingBoardType.Color].GetDrawingObjectCount() > 0
                };
                viewModel.SettingApplied += this.SettingApplied;

                // 複数ページ管理時は左設定固定
                if (CurrentBoardType == DrawingBoardType.PowerPoint)
                {
                    viewModel.IsMenuDisplaySideChangeable = false;
                }

                // For a pen, the extension option becomes enabled only when the adapter version
                // query succeeds with a value above 256 and some pen with a nonnegative ID has
                // CanUsePenSetting. Any exception leaves it false.
                if (id.IsPen)
                {
                    var ptm = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
                    try
                    {
                        ushort version;
                        if (ptm.TryGetPBAdapterVersion(14603u, out version))
                        {
                            if (version > 256)
                            {
                                bool ext = false;
                                foreach (PenInfo pen in this.Pens)
                                {
                                    if (pen.Id.ID >= 0 && pen.CanUsePenSetting)
                                    {
                                        ext = true;
                                        break;
                                    }
                                }
                                viewModel.IsPenExtensionEnabled = ext;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                viewModel.IsPenPressureEnabled = false;
                // Pressure support is checked only on Windows 7 or later; a failed pen lookup
                // leaves it false.
                if (Environment.OSVersion.IsWindows7orLater())
                {
                    try
                    {
                        var pen = this.Pens.GetPen(id);
                        viewModel.IsPenPressureEnabled = pen.CanUsePenPressure;
                    }
                    catch (Exception)
                    {
                    }
                }

                // When pressure is unavailable, the options that depend on it are forced off.
                if (!viewModel.IsPenPressureEnabled)
                {
                    viewModel.IsUsingPenPressure = false;
                    viewModel.IsPressureFactorSmoothingEnabled = false;
                }

                if (PenTouchMonitorUtil.IsExistHidDevice(HidDeviceID.PBPenAdapter2))
                {
                    viewModel.IsMousePenConnected = true;
                }

                if (PenTouchMonitorUtil.IsTouchFrameDeviceConnected() || PenTouchMonitorUtil.IsLFBDeviceConnected() || PenTouchMonitorUtil.IsProjectorDeviceConnected())
                {
                    viewModel.IsMenuTabAutoHideEnabled2 = false;
                }

                // The pen tab is hidden when an LFB or projector device is connected, and an
                // initial tab index of 0 is moved to 1.
                if (PenTouchMonitorUtil.IsLFBDeviceConnected() || PenTouchMonitorUtil.IsProjectorDeviceConnected())
                {
                    viewModel.IsHidePenTab = true;
                    if (viewModel.InitialSelectedTabIndex == 0)
                    {
                        viewModel.InitialSelectedTabIndex = 1;
                    }
                }

                if (PenTouchMonitorUtil.IsCUDDeviceConnected())
                {
                    viewModel.IsHideCudMark = true;
                }
                else
                {
                    viewModel.IsHideCudMark = false;
                }

                // The gesture tab is hidden on older systems or when no touch frame, LFB or
                // projector device is present. An index of 1 then moves to 2 if the pen tab is
                // hidden, otherwise to 0. For example, before Windows 7 with a projector
                // connected, the index goes from 0 to 1 above and then to 2 here.
                if (!Environment.OSVersion.IsWindows7orLater() || (!PenTouchMonitorUtil.IsTouchFrameDeviceConnected() && !PenTouchMonitorUtil.IsLFBDeviceConnected() && !PenTouchMonitorUtil.IsProjectorDeviceConnected()))
                {
                    viewModel.IsHideGestureTab = true;
                    if (viewModel.InitialSelectedTabIndex == 1)
                    {
                        if(viewModel.IsHidePenTab)
                        {
                            viewModel.InitialSelectedTabIndex = 2;
                        }
                        else
                        {
                            viewModel.InitialSelectedTabIndex = 0;
                        }
                    }
                }

                if (!viewModel.IsHideGestureTab)
                {
                    viewModel.UpdateCanUseGestureProperty();
                    viewModel.UpdateCanUsePalmEraserProperty();
                }

                viewModel.LatestOutputDirectory = LatestOutputDirectory;

                // These settings are snapshotted before the modal dialog so that changes can be
                // detected after it closes.
                Color? backgroundColor = SettingModel.UserProperties.General.MasterBackgroundColor;
                int backgroundTemplateNumber = SettingModel.UserProperties.General.MasterBackgroundTemplateNumber;
                string documentDirectoryPath = SettingModel.UserProperties.General.DocumentDirectoryPath;
                bool isCudEnabled = SettingModel.UserProperties.General.IsCudEnabled;

                // Raise blocks until the modal settings dialog closes; retMessage is its boolean
                // result.
                bool retMessage = this.Messenger.Raise(new WpfApplicationFramework.Messaging.Message.ModalDialogMessage(viewModel, "Setting")
                {
                    IsOwned = false,
                });

                // The handler is detached once the dialog is closed, so the dialog view model no
                // longer refers to this instance.
                viewModel.SettingApplied -= this.SettingApplied;

                // A positive result with a changed CUD setting executes the exit command with
                // true; the remaining updates are skipped, though the finally block still runs.
                if (retMessage && isCudEnabled != SettingModel.UserProperties.General.IsCudEnabled)
                {
                    AppExitCommand.Execute(new CommandParameterCollection(new[] { (object)true }));
                    return;
                }

                // The background refresh runs only on the Color board and only when the master
                // color or template number changed.
                if (CurrentBoardType == DrawingBoardType.Color)
                {
                    if (backgroundColor != SettingModel.UserProperties.General.MasterBackgroundColor ||
                        backgroundTemplateNumber != SettingModel.UserProperties.General.MasterBackgroundTemplateNumber)
                    {
                        var curPage = this.CurrentBoard.CurrentPage;
                        curPage.RaisePropertyChanged(() => curPage.BackgroundType);
                        curPage.RaisePropertyChanged(() => curPage.BackgroundSwitchColor);
                        curPage.RaisePropertyChanged(() => curPage.BackgroundSwitchTemplateNumber);
                        // ↓は再描画させるために後に置く必要がある
                        curPage.RaisePropertyChanged(() => curPage.MasterBackgroundColor);
                        curPage.RaisePropertyChanged(() => curPage.MasterBackgroundTemplateNumber);
                        this.Messenger.Raise(new DrawingViewUpdateMessage());

                        // 変更されたMasterで描かれているサムネイルを更新する
                        var pages = this.CurrentBoard.Pages;
                        List<int> updatePages = new List<int>();
                        // Only pages whose BackgroundType is None are collected. For example, if
                        // pages 0 and 2 are None and page 1 is not, the list is [0, 2].
                        for (int i = 0; i < pages.Count; i++)
                        {
                            if (pages[i].BackgroundType == BackgroundType.None)
                            {
                                updatePages.Add(i);
                            }
                        }
                        this.PageThumbnailListViewModel.UpdateThumbnails(false, updatePages);
                    }
                }

                // When the document directory changes, the remembered output directory is cleared.
                if (documentDirectoryPath != SettingModel.UserProperties.General.DocumentDirectoryPath)
                {
                    this.LatestOutputDirectory = null;
                }

            }
            finally
            {
                // Whether the method returns early, exits or throws, the timer starts, the cursor
                // is hidden and the panels are re-enabled.
                _delayIgnoreFalseTimer.Start();

                IsShowCursor = false;

                this._mainForm.MainWindow.EnableCapturePanel(true);
                this._mainForm.MainWindow.EnableRecorderPanel(true);
                this._mainForm.MainWindow.EnableEducationToolsPanel(true);
            }
        }

        /// <summary>
        /// Expects a PenID at [0], a DrawingMenuPosition at [1], a Color at [2] and an optional
        /// bool modify flag at [3]; fewer than three parameters make this a no-op.
        /// </summary>
        private void ChangeColor(CommandParameterCollection parameters)
        {
            if (parameters == null || parameters.Count < 3)
            {
                return;
            }

            var id = (PenID)parameters[0];
            var menuPos = (DrawingMenuPosition)parameters[1];
            var color = (Color)parameters[2];
            var modify = (parameters.Count >= 4) ? (bool)parameters[3] : false;

            PenInfo pen = this.Pens.GetPen(id);
            // A pen in text insert mode keeps its color unchanged.
            if (pen.Tool == DrawingTool.TextInsert)
            {
                return;
            }

            this.AutoGroupingObjectDecide();

            // For non-drawing tools the pen is first switched to a drawing tool. The parameters
            // are id, None, then the tool. With modify set and a previous tool of Marker, HLMarker
            // or Shape, the list also holds that tool, a shape type (Ellipse if the previous
            // attribute was an ellipse, otherwise Line), true, and the previous highlighter flag
            // when a previous attribute exists. Otherwise the tool is Marker.
            if (pen.Tool == DrawingTool.Eraser || pen.Tool == DrawingTool.Select || pen.Tool == DrawingTool.Scroll || pen.Tool == DrawingTool.RegionCapture)
            {
                var parms = new CommandParameterCollection();
                parms.Add(id);
                parms.Add(DrawingMenuPosition.None);
                if (modify)
                {
                    if (pen.PrevTool == DrawingTool.Marker
                        || pen.PrevTool == DrawingTool.HLMarker
                        || pen.PrevTool == DrawingTool.Shape)
                    {
                        parms.Add(pen.PrevTool);

                        var shapeType = ShapeType.Line;
                        if (pen.PrevDrawingAttribute != null
                            && pen.PrevDrawingAttribute.Type == DrawingAttributeType.Ellipse)
                        {
                            shapeType = ShapeType.Ellipse;
                        }
                        parms.Add(shapeType);

                        parms.Add(true);
                        if (pen.PrevDrawingAttribute != null)
                        {
                            parms.Add(pen.PrevDrawingAttribute.IsHighlighter);
                        }
                    }
                    else
                    {
                        parms.Add(DrawingTool.Marker);
                    }
                }
                else
                {
                    parms.Add(DrawingTool.Marker);
                }
                this.DrawingToolChangeCommand.Execute(parms);
            }

            // The color is applied after any tool change, so it reaches the attribute that the
            // switch left on the pen.
            if (pen.DrawingAttribute != null)
            {
                // Highlighter attributes of the five listed kinds receive the color as Color2; a
                // highlighter of any other kind is left unchanged, while non-highlighters get
                // Color.
                if (pen.DrawingAttribute.IsHighlighter)
                {
                    var attr = pen.DrawingAttribute as StrokeDrawingAttribute;
                    if (attr != null)
                    {
                        attr.Color2 = color;
                    }
                    else
                    {
                        var attr2 = pen.DrawingAttribute as LineDrawingAttribute;
                        if (attr2 != null)
                        {
                            attr2.Color2 = color;
                        }
                        else
                        {
                            var attr3 = pen.DrawingAttribute as RectangleDrawingAttribute;
                            if (attr3 != null)
                            {
                                attr3.Color2 = color;
                            }
                            else
                            {
                                var attr4 = pen.DrawingAttribute as EllipseDrawingAttribute;
                                if (attr4 != null)
                                {
                                    attr4.Color2 = color;
                                }
                                else
                                {
                                    var attr5 = pen.DrawingAttribute as TriangleDrawingAttribute;
                                    if (attr5 != null)
                                    {
                                        attr5.Color2 = color;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    pen.DrawingAttribute.Color = color;
                }
            }

            // ActiveDrawingTool is rebuilt from the updated pen, and a change notification is
            // raised for it.
            this.ActiveDrawingTool = new DrawingToolInfo(pen);
            base.RaisePropertyChanged(() => ActiveDrawingTool);

            if (pen.Id.IsTouch && WhiteBoard.Model.Settings.SettingModel.UserProperties.Gesture.IsEnabled)
            {
                // タッチで色を変更しようとしていると判断して、選択状態を強制解除する。
                this.Messenger.Raise(new DrawingObjectAllUnselectMessage(pen.Id, "DrawingObject"));
            }
            // The original parameters, including the modify flag, are passed on to
            // TouchCommandRecursiveCall along with ColorChangeCommand.
            this.TouchCommandRecursiveCall(id, this.ColorChangeCommand, parameters);
        }
    }
}
