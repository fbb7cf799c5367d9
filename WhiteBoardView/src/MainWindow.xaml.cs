using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using TriggerActionCollection = System.Windows.Interactivity.TriggerActionCollection;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Timers;
using System.Diagnostics;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Utility;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Model.Settings;
using WpfApplicationFramework.Service.Application;
using SD = System.Drawing;
using SW = System.Windows;
using SM = System.Windows.Media;
using SWF = System.Windows.Forms;
using Win32Window = WpfApplicationFramework.View.Helper.Win32Window;
using WhiteBoard.View.Dialog;
using WhiteBoard.View.Utility;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Menu;
using WhiteBoard.View.EditHistory;
using System.Reflection;
using WhiteBoard.View.Resource.String;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.View;
using WhiteBoard.View.Messaging;

namespace WhiteBoard.View
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	internal class MainWindow : ViewWindowBase, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// 初期スクリーン解像度
		/// </summary>
		private readonly SD.Size _initScreenSize;
		/// <summary>
		/// 現在のスクリーン解像度
		/// </summary>
		private SD.Size _curScreenSize;
		/// <summary>
		/// 初期スクリーンオリエンテーション
		/// </summary>
		private readonly SWF.ScreenOrientation _initScreenOrientation;
		/// <summary>
		/// 現在のスクリーンオリエンテーション
		/// </summary>
		private SWF.ScreenOrientation _curScreenOrientation;
		/// <summary>
		/// 初期セッションＩＤ
		/// </summary>
		private int _initialSessionId;
		[DllImport("WhiteBoard.Native.dll")]
		static extern IntPtr FindWindowAtPoint(int x, int y, bool bChild);
		/// <summary>
		/// リサイズ遅延実行用タイマ
		/// </summary>
		private DispatcherTimer _resizeTimer;
		/// <summary>
		/// 次のクリックでフォアグラウンド化するかどうか
		/// </summary>
		private bool _nextClickForeground;
		/// <summary>
		/// カーソル最背面チェック用タイマ
		/// </summary>
		private DispatcherTimer _cursorTopChkTimer;
		/// <summary>
		/// 仕掛中のリモートカーソル描画フォーム
		/// </summary>
		private CursorDrawingForm _remoteCursorForm;
		/// <summary>
		/// WTSDisconnect直前のカーソル表示有無
		/// </summary>
		private bool? _prevShowCursor;
		/// <summary>
		/// Default Cursor Image
		/// </summary>
		private Dictionary<int, IntPtr> _defaultCursorDict = new Dictionary<int, IntPtr>();
		/// <summary>
		/// prev command key
		/// </summary>
		private Key? _prevCommandKey;
		/// <summary>
		/// thread safe keyboard hook class
		/// </summary>
		private WpfApplicationFramework.Helper.KeyboardHook _kbHook;
		/// <summary>
		/// Count for PenTouch monitor
		/// </summary>
		private int _penTouchMonitorEventRefCount;
		/// <summary>
		/// timer for "WPF disable Tablet Edge Supports"
		/// </summary>
		private DispatcherTimer _disableTabletTimer;
		/// <summary>
		/// テキストオブジェクト編集中の場合、テキストオブジェクトビューモデル。
		/// </summary>
		private TextDrawingObjectViewModel _editTextObj;
		/// <summary>
		/// テキスト編集属性ダイアログ
		/// </summary>
		private TextPropertyDialog _textPropDlg;
		/// <summary>
		/// タッチパネル操作用フォーム
		/// </summary>
		private FrameForm _frameForm;
		/// <summary>
		/// マウスフック
		/// </summary>
		private WpfApplicationFramework.Helper.MouseHook _mouseHook;
		/// <summary>
		/// デスクトップでマウス L ボタン押下開始位置
		/// </summary>
		private SW.Point? _desktopDragStartPos;
		/// <summary>
		/// 画面記録ダイアログ
		/// </summary>
		private ScreenCaptureDialog _captureDlg;
		/// <summary>
		/// 授業命令ダイアログ
		/// </summary>
		private EducationToolsDialog _educationDlg;
		/// <summary>
		/// マグニファイヤダイアログ
		/// </summary>
		private MagnifierDialog _magnifierDlg;
		/// <summary>
		/// 画面ブラインドダイアログ
		/// </summary>
		private ScreenShadeDialog _scrShadeDlg;
		/// <summary>
		/// スポットライトダイアログ
		/// </summary>
		private SpotLightDialog _spotLightDlg;
		/// <summary>
		/// 画面記録ダイアログ
		/// </summary>
		private ScreenRecorderDialog _recorderDlg;
		/// <summary>
		/// ツールバー自動格納コントロール
		/// </summary>
		private MenuTabAutoHideControl _menuTabAutoHideCtrl;

		// Generated code
		internal Canvas _canvas;
		internal DrawingMenuPanel _menuL;
		internal DrawingMenuPanel _menuR;
		internal DrawingMenuTab _menuTabL;
		internal DrawingMenuTab _menuTabR;
		internal DesktopMenuPanel _menuDesktop;
		internal DesktopMenuTab _menuTabDesktop;
		internal BackgroundMenuPanel BackgroundSwitcherPanel;
		internal Border ZoomRateText;
		internal Border PageNumbur;
		internal Image NextPageArrow;
		internal Image PrevPageArrow;
		internal Canvas _textEditCanvas;
		internal TextBox _textBox;
		internal PageThumbnailListPanel PageThumbPanel;
		internal RegionSelectCanvas RegionSelectCanvas;
        private bool _contentLoaded;
        /// <summary>
		/// MainWindow クラスのインスタンスを初期化します。
		/// </summary>
        public MainWindow(DrawingForm form)
        {
			this.DrawingForm = form;
			MessageBox.MainWindow = this;

			this.InitializeComponent();
			CursorUtil.SetDummyCursor(this.ZoomRateText);

			_initScreenSize = SWF.Screen.PrimaryScreen.Bounds.Size;
			_initScreenOrientation = SWF.SystemInformation.ScreenOrientation;
			_curScreenSize = _initScreenSize;
			_curScreenOrientation = _initScreenOrientation;

			MenuVisibleManager.Instance.SetMainWindow(this);

			this.SizeChanged += new SizeChangedEventHandler(MainWindow_SizeChanged);
			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MainWindow_IsVisibleChanged);

			_resizeTimer = new DispatcherTimer(DispatcherPriority.Normal);
			_resizeTimer.Tick += new EventHandler(resizeTimer_Tick);
			_resizeTimer.Interval = TimeSpan.FromMilliseconds(1000);

			_cursorTopChkTimer = new DispatcherTimer(DispatcherPriority.Normal);
			_cursorTopChkTimer.Tick += new EventHandler(cursorTopChkTimer_Tick);
			_cursorTopChkTimer.Interval = TimeSpan.FromMilliseconds(100);

			InitializeTextBox();

			System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);

			// ToolbarAutoHideControl
			if (SettingModel.UserProperties.General.IsMenuTabAutoHideEnabled)
			{
				_menuTabAutoHideCtrl = new MenuTabAutoHideControl(this);
			}

			WpfApplicationFramework.Service.Application.IApplicationService svc = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<WpfApplicationFramework.Service.Application.IApplicationService>(typeof(WpfApplicationFramework.Service.Application.IApplicationService));
			if (svc != null)
			{
				SettingModel settingModel = svc.GetModel<SettingModel>("WhiteBoard.Model.Settings.SettingModel");
				if (settingModel != null)
				{
					settingModel.SettingsPropertyValueChanged += this.SettingModel_SettingsPropertyValueChanged;
				}
			}
		}

		protected override void OnAddDefaultTriggerActions(TriggerActionCollection actions)
		{
			actions.Add(new WpfApplicationFramework.Messaging.Actions.IO.OpenFileSelectionDialogAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.IO.SaveFileSelectionDialogAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.IO.OpenFolderSelectionDialogAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.Windows.WindowInteractionMessageAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.Windows.WindowRectQueryAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.Windows.WindowCloseAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.Windows.WindowCenteringAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.Windows.WindowForegroundAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.ModalDialogAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.WaitDialogAction());
			actions.Add(new WpfApplicationFramework.Messaging.Actions.MouseCursorChangeAction());
		}

		private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				MenuVisibleManager.Instance.SaveSettingsPosition();
				_cursorTopChkTimer.Stop();
			}
			catch (Exception exc)
			{
#if DEBUG
				System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
			}
			finally
			{
			}
		} // MainWindow_Closing

        private void SettingModel_SettingsPropertyValueChanged(object sender, WpfApplicationFramework.Model.Settings.SettingsPropertyValueChangedEventArgs e)
        {
			var vm = this.DataContext as MainWindowViewModel;
			if (e.Property.IsEqualsID(() => SettingModel.UserProperties.General.IsMenuTabAutoHideEnabled))
			{
				if (_menuTabAutoHideCtrl != null)
				{
					_menuTabAutoHideCtrl.Dispose();
					_menuTabAutoHideCtrl = null;
				}
				if ((bool)e.NewValue == true)
				{
					_menuTabAutoHideCtrl = new MenuTabAutoHideControl(this);
				}
			}
			else if (e.Property.IsEqualsID(() => SettingModel.UserProperties.General.IsUIAnimationEnabled))
			{
				if (_menuTabAutoHideCtrl != null)
				{
					_menuTabAutoHideCtrl.IsAnimation = (bool)e.NewValue;
				}
			}
			else if (e.Property.IsEqualsID(() => SettingModel.UserProperties.Gesture.IsEnabled))
			{
				this.DrawingForm.ManipulationController.IsManipulationEnabled = (bool)e.NewValue;
			}
			else if (e.Property.IsEqualsID(() => SettingModel.UserProperties.Gesture.IsPanEnabled))
			{
				this.DrawingForm.ManipulationController.IsPanManipulationEnabled = (bool)e.NewValue;
			}
			else if (e.Property.IsEqualsID(() => SettingModel.UserProperties.Gesture.IsZoomEnabled))
			{
				this.DrawingForm.ManipulationController.IsZoomManipulationEnabled = (bool)e.NewValue;
			}
			else if (e.Property.IsEqualsID(() => SettingModel.UserProperties.Gesture.IsRotateEnabled))
			{
				this.DrawingForm.ManipulationController.IsRotateManipulationEnabled = (bool)e.NewValue;
			}
        }

		private void PenTouchMonitor_TouchDown(object sender, PenTouchEventArgs e)
		{
			Interlocked.Increment(ref _penTouchMonitorEventRefCount);
			try
			{
				if (this.Dispatcher.CheckAccess())
				{
					this.OnTouchDown(sender, e);
				}
				else
				{
					this.Dispatcher.Invoke(new Action(delegate()
						{
							try
							{
								this.OnTouchDown(sender, e);
							}
							catch (Exception exc)
							{
#if DEBUG
								System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
							}
							finally
							{
							}
						}));
				}
			}
			catch (Exception exc)
			{
#if DEBUG
				System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
			}
			finally
			{
				Interlocked.Decrement(ref _penTouchMonitorEventRefCount);
			}
		}

		private void PenTouchMonitor_TouchUp(object sender, PenTouchEventArgs e)
		{
			Interlocked.Increment(ref _penTouchMonitorEventRefCount);
			try
			{
				if (this.Dispatcher.CheckAccess())
				{
					this.OnTouchUp(sender, e);
				}
				else
				{

					this.Dispatcher.Invoke(new Action(delegate()
					{
						try
						{
							this.OnTouchUp(sender, e);
						}
						catch (Exception exc)
						{
#if DEBUG
							System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
						}
						finally
						{
						}
					}));
				}
			}
			catch (Exception exc)
			{
#if DEBUG
				System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
			}
			finally
			{
				Interlocked.Decrement(ref _penTouchMonitorEventRefCount);
			}
		}
		
		private void PenTouchMonitor_TouchMove(object sender, PenTouchEventArgs e)
		{
			Interlocked.Increment(ref _penTouchMonitorEventRefCount);
			try
			{
				if (this.Dispatcher.CheckAccess())
				{
					this.OnTouchMove(sender, e);
				}
				else
				{

					this.Dispatcher.Invoke(new Action(delegate()
					{
						try
						{
							this.OnTouchMove(sender, e);
						}
						catch (Exception exc)
						{
#if DEBUG
							System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
						}
						finally
						{
						}
					}));
				}
			}
			catch (Exception exc)
			{
#if DEBUG
				System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
			}
			finally
			{
				Interlocked.Decrement(ref _penTouchMonitorEventRefCount);
			}
		}

		private void PenTouchMonitor_MouseWheel(object sender, WhiteBoard.Model.Service.Input.MouseWheelEventArgs e)
		{
			Interlocked.Increment(ref _penTouchMonitorEventRefCount);
			try
			{
				if (this.Dispatcher.CheckAccess())
				{
					this.OnMouseWheel(sender, e);
				}
				else
				{

					this.Dispatcher.Invoke(new Action(delegate()
					{
						try
						{
							this.OnMouseWheel(sender, e);
						}
						catch (Exception exc)
						{
#if DEBUG
							System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
						}
						finally
						{
						}
					}));
				}
			}
			catch (Exception exc)
			{
#if DEBUG
				System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
			}
			finally
			{
				Interlocked.Decrement(ref _penTouchMonitorEventRefCount);
			}
		}

		private void PenTouchMonitor_Gesture(object sender, GestureEventArgs e)
		{
			Interlocked.Increment(ref _penTouchMonitorEventRefCount);
			try
			{
				this.DrawingForm.Invoke(
					new Action((delegate
						{
							this.DrawingForm.OnGesture(sender, e);
						})));
			}
			finally
			{
				Interlocked.Decrement(ref _penTouchMonitorEventRefCount);
			}
		}

		private void PenTouchMonitor_Manipulate(object sender, ManipulateEventArgs e)
		{
			Interlocked.Increment(ref _penTouchMonitorEventRefCount);
			try
			{
				this.DrawingForm.Invoke(
					new Action((delegate()
						{
							this.DrawingForm.OnManipulate(sender, e);
						})));
			}
			finally
			{
				Interlocked.Decrement(ref _penTouchMonitorEventRefCount);
			}
		}

		/// <summary>
		/// アプリケーション開始時の処理。
		/// </summary>
		protected override void OnLoaded(object sender, RoutedEventArgs e)
		{
			const int GWL_EXSTYLE = -20;
			const int WS_EX_NOREDIRECTIONBITMAP = 0x08000000;

			var vm = this.DataContext as MainWindowViewModel;

			Win32Window wnd = new Win32Window(this);
			int style = PInvokeUtil.GetWindowLong(wnd.Handle, GWL_EXSTYLE);
			PInvokeUtil.SetWindowLong(wnd.Handle, GWL_EXSTYLE, style | WS_EX_NOREDIRECTIONBITMAP);

			this.DisableWPFTabletSupport();
			_disableTabletTimer = new DispatcherTimer(DispatcherPriority.Background, this.Dispatcher);
			_disableTabletTimer.Interval = TimeSpan.FromMilliseconds(1000);
			_disableTabletTimer.Tick += new EventHandler((object s, EventArgs ev) =>
				{
					this.DisableWPFTabletSupport();
				});
			_disableTabletTimer.Start();

			this.StartPenTouchMonitoring();

			MenuVisibleManager.Instance.LoadSettingsPosition();

			MainWindow.Win32API.WTSRegisterSessionNotification(new WindowInteropHelper(this).Handle, MainWindow.Win32API.NOTIFY_FOR_THIS_SESSION);
			_initialSessionId = Process.GetCurrentProcess().SessionId;

			if (vm != null)
			{
				vm.SetForeground();
			}

			Stylus.SetIsFlicksEnabled(this, false);
			Stylus.SetIsPressAndHoldEnabled(this, false);
			Stylus.SetIsTapFeedbackEnabled(this, false);
            this.EnableToggleTouchEffect(false);

			_resizeTimer.Interval = TimeSpan.FromMilliseconds(0);
			_resizeTimer.Start();
			_cursorTopChkTimer.Start();

			this.DrawingForm.FormClosing += new SWF.FormClosingEventHandler(DrawingForm_FormClosing);

			if (_remoteCursorForm == null)
			{
				SD.Rectangle rc = SWF.Screen.PrimaryScreen.Bounds;
				_remoteCursorForm = new CursorDrawingForm(this.DrawingForm, true)
				{
					Location = rc.Location,
					Size = rc.Size,
					Visible = true
				};
			}

			// キー入力フック
			try
			{
				_kbHook = new WpfApplicationFramework.Helper.KeyboardHook(new WpfApplicationFramework.Helper.KeyboardHookedEventHandler(this.MainWindow_KeyboardHooked));
			}
			catch (Exception)
			{
				// キーボードフックの初期化に失敗したらキー操作には対応できない
			}
			finally
			{
			}

			// タブレット、プロジェクターが起動後に接続された場合、ペンポインター変更情報を取り出せないので。
			// https://technet.microsoft.com/ja-jp/library/cc722595.aspx
			if (vm.IsLFBConnected || vm.IsProjectorConnected)
			{
				vm.IsPointerChangeDisabled = true;
			}
			this.LayoutPageTransitionIndicator();
		}

		private void resizeTimer_Tick(object sender, EventArgs e)
		{
			MainWindowViewModel vm = this.DataContext as MainWindowViewModel;

			base.Visibility = Visibility.Visible;

			if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
			{
				PowerPointDrawingBoardViewModel powerPointBoard = vm.CurrentBoard as PowerPointDrawingBoardViewModel;
				powerPointBoard.ResumeSlideShow();
			}
			base.SizeToContent = SizeToContent.WidthAndHeight;
			vm.SetWindowMaximized();
			MenuVisibleManager.Instance.ResetMenuPosition();
			vm.SetForeground();
			this.Topmost = true;
			_resizeTimer.Stop();

			if (_remoteCursorForm != null)
			{
				var rc = SWF.Screen.PrimaryScreen.Bounds;
				_remoteCursorForm.Location = rc.Location;
				_remoteCursorForm.Size = rc.Size;
				_remoteCursorForm.TopMost = true;
			}
		}

		private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		private void DrawingForm_FormClosing(object sender, SWF.FormClosingEventArgs e)
		{
		}

		private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (_remoteCursorForm != null)
			{
				if (this.IsVisible)
				{
					_remoteCursorForm.Visible = true;
				}
				else
				{
					_remoteCursorForm.Visible = false;
				}
			}
		}

		private void _textBox_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			try
			{
				Int32 screenWidth = _curScreenSize.Width;
				Int32 screenHeight = _curScreenSize.Height;
				double left = Canvas.GetLeft(_textBox);
				double top = Canvas.GetTop(_textBox);
				if (left + _textBox.ActualWidth > screenWidth)
				{
					Canvas.SetLeft(_textBox, screenWidth - _textBox.ActualWidth);
				}
				if (top + _textBox.ActualHeight > screenHeight)
				{
					Canvas.SetTop(_textBox, screenHeight - _textBox.ActualHeight);
				}
			}
			finally
			{
				_textBox.Focus();
			}
		}

		private void TextEditCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_textPropDlg != null && _textPropDlg.IsAllowClose)
			{
				_textPropDlg.Close();
			}
		}

		private void MainWindow_KeyboardHooked(object sender, WpfApplicationFramework.Helper.KeyboardHookedEventArgs e)
		{
			var vm = this.DataContext as MainWindowViewModel;
			if (e.KeyCode == SWF.Keys.LWin || e.KeyCode == SWF.Keys.RWin)
			{
				if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
				{
					e.Cancel = true;
					return;
				}
			}
			if (_editTextObj != null)
			{
				return;
			}
			if (vm.IgnorePenTouch)
			{
				return;
			}
			if (!this.IsKeyboardFocused && !this.DrawingForm.Focused)
			{
				Keyboard.Focus(this);
			}
		}

		private IPenTouchMonitor Monitor
		{
			get
			{
				return ((MainWindowViewModel)this.DataContext).Monitor;
			}
			set
			{
				((MainWindowViewModel)this.DataContext).Monitor = value;
			}
		}

		public DrawingForm DrawingForm
		{
			get;
			private set;
		}

		public CursorDrawingForm RemoteCursorForm
		{
			get { return _remoteCursorForm; }
		}

		public TextPropertyDialog TextPropertyDialog
		{
			get { return _textPropDlg; }
		}

		public ScreenCaptureDialog CaptureDialog
		{
			get { return _captureDlg; }
		}

		public ScreenRecorderDialog RecorderDialog
		{
			get { return _recorderDlg; }
		}

		public EducationToolsDialog EducationToolsDialog
		{
			get { return _educationDlg; }
		}

		public MagnifierDialog MagnifierDialog
		{
			get { return _magnifierDlg; }
		}

		public ScreenShadeDialog ScreenShadeDialog
		{
			get { return _scrShadeDlg; }
		}

		public SpotLightDialog SpotLightDialog
		{
			get { return _spotLightDlg; }
		}

		public MenuTabAutoHideControl MenuTabAutoHideControl
		{
			get { return _menuTabAutoHideCtrl; }
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			HookWndProc(true);
		}

		protected override void OnClosed(EventArgs e)
		{
			MessageBox.MainWindow = null;
			if (_remoteCursorForm != null)
			{
				_remoteCursorForm.StopThread();
			}

			if (_cursorTopChkTimer != null)
			{
				_cursorTopChkTimer.Stop();
			}
			if (_kbHook != null)
			{
				_kbHook.Dispose(); _kbHook = null;
			}
			if (_frameForm != null)
			{
				_frameForm.Dispose(); _frameForm = null;
			}
			if (_disableTabletTimer != null)
			{
				_disableTabletTimer.Stop(); _disableTabletTimer = null;
			}

			MainWindow.Win32API.WTSUnRegisterSessionNotification(new WindowInteropHelper(this).Handle);

			this.CloseMagnifierDialog();

			this.StopPenTouchMonitoring();

			base.OnClosed(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			if (((Keyboard.Modifiers & ModifierKeys.Control) != 0)
					&& ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
					&& (Keyboard.IsKeyDown(System.Windows.Input.Key.G) && Keyboard.IsKeyDown(System.Windows.Input.Key.C)))
			{
				// ガベージコレクタの起動
				GC.Collect();
				GC.WaitForPendingFinalizers();
				Trace.WriteLine("Executed GC.");
			}
			if (_editTextObj != null)
			{
				// テキスト編集ダイアログ操作中は何もしない
				return;
			}

			e.Handled = true;
			var vm = this.DataContext as MainWindowViewModel;
			if (vm.IgnoreKeyboardShortCut)
			{
				return;
			}
			if ((Key.LeftCtrl == _prevCommandKey)
			 || (Key.RightCtrl == _prevCommandKey))
			{
				if (vm.CurrentBoard.Type == DrawingBoardType.Color
				 || vm.CurrentBoard.Type == DrawingBoardType.PowerPoint)
				{
					if (e.Key == Key.Z)
					{
						vm.UndoCommand.Execute(null);
					}
					else if (e.Key == Key.Y)
					{
						vm.RedoCommand.Execute(null);
					}
					else if (e.Key == Key.C)
					{
						DrawingForm.CopyToClipboard();
					}
					else if (e.Key == Key.V)
					{
						DrawingForm.PasteFromClipboard();
					}
					else if (e.Key == Key.X)
					{
						DrawingForm.CutToClipboard();
					}
					else if (e.Key == Key.Delete)
					{
						vm.CurrentBoard.CurrentPage.RemoveAllSelectedDrawingObject();
					}
				}
			}
			else if (e.Key == Key.Delete)
			{
				if (vm.CurrentBoardType == DrawingBoardType.Color
				 || vm.CurrentBoardType == DrawingBoardType.PowerPoint)
				{
					vm.CurrentBoard.CurrentPage.RemoveAllSelectedDrawingObject();
				}
				_prevCommandKey = e.Key;
			}
			else if (e.Key == Key.Left)
			{
				if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
				{
					vm.PageBackCommand.Execute(new CommandParameterCollection());
				}
				_prevCommandKey = e.Key;
			}
			else if (e.Key == Key.Up)
			{
				if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
				{
					vm.PageBackCommand.Execute(new CommandParameterCollection());
				}
				_prevCommandKey = e.Key;
			}
			else if (e.Key == Key.Right)
			{
				if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
				{
					vm.PageNextCommand.Execute(new CommandParameterCollection());
				}
				_prevCommandKey = e.Key;
			}
			else if (e.Key == Key.Down)
			{
				if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
				{
					vm.PageNextCommand.Execute(new CommandParameterCollection());
				}
				_prevCommandKey = e.Key;
			}
			else if (e.Key == Key.Escape)
			{
				if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
				{
					vm.PowerPointExitCommand.Execute(new CommandParameterCollection());
				}
				_prevCommandKey = e.Key;
			}
			else
			{
				_prevCommandKey = e.Key;
			}

			return;
		} // MainWindow_PreviewKeyDown()

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (ModifierKeys.Alt == Keyboard.Modifiers
			 && e.SystemKey == Key.Space)
			{
				e.Handled = true;
				return;
			}
			base.OnKeyDown(e);
		}

		protected override void OnPreviewKeyUp(KeyEventArgs e)
		{
			base.OnPreviewKeyUp(e);
			if ((System.Windows.Input.Key.LeftCtrl == e.Key)
			 || (System.Windows.Input.Key.RightCtrl == e.Key))
			{
				if ((Key.LeftCtrl != _prevCommandKey)
				 && (Key.RightCtrl != _prevCommandKey))
				{
					// do nothing.
				}
				else
				{
					_prevCommandKey = null;
				}
			}
			return;
		} // MainWindow_PreviewKeyUp()

		protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			const int WM_SYSKEYDOWN = 0x0104;
			const int WM_SETTINGCHANGE = 0x001a;
			const int SPI_SETWORKAREA = 0x002f;
			const int WM_WTSSESSION_CHANGE = 0x02b1;
			const int WM_DEVICECHANGE = 0x0219;
			const int DBT_DEVNODES_CHANGED = 0x0007;

			if (msg == WM_SYSKEYDOWN)
			{
				// ALT＋F4でのシャットダウンをガードする
				if (wParam.ToInt32() == 0x73)
				{
					handled = true;
				}
			}
			else if (msg == WM_SETTINGCHANGE && wParam.ToInt32() == SPI_SETWORKAREA)
			{
				try
				{
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						MenuVisibleManager.Instance.ResetMenuPosition();
					}));
				}
				catch
				{
				}
			}
			else if (msg == WM_WTSSESSION_CHANGE)
			{
				this.OnWTSSessionChange((MainWindow.Win32API.WTSMessage)wParam.ToInt32());
			}
			else if (msg == WM_DEVICECHANGE)
			{
				if (wParam.ToInt32() == DBT_DEVNODES_CHANGED)
				{
					SettingModel.CheckTalnobexTouchFrame();
					var vm = this.DataContext as MainWindowViewModel;
					vm.RaisePropertyChanged(() => vm.IsLFBConnected);
					vm.RaisePropertyChanged(() => vm.IsProjectorConnected);
					vm.RaisePropertyChanged(() => vm.IsGestureEnabled);
					vm.RaisePropertyChanged(() => vm.CanUseGesture);
					vm.IsPointerChangeDisabled = vm.IsLFBConnected || vm.IsProjectorConnected;

					if (Environment.OSVersion.IsWindows7() && !vm.IgnorePenTouch)
					{
						if (vm.IsProjectorConnected)
						{
							vm.ShowProjectorConnectionAlert(this);
						}
					}
					this.RegionSelectCanvas.Cancel();
				}
			}
			else
			{
				return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
			}
			return IntPtr.Zero;
		} // WndProc()

		protected override void OnDisplayChange(SD.Size newSize, int bpp)
		{
			Thread th = new Thread(new ThreadStart(delegate()
			{
				Thread.Sleep(1000);
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					try
					{
						var prim = WpfApplicationFramework.View.Utility.DisplayUtil.GetPrimaryDisplay();
						ApplicationModel.TargetDisplayDeviceName = prim.DeviceName;
						newSize = ApplicationModel.TargetDisplay.Bounds.Size;

						MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
						if (newSize != _curScreenSize)
						{
							SD.Size oldSize = _curScreenSize;
							SD.Size min = ApplicationModel.MinimumDisplayResolution;
							if (newSize.Width < min.Width || newSize.Height < min.Height)
							{
								vm.ForceFinishingFlag = true;

								this.Dispatcher.BeginInvoke(new Action(() =>
								{
									try
									{
										vm.IgnorePenTouch = true;
										vm.IgnoreKeyboardShortCut = true;
                                        this.EnableCapturePanel(false);
                                        this.EnableRecorderPanel(false);
										this.EnableEducationToolsPanel(false);
										MainWindowViewModel.IsShowCursor = true;
										vm.Messenger.RaiseInformationMessage(Message.Error.ResolutionChangedAppExit_023, null, System.Windows.MessageBoxImage.Error);
										vm.AppErrExitCommand.Execute(null);
									}
									finally
									{
										this.EnableCapturePanel(true);
										this.EnableRecorderPanel(true);
										this.EnableEducationToolsPanel(true);
										vm.IgnorePenTouch = false;
										vm.IgnoreKeyboardShortCut = false;
										vm.ForceFinishingFlag = false;
                                    }
								}));
								return;
							}
							else
							{
								this.ChangeWindowSize(oldSize, newSize);
								if (this.RecorderDialog != null)
								{
									ScreenRecorderDialogViewModel recordVm = this.RecorderDialog.DataContext as ScreenRecorderDialogViewModel;
									if (recordVm.IsMinimized)
									{
										this.RecorderDialog.SetVisibility(Visibility.Visible);
										this.RecorderDialog.SetVisibility(Visibility.Hidden);
									}

								}
								this.LayoutPageTransitionIndicator();
								_curScreenSize = newSize;
							}
						}

						var target = ApplicationModel.TargetDisplay;
						if (target.Orientation != _curScreenOrientation)
						{
							if (Monitor != null)
							{
								ScreenInfo si = Monitor.GetScreenInfo();
								si.Orientation = target.Orientation;
								Monitor.SetScreenInfo(si);
							}

							_curScreenOrientation = target.Orientation;
						}

						this.DrawingForm.ManipulationController.UpdateTranslationFactor(newSize.Width);
						this.DrawingForm.UpdatePalmEraserSizeFactor(newSize);
					}
					catch (Exception exc)
					{
#if DEBUG
						System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
					}
					finally
					{
					}
				}));
			}));

			th.Start();
		} // OnDisplayChange()

		private void OnWTSSessionChange(Win32API.WTSMessage wtsMsg)
		{
			int activeSessionId = Win32API.WTSGetActiveConsoleSessionId();
			MainWindowViewModel vm = this.DataContext as MainWindowViewModel;

			if (wtsMsg == Win32API.WTSMessage.WTS_CONSOLE_CONNECT
			 && activeSessionId == _initialSessionId)
			{
				_resizeTimer.Interval = TimeSpan.FromMilliseconds(1000);
				_resizeTimer.Start();

				if (_prevShowCursor != null)
				{
					if (!_prevShowCursor.Value)
					{
						SWF.Cursor.Hide();
					}
					_prevShowCursor = null;
				}
			}
			else if (wtsMsg == Win32API.WTSMessage.WTS_CONSOLE_DISCONNECT)
			{
				if (vm.CurrentBoardType == DrawingBoardType.PowerPoint)
				{
					PowerPointDrawingBoardViewModel pptBoard = vm.CurrentBoard as PowerPointDrawingBoardViewModel;
					pptBoard.SuspenSlideShow();
				}
				this.Topmost = false;
				vm.SetForeground();
				vm.SetWindowMinimized();
				this.Visibility = Visibility.Hidden;
				_prevShowCursor = MainWindowViewModel.IsShowCursor;
			}
		} // OnWTSSessionChange()

		private void OnDisableTabletElapsed(object sender, ElapsedEventArgs e)
		{
			if (sender is System.Timers.Timer)
			{
				((System.Timers.Timer)sender).Stop();
			}
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				this.DisableWPFTabletSupport();
			}));
		}

		public bool WaitForAnimateCompleteEvent(int timeout = 0)
		{
			var events = new[] {
				_menuL.AnimateCompleteEvent,
				_menuR.AnimateCompleteEvent,
				_menuDesktop.AnimateCompleteEvent,
				_menuTabL.AnimateCompleteEvent,
				_menuTabR.AnimateCompleteEvent,
				_menuTabDesktop.AnimateCompleteEvent,
				PageThumbPanel.AnimateCompleteEvent};
			foreach (ManualResetEvent ev in events)
			{
				if (ev.WaitOne(timeout) == false)
				{
					// タイムアウト
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// ペンタッチ監視を開始する。
		/// </summary>
		private void StartPenTouchMonitoring()
		{
			IPenTouchMonitor monitor = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
			monitor.TouchDown += new PenTouchEventHandler(PenTouchMonitor_TouchDown);
			monitor.TouchUp += new PenTouchEventHandler(PenTouchMonitor_TouchUp);
			monitor.TouchMove += new PenTouchEventHandler(PenTouchMonitor_TouchMove);
			monitor.MouseWheel += new WhiteBoard.Model.Service.Input.MouseWheelEventHandler(PenTouchMonitor_MouseWheel);
			monitor.Manipulate += new ManipulateEventHandler(PenTouchMonitor_Manipulate);
			monitor.Gesture += new GestureEventHandler(PenTouchMonitor_Gesture);

			var display = ApplicationModel.TargetDisplay;
			monitor.SetScreenInfo(new ScreenInfo
			{
				Bounds = display.Bounds,
				Orientation = display.Orientation
			});

			var vm = this.DataContext as MainWindowViewModel;
			if (vm != null)
			{
				vm.SetConvertPressureTable();
			}

			PenTouchMonitorFlags flags = monitor.GetFlags();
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
			if (WhiteBoard.Properties.Settings.Default.EnableUnknownDeviceMouseInput)
			{
				flags |= PenTouchMonitorFlags.EnableUnknownDeviceMouseInput;
			}
			else
			{
				flags &= ~PenTouchMonitorFlags.EnableUnknownDeviceMouseInput;
			}
			monitor.SetFlags(flags);

			_penTouchMonitorEventRefCount = 0;
			monitor.StartMonitoring();
			Monitor = monitor;
		} // StartPenTouchMonitoring()

		/// <summary>
		/// ペンタッチ監視を停止する。
		/// </summary>
		private void StopPenTouchMonitoring()
		{
			if (Monitor != null)
			{
				Monitor.TouchDown -= new PenTouchEventHandler(PenTouchMonitor_TouchDown);
				Monitor.TouchUp -= new PenTouchEventHandler(PenTouchMonitor_TouchUp);
				Monitor.TouchMove -= new PenTouchEventHandler(PenTouchMonitor_TouchMove);
				Monitor.MouseWheel -= new WhiteBoard.Model.Service.Input.MouseWheelEventHandler(PenTouchMonitor_MouseWheel);
				Monitor.Manipulate -= new ManipulateEventHandler(PenTouchMonitor_Manipulate);
				Monitor.Gesture -= new GestureEventHandler(PenTouchMonitor_Gesture);

				// 処理中のイベントが完了するまで待つ
				while (Interlocked.CompareExchange(ref _penTouchMonitorEventRefCount, 0, 0) != 0)
				{
					WpfApplicationFramework.Helper.DispatcherHelper.DoEvents();
				}
				((IDisposable)Monitor).Dispose();
				Monitor = null;
			}
		} // StopPenTouchMonitoring()

		/// <summary>
		/// ペン種別に応じて描画ツールまたは色を切り替える。
		/// </summary>
		/// <param name="penInfo"></param>
		/// <param name="newPenType"></param>
		/// <returns>true:切り替えた</returns>
		private bool SetPenType(PenInfo penInfo, PenType? newPenType)
		{
			var vm = this.DataContext as MainWindowViewModel;
			if (penInfo.IsDrawing || !penInfo.CanUsePenSetting)
			{
				return false;
			}
			if (vm.PenButton3Extension != PenButtonExtensionType.ColorSetting)
			{
				return false;
			}
			if (newPenType == null
			 || newPenType.Value == penInfo.PenType
			 || newPenType.Value == PenType.Normal)
			{
				return false;
			}

			if (newPenType.Value == PenType.Eraser)
			{
				vm.DrawingToolChangeCommand.Execute(new CommandParameterCollection
				{
					penInfo.Id,
					DrawingMenuPosition.None,
					DrawingTool.Eraser
				});
			}
			else if (newPenType.Value == PenType.Black)
			{
				vm.ColorChangeCommand.Execute(new CommandParameterCollection
				{
					penInfo.Id,
					DrawingMenuPosition.None,
					Colors.Black,
					true
				});
			}
			else if (newPenType.Value == PenType.Red)
			{
				vm.ColorChangeCommand.Execute(new CommandParameterCollection
				{
					penInfo.Id,
					DrawingMenuPosition.None,
					vm.IsCudEnabled ? Color.FromArgb(255, 255, 80, 0) : Colors.Red,
					true
				});
			}
			else if (newPenType.Value == PenType.Blue)
			{
				vm.ColorChangeCommand.Execute(new CommandParameterCollection
				{
					penInfo.Id,
					DrawingMenuPosition.None,
					Colors.Blue,
					true
				});
			}
			else if (newPenType.Value == PenType.Yellow)
			{
				vm.ColorChangeCommand.Execute(new CommandParameterCollection
				{
					penInfo.Id,
					DrawingMenuPosition.None,
					vm.IsCudEnabled ? Color.FromArgb(255, 255, 235, 0) : Colors.Yellow,
					true
				});
			}
			penInfo.PenType = newPenType.Value;
			return true;
		} // SetPenType()

		/// <summary>
		/// マルチタッチタッチダウン時の挙動
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTouchDown(object sender, PenTouchEventArgs e)
		{
			if (this.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
			{
				if (((IPenTouchEventListener)this.RegionSelectCanvas).TouchDown(this, e))
				{
					return;
				}
			}

			MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
			if (vm.IgnorePenTouch)
			{
				if (_editTextObj != null)
				{
					var hWnd = PInvokeUtil.GetForegroundWindow();
					IntPtr textZone = (new Win32Window(_textBox)).Handle;
					IntPtr dialog = (new Win32Window(_textPropDlg)).Handle;
					if (Environment.OSVersion.IsWindows10orLater())
					{
						if (e.PenID.IsMouse == false)
						{
							vm.SetForeground();
							this.Activate();
						}
					}
					else
					{
						if (hWnd != textZone && hWnd != dialog)
						{
							vm.SetForeground();
							this.Activate();
						}
					}
				}
				return;
			}

			bool updateToolInfo = false;
			PenInfo penInfo = vm.Pens.GetPen(e, out updateToolInfo);
			penInfo.IsRemote = e.IsRemotePen == true;
			if (updateToolInfo)
			{
				vm.ActiveDrawingTool = new DrawingToolInfo(penInfo);
			}

			vm.IsShowPageNumber = false;

			bool bHit = IsCurrentProcessHit(e.Location.ToWindowsPoint());
			if (!bHit
			 || (_magnifierDlg != null && _magnifierDlg.InRange2(e.Location.ToWindowsPoint())))
			{
				// 他のドキュメント上の場合
				_menuL.CloseSubMenu();
				_menuR.CloseSubMenu();
				_menuDesktop.CloseSubMenu();
				if (vm.CurrentBoardType != DrawingBoardType.Desktop)
				{
					_nextClickForeground = true;
					return;
				}
				else
				{
					// デスクトップ表示中は全てのスイッチのダウンのみ許容
					if (e.Switch2 == false
					 && e.Switch3 == false
						&& e.Switch4 == false
					 && e.Switch5 == false)
					{
						return;
					}
				}
			}

			if (_nextClickForeground)
			{
				this.SetForegroundNessesity();
				_nextClickForeground = false;
			}

			penInfo.CanUsePenSetting = (e.PenType != null);
			penInfo.CanUsePenPressure = (e.PenGeneration == PenGeneration.PB2 && e.IsRemotePen == false);

			var winPos = e.Location.ToWindowsPoint();
			if (_magnifierDlg != null && _magnifierDlg.InRange(winPos))
			{
				if (_magnifierDlg.IsEnabled || _menuL.SubMenuPanel != null || _menuR.SubMenuPanel != null)
				{
					if (!this.InRangeSubMenu(winPos))
					{
						((IPenTouchEventListener)_magnifierDlg).TouchDown(this, e);
						return;
					}
				}
			}
			if (_scrShadeDlg != null && _scrShadeDlg.IsEnabled && _scrShadeDlg.InRange(winPos))
			{
				if (((IPenTouchEventListener)_scrShadeDlg).TouchDown(this, e))
				{
					return;
				}
			}
			if (_spotLightDlg != null && _spotLightDlg.InRange(winPos))
			{
				if (((IPenTouchEventListener)_spotLightDlg).TouchDown(this, e))
				{
					return;
				}
			}
			if (_captureDlg != null && _captureDlg.InRange(winPos))
			{
				if (_captureDlg.IsEnabled || _menuL.SubMenuPanel != null || _menuR.SubMenuPanel != null)
				{
					if (_captureDlg.IsActive == false)
					{
						if (_recorderDlg != null && _recorderDlg.IsActive && _recorderDlg.IsEnabled && _recorderDlg.InRange(winPos))
						{
							if (!this.InRangeSubMenu(winPos))
							{
								if (_recorderDlg.IsVisible)
								{
									((IPenTouchEventListener)_recorderDlg).TouchDown(this, e);
								}
								return;
							}
						}
						else if (_educationDlg != null && _educationDlg.IsActive && _educationDlg.IsEnabled && _educationDlg.InRange(winPos))
						{
							if (!this.InRangeSubMenu(winPos))
							{
								if (_educationDlg.IsVisible)
								{
									((IPenTouchEventListener)_educationDlg).TouchDown(this, e);
								}
								return;
							}
						}
						else if (_magnifierDlg != null && _magnifierDlg.IsActive && _magnifierDlg.IsEnabled && _magnifierDlg.InRange(winPos) && !this.InRangeSubMenu(winPos))
						{
							if (_magnifierDlg.IsVisible)
							{
								((IPenTouchEventListener)_magnifierDlg).TouchDown(this, e);
							}
							return;
						}
					}
					if (!this.InRangeSubMenu(winPos))
					{
						if (_captureDlg.IsVisible)
						{
							((IPenTouchEventListener)_captureDlg).TouchDown(this, e);
						}
						return;
					}
				}
				else
				{
					return;
				}
			}
			if (_recorderDlg != null && _recorderDlg.InRange(winPos))
			{
				if (_recorderDlg.IsEnabled || _menuL.SubMenuPanel != null || _menuR.SubMenuPanel != null)
				{
					if (_recorderDlg.IsActive == false)
					{
						if (_educationDlg != null && _educationDlg.IsActive && _educationDlg.IsEnabled && _educationDlg.InRange(winPos) && !this.InRangeSubMenu(winPos))
						{
							if (_educationDlg.IsVisible)
							{
								((IPenTouchEventListener)_educationDlg).TouchDown(this, e);
							}
							return;
						}
						if (_magnifierDlg != null && _magnifierDlg.IsActive && _magnifierDlg.IsEnabled && _magnifierDlg.InRange(winPos) && !this.InRangeSubMenu(winPos))
						{
							if (_magnifierDlg.IsVisible)
							{
								((IPenTouchEventListener)_magnifierDlg).TouchDown(this, e);
							}
							return;
						}
					}
					if (!this.InRangeSubMenu(winPos))
					{
						if (_recorderDlg.IsVisible)
						{
							((IPenTouchEventListener)_recorderDlg).TouchDown(this, e);
						}
						return;
					}
				}
				else
				{
					return;
				}
			}
			if (_educationDlg != null && _educationDlg.InRange(winPos))
			{
				if (_educationDlg.IsEnabled || _menuL.SubMenuPanel != null || _menuR.SubMenuPanel != null)
				{
					if (_magnifierDlg != null && _magnifierDlg.IsActive && _magnifierDlg.IsEnabled && _magnifierDlg.InRange(winPos) && !this.InRangeSubMenu(winPos))
					{
						if (_magnifierDlg.IsVisible)
						{
							((IPenTouchEventListener)_magnifierDlg).TouchDown(this, e);
						}
						return;
					}
					if (!this.InRangeSubMenu(winPos))
					{
						if (_educationDlg.IsVisible)
						{
							((IPenTouchEventListener)_educationDlg).TouchDown(this, e);
						}
						return;
					}
				}
				else
				{
					return;
				}
			}

			if (this.BackgroundSwitcherPanel.IsVisible && this.BackgroundSwitcherPanel.InRange(winPos))
			{
				if (!this.InRangeSubMenu(winPos))
				{
					BackgroundMenuPanel hitPanel = HitTest<BackgroundMenuPanel>(this, e.GetPosition(this));
					if (hitPanel != null)
					{
						_menuL.CloseSubMenu();
						_menuR.CloseSubMenu();
						if (((IPenTouchEventListener)this.BackgroundSwitcherPanel).TouchDown(this, e))
						{
							this.SetMenuZOrder();
							return;
						}
					}
				}
			}

			if (this.PageThumbPanel.IsVisible && this.PageThumbPanel.InRange(winPos))
			{
				bool thumbnailFront = false;
				if ((_menuL.IsVisible && _menuL.InRange(winPos))
				 || (_menuR.IsVisible && _menuR.InRange(winPos)))
				{
					if (Canvas.GetZIndex(this.PageThumbPanel) > Canvas.GetZIndex(this._menuL))
					{
						thumbnailFront = true;
					}
				}
				else
				{
					_menuL.CloseSubMenu();
					_menuR.CloseSubMenu();
					this.SetPageThumbnailPanelZOrder();
					thumbnailFront = true;
				}
				if (((IPenTouchEventListener)this.PageThumbPanel).TouchDown(this, e))
				{
					return;
				}
				if (thumbnailFront && e.TipSwitch)
				{
					return;
				}
			}

			// ToolbarAutoHideControl
			if (_menuTabAutoHideCtrl != null)
			{
				if (penInfo.IsDrawing == false && penInfo.IsSelecting == false)
				{
					if (e.Location.X != 0 || e.Location.Y != 0)
					{
						// センサー信号が不正な場合以外
						_menuTabAutoHideCtrl.SetEvent(e);
					}
				}
			}

			if (!CheckTouchManager.Instance.IsIgnoreTouch(e))
			{
				if (e.Switch != 0 && this.DoSwitchDown(e))
				{
					return;
				}

				// 他のタッチが描画または選択中かどうか
				bool otherTouchActive = false;
				if (penInfo.Id.IsTouch)
				{
					foreach (PenInfo pen in vm.Pens)
					{
						if (pen.Id.IsTouch && pen.Id != penInfo.Id)
						{
							if (pen.IsDrawing || pen.IsSelecting)
							{
								otherTouchActive = true;
								break;
							}
						}
					}
				}

				if (vm.CurrentBoardType != DrawingBoardType.Desktop)
				{
					if (_menuL.Visibility == Visibility.Visible)
					{
						if (otherTouchActive && _menuL.InRange(e.GetPosition(this)))
						{
							return;
						}
						if (((IPenTouchEventListener)this._menuL).TouchDown(this, e))
						{
							_menuR.CloseSubMenu(e.PenID);
							this.SetForegroundNessesity();
							this.SetMenuZOrder();
							return;
						}
					}
					if (_menuTabL.Visibility == Visibility.Visible)
					{
						if (otherTouchActive && _menuTabL.InRange(e.GetPosition(this)))
						{
							return;
						}
						if (((IPenTouchEventListener)this._menuTabL).TouchDown(this, e))
						{
							this.SetForegroundNessesity();
							return;
						}
					}
					if (_menuR.Visibility == Visibility.Visible)
					{
						if (otherTouchActive && _menuR.InRange(e.GetPosition(this)))
						{
							return;
						}
						if (((IPenTouchEventListener)this._menuR).TouchDown(this, e))
						{
							this.SetForegroundNessesity();
							this.SetMenuZOrder();
							return;
						}
					}
					if (_menuTabR.Visibility == Visibility.Visible)
					{
						if (otherTouchActive && _menuTabR.InRange(e.GetPosition(this)))
						{
							return;
						}
						if (((IPenTouchEventListener)this._menuTabR).TouchDown(this, e))
						{
							this.SetForegroundNessesity();
							return;
						}
					}
				}
				else
				{
					if (_menuDesktop.Visibility == Visibility.Visible)
					{
						if (otherTouchActive && _menuDesktop.InRange(e.GetPosition(this)))
						{
							return;
						}
						if (((IPenTouchEventListener)this._menuDesktop).TouchDown(sender, e))
						{
							return;
						}
					}
					if (_menuTabDesktop.Visibility == Visibility.Visible)
					{
						if (otherTouchActive && _menuTabDesktop.InRange(e.GetPosition(this)))
						{
							return;
						}
						if (((IPenTouchEventListener)this._menuTabDesktop).TouchDown(sender, e))
						{
							return;
						}
					}
				}
			}
			else
			{
				if (_menuL.Visibility == Visibility.Visible && _menuL.InRange(winPos))
				{
					return;
				}
				if (_menuTabL.Visibility == Visibility.Visible && _menuTabL.InRange(winPos))
				{
					return;
				}
				if (_menuR.Visibility == Visibility.Visible && _menuR.InRange(winPos))
				{
					return;
				}
				if (_menuTabR.Visibility == Visibility.Visible && _menuTabR.InRange(winPos))
				{
					return;
				}
			}

			if (e.TipSwitch == true
			 && e.Switch1 == false
			 && e.Switch2 == false
			 && e.Switch3 == false)
			{
				SetPenType(penInfo, e.PenType);
			}
			else if (e.TipSwitch == false
			      && e.Switch3 == true)
			{
				if (e.IsRemotePen != true)
				{
					if (SettingModel.UserProperties.Pen.IsPenColorSettingEnabled)
					{
						PenButtonExtensionType type = vm.PenButton3Extension;
						vm.PenButton3Extension = PenButtonExtensionType.ColorSetting;
						SetPenType(penInfo, e.PenType);
						vm.PenButton3Extension = type;
					}
				}
			}

			if (this.DrawingForm != null)
			{
				if (((IPenTouchEventListener)this.DrawingForm).TouchDown(this, e)
				 && vm.CurrentBoardType != DrawingBoardType.Desktop)
				{
					this.SetForegroundNessesity();
				}
			}
		} // OnTouchDown()

		/// <summary>
		/// マルチタッチタッチアップ時の挙動
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTouchUp(object sender, PenTouchEventArgs e)
		{
			if (this.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
			{
				if (((IPenTouchEventListener)this.RegionSelectCanvas).TouchUp(this, e))
				{
					return;
				}
			}

			MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
			if (vm.IgnorePenTouch)
			{
				return;
			}

			PenInfo penInfo = vm.Pens.GetPen(e);
			penInfo.IsRemote = e.IsRemotePen == true;
			penInfo.CanUsePenSetting = (e.PenType != null);
			penInfo.CanUsePenPressure = (e.PenGeneration == PenGeneration.PB2 && e.IsRemotePen == false);

			vm.DialogDisplayPosition = new Point(e.Location.X, e.Location.Y);
			if (this.PageThumbPanel.IsVisible)
			{
				if (((IPenTouchEventListener)this.PageThumbPanel).TouchUp(this, e))
				{
					return;
				}
			}
			var winPos = e.Location.ToWindowsPoint();
			if (_magnifierDlg != null && _magnifierDlg.InRange(winPos))
			{
				if (((IPenTouchEventListener)_magnifierDlg).TouchUp(this, e))
				{
					return;
				}
			}
			if (_scrShadeDlg != null && _scrShadeDlg.IsEnabled)
			{
				if (((IPenTouchEventListener)_scrShadeDlg).TouchUp(this, e))
				{
					return;
				}
			}
			if (_spotLightDlg != null && _spotLightDlg.IsEnabled)
			{
				if (((IPenTouchEventListener)_spotLightDlg).TouchUp(this, e))
				{
					return;
				}
			}
			if (_captureDlg != null && _captureDlg.IsEnabled)
			{
				if (((IPenTouchEventListener)_captureDlg).TouchUp(this, e))
				{
					return;
				}
			}
			if (_recorderDlg != null && _recorderDlg.IsEnabled)
			{
				if (((IPenTouchEventListener)_recorderDlg).TouchUp(this, e))
				{
					return;
				}
			}
			if (_educationDlg != null && _educationDlg.IsEnabled)
			{
				if (((IPenTouchEventListener)_educationDlg).TouchUp(this, e))
				{
					return;
				}
			}
			if (this.BackgroundSwitcherPanel.IsVisible && this.BackgroundSwitcherPanel.IsEnabled)
			{
				if (((IPenTouchEventListener)this.BackgroundSwitcherPanel).TouchUp(this, e))
				{
					return;
				}
			}
			// ToolbarAutoHideControl
			if (_menuTabAutoHideCtrl != null)
			{
				if (penInfo.IsDrawing == false && penInfo.IsSelecting == false)
				{
					if (e.Location != new System.Drawing.Point(0, 0))
					{
						// センサー信号が不正な場合以外
						_menuTabAutoHideCtrl.SetEvent(e);
					}
				}
			}

			if (!CheckTouchManager.Instance.IsIgnoreTouch(e))
			{
				if (vm.CurrentBoardType != DrawingBoardType.Desktop)
				{
					if (_menuL.Visibility == Visibility.Visible)
					{
						if (((IPenTouchEventListener)this._menuL).TouchUp(this, e))
						{
							this.ClearMouseOver();
							return;
						}
					}
					if (_menuTabL.Visibility == Visibility.Visible)
					{
						if (((IPenTouchEventListener)this._menuTabL).TouchUp(this, e))
						{
							this.ClearMouseOver();
							return;
						}
					}
					if (_menuR.Visibility == Visibility.Visible)
					{
						if (((IPenTouchEventListener)this._menuR).TouchUp(this, e))
						{
							this.ClearMouseOver();
							return;
						}
					}
					if (_menuTabR.Visibility == Visibility.Visible)
					{
						if (((IPenTouchEventListener)this._menuTabR).TouchUp(this, e))
						{
							this.ClearMouseOver();
							return;
						}
					}
				}
				else
				{
					if (_menuDesktop.Visibility == Visibility.Visible)
					{
						if (((IPenTouchEventListener)this._menuDesktop).TouchUp(sender, e))
						{
							this.ClearMouseOver();
							return;
						}
					}
					if (_menuTabDesktop.Visibility == Visibility.Visible)
					{
						if (((IPenTouchEventListener)this._menuTabDesktop).TouchUp(sender, e))
						{
							this.ClearMouseOver();
							return;
						}
					}
				}
			}

			if (this.DrawingForm != null)
			{
				((IPenTouchEventListener)this.DrawingForm).TouchUp(this, e);
			}
		} // OnTouchUp()

		/// <summary>
		/// マルチタッチ移動時の挙動
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTouchMove(object sender, PenTouchEventArgs e)
		{
			MainWindowViewModel vm = this.DataContext as MainWindowViewModel;

			if (e.Timestamp + 100 < PInvokeUtil.GetTickCount())
			{
				// Ignore the input event that was occured by application loading...
				return;
			}

			bool updateToolInfo = false;
			PenInfo penInfo = vm.Pens.GetPen(e, out updateToolInfo);
			penInfo.IsRemote = e.IsRemotePen == true;
			if (updateToolInfo)
			{
				vm.ActiveDrawingTool = new DrawingToolInfo(penInfo);
			}

			if (_remoteCursorForm != null)
			{
				((IPenTouchEventListener)_remoteCursorForm).TouchMove(this, e);
			}
			if (this.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
			{
				if (((IPenTouchEventListener)this.RegionSelectCanvas).TouchMove(this, e))
				{
					return;
				}
			}

			if (vm.IgnorePenTouch)
			{
				// 通知モード操作から他操作への移行中は以降何もしない
				return;
			}

			penInfo.CanUsePenSetting = (e.PenType != null);
			penInfo.CanUsePenPressure = (e.PenGeneration == PenGeneration.PB2 && e.IsRemotePen == false);

			if (this.PageThumbPanel.IsVisible)
			{
				if (!penInfo.IsDrawing && !penInfo.IsSelecting)
				{
					if (((IPenTouchEventListener)this.PageThumbPanel).TouchMove(this, e))
					{
						return;
					}
				}
			}

			if (!penInfo.IsDrawing && !penInfo.IsSelecting)
			{
				var winPos = e.Location.ToWindowsPoint();
				if (_magnifierDlg != null && _magnifierDlg.IsEnabled && _magnifierDlg.InRange(winPos))
				{
					bool dragging = false;

					if (_scrShadeDlg != null && _scrShadeDlg.IsEnabled && _scrShadeDlg.IsDragging
					 || _spotLightDlg != null && _spotLightDlg.IsEnabled && _spotLightDlg.IsDragging)
					{
						dragging = true;
					}

					if ((!this.InRangeSubMenu(winPos))
					 && (!dragging))
					{
						if (_magnifierDlg.IsVisible)
						{
							((IPenTouchEventListener)_magnifierDlg).TouchMove(this, e);
						}
						return;
					}
				}
				if (_scrShadeDlg != null && _scrShadeDlg.IsEnabled)
				{
					if (_scrShadeDlg.InRange(winPos) || _scrShadeDlg.IsDragging)
					{
						if (((IPenTouchEventListener)_scrShadeDlg).TouchMove(this, e))
						{
							return;
						}
					}
				}
				if (_spotLightDlg != null && _spotLightDlg.IsEnabled)
				{
					if (_spotLightDlg.InRange(winPos) || _spotLightDlg.IsDragging)
					{
						if (((IPenTouchEventListener)_spotLightDlg).TouchMove(this, e))
						{
							return;
						}
					}
				}
				if (_captureDlg != null && _captureDlg.IsEnabled)
				{
					if (_captureDlg.InRange(winPos))
					{
						if (_captureDlg.IsActive == false)
						{
							if (_recorderDlg != null && _recorderDlg.IsActive && _recorderDlg.IsEnabled && _recorderDlg.InRange(winPos))
							{
								if (!this.InRangeSubMenu(winPos))
								{
									if (_recorderDlg.IsVisible)
									{
										((IPenTouchEventListener)_recorderDlg).TouchMove(this, e);
									}
									return;
								}
							}
							else if (_educationDlg != null && _educationDlg.IsActive && _educationDlg.IsEnabled && _educationDlg.InRange(winPos))
							{
								if (!this.InRangeSubMenu(winPos))
								{
									if (_educationDlg.IsVisible)
									{
										((IPenTouchEventListener)_educationDlg).TouchMove(this, e);
									}
									return;
								}
							}
							else if (_magnifierDlg != null && _magnifierDlg.IsActive && _magnifierDlg.IsEnabled && _magnifierDlg.InRange(winPos))
							{
								if (!this.InRangeSubMenu(winPos))
								{
									if (_magnifierDlg.IsVisible)
									{
										((IPenTouchEventListener)_magnifierDlg).TouchMove(this, e);
									}
									return;
								}
							}
						}
						if (!this.InRangeSubMenu(winPos))
						{
							if (_captureDlg.IsVisible)
							{
								((IPenTouchEventListener)_captureDlg).TouchMove(this, e);
							}
							return;
						}
					}
				}
				if (_recorderDlg != null && _recorderDlg.IsEnabled)
				{
					if (_recorderDlg.InRange(winPos))
					{
						if (_recorderDlg.IsActive == false)
						{
							if (_educationDlg != null && _educationDlg.IsActive && _educationDlg.IsEnabled && _educationDlg.InRange(winPos))
							{
								if (!this.InRangeSubMenu(winPos))
								{
									if (_educationDlg.IsVisible)
									{
										((IPenTouchEventListener)_educationDlg).TouchMove(this, e);
									}
									return;
								}
							}
							else if (_magnifierDlg != null && _magnifierDlg.IsActive && _magnifierDlg.IsEnabled && _magnifierDlg.InRange(winPos))
							{
								if (!this.InRangeSubMenu(winPos))
								{
									if (_magnifierDlg.IsVisible)
									{
										((IPenTouchEventListener)_magnifierDlg).TouchMove(this, e);
									}
									return;
								}
							}
						}
						if (!this.InRangeSubMenu(winPos))
						{
							if (_recorderDlg.IsVisible)
							{
								((IPenTouchEventListener)_recorderDlg).TouchMove(this, e);
							}
							return;
						}
					}
				}
				if (_educationDlg != null && _educationDlg.IsEnabled)
				{
					if (_educationDlg.InRange(winPos))
					{
						if (_magnifierDlg != null && _magnifierDlg.IsActive && _magnifierDlg.IsEnabled && _magnifierDlg.InRange(winPos))
						{
							if (!this.InRangeSubMenu(winPos))
							{
								if (_magnifierDlg.IsVisible)
								{
									((IPenTouchEventListener)_magnifierDlg).TouchMove(this, e);
								}
								return;
							}
						}
						if (!this.InRangeSubMenu(winPos))
						{
							if (_educationDlg.IsVisible)
							{
								((IPenTouchEventListener)_educationDlg).TouchMove(this, e);
							}
							return;
						}
					}
				}
			}

			if (this.BackgroundSwitcherPanel.IsVisible && !penInfo.IsDrawing && !penInfo.IsSelecting)
			{
				if (((IPenTouchEventListener)this.BackgroundSwitcherPanel).TouchMove(this, e))
				{
					return;
				}
			}
			if (_menuTabAutoHideCtrl != null)
			{
				if (penInfo.IsDrawing == false && penInfo.IsSelecting == false)
				{
					_menuTabAutoHideCtrl.SetEvent(e);
				}
			}

			if (vm.CurrentBoardType != DrawingBoardType.Desktop)
			{
				if (_menuL.Visibility == Visibility.Visible)
				{
					if (((IPenTouchEventListener)this._menuL).TouchMove(this, e))
					{
						return;
					}
				}
				if (_menuTabL.Visibility == Visibility.Visible)
				{
					if (((IPenTouchEventListener)this._menuTabL).TouchMove(this, e))
					{
						return;
					}
				}
				if (_menuR.Visibility == Visibility.Visible)
				{
					if (((IPenTouchEventListener)this._menuR).TouchMove(this, e))
					{
						return;
					}
				}
				if (_menuTabR.Visibility == Visibility.Visible)
				{
					if (((IPenTouchEventListener)this._menuTabR).TouchMove(this, e))
					{
						return;
					}
				}
			}
			else
			{
				if (_menuDesktop.Visibility == Visibility.Visible)
				{
					if (((IPenTouchEventListener)this._menuDesktop).TouchMove(sender, e))
					{
						return;
					}
				}
				if (_menuTabDesktop.Visibility == Visibility.Visible)
				{
					if (((IPenTouchEventListener)this._menuTabDesktop).TouchMove(sender, e))
					{
						return;
					}
				}
			}

			if (e.TipSwitch == false)
			{
				PenButtonExtensionType type = vm.PenButton3Extension;
				if (SettingModel.UserProperties.Pen.IsPenColorSettingEnabled)
				{
					if (e.IsRemotePen != true)
					{
						// 書き込みペン
						if (e.PenGeneration == null || e.PenGeneration.Value == PenGeneration.PB1)
						{
							vm.PenButton3Extension = PenButtonExtensionType.ColorSetting;
						}
					}
				}
				SetPenType(penInfo, e.PenType);
				vm.PenButton3Extension = type;
			}

			if (this.DrawingForm != null)
			{
				((IPenTouchEventListener)this.DrawingForm).TouchMove(this, e);
			}
		} // OnTouchMove()

		/// <summary>
		/// マウスホイール移動時の挙動
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnMouseWheel(object sender, WhiteBoard.Model.Service.Input.MouseWheelEventArgs e)
		{
			MainWindowViewModel vm = this.DataContext as MainWindowViewModel;

			if (vm.CurrentBoardType == DrawingBoardType.Desktop)
			{
				return;
			}

			if (this.RegionSelectCanvas.SelectionMode != DesktopSelectionMode.None)
			{
				return;
			}

			if (_editTextObj != null)
			{
				// テキスト編集ダイアログ操作中は何もしない
				return;
			}

			if (!base.IsActive && System.Windows.Forms.Form.ActiveForm != this.DrawingForm)
			{
				return;
			}

			if (e.SourceDevice != HidDeviceID.PBPenAdapter2)
			{
				return;
			}

			if (e.Delta > 0)
			{
				vm.PageBackCommand.Execute(new CommandParameterCollection
				{
					PenID.Empty,
					DrawingMenuPosition.None
				});
			}
			else
			{
				vm.PageNextCommand.Execute(new CommandParameterCollection
				{
					PenID.Empty,
					DrawingMenuPosition.None,
					false
				});
			}
		} // OnMouseWheel()

		private void DisableWPFTabletSupport()
		{
			try
			{
				TabletDeviceCollection tablets = Tablet.TabletDevices;
				if (tablets.Count > 0)
				{
					Type inputManager = typeof(InputManager);
					var stylusLogic = inputManager.InvokeMember("StylusLogic",
						BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
						null, InputManager.Current, null);

					if (stylusLogic != null)
					{
						var type = stylusLogic.GetType();

						while (tablets.Count > 0)
							type.InvokeMember("OnTabletRemoved",
								  BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
								  null, stylusLogic, new object[] { (uint)0 });

					}
				}
			}
			catch(Exception exc)
			{
#if DEBUG
				System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
			}
			finally
			{
			}
		}

		public void CancelMenuTouchDown()
		{
			this._menuL.CancelTouchDown();
			this._menuR.CancelTouchDown();
			this._menuTabL.CancelTouchDown();
			this._menuTabR.CancelTouchDown();
		}

		/// <summary>
		/// 次のクリックでフォアグラウンド化するように設定する。
		/// </summary>
		public void SetNextTouchForeground()
		{
			this._nextClickForeground = true;
		} // SetNextTouchForeground()

		/// <summary>
		/// メニューのマウスオーバー表示エフェクトをクリアする。
		/// </summary>
		public void ClearMouseOver()
		{
			this._menuDesktop.ClearMouseOver();
			this._menuTabDesktop.ClearMouseOver();

			this._menuL.ClearMouseOver();
			this._menuTabL.ClearMouseOver();
			this._menuR.ClearMouseOver();
			this._menuTabR.ClearMouseOver();
		} // ClearMouseOver()

		public void CloseSubMenu()
		{
			this._menuDesktop.CloseSubMenu();
			this._menuL.CloseSubMenu();
			this._menuR.CloseSubMenu();
		} // CloseSubMenu()

		public bool IsCurrentProcessHit( Point pos )
		{
			SD.Rectangle rc = SWF.Screen.PrimaryScreen.Bounds;
			int x = (int)pos.X;
			int y = (int)pos.Y;
			if( x >= rc.Right )
			{
				x = rc.Right - 1;
			}
			if( y >= rc.Bottom )
			{
				y = rc.Bottom - 1;
			}

			bool bRet = false;
			PInvokeUtil.POINT point = new PInvokeUtil.POINT( x, y );
			IntPtr foundHWnd = PInvokeUtil.WindowFromPoint( point );
			if( foundHWnd != IntPtr.Zero )
			{
				int hitCode = 0;
				if( _remoteCursorForm  != null )
				{
					if( foundHWnd == _remoteCursorForm.Handle )
					{
						hitCode = 1;
					}
				}
				if( hitCode == 1 )
				{
					while( foundHWnd != IntPtr.Zero )
					{
						foundHWnd = PInvokeUtil.GetWindow( foundHWnd, PInvokeUtil.GetWindow_Cmd.GW_HWNDNEXT );
						if( foundHWnd != IntPtr.Zero )
						{
							if( foundHWnd != this.GetWindowHandle() )
							{
								PInvokeUtil.RECT rcWnd;
								PInvokeUtil.GetWindowRect( new HandleRef( this, foundHWnd ), out rcWnd );
								if( (rcWnd.left <= pos.X && pos.X <= rcWnd.right)
								 && (rcWnd.top <= pos.Y && pos.Y <= rcWnd.bottom) )
								{
									int processID;
									PInvokeUtil.GetWindowThreadProcessId( foundHWnd, out processID );
									Process p = Process.GetCurrentProcess();
									if( processID != p.Id )
									{
										break;
									}
									bRet = true;
									break;
								}
							}
						}
					}
				}
				else
				{
					int processID;
					PInvokeUtil.GetWindowThreadProcessId( foundHWnd, out processID );
					Process p = Process.GetCurrentProcess();
					if( processID == p.Id )
					{
						bRet = true;
					}
				}
			}

			return bRet;
		} // IsCurrentProcessHit()

		/// <summary>
		/// カーソルを最上位に構えるためのタイマコールバック。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cursorTopChkTimer_Tick( object sender, EventArgs e )
		{
			const uint SWP_NOSIZE = 0x0001;
			const uint SWP_NOMOVE = 0x0002;
			const uint SWP_NOREDRAW = 0x0008;
			const uint SWP_NOACTIVATE = 0x0010;

			_cursorTopChkTimer.Stop();
			try
			{
				Process currentProcess = Process.GetCurrentProcess();

				// Zオーダーが現在のプロセスの最初のウィンドウを探す
				bool bFound = false;
				for( IntPtr hwnd = PInvokeUtil.GetWindow( this.GetWindowHandle(), PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV );
					 hwnd != IntPtr.Zero;
					 hwnd = PInvokeUtil.GetWindow( hwnd, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV ) )
				{
					if( hwnd.ToInt64() == this.DrawingForm.Handle.ToInt64() )
					{
						this.Topmost = true;
						this.Activate();
						bFound = true;
						break;
					}
				}
				if( _remoteCursorForm  != null )
				{
					if( !IsCursorTop() || bFound )
					{
						try
						{
							PInvokeUtil.SetWindowPos( _remoteCursorForm.Handle, PInvokeUtil.HWND_TOP, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOREDRAW | SWP_NOACTIVATE );
						}
						catch( Exception )
						{
							// SetWindowPos() に失敗してもかまわない！
						}
					}
				}
				_cursorTopChkTimer.Start();
			}
			catch( Exception )
			{
				// カーソルチェックに失敗しても何もしない
			}
		} // cursorTopChkTimer_Tick()

		/// <summary>
		/// カーソルが最上位であるかを取得する。
		/// </summary>
		public bool IsCursorTop()
		{
			bool bRet = false;
			try
			{
				if( _remoteCursorForm  != null )
				{
					CursorDrawingForm cursorForm = _remoteCursorForm;
					IntPtr hWnd = PInvokeUtil.GetWindow( cursorForm.Handle, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV );
					if( hWnd == IntPtr.Zero )
					{
						bRet = true;
					}
					else
					{
						int procID;
						PInvokeUtil.GetWindowThreadProcessId( hWnd, out procID );
						Process p = Process.GetProcessById( procID );
						if( String.Compare( p.ProcessName, "TabTip", true ) == 0 )
						{
							bRet = true;
						}
						Process cp = Process.GetCurrentProcess();
						while( hWnd != IntPtr.Zero )
						{
							PInvokeUtil.GetWindowThreadProcessId( hWnd, out procID );
							if( procID == cp.Id )
							{
								bRet = false;
								break;
							}
							hWnd = PInvokeUtil.GetWindow( hWnd, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV );
						}
					}
				}
			}
			catch( Exception )
			{
				// チェックに失敗したら何もしない
			}
			return bRet;
		} // IsCursorTop()

		/// <summary>
		/// キーボードインプットの送信
		/// </summary>
		/// <param name="etype"></param>
		/// <param name="isKeyDown"></param>
		/// <returns></returns>
		private bool SendKeyboardInput(PenButtonExtensionType etype, bool isKeyDown)
		{
			bool result = true;

			PInvokeUtil.INPUT[] ki = new PInvokeUtil.INPUT[1];
			ki[0].type = PInvokeUtil.INPUT_KEYBOARD;

			switch (etype)
			{
				case PenButtonExtensionType.PageUp:
					ki[0].ki.wVk = 0x21;	// 0x21: VK_PRIOR
					break;

				case PenButtonExtensionType.PageDown:
					ki[0].ki.wVk = 0x22;	// 0x22: VK_NEXT
					break;
			}
			ki[0].ki.wScan = (ushort)PInvokeUtil.MapVirtualKey(ki[0].ki.wVk, 0x00);
			if (isKeyDown)
			{
				ki[0].ki.dwFlags = 0x00;
			}
			else
			{
				ki[0].ki.dwFlags = PInvokeUtil.KEYEVENTF_KEYUP;
			}
			ki[0].ki.dwExtraInfo = UIntPtr.Zero;
			ki[0].ki.time = 0;

			switch (etype)
			{
				case PenButtonExtensionType.PageUp:
				case PenButtonExtensionType.PageDown:
					PInvokeUtil.SendInput(1, ref ki[0], Marshal.SizeOf(ki[0]));
					if (Marshal.GetLastWin32Error() != 0)
					{
						result = false;
					}
					break;
			}

			return result;
		}

		/// <summary>
		/// マウスインプット送信
		/// </summary>
		/// <param name="etype"></param>
		/// <returns></returns>
		private bool SendMouseInput(PenButtonExtensionType etype)
		{
			bool result = true;

			PInvokeUtil.INPUT[] mi = new PInvokeUtil.INPUT[1];
			mi[0].type = PInvokeUtil.INPUT_MOUSE;
			mi[0].mi.dx = 0;
			mi[0].mi.dy = 0;
			switch (etype)
			{
				case PenButtonExtensionType.PageUp:
					mi[0].mi.mouseData = -120;
					break;

				case PenButtonExtensionType.PageDown:
					mi[0].mi.mouseData = 120;
					break;
			}
			mi[0].mi.dwFlags = PInvokeUtil.MOUSEEVENTF_WHEEL;
			mi[0].mi.time = 0;
			mi[0].mi.dwExtraInfo = UIntPtr.Zero;

			switch (etype)
			{
				case PenButtonExtensionType.PageUp:
				case PenButtonExtensionType.PageDown:
					PInvokeUtil.SendInput(1, ref mi[0], Marshal.SizeOf(mi[0]));
					if (Marshal.GetLastWin32Error() != 0)
					{
						result = false;
					}
					break;
			}

			return result;
		}

		/// <summary>
		/// スイッチダウン時の処理
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private bool DoSwitchDown(PenTouchEventArgs e)
		{
			bool result = false;

			var vm = this.DataContext as MainWindowViewModel;

			if (e.TipSwitch == false
			 && e.Switch6 == false
			 && e.Switch7 == false
			 && e.Switch8 == false)
			{
				if (e.Switch2
				|| e.Switch3
				|| e.Switch4
				|| e.Switch5)
				{
					// 動作
					PenButtonExtensionType type = PenButtonExtensionType.None;
					if (e.Switch2 || e.Switch4)
					{
						type = SettingModel.UserProperties.Pen.PenButton2Extension;
					}
					else if (e.Switch3 || e.Switch5)
					{
						type = SettingModel.UserProperties.Pen.PenButton3Extension;
						if (e.Switch3)
						{
							if (e.IsRemotePen != true)
							{
								// 書き込みペンの場合
								if (SettingModel.UserProperties.Pen.IsPenColorSettingEnabled)
								{
									type = PenButtonExtensionType.ColorSetting;
								}
							}
						}
					}

					if (vm.CurrentBoardType != DrawingBoardType.Desktop)
					{
						ICommand cmd;
						CommandParameterCollection cpc;
						switch (type)
						{
							case PenButtonExtensionType.PageUp:
								cmd = vm.PageBackCommand;
								cpc = new CommandParameterCollection();
								cpc.Add(e.PenID);	// penID
								if (vm.CurrentBoardType == DrawingBoardType.PowerPoint
								    && ((PowerPointDrawingBoardViewModel)vm.CurrentBoard).IsFirstPage) {
										cmd = null;
								    }
								break;
							case PenButtonExtensionType.PageDown:
								cmd = vm.PageNextCommand;
								cpc = new CommandParameterCollection();
								if (vm.CurrentBoardType == DrawingBoardType.PowerPoint
								    && ((PowerPointDrawingBoardViewModel)vm.CurrentBoard).IsLastPage)
								    {
								    	cmd = null;
								    }
								break;
							case PenButtonExtensionType.ZoomIn:
								vm.ZoomIn(e.PenID, e.Location);
								cmd = null;
								cpc = null;
								break;
							case PenButtonExtensionType.ZoomOut:
								vm.ZoomOut(e.PenID, e.Location);
								cmd = null;
								cpc = null;
								break;
							default:
								cmd = null;
								cpc = null;
								break;
						}
						if (cmd != null)
						{
							CommandManager.Execute(cmd, cpc);
							result = true;
						}
					}
					else
					{
						// デスクトップ時のキー操作はシステムへ通知する
						this.SendKeyboardInput(type, true);
						result = true;
					}
				}
			}

			return result;
		} // DoSwitchDown()

		private void SetForegroundNessesity()
		{
			var vm = this.DataContext as MainWindowViewModel;
			if (vm == null)
			{
				return;
			}

			IntPtr hWnd = PInvokeUtil.GetForegroundWindow();
			IntPtr mhWnd = new Win32Window(this).Handle;

			if (hWnd != this.DrawingForm.Handle
					 && hWnd != mhWnd)
			{
				vm.SetForeground();
			}
		} // SetForegroundNessesity()

		/// <summary>
		/// ペン位置をリサイズに応じてチューニングします。
		/// </summary>
		/// <param name="oldSize"></param>
		/// <param name="newSize"></param>
		private void ChangeWindowSize(SD.Size? oldSize, SD.Size? newSize)
		{
			if (!newSize.HasValue)
			{
				SD.Rectangle primary = SWF.Screen.PrimaryScreen.Bounds;
				newSize = primary.Size;
			}
			if (!oldSize.HasValue)
			{
				oldSize = newSize;
			}
			SD.Rectangle newBounds = new SD.Rectangle(0, 0, newSize.Value.Width, newSize.Value.Height);
			SD.Rectangle oldBounds = new SD.Rectangle(0, 0, oldSize.Value.Width, oldSize.Value.Height);

			_remoteCursorForm.Location = new SD.Point(0, 0);
			_remoteCursorForm.Size = newSize.Value;

			if (Monitor != null)
			{
				ScreenInfo si = Monitor.GetScreenInfo();
				si.Bounds = new SD.Rectangle(si.Bounds.Location, newSize.Value);
				Monitor.SetScreenInfo(si);
			}

			MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
			if (vm != null)
			{
				vm.ChangeDisplaySize(oldSize.Value, newSize.Value);
				this.RelativeLayout(oldSize.Value, newSize.Value, new UIElement[]
				{
					this.BackgroundSwitcherPanel,
				});
			}
			this.PageThumbPanel.AdjustScrollOffset();
		} // ChangeWindowSize()

		/// <summary>
		/// テキスト編集処理を開始する。
		/// </summary>
		/// <param name="textObj"></param>
		/// <param name="penId"></param>
		public void StartTextEdit(TextDrawingObjectViewModel textObj, PenID? penId, Point? location)
		{
			if (_editTextObj != null)
			{
				return;
			}

			TabTipsManager.RestoreOSK();
			bool started = TabTipsManager.HideTabTips();

			MainWindowViewModel vm = (MainWindowViewModel)this.DataContext;
			try
			{
				vm.IgnorePenTouch = true;
				vm.IgnoreKeyboardShortCut = true;
				MainWindowViewModel.IsShowCursor = true;
				this.EnableCapturePanel(false);
				this.EnableRecorderPanel(false);
				this.EnableEducationToolsPanel(false);
				vm.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
				vm.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
				vm.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));

				this.CancelMenuTouchDown();
				this.DrawingForm.ForceCompleteScroll();
				this.DrawingForm.CancelRegionCapture();

				DrawingPageViewModel curPage = vm.CurrentBoard.CurrentPage;
				textObj.IsUnroated = true;
				Double fontSize = textObj.FontSize;
				if (textObj.IsResized)
				{
					// テキストを拡大縮小していた際には
					// 拡大縮小した率で編集画面幅の計算をする
					fontSize = textObj.FontSize * (Math.Floor(textObj.Bounds.Height) / Math.Floor(textObj.OriginalBounds.Height));
				}
				textObj.IsResized = false;

				InitializeTextBox();

				Color color = textObj.Color;
				if (textObj.IsHighlighter)
				{
					// ハイライターの場合半透明に
					color.A = 160;
				}
				_textBox.Text = textObj.Text;
				_textBox.FontSize = fontSize * curPage.Magnification;
				_textBox.FontFamily = new FontFamily(textObj.FontFamilyName);
				_textBox.Foreground = new SolidColorBrush(color);
				_textBox.FontWeight = ((textObj.FontStyle & SD.FontStyle.Bold) != SD.FontStyle.Regular) ? FontWeights.Bold : FontWeights.Normal;
				_textBox.FontStyle = ((textObj.FontStyle & SD.FontStyle.Italic) != SD.FontStyle.Regular) ? FontStyles.Italic : FontStyles.Normal;
				if ((textObj.FontStyle & SD.FontStyle.Underline) != SD.FontStyle.Regular)
				{
					_textBox.TextDecorations.Add(TextDecorations.Underline);
				}
				else
				{
					_textBox.TextDecorations.Clear();
				}
				_textBox.Loaded += new RoutedEventHandler((object sender, RoutedEventArgs e) =>
				{
					// テキスト表示時にボックスを移動させる
					double left;
					double top;
					if (location.HasValue)
					{
						left = location.Value.X;
						top = location.Value.Y;
					}
					else
					{
						left = (textObj.Bounds.X) * curPage.Magnification - curPage.ViewportLocation.X;
						top = (textObj.Bounds.Y) * curPage.Magnification - curPage.ViewportLocation.Y;
					}

					SD.Rectangle rc = SWF.Screen.PrimaryScreen.Bounds;
					left = Math.Max(Math.Min(left, rc.Right - _textBox.ActualWidth), 0);
					top = Math.Max(Math.Min(top, rc.Bottom - _textBox.ActualHeight), 0);
					Canvas.SetLeft(_textBox, left);
					Canvas.SetTop(_textBox, top);
					_textPropDlg.TextBounds = new Rect(Canvas.GetLeft(_textBox), Canvas.GetTop(_textBox), _textPropDlg.TextBounds.Value.Width, _textPropDlg.TextBounds.Value.Height);
				});
				_textEditCanvas.Visibility = Visibility.Visible;

				SD.Font gdiFont = new SD.Font(textObj.FontFamilyName, (float)fontSize);
				float fontHeight;

				try
				{
					fontHeight = gdiFont.GetHeight() * (float)curPage.Magnification;
				}
				finally
				{
					if (gdiFont != null)
					{
						gdiFont.Dispose();
					}
				}
				_textPropDlg = new TextPropertyDialog(this)
				{
					TextBounds = new Rect(Canvas.GetLeft(_textBox), Canvas.GetTop(_textBox), textObj.Bounds.Width, fontHeight),
					FontHeight = fontHeight,
					PenID = penId,
					IsAllowClose = false,
					IsCudEnabled = vm.IsCudEnabled,
					DataContext = new TextPropertyDialogViewModel
					{
						SelectedFontFamilyName = textObj.FontFamilyName,
						SelectedFontSize = fontSize,
						SelectedFontColor = textObj.Color,
						FontStyle = textObj.FontStyle,
						Magnification = curPage.Magnification,
					},
				};
				_textPropDlg.Show();
				vm.SetForeground();

				_textBox.Focus();
				_editTextObj = textObj;

				new DispatcherTimer(
					TimeSpan.FromMilliseconds(1000),
					System.Windows.Threading.DispatcherPriority.Background,
					delegate(object sender, EventArgs e)
					{
						((DispatcherTimer)sender).Stop();
						if (_textPropDlg != null)
						{
							_textPropDlg.IsAllowClose = true;
						}
					},
					this.Dispatcher);

				// キーボード表示に時間がかかるので遅延する
				if (Environment.OSVersion.IsWindows7() && started)
				{
					new DispatcherTimer(
					TimeSpan.FromMilliseconds(500),
					System.Windows.Threading.DispatcherPriority.Background,
					delegate(object sender, EventArgs e)
					{
						((DispatcherTimer)sender).Stop();
						TabTipsManager.StartTabTips();
					},
					this.Dispatcher);
				}
				else if (!Environment.OSVersion.IsWindows10orLater())
				{
					TabTipsManager.StartTabTips();
				}
			}
			catch (Exception exc)
			{
#if DEBUG
				System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
				vm.IgnorePenTouch = false;
				vm.IgnoreKeyboardShortCut = false;
				MainWindowViewModel.IsShowCursor = false;
				this.EnableCapturePanel(true);
				this.EnableRecorderPanel(true);
				this.EnableEducationToolsPanel(true);
			}
			finally
			{
			}
		} // StartTextEdit()

		/// <summary>
		/// テキスト編集処理を終了する。
		/// </summary>
		/// <returns>テキスト編集した文字列オブジェクト</returns>
		public TextDrawingObjectViewModel EndTextEdit()
		{
			if (_editTextObj == null)
			{
				return null;
			}

			TextDrawingObjectViewModel textObj = _editTextObj;
			_editTextObj = null;
			double rateX = Math.Floor(textObj.Bounds.Width) / Math.Floor(textObj.OriginalBounds.Width);
			double rateY = Math.Floor(textObj.Bounds.Height) / Math.Floor(textObj.OriginalBounds.Height);
			TextPropertyDialogViewModel dlgVM = (TextPropertyDialogViewModel)_textPropDlg.DataContext;

			try
			{
				MainWindowViewModel vm = (MainWindowViewModel)this.DataContext;
				DrawingPageViewModel curPage = vm.CurrentBoard.CurrentPage;
				bool changed = false;

				textObj.IsUnroated = false;
				textObj.DrawEndTime = (Int32)PInvokeUtil.GetTickCount();
				if (textObj.RotationAngle != 0)
				{
					changed = true;
				}
				bool isEmptyText = true;
				for (int index = 0; index < _textBox.Text.Length; index++)
				{
					char textChar = _textBox.Text[index];
					if (Char.IsWhiteSpace(textChar) == false)
					{
						isEmptyText = false;
						break;
					}
				}
				if (isEmptyText)
				{
					// 改行のみのテキスト
					_textBox.Text = String.Empty;
				}
				if (string.IsNullOrEmpty(_textBox.Text))
				{
					if (!string.IsNullOrEmpty(textObj.Text))
					{
						// 空テキストに変更された場合紙面から削除
						curPage.RemoveDrawingObject(textObj);
					}
				}
				else
				{
					EditHistoryGroup group = new EditHistoryGroup();
					bool addingText = String.IsNullOrEmpty(textObj.Text);

					if (textObj.Text != _textBox.Text)
					{
						group.SetDrawingObjectProperty(textObj, () => textObj.Text, _textBox.Text);
					}
					if (textObj.FontFamilyName != dlgVM.SelectedFontFamilyName)
					{
						group.SetDrawingObjectProperty(textObj, () => textObj.FontFamilyName, dlgVM.SelectedFontFamilyName);
					}
					if (textObj.FontSize != dlgVM.SelectedFontSize)
					{
						group.SetDrawingObjectProperty(textObj, () => textObj.FontSize, dlgVM.SelectedFontSize);
					}
					if (textObj.Color != dlgVM.SelectedFontColor)
					{
						group.SetDrawingObjectProperty(textObj, () => textObj.Color, dlgVM.SelectedFontColor);
					}
					if (textObj.FontStyle != dlgVM.FontStyle)
					{
						group.SetDrawingObjectProperty(textObj, () => textObj.FontStyle, dlgVM.FontStyle);
					}

					Rect origBounds = textObj.CalculateBounds(this.DrawingForm.BackBuffer.DeviceContext, textObj.Bounds.Location);
					Rect rc = new Rect(origBounds.Location, new Size(origBounds.Width, origBounds.Height));
					if (addingText)
					{
						origBounds.X = (origBounds.X + curPage.ViewportLocation.X) / curPage.Magnification;
						origBounds.Y = (origBounds.Y + curPage.ViewportLocation.Y) / curPage.Magnification;
						rc.X = (rc.X + curPage.ViewportLocation.X) / curPage.Magnification;
						rc.Y = (rc.Y + curPage.ViewportLocation.Y) / curPage.Magnification;
					}

					Int32 screenWidth = _curScreenSize.Width;
					Int32 screenHeight = _curScreenSize.Height;
					if (rc.X < 0)
					{
						rc.X = 0;
					}
					if (rc.X + rc.Width > screenWidth)
					{
						rc.X = screenWidth - rc.Width;
					}
					if (rc.Y + rc.Height > screenHeight)
					{
						rc.Y = screenHeight - rc.Height;
					}
					if (rc.Y < 0)
					{
						rc.Y = 0;
					}

					if (textObj.OriginalBounds != origBounds)
					{
						group.SetDrawingObjectProperty(textObj, () => textObj.OriginalBounds, origBounds);
					}
					if (textObj.Bounds != rc)
					{
						group.SetDrawingObjectProperty(textObj, () => textObj.Bounds, rc);
					}
					if (addingText)
					{
						curPage.AddDrawingObject(textObj);
					}
					else
					{
						if (group.Count > 0)
						{
							curPage.AddEditHistory(group);
							changed = true;
						}
					}
				}
				{
					if (_textPropDlg.PenID != null)
					{
						Int32 index = 0;
						if (_textPropDlg.PenID != null)
						{
							if(_textPropDlg.PenID.Value.IsPen)
							{
								if (1 <= _textPropDlg.PenID.Value.ID && _textPropDlg.PenID.Value.ID <= 4)
								{
									index = _textPropDlg.PenID.Value.ID;
								}
							}
						}

						String[] lastNames = SettingModel.UserProperties.TextInsert.LastFontFamilyName;
						lastNames[index] = dlgVM.SelectedFontFamilyName;
						SettingModel.UserProperties.TextInsert.LastFontFamilyName = lastNames;

						Int32[] lastSizes = SettingModel.UserProperties.TextInsert.LastFontSize;
						lastSizes[index] = (Int32)dlgVM.SelectedFontSize;
						SettingModel.UserProperties.TextInsert.LastFontSize = lastSizes;

						Color[] lastColors = SettingModel.UserProperties.TextInsert.LastFontColor;
						lastColors[index] = dlgVM.SelectedFontColor;
						SettingModel.UserProperties.TextInsert.LastFontColor = lastColors;

						SD.FontStyle[] lastStyles = SettingModel.UserProperties.TextInsert.LastFontStyle;
						lastStyles[index] = dlgVM.FontStyle;
						SettingModel.UserProperties.TextInsert.LastFontStyle = lastStyles;
					}
				}

				if (changed)
				{
					this.DrawingForm.Redraw();
				}
			}
			finally
			{
				_textEditCanvas.Visibility = Visibility.Collapsed;
				_textPropDlg = null;

				MainWindowViewModel vm = (MainWindowViewModel)this.DataContext;
				vm.IgnorePenTouch = false;
				vm.IgnoreKeyboardShortCut = false;
				MainWindowViewModel.IsShowCursor = false;
				this.EnableCapturePanel(true);
				this.EnableRecorderPanel(true);
				this.EnableEducationToolsPanel(true);
				TabTipsManager.HideTabTips();
				this.Activate();
			}

			return textObj;
		} // EndTextEdit()

		/// <summary>
		/// 記録画面キャプチャダイアログを開く。
		/// </summary>
		public void OpenCaptureDialog(ScreenCaptureSinkType? initialSink, DrawingBoardType startupBoardType)
		{
			if (_captureDlg != null)
			{
				return;
			}

			ScreenCaptureDialogViewModel vm = ((MainWindowViewModel)this.DataContext).ScreenCaptureDialogViewModel;
			if (initialSink != null)
			{
				vm.SelectedCaptureSink = initialSink.Value;
			}

			_captureDlg = new ScreenCaptureDialog(this)
				{
					DataContext = vm
				};
			_captureDlg.Show();
		} // OpenCaptureDialog()

		/// <summary>
		/// 記録画面キャプチャダイアログを閉じる。
		/// </summary>
		/// <returns>true:閉じた、false:まだ開いていなかった。</returns>
		public bool CloseCaptureDialog()
		{
			if (_captureDlg != null)
			{
				_captureDlg.Close();
				_captureDlg = null;
				return true;
			}

			return false;
		} // CloseCaptureDialog()

		/// <summary>
		/// 画面キャプチャを開始する
		/// </summary>
		/// <param name="newPagePaste">true:新規ページ貼り付けの場合のみ</param>
		/// <returns></returns>
		public bool StartCapture(bool newPagePaste)
		{
			MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
			DrawingBoardViewModel boardVm = vm.GetDrawingBoard(DrawingBoardType.Color);
			if (newPagePaste && (boardVm != null) && boardVm.Pages.Count >= SettingModel.AppProperties.General.MaxPageCount)
			{
				MessageBox.Show(this, Message.Error.CannotPageAddMaxCount_032, null, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}
			return true;
		}

		public void EndCapture(SD.Bitmap captureBmp)
		{
			MainWindowViewModel vm = (MainWindowViewModel)this.DataContext;
			ScreenCaptureDialogViewModel dlgVM = this._captureDlg.DataContext as ScreenCaptureDialogViewModel;
			ImageDrawingObjectViewModel newImage = new ImageDrawingObjectViewModel();
			Size size = ((MainWindowViewModel)this.DataContext).CanvasBounds.Size;
			ColorDrawingBoardViewModel boardVm = vm.GetDrawingBoard(DrawingBoardType.Color) as ColorDrawingBoardViewModel;
			if (boardVm == null)
			{
				return;
			}

			newImage.LoadImage(captureBmp, size, true);
			Rect rc = newImage.Bounds;
			rc.Width = captureBmp.Width;
			rc.Height = captureBmp.Height;
			rc.X = size.Width / 2 - rc.Width / 2;
			rc.Y = size.Height / 2 - rc.Height / 2;
			newImage.Bounds = this.BoundsRevision(rc);
			newImage.OriginalBounds = newImage.Bounds;

			if (dlgVM.SelectedCaptureSink == ScreenCaptureSinkType.NewPage)
			{
				DrawingPageViewModel page = boardVm.AddNewPage();
				page.AddDrawingObject(newImage);
				if (vm.CurrentBoardType == DrawingBoardType.Color)
				{
					vm.PageThumbnailListViewModel.AddPage(page);
				}
				newImage.UnloadImage();
			}
			else
			{
				long curUsedImageSize = ImageDrawingObjectViewModel.CalculateImageDataSize(boardVm.CurrentPage.DrawingObjects);
				long pasteImageSize = ImageDrawingObjectViewModel.CalculateImageDataSize(captureBmp);
				if (!DrawingBoardViewModel.CheckLoadedImageDataSize(curUsedImageSize, pasteImageSize))
				{
					MessageBox.Show(this, Message.Error.ImagePasteCapacityOver_047, null, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
				boardVm.CurrentPage.AddDrawingObject(newImage);
				boardVm.LoadedImageDataSize += newImage.ImageDataSize;
				if (vm.CurrentBoardType != DrawingBoardType.Color)
				{
					boardVm.LoadedImageDataSize -= newImage.ImageDataSize;
					newImage.UnloadImage();
				}
			}
		}

		/// <summary>
		/// 画面記録ダイアログを開く。
		/// </summary>
		public void ShowRecorderDialog(PenID penid, DrawingMenuPosition position)
		{
			if (_recorderDlg != null)
			{
				ScreenRecorderDialogViewModel vm = _recorderDlg.DataContext as ScreenRecorderDialogViewModel;
				if (vm != null)
				{
					vm.RecorderSuspend();
				}
				_recorderDlg.SetVisibility(System.Windows.Visibility.Visible);
				return;
			}

			MainWindowViewModel mainVm = this.DataContext as MainWindowViewModel;
			_recorderDlg = new ScreenRecorderDialog(this)
				{
					DataContext = new ScreenRecorderDialogViewModel(mainVm)
				};
			_recorderDlg.Show();
			this.Activate();
			_recorderDlg.Focus();
		} // ShowRecorderDialog()

		/// <summary>
		/// 画面記録ダイアログを閉じる。
		/// </summary>
		/// <returns></returns>
		public bool CloseRecorderDialog() {
			this.Activate();
			if (_recorderDlg != null) {
				ScreenRecorderDialogViewModel vm = _recorderDlg.DataContext as ScreenRecorderDialogViewModel;
				if (vm != null)
				{
					vm.ReleaseRecorder();
				}
				_recorderDlg.Close();
				_recorderDlg = null;

				return true;
			}

			return false;
		} // CloseRecorderDialog()

		/// <summary>
		/// 画面記録のキャプチャ実施状態を取得する。
		/// </summary>
		/// <returns>true:実施中、false:非実施中</returns>
		public bool IsRecorderRun()
		{
			if (_recorderDlg != null)
			{
				ScreenRecorderDialogViewModel vm = _recorderDlg.DataContext as ScreenRecorderDialogViewModel;
				if (vm != null)
				{
					return vm.IsRecorderRun;
				}
			}

			return false;
		} // IsRecorderRun()

		/// <summary>
		/// 画面記録の現在記録中状態を取得する。
		/// </summary>
		/// <returns>true:実施中、false:非実施中</returns>
		public bool IsRecording()
		{
			if (_recorderDlg != null)
			{
				ScreenRecorderDialogViewModel vm = _recorderDlg.DataContext as ScreenRecorderDialogViewModel;
				if (vm != null)
				{
					return vm.IsRecording;
				}
			}

			return false;
		} // IsRecording()
		/// <summary>
		/// 画面記録ダイアログの最小化状態取得する。
		/// </summary>
		/// <returns></returns>
		public bool IsRecorderMinimized()
		{
			if (_recorderDlg != null)
			{
				ScreenRecorderDialogViewModel vm = _recorderDlg.DataContext as ScreenRecorderDialogViewModel;
				if (vm != null)
				{
					return vm.IsMinimized;
				}
			}

			return false;
		} // IsRecorderMinimized()

		/// <summary>
		/// 記録画面キャプチャパネルの有効状態を設定する。
		/// </summary>
		/// <param name="enabled"></param>
		/// <returns></returns>
		public bool EnableCapturePanel(bool enabled)
		{
			if (_captureDlg != null)
			{
				_captureDlg.SetEnabled(enabled);
				return true;
			}

			return false;
		} // EnableCapturePanel()

		/// <summary>
		/// 画面記録パネルの有効状態を設定する。
		/// </summary>
		/// <param name="enabled"></param>
		/// <returns></returns>
		public bool EnableRecorderPanel(bool enabled)
		{
			if (_recorderDlg != null)
			{
				_recorderDlg.SetEnabled(enabled);
				return true;
			}

			return false;
		} // EnableRecorderPanel()

		public void OpenEducationToolsDialog(DrawingBoardType startupBoardType)
		{
			if (_educationDlg != null)
			{
				return;
			}
			_educationDlg = new EducationToolsDialog(this)
			{
				DataContext = this.DataContext,
			};
			_educationDlg.Show();
		} // OpenEducationToolsDialog()

		public bool CloseEducationToolsDialog()
		{
			if (_educationDlg != null)
			{
				_educationDlg.Close();
				_educationDlg = null;
				return true;
			}

			return false;
		} // CloseEducationToolsDialog()

		public bool EnableEducationToolsPanel(bool enabled)
		{
			if (_educationDlg != null)
			{
				_educationDlg.SetEnabled(enabled);
				return true;
			}

			return false;
		} // EnableEducationToolsPanel()

		public void OpenMagnifierDialog(DrawingBoardType startupBoardType, Rect selection)
		{
			if (_magnifierDlg != null && _magnifierDlg.IsExecuting)
			{
				return;
			}
			_magnifierDlg = new MagnifierDialog(this);
			_magnifierDlg.Show(selection.ToRectangle());
			MainWindowViewModel.IsShowCursor = true;
			this.Activate();
			_educationDlg.MagnifierButton.IsEnabled = false;
		}

		public bool CloseMagnifierDialog()
		{
			if (_magnifierDlg != null)
			{
				_magnifierDlg.Close();
				_magnifierDlg = null;
				if (_educationDlg != null)
				{
					_educationDlg.MagnifierButton.IsEnabled = true;
				}
				return true;
			}

			return false;
		}

        public void OpenScreenShadeDialog()
        {
            if (_scrShadeDlg != null)
            {
                return;
            }
            this._scrShadeDlg = new ScreenShadeDialog(this) { DataContext = this.DataContext };
            this._scrShadeDlg.Show();
            this._scrShadeDlg.Activate();
			_educationDlg.ScreenShadeButton.IsEnabled = false;
        }

        public bool CloseScreenShadeDialog()
        {
            if (_scrShadeDlg != null)
            {
                this._scrShadeDlg.Close();
                this._scrShadeDlg = null;
				if (_educationDlg != null) {
					_educationDlg.ScreenShadeButton.IsEnabled = true;
				}
                return true;
            }
            return false;
        }

		public bool EnableScreenShadeDialog(bool enabled)
		{
			if (this._scrShadeDlg != null)
			{
				_scrShadeDlg.SetEnabled(enabled);
				return true;
			}
			return false;
		}

		public void OpenSpotLightDialog(Rect bounds)
		{
			if (_spotLightDlg != null)
			{
				return;
			}
			this._spotLightDlg = new SpotLightDialog(this, bounds) { DataContext = this.DataContext };
			this._spotLightDlg.Show();
			this._spotLightDlg.Activate();
			_educationDlg.SpotLightButton.IsEnabled = false;
		}

		public bool CloseSpotLightDialog()
		{
			if (_spotLightDlg != null)
			{
				this._spotLightDlg.Close();
				this._spotLightDlg = null;
				if (_educationDlg != null) {
					_educationDlg.SpotLightButton.IsEnabled = true;
				}
				return true;
			}
			return false;
		}

		public bool EnableSpotLightDialog(bool enabled)
		{
			if (this._spotLightDlg != null)
			{
				_spotLightDlg.SetEnabled(enabled);
				return true;
			}
			return false;
		}

		public void ShowTabTips()
		{
			TabTipsManager.StartTabTips();
		}

		public Rect BoundsRevision(Rect bounds)
		{
			if (bounds.Width < 40)
			{
				bounds.X -= (40 - bounds.Width) / 2;
				bounds.Width = 40;
			}
			if (bounds.Height < 40)
			{
				bounds.Y -= (40 - bounds.Height) / 2;
				bounds.Height = 40;
			}
			return bounds;
		}

		public void SetMenuZOrder()
		{
			int pageZIndex = Canvas.GetZIndex(this.PageThumbPanel);
			int menuZIndex = Canvas.GetZIndex(this._menuL);
			if (menuZIndex < pageZIndex)
			{
				Canvas.SetZIndex(this._menuL, menuZIndex + 1);
				Canvas.SetZIndex(this._menuR, menuZIndex + 1);
				Canvas.SetZIndex(this.BackgroundSwitcherPanel, menuZIndex + 1);
				Canvas.SetZIndex(this.PageThumbPanel, pageZIndex - 1);
			}
		}

		public void SetPageThumbnailPanelZOrder()
		{
			int pageZIndex = Canvas.GetZIndex(this.PageThumbPanel);
			int menuZIndex = Canvas.GetZIndex(this._menuL);
			if (menuZIndex > pageZIndex)
			{
				Canvas.SetZIndex(this._menuL, menuZIndex - 1);
				Canvas.SetZIndex(this._menuR, menuZIndex - 1);
				Canvas.SetZIndex(this.BackgroundSwitcherPanel, menuZIndex - 1);
				Canvas.SetZIndex(this.PageThumbPanel, pageZIndex + 1);
			}
		}

		/// <summary>
		/// 指定位置にメニューパネルが存在するかを取得する。
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		private bool InRangeMenu(Point pos)
		{
			var vm = this.DataContext as MainWindowViewModel;
			if (vm.CurrentBoardType == DrawingBoardType.Desktop)
			{
				if (this._menuDesktop.IsVisible)
				{
					if (this._menuDesktop.InRange(pos)
					 || this._menuDesktop.InRangeSubMenu(pos))
					{
						return true;
					}
				}
				if (this._menuTabDesktop.IsVisible)
				{
					if (this._menuDesktop.InRange(pos))
					{
						return true;
					}
				}
			}
			else
			{
				if (this._menuL.IsVisible)
				{
					if (this._menuL.InRange(pos)
					 || this._menuL.InRangeSubMenu(pos))
					{
						return true;
					}
				}

				if (this._menuTabL.IsVisible)
				{
					if (this._menuTabL.InRange(pos))
					{
						return true;
					}
				}

				if (this._menuR.IsVisible)
				{
					if (this._menuR.InRange(pos)
					 || this._menuR.InRangeSubMenu(pos))
					{
						return true;
					}
				}

				if (this._menuTabR.IsVisible)
				{
					if (this._menuTabR.InRange(pos))
					{
						return true;
					}
				}

			}

			return false;
		}

		/// <summary>
		/// 指定位置にサブメニューパネルが存在するかを取得する。
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		private bool InRangeSubMenu(Point pos)
		{
			var vm = this.DataContext as MainWindowViewModel;
			if (vm.CurrentBoardType == DrawingBoardType.Desktop)
			{
				if (this._menuDesktop.InRangeSubMenu(pos))
				{
					return true;
				}
			}
			else
			{
				if (this._menuL.InRangeSubMenu(pos)
				 || this._menuR.InRangeSubMenu(pos))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// フレームフォームを閉じます。
		/// </summary>
		public void CloseFrameForm()
		{
			if (_frameForm != null)
			{
				_frameForm.Dispose(); _frameForm = null;
			}
		} // CloseFrameForm()

		/// <summary>
		/// システムの矢印カーソルと I ビームカーソルをクロスカーソルに変更する。
		/// </summary>
		public void ChangeCrossCursor()
		{
			// Cross Cursor
			IntPtr crossCursor = Win32API.CopyCursor(Win32API.LoadCursor(IntPtr.Zero, Win32API.IDC_CROSS));
			IntPtr arrowCursor = Win32API.CopyCursor(Win32API.LoadCursor(IntPtr.Zero, Win32API.IDC_ARROW));
			IntPtr iBeamCursor = Win32API.CopyCursor(Win32API.LoadCursor(IntPtr.Zero, Win32API.IDC_IBEAM));

			Win32API.SetSystemCursor(crossCursor, Win32API.OCR_NORMAL);
			Win32API.SetSystemCursor(Win32API.CopyCursor(Win32API.LoadCursor(IntPtr.Zero, Win32API.IDC_CROSS)), Win32API.OCR_IBEAM);
			if (!_defaultCursorDict.ContainsKey(Win32API.OCR_NORMAL))
			{
				_defaultCursorDict.Add(Win32API.OCR_NORMAL, arrowCursor);
			}
			else
			{
				Win32API.DestroyCursor(arrowCursor);
			}
			if (!_defaultCursorDict.ContainsKey(Win32API.OCR_IBEAM))
			{
				_defaultCursorDict.Add(Win32API.OCR_IBEAM, iBeamCursor);
			}
			else
			{
				Win32API.DestroyCursor(iBeamCursor);
			}
		} // ChangeCrossCursor()

		private void ReturnArrowCursor()
		{
			foreach (KeyValuePair<int, IntPtr> ptr in _defaultCursorDict)
			{
				Win32API.SetSystemCursor(ptr.Value, ptr.Key);
			}
			_defaultCursorDict.Clear();
		}

		public void CloseRemoteCursorForm()
		{
			if (_remoteCursorForm != null)
			{
				_remoteCursorForm.StopThread();
				_remoteCursorForm.Dispose();
				_remoteCursorForm = null;
			}
		}

		/// <summary>
		/// _textBox を初期化する。
		/// </summary>
		private void InitializeTextBox()
		{
			_textBox = new TextBox
				{
					IsReadOnly = false,
					AcceptsReturn = true,
					MinWidth = 40,
				};

			_textBox.ContextMenu = null;	//アプリメニューをおさえる
			// イベント抑止
			_textBox.InputBindings.Add(new KeyBinding(ApplicationCommands.NotACommand, Key.V, ModifierKeys.Control));	// paste
			_textBox.InputBindings.Add(new KeyBinding(ApplicationCommands.NotACommand, Key.C, ModifierKeys.Control));	// copy
			_textBox.InputBindings.Add(new KeyBinding(ApplicationCommands.NotACommand, Key.X, ModifierKeys.Control));	// cut
			_textBox.InputBindings.Add(new KeyBinding(ApplicationCommands.NotACommand, Key.Y, ModifierKeys.Control));	// redo
			_textBox.InputBindings.Add(new KeyBinding(ApplicationCommands.NotACommand, Key.Z, ModifierKeys.Control));	// undo
			_textBox.InputBindings.Add(new KeyBinding(ApplicationCommands.NotACommand, Key.A, ModifierKeys.Control));	// select all
			_textBox.PreviewKeyDown += new KeyEventHandler((object sender, KeyEventArgs e) =>
				{
					if (Key.Tab == e.Key)
					{
						e.Handled = true;
					}
				});

			_textEditCanvas.Children.Clear();
			_textEditCanvas.Children.Add(_textBox);
		}

		/// <summary>
		/// WPF 各ダイアログに入力ロックがかかっているかを取得する。
		/// </summary>
		public bool IsWpfDialogLocked()
		{
			bool resut = true;
			// テキスト編集ダイアログは WinAPI で対応しているため、WPF 側処理は不要
			if (_textEditCanvas.Visibility == Visibility.Collapsed)
			{
				if (this.IsActive
				 || (_captureDlg != null && _captureDlg.IsActive)
				 || (_recorderDlg != null && _recorderDlg.IsActive)
				 || (_educationDlg != null && _educationDlg.IsActive)
				 || (_magnifierDlg != null && _magnifierDlg.IsActive))
				{
					resut = false;
				}
			}

			return resut;
		}

		/// <summary>
		/// Page transition effect THUMBNAIL COORDINATES
		/// </summary>
		private void LayoutPageTransitionIndicator()
		{
			SD.Rectangle rc = ApplicationModel.TargetDisplay.Bounds;
			var center = rc.Center();
			Canvas.SetLeft(this.PageNumbur, center.X - (this.PageNumbur.MinWidth / 2));
			Canvas.SetLeft(this.PrevPageArrow, center.X - (this.PrevPageArrow.Width / 2d));
			Canvas.SetTop(this.PrevPageArrow, center.Y - (this.PrevPageArrow.Height / 2d));
			Canvas.SetLeft(this.NextPageArrow, center.X - (this.NextPageArrow.Width / 2d));
			Canvas.SetTop(this.NextPageArrow, center.Y - (this.NextPageArrow.Height / 2d));
		}

		private void RelativeLayout(SD.Size oldSize, SD.Size newSize, UIElement[] elements)
		{
			double rateW = (double)newSize.Width / (double)oldSize.Width;
			double rateH = (double)newSize.Height / (double)oldSize.Height;
			foreach (UIElement uie in elements)
			{
				double top = Canvas.GetTop(uie);
				double left = Canvas.GetLeft(uie);
				Canvas.SetTop(uie, top * rateH);
				Canvas.SetLeft(uie, left * rateW);
			}
		}

		/// <summary>
		/// 描画フォームをアクティベートする。
		/// </summary>
		/// <param name="delay"></param>
		internal void ActivateDrawingForm(bool delay)
		{
			try
			{
				if (delay)
				{
					new DispatcherTimer(
						TimeSpan.FromMilliseconds(100),
						System.Windows.Threading.DispatcherPriority.Background,
						delegate(object sender, EventArgs e)
						{
							((DispatcherTimer)sender).Stop();
							this.DrawingForm.Activate();
						},
						this.Dispatcher);
				}
				else
				{
					this.DrawingForm.Activate();
				}
			}
			catch (Exception exc)
			{
#if DEBUG
				System.Windows.MessageBox.Show(exc.Message + "\n" + exc.StackTrace);
#endif
			}
			finally
			{
			}
		} // ActivateDrawingForm()

		public static T HitTest<T>(Visual visual, Point pt) where T : DependencyObject
		{
			DependencyObject hitObject = null;
			VisualTreeHelper.HitTest(
				visual,
				o => (o is UIElement)
				  && ((UIElement)o).IsVisible
				  && ((UIElement)o).IsHitTestVisible
					? HitTestFilterBehavior.Continue : HitTestFilterBehavior.ContinueSkipSelf,
				result =>
				{
					hitObject = result.VisualHit;
					return HitTestResultBehavior.Stop;
				},
				new PointHitTestParameters(pt));

			if (hitObject != null)
			{
				return WpfApplicationFramework.View.Helper.VisualTreeHelper.FindVisualAncestor<T>(hitObject);
			}

			return default(T);
		}

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if ((_contentLoaded == true))
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/WhiteBoard35;component/view/mainwindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((WhiteBoard.View.MainWindow)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.MainWindow_Closing);
                    return;
                case 2:
                    this._canvas = ((System.Windows.Controls.Canvas)(target));
                    return;
                case 3:
                    this._menuL = ((WhiteBoard.View.Menu.DrawingMenuPanel)(target));
                    return;
                case 4:
                    this._menuR = ((WhiteBoard.View.Menu.DrawingMenuPanel)(target));
                    return;
                case 5:
                    this._menuTabL = ((WhiteBoard.View.Menu.DrawingMenuTab)(target));
                    return;
                case 6:
                    this._menuTabR = ((WhiteBoard.View.Menu.DrawingMenuTab)(target));
                    return;
                case 7:
                    this._menuDesktop = ((WhiteBoard.View.Menu.DesktopMenuPanel)(target));
                    return;
                case 8:
                    this._menuTabDesktop = ((WhiteBoard.View.Menu.DesktopMenuTab)(target));
                    return;
                case 9:
                    this.BackgroundSwitcherPanel = ((WhiteBoard.View.Menu.BackgroundMenuPanel)(target));
                    return;
                case 10:
                    this.ZoomRateText = ((System.Windows.Controls.Border)(target));
                    return;
                case 11:
                    this.PageNumbur = ((System.Windows.Controls.Border)(target));
                    return;
                case 12:
                    this.NextPageArrow = ((System.Windows.Controls.Image)(target));
                    return;
                case 13:
                    this.PrevPageArrow = ((System.Windows.Controls.Image)(target));
                    return;
                case 14:
                    this._textEditCanvas = ((System.Windows.Controls.Canvas)(target));
                    this._textEditCanvas.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TextEditCanvas_MouseLeftButtonDown);
                    return;
                case 15:
                    this._textBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 16:
                    this.PageThumbPanel = ((WhiteBoard.View.PageThumbnailListPanel)(target));
                    return;
                case 17:
                    this.RegionSelectCanvas = ((WhiteBoard.View.RegionSelectCanvas)(target));
                    return;
            }
            this._contentLoaded = true;
        }

        /// <summary>
        /// Win32 API
        /// </summary>
        private static class Win32API
        {
            public enum WTSMessage
            {
                WTS_CONSOLE_CONNECT = 1,
                WTS_CONSOLE_DISCONNECT ,
                WTS_REMOTE_CONNECT,
                WTS_REMOTE_DISCONNECT,
                WTS_SESSION_LOGON,
                WTS_SESSION_LOGOFF,
                WTS_SESSION_LOCK,
                WTS_SESSION_UNLOCK,
                WTS_SESSION_REMOTE_CONTROL
            }

            /// <summary>
            /// WTSRegisterSessionNotification
            /// </summary>
            [DllImport("WtsApi32.dll")]
            public static extern bool WTSRegisterSessionNotification(
                IntPtr hWnd,
                [MarshalAs(UnmanagedType.U4)] int dwFlags );
                
            /// <summary>
            /// WTSUnRegisterSessionNotification
            /// </summary>
            [DllImport("WtsApi32.dll")]
            public static extern bool WTSUnRegisterSessionNotification(
                IntPtr hWnd );
                
            /// <summary>
            /// WTSGetActiveConsoleSessionId
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern int WTSGetActiveConsoleSessionId();

            /// <summary>
            /// LoadCursor
            /// </summary>
            [DllImport("user32.dll")]
            public static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

            /// <summary>
            /// CopyCursor
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "CopyIcon")]
            public static extern IntPtr CopyCursor(IntPtr hCursor);

            /// <summary>
            /// SetCursor
            /// </summary>
            [DllImport("user32.dll")]
            public static extern IntPtr SetCursor(IntPtr hCursor);

            /// <summary>
            /// DestroyCursor
            /// </summary>
            [DllImport("user32.dll")]
            public static extern IntPtr DestroyCursor(IntPtr hCursor);

            [DllImport("user32.dll")]
            public static extern bool SetSystemCursor(IntPtr hcur, int id);

			/// <summary>
			/// Notify for the current session.
			/// <seealso cref="WTSRegisterSessionNotification" />
			/// </summary>
            public const int NOTIFY_FOR_THIS_SESSION = 0;

			/// <summary>
			/// Notify for all sessions.     
			/// <seealso cref="WTSRegisterSessionNotification" />
			/// </summary>
            public const int NOTIFY_FOR_ALL_SESSIONS = 1;

			/// <summary>
			/// Session state change notification message.
			/// </summary>
			public const int WM_WTSSESSION_CHANGE = 0x02B1;

			/// <summary>
			/// Standard arrow
			/// </summary>
			public const int IDC_ARROW = 32512;

			/// <summary>
			/// I-beam
			/// </summary>
			public const int IDC_IBEAM = 32513;

			/// <summary>
			/// Hourglass
			/// </summary>
			public const int IDC_WAIT = 32514;

			/// <summary>
			/// Crosshair
			/// </summary>
			public const int IDC_CROSS = 32515;

			/// <summary>
			/// Vertical arrow
			/// </summary>
			public const int IDC_UPARROW = 32516;

			/// <summary>
			/// Obsolete sizing cursor
			/// </summary>
			public const int IDC_SIZE = 32640;

			/// <summary>
			/// Obsolete icon cursor
			/// </summary>
			public const int IDC_ICON = 32641;

			/// <summary>
			/// Double-pointed arrow (up-left to down-right)
			/// </summary>
			public const int IDC_SIZENWSE = 32642;

			/// <summary>
			/// Double-pointed arrow (up-right to down-left)
			/// </summary>
			public const int IDC_SIZENESW = 32643;

			/// <summary>
			/// Double-pointed arrow (left-pointing to right-pointing)
			/// </summary>
			public const int IDC_SIZEWE = 32644;

			/// <summary>
			/// Double-pointed arrow (up-pointing to down-pointing)
			/// </summary>
			public const int IDC_SIZENS = 32645;

			/// <summary>
			/// Directional arrow
			/// </summary>
			public const int IDC_SIZEALL = 32646;

			/// <summary>
			/// Crossed circle
			/// </summary>
			public const int IDC_NO = 32648;

			/// <summary>
			/// Hand
			/// </summary>
			public const int IDC_HAND = 32649;

			/// <summary>
			/// Standard arrow and small hourglass
			/// </summary>
			public const int IDC_APPSTARTING = 32650;

			/// <summary>
			/// Arrow with question mark
			/// </summary>
			public const int IDC_HELP = 32651;

			public const int OCR_APPSTARTING = 32650;
			public const int OCR_NORMAL = 32512;
			public const int OCR_CROSS = 32515;
			public const int OCR_HAND = 32649;
			public const int OCR_HELP = 32651;
			public const int OCR_IBEAM = 32513;
			public const int OCR_NO = 32648;
			public const int OCR_SIZEALL = 32646;
			public const int OCR_SIZENESW = 32643;
			public const int OCR_SIZENS = 32645;
			public const int OCR_SIZENWSE = 32642;
			public const int OCR_SIZEWE = 32644;
			public const int OCR_UP = 32516;
			public const int OCR_WAIT = 32514;

		}
    }
}
