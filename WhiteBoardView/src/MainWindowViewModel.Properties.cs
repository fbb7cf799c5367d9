/*
 * Holds the main window view model's state: one view model per drawing board, the menu and canvas
 * state, pen-button and design-mode options read from user settings, and the zoom and display-size
 * operations that act on the boards. The constructor builds the boards from the application model
 * and subscribes to settings changes. After that, the settings handler keeps the pen-button and
 * gesture state in step with the stored settings. Most properties raise change notifications only
 * when their value actually changes, and some also raise notifications for the properties derived
 * from them. Members that reach the drawing form (recorder state, window placement, display
 * resizing) need SetMainForm to have been called first. ChangeDisplaySize rescales every drawing
 * object on every board page when the screen size changes.
 */
namespace WhiteBoard.View
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq.Expressions;
    using System.Printing;
    using System.Timers;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using WhiteBoard.Model.Application;
    using WhiteBoard.Model.DrawingObject;
    using WhiteBoard.Model.Service.Input;
    using WhiteBoard.Model.Settings;
    using WhiteBoard.View.DrawingObject;
    using WhiteBoard.View.Messaging;
    using WpfApplicationFramework;
    using WpfApplicationFramework.Event;
    using WpfApplicationFramework.Messaging;
    using WpfApplicationFramework.Model.Settings;
    using WpfApplicationFramework.Service;
    using WpfApplicationFramework.Service.Application;
    using WpfApplicationFramework.View;


    /// <summary>
    /// MainWindow.xamlのViewModelです。
    /// </summary>
    partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Board view models keyed by board type, so there is at most one per type; CurrentBoard,
        /// Boards and GetDrawingBoard all read from this map.
        /// </summary>
        private readonly Dictionary<DrawingBoardType, DrawingBoardViewModel> _boards = new Dictionary<DrawingBoardType, DrawingBoardViewModel>();

        private readonly PenCollection _pens = new PenCollection();

        /// <summary>ペンに関する現在の情報</summary>
        private Dictionary<PenID, PenInfo> _prevPenInfo = new Dictionary<PenID, PenInfo>();

        private bool _touchCommandRecursiveCall = true;

        /// <summary>
        /// ViewのMainWindowの初期化を行います。
        /// </summary>
        public MainWindowViewModel()
        {
            // The application model is fetched by its registered name; each of its drawing boards
            // gets a view model here.
            var appModel = this.AppService.GetModel<Model.Application.ApplicationModel>("WhiteBoard.Model.ApplicationModel");

            foreach (var board in appModel.DrawingBoards)
            {
                var boardVM = DrawingBoardViewModel.CreateDrawingBoardViewModel(this, board);
                // Boards for which no view model could be created are skipped, so CurrentBoard
                // returns null for that type; a second board with the same type would make
                // Dictionary.Add throw.
                if (null != boardVM)
                {
                    this._boards.Add(board.Type, boardVM);
                }
            }

            // The settings model is subscribed to through the weak event manager, and the listener
            // is also recorded in Listeners together with the handler.
            var settings = this.AppService.GetModel<WpfApplicationFramework.Model.Settings.ISettingsModel>("WhiteBoard.Model.Settings.SettingModel");
            {
                var listener = new SettingsPropertyValueChangedEventListener(this.SettingModel_SettingsPropertyValueChanged);
                SettingsPropertyValueChangedEventManager.AddListener(settings, listener);
                this.Listeners.Add(listener, settings, new EventHandler<SettingsPropertyValueChangedEventArgs>(this.SettingModel_SettingsPropertyValueChanged));
            }
            // Initial values come from the user settings through the property setters. A setter
            // only acts on a change, so a setting equal to the field's current value raises
            // nothing; for IsCudEnabled this also leaves DrawingAttribute.IsCudEnabled untouched.
            this.PenButton2Extension = SettingModel.UserProperties.Pen.PenButton2Extension;
            this.PenButton3Extension = SettingModel.UserProperties.Pen.PenButton3Extension;
            this.IsCudEnabled = SettingModel.UserProperties.Current.IsCudEnabled;
            // Starts with a drawing tool bound to the empty pen ID, so ActiveDrawingTool is never
            // null after construction.
            this.ActiveDrawingTool = new DrawingToolInfo(new PenInfo(PenID.Empty));
            // Dispatcher timer that, 100 ms after it is started, clears the pen-touch and
            // keyboard-shortcut suppression flags in DelayIgnoreFalseTimer_Tick.
            this._delayIgnoreFalseTimer = new DispatcherTimer(DispatcherPriority.Normal);
            this._delayIgnoreFalseTimer.Tick += this.DelayIgnoreFalseTimer_Tick;
            this._delayIgnoreFalseTimer.Interval = TimeSpan.FromMilliseconds(100);
            // Initial folders for the image and PowerPoint file dialogs are the application's
            // default picture and document directories.
            this._initialImageDirectory = ApplicationModel.DefaultPictureDirectoryPath;
            this._initialPPTDirectory = ApplicationModel.DefaultDocumentDirectoryPath;
        }

        /// <summary>
        /// 右側メニュー自動遷移を抑止するためのタイマー動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelayIgnoreFalseTimer_Tick(object sender, EventArgs e)
        {
            // A tick that arrives after disposal returns without touching any state; the exception
            // from the disposal check is swallowed.
            try { this.ThrowExceptionIfDisposed(); }
            catch { return; }

            // Clearing IgnorePenTouch through its setter also passes the value on to Monitor, if
            // one is set.
            this.IgnorePenTouch = false;
            this.IgnoreKeyboardShortCut = false;
            // The timer is one-shot: it stops after its first tick, and its interval is set back
            // to 100 ms so the next Start uses that delay even if a caller changed it.
            this._delayIgnoreFalseTimer.Stop();
            this._delayIgnoreFalseTimer.Interval = TimeSpan.FromMilliseconds(100);
        }

        #region SettingsフォルダにあるSettings情報が更新されたら発生するイベント

        /// <summary>
        /// Settings情報が変更されたら呼ばれます
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingModel_SettingsPropertyValueChanged(object sender, SettingsPropertyValueChangedEventArgs e)
        {
            // Each branch compares the changed property's ID with the ID resolved from a settings
            // expression; a change to any other setting is ignored.
            if (e.Property.ID == SettingsPropertyHelper.GetPropertyID(() => SettingModel.UserProperties.General.IsMenuDisplayOneSideOnly))
            {
                // 右、左メニュー完全分離のオプションが変更されたら

                if (this.IsLeftMenuOpen && this.IsRightMenuOpen)
                {
                    // 両方のメニューが出ていたら、右メニューを隠す

                    this.RightMenuInvisibleCommand.Execute(null);
                }
            }
            else if (e.Property.ID == SettingsPropertyHelper.GetPropertyID(() => SettingModel.UserProperties.Pen.PenButton2Extension))
            {
                // The new value is unboxed straight to PenButtonExtensionType, so a value stored
                // with any other type makes the cast throw.
                this.PenButton2Extension = (PenButtonExtensionType)e.NewValue;
            }
            else if (e.Property.ID == SettingsPropertyHelper.GetPropertyID(() => SettingModel.UserProperties.Pen.PenButton3Extension))
            {
                this.PenButton3Extension = (PenButtonExtensionType)e.NewValue;
            }
            else if (e.Property.ID == SettingsPropertyHelper.GetPropertyID(() => SettingModel.UserProperties.Gesture.IsEnabled))
            {
                // Bindings on IsGestureEnabled are notified first, because that property reads the
                // setting directly and stores no copy of it.
                this.RaisePropertyChanged(() => this.IsGestureEnabled);

                // The pen-touch monitor service is looked up by its registered name each time this
                // setting changes.
                var measure = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
                var flags = measure.GetFlags();

                // Exactly one of the two gesture flags is set afterwards, and the other flag bits
                // read from the monitor are written back unchanged.
                if (SettingModel.UserProperties.Gesture.IsEnabled)
                {
                    flags |= PenTouchMonitorFlags.GestureEnabled;
                    flags &= ~PenTouchMonitorFlags.GestureDisabled;
                }
                else
                {
                    flags &= ~PenTouchMonitorFlags.GestureEnabled;
                    flags |= PenTouchMonitorFlags.GestureDisabled;
                }
                measure.SetFlags(flags);
            }
        }
        #endregion

        #region Properties

        #region CanvasBounds変更通知プロパティ

        /// <summary>キャンバスの表示領域を取得/設定します。</summary>
        [ViewModelProperty]
        public Rect CanvasBounds
        {
            get
            {
                return this._canvasBounds;
            }
            set
            {
                // Rect equality compares position and size, so assigning an equal rectangle raises
                // no notification.
                if (this._canvasBounds != value)
                {
                    this._canvasBounds = value;
                    this.RaisePropertyChanged(() => this.CanvasBounds);
                }
            }
        }

        #endregion

        #region CanvasScale変更通知プロパティ

        /// <summary>キャンバス描画領域の拡大/縮小率。</summary>
        [ViewModelProperty]
        public double CanvasScale
        {
            get
            {
                return this._canvasScale;
            }
            set
            {
                if (this._canvasScale != value)
                {
                    this._canvasScale = value;
                    this.RaisePropertyChanged(() => this.CanvasScale);
                }
            }
        }
        /// <summary>
        /// Starts at 1.0, meaning no scaling until a value is assigned.
        /// </summary>
        private double _canvasScale = 1.0;
        #endregion

        #region CanvasMagnification変更通知プロパティ

        /// <summary>キャンバスの拡大率を取得/設定します。</summary>
        [ViewModelProperty]
        public double CanvasMagnification
        {
            get
            {
                return this._canvasMagnification;
            }
            set
            {
                if (this._canvasMagnification != value)
                {
                    this._canvasMagnification = value;
                    this.RaisePropertyChanged(() => this.CanvasMagnification);
                }
            }
        }
        /// <summary>
        /// Starts at 1.0, meaning no magnification until a value is assigned.
        /// </summary>
        private double _canvasMagnification = 1.0;

        #endregion

        #region MainMenuType変更通知プロパティ

        /// <summary>メニューの表示形態を取得/設定します。</summary>
        [ViewModelProperty]
        public DrawingMenuType MainMenuType
        {
            get
            {
                return this._mainMenuType;
            }
            set
            {
                if (this._mainMenuType != value)
                {
                    this._mainMenuType = value;
                    this.RaisePropertyChanged(() => this.MainMenuType);
                    // The new menu type is also written to the user settings, after the
                    // notification has been raised.
                    SettingModel.UserProperties.General.DrawingMenuType = this._mainMenuType;
                }
            }
        }
        #endregion

        #region IsLeftMenuOpen変更通知プロパティ

        /// <summary>左側のメニューが開いているかどうかを取得/設定します。</summary>
        [ViewModelProperty]
        public bool IsLeftMenuOpen
        {
            get
            {
                return this._isLeftMenuOpen;
            }
            set
            {
                if (this._isLeftMenuOpen != value)
                {
                    this._isLeftMenuOpen = value;
                    this.RaisePropertyChanged(() => this.IsLeftMenuOpen);
                    // IsMenuOpen is derived from both side menus, so a change to either one must
                    // notify it too.
                    this.RaisePropertyChanged(() => this.IsMenuOpen);
                }
            }
        }
        #endregion

        #region IsRightMenuOpen変更通知プロパティ

        /// <summary>右側のメニューが開いているかどうかを取得/設定します。</summary>
        [ViewModelProperty]
        public bool IsRightMenuOpen
        {
            get
            {
                return this._isRightMenuOpen;
            }
            set
            {
                if (this._isRightMenuOpen != value)
                {
                    this._isRightMenuOpen = value;
                    this.RaisePropertyChanged(() => this.IsRightMenuOpen);
                    // Same rule as the left menu: IsMenuOpen is notified along with this property.
                    this.RaisePropertyChanged(() => this.IsMenuOpen);
                }
            }
        }
        #endregion

        #region IsMenuOpen変更通知プロパティ

        /// <summary>どちらかのメニューが開いているかどうかを取得します。</summary>
        [ViewModelProperty]
        public bool IsMenuOpen
        {
            get
            {
                // Computed on every read; it has no backing field and no setter.
                return (this.IsLeftMenuOpen || this.IsRightMenuOpen);
            }
        }
        #endregion

        #region IsDesktopMenuOpen変更通知プロパティ

        /// <summary>デスクトップ側のメニューが開いているかどうかを取得/設定します。</summary>
        [ViewModelProperty]
        public bool IsDesktopMenuOpen
        {
            get
            {
                return this._isDesktopMenuOpen;
            }
            set
            {
                if (this._isDesktopMenuOpen != value)
                {
                    this._isDesktopMenuOpen = value;
                    this.RaisePropertyChanged(() => this.IsDesktopMenuOpen);
                }
            }
        }
        #endregion

        #region Pens変更通知プロパティ
        /// <summary>スクリプティングに使用するペンのコレクションを取得します。</summary>
        [ViewModelProperty]
        public PenCollection Pens
        {
            // The same collection instance is returned for the whole life of the view model.
            get { return this._pens; }
        }

        #endregion

        #region Boards変更通知プロパティ
        /// <summary>ホワイトボードのコレクションを取得します。</summary>
        [ViewModelProperty]
        public IList<DrawingBoardViewModel> Boards
        {
            get
            {
                // Returns a new list on every call, in dictionary enumeration order, so callers
                // may change it without affecting the board map.
                return new List<DrawingBoardViewModel>(this._boards.Values);
            }
        }

        #endregion

        #region CurrentBoardType変更通知プロパティ

        /// <summary>現在表示しているホワイトボードの種類を取得/設定します。</summary>
        [ViewModelProperty]
        public DrawingBoardType CurrentBoardType
        {
            get
            {
                return this._curBoardType;
            }
            set
            {
                if (this._curBoardType != value)
                {
                    this._curBoardType = value;
                    this.RaisePropertyChanged(() => this.CurrentBoardType);
                    // CurrentBoard is looked up from this type, so its notification is raised
                    // together with this one.
                    this.RaisePropertyChanged(() => this.CurrentBoard);
                }
            }
        }
        /// <summary>
        /// The Color board is the initial selection.
        /// </summary>
        private DrawingBoardType _curBoardType = DrawingBoardType.Color;

        #endregion

        #region CurrentBoard変更通知プロパティ
        /// <summary>現在選択されているボードを取得します。</summary>
        [ViewModelProperty]
        public DrawingBoardViewModel CurrentBoard
        {
            get
            {
                DrawingBoardViewModel db = null;
                // Returns null when no view model was created for the current type.
                return this._boards.TryGetValue(CurrentBoardType, out db) ? db : null;
            }
        }
        #endregion

        #region NextBoardType変更通知プロパティ

        /// <summary>ジェスチャーで次に切り替えるホワイトボードの種類を取得/設定します。</summary>
        [ViewModelProperty]
        public DrawingBoardType NextBoardType
        {
            get
            {
                return this._nextBoardType;
            }
            set
            {
                if (this._nextBoardType != value)
                {
                    this._nextBoardType = value;
                    this.RaisePropertyChanged(() => this.NextBoardType);
                }
            }
        }

        #endregion

        #region PenButton2Extension変更通知プロパティ
        /// <summary>
        /// ペンボタン2に割り当てる機能を取得、設定する
        /// </summary>
        [ViewModelProperty]
        public PenButtonExtensionType PenButton2Extension
        {
            get
            {
                return this._penBtn2Ext;
            }
            set
            {
                if (this._penBtn2Ext != value)
                {
                    this._penBtn2Ext = value;
                    this.RaisePropertyChanged(() => this.PenButton2Extension);
                }
            }
        }
        #endregion

        #region PenButton3Extension変更通知プロパティ
        /// <summary>
        /// ペンボタン3に割り当てる機能を取得、設定する
        /// </summary>
        [ViewModelProperty]
        public PenButtonExtensionType PenButton3Extension
        {
            get
            {
                return this._penBtn3Ext;
            }
            set
            {
                if (this._penBtn3Ext != value)
                {
                    this._penBtn3Ext = value;
                    this.RaisePropertyChanged(() => this.PenButton3Extension);
                }
            }
        }
        #endregion

        #region IgnorePenTouch変更通知プロパティ
        /// <summary>
        /// ペンタッチを無視するかどうか
        /// </summary>
        [ViewModelProperty]
        public bool IgnorePenTouch
        {
            get
            {
                return this._ignorePenTouch;
            }
            set
            {
                if (this._ignorePenTouch != value)
                {
                    this._ignorePenTouch = value;
                    this.RaisePropertyChanged(() => this.IgnorePenTouch);

                    // The value is passed on to the monitor only when one is set at the time of
                    // the change; a monitor assigned later does not receive the current value from
                    // this setter.
                    if (null != this.Monitor)
                    {
                        this.Monitor.IgnorePenTouch = value;
                    }
                }
            }
        }

        #endregion

        #region IgnoreKeyboardShortCut変更通知プロパティ
        /// <summary>
        /// キーボードショートカットを無視するかどうか
        /// </summary>
        [ViewModelProperty]
        public bool IgnoreKeyboardShortCut
        {
            get
            {
                return this._ignoreKBShortCut;
            }
            set
            {
                if (this._ignoreKBShortCut != value)
                {
                    this._ignoreKBShortCut = value;
                    this.RaisePropertyChanged(() => this.IgnoreKeyboardShortCut);
                }
            }
        }
        #endregion

        #region ForceFinishingFlag変更通知プロパティ
        /// <summary>強制終了フラグ</summary>
        [ViewModelProperty]
        public bool ForceFinishingFlag
        {
            get
            {
                return this._forceFinishingFlag;
            }
            set
            {
                if (this._forceFinishingFlag != value)
                {
                    this._forceFinishingFlag = value;
                    this.RaisePropertyChanged(() => this.ForceFinishingFlag);
                }
            }
        }
        #endregion

        #region PageThumbnailListViewModel変更通知プロパティ
        /// <summary>PageThumbnailListViewModelを取得します。</summary>
        [ViewModelProperty]
        public PageThumbnailListViewModel PageThumbnailListViewModel
        {
            get
            {
                // Created on the first read; the change handler is attached only at that point, so
                // it is subscribed exactly once.
                if (null == this._pageThumbListVM)
                {
                    this._pageThumbListVM = new PageThumbnailListViewModel(this);
                    this._pageThumbListVM.PropertyChanged += this.OnPageThumbnailListViewModelPropertyChanged;
                }
                return this._pageThumbListVM;
            }
        }

        #endregion

        #region ScreenCaptureDialogViewModel変更通知プロパティ
        /// <summary>ScreenCaptureDialogViewModelを取得します。</summary>
        [ViewModelProperty]
        public WhiteBoard.View.Dialog.ScreenCaptureDialogViewModel ScreenCaptureDialogViewModel
        {
            get
            {
                // Created on the first read and reused afterwards.
                if (null == this._captureDlgVM)
                {
                    this._captureDlgVM = new WhiteBoard.View.Dialog.ScreenCaptureDialogViewModel(this);
                }
                return this._captureDlgVM;
            }
        }
        #endregion

        #region IsRecording変更通知プロパティ
        /// <summary>
        /// レコーダが録画中かどうかを取得する
        /// </summary>
        [ViewModelProperty]
        public bool IsRecording
        {
            get
            {
                // Reads the recorder state from the drawing form's main window on every read, so
                // SetMainForm must have been called before this property is bound.
                return this._mainForm.MainWindow.IsRecording();
            }
        }
        #endregion

        #region IsRecorderMinimized変更通知プロパティ
        /// <summary>
        /// レコーダが最小化されているかどうかを取得する
        /// </summary>
        [ViewModelProperty]
        public bool IsRecorderMinimized
        {
            get
            {
                // Same source as IsRecording, and it likewise needs the drawing form to be set.
                return this._mainForm.MainWindow.IsRecorderMinimized();
            }
        }
        #endregion

        /// <summary>
        /// Reports whether the recorder is running, read from the drawing form on each access; it
        /// likewise needs the drawing form to be set.
        /// </summary>
        [ViewModelProperty]
        public bool IsRecorderRun
        {
            get
            {
                return this._mainForm.MainWindow.IsRecorderRun();
            }
        }

        #region IsTouchFrameConnected変更通知プロパティ
        /// <summary>
        /// タッチフレームデバイスが接続されているかどうかを取得する
        /// </summary>
        [ViewModelProperty]
        public bool IsTouchFrameConnected
        {
            get
            {
                // Queries the device state on every read; nothing is cached, so a notification
                // must be raised to make bindings read it again.
                return PenTouchMonitorUtil.IsTouchFrameDeviceConnected();
            }
        }
        #endregion

        #region IsLFBConnected変更通知プロパティ
        /// <summary>
        /// LFBが存在するかどうかを取得する
        /// </summary>
        [ViewModelProperty]
        public bool IsLFBConnected
        {
            get
            {
                // Queries the device state on every read, like IsTouchFrameConnected.
                return PenTouchMonitorUtil.IsLFBDeviceConnected();
            }
        }
        #endregion

        #region IsProjectorConnected変更通知プロパティ
        /// <summary>
        /// プロジェクターが存在するかどうかを取得する
        /// </summary>
        [ViewModelProperty]
        public bool IsProjectorConnected
        {
            get
            {
                // Queries the device state on every read, like IsTouchFrameConnected.
                return PenTouchMonitorUtil.IsProjectorDeviceConnected();
            }
        }
        #endregion

        #region IsGestureEnabled変更通知プロパティ
        /// <summary>
        /// ジェスチャーを使用するかどうかを取得する
        /// </summary>
        [ViewModelProperty]
        public bool IsGestureEnabled
        {
            get
            {
                // Reads the user setting directly; the settings-change handler raises the
                // notification for this property.
                return SettingModel.UserProperties.Gesture.IsEnabled;
            }
        }
        #endregion

        #region CanUseGesture変更通知プロパティ
        /// <summary>
        /// ジェスチャーが使用可能かどうかを取得する
        /// </summary>
        [ViewModelProperty]
        public bool CanUseGesture
        {
            get
            {
                // Gestures are reported unusable on Windows Vista or earlier no matter which
                // devices are connected.
                if (Environment.OSVersion.IsWindowsVistaorEarlier())
                {
                    return false;
                }
                // Any one of the three device kinds being present is enough; each check queries
                // its device.
                return (this.IsTouchFrameConnected || this.IsLFBConnected || this.IsProjectorConnected);
            }
        }
        #endregion

        #region IsPointerChangeDisabled変更通知プロパティ
        /// <summary>
        /// ペン単体の動作であっても、カーソル変更を無効にするかどうかを取得、設定する
        /// </summary>
        [ViewModelProperty]
        public bool IsPointerChangeDisabled
        {
            get
            {
                // Backing field is declared in another part of the class.
                return this.isPointerChangeDisabled;
            }
            set
            {
                if (this.isPointerChangeDisabled != value)
                {
                    this.isPointerChangeDisabled = value;
                    this.RaisePropertyChanged(() => this.IsPointerChangeDisabled);
                }
            }
        }
        #endregion

        #region IsOpenPrintDialog変更通知プロパティ
        /// <summary>
        /// PowerPoint形式への変換時に、印刷ダイアログを開いているかどうかを取得する
        /// </summary>
        public bool IsOpenPrintDialog
        {
            // Set only from within the class; it raises no change notification.
            get;
            private set;
        }
        #endregion

        #region ProjectFilePath変更通知プロパティ
        /// <summary>
        /// プロジェクトファイルのパス
        /// </summary>
        public string ProjectFilePath
        {
            // Plain auto-property without change notification.
            get;
            set;
        }
        #endregion

        #region LatestOutputDirectory変更通知プロパティ
        /// <summary>
        /// 直近の出力ディレクトリを取得する
        /// </summary>
        private string LatestOutputDirectory
        {
            get;
            set;
        }
        #endregion

        #region DialogDisplayPosition変更通知プロパティ
        /// <summary>
        /// ダイアログの表示位置(一時的)を取得、設定する
        /// </summary>
        public System.Windows.Point? DialogDisplayPosition
        {
            // Null means no temporary position is set.
            get;
            set;
        }
        #endregion

        #region IsShowPageNumber変更通知プロパティ
        /// <summary>
        /// ページ番号表示状態
        /// </summary>
        [ViewModelProperty]
        public bool IsShowPageNumber
        {
            get
            {
                return this._isShowPageNumber;
            }
            set
            {
                if (this._isShowPageNumber != value)
                {
                    this._isShowPageNumber = value;
                    this.RaisePropertyChanged(() => this.IsShowPageNumber);
                }
            }
        }
        #endregion

        #region IsShowNextPageTransitionArrow変更通知プロパティ
        /// <summary>
        /// 次のページに進む矢印表示状態
        /// </summary>
        [ViewModelProperty]
        public bool IsShowNextPageTransitionArrow
        {
            get
            {
                return this._isShowNextPageTransitionArrow;
            }
            set
            {
                if (this._isShowNextPageTransitionArrow != value)
                {
                    this._isShowNextPageTransitionArrow = value;
                    this.RaisePropertyChanged(() => this.IsShowNextPageTransitionArrow);
                }
            }
        }
        #endregion

        #region IsShowPrevPageTransitionArrow変更通知プロパティ
        /// <summary>
        /// 前のページに戻る矢印表示状態
        /// </summary>
        [ViewModelProperty]
        public bool IsShowPrevPageTransitionArrow
        {
            get
            {
                return this._isShowPrevPageTransitionArrow;
            }
            set
            {
                if (this._isShowPrevPageTransitionArrow != value)
                {
                    this._isShowPrevPageTransitionArrow = value;
                    this.RaisePropertyChanged(() => this.IsShowPrevPageTransitionArrow);
                }
            }
        }
        #endregion


        #region IsCudEnabled変更通知プロパティ
        /// <summary>
        /// ユニバーサルデザインモードが有効かどうかを取得する
        /// </summary>
        [ViewModelProperty("IsCudChecked")]
        public bool IsCudEnabled
        {
            get
            {
                // Backing field is declared in another part of the class.
                return this._isCudEnabled;
            }
            set
            {
                if (this._isCudEnabled != value)
                {
                    this._isCudEnabled = value;
                    this.RaisePropertyChanged(() => this.IsCudEnabled);
                    // IsCudDisabled is the negation of this property, so both are notified
                    // together.
                    this.RaisePropertyChanged(() => this.IsCudDisabled);
                    // Also updates the static DrawingAttribute flag, so the design mode setting
                    // takes effect outside this view model as well.
                    DrawingAttribute.IsCudEnabled = value;
                }
            }
        }
        #endregion

        #region IsCudDisabled変更通知プロパティ
        /// <summary>
        /// ユニバーサルデザインモードが無効かどうかを取得する
        /// </summary>
        [ViewModelProperty]
        public bool IsCudDisabled
        {
            get
            {
                return !this.IsCudEnabled;
            }
        }
        #endregion

        #region ActiveDrawingTool変更通知プロパティ
        /// <summary>
        /// アクティブな描画ツールの情報を取得、設定する
        /// </summary>
        [ViewModelProperty]
        public DrawingToolInfo ActiveDrawingTool
        {
            get
            {
                return this._activeDrawingTool;
            }
            set
            {
                // Uses reference (or overridden) inequality of DrawingToolInfo to decide whether
                // to raise the notification.
                if (this._activeDrawingTool != value)
                {
                    this._activeDrawingTool = value;
                    this.RaisePropertyChanged(() => this.ActiveDrawingTool);
                }
            }
        }
        #endregion

        #region Monitor変更通知プロパティ
        /// <summary>
        /// ペンタッチ監視クラス
        /// </summary>
        public IPenTouchMonitor Monitor { get; set; }
        #endregion

        #region PairingTool変更通知プロパティ
        /// <summary>
        /// 起動したペンとタッチフレームのペアリングツールのプロセス
        /// </summary>
        public Process PairingTool { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// ボードビューモデルを取得する
        /// </summary>
        /// <param name="type">ボード種類</param>
        /// <returns>ボードビューモデル</returns>
        public DrawingBoardViewModel GetDrawingBoard(DrawingBoardType type)
        {
            // Scans a fresh copy from Boards, so the result matches CurrentBoard's dictionary
            // lookup; returns null when no board has that type.
            foreach (var board in this.Boards)
            {
                if (board.Type == type)
                {
                    return board;
                }
            }

            return null;
        }

        /// <summary>
        /// DrawingFormを取得する
        /// </summary>
        /// <param name="mainForm">メインフォーム</param>
        public void SetMainForm(DrawingForm mainForm)
        {
            // Later calls reach the form through this field; the recorder properties,
            // SetWindowMaximized, SetWindowPosition, SetWindowMinimized and ChangeDisplaySize use
            // it without a null check.
            this._mainForm = mainForm;
        }

        /// <summary>
        /// Application画面をフォアグラウンドにする
        /// </summary>
        public void SetForeground()
        {
            // Does nothing before a form has been set.
            if (null != this._mainForm)
            {
                this._mainForm.SetForeground();
            }
        }

        /// <summary>
        /// Application画面を最大化する
        /// </summary>
        public void SetWindowMaximized()
        {
            // Calls the form directly, so a form must already be set.
            this._mainForm.SetWindowMaximized();
        }

        /// <summary>
        /// Applicationの表示位置を設定する
        /// </summary>
        /// <param name="size">ウィンドウサイズ</param>
        public void SetWindowPosition(System.Drawing.Size size)
        {
            // The window is placed at the origin, with the given size.
            this._mainForm.SetWindowPosition(new Rectangle(0, 0, size.Width, size.Height));
        }

        /// <summary>
        /// Application画面を最小化する
        /// </summary>
        public void SetWindowMinimized()
        {
            // Calls the form directly, so a form must already be set.
            this._mainForm.SetWindowMinimized();
        }

        /// <summary>
        /// アプリケーションのカーソルをペンカーソルに設定する
        /// </summary>
        public void SetForegroundCursor()
        {
            // Does nothing before a form has been set.
            if (null != this._mainForm)
            {
                this._mainForm.SetForegroundCursor();
            }
        }

        /// <summary>
        /// Zオーダーが一番上にあるかどうかを判定する
        /// </summary>
        public bool IsCursorTop()
        {
            // Returns true when no form has been set yet.
            bool result = true;
            if (null != this._mainForm)
            {
                result = this._mainForm.IsCursorTop();
            }
            return result;
        }

        /// <summary>
        /// 任意の倍率でズームを行う
        /// </summary>
        public bool Zoom(PenID penID, System.Drawing.Point location, double magnification)
        {
            // Parameters, in order: pen ID, menu position None, location, magnification and a
            // trailing true. The first three match what ZoomIn sends through the same
            // ZoomInCommand.
            var ret = false;
            var args = new CommandParameterCollection();
            args.Add(penID);
            args.Add(DrawingMenuPosition.None);
            args.Add(location);
            args.Add(magnification);
            args.Add(true);

            var icmd = this.ZoomInCommand;
            if (null != icmd)
            {
                // While a zoom command is running, a nested call skips execution but still returns
                // true; the return value only says the command exists.
                if (!this._isZooming)
                {
                    // The flag is cleared once Execute returns; _isZooming is shared by Zoom,
                    // ZoomIn and ZoomOut, so none of them can start inside another.
                    this._isZooming = true; // 再入を抑止する
                    CommandManager.Execute(icmd, args);
                    this._isZooming = false;
                }
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 指定した位置に対してズームインを行う
        /// </summary>
        public bool ZoomIn(PenID penID, System.Drawing.Point location)
        {
            // Sends the same leading three parameters as Zoom, without a magnification, so the
            // command receives a shorter parameter list.
            var ret = false;
            var args = new CommandParameterCollection();
            args.Add(penID);
            args.Add(DrawingMenuPosition.None);
            args.Add(location);

            // Returns false only when ZoomInCommand is null.
            var icmd = this.ZoomInCommand;
            if (null != icmd)
            {
                if (!this._isZooming)
                {
                    this._isZooming = true; // 再入を抑止する
                    CommandManager.Execute(icmd, args);
                    this._isZooming = false;
                }
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 指定した位置に対してズームアウトを行う
        /// </summary>
        public bool ZoomOut(PenID penID, System.Drawing.Point location)
        {
            // Builds the same three parameters as ZoomIn but runs ZoomOutCommand, under the same
            // _isZooming guard.
            var ret = false;
            var args = new CommandParameterCollection();
            args.Add(penID);
            args.Add(DrawingMenuPosition.None);
            args.Add(location);

            var ocmd = this.ZoomOutCommand;
            if (null != ocmd)
            {
                if (!this._isZooming)
                {
                    this._isZooming = true; // 再入を抑止する
                    CommandManager.Execute(ocmd, args);
                    this._isZooming = false;
                }
                ret = true;
            }

            // True whenever ZoomOutCommand exists, whether or not it ran.
            return ret;
        }

        /// <summary>
        /// ディスプレイサイズ変更に伴って座標情報を書き換えます
        /// </summary>
        /// <param name="oldSize"></param>
        /// <param name="newSize"></param>
        public void ChangeDisplaySize(System.Drawing.Size oldSize, System.Drawing.Size newSize)
        {
            // Any zero dimension returns early, before any change is made; this also keeps the
            // rate divisions below from dividing by zero.
            if (oldSize.Width == 0 || oldSize.Height == 0 || newSize.Width == 0 || newSize.Height == 0 || this.Boards == null)
            {
                return;
            }

            // Selection is cleared before any object bounds change.
            this._mainForm.UnselectAll();

            // Both rates are recomputed for each board; non-PowerPoint boards keep zero margins.
            double widthRate = 0, heightRate = 0;
            foreach (var board in this.Boards)
            {
                if (board.Pages != null)
                {
                    System.Drawing.Size oldBoardMargin = new System.Drawing.Size(0, 0);
                    System.Drawing.Size newBoardMargin = new System.Drawing.Size(0, 0);
                    // PowerPoint boards scale by their 4:3 content area inside the screen rather
                    // than by the whole screen, and the margins around that area are passed on as
                    // well.
                    if (board.Type == DrawingBoardType.PowerPoint)
                    {
                        System.Drawing.Size oldPPTsize = new System.Drawing.Size(oldSize.Width, oldSize.Height);
                        System.Drawing.Size newPPTsize = new System.Drawing.Size(newSize.Width, newSize.Height);

                        // 1対1の図形を作成位置設定時のPPT表示サイズを求める
                        if (oldSize.Width * 3 <= oldSize.Height * 4)
                        {
                            // 縦長
                            int fitH = oldSize.Height;
                            // Screen is 4:3 or taller: width is kept and height shrinks to
                            // width*3/4. Example 1024x768: 3072 <= 3072, so height = 768 and the
                            // margin is 0. Integer division truncates.
                            oldPPTsize.Height = (oldSize.Width * 3 / 4); // 幅同じ高さ3/4を定義する4:3比率
                            oldBoardMargin.Height = ((fitH - oldPPTsize.Height) / 2); // 余白を算出する
                        }
                        else
                        {
                            // 横長
                            int fitW = oldSize.Width;
                            // Screen is wider than 4:3: height is kept and width becomes
                            // height*4/3, centred with half the surplus on each side.
                            oldPPTsize.Width = (oldSize.Height * 4 / 3); // 高さhと同じ幅は4:3比率で1.333...倍したもので各コンポーネントに引き渡す
                            oldBoardMargin.Width = ((fitW - oldPPTsize.Width) / 2);
                        }
                        // 1対1の図形を作成位置設定時のPPT表示サイズを求める
                        if (newSize.Width * 3 <= newSize.Height * 4)
                        {
                            // 縦長
                            int fitH = newSize.Height;
                            // Same rule for the new size. Example 1920x1080: 5760 > 4320, so this
                            // branch is not taken.
                            newPPTsize.Height = (newSize.Width * 3 / 4); // 幅同じ高さ3/4を定義する4:3比率
                            newBoardMargin.Height = ((fitH - newPPTsize.Height) / 2); // 余白を算出する
                        }
                        else
                        {
                            // 横長
                            int fitW = newSize.Width;
                            // Example 1920x1080: width = 1080*4/3 = 1440, margin width =
                            // (1920-1440)/2 = 240, height stays 1080.
                            newPPTsize.Width = (newSize.Height * 4 / 3); // 高さhと同じ幅は4:3比率で1.333...倍したもので各コンポーネントに引き渡す
                            newBoardMargin.Width = ((fitW - newPPTsize.Width) / 2);
                        }

                        // From 1024x768 to 1920x1080: widthRate = 1440/1024 = 1.40625 and
                        // heightRate = 1080/768 = 1.40625, so the slide content scales evenly.
                        widthRate = ((double)newPPTsize.Width) / oldPPTsize.Width;
                        heightRate = ((double)newPPTsize.Height) / oldPPTsize.Height;
                    }
                    else
                    {
                        // Other boards stretch with the whole screen; the same change gives
                        // widthRate 1.875 and heightRate 1.40625.
                        widthRate = ((double)newSize.Width) / oldSize.Width;
                        heightRate = ((double)newSize.Height) / oldSize.Height;
                    }

                    foreach (var pageVM in board.Pages)
                    {
                        // Pages without a drawing-object collection are left untouched, including
                        // their zoom and history.
                        if (pageVM.DrawingObjects != null)
                        {
                            // Zoom, undo/redo history and the template bitmap cache of the page
                            // are reset before its objects are given new bounds.
                            pageVM.ResetZoomScale();
                            pageVM.ResetUndoRedo();
                            pageVM.ClearTemplateBitmapCache();

                            foreach (var dovm in pageVM.DrawingObjects)
                            {
                                // Each object gets the old and new margins and both rates; the
                                // board's computed values are shared by all its pages.
                                this.ChangeDrawingObjectBounds(dovm, oldBoardMargin, newBoardMargin, widthRate, heightRate);
                            }
                        }
                    }
                }
            }

            // 画面サイズ変更を適用
            this.SetWindowPosition(newSize);
            // Once the window has its new size, the page-transition, zoom and edit-history menu
            // buttons are told to update their state.
            this.Messenger.Raise(new MenuButtonStateUpdateMessage("PageTransition"));
            this.Messenger.Raise(new MenuButtonStateUpdateMessage("Zoom"));
            this.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
        }
    }
}
