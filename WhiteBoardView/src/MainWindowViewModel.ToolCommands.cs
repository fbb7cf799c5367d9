/*
 * Implements the whiteboard's tool-menu commands as `ICommand` properties on the main window view
 * model: screen shade, spotlight, zoom in and out, PowerPoint slideshow start and exit, pointer
 * icons and region-capture save format. Each property getter builds a fresh `DelegateCommand`, so
 * the commands hold no state of their own and work through fields and properties of the view model
 * and `_mainForm`. Arguments arrive as a positional `CommandParameterCollection` whose indexes
 * each command reads by count. The heavier commands share one sequence: run auto grouping, block
 * pen/touch input, keyboard shortcuts and the capture, recorder and education-tools panels,
 * force-finish drawing, selection, scroll and region capture, do the work, then restore everything
 * in a `finally`. The PowerPoint start and exit commands are a pair: start records in
 * `StartupBoardType` which board it left, and exit reads that value to return to desktop or
 * whiteboard mode.
 */
namespace WhiteBoard.View
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    using WhiteBoard.Model.DrawingObject;
    using WhiteBoard.Model.Service.Input;
    using WhiteBoard.Model.Service.Office;
    using WhiteBoard.Model.Settings;
    using WhiteBoard.Model.Utility;
    using WhiteBoard.View.DrawingObject;
    using WhiteBoard.View.Messaging;
    using WhiteBoard.View.Resource.String;

    using WpfApplicationFramework.Helper;
    using WpfApplicationFramework.Messaging;
    using WpfApplicationFramework.View;

    using Path = System.IO.Path;

    internal partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Takes no parameters and has no can-execute check, so it is always available; pending
        /// auto grouping is settled before the modal screen shade dialog opens.
        /// </summary>
        [ViewModelProperty("ScreenShadeCommand")]
        public ICommand ScreenShadeCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Autoグルーピング処理.
                    this.AutoGroupingObjectDecide();

                    this._mainForm.MainWindow.OpenScreenShadeDialog();
                });
            }
        }

        /// <summary>
        /// Expects parameter 0 to be a `Rect` giving the monitor area the spotlight dialog covers;
        /// other elements are ignored.
        /// </summary>
        [ViewModelProperty("SpotLightCommand")]
        public ICommand SpotLightCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // 引数チェック.
                        if (parameters == null || parameters.Count < 1)
                        {
                            // An empty or null collection makes the command a no-op, which matches
                            // the can-execute check below, so a direct `Execute` call without
                            // arguments is harmless.
                            return;
                        }

                        // The unboxing cast requires element 0 to be a boxed `Rect`; any other
                        // type throws here before grouping or the dialog run.
                        var monitorRect = (Rect)parameters[0];
                       
                        // Autoグルーピング処理.
                        this.AutoGroupingObjectDecide();

                        this._mainForm.MainWindow.OpenSpotLightDialog(monitorRect);
                    }, (parameters) =>
                    {
                        // 引数チェック.
                        if (parameters == null || parameters.Count < 1)
                        {
                            // Can-execute only checks that an argument exists, not its type, so a
                            // wrongly typed element still enables the command and fails in the
                            // execute body.
                            return false;
                        }

                        return true;
                    });
            }
        }

        /// <summary>
        /// Zooms the current page of a color board one step in, or to an explicit magnification.
        /// Optional parameters: index 2 is a screen point to zoom around, index 3 a target
        /// magnification, index 4 an animation flag; indexes 0 and 1 are not read here.
        /// </summary>
        [ViewModelProperty("ZoomInCommand")]
        public ICommand ZoomInCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // 未作成のボードの場合は無視.
                        if (this.CurrentBoard == null)
                        {
                            // Without a board there is nothing to group or zoom, so the command
                            // returns before auto grouping.
                            return;
                        }

                        // Autoグルーピング処理.
                        this.AutoGroupingObjectDecide();

                        // カラーボード以外の場合は無視.
                        if (this.CurrentBoardType != DrawingBoardType.Color)
                        {
                            // Auto grouping above runs on any board type, but the zoom itself
                            // applies only to the color board; can-execute does not check the
                            // board type, so this check is where other boards are filtered out.
                            return;
                        }

                        var drawingPageVM = this.CurrentBoard.CurrentPage;

                        // 現在のページが無い場合は後続処理は無視.
                        if (drawingPageVM == null)
                        {
                            // A board can exist with no current page; the zoom calls below all
                            // need the page view model.
                            return;
                        }

                        // NOTE：ズームイン最大になったら何もしない処理は保険.
                        if ((parameters == null || parameters.Count < 4) && !drawingPageVM.CanZoomIn)
                        {
                            // `CanZoomIn` is only consulted when no explicit magnification (index
                            // 3) is supplied, so a caller passing its own magnification bypasses
                            // this limit check.
                            return;
                        }

                        var useAnimation = false;
                        System.Drawing.Point? baseLocation = null;
                        
                        double magnification;
                        // Magnification is converted to whole percent and truncated, so a current
                        // value of 1.255 becomes 125.
                        var basePoint = (int)(drawingPageVM.Magnification * 100);
                        var magnStep = (int)(WhiteBoard.Properties.Settings.Default.MagnificationStep1 * 100);
                        // Snaps up to the next multiple of the configured step. Example with a
                        // step of 0.5: current 1.25 gives basePoint 125 and magnStep 50, 125 / 50
                        // = 2 in integer division, plus 1 is 3, and 3 * 50 / 100 gives 1.5. If the
                        // current value is already on a step (1.5), the result is the step after
                        // it (2.0).
                        magnification = ((basePoint / magnStep) + 1) * magnStep / 100d;

                        // Later indexes are only read when the collection is long enough, so a
                        // shorter collection keeps the defaults: no base point, stepped
                        // magnification and no animation.
                        if (parameters != null)
                        {
                            // 基準座標が渡されていれば、それを中心にズームする.
                            if (parameters.Count >= 3)
                            {
                                // Element 2 must be a boxed `System.Drawing.Point`; the zoom
                                // branch below depends on whether it is present, not on its value.
                                baseLocation = (System.Drawing.Point)parameters[2];
                            }
                            
                            // ズーム倍率が渡されていれば、親の指示通りのズームとする.
                            if (parameters.Count >= 4)
                            {
                                // An explicit magnification replaces the stepped value entirely;
                                // no rounding to the step is applied to it.
                                magnification = (double)parameters[3];
                            }
                            
                            // アニメーションフラグが渡されていれば、親の指示通りの有り/無しとする.
                            if (parameters.Count >= 5)
                            {
                                useAnimation = (bool)parameters[4];
                            }
                        }

                        // ツールボタン操作禁止処理.
                        try
                        {
                            // Pen/touch input, shortcuts and the three panels are blocked for the
                            // duration of the zoom; the `finally` below clears them again even if
                            // a zoom call throws.
                            this.IgnorePenTouch = true;
                            this.IgnoreKeyboardShortCut = true;
                            
                            this._mainForm.MainWindow.EnableCapturePanel(false);
                            this._mainForm.MainWindow.EnableRecorderPanel(false);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                            // In-progress strokes, selections, menu touches, scrolls and region
                            // captures are finished or cancelled first, so none of them carries
                            // over coordinates from the old magnification.
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            this._mainForm.MainWindow.CancelMenuTouchDown();
                            this._mainForm.ForceCompleteScroll();
                            this._mainForm.CancelRegionCapture();

                            // Grouping runs a second time after the force-complete messages,
                            // because finishing a stroke above can leave new objects to group.
                            this.AutoGroupingObjectDecide();

                            if (baseLocation != null)
                            {
                                // With animation, the page magnification is set first and then
                                // `_mainForm.Zoom` is given the page's resulting `Magnification`
                                // (read back, not the requested value) together with the base
                                // point.
                                if (useAnimation)
                                {
                                    // ズームアニメーション付き.
                                    drawingPageVM.Zoom(magnification);
                                    this._mainForm.Zoom((float)drawingPageVM.Magnification, baseLocation);
                                }
                                else
                                {
                                    // Without animation, the point must lie strictly inside the
                                    // primary screen's bounds; a point on an edge (X or Y of 0) or
                                    // outside, such as on a secondary monitor, skips the zoom
                                    // entirely while the button-state message is still raised.
                                    if (baseLocation.Value.X > 0 &&
                                        baseLocation.Value.X < SystemParameters.PrimaryScreenWidth &&
                                        baseLocation.Value.Y > 0 &&
                                        baseLocation.Value.Y < SystemParameters.PrimaryScreenHeight)
                                    {
                                        // 指定ポインターが画面上にある場合は、ポインターの座標を中心にズームする.
                                        drawingPageVM.Zoom(magnification, baseLocation.Value, this._mainForm);
                                    }
                                }
                            }
                            else
                            {
                                // ズームアニメーションなし.
                                drawingPageVM.Zoom(magnification);
                            }

                            // Raised on every path that reaches here, including a skipped
                            // off-screen zoom, so the zoom buttons re-evaluate their enabled state
                            // against the new magnification.
                            this.Messenger.Raise(new MenuButtonStateUpdateMessage("Zoom"));
                        }
                        finally
                        {
                            // Input flags are cleared immediately here, unlike the PowerPoint
                            // commands, which release them through a delay timer.
                            this.IgnorePenTouch = false;
                            this.IgnoreKeyboardShortCut = false;

                            this._mainForm.MainWindow.EnableCapturePanel(true);
                            this._mainForm.MainWindow.EnableRecorderPanel(true);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    }, (parameters) =>
                    {
                        // 未作成のボードの場合は無視.
                        if (this.CurrentBoard == null)
                        {
                            // Can-execute checks only for a board and a current page; it does not
                            // check board type or `CanZoomIn`, which the execute body handles.
                            return false;
                        }

                        // 現在のページが無い場合は後続処理は無視.
                        var drawingPageVM = this.CurrentBoard.CurrentPage;
                        if (drawingPageVM == null)
                        {
                            return false;
                        }
                        
                        return true;
                    });
            }
        }

        /// <summary>
        /// Mirrors the zoom-in command, but has no animation option: indexes 2 and 3 (base point
        /// and magnification) are read, and index 4 is ignored.
        /// </summary>
        [ViewModelProperty("ZoomOutCommand")]
        public ICommand ZoomOutCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // 未作成のボードの場合は無視.
                        if (this.CurrentBoard == null)
                        {
                            return;
                        }

                        // Autoグルーピング処理.
                        this.AutoGroupingObjectDecide();

                        // カラーボード以外の場合は無視.
                        if (this.CurrentBoardType != DrawingBoardType.Color)
                        {
                            return;
                        }

                        var drawingPageVM = this.CurrentBoard.CurrentPage;

                        // 現在のページが無い場合は後続処理は無視.
                        if (drawingPageVM == null)
                        {
                            return;
                        }

                        // NOTE：ズームアウト最大になったら何もしない処理は保険.
                        if ((parameters == null || parameters.Count < 4) && !drawingPageVM.CanZoomOut)
                        {
                            // As with zoom in, an explicit magnification at index 3 bypasses the
                            // `CanZoomOut` limit check.
                            return;
                        }

                        System.Drawing.Point? baseLocation = null;
                        double magnification;

                        var basePoint = (int)(drawingPageVM.Magnification * 100);
                        var magnStep = (int)(WhiteBoard.Properties.Settings.Default.MagnificationStep1 * 100);
                        // A value between steps snaps down to the step below it; a value already
                        // on a step moves one full step down. Example with a step of 0.5: 1.25
                        // gives 125 % 50 = 25, so 125 / 50 * 50 / 100 = 1.0; 1.5 gives 150 % 50 =
                        // 0, so (3 - 1) * 50 / 100 = 1.0.
                        if (basePoint % magnStep != 0)
                        {
                            magnification = basePoint / magnStep * magnStep / 100d;
                        }
                        else
                        {
                            magnification = ((basePoint / magnStep) - 1) * magnStep / 100d;
                        }

                        if (parameters != null)
                        {
                            // 基準座標が渡されていれば、それを中心にズームする.
                            if (parameters.Count >= 3)
                            {
                                baseLocation = (System.Drawing.Point)parameters[2];
                            }
                            
                            // ズーム倍率が渡されていれば、親の指示通りのズームとする.
                            if (parameters.Count >= 4)
                            {
                                magnification = (double)parameters[3];
                            }
                        }

                        // ツールボタン操作禁止処理.
                        try
                        {
                            this.IgnorePenTouch = true;
                            this.IgnoreKeyboardShortCut = true;
                            
                            this._mainForm.MainWindow.EnableCapturePanel(false);
                            this._mainForm.MainWindow.EnableRecorderPanel(false);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            this._mainForm.MainWindow.CancelMenuTouchDown();
                            this._mainForm.ForceCompleteScroll();
                            this._mainForm.CancelRegionCapture();

                            this.AutoGroupingObjectDecide();

                            // A supplied base point always uses the on-screen check with no
                            // animation; when the point lies outside the primary screen, nothing
                            // is zoomed.
                            if (baseLocation != null)
                            {
                                if (baseLocation.Value.X > 0 && baseLocation.Value.X < SystemParameters.PrimaryScreenWidth &&
                                    baseLocation.Value.Y > 0 && baseLocation.Value.Y < SystemParameters.PrimaryScreenHeight)
                                {
                                    // 指定ポインターが画面上にある場合は、ポインターの座標を中心にズームする.
                                    drawingPageVM.Zoom(magnification, baseLocation.Value, this._mainForm);
                                }
                            }
                            else
                            {
                                // ズームアニメーションなし.
                                drawingPageVM.Zoom(magnification);
                            }

                            this.Messenger.Raise(new MenuButtonStateUpdateMessage("Zoom"));
                        }
                        finally
                        {
                            this.IgnorePenTouch = false;
                            this.IgnoreKeyboardShortCut = false;
                            
                            this._mainForm.MainWindow.EnableCapturePanel(true);
                            this._mainForm.MainWindow.EnableRecorderPanel(true);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    }, (parameters) =>
                    {
                        // 未作成のボードの場合は無視.
                        if (this.CurrentBoard == null)
                        {
                            return false;
                        }

                        // 現在のページが無い場合は後続処理は無視.
                        var drawingPageVM = this.CurrentBoard.CurrentPage;
                        if (drawingPageVM == null)
                        {
                            return false;
                        }

                        return true;
                    });
            }
        }

        /// <summary>
        /// Switches to the PowerPoint board and starts or resumes a slideshow. Parameter 0 is
        /// passed on to the exit command if the restart fails, parameter 1 is the menu position the
        /// command came from, and parameter 2 is an optional file name that can bypass or prefill
        /// the file selection.
        /// </summary>
        [ViewModelProperty("PowerPointStartupCommand")]
        public ICommand PowerPointStartupCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // 多重呼び出し防止.
                        if (this._isPowerPointStartupCommandExecuting)
                        {
                            return;
                        }

                        this._isPowerPointStartupCommandExecuting = true;

                        try
                        {
                            // Autoグルーピング処理.
                            this.AutoGroupingObjectDecide();

                            DrawingMenuPosition orgMenuPos;
                            orgMenuPos = DrawingMenuPosition.None;

                            string fileName = null;

                            // 引数チェック.
                            if (parameters != null)
                            {
                                if (parameters.Count >= 2)
                                {
                                    // `orgMenuPos` defaults to `None` when fewer than two
                                    // parameters are given; it is handed to file selection,
                                    // start-up and exit so they know which menu side triggered
                                    // them.
                                    orgMenuPos = (DrawingMenuPosition)parameters[1];
                                }

                                if (parameters.Count >= 3) 
                                {
                                    // The `as` cast yields null for a non-string element, which is
                                    // treated the same as no file name.
                                    fileName = parameters[2] as string;
                                }
                            }

                            // メニューのアニメーションが完了していない場合は処理を抜ける.
                            if (!this._mainForm.MainWindow.WaitForAnimateCompleteEvent())
                            {
                                // This return happens before input is blocked, so the outer
                                // `finally` has nothing to restore beyond the re-entry flag and
                                // the manipulation setting.
                                return;
                            }

                            // Decides how the inner `finally` releases input: when still true, the
                            // flags are not cleared there and the delay timer is started instead;
                            // when set to false (file selection cancelled or path rejected), the
                            // flags are cleared on the spot.
                            var enableScreenNotification = true;

                            this.IgnorePenTouch = true;
                            this.IgnoreKeyboardShortCut = true;

                            this._mainForm.MainWindow.EnableCapturePanel(false);
                            this._mainForm.MainWindow.EnableRecorderPanel(false);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                            // マニピュレーションを抑止する.
                            this._mainForm.ManipulationController.IsShowModalDialog = true;

                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            this._mainForm.MainWindow.CancelMenuTouchDown();
                            this._mainForm.ForceCompleteScroll();
                            this._mainForm.CancelRegionCapture();

                            this.AutoGroupingObjectDecide();

                            // `NextBoardType` marks the board being switched to while the switch
                            // is in progress; the inner `finally` resets it to `None` whether or
                            // not the switch succeeded.
                            this.NextBoardType = DrawingBoardType.PowerPoint;

                            DrawingBoardType orgInfo;
                            // The board type before the switch decides in the inner `finally`
                            // whether the main form is brought to the foreground.
                            orgInfo = this.CurrentBoardType;

                            MainWindowViewModel.IsShowCursor = true;

                            // Thumbnail selection and scroll position of the board being left are
                            // saved into that board before the thumbnail view is reconfigured for
                            // PowerPoint.
                            this.CurrentBoard.SelectedPageThumbnailIndex = this.PageThumbnailListViewModel.SelectedPageIndex;
                            this.CurrentBoard.PageThumbnailViewScrollOffset = this.PageThumbnailListViewModel.ScrollOffset;

                            try
                            {
                                // PowerPointボードが無い場合はエラーを表示する.
                                if (!this._boards.ContainsKey(DrawingBoardType.PowerPoint))
                                {
                                    // When no PowerPoint board is registered, an error message is
                                    // shown and the inner `finally` still restores panels and
                                    // starts the delay timer, because `enableScreenNotification`
                                    // is still true here.
                                    this.Messenger.RaiseInformationMessage(
                                        Message.Error.NotFoundSupportPowerPoint_014,
                                        null,
                                        MessageBoxImage.Error);
                                    return;
                                }

                                var powerPointBoardVM = this._boards[DrawingBoardType.PowerPoint] as
                                    DrawingObject.PowerPointDrawingBoardViewModel;

                                if (powerPointBoardVM == null)
                                {
                                    return;
                                }

                                var powerPointControl = powerPointBoardVM.PowerPointControl;

                                bool isLastSlideStatus = false;

                                // A slideshow that reached the black screen after its last slide
                                // is resumed rather than restarted, so no file is chosen and
                                // `StartupBoardType` keeps the value set when the slideshow first
                                // started.
                                if (powerPointControl.Status == PPTStatus.STATUS_LAST_BLACK_DISPLAYED)
                                {
                                    // 再開できなかった場合は、スライドショーを終了する.
                                    if (!this.RestartPowerPointMode(powerPointBoardVM))
                                    {
                                        // If resuming fails, the exit command is run with
                                        // confirmation turned off (third element false), passing
                                        // on the caller's parameter 0 and menu position, so the
                                        // user is returned to their previous board without a
                                        // prompt.
                                        this.PowerPointExitCommand.Execute(new CommandParameterCollection()
                                        {
                                            parameters != null && parameters.Count >= 1 ? parameters[0] : null, orgMenuPos, false,
                                        });
                                        return;
                                    }

                                    isLastSlideStatus = true;
                                }
                                else
                                {
                                    // A null or empty result means the user cancelled file
                                    // selection or no file was obtained, and the PowerPoint
                                    // control is uninitialized again.
                                    fileName = this.ShowSelectPowerPointFile(powerPointBoardVM, fileName, orgMenuPos);

                                    if (string.IsNullOrEmpty(fileName))
                                    {
                                        // ファイル選択がキャンセルされたので、初期化を解除する.
                                        powerPointControl.Uninitialize(true);

                                        enableScreenNotification = false;

                                        return;
                                    }
                                    else
                                    {
                                        // ユーザー制御外でPowerpointが開くパスの長さを制限する 
                                        var path = Path.GetDirectoryName(fileName);
                                        // The directory part of the chosen path is limited to 200
                                        // characters; a longer directory uninitializes the
                                        // control, releases input immediately and shows an error
                                        // instead of opening the file.
                                        if (path.Length > 200)
                                        {
                                            powerPointControl.Uninitialize(true);

                                            enableScreenNotification = false;

                                            this.Messenger.RaiseInformationMessage(
                                                Message.Error.FilePathTooLong_022,
                                                null,
                                                MessageBoxImage.Error);

                                            return;
                                        }
                                    }

                                    // カラーボード表示中は、起動中フォームを一時的に非表示にする.
                                    if (this.CurrentBoardType == DrawingBoardType.Color)
                                    {
                                        // The main form is hidden only while starting from the
                                        // color board and is made visible again right after the
                                        // start attempt, whether or not the attempt succeeded.
                                        this._mainForm.Visible = false;
                                    }
                                    
                                    var isShown = this.StartPowerPointMode(powerPointBoardVM, fileName, orgMenuPos);

                                    this._mainForm.Visible = true;

                                    // 起動できなかった場合は初期化を解除する.
                                    if (!isShown)
                                    {
                                        powerPointControl.Uninitialize(true);

                                        return;
                                    }

                                    // 戻り先のボード種別を記憶しておく.
                                    powerPointBoardVM.StartupBoardType = this.CurrentBoardType;
                                }

                                this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
                                this.Messenger.Raise(new SubMenuCloseAllMessage());

                                // スクロールツールは使用しないので、直前のツール(なければマーカー)に戻す.
                                foreach (PenInfo penInfo in this.Pens)
                                {
                                    // The scroll tool is not used on the PowerPoint board, so each
                                    // pen holding it is switched back. The previous tool is reused
                                    // unless it is `None`, `Shape` or `Scroll`, in which case the
                                    // pen falls back to `Marker`. Example: a pen that went Shape
                                    // then Scroll ends up on Marker.
                                    if (penInfo.Tool == DrawingTool.Scroll)
                                    {
                                        DrawingTool usableTool;
                                        usableTool = DrawingTool.Marker;
                                        if (penInfo.PrevTool != DrawingTool.None &&
                                            penInfo.PrevTool != DrawingTool.Shape &&
                                            penInfo.PrevTool != DrawingTool.Scroll)
                                        {
                                            usableTool = penInfo.PrevTool;
                                        }

                                        this.DrawingToolChangeCommand.Execute(new CommandParameterCollection()
                                        {
                                            penInfo.Id, DrawingMenuPosition.None, usableTool,
                                        });
                                    }
                                }

                                // メニューの開閉状態を引き継ぐ.
                                this.CurrentBoard.IsLeftMenuOpen = this.IsLeftMenuOpen;
                                this.CurrentBoard.IsRightMenuOpen = this.IsRightMenuOpen;

                                this.CurrentBoardType = DrawingBoardType.PowerPoint;

                                // Passes false when resuming after the last slide, so the menu
                                // visibility manager can tell a resume apart from a fresh start.
                                MenuVisibleManager.Instance.ChangeBoardType(!isLastSlideStatus);

                                // Page transition, zoom and edit history buttons are refreshed
                                // because their available actions depend on the new board type.
                                this.Messenger.Raise(
                                    new MenuButtonStateUpdateMessage(
                                        "PageTransition"));
                                this.Messenger.Raise(
                                    new MenuButtonStateUpdateMessage(
                                        "Zoom"));
                                this.Messenger.Raise(
                                    new MenuButtonStateUpdateMessage(
                                        "EditHistory"));

                                // On a fresh start the thumbnail selection follows the current
                                // slide; on a resume the previously selected thumbnail is kept.
                                if (!isLastSlideStatus)
                                {
                                    this.CurrentBoard.SelectedPageThumbnailIndex = this.CurrentBoard.CurrentPageIndex;
                                }
                                
                                // The PowerPoint board's thumbnails are not reorderable and are
                                // not updated in the background; the board's stored view type,
                                // selection and scroll offset are then applied to the list.
                                this.PageThumbnailListViewModel.AllowItemDrag = false;
                                this.PageThumbnailListViewModel.StopUpdateThumbnail();

                                this.PageThumbnailListViewModel.ShowThumbnailView(this.CurrentBoard.PageThumbnailViewType, false);

                                this.PageThumbnailListViewModel.SelectedPageIndex = this.CurrentBoard.SelectedPageThumbnailIndex;
                                this.PageThumbnailListViewModel.ScrollOffset = this.CurrentBoard.PageThumbnailViewScrollOffset;

                                // The main form is brought forward before the slideshow is
                                // redrawn, so the overlay stays above the slideshow window.
                                this._mainForm.SetForeground();

                                powerPointControl.RedrawSlideShow();

                                this.UpdateMagnifierDialog();

                                if (this._mainForm.MainWindow.MagnifierDialog != null)
                                {
                                    // Walks upward through the z-order from the magnifier dialog
                                    // using `GW_HWNDPREV`. If the slideshow window turns up above
                                    // it, the magnifier is reinserted as topmost and the loop
                                    // ends; reaching the top of the z-order (a zero handle) ends
                                    // the loop without any change.
                                    var slideShowWindow = powerPointControl.GetSlideShowWindow();

                                    var magnifierWindow = this._mainForm.MainWindow.MagnifierDialog.WindowHandle;

                                    var hwnd = magnifierWindow;

                                    // スライドショーウィンドウが前面になった場合、
                                    // 完全表示ダイアログ(TopMost)よりも前面になるため完全表示ダイアログを前に移動する.
                                    while (hwnd != IntPtr.Zero)
                                    {
                                        hwnd = PInvokeUtil.GetWindow(hwnd, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV);
                                        if ((hwnd != IntPtr.Zero) && (hwnd == slideShowWindow))
                                        {
                                            PInvokeUtil.SetWindowPos(
                                                magnifierWindow,
                                                PInvokeUtil.HWND_TOPMOST,
                                                0,
                                                0,
                                                0,
                                                0,
                                                0x1B);

                                            break;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // 起動前がデスクトップ以外の場合はフォアグラウンド化する.
                                if (orgInfo != DrawingBoardType.Desktop)
                                {
                                    this._mainForm.SetForeground();
                                }

                                this._mainForm.MainWindow.EnableCapturePanel(true);
                                this._mainForm.MainWindow.EnableRecorderPanel(true);
                                this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                                MainWindowViewModel.IsShowCursor = false;
                                this.NextBoardType = DrawingBoardType.None;

                                // PowerPoint表示終了後、タッチイベントによって、ツールボタンが再作動する件の対策.
                                this._delayIgnoreFalseTimer.Interval = TimeSpan.FromMilliseconds(1000.0);
                                
                                // When the application is force-finishing, or when the start was
                                // abandoned at file selection, the input flags are cleared
                                // immediately and the timer is not started.
                                if (enableScreenNotification && !this.ForceFinishingFlag)
                                {
                                    this._delayIgnoreFalseTimer.Start();
                                }
                                else
                                {
                                    this.IgnorePenTouch = false;
                                    this.IgnoreKeyboardShortCut = false;
                                }
                            }
                        }
                        finally
                        {
                            // Runs after the inner `finally`, so the re-entry flag is cleared and
                            // manipulation resumes even after the early return for an incomplete
                            // menu animation.
                            this._isPowerPointStartupCommandExecuting = false;

                            // マニピュレーションの抑止を解除する.
                            this._mainForm.ManipulationController.IsShowModalDialog = false;
                        }
                    }, (parameters) =>
                    {
                        // Disabled while the PowerPoint board is already current, so the start
                        // command and the exit command below are never both enabled.
                        if (this.CurrentBoardType == DrawingBoardType.PowerPoint)
                        {
                            return false;
                        }

                        return true;
                    });
            }
        }

        /// <summary>
        /// Ends the slideshow and returns to the board that started it. Parameter 1 is an optional
        /// menu position used when returning to desktop mode, and parameter 2 is an optional flag
        /// that turns off the confirmation prompt (it defaults to true).
        /// </summary>
        [ViewModelProperty("PowerPointExitCommand")]
        public ICommand PowerPointExitCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // Autoグルーピング処理.
                        this.AutoGroupingObjectDecide();

                        // PowerPointボードの参照を取得する.
                        DrawingObject.PowerPointDrawingBoardViewModel trgtVM = null;
                        // Uses the first PowerPoint board view model found in `Boards`, matched by
                        // type rather than by key.
                        foreach (DrawingBoardViewModel vm in this.Boards)
                        {
                            trgtVM = vm as DrawingObject.PowerPointDrawingBoardViewModel;
                            if (trgtVM != null)
                            {
                                break;
                            }
                        }

                        // インスタンスが生成されていなければ、ここで終了.
                        if (trgtVM == null)
                        {
                            // Returning here happens before input is blocked, so there is nothing
                            // to restore.
                            return;
                        }

                        // Input is blocked before the `try`, but the `finally` below does not
                        // clear `IgnorePenTouch` or `IgnoreKeyboardShortCut` directly; it only
                        // starts the delay timer.
                        this.IgnorePenTouch = true;
                        this.IgnoreKeyboardShortCut = true;
                        
                        MainWindowViewModel.IsShowCursor = true;

                        this._mainForm.MainWindow.EnableCapturePanel(false);
                        this._mainForm.MainWindow.EnableRecorderPanel(false);
                        this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                        this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        this._mainForm.MainWindow.CancelMenuTouchDown();
                        this._mainForm.ForceCompleteScroll();
                        this._mainForm.CancelRegionCapture();

                        this.AutoGroupingObjectDecide();

                        this.NextBoardType = DrawingBoardType.Color;

                        try
                        {
                            // マニピュレーションを抑止する.
                            this._mainForm.ManipulationController.IsShowModalDialog = true;

                            var showConfirmMessage = true;
                            if (parameters != null && parameters.Count >= 3)
                            {
                                try
                                {
                                    // A missing or non-bool element 2 keeps the default of true:
                                    // the cast exception is caught and ignored.
                                    showConfirmMessage = (bool)parameters[2];
                                }
                                catch
                                {
                                }
                            }

                            if (showConfirmMessage)
                            {
                                // スライドショー終了の確認を行う.
                                var result =
                                    this.Messenger.RaiseConfirmationMessage(
                                        Message.AskSlideShowExit,
                                        null,
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question,
                                        MessageBoxResult.No);

                                // Answering No, which is also the dialog's default button, leaves
                                // the slideshow running; the `finally` still re-enables panels and
                                // starts the delay timer.
                                if (result == MessageBoxResult.No)
                                {
                                    return;
                                }

                                // メニューのアニメーションの完了を待つ.
                                if (SettingModel.UserProperties.General.IsMenuTabAutoHideEnabled)
                                {
                                    // With auto-hiding menu tabs, the method pumps dispatcher
                                    // messages until the menu animation reports completion, so the
                                    // board switch below does not run during the animation.
                                    while (!this._mainForm.MainWindow.WaitForAnimateCompleteEvent())
                                    {
                                        DispatcherHelper.DoEvents();
                                    }
                                }
                            }

                            // The confirmation flag is passed through, so a prompt-free exit (such
                            // as the failed resume in the start command) also skips the menu
                            // animation wait above.
                            this.ExitPowerPointMode(trgtVM, showConfirmMessage);

                            // サムネイル表示をクリアしておく.
                            this.PageThumbnailListViewModel.ShowThumbnailView(PageThumbnailViewType.None, false);

                            // 起動元がDesktopだった場合は、デスクトップモードへ戻す.
                            if (trgtVM.StartupBoardType == DrawingBoardType.Desktop)
                            {
                                // The menu position defaults to `Left` when parameter 1 is missing
                                // or is not a `DrawingMenuPosition`; the type test avoids a cast
                                // exception.
                                var orgMenuPos = DrawingMenuPosition.Left;

                                if (parameters != null &&
                                    parameters.Count >= 2 &&
                                    parameters[1] is DrawingMenuPosition)
                                {
                                    orgMenuPos = (DrawingMenuPosition)parameters[1];
                                }

                                // Desktop mode is restored for the pen-type `PenID`, not for the
                                // pen that triggered the exit.
                                this.DesktopModeChangeCommand.Execute(new CommandParameterCollection()
                                {
                                    new PenID(PenIDType.Pen), orgMenuPos,
                                });
                            }
                            else
                            {
                                // 起動元がDesktop以外だった場合は、ホワイトボードモードへ戻す.
                                this.WhiteBoardModeChangeCommand.Execute(null);
                            }

                            // 戻り先処理が済んだので、復帰専用のパラメータを外す.
                            trgtVM.StartupBoardType = DrawingBoardType.None;
                        }
                        finally
                        {
                            MainWindowViewModel.IsShowCursor = false;
                            
                            this.NextBoardType = DrawingBoardType.None;
                            // The delay timer is started on every exit path, including a cancelled
                            // confirmation, with whatever interval was last set on it.
                            this._delayIgnoreFalseTimer.Start();

                            this._mainForm.ManipulationController.IsShowModalDialog = false;
                            this._mainForm.MainWindow.EnableCapturePanel(true);
                            this._mainForm.MainWindow.EnableRecorderPanel(true);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    }, (parameters) =>
                    {
                        // Enabled only while the PowerPoint board is current; the exact inverse of
                        // the start command's check.
                        if (this.CurrentBoardType == DrawingBoardType.PowerPoint)
                        {
                            return true;
                        }

                        return false;
                    });
            }
        }

        /// <summary>
        /// Parameter 0 is the pen ID and parameter 1 an integer hover icon ID; an ID of 0 hides the
        /// hover icon, and any other value shows it with that ID (for example 3 sets
        /// `ShowHoverIcon` true and `HoverIconID` 3).
        /// </summary>
        [ViewModelProperty("PointerChangeCommand")]
        public ICommand PointerChangeCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // 引数チェック.
                        if (parameters == null || parameters.Count < 2)
                        {
                            return;
                        }

                        // Autoグルーピング処理.
                        this.AutoGroupingObjectDecide();

                        var id = (PenID)parameters[0];

                        var hoverIconId = (int)parameters[1];

                        // タッチ操作の場合、何もしない.
                        if (id.IsTouch)
                        {
                            // Touch input has no hover position, so no hover icon is set for a
                            // touch pen ID; grouping has already run before this check.
                            return;
                        }

                        this._mainForm.MainWindow.CancelMenuTouchDown();

                        // The ID is stored even when it is 0, so a hidden icon also resets
                        // `HoverIconID` to 0.
                        var pen = this.Pens.GetPen(id);
                        pen.ShowHoverIcon = hoverIconId != 0;
                        pen.HoverIconID = hoverIconId;
                    }, (parameters) =>
                    {
                        // 引数チェック.
                        if (parameters == null || parameters.Count < 2)
                        {
                            return false;
                        }

                        return true;
                    });
            }
        }

        [ViewModelProperty("PointerCustomizeCommand")]
        public ICommand PointerCustomizeCommand
        {
            get
            {
                // Takes a `PenID` directly instead of a parameter collection; it runs auto
                // grouping and looks up the pen, and can-execute is always true.
                return new DelegateCommand<PenID>(
                    (penId) =>
                    {
                        // Autoグルーピング処理.
                        this.AutoGroupingObjectDecide();

                        var pen = this.Pens.GetPen(penId);
                    }, (penId) =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// Parameter 0 is the pen ID, parameter 1 the menu position and parameter 2 the
        /// `PictureFileFormatType` used for region-capture saves.
        /// </summary>
        [ViewModelProperty("PictureRegionSaveModeChangeCommand")]
        public ICommand PictureRegionSaveModeChangeCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // 引数チェック.
                        if (parameters == null || parameters.Count < 3)
                        {
                            return;
                        }

                        // Autoグルーピング処理.
                        this.AutoGroupingObjectDecide();

                        var id = (PenID)parameters[0];
                        var regionCaptureFileType = (PictureFileFormatType)parameters[2];

                        var pen = this.Pens.GetPen(id);
                        // The file format is stored on the pen before the tool change, so it is
                        // already set when the region capture tool becomes active.
                        pen.RegionCaptureFileType = regionCaptureFileType;

                        // 領域の切り抜き保存ツールに変更し、ボタンに反応を返す.
                        this.DrawingToolChangeCommand.Execute(new CommandParameterCollection()
                        {
                            parameters[0],
                            parameters[1],
                            DrawingTool.RegionCapture,
                        });
                    }, (parameters) =>
                    {
                        // 引数チェック.
                        if (parameters == null || parameters.Count < 3)
                        {
                            return false;
                        }

                        return true;
                    });
            }
        }
    }
}
