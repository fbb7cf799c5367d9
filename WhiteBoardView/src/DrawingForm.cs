/*
 * Builds a borderless form that covers the primary screen, stacks three owned overlay forms on it
 * (objects, selection and finger cursors) and starts three worker threads plus a redraw timer and
 * a fade timer. The constructor only reads settings and builds menus and controls. OnLoad does the
 * real setup in a fixed order: handle, back buffer and viewport, then the view model and WPF main
 * window, the overlays, the threads, touch registration and finally project restore. OnPaint
 * copies the part of the back buffer under the viewport onto the window, redraws selection
 * rectangles and then sets _redrawCompleteEvent. OnKeyDown maps shortcuts onto view-model
 * commands, and OnClosed undoes OnLoad, setting each thread's end flag and joining it before the
 * events, buffer and overlays are disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.Service.Application;
using Forms2D = System.Drawing;
using Direct2D = System.Windows.Point;


namespace WhiteBoard.View
{
    /// <summary>
    /// 描画共通のフォーム
    /// オブジェクト描画、指によるカーソル描画を行うフォームを重ねて透過表示する
    /// </summary>
    internal partial class DrawingForm : DrawingFormBase
    {
        //! description 描画オブジェクトの最小サイズ
        public const int MIN_DRAWOBJ_SIZE = 40;

        //! description  描画オブジェクトのコピー時の、元オブジェクトからの相対位置
        private const int COPY_OBJ_MOVE_DISTANCE = 30;

        //! description クリップボードに格納する描画データ
        private const string CLIPBOARD_DATAFORMAT_DRAWINGOBJECT = "WhiteBoard.DrawingObject.{BE386151-B408-4EE9-AC93-513511D74614}";


        #region デザイナー

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// フォームのウィンドウハンドル
        /// </summary>
        private IntPtr _hwnd;

        /// <summary>
        /// メインウィンドウ
        /// </summary>
        private MainWindow _mainWindow;

        /// <summary>
        /// 表示中の描画ボード
        /// </summary>
        private DrawingBoardViewModel _drawBoard;

        /// <summary>
        /// 表示中の描画ページ
        /// </summary>
        private DrawingPageViewModel _drawPage;

        /// <summary>
        /// 強制的にフォームを閉じるかどうか
        /// </summary>
        private bool _forceClose;

        /// <summary>
        /// 指描画情報フォーム
        /// </summary>
        private CursorDrawingForm _cursorDrawingForm;

        /// <summary>
        /// オブジェクト描画情報フォーム
        /// </summary>
        private ObjectDrawingForm _objDrawingForm;

        /// <summary>
        /// 選択描画情報フォーム
        /// </summary>
        private SelectionDrawingForm _selectDrawingForm;

        /// <summary>
        /// バックバッファ
        /// </summary>
        private BackBuffer _backBuffer;

        /// <summary>
        /// 描画処理のスレッド
        /// </summary>
        private System.Threading.Thread _drawThread;

        /// <summary>
        /// 描画処理のスレッドを終了するかどうか
        /// </summary>
        private volatile bool _endDrawThread;

        /// <summary>
        /// 描画処理に対するシグナル
        /// </summary>
        private System.Threading.AutoResetEvent _drawEvent;
        
        /// <summary>
        /// 描画処理が完了したかどうかのシグナル
        /// </summary>
        private System.Threading.ManualResetEvent _renderCompleteEvent;

        /// <summary>
        /// 再描画処理が完了したかどうかのシグナル
        /// </summary>
        private System.Threading.ManualResetEvent _redrawCompleteEvent;

        /// <summary>
        /// 再描画のタイマ
        /// </summary>
        private System.Timers.Timer _redrawTimer;

        /// <summary>
        /// 再描画するかどうか
        /// </summary>
        private bool _redraw;

        /// <summary>
        /// 再描画タイマのカウンタ
        /// </summary>
        private int _redrawTimerCounter;

        /// <summary>
        /// 消去処理のスレッド
        /// </summary>
        private System.Threading.Thread _eraseThread;

        /// <summary>
        /// 消去処理のスレッドを終了するかどうか
        /// </summary>
        private volatile bool _endEraseThread;

        /// <summary>
        /// 手のひら消しゴムのサイズ係数
        /// </summary>
        private float _palmEraserSizeFactorX;
        /// <summary>
        /// Vertical counterpart of _palmEraserSizeFactorX. It is a separate float so the palm
        /// eraser can be scaled differently along each axis.
        /// </summary>
        private float _palmEraserSizeFactorY;

        /// <summary>
        /// ビューポートの矩形
        /// </summary>
        private Forms2D.Rectangle _viewport;

        /// <summary>
        /// 描画スクリーンのスクロール処理を行った指ID
        /// </summary>
        private PenID? _scrollPenID;

        /// <summary>
        /// 描画スクリーンのスクロール開始位置
        /// </summary>
        private Forms2D.Point? _scrollStartPos;

        /// <summary>
        /// 描画スクリーンのビューポート移動開始位置
        /// </summary>
        private Forms2D.Point? _orgViewportPos;

        /// <summary>
        /// 選択処理（ページ全体の選択処理を含む）のスレッド
        /// </summary>
        private System.Threading.Thread _selectThread;

        /// <summary>
        /// 選択処理のスレッドを終了するかどうか
        /// </summary>
        private volatile bool _endSelectThread;

        /// <summary>
        /// 複数回貼り付けるときに次に貼り付ける描画オブジェクトのオフセット値
        /// </summary>
        private int _copyCount;

        /// <summary>
        /// 文字認識で設定可能なフォントサイズの最小値
        /// </summary>
        private readonly int _minFontSize;

        /// <summary>
        /// 領域キャプチャ処理の情報
        /// </summary>
        private SelectionInfo _regionCaptureInfo;

        /// <summary>
        /// 筆跡のオートグルーピング機能が有効かどうか
        /// </summary>
        private bool _isStrokeAutoGroupingEnabled;

        /// <summary>
        /// ユーザーが設定した最後の筆記具の色と長さと太さを覚えておくクラス
        /// </summary>
        private PreviousPenInfos _prevPenInfo;

        /// <summary>
        /// オートテキスト処理の情報
        /// </summary>
        private SelectionInfo _autoTextInfo;

        /// <summary>
        /// オートテキスト処理で使用する最後の筆記具情報
        /// </summary>
        private PreviousPenInfos _prevAutoTextPenInfo;

        /// <summary>
        /// 前回のキー入力処理を覚えておく変数
        /// </summary>
        private Keys? _prevCommandKey;

        /// <summary>
        /// 描画オブジェクトがタッチされたときに表示するコンテキストメニュー
        /// </summary>
        private DrawingObjectContextMenu _drawObjContextMenu;

        /// <summary>
        /// 描画スクリーンの右クリックで表示するコンテキストメニュー
        /// </summary>
        private DrawingFormContextMenu _drawFormContextMenu;

        /// <summary>
        /// 描画オブジェクトのコンテキストメニューを開くためのボタンの画像
        /// </summary>
        private System.Drawing.Bitmap _contextMenuButton;

        /// <summary>
        /// 描画オブジェクトのコンテキストメニューを開くためのボタンの画像 強調表示
        /// </summary>
        private System.Drawing.Bitmap _contextMenuButton2;

        /// <summary>
        /// フェード開始までの時間
        /// </summary>
        private readonly int _fadeDelayTime;

        /// <summary>
        /// フェード率
        /// </summary>
        private readonly int _reducingAlphaValueRange;

        /// <summary>
        /// フェード処理を管理するタイマー
        /// </summary>
        private System.Windows.Forms.Timer _fadeTimer;

        /// <summary>
        /// ジェスチャーコントロール
        /// </summary>
        private readonly GestureControl _gestureCtrl;

        /// <summary>
        /// マニピュレーションコントロール
        /// </summary>
        private readonly ManipulationControl _manipCtrl;

        /// <summary>
        /// 描画処理のロック用オブジェクト
        /// </summary>
        private object _renderLock = new object(); // RenderLock

        /// <summary>
        /// 無視する最上位ウィンドウ
        /// </summary>
        private Dictionary<IntPtr, int> _ignoreTopHwnd = new Dictionary<IntPtr, int>();

        /// <summary>
        /// ペンIDごとのグルーピング用タイマー
        /// </summary>
        private Dictionary<PenID?, System.Timers.Timer> _groupTimerDict = new Dictionary<PenID?, System.Timers.Timer>();

        /// <summary>
        /// ペンID単位に押下した座標値を保持するディクショナリ
        /// </summary>
        private Dictionary<PenID, List<Direct2D>> _erasePointsDict = new Dictionary<PenID, List<Direct2D>>();

        /// <summary>
        /// _erasePointsDict のロック用オブジェクト
        /// </summary>
        private System.Threading.ReaderWriterLock _erasePointsDictRWLock = new System.Threading.ReaderWriterLock();

        /// <summary>
        /// 消去処理の排他制御用オブジェクト
        /// </summary>
        private object _eraseProcessLock = new object();


        //! description フォームに描画するときのスケール。小さくして描画用のイメージを生成するのに使う
        private float _drawScale = 1.0f;

        //! description 現在操作中の項目のデータ一覧
        private Dictionary<PenID, SelectionInfo> _selectInfoDict = new Dictionary<PenID, SelectionInfo>();

        /// <summary>
        /// ペンID単位に押下した座標値を保持するディクショナリ
        /// </summary>
        private Dictionary<PenID, List<Direct2D>> _selectPointsDict = new Dictionary<PenID, List<Direct2D>>();

        /// <summary>
        /// _selectPointsDict のロック用オブジェクト
        /// </summary>
        private System.Threading.ReaderWriterLock _selectPointsDictRWLock = new System.Threading.ReaderWriterLock();

        /// <summary>
        /// 最後に処理したペンID
        /// </summary>
        private PenID? _selectProcessingKey = null;


        /// <summary>
        /// ペン毎のグルーピング情報
        /// </summary>
        private Dictionary<PenID, GroupInfo> _groupInfoDict = new Dictionary<PenID, GroupInfo>();

        /// <summary>
        /// 筆跡オートグルーピング情報
        /// </summary>
        private AutoGroupingInfo _autoGroupingInfo = new AutoGroupingInfo();

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrawingForm));
            this.SuspendLayout();
            // 
            // DrawingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DrawingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DrawingForm_FormClosing);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child components are released only on an explicit Dispose (disposing true), and only
            // when the designer container exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call must run last because it releases the window handle and the Form's own
            // resources.
            base.Dispose(disposing);
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// フォームのコンストラクタ
        /// </summary>
        public DrawingForm()
        {
            // Runs first so the designer settings (borderless, manual start position, the
            // FormClosing hook) are in place before the 0x0 ClientSize is replaced by the screen
            // bounds below.
            InitializeComponent();
            this.Text = WhiteBoard.View.Resource.String.Label.AppName;

            // Because the designer sets StartPosition to Manual, Location is honoured, so the form
            // covers the whole primary screen starting at its origin.
            Forms2D.Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Location = bounds.Location;
            Size = bounds.Size;

            // All three start unsignaled. The AutoResetEvent releases one waiter per Set and then
            // resets itself; the two ManualResetEvents stay signaled until reset, and OnPaint sets
            // _redrawCompleteEvent after every paint.
            _drawEvent = new System.Threading.AutoResetEvent(false);
            _renderCompleteEvent = new System.Threading.ManualResetEvent(false);
            _redrawCompleteEvent = new System.Threading.ManualResetEvent(false);

            // Both pen-info fields are filled from GetInstance, one for normal drawing and one for
            // auto-text.
            _prevPenInfo = PreviousPenInfos.GetInstance();
            _prevAutoTextPenInfo = PreviousPenInfos.GetInstance();

            // Two states of the object context-menu button, plain and highlighted, are decoded
            // once from resource streams and kept for the form's lifetime.
            _contextMenuButton = new System.Drawing.Bitmap(WhiteBoard.View.Resource.Image.Button.ObjectContextMenu.StreamSource);
            _contextMenuButton2 = new System.Drawing.Bitmap(WhiteBoard.View.Resource.Image.Button.ObjectContextMenu2.StreamSource);
            _drawObjContextMenu = new DrawingObjectContextMenu(this);
            _drawFormContextMenu = new DrawingFormContextMenu(this);

            //文字認識で設定可能なフォントサイズの最小値
            _minFontSize = 8;
            // Copies the configured sizes so that sorting does not reorder the settings list
            // itself.
            List<int> fontSizeList = new List<int>(WhiteBoard.Model.Settings.SettingModel.AppProperties.CharRecognition.FontSizeList);
            // With an empty list the default of 8 is kept; otherwise the smallest entry wins, e.g.
            // {12, 8, 24} sorts to {8, 12, 24} and gives 8.
            if (fontSizeList.Count > 0)
            {
                fontSizeList.Sort();
                _minFontSize = fontSizeList[0];
            }

            // The value is captured once here; later setting changes can reach the form only
            // through the SettingModel_SettingsPropertyValueChanged subscription below.
            _isStrokeAutoGroupingEnabled = SettingModel.UserProperties.General.IsStrokeAutoGroupingEnabled;

            // Both fade values are readonly, so they can be set only in this constructor, and
            // edits made to the settings later do not affect this form instance.
            _fadeDelayTime = SettingModel.AppProperties.Fade.FadeDelayTime;
            _reducingAlphaValueRange = SettingModel.AppProperties.Fade.ReducingAlphaValueRange;

            //! 設定変更の通知を受け取る
            WpfApplicationFramework.Service.Application.IApplicationService applicationService = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<WpfApplicationFramework.Service.Application.IApplicationService>(typeof(WpfApplicationFramework.Service.Application.IApplicationService));
            // The service lookup can yield null. In that case no change notifications are
            // subscribed, but the form still runs with the values read above.
            if (applicationService != null)
            {
                SettingModel settingModel = applicationService.GetModel<SettingModel>(typeof(SettingModel).ToString());
                if (settingModel != null)
                {
                    // Attaches the handler so that setting edits made while the app is running are
                    // pushed to this form.
                    settingModel.SettingsPropertyValueChanged += new EventHandler<WpfApplicationFramework.Model.Settings.SettingsPropertyValueChangedEventArgs>(SettingModel_SettingsPropertyValueChanged);
                }
            }

            // Both controls receive this form as their host and are created after all settings
            // above have been read.
            _gestureCtrl = new GestureControl(this);
            _manipCtrl = new ManipulationControl(this);

            // Called with null as the argument, as the last step of construction.
            UpdatePalmEraserSizeFactor(null);
        }

        #endregion

        /// <summary>
        /// Filters two window messages before default processing; every other message goes straight
        /// to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // For WM_SYSKEYDOWN, WParam carries the virtual-key code. Returning before
                // base.WndProc swallows Alt+F4, so the default close never starts.
                case 0x0104: // WM_SYSKEYDOWN
                    // [ALT]+[F4]でフォームを閉じる操作を抑止
                    if (m.WParam.ToInt32() == (int)Keys.F4) return;
                    // Any other Alt combination falls through to normal handling.
                    break;
                case PInvokeUtil.WM_THEMECHANGED:
                    // Acts only when theming has just turned off; switching theming back on does
                    // nothing here.
                    if (PInvokeUtil.IsThemeActive() == false)
                    {
                        // リモートカーソルフォームを閉じる
                        if (_mainWindow.RemoteCursorForm != null)
                        {
                            // The remote cursor form is closed through the main window, which owns
                            // it.
                            _mainWindow.CloseRemoteCursorForm();
                        }
                        // オブジェクト描画フォームを破棄する
                        if (_objDrawingForm != null)
                        {
                            _objDrawingForm.Dispose();
                            // Nulling the field makes the later null checks in OnVisibleChanged
                            // and OnClosed skip this form, so it is not shown or disposed a second
                            // time.
                            _objDrawingForm = null;
                        }
                    }
                    break;
            }

            // Theme-change messages still reach the base handler after the clean-up above.
            base.WndProc(ref m);
        }

        #region フォーム

        /// <summary>
        /// フォームが読み込まれた時の処理
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            //! ウィンドウハンドル
            _hwnd = Handle;

            //! プライマリースクリーンのサイズ
            Forms2D.Rectangle bounds = Screen.PrimaryScreen.Bounds;

            //! デスクトップキャプチャファイルを作成
            CreateDesktopCaptureFile();

            //! カーソル非表示
            MainWindowViewModel.IsShowCursor = false;

            //! ダミーカーソルを設定
            WhiteBoard.View.Utility.CursorUtil.SetDummyCursor(this);

            //! バックバッファ
            _backBuffer = new BackBuffer(bounds.Size);

            //! ビューポート作成
            _viewport = bounds;

            //! メインウィンドウViewModelの作成
            MainWindowViewModel mainWndVM = new MainWindowViewModel();

            //! ペン情報
            this.Pens = mainWndVM.Pens;

            //! 標準メニューか簡易メニューか
            DrawingMenuType type = WhiteBoard.Model.Settings.SettingModel.UserProperties.General.DrawingMenuType;
            
            //! 画面の高さに応じて簡易メニューの種類を切り替える
            if (bounds.Height <= 800)
            {
                // Screens 800 pixels tall or less get the smaller simple menu, e.g. a height of
                // 768 turns Simple into SimpleS.
                if (type == DrawingMenuType.Simple)
                {
                    type = DrawingMenuType.SimpleS;
                }
            }
            else
            {
                // Taller screens get the opposite mapping, e.g. a height of 1080 turns SimpleS
                // back into Simple. The Standard type is left unchanged on both paths.
                if (type == DrawingMenuType.SimpleS)
                {
                    type = DrawingMenuType.Simple;
                }
            }

            // The resolved type is set before the PropertyChanged subscription, so this assignment
            // does not reach MainWindowViewModel_PropertyChanged.
            mainWndVM.MainMenuType = type;
            // This subscription is removed again in OnClosed.
            mainWndVM.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(MainWindowViewModel_PropertyChanged);

            //! 起動モード
            AppStartupMode? startupMode = SettingModel.AppProperties.General.StartupMode;
            // An app-level startup mode overrides the user's choice whenever it has a value.
            AppStartupMode mode = startupMode.HasValue ? startupMode.Value : SettingModel.UserProperties.General.StartupMode;
            if (mode == AppStartupMode.Desktop)
            {
                // Only Desktop mode changes the board type; other modes keep the view model's
                // default board.
                mainWndVM.CurrentBoardType = WhiteBoard.Model.DrawingObject.DrawingBoardType.Desktop;
            }

            // Read after the board type is decided, so DrawingBoard reflects the Desktop board
            // when that mode was chosen.
            DrawingBoard = mainWndVM.CurrentBoard;

            // Hands this form to the view model before the WPF window that binds to it is created.
            mainWndVM.SetMainForm(this);

            // メインウィンドウを作成
            _mainWindow = new MainWindow(this);
            // The main window gets the same view model whose PropertyChanged was hooked above.
            _mainWindow.DataContext = mainWndVM;

            // Makes this WinForms form the Win32 owner of the WPF window, so the main window stays
            // above it in the z-order and moves together with it.
            var helper = new System.Windows.Interop.WindowInteropHelper(_mainWindow);
            // Must be set before the first Show below for the ownership to take effect on the
            // visible window.
            helper.Owner = this.Handle;

            //  描画フォームを作成（オブジェクト描画、指描画）
            _objDrawingForm = new ObjectDrawingForm(this);
            // Each overlay gets exactly the screen bounds, so its pixels line up one-to-one with
            // this form.
            _objDrawingForm.Location = bounds.Location;
            _objDrawingForm.Size = bounds.Size;
            // Completion of object drawing is routed back to this form's handler.
            _objDrawingForm.DrawingCompleted += new EventHandler<DrawingCompletedEventArgs>(ObjectDrawingForm_DrawingCompleted);
            // Show(this) makes the overlay an owned window, so it stays above this form without
            // being TopMost.
            _objDrawingForm.Show(this);

            //! 領域キャプチャ時の選択枠を描いたフォームを作成
            _selectDrawingForm = new SelectionDrawingForm(this);
            // Like the object overlay, the selection overlay is sized to the full primary screen.
            _selectDrawingForm.Location = bounds.Location;
            _selectDrawingForm.Size = bounds.Size;
            // Showing the form and then hiding it creates the window handle while the selection
            // overlay stays invisible until it is needed.
            _selectDrawingForm.Show(this);
            // Stays hidden until OnVisibleChanged shows it together with this form.
            _selectDrawingForm.Visible = false;

            //! カーソルパネル
            _cursorDrawingForm = new CursorDrawingForm(this);
            // The finger-cursor overlay also matches the full screen bounds.
            _cursorDrawingForm.Location = bounds.Location;
            _cursorDrawingForm.Size = bounds.Size;
            // Not TopMost, so it does not float above other applications; ownership alone keeps it
            // above this form.
            _cursorDrawingForm.TopMost = false;
            // Shown last of the three overlays.
            _cursorDrawingForm.Show(this);

            // メインウィンドウを表示
            _mainWindow.Show();

            // 描画スレッド実行のため、共通データを初期化
            _endDrawThread = false;
            // Each end flag is cleared before its thread starts, so the loop does not exit at
            // once. OnClosed sets the flags back to true and joins the threads.
            _drawThread = new System.Threading.Thread(new System.Threading.ThreadStart(DrawThreadProc));
            // Started only after the back buffer, viewport and overlays exist.
            _drawThread.Start();

            _redraw = false;
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread. It
            // is only configured here and is not started.
            _redrawTimer = new System.Timers.Timer();
            _redrawTimer.Elapsed += new System.Timers.ElapsedEventHandler(RedrawElapsed);
            // Interval is in milliseconds, so 100 means ten ticks per second once the timer is
            // enabled.
            _redrawTimer.Interval = 100;
            // The counter starts at zero and is reset to zero again in OnClosed.
            _redrawTimerCounter = 0;

            _endEraseThread = false;
            // The erase thread follows the same pattern: clear the flag, then start.
            _eraseThread = new System.Threading.Thread(new System.Threading.ThreadStart(EraseThreadProc));
            _eraseThread.Start();

            _endSelectThread = false;
            // The select thread also serves page-wide selection, as the field comment states.
            _selectThread = new System.Threading.Thread(new System.Threading.ThreadStart(SelectThreadProc));
            _selectThread.Start();

            // Passes false for this form's handle.
            WpfApplicationFramework.View.Utility.MultiTouchUtil.EnableToggleTouchEffect(this.Handle, false);

            // SYSTEMボードの場合は、非表示に
            if (mainWndVM.CurrentBoardType == WhiteBoard.Model.DrawingObject.DrawingBoardType.Desktop)
            {
                // On the Desktop board the object and cursor overlays start hidden, and
                // OnVisibleChanged keeps them hidden afterwards.
                _objDrawingForm.Visible = false;
                _cursorDrawingForm.Visible = false;
            }

            // フォームがアクティブにならないようにする
            int dwExStyle = PInvokeUtil.GetWindowLong(this.Handle, PInvokeUtil.GWL_EXSTYLE);
            // ORs WS_EX_NOACTIVATE into the existing extended styles, so other style bits are kept
            // and clicking the form does not activate it or take focus away.
            PInvokeUtil.SetWindowLong(this.Handle, PInvokeUtil.GWL_EXSTYLE, dwExStyle | PInvokeUtil.WS_EX_NOACTIVATE);
            {
                // タッチイベント検出開始
                WhiteBoard.Model.Service.Input.IPenTouchMonitor penTouchMonitor = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<WhiteBoard.Model.Service.Input.IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
                // The monitor is looked up by a string key; if it is missing, neither window is
                // registered for touch input.
                if (penTouchMonitor != null)
                {
                    // The WPF main window is registered with false; only this form, on the next
                    // line, is registered with true.
                    penTouchMonitor.RegsterTouchWindow(new WpfApplicationFramework.View.Helper.Win32Window(_mainWindow), false);
                    penTouchMonitor.RegsterTouchWindow(new WpfApplicationFramework.View.Helper.Win32Window(this.Handle), true);
                    penTouchMonitor.RegsterGestureWindow(new WpfApplicationFramework.View.Helper.Win32Window(this.Handle), WhiteBoard.Model.Service.Input.GestureType.Zoom | WhiteBoard.Model.Service.Input.GestureType.Pan | WhiteBoard.Model.Service.Input.GestureType.Rotate);
                }
                {
                    {
                        // 自動保存ファイルがあれば復元
                        if (!string.IsNullOrEmpty(ApplicationModel.AutoSaveProjectFilePath) && System.IO.File.Exists(ApplicationModel.AutoSaveProjectFilePath))
                        {
                            // An existing auto-save file takes precedence; the else branch runs
                            // only when there is no auto-save file.
                            LoadAutoSaveProjectFile(ApplicationModel.AutoSaveProjectFilePath);
                        }
                        // セーブして再起動時に自動復元処理
                        else if (!string.IsNullOrEmpty(SettingModel.UserProperties.Temporary.ProjectFilePath))
                        {
                            // Parameters are passed in order: the default PenID, no menu position,
                            // and the saved project path.
                            mainWndVM.ProjectLoadCommand.Execute(
                                new WpfApplicationFramework.View.CommandParameterCollection()
                                {
                                    default(PenID),
                                    DrawingMenuPosition.None,
                                    SettingModel.UserProperties.Temporary.ProjectFilePath,
                                });
                            mainWndVM.ProjectFilePath = null;
                            // This clean-up runs only after the load command. Any failure is
                            // swallowed so that startup continues and the fade timer below is
                            // still created.
                            try
                            {
                                // The restart auto-save file is deleted only if it exists, and the
                                // deletion runs inside the try block.
                                if (System.IO.File.Exists(ApplicationModel.AutoSaveRestartProjectFilePath))
                                {
                                    System.IO.File.Delete(ApplicationModel.AutoSaveRestartProjectFilePath);
                                }

                                // Clearing the stored path keeps the next launch from loading the
                                // same project again.
                                SettingModel.UserProperties.Temporary.ProjectFilePath = null;

                                // The service is fetched again here because the constructor's
                                // local copy is out of scope.
                                WpfApplicationFramework.Service.Application.IApplicationService applicationService = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<WpfApplicationFramework.Service.Application.IApplicationService>(typeof(WpfApplicationFramework.Service.Application.IApplicationService));
                                SettingModel settingModel = applicationService.GetModel<SettingModel>(typeof(SettingModel).ToString());
                                // Settings are saved only when the model is available, so the
                                // cleared path persists across restarts.
                                if (settingModel != null)
                                {
                                    settingModel.Save();
                                }
                            }
                            catch (Exception)
                            {
                                // No Operation
                            }
                        }
                        
                        //! ストローク描画要素をフェードアウトさせるタイマー
                        _fadeTimer = new System.Windows.Forms.Timer() { Interval = 100 };
                        // Forms timer ticks run on the UI thread. Catching every exception keeps
                        // it inside the handler, so a failing tick does not stop later ticks every
                        // 100 ms.
                        _fadeTimer.Tick += delegate(object s, EventArgs ev)
                        {
                            try
                            {
                                FadeStrokeTimer_Tick(s, ev);
                            }
                            catch (Exception)
                            {
                                // No Operation
                            }
                        };
                        // Started as the last step of the restore block, after any project load
                        // has finished.
                        _fadeTimer.Start();

                        {
                            //! Windows XP で DPI が 120 の場合
                            if (Environment.OSVersion.IsWindowsXP())
                            {
                                // Both DPI values are read, and either axis being 120 triggers the
                                // fix below; at 96 DPI nothing happens.
                                int deviceXDPI, deviceYDPI;
                                WpfApplicationFramework.View.Utility.DPIUtil.GetDPI(out deviceXDPI, out deviceYDPI);
                                // Applies only on Windows XP and only at 120 DPI, e.g. 120x96
                                // qualifies but 96x96 does not.
                                if (deviceXDPI == 120 || deviceYDPI == 120)
                                {
                                    // BeginInvoke queues the reposition until after OnLoad
                                    // returns, so it runs after load-time layout rather than
                                    // during it.
                                    this.BeginInvoke(new Action(() => 
                                    {
                                        // ウィンドウ位置を再設定
                                        SetWindowPosition(ApplicationModel.TargetDisplay.Bounds);
                                    }));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// フォームが閉じられた時の処理
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Stopped first so that no fade tick runs while resources are released below.
            if (_fadeTimer != null)
            {
                _fadeTimer.Stop();
            }


            // 指カーソルスレッドを閉じる
            if (_cursorDrawingForm != null)
            {
                // The cursor form's thread is stopped here, but the form itself is disposed near
                // the end of this method.
                _cursorDrawingForm.StopThread();
            }

            // コンテキストメニュー
            if (_drawObjContextMenu != null)
            {
                _drawObjContextMenu.Dispose();
                // Nulling the field prevents a second Dispose.
                _drawObjContextMenu = null;
            }

            // コンテキストメニュー
            if (_drawFormContextMenu != null)
            {
                _drawFormContextMenu.Dispose();
                // Nulling the field prevents a second Dispose.
                _drawFormContextMenu = null;
            }

            // The base call raises the Closed event before the touch, window and thread clean-up
            // below.
            base.OnClosed(e);

            // タッチイベント検出終了
            WhiteBoard.Model.Service.Input.IPenTouchMonitor penTouchMonitor = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<WhiteBoard.Model.Service.Input.IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            // Unregisters the same two windows that OnLoad registered.
            if (penTouchMonitor != null)
            {
                penTouchMonitor.UnregsterTouchWindow(new WpfApplicationFramework.View.Helper.Win32Window(_mainWindow));
                penTouchMonitor.UnregsterTouchWindow(new WpfApplicationFramework.View.Helper.Win32Window(this.Handle));
                penTouchMonitor.UnregsterGestureWindow(new WpfApplicationFramework.View.Helper.Win32Window(this.Handle));
            }

            // メインウィンドウViewModelの取得
            if (_mainWindow != null)
            {
                // The as cast yields null when the DataContext is not a MainWindowViewModel, which
                // skips the unsubscription.
                MainWindowViewModel mainWndVM = _mainWindow.DataContext as MainWindowViewModel;
                if (mainWndVM != null)
                {
                    // A new delegate works for removal because delegates compare equal by target
                    // and method.
                    mainWndVM.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(MainWindowViewModel_PropertyChanged);
                }

                // ページ一覧を閉じる
                mainWndVM.PageThumbnailListViewModel.ShowThumbnailView(PageThumbnailViewType.None, false);

                // メインウィンドウを閉じる
                _mainWindow.Close();
                // Clearing the reference means later handlers that reach _mainWindow see null.
                _mainWindow = null;
            }

            // 描画スレッドを終了し、スレッドオブジェクトの参照を解放
            if (_drawThread != null)
            {
                // The volatile flag is set first, and then Join blocks the UI thread until the
                // draw loop has noticed it and returned.
                _endDrawThread = true;
                _drawThread.Join();
            }
            if (_redrawTimer != null)
            {
                // Stopping the timer and resetting the redraw state leaves nothing pending for a
                // later Elapsed callback.
                _redraw = false;
                _redrawTimer.Stop();
                _redrawTimerCounter = 0;
            }
            if (_selectThread != null)
            {
                // The select thread is joined after the draw thread.
                _endSelectThread = true;
                _selectThread.Join();
            }
            if (_eraseThread != null)
            {
                // The erase thread is the last worker to be joined.
                _endEraseThread = true;
                _eraseThread.Join();
            }

            if (_drawEvent != null)
            {
                // Disposed only after all three joins above have returned, so the worker threads
                // have already ended.
                _drawEvent.Dispose();
            }
            // The field is nulled whether or not it was already null.
            _drawEvent = null;

            if (_renderCompleteEvent != null)
            {
                // Disposed after the joins, like the draw event.
                _renderCompleteEvent.Dispose();
            }
            _renderCompleteEvent = null;

            if (_redrawCompleteEvent != null)
            {
                // Disposed after the joins, like the other events.
                _redrawCompleteEvent.Dispose();
            }
            _redrawCompleteEvent = null;

            // リソースを解放
            if (_backBuffer != null)
            {
                // The back buffer is freed only after the threads have ended; OnPaint skips
                // drawing once the field is null.
                _backBuffer.Dispose();
                _backBuffer = null;
            }
            if (_cursorDrawingForm != null)
            {
                _cursorDrawingForm.Dispose();
                // The overlays are disposed last, after every thread and timer has stopped.
                _cursorDrawingForm = null;
            }
            if (_objDrawingForm != null)
            {
                _objDrawingForm.Dispose();
                // This may already be null if a theme change disposed the object overlay in
                // WndProc.
                _objDrawingForm = null;
            }
            if (_selectDrawingForm != null)
            {
                _selectDrawingForm.Dispose();
                // Disposing the selection overlay completes the teardown.
                _selectDrawingForm = null;
            }
        }
        /// <summary>
        /// バックバッファの内容をフォームに描画する
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The buffer is null before OnLoad and after OnClosed; in that case no bitmap is
            // copied, but the selection rectangles are still redrawn.
            if (_backBuffer != null)
            {

                // Locks on the buffer object itself, so any thread that also locks the buffer
                // cannot change it during the copy.
                lock (_backBuffer)
                {
                    // Until something has been drawn into the buffer, nothing is copied; because
                    // OnPaintBackground does not erase, the window keeps its previous pixels.
                    if (_backBuffer.IsDrawed)
                    {
                        // The HDC is taken from the Graphics here and must be released at the end
                        // of this block; while it is held, e.Graphics must not be used.
                        IntPtr hdcDest = e.Graphics.GetHdc();

                        // For a normal window only the clip rectangle is copied, with the source
                        // offset by the viewport. For example, a viewport at (200,100) and a clip
                        // of (10,20,50,40) copy a 50x40 block from buffer (210,120) to window
                        // (10,20).
                        if (!this.IsLayerdWindow(Handle))
                        {
                            // 通常のウィンドウへの描画
                            PInvokeUtil.BitBlt(
                                hdcDest,
                                e.ClipRectangle.X, e.ClipRectangle.Y,
                                e.ClipRectangle.Width, e.ClipRectangle.Height,
                                _backBuffer.DeviceContext,
                                _viewport.X + e.ClipRectangle.X, _viewport.Y + e.ClipRectangle.Y,
                                PInvokeUtil.TernaryRasterOperations.SRCCOPY);
                        }
                        else
                        {
                            // レイヤードウィンドウへの描画
                            PInvokeUtil.BLENDFUNCTION blend = new PInvokeUtil.BLENDFUNCTION();
                            // The blend uses the buffer's per-pixel alpha at full constant opacity
                            // (255).
                            blend.BlendOp = PInvokeUtil.AC_SRC_OVER;
                            blend.BlendFlags = 0;
                            blend.SourceConstantAlpha = 0xff;
                            blend.AlphaFormat = PInvokeUtil.AC_SRC_ALPHA;

                            // The whole form size is used whatever the clip rectangle is, because
                            // a layered window is refreshed all at once.
                            System.Drawing.Point ptSrc = new System.Drawing.Point(0, 0);
                            System.Drawing.Size sizeWnd = new System.Drawing.Size(this.Width, this.Height);
                            System.Drawing.Point ptDst = _viewport.Location;

                            // In argument order, the window is positioned at (0,0), and the buffer
                            // is read starting at the viewport location. For example, a viewport
                            // at (200,100) shows the buffer from (200,100) onward.
                            PInvokeUtil.UpdateLayeredWindow(
                                Handle, hdcDest, ref ptSrc, ref sizeWnd,
                                _backBuffer.DeviceContext, ref ptDst, 0, ref blend, PInvokeUtil.ULW_ALPHA);
                        }

                        // Releases the HDC acquired above, which makes e.Graphics usable again.
                        e.Graphics.ReleaseHdc(hdcDest);
                    }
                }
            }

            // 選択矩形を再描画
            foreach (SelectionInfo selectionInfo in _selectInfoDict.Values)
            {
                // The condition is checked for each entry. When there is no page, or the page
                // background is transparent, no selection rectangle is redrawn.
                if ((_drawPage != null) && (_drawPage.IsBackgroundTransparent == false))
                {
                    // Called with false for every active selection, because a repaint may have
                    // covered the rectangles.
                    DrawReversibleRectangle(selectionInfo, false);
                }
            }

            //選択位置の矩形を再表示
            if ((_regionCaptureInfo != null) && (_drawPage.IsBackgroundTransparent == false))
            {
                // The region-capture frame is redrawn between the drag start point and the drag
                // end point.
                DrawReversibleRectangle(
                    e.Graphics,
                    _regionCaptureInfo.DragStartPosition,
                    _regionCaptureInfo.DragEndPosition.Value
                );
            }

            // 再描画処理完了を通知
            _redrawCompleteEvent.Set();
        }

        /// <summary>
        /// 背景を消去する
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // 背景を消去しない
        }

        /// <summary>
        /// 表示状態が変更される時の処理
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // SYSTEMボードの場合は、全非表示
            if (DrawingBoard.Type == WhiteBoard.Model.DrawingObject.DrawingBoardType.Desktop)
            {
                // On the Desktop board the base handler is skipped, so the VisibleChanged event is
                // not raised from here, and the form is kept visible.
                Visible = true;

                if (_cursorDrawingForm != null)
                {
                    // Both overlays are forced hidden on the Desktop board, whatever visibility
                    // was requested.
                    _cursorDrawingForm.Visible = false;
                }
                if (_objDrawingForm != null)
                {
                    _objDrawingForm.Visible = false;
                }
            }
            else
            {
                // The base call raises VisibleChanged before the main window and the overlays are
                // synchronised.
                base.OnVisibleChanged(e);

                // メインウィンドウと描画フォームの表示状態を合わせる
                if (_mainWindow != null)
                {
                    // The WPF window is mapped to Hidden rather than Collapsed, which keeps its
                    // layout.
                    _mainWindow.Visibility = (Visible) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
                if (_cursorDrawingForm != null)
                {
                    // All three overlays follow the visibility of this form.
                    _cursorDrawingForm.Visible = Visible;
                }
                if (_objDrawingForm != null)
                {
                    _objDrawingForm.Visible = Visible;
                }
                if (_selectDrawingForm != null)
                {
                    _selectDrawingForm.Visible = Visible;
                }
            }
        }

        /// <summary>
        /// キーボード操作処理を行うメソッド
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base handler always runs, even when shortcuts are ignored below.
            base.OnKeyDown(e);

            // The board is read from the view model, not from the _drawBoard field.
            MainWindowViewModel mainWndVM = (MainWindowViewModel)_mainWindow.DataContext;
            DrawingBoardViewModel drawBoard = mainWndVM.CurrentBoard;
            // When the view model says to ignore shortcuts, the method stops here and no shortcut
            // is handled.
            if (mainWndVM.IgnoreKeyboardShortCut) return;

            // Only Color and PowerPoint boards react to keys; every other board type, such as
            // Desktop, ignores all of them.
            if (drawBoard.Type == WhiteBoard.Model.DrawingObject.DrawingBoardType.Color || drawBoard.Type == WhiteBoard.Model.DrawingObject.DrawingBoardType.PowerPoint)
            {

                // Modifiers are not checked here, so Ctrl+Delete also deletes the selection.
                if (e.KeyCode == Keys.Delete)
                {
                    // 選択したオブジェクトを削除
                    _drawPage.RemoveAllSelectedDrawingObject((PenID?)null);
                    // Each handled command key is remembered; OnKeyUp clears this only for Control
                    // keys.
                    _prevCommandKey = e.KeyCode;
                }
                else if (e.KeyCode == Keys.Z && e.Control)
                {
                    // アンドゥ（[CTRL]+[Z]）
                    mainWndVM.UndoCommand.Execute(null);
                    // Redo below follows the same pattern of requiring Control.
                    _prevCommandKey = e.KeyCode;
                }
                else if (e.KeyCode == Keys.Y && e.Control)
                {
                    // リドゥ（[CTRL]+[Y]）
                    mainWndVM.RedoCommand.Execute(null);
                    _prevCommandKey = e.KeyCode;
                }
                else if (e.KeyCode == Keys.C && e.Control)
                {
                    // コピー（[CTRL]+[C]）
                    CopyToClipboard();
                    // Copies the selection to the clipboard.
                    _prevCommandKey = e.KeyCode;
                }
                else if (e.KeyCode == Keys.V && e.Control)
                {
                    // 貼り付け（[CTRL]+[V]）
                    PasteFromClipboard(null, null, false);
                    // Pastes using the null arguments and the false flag shown.
                    _prevCommandKey = e.KeyCode;
                }
                else if (e.KeyCode == Keys.X && e.Control)
                {
                    // 切り取り（[CTRL]+[X]）
                    CutToClipboard();
                    // Cut is implemented by CutToClipboard.
                    _prevCommandKey = e.KeyCode;
                }
                else if (e.KeyCode == Keys.Left)
                {
                    // On a Color board the arrow keys do nothing and leave _prevCommandKey
                    // unchanged.
                    if (drawBoard.Type == WhiteBoard.Model.DrawingObject.DrawingBoardType.PowerPoint)
                    {
                        // Left and Up both go back one page.
                        mainWndVM.PageBackCommand.Execute(new WpfApplicationFramework.View.CommandParameterCollection());
                        // Focus is pulled back to this form after the command.
                        this.Focus();

                    }
                }
                else if (e.KeyCode == Keys.Up)
                {
                    if (drawBoard.Type == WhiteBoard.Model.DrawingObject.DrawingBoardType.PowerPoint)
                    {
                        // Up behaves exactly like Left.
                        mainWndVM.PageBackCommand.Execute(new WpfApplicationFramework.View.CommandParameterCollection());
                        this.Focus();
                    }
                }
                else if (e.KeyCode == Keys.Right)
                {
                    if (drawBoard.Type == WhiteBoard.Model.DrawingObject.DrawingBoardType.PowerPoint)
                    {
                        // Right and Down both go to the next page.
                        mainWndVM.PageNextCommand.Execute(new WpfApplicationFramework.View.CommandParameterCollection());
                        this.Focus();
                    }
                }
                else if (e.KeyCode == Keys.Down)
                {
                    if (drawBoard.Type == WhiteBoard.Model.DrawingObject.DrawingBoardType.PowerPoint)
                    {
                        // Down behaves exactly like Right.
                        mainWndVM.PageNextCommand.Execute(new WpfApplicationFramework.View.CommandParameterCollection());
                        this.Focus();
                    }
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    if (drawBoard.Type == WhiteBoard.Model.DrawingObject.DrawingBoardType.PowerPoint)
                    {
                        // On a PowerPoint board, Escape leaves PowerPoint mode; on a Color board
                        // it does nothing.
                        mainWndVM.PowerPointExitCommand.Execute(new WpfApplicationFramework.View.CommandParameterCollection());
                        this.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// キーボード操作解除処理を行うメソッド
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Only releasing a Control key can clear the remembered command.
            if (e.KeyCode == Keys.LControlKey || e.KeyCode == Keys.RControlKey)
            {
                // The stored key is cleared only when it is itself a Control key; a stored Z, C or
                // V stays recorded.
                if (_prevCommandKey == Keys.LControlKey || _prevCommandKey == Keys.RControlKey)
                {
                    _prevCommandKey = null;
                }
            }
        }
        #endregion
    }
}
