/*
 * Exposes the main window's application-level commands: normal and error exit, the About dialog,
 * opening the manual or new-version page, the settings dialog, and showing or hiding the side
 * menus. Most commands follow one sequence. They block pen touch and keyboard shortcuts, mark the
 * manipulation controller as showing a modal dialog, show the cursor and disable the capture,
 * recorder and education panels. They then end any in-progress drawing, selection, menu touch,
 * scroll and region capture, and call AutoGroupingObjectDecide before doing their own work. A
 * finally block restores the panels and cursor. The exit paths also leave PowerPoint mode, offer
 * to save the color board, and post a WindowCloseMessage through the dispatcher.
 */
namespace WhiteBoard.View
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Microsoft.Win32;
    using WhiteBoard.Model.Application;
    using WhiteBoard.Model.DrawingObject;
    using WhiteBoard.Model.Service.Input;
    using WhiteBoard.Model.Settings;
    using WhiteBoard.View.Dialog;
    using WhiteBoard.View.DrawingObject;
    using WhiteBoard.View.Messaging;
    using WhiteBoard.View.Resource.String;
    using WpfApplicationFramework.Messaging;
    using WpfApplicationFramework.Messaging.Message;
    using WpfApplicationFramework.View;

    /// <summary>
    /// メインウィンドウのビューモデル。
    /// </summary>
    [ViewModel("WhiteBoard.View.MainWindowViewModel", AutoRegister = true)]
    internal partial class MainWindowViewModel : ViewModelBase
    {
        private const long WAITDLG_DISPLAY_DURATION = 10000000L;

        private const int AUTOTEXT_HIT_Y_RANGE = 20;


        /// <summary>
        /// Holds the same string as the ViewModel attribute on this class, so code that registers
        /// the view model and code that looks it up by name agree.
        /// </summary>
        public const string NAME = "WhiteBoard.View.MainWindowViewModel";

        /// <summary>
        /// 最後に画像ファイルの選択を行ったディレクトリのパス
        /// </summary>
        private string _initialImageDirectory;

        /// <summary>
        /// 最後にPowerPointファイルの選択を行ったディレクトリのパス
        /// </summary>
        private string _initialPPTDirectory;

        /// <summary>
        /// 終了処理が走っていることを表すフラグ。trueの場合は終了処理中であることを表す。
        /// </summary>
        private bool _isExiting;

        private bool _isPowerPointStartupCommandExecuting;

        /// <summary>
        /// Every command below reaches the main window, the manipulation controller, scroll and
        /// region capture through this field, so it must be assigned before any command runs.
        /// </summary>
        private DrawingForm _mainForm;

        /// <summary>
        /// Three finally blocks start this timer instead of clearing IgnorePenTouch and
        /// IgnoreKeyboardShortCut themselves: AppExitCommand when the exit is declined or fails,
        /// AppVersionCommand and AppNewVersionCommand. AppErrExitCommand clears both flags
        /// directly.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _delayIgnoreFalseTimer;

        /// <summary>
        /// 内部動作用。ズーム処理中であることを表すフラグ。
        /// true の場合はズーム処理中、false の場合は通常処理中。
        /// </summary>
        private bool _isZooming;

        /// <summary>
        /// キャンバスの表示範囲
        /// </summary>
        private System.Windows.Rect _canvasBounds;

        /// <summary>
        /// 現在のグローバルメニューのタイプ。
        /// </summary>
        private DrawingMenuType _mainMenuType;

        /// <summary>
        /// ユーザ操作により左メニューが開かれたかどうか
        /// </summary>
        private bool _isLeftMenuOpen;

        /// <summary>
        /// ユーザ操作により右メニューが開かれたかどうか
        /// </summary>
        private bool _isRightMenuOpen;

        /// <summary>
        /// ユーザ操作によりデスクトップメニューが開かれたかどうか
        /// </summary>
        private bool _isDesktopMenuOpen;

        /// <summary>
        /// 次に表示する描画ボードタイプ
        /// </summary>
        private DrawingBoardType _nextBoardType;

        // PENボタンへの機能バインド
        private PenButtonExtensionType _penBtn2Ext = PenButtonExtensionType.None;
        private PenButtonExtensionType _penBtn3Ext = PenButtonExtensionType.None;

        private bool _ignorePenTouch;

        private bool _ignoreKBShortCut;

        private bool _forceFinishingFlag;

        private PageThumbnailListViewModel _pageThumbListVM;

        private ScreenCaptureDialogViewModel _captureDlgVM;

        private bool isPointerChangeDisabled;

        private bool _isShowPageNumber;

        private bool _isShowNextPageTransitionArrow;

        private bool _isShowPrevPageTransitionArrow;

        private bool _isCudEnabled;

        // 描画中のアクティブなツール情報
        private DrawingToolInfo _activeDrawingTool;


        /// <summary>
        /// マウスカーソルを表示するかどうかを示す直前の値を取得する。
        /// </summary>
        public static bool IsPrevShowCursor
        {
            get { return MainWindowViewModel._isPrevShowCursor; }
        }

        /// <summary>
        /// マウスカーソルを表示するかどうかを取得または設定する。
        /// </summary>
        public static bool IsShowCursor
        {
            get { return MainWindowViewModel._isShowCursor; }
            set
            {
                // The previous value is recorded only on a real change. From false, setting true
                // makes IsPrevShowCursor false and IsShowCursor true. Setting true again leaves
                // IsPrevShowCursor false, so it always holds the value before the last actual
                // change.
                if (MainWindowViewModel._isShowCursor != value)
                {
                    MainWindowViewModel._isPrevShowCursor = MainWindowViewModel._isShowCursor;
                    MainWindowViewModel._isShowCursor = value;
                }
            }
        }

        /// <summary>
        /// アプリケーションエラー用終了コマンドを取得する。
        /// </summary>
        [ViewModelProperty("AppErrExitCommand")]
        public ICommand AppErrExitCommand
        {
            get
            {
                // The getter builds a new DelegateCommand on every access. No state is kept on the
                // command itself; each run works only on this view model's fields.
                return new DelegateCommand(
                    delegate
                    {
                        try
                        {
                            // Input and the capture, recorder and education panels are locked
                            // before any prompt, so pen strokes, shortcuts and panel actions
                            // cannot reach the board while the save question is open.
                            this.IgnorePenTouch = true;
                            this.IgnoreKeyboardShortCut = true;
                            this._mainForm.ManipulationController.IsShowModalDialog = true;
                            MainWindowViewModel.IsShowCursor = true;

                            this._mainForm.MainWindow.EnableCapturePanel(false);
                            this._mainForm.MainWindow.EnableRecorderPanel(false);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                            // ペン描画中かもしれないので終了させる。
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));

                            // 図形選択を完了する。
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));

                            // 上スワイプと被ると困るので、キャンセルさせる
                            this._mainForm.MainWindow.CancelMenuTouchDown();

                            // スクロール中かもしれないので強制的に終了させる
                            this._mainForm.ForceCompleteScroll();

                            // 領域選択も終了させておく
                            this._mainForm.CancelRegionCapture();

                            // AutoGroupingObjectDecide runs only after drawing, selection, scroll
                            // and region capture have been forced to finish.
                            this.AutoGroupingObjectDecide();

                            // PowerPoint mode is left only when a PowerPoint board has been
                            // created. The true argument forces the exit even when that board has
                            // no pages left.
                            if (this._boards.ContainsKey(DrawingBoardType.PowerPoint))
                            {
                                var vm = this._boards[DrawingBoardType.PowerPoint] as PowerPointDrawingBoardViewModel;

                                // パワーポイントのページが既に0枚以下になっている場合があるので、
                                // 必ずExitを行うように第二引数でtrueを渡す。
                                this.ExitPowerPointMode(vm, true);
                            }

                            // モデル上、図形がなければ保存しないように
                            // なっているのでなんら問題ない。
                            var colorVM = this._boards[DrawingBoardType.Color] as ColorDrawingBoardViewModel;
                            // Only the color board's object count decides whether the save prompt
                            // appears. With zero objects the window closes without asking. With
                            // one or more, the prompt defaults to No.
                            if (colorVM.GetDrawingObjectCount() > 0)
                            {
                                // avalonではWindowsForm時に入れたフラグを利用しての分岐があるが、
                                // プロジェクトを保存する処理は1以上の図形がある場合のみ実行するので
                                // ここに入るときは1以上の図形がある場合と見て相違ない。

                                // それでも、変更フラグをみて、ダイアログを出すかどうかを判断している。
                                // 理由がないがAvalonに合わせておく
                                var result = this.Messenger.RaiseConfirmationMessage(
                                    Message.AskSave,
                                    null, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                                // Yes saves to the current ProjectFilePath. The null second
                                // argument goes with the existing note that no file-name dialog is
                                // shown.
                                if (result == System.Windows.MessageBoxResult.Yes)
                                {
                                    // プロジェクトファイルの保存。ファイル名指定ダイアログは表示しない。
                                    this.ProjectSaveAction(this.ProjectFilePath, null);
                                }
                            }

                            // The recorder dialog is closed synchronously before the close message
                            // is posted.
                            this._mainForm.MainWindow.CloseRecorderDialog();

                            // 非同期にしてロックかかったっぽくなるのを防ぐ。
                            this.Dispatcher.BeginInvoke(new Action(delegate
                            {
                                // BeginInvoke queues the close, so it runs after this delegate and
                                // its finally block have returned rather than inside the command
                                // call.
                                this.Messenger.Raise(new WindowCloseMessage());
                            }));
                        }
                        catch (System.Exception)
                        {
                            // Any exception from the shutdown steps above still queues the same
                            // close message. An error exit therefore always ends in a close
                            // request, though the save may not have happened.
                            this.Dispatcher.BeginInvoke(new Action(delegate
                            {
                                this.Messenger.Raise(new WindowCloseMessage());
                            }));
                        }
                        finally
                        {
                            // Unlike the other commands, the pen and keyboard flags are cleared
                            // here at once, not through the timer. The inner try discards any
                            // exception raised while restoring state, so nothing escapes the
                            // command.
                            try
                            {
                                this.IgnorePenTouch = false;
                                this.IgnoreKeyboardShortCut = false;
                                MainWindowViewModel.IsShowCursor = false;
                                this._mainForm.ManipulationController.IsShowModalDialog = false;

                                this._mainForm.MainWindow.EnableCapturePanel(true);
                                this._mainForm.MainWindow.EnableRecorderPanel(true);
                                this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// アプリケーション終了コマンドを取得する。
        /// </summary>
        [ViewModelProperty("AppExitCommand")]
        public ICommand AppExitCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    delegate(CommandParameterCollection parameters)
                    {
                        // Guards against re-entry while an exit is already running, for example a
                        // second exit request while the confirmation box is open. It only calls
                        // SetForeground and returns, and it leaves all flags as they are.
                        if (this._isExiting)
                        {
                            this.SetForeground();
                            return;
                        }

                        // Set before the try block; the finally block resets it on every path,
                        // including after a close has been queued.
                        this._isExiting = true;

                        // Read in finally: when the exit does not go ahead, input is re-enabled
                        // through the delay timer.
                        bool doExit = false;

                        try
                        {
                            this.IgnorePenTouch = true;
                            this.IgnoreKeyboardShortCut = true;
                            this._mainForm.ManipulationController.IsShowModalDialog = true;
                            MainWindowViewModel.IsShowCursor = true;

                            this._mainForm.MainWindow.EnableCapturePanel(false);
                            this._mainForm.MainWindow.EnableRecorderPanel(false);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                            // ペン描画中かもしれないので終了させる。
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));

                            // 図形選択を完了する。
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));

                            // 上スワイプと被ると困るので、キャンセルさせる
                            this._mainForm.MainWindow.CancelMenuTouchDown();

                            // スクロール中かもしれないので強制的に終了させる
                            this._mainForm.ForceCompleteScroll();

                            // 領域選択も終了させておく
                            this._mainForm.CancelRegionCapture();

                            this.AutoGroupingObjectDecide();

                            // Force is true only when the first parameter is a boxed bool equal to
                            // true. A null or empty collection, or any other first value, gives
                            // false. For [true, Right] the box is skipped; for [false] or null the
                            // user is asked.
                            bool isForce = parameters != null && parameters.Count > 0 && parameters[0] is bool && (bool)parameters[0] == true;

                            // The condition short-circuits, so the confirmation box appears only
                            // for a non-forced exit. Its default answer is No, which leaves the
                            // application running.
                            if (isForce == true ||
                                this.Messenger.RaiseConfirmationMessage(
                                Message.AskAppExit,
                                    null, MessageBoxButton.YesNo, MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
                            {
                                // The thumbnail list is hidden before PowerPoint mode ends and
                                // before the save prompt appears.
                                this.PageThumbnailListViewModel.HideThumbnailView(false);

                                if (this._boards.ContainsKey(DrawingBoardType.PowerPoint))
                                {
                                    var vm = this._boards[DrawingBoardType.PowerPoint] as PowerPointDrawingBoardViewModel;

                                    // パワーポイントのページが既に0枚以下になっている場合があるので、
                                    // 必ずExitを行うように第二引数でtrueを渡す。
                                    this.ExitPowerPointMode(vm, true);
                                }

                                // モデル上、図形がなければ保存しないように
                                // なっているのでなんら問題ない。
                                var colorVM = this._boards[DrawingBoardType.Color] as ColorDrawingBoardViewModel;
                                if (colorVM.GetDrawingObjectCount() > 0)
                                {
                                    // avalonではWindowsForm時に入れたフラグを利用しての分岐があるが、
                                    // プロジェクトを保存する処理は1以上の図形がある場合のみ実行するので
                                    // ここに入るときは1以上の図形がある場合と見て相違ない。

                                    // それでも、変更フラグをみて、ダイアログを出すかどうかを判断している。
                                    // 理由がないがAvalonに合わせておく
                                    var result = this.Messenger.RaiseConfirmationMessage(
                                        Message.AskSave,
                                        null, MessageBoxButton.YesNo, MessageBoxImage.Question, System.Windows.MessageBoxResult.No);
                                    if (result == System.Windows.MessageBoxResult.Yes)
                                    {
                                        // プロジェクトファイルの保存。ファイル名指定ダイアログは表示しない。
                                        this.ProjectSaveAction(this.ProjectFilePath, null);
                                    }
                                }

                                // The second parameter is optional. If it is a DrawingMenuPosition
                                // it is written to the desktop menu position setting before
                                // closing. For [true, DrawingMenuPosition.Right], Right is stored.
                                if (parameters != null && parameters.Count >= 2 && parameters[1] is DrawingMenuPosition)
                                {
                                    var pos = (DrawingMenuPosition)parameters[1];
                                    SettingModel.UserProperties.Menu.Desktop.MenuPosition = pos;
                                }

                                this._mainForm.MainWindow.CloseRecorderDialog();

                                // From here the exit is committed, and IsRestart is set equal to
                                // isForce. A forced exit is marked as a restart; an exit the user
                                // confirmed is not.
                                doExit = true;
                                ApplicationModel.IsRestart = isForce;

                                // 非同期にしてロックかかったっぽくなるのを防ぐ。
                                this.Dispatcher.BeginInvoke(new Action(delegate
                                {
                                    this.Messenger.Raise(new WindowCloseMessage());
                                }));
                            }
                            
                        }
                        finally
                        {
                            // Cursor, modal flag, panels and _isExiting are reset on every path.
                            // When the exit goes ahead, IgnorePenTouch and IgnoreKeyboardShortCut
                            // stay set, so input remains blocked until the queued close runs.
                            // There is no catch block: an exception resets this state, starts the
                            // timer because doExit is false, and then propagates.
                            MainWindowViewModel.IsShowCursor = false;
                            this._mainForm.ManipulationController.IsShowModalDialog = false;
                            if (doExit == false)
                            {
                                this._delayIgnoreFalseTimer.Start();
                            }
                            this._mainForm.MainWindow.EnableCapturePanel(true);
                            this._mainForm.MainWindow.EnableRecorderPanel(true);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                            // Cleared even after the close is queued, so another exit request can
                            // run before the window actually closes.
                            this._isExiting = false;
                        }
                    });
            }
        }

        /// <summary>
        /// アプリケーションバージョン表示コマンドを取得する。
        /// </summary>
        [ViewModelProperty("AppVersionCommand")]
        public ICommand AppVersionCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        try
                        {
                            // Same lock-down as the exit commands, so touches and shortcuts do not
                            // reach the board behind the About dialog.
                            this.IgnorePenTouch = true;
                            this.IgnoreKeyboardShortCut = true;
                            this._mainForm.ManipulationController.IsShowModalDialog = true;
                            MainWindowViewModel.IsShowCursor = true;

                            this._mainForm.MainWindow.EnableCapturePanel(false);
                            this._mainForm.MainWindow.EnableRecorderPanel(false);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                            // ペン描画中かもしれないので終了させる。
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));

                            // 図形選択を完了する。
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));

                            // 上スワイプと被ると困るので、キャンセルさせる
                            this._mainForm.MainWindow.CancelMenuTouchDown();

                            // スクロール中かもしれないので強制的に終了させる
                            this._mainForm.ForceCompleteScroll();

                            // 領域選択も終了させておく
                            this._mainForm.CancelRegionCapture();

                            this.AutoGroupingObjectDecide();

                            // The finally block runs only after Raise returns for the "About"
                            // dialog.
                            this.Messenger.Raise(
                                new ModalDialogMessage(this, "About"));
                        }
                        finally
                        {
                            // The timer is started first, then the modal flag and cursor are reset
                            // at once. Pen and keyboard input stay ignored until the timer clears
                            // them, which keeps the touch that closed the dialog from reaching the
                            // board.
                            this._delayIgnoreFalseTimer.Start();

                            this._mainForm.ManipulationController.IsShowModalDialog = false;
                            MainWindowViewModel.IsShowCursor = false;

                            this._mainForm.MainWindow.EnableCapturePanel(true);
                            this._mainForm.MainWindow.EnableRecorderPanel(true);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    });
            }
        }

        /// <summary>
        /// ヘルプコマンドを取得する。
        /// </summary>
        [ViewModelProperty("AppHelpCommand")]
        public ICommand AppHelpCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // This command ends in-progress operations but does not block input, set
                        // the modal flag or disable panels, because it shows no dialog of its own
                        // on success.
                        this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));

                        // 図形選択を完了する。
                        this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));

                        // 上スワイプと被ると困るので、キャンセルさせる
                        this._mainForm.MainWindow.CancelMenuTouchDown();

                        // スクロール中かもしれないので強制的に終了させる
                        this._mainForm.ForceCompleteScroll();

                        // 領域選択も終了させておく
                        this._mainForm.CancelRegionCapture();

                        this.AutoGroupingObjectDecide();

                        try
                        {
                            // With a projector connected the projector manual's address is opened;
                            // otherwise the standard manual's. Process.Start hands the string to
                            // the shell's default handler.
                            if (this.IsProjectorConnected)
                            {
                                Process.Start(Others.ManualURLforPJ);
                            }
                            else
                            {
                                Process.Start(Others.ManualURL);
                            }
                            // Called only after Process.Start succeeds. A failure skips it and
                            // shows the browser-launch error with the Hand icon instead.
                            this._mainForm.MainWindow.SetNextTouchForeground();
                        }
                        catch (Exception)
                        {
                            this.Messenger.RaiseInformationMessage(
                                Message.Error.WebBrowserLaunchFailed_050, null,
                                MessageBoxImage.Hand);
                        }
                    },
                    () => { return true; });
            }
        }

        /// <summary>
        /// 設定項目に応じた、各種ダイアログを表示するコマンドを取得する。
        /// </summary>
        [ViewModelProperty("AppSettingCommand")]
        public ICommand AppSettingCommand
        {
            get
            {
                // ShowSettingDialog receives the whole parameter collection. CanExecute reports
                // false for a null or empty collection, so bindings that check it never pass an
                // empty one.
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) => this.ShowSettingDialog(parameters),
                    (parameters) =>
                    {
                        // おそらくありえないが一応
                        if (parameters == null || parameters.Count == 0)
                        {
                            return false;
                        }

                        return true;
                    });
            }
        }

        /// <summary>
        /// アプリケーション手動更新用のコマンドを表示するコマンドを取得する。
        /// </summary>
        [ViewModelProperty("AppNewVersionCommand")]
        public ICommand AppNewVersionCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // Blocks pen and keyboard input and disables the panels around
                        // AppNewVersionCommand2. Unlike the other dialog commands, it does not set
                        // the modal flag or change the cursor.
                        try
                        {
                            this.IgnorePenTouch = true;
                            this.IgnoreKeyboardShortCut = true;

                            this._mainForm.MainWindow.EnableCapturePanel(false);
                            this._mainForm.MainWindow.EnableRecorderPanel(false);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                            // Reading AppNewVersionCommand2 builds a fresh command, which is
                            // executed at once with a null parameter that its delegate does not
                            // use.
                            this.AppNewVersionCommand2.Execute(null);
                        }
                        finally
                        {
                            // Input is re-enabled through the delay timer whether or not the
                            // browser launch succeeded. The panels are turned back on immediately.
                            this._delayIgnoreFalseTimer.Start();

                            this._mainForm.MainWindow.EnableCapturePanel(true);
                            this._mainForm.MainWindow.EnableRecorderPanel(true);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    },
                    () => { return true; });
            }
        }

        /// <summary>
        /// アプリケーション手動更新用のコマンドを表示するコマンドを取得する。
        /// </summary>
        [ViewModelProperty("AppNewVersionCommand2")]
        public ICommand AppNewVersionCommand2
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // ペン描画中かもしれないので終了させる。
                        this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));

                        // 図形選択を完了する。
                        this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));

                        // 上スワイプと被ると困るので、キャンセルさせる
                        this._mainForm.MainWindow.CancelMenuTouchDown();

                        // スクロール中かもしれないので強制的に終了させる
                        this._mainForm.ForceCompleteScroll();

                        // 領域選択も終了させておく
                        this._mainForm.CancelRegionCapture();

                        this.AutoGroupingObjectDecide();

                        try
                        {
                            if (this.IsProjectorConnected)
                            {
                                Process.Start(Others.NewVersionURLforPJ);
                            }
                            else
                            {
                                Process.Start(Others.NewVersionURL);
                            }
                            this._mainForm.MainWindow.SetNextTouchForeground();
                        }
                        catch (Exception)
                        {
                            this.Messenger.RaiseInformationMessage(
                                Message.Error.WebBrowserLaunchFailed_050, null,
                                MessageBoxImage.Hand);
                        }
                    },
                    () => { return true; });
            }
        }

        /// <summary>
        /// 左メニューのタッチをONにする設定値変更コマンド
        /// </summary>
        [ViewModelProperty("LeftMenuVisibleCommand")]
        public ICommand LeftMenuVisibleCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // Passes the visibility change for the left menu to the MenuVisibleManager
                        // singleton, then runs AutoGroupingObjectDecide.
                        MenuVisibleManager.Instance.ChangeMenuVisible(Visibility.Visible, MenuVisibleManager.MenuPosition.Left);
                        this.AutoGroupingObjectDecide();
                    },
                    () => { return true; });
            }
        }

        /// <summary>
        /// 左メニューのタッチをOFFにする設定値変更コマンド
        /// </summary>
        [ViewModelProperty("LeftMenuInvisibleCommand")]
        public ICommand LeftMenuInvisibleCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // Hides the left menu the same way; AutoGroupingObjectDecide follows the
                        // change.
                        MenuVisibleManager.Instance.ChangeMenuVisible(Visibility.Hidden, MenuVisibleManager.MenuPosition.Left);
                        this.AutoGroupingObjectDecide();
                    },
                    () => { return true; });
            }
        }

        /// <summary>
        /// 右メニューのタッチをONにする設定値変更コマンド
        /// </summary>
        [ViewModelProperty("RightMenuVisibleCommand")]
        public ICommand RightMenuVisibleCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // Same as the left-menu command, but for the right menu position.
                        MenuVisibleManager.Instance.ChangeMenuVisible(Visibility.Visible, MenuVisibleManager.MenuPosition.Right);
                        this.AutoGroupingObjectDecide();
                    },
                    () => { return true; });
            }
        }

        /// <summary>
        /// 右メニューのタッチをOFFにする設定値変更コマンド
        /// </summary>
        [ViewModelProperty("RightMenuInvisibleCommand")]
        public ICommand RightMenuInvisibleCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // Hides the right menu, followed by AutoGroupingObjectDecide as in the
                        // other three side-menu commands.
                        MenuVisibleManager.Instance.ChangeMenuVisible(Visibility.Hidden, MenuVisibleManager.MenuPosition.Right);
                        this.AutoGroupingObjectDecide();
                    },
                    () => { return true; });
            }
        }

        /// <summary>
        /// デスクトップのメニュー表示変更コマンド
        /// </summary>
        [ViewModelProperty("DesktopMenuVisibleCommand")]
        public ICommand DesktopMenuVisibleCommand
        {
            get
            {
                // Always makes the left menu visible, takes no parameters and does not call
                // AutoGroupingObjectDecide. Without a CanExecute delegate, its availability is
                // left to DelegateCommand.
                return new DelegateCommand(
                    () =>
                    {
                        // v31プレビュー1.2暫定仕様追加項目
                        
                        MenuVisibleManager.Instance.ChangeMenuVisible(Visibility.Visible, MenuVisibleManager.MenuPosition.Left);
                    });
            }
        }

        /// <summary>
        /// デスクトップのメニュー表示変更コマンド
        /// </summary>
        [ViewModelProperty("DesktopMenuInvisibleCommand")]
        public ICommand DesktopMenuInvisibleCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // v31プレビュー1.2暫定仕様追加項目
                        if (parameters == null || parameters.Count < 2)
                        {
                            // At least two parameters are needed; the first is not used here. With
                            // fewer, execution returns without any change.
                            return;
                        }
                        // Left maps to the left menu and every other DrawingMenuPosition value
                        // maps to the right one. For example [x, Left] hides the left menu and [x,
                        // Right] hides the right menu.
                        var desktopMenuPos = (DrawingMenuPosition)parameters[1];
                        MenuVisibleManager.Instance.ChangeMenuVisible(
                            Visibility.Hidden,
                            (desktopMenuPos == DrawingMenuPosition.Left)
                                ? MenuVisibleManager.MenuPosition.Left
                                : MenuVisibleManager.MenuPosition.Right);
                    },
                    (parameters) => 
                    {
                        // CanExecute applies the same two-parameter check as the execute body, so
                        // a binding with a short collection shows the command as disabled.
                        if (parameters == null || parameters.Count < 2)
                        {
                            return false;
                        }
                        return true;
                    });
            }
        }
    }
}
