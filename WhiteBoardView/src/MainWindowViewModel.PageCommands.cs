/*
 * Provides the page-level commands that the main window's menus bind to: switching to desktop
 * mode, changing a color page's background by color, template or picture, clearing a page, moving
 * to the next or previous page or slide, and undo. Each getter builds a new DelegateCommand on
 * every read, so a command object keeps no state between uses. Most bodies follow one sequence:
 * set IgnorePenTouch and IgnoreKeyboardShortCut, disable the capture, recorder and education-tools
 * panels, and force-complete pending drawing, selection, menu touch, scroll and region capture
 * before doing the work. A finally block then starts _delayIgnoreFalseTimer and re-enables the
 * panels, while the ignore flags are left set here.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Input;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Messaging;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View;
using String = WhiteBoard.View.Resource.String;

namespace WhiteBoard.View
{
    internal partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Switches to desktop mode. It expects at least two parameters, a PenID at index 0 and a
        /// DrawingMenuPosition at index 1; only the position is passed on, to the menu manager.
        /// </summary>
        [ViewModelProperty("DesktopModeChangeCommand")]
        public ICommand DesktopModeChangeCommand
        {
            get
            {
                // CanExecute always returns true, so every guard for this command lives inside the
                // execute body.
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    // Switching while already on the desktop is a no-op, and no state is touched.
                    if (CurrentBoardType == DrawingBoardType.Desktop)
                    {
                        return;
                    }

                    // The casts below read indexes 0 and 1, so fewer than two parameters would
                    // throw; such calls are ignored instead.
                    if (parameters == null || parameters.Count < 2)
                    {
                        return;
                    }

                    // Called with 0. When it returns false, the switch is abandoned before any
                    // flag or panel has been changed, so nothing needs undoing.
                    if (!_mainForm.MainWindow.WaitForAnimateCompleteEvent(0))
                    {
                        return;
                    }

                    var id = (PenID)parameters[0];
                    var position = (Model.Settings.DrawingMenuPosition)parameters[1];

                    // These flags and panel changes are made before the try. The finally
                    // re-enables the panels, but it does not clear these flags; it only starts
                    // _delayIgnoreFalseTimer.
                    IgnorePenTouch = true;
                    IgnoreKeyboardShortCut = true;
                    _mainForm.MainWindow.EnableCapturePanel(false);
                    _mainForm.MainWindow.EnableRecorderPanel(false);
                    _mainForm.MainWindow.EnableEducationToolsPanel(false);
                    // NextBoardType names the pending target while the switch runs and is reset to
                    // None in the finally, even if a step throws.
                    this.NextBoardType = DrawingBoardType.Desktop;
                    try
                    {
                        // Pending strokes and selections are finished on the board being left,
                        // before any of its state is saved or the type changes.
                        Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        this.AutoGroupingObjectDecide();
                        Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
                        Messenger.Raise(new SubMenuCloseAllMessage());
                        // Thumbnail selection and scroll offset are written onto the board being
                        // left, so they are stored with that board.
                        this.CurrentBoard.SelectedPageThumbnailIndex = this.PageThumbnailListViewModel.SelectedPageIndex;
                        this.CurrentBoard.PageThumbnailViewScrollOffset = this.PageThumbnailListViewModel.ScrollOffset;
                        // A PowerPoint board has its slide show suspended before desktop mode
                        // takes over.
                        if (CurrentBoardType == DrawingBoardType.PowerPoint)
                        {
                            var powerpoint = CurrentBoard as PowerPointDrawingBoardViewModel;
                            powerpoint.SuspenSlideShow();
                        }
                        // ShowThumbnailView can write back to the board's PageThumbnailViewType.
                        // Saving it here and reassigning it after hiding the view keeps the
                        // board's stored view type from becoming None.
                        var oldType = this.CurrentBoard.PageThumbnailViewType;
                        this.PageThumbnailListViewModel.ShowThumbnailView(PageThumbnailViewType.None, false);
                        this.CurrentBoard.PageThumbnailViewType = oldType;
                        // Menu open states are stored on the current board. This must happen
                        // before CurrentBoardType changes, because every write here targets
                        // CurrentBoard.
                        this.CurrentBoard.IsLeftMenuOpen = IsLeftMenuOpen;
                        this.CurrentBoard.IsRightMenuOpen = IsRightMenuOpen;
                        // This is assigned only after all of the per-board state above has been
                        // saved.
                        CurrentBoardType = DrawingBoardType.Desktop;
                        MenuVisibleManager.Instance.ChangeBoardType(false, position);
                        this.UpdateMagnifierDialog();
                    }
                    finally
                    {
                        _delayIgnoreFalseTimer.Start();
                        this.NextBoardType = DrawingBoardType.None;
                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                }, parameters => true);
            }
        }

        /// <summary>
        /// Applies ChangeBackground with no arguments to the current page of a color board. Both
        /// execute and CanExecute require DrawingBoardType.Color.
        /// </summary>
        [ViewModelProperty("PageBackgroundChangeCommand")]
        public ICommand PageBackgroundChangeCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (CurrentBoardType != DrawingBoardType.Color)
                    {
                        return;
                    }

                    // The as cast yields null if CurrentBoard is not a ColorDrawingBoardViewModel,
                    // and then nothing happens.
                    var cb = CurrentBoard as ColorDrawingBoardViewModel;
                    if (cb != null)
                    {
                        Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        this.AutoGroupingObjectDecide();
                        cb.CurrentPage.ChangeBackground();
                    }
                }, () =>
                {
                    if (CurrentBoardType != DrawingBoardType.Color)
                    {
                        return false;
                    }

                    return true;
                });
            }
        }

        /// <summary>
        /// Changes the background of the current color page. Index 2 holds a Color or null, and an
        /// optional index 3 holds an int template id that defaults to -1; indexes 0 and 1 are not
        /// read here.
        /// </summary>
        [ViewModelProperty("PageBackgroundChangeCommand2")]
        public ICommand PageBackgroundChangeCommand2
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    if (parameters == null || parameters.Count < 3)
                    {
                        return;
                    }

                    if (CurrentBoardType != DrawingBoardType.Color)
                    {
                        return;
                    }

                    // A null parameter leaves col null, and that null is passed through to
                    // ChangeBackground unchanged.
                    System.Windows.Media.Color? col = null;
                    if (parameters[2] != null)
                    {
                        col = (System.Windows.Media.Color)parameters[2];
                    }

                    // Transparent is only accepted together with a template. For example, [a, b,
                    // Transparent] gives templateId -1 and the command returns, while [a, b,
                    // Transparent, 3] goes ahead with template 3.
                    int templateId = (parameters.Count >= 4) ? (int)parameters[3] : -1;
                    if (col != null && col == System.Windows.Media.Colors.Transparent)
                    {
                        if (templateId < 0)
                        {
                            return;
                        }
                    }

                    var cc = CurrentBoard as ColorDrawingBoardViewModel;
                    if (cc != null)
                    {
                        Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        this.AutoGroupingObjectDecide();

                        // The page changes first and then only the thumbnail at the current index
                        // is refreshed, which makes the new background visible in the thumbnail
                        // list.
                        cc.CurrentPage.ChangeBackground(col, templateId);
                        this.PageThumbnailListViewModel.UpdateThumbnails(false, cc.CurrentPageIndex);
                    }
                }, parameters =>
                {
                    if (parameters == null || parameters.Count < 3)
                    {
                        return false;
                    }

                    if (CurrentBoardType != DrawingBoardType.Color)
                    {
                        return false;
                    }

                    return true;
                });
            }
        }

        /// <summary>
        /// Lets the user pick one image file and copies it as a PNG into the project temporary
        /// directory. The copy becomes the current page's BackgroundFileName, and then
        /// ChangeBackground is applied with the color and template taken from the parameters.
        /// </summary>
        [ViewModelProperty("PageBackgroundChangePictureSelect")]
        public ICommand PageBackgroundChangePictureSelect
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    if (this.CurrentBoard == null || this.CurrentBoard.CurrentPage == null)
                    {
                        return;
                    }

                    // The color and template rules match PageBackgroundChangeCommand2: a
                    // Transparent color with no template id of 0 or more stops the command.
                    System.Windows.Media.Color? col = null;
                    if (parameters[2] != null)
                    {
                        col = (System.Windows.Media.Color)parameters[2];
                    }

                    int templateId = (parameters.Count >= 4) ? (int)parameters[3] : -1;
                    if (col != null && col == System.Windows.Media.Colors.Transparent)
                    {
                        if (templateId < 0)
                        {
                            return;
                        }
                    }

                    // The inner catch turns any exception from the dialog, checks or wait message
                    // into a FileLoadFailed_009 message. The outer finally then always restores
                    // the cursor and panels and starts the timer, including on the early returns
                    // below.
                    try
                    {
                        try
                        {
                            this.IgnorePenTouch = true;
                            this.IgnoreKeyboardShortCut = true;
                            // IsShowCursor is forced on while the file dialog is open and reset to
                            // false in the finally.
                            IsShowCursor = true;

                            _mainForm.MainWindow.EnableCapturePanel(false);
                            _mainForm.MainWindow.EnableRecorderPanel(false);
                            _mainForm.MainWindow.EnableEducationToolsPanel(false);

                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            _mainForm.MainWindow.CancelMenuTouchDown();
                            _mainForm.ForceCompleteScroll();
                            _mainForm.CancelRegionCapture();
                            this.AutoGroupingObjectDecide();

                            // The touch keyboard is started only when the user setting
                            // ShowTabletPCInputPanel is enabled.
                            if (Model.Settings.SettingModel.UserProperties.General.ShowTabletPCInputPanel)
                            {
                                Model.Service.TabTipsManager.StartTabTips();
                            }

                            // If the remembered directory no longer exists, it falls back to the
                            // default picture directory, and that fallback is stored in
                            // _initialImageDirectory.
                            if (!System.IO.Directory.Exists(this._initialImageDirectory))
                            {
                                this._initialImageDirectory = Model.Application.ApplicationModel.DefaultPictureDirectoryPath;
                            }
                            // The messenger returns the selected paths. The filter is the
                            // localized label followed by a pattern for jpg, jpeg, png and bmp
                            // files.
                            string[] selectedFiles = this.Messenger.Raise<string[]>(new WpfApplicationFramework.Messaging.Message.IO.OpenFileSelectionMessage
                            {
                                Title = String.Menu.ToolTip.ImageImport,
                                Filter = string.Format("{0}(*.jpg,*.jpeg,*.png,*.bmp)|*.jpg;*.jpeg;*.png;*.bmp", String.Label.ImageFileFilter),
                                AddExtension = true,
                                CheckPathExists = false,
                                DefaultExtension = ".jpg",
                                FilterIndex = 0,
                                InitialDirectory = this._initialImageDirectory
                            });

                            // A cancelled dialog (null) or anything other than exactly one file
                            // ends the command silently.
                            if (selectedFiles == null || selectedFiles.Length != 1)
                            {
                                return;
                            }

                            // A directory part longer than 200 characters is rejected with an
                            // error message. A 201-character folder path fails even if the file
                            // name itself is short.
                            if (System.IO.Path.GetDirectoryName(selectedFiles[0]).Length > 200)
                            {
                                this.Messenger.RaiseInformationMessage(String.Message.Error.FilePathTooLong_022, null, System.Windows.MessageBoxImage.Hand);
                                return;
                            }

                            // CheckPathExists is false on the dialog, so the file's existence is
                            // checked here instead.
                            if (!System.IO.File.Exists(selectedFiles[0]))
                            {
                                this.Messenger.RaiseInformationMessage(String.Message.Error.FileNotFound_010, null, System.Windows.MessageBoxImage.Hand);
                                return;
                            }

                            // The load and copy are packaged as an action and handed to
                            // WaitMessage below, which receives it through Execute.
                            Action<object> action = new Action<object>(param =>
                            {
                                // The stopwatch starts just before the sleep, so Elapsed is close
                                // to zero and the sleep lasts about WAITDLG_DISPLAY_DURATION, read
                                // as ticks and converted to milliseconds. A value of 10,000,000
                                // ticks would give 1,000 ms, and Math.Max clamps any negative
                                // result to 0.
                                Stopwatch sw = Stopwatch.StartNew();
                                System.Threading.Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - sw.Elapsed.Ticks) / TimeSpan.TicksPerMillisecond)));
                                sw.Stop();


                                var board = CurrentBoard.CurrentPage;
                                // The page is captured before the file is loaded, so the new
                                // BackgroundFileName lands on whichever page was current at this
                                // point.
                                var bitmap = System.Drawing.Image.FromFile(selectedFiles[0]);

                                var date = System.DateTime.Now;
                                // The name is the four-digit year followed by two-digit month,
                                // day, hour, minute and second, which gives 14 digits before .png.
                                // Two imports in the same second produce the same path.
                                var filename = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}.png",
                                                    date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
                                // The temporary directory is created on demand, because Save needs
                                // an existing folder.
                                if (!System.IO.Directory.Exists(Model.Application.ApplicationModel.ProjectTemporaryDirectoryPath))
                                {
                                    System.IO.Directory.CreateDirectory(Model.Application.ApplicationModel.ProjectTemporaryDirectoryPath);
                                }

                                string path = System.IO.Path.Combine(Model.Application.ApplicationModel.ProjectTemporaryDirectoryPath, filename);
                                // The image is always re-encoded as PNG, whatever its source
                                // format. It is disposed right after saving.
                                bitmap.Save(path, ImageFormat.Png);
                                bitmap.Dispose();
                                // BackgroundFileName is set before ChangeBackground runs, so that
                                // call sees the new file name.
                                board.BackgroundFileName = path;

                                var cb = CurrentBoard as ColorDrawingBoardViewModel;
                                cb.CurrentPage.ChangeBackground(col, templateId);
                            });

                            // The wait message shows PleaseWait with the application name as its
                            // caption and runs the action above through Execute.
                            Messenger.Raise(new WaitMessage()
                            {
                                Text = String.Message.PleaseWait,
                                Caption = String.Label.AppName,
                                Execute = action
                            });
                        }
                        catch (Exception)
                        {
                            // Failures are reported to the user instead of propagating out of the
                            // command; the finally still runs afterwards.
                            this.Messenger.RaiseInformationMessage(String.Message.Error.FileLoadFailed_009, null, System.Windows.MessageBoxImage.Hand);
                        }
                    }
                    finally
                    {
                        // IsShowCursor is reset here along with the panels, so a failed or
                        // cancelled import does not leave the cursor forced on.
                        _delayIgnoreFalseTimer.Start();
                        IsShowCursor = false;
                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                }, parameters =>
                {
                    if (parameters == null || parameters.Count < 3)
                    {
                        return false;
                    }

                    if (CurrentBoardType != DrawingBoardType.Color)
                    {
                        return false;
                    }

                    return true;
                });
            }
        }

        /// <summary>
        /// Asks for confirmation and then removes the drawing objects from the current page. It
        /// works on any board whose current page exists.
        /// </summary>
        [ViewModelProperty("PageClearCommand")]
        public ICommand PageClearCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // This guard repeats the CanExecute check, because Execute can be called
                    // directly without it.
                    if (this.CurrentBoard == null || this.CurrentBoard.CurrentPage == null)
                    {
                        return;
                    }

                    try
                    {
                        this.IgnorePenTouch = true;
                        this.IgnoreKeyboardShortCut = true;
                        // IsShowModalDialog stays true for as long as the confirmation box may be
                        // open, and it is cleared in the finally.
                        _mainForm.ManipulationController.IsShowModalDialog = true;
                        IsShowCursor = true;

                        _mainForm.MainWindow.EnableCapturePanel(false);
                        _mainForm.MainWindow.EnableRecorderPanel(false);
                        _mainForm.MainWindow.EnableEducationToolsPanel(false);

                        // Pending strokes and selections are completed before the question is
                        // asked, so the clear also covers the object being drawn.
                        Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        this.AutoGroupingObjectDecide();

                        var result = this.Messenger.RaiseConfirmationMessage(String.Message.AskPageClear, null, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                        // Any answer other than Yes leaves the page untouched; the finally still
                        // restores every flag.
                        if (result != System.Windows.MessageBoxResult.Yes)
                        {
                            return;
                        }

                        // Clears the page with false as its argument, then raises
                        // DrawingViewUpdateMessage so the view is redrawn.
                        CurrentBoard.CurrentPage.ClearDrawingObject(false);
                        Messenger.Raise(new DrawingViewUpdateMessage());
                    }
                    finally
                    {
                        IsShowCursor = false;
                        _delayIgnoreFalseTimer.Start();
                        _mainForm.ManipulationController.IsShowModalDialog = false;
                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                }, () =>
                {
                    if (this.CurrentBoard == null || this.CurrentBoard.CurrentPage == null)
                    {
                        return false;
                    }

                    return true;
                });
            }
        }

        /// <summary>
        /// Moves forward one page, or one slide on a PowerPoint board. Parameters are optional by
        /// position: a PenID, a menu position and a saveCurrentPage flag, which default to Empty,
        /// None and true.
        /// </summary>
        [ViewModelProperty("PageNextCommand")]
        public ICommand PageNextCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    var currentBoard = CurrentBoard;
                    if (currentBoard == null)
                    {
                        return;
                    }

                    this.IgnorePenTouch = true;
                    this.IgnoreKeyboardShortCut = true;

                    try
                    {
                        // Each parameter is read only when the count reaches its index. For
                        // example, a collection holding just a PenID gives position None and
                        // saveCurrentPage true.
                        PenID penId = (parameters.Count >= 1) ? (PenID)parameters[0] : PenID.Empty;
                        Model.Settings.DrawingMenuPosition position = (parameters.Count >= 2) ? (Model.Settings.DrawingMenuPosition)parameters[1] : Model.Settings.DrawingMenuPosition.None;
                        bool saveCurrentPage = (parameters.Count >= 3) ? (bool)parameters[2] : true;

                        _mainForm.MainWindow.EnableCapturePanel(false);
                        _mainForm.MainWindow.EnableRecorderPanel(false);
                        _mainForm.MainWindow.EnableEducationToolsPanel(false);

                        Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        this.AutoGroupingObjectDecide();

                        // PowerPoint boards activate the slide window, advance with Next and
                        // restart the menu auto-hide timer. Every other board moves to
                        // CurrentPageIndex + 1, saving the current page when saveCurrentPage is
                        // true.
                        if (currentBoard.Type == DrawingBoardType.PowerPoint)
                        {
                            _mainForm.PPTSlideWindowActivate();
                            var pb = currentBoard as PowerPointDrawingBoardViewModel;
                            pb.Next();

                            var autoHideControl = _mainForm.MainWindow.MenuTabAutoHideControl;
                            if (autoHideControl != null)
                            {
                                autoHideControl.RestartTimer();
                            }
                        }
                        else
                        {
                            currentBoard.TransitionPage(currentBoard.CurrentPageIndex + 1, saveCurrentPage);
                        }

                        // When a pen is given and its tool is Scroll, and the new page's
                        // magnification is exactly 1, that pen is switched to Marker through
                        // DrawingToolChangeCommand.
                        if (!penId.IsEmpty)
                        {
                            PenInfo penInfo = this.Pens.GetPen(penId);
                            if (penInfo.Tool == DrawingTool.Scroll)
                            {
                                if (currentBoard.CurrentPage.Magnification == 1)
                                {
                                    DrawingToolChangeCommand.Execute(new CommandParameterCollection() { penId, Model.Settings.DrawingMenuPosition.None, DrawingTool.Marker });
                                }
                            }
                        }

                        // Makes WPF re-evaluate CanExecute, so the next and back buttons update
                        // after the index changes.
                        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                        _mainForm.SetForeground();
                        // The menu button states for page transition, zoom and edit history are
                        // refreshed, since all three depend on the page now shown.
                        Messenger.Raise(new MenuButtonStateUpdateMessage("PageTransition"));
                        Messenger.Raise(new MenuButtonStateUpdateMessage("Zoom"));
                        Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
                    }
                    finally
                    {
                        _delayIgnoreFalseTimer.Start();
                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                }, parameters =>
                {
                    // Returns false with no board or on the desktop. On a color board it returns
                    // false at the last page, where CurrentPageIndex + 1 >= MaxPageCount: with 10
                    // pages allowed, index 9 gives 10 >= 10. PowerPoint and other board types are
                    // always allowed.
                    var currentBoard = CurrentBoard;
                    if (currentBoard == null)
                    {
                        return false;
                    }

                    if (currentBoard.Type != DrawingBoardType.Desktop)
                    {
                        if (currentBoard.Type == DrawingBoardType.Color)
                        {
                            if (currentBoard.CurrentPageIndex + 1 >= currentBoard.MaxPageCount)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }

                    return true;
                });
            }
        }

        /// <summary>
        /// Mirrors PageNextCommand, moving backward. It reads a PenID and a position, has no
        /// saveCurrentPage parameter, and always passes true to TransitionPage.
        /// </summary>
        [ViewModelProperty("PageBackCommand")]
        public ICommand PageBackCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    var currentBoard = CurrentBoard;
                    if (currentBoard == null)
                    {
                        return;
                    }

                    this.IgnorePenTouch = true;
                    this.IgnoreKeyboardShortCut = true;

                    try
                    {
                        PenID penId = (parameters.Count >= 1) ? (PenID)parameters[0] : PenID.Empty;
                        Model.Settings.DrawingMenuPosition position = (parameters.Count >= 2) ? (Model.Settings.DrawingMenuPosition)parameters[1] : Model.Settings.DrawingMenuPosition.None;

                        _mainForm.MainWindow.EnableCapturePanel(false);
                        _mainForm.MainWindow.EnableRecorderPanel(false);
                        _mainForm.MainWindow.EnableEducationToolsPanel(false);

                        Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        this.AutoGroupingObjectDecide();

                        // PowerPoint boards step back with Back. Every other board moves to
                        // CurrentPageIndex - 1.
                        if (currentBoard.Type == DrawingBoardType.PowerPoint)
                        {
                            _mainForm.PPTSlideWindowActivate();
                            var pb = currentBoard as PowerPointDrawingBoardViewModel;
                            pb.Back();

                            var autoHideControl = _mainForm.MainWindow.MenuTabAutoHideControl;
                            if (autoHideControl != null)
                            {
                                autoHideControl.RestartTimer();
                            }
                        }
                        else
                        {
                            currentBoard.TransitionPage(currentBoard.CurrentPageIndex - 1, true);
                        }

                        // The same Scroll-to-Marker switch as in PageNextCommand is applied after
                        // moving back.
                        if (!penId.IsEmpty)
                        {
                            PenInfo penInfo = this.Pens.GetPen(penId);
                            if (penInfo.Tool == DrawingTool.Scroll)
                            {
                                if (currentBoard.CurrentPage.Magnification == 1)
                                {
                                    DrawingToolChangeCommand.Execute(new CommandParameterCollection() { penId, Model.Settings.DrawingMenuPosition.None, DrawingTool.Marker });
                                }
                            }
                        }

                        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                        _mainForm.SetForeground();
                        Messenger.Raise(new MenuButtonStateUpdateMessage("PageTransition"));
                        Messenger.Raise(new MenuButtonStateUpdateMessage("Zoom"));
                        Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
                    }
                    finally
                    {
                        _delayIgnoreFalseTimer.Start();
                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                }, parameters =>
                {
                    // Returns false with no board or on the desktop. On a color board it returns
                    // false when CurrentPageIndex <= 0, so page 0 cannot go back, and other board
                    // types are always allowed.
                    var currentBoard = CurrentBoard;
                    if (currentBoard == null)
                    {
                        return false;
                    }

                    if (currentBoard.Type != DrawingBoardType.Desktop)
                    {
                        if (currentBoard.Type == DrawingBoardType.Color)
                        {
                            if (currentBoard.CurrentPageIndex <= 0)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }

                    return true;
                });
            }
        }

        /// <summary>
        /// Undoes the last edit on the current page. CanExecute checks only that a board and page
        /// exist, and the execute body separately checks CanUndo.
        /// </summary>
        [ViewModelProperty("UndoCommand")]
        public ICommand UndoCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    // Auto grouping is decided before the null and CanUndo checks, so it runs even
                    // when nothing is undone.
                    AutoGroupingObjectDecide();
                    if (CurrentBoard == null || CurrentBoard.CurrentPage == null)
                    {
                        return;
                    }

                    if (!CurrentBoard.CurrentPage.CanUndo)
                    {
                        return;
                    }

                    // The selection is completed and cleared before undoing, which keeps it from
                    // referring to objects that the undo changes.
                    Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                    Messenger.Raise(new Messaging.DrawingObjectAllUnselectMessage("DrawingObject"));
                    _mainForm.CancelRegionCapture();

                    // RenderLock is held around Undo, so other code that locks it cannot run while
                    // the page's objects change.
                    lock (_mainForm.RenderLock)
                    {
                        CurrentBoard.CurrentPage.Undo(true);
                    }

                    // Edit-history buttons and the drawing view are refreshed only after an undo
                    // has actually happened.
                    Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
                    Messenger.Raise(new DrawingViewUpdateMessage());
                }, parameters =>
                {
                    if (CurrentBoard == null || CurrentBoard.CurrentPage == null)
                    {
                        return false;
                    }

                    return true;
                });
            }
        }
    }
}
