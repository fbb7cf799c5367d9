/*
 * Shows a window sized to the target display that draws an ellipse (EllipseGeometry1), a stroked
 * rim around it (Path2 over EllipseGeometry2) and a close button, and lets pens, touches or the
 * mouse move or resize that ellipse. Input arrives through the IPenTouchEventListener methods,
 * which resolve the pen and forward to OnTouchDown, OnTouchMove and OnTouchUp. Touch down records
 * the drag start, pen, starting bounds and mode in shared nullable fields. Touch move feeds them
 * to TransformSpotLight, and touch up clears them. Every new rectangle ends in SetBounds, which
 * clamps the radii and places the close button. A 100 ms timer started on load keeps this window's
 * z-order relative to the owner's dialogs, and display changes rescale the ellipse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Utility;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;
using WpfApplicationFramework.View.Utility;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;

namespace WhiteBoard.View.Dialog {
	/// <summary>
	/// SpotLightDialog.xaml の相互作用ロジック
	/// </summary>
	internal partial class SpotLightDialog : ViewWindowBase,
		IPenTouchEventListener {
		/// <summary>
		/// Smallest spotlight radius in screen pixels; the constructor divides it by the horizontal
		/// DPI scale to get MinRadius.
		/// </summary>
		public const int MIN_RADIUS = 50;

		/// <summary>
		/// Radius limits in DIPs. MaxRadiusX/Y are half the display width/height, so the ellipse's
		/// box never exceeds the display; ChangeWindowBounds recomputes them after a resolution
		/// change.
		/// </summary>
		private readonly int MinRadius;
		private int MaxRadiusX;
		private int MaxRadiusY;

		/// <summary>
		/// Counter behind SetEnabled; 1 means enabled, and reaching 0 disables the window.
		/// </summary>
		private int _enabledRefCount = 1;
		/// <summary>
		/// Drag state, all set together on touch down and cleared together on touch up by the same
		/// pen; _dragStartPos being non-null is what IsDragging reports.
		/// </summary>
		private Point? _dragStartPos;
		private PenID? _dragPenId;
		private SelectionHandleType? _dragMode;
		private Rect? _initialBounds;
		private DispatcherTimer _timer;
		/// <summary>
		/// Last known primary display bounds, compared in OnDisplayChange to detect a size change.
		/// </summary>
		private System.Drawing.Rectangle _curScreenBounds;
		/// <summary>
		/// Set on every touch down so the next touch up re-activates the owner's drawing form on
		/// Windows 7.
		/// </summary>
		private bool _touchUpDeavtivate = false;

		/// <summary>
		/// initialBounds arrives in pixels and is divided by the DPI scale to DIPs. For example, at
		/// scale 1.25 a 400-pixel width becomes 320.
		/// </summary>
		public SpotLightDialog(MainWindow window, Rect initialBounds) {
			this.Owner = window;

			InitializeComponent();

			// 現在の解像度から、スポットライト用のDPIの値を計算する
			double horzDPIScale;
			double vertDPIScale;
			DPIUtil.GetDPIScale(out horzDPIScale, out vertDPIScale);
			initialBounds.X /= horzDPIScale;
			initialBounds.Y /= vertDPIScale;
			initialBounds.Width /= horzDPIScale;
			initialBounds.Height /= vertDPIScale;

			var displayBounds = ApplicationModel.TargetDisplay.Bounds;
			// MinRadius and MaxRadiusX/Y must be set before SetBounds below, which clamps against
			// them. For example, at scale 1.25 on a 1920x1080 display, MinRadius is 40, MaxRadiusX
			// is 768 and MaxRadiusY is 432.
			MinRadius = (int)(MIN_RADIUS / horzDPIScale); // スポットライトの移動を半径最小値以下にしない
			MaxRadiusX = (int)(displayBounds.Width / horzDPIScale) / 2;
			MaxRadiusY = (int)(displayBounds.Height / vertDPIScale) / 2;

			SetBounds(initialBounds);

			_curScreenBounds = DisplayUtil.GetPrimaryDisplay().Bounds;
		}

		#region override members

		protected override void OnSourceInitialized(EventArgs e) {
			base.OnSourceInitialized(e);

			HookWndProc(true);
		}

		protected override void OnLoaded(object sender, RoutedEventArgs e) {
			base.OnLoaded(sender, e);

			EnableToggleTouchEffect(false);

			#region DWMが無効な場合の処理
			// Falls back to software rendering when desktop composition is off; any exception from
			// the check is ignored and leaves the render mode as it was.
			try {
				if (PInvokeUtil.DwmIsCompositionEnabled() == false) {
					// ここでRenderModeをSoftwareOnlyにしているが、かなり遅い。
					this.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
				}
			}
			catch (Exception) {
			}
			#endregion

			// タッチパネルの登録
			var penTouchMonitor = ServiceProvider.Default.GetService<IPenTouchMonitor>(
				"WhiteBoard.Model.Service.PenTouchMonitor");
			// Registers this window with the touch monitor; OnClosed unregisters it.
			if (penTouchMonitor != null) {
				penTouchMonitor.RegsterTouchWindow(new Win32Window(this), false);
			}

			// スポットライトの位置を修正する
			var displayBounds = ApplicationModel.TargetDisplay.Bounds;
			double horzDPIScale;
			double vertDPIScale;
			DPIUtil.GetDPIScale(out horzDPIScale, out vertDPIScale);
			// Covers the whole target display, converting its pixel bounds to DIPs the same way as
			// the constructor.
			this.Left = displayBounds.X / horzDPIScale;
			this.Top = displayBounds.Y / vertDPIScale;
			this.Width = displayBounds.Width / horzDPIScale;
			this.Height = displayBounds.Height / vertDPIScale;

			// スポットライト表示時にインク描画の有効サーフェース入れ替えを遅延
			if (System.Environment.OSVersion.IsWindows7()) {
				// Deactivation is queued with BeginInvoke so it runs after the current load
				// processing; OnTouchUp re-activates it.
				var owner = Owner as MainWindow;
				if (owner != null)
					this.Dispatcher.BeginInvoke((Action)(() => { owner.ActivateDrawingForm(false); }));
			}

			// Every 100 ms at Background priority, re-applies z-order: this window relative to the
			// text property dialog, and each menu's sub-menu panel relative to this window.
			_timer = new DispatcherTimer(
				TimeSpan.FromMilliseconds(100),
				DispatcherPriority.Background,
				(s, ev) => {
					var owner = this.Owner as MainWindow;
					if (owner != null) {
						// スクリーンショット表示領域であるTextPropertyDialogの後ろに配置
						SetOverZOrder(owner.TextPropertyDialog);

						// サブメニューが表示中の場合はVisibleを強制
						SetUnderZOrder(owner._menuL.SubMenuPanel);
						SetUnderZOrder(owner._menuR.SubMenuPanel);
						SetUnderZOrder(owner._menuDesktop.SubMenuPanel);

						// Captureと録画の位置がわからなくなるので、それらの直上のスタックトップを記録
						var swt = PInvokeUtil.GetWindow(Win32Window.GetWindowHandle(this), PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV);
						// Walks upward from the window directly above this one (GW_HWNDPREV), and
						// re-orders the capture, recorder and education dialogs only if they are
						// found above this window.
						var hwndCapture = Win32Window.GetWindowHandle(owner.CaptureDialog);
						var hwndRec = Win32Window.GetWindowHandle(owner.RecorderDialog);
						var hwndEdu = Win32Window.GetWindowHandle(owner.EducationToolsDialog);
						for (; swt != IntPtr.Zero; swt = PInvokeUtil.GetWindow(swt, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV)) {
							if (swt == hwndCapture) {
								SetUnderZOrder(owner.CaptureDialog);
							}
							else if (swt == hwndRec) {
								SetUnderZOrder(owner.RecorderDialog);
							}
							else if (swt == hwndEdu) {
								SetUnderZOrder(owner.EducationToolsDialog);
							}
						}
					}
				}, this.Dispatcher);
		}

		/// <summary>
		/// Stops the z-order timer and asks the owner to close the dialog.
		/// </summary>
		protected override void OnUnloaded(object sender, RoutedEventArgs e) {
			if (_timer != null) {
				_timer.Stop();
				_timer = null;
			}
			var owner = this.Owner as MainWindow;
			if (owner != null) {
				owner.CloseSpotLightDialog();
			}
		}

		protected override void OnClosed(EventArgs e) {
			// タッチパネルの登録解除
			var penTouchMonitor = ServiceProvider.Default.GetService<IPenTouchMonitor>(
			  "WhiteBoard.Model.Service.PenTouchMonitor");
			if (penTouchMonitor != null) {
				penTouchMonitor.UnregsterTouchWindow(new Win32Window(this));
			}

			base.OnClosed(e);
		}

		/// <summary>
		/// ウィンドウ メッセージを処理します。
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="msg"></param>
		/// <param name="wParam"></param>
		/// <param name="lParam"></param>
		/// <param name="handled"></param>
		/// <returns></returns>
		protected override IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
			// Every WM_SYSCOMMAND returns zero without reaching base.WndProc; only the screensaver
			// command is also marked handled.
			const int WM_SYSCOMMAND = 0x0112;
			const int SC_SCREENSAVE = 0xF140;

			if (msg == WM_SYSCOMMAND) {
				if (wParam.ToInt32() == SC_SCREENSAVE)
					handled = true;

				return IntPtr.Zero;
			}

			return base.WndProc(hWnd, msg, wParam, lParam, ref handled);
		}

		protected override void OnDisplayChange(System.Drawing.Size newSize, int bpp) {
			base.OnDisplayChange(newSize, bpp);
			try {
				// Reacts only when the size differs, keeping the old location; the cache is
				// updated even when ChangeWindowBounds returns early for a too-small resolution,
				// and any exception is swallowed.
				if (newSize != _curScreenBounds.Size) {
					var oldBounds = _curScreenBounds;
					var newBounds = new System.Drawing.Rectangle(
						_curScreenBounds.Location, newSize);

					this.ChangeWindowBounds(newBounds, oldBounds);

					_curScreenBounds = newBounds;
				}
			}
			catch (Exception) {
			}
		}

		#endregion

		#region event handlers

		/// <summary>
		/// Keeps RectangleGeometry covering the whole client area in DIPs.
		/// </summary>
		private void SpotLightDialog_SizeChanged(object sender, SizeChangedEventArgs e) {
			this.RectangleGeometry.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e) {
			var owner = this.Owner as MainWindow;
			owner.CloseSpotLightDialog();
		}

		#endregion

		#region IPenTouchEventListener members

		/// <summary>
		/// The sender must be the MainWindow whose DataContext supplies the pen; otherwise, or on
		/// any exception (including a null view model), the event reports false.
		/// </summary>
		bool IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e) {
			try {
				var mainWindow = sender as MainWindow;
				if (mainWindow == null)
					return false;

				var vmodel = mainWindow.DataContext as MainWindowViewModel;
				return OnTouchDown(vmodel.Pens.GetPen(e.PenID), e);
			}
			catch (Exception) {
				return false;
			}
		}

		bool IPenTouchEventListener.TouchUp(object sender, PenTouchEventArgs e) {
			try {
				var mainWindow = sender as MainWindow;
				if (mainWindow == null)
					return false;

				var vmodel = mainWindow.DataContext as MainWindowViewModel;
				return OnTouchUp(vmodel.Pens.GetPen(e.PenID), e);
			}
			catch (Exception) {
				return false;
			}
		}

		bool IPenTouchEventListener.TouchMove(object sender, PenTouchEventArgs e) {
			try {
				var mainWindow = sender as MainWindow;
				if (mainWindow == null)
					return false;

				var vmodel = mainWindow.DataContext as MainWindowViewModel;
				return OnTouchMove(vmodel.Pens.GetPen(e.PenID), e);
			}
			catch (Exception) {
				return false;
			}
		}

		#endregion

		#region properties

		/// <summary>
		/// Assigning directly resets the SetEnabled counter to 1 or 0 so later SetEnabled calls
		/// start from a known state.
		/// </summary>
		public new bool IsEnabled {
			get { return base.IsEnabled; }
			set {
				if (value == true) {
					_enabledRefCount = 1;
				}
				else {
					_enabledRefCount = 0;
				}
				base.IsEnabled = value;
			}
		}

		/// <summary>
		/// True from a touch down that did not land on a button until touch up by the same pen.
		/// </summary>
		public bool IsDragging {
			get { return _dragStartPos.HasValue; }
		}

		/// <summary>
		/// スポットライトの領域
		/// </summary>
		public Rect SpotLightBounds {
			get {
				Rect rect = new Rect();
				rect.X = EllipseGeometry1.Center.X - EllipseGeometry1.RadiusX;
				rect.Y = EllipseGeometry1.Center.Y - EllipseGeometry1.RadiusY;
				rect.Width = EllipseGeometry1.RadiusX * 2;
				rect.Height = EllipseGeometry1.RadiusY * 2;
				return rect;
			}
		}

		/// <summary>
		/// スポットライトの枠線の太さ
		/// </summary>
		public double SpotLightEdgeThickness {
			get { return Path2.StrokeThickness; }
		}

		#endregion

		#region public methods

		/// <summary>
		/// Counted enable. Starting at 1, SetEnabled(false) twice gives 0 then -1 and disables at
		/// 0; then SetEnabled(true) gives 0 and stays disabled, and a second SetEnabled(true)
		/// re-enables and returns the count to 1.
		/// </summary>
		public void SetEnabled(bool enabled) {
			// 設定データ受信中の動作
			if (enabled) {
				if (_enabledRefCount++ == 0) {
					base.IsEnabled = true;
				}
			}
			else {
				if (--_enabledRefCount == 0) {
					base.IsEnabled = false;
				}
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Registers the pen on the close button when the touch is inside its screen rectangle, so
		/// touch up can release it.
		/// </summary>
		private bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e) {
			var buttons = new ButtonBase[] { CloseButton };

			//押されたボタンのPenIDを記憶する
			foreach (var button in buttons) {
				if (button.IsEnabled == false)
					continue;

				var winRect = button.GetRectOnScreen();
				if (winRect.Contains(e.Location.ToWindowsPoint())) {
					button.AddButtonPressedPenId(e.PenID, null);
				}
			}

			//スポットライトの移動or拡大縮小の設定
			if (_dragStartPos == null) {
				// Only the first pen starts a drag; while _dragStartPos is set, other pens' touch
				// downs only affect buttons and menus.
				var dragStartPos = e.Location.ToWindowsPoint();
				_dragStartPos = dragStartPos;
				_dragPenId = penInfo.Id;
				_initialBounds = new Rect(
					EllipseGeometry1.Center.X - EllipseGeometry1.RadiusX,
					EllipseGeometry1.Center.Y - EllipseGeometry1.RadiusY,
					EllipseGeometry1.RadiusX * 2,
					EllipseGeometry1.RadiusY * 2);

				// A hit on the rim named Path2 starts a resize and hides the rim until touch up.
				// The quadrant chosen below is stored, but TransformSpotLight uses only whether
				// the mode is Move and recomputes the anchor from the start point.
				var rim = VisualExtensions.HitTest(this, e.GetPosition(this)) as System.Windows.Shapes.Path;
				if ((rim != null) && (rim.Name == "Path2")) {
					Path2.Visibility = Visibility.Hidden;
					if (dragStartPos.X <= EllipseGeometry1.Center.X) {
						if (dragStartPos.Y <= EllipseGeometry1.Center.Y) {
							_dragMode = SelectionHandleType.ResizeTopLeft;
						}
						else {
							_dragMode = SelectionHandleType.ResizeBottomLeft;
						}
					}
					else {
						if (dragStartPos.Y <= EllipseGeometry1.Center.Y) {
							_dragMode = SelectionHandleType.ResizeTopRight;
						}
						else {
							_dragMode = SelectionHandleType.ResizeBottomRight;
						}
					}
				}
				else {
					// A touch on any button cancels the drag just begun, so pressing Close does
					// not also move the ellipse.
					if (VisualExtensions.HitTest<ButtonBase>(this, e.GetPosition(this)) != null) {
						_dragStartPos = null;
						_dragPenId = null;
						_initialBounds = null;
					}
					else {
						_dragMode = SelectionHandleType.Move;
					}
				}
			}

			//メニューが開いていたら閉じる
			var mainWindow = this.Owner as MainWindow;
			if (mainWindow != null) {
				mainWindow.CloseSubMenu();
			}
			// Returns true for every touch, after closing any open sub-menu.
			_touchUpDeavtivate = true;

			return true;
		}

		/// <summary>
		/// Always returns false; it releases the pen from the close button and also clears mouse
		/// hover when the pen is the mouse.
		/// </summary>
		private bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e) {
			var buttons = new ButtonBase[] { CloseButton };

			//貯めていたPenIDを削除
			foreach (var button in buttons) {
				button.RemoveButtonPressedPenId(e.PenID);

				if (e.PenID.Type == PenIDType.Mouse) {
					button.RemoveMouseOverPenId(e.PenID);
				}
			}

			//ドラッグ終了の判定
			if (_dragPenId == penInfo.Id) {
				// Ends the drag only for the pen that started it and shows the rim again.
				_dragStartPos = null;
				_dragMode = null;
				_initialBounds = null;
				_dragPenId = null;
				Path2.Visibility = Visibility.Visible;
			}

			// Counterpart of the deactivation queued in OnLoaded; runs at most once per touch
			// down.
			if (_touchUpDeavtivate) {
				// スポットライト表示中はインク描画の有効サーフェースを切り替え
				// NOTE: レンダーモードが変化しているものの、InkCanvasは自動的に追従しないことが判明
				if (System.Environment.OSVersion.IsWindows7()) {
					var owner = Owner as MainWindow;
					if (owner != null)
						owner.ActivateDrawingForm(true);
				}
				_touchUpDeavtivate = false;
			}

			return false;
		}

		/// <summary>
		/// TouchMoveで行われる処理
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e) {
			// Clears hover highlights on the owner and its dialogs on every move, then re-applies
			// hover on the close button per pen.
			var mainWindow = this.Owner as MainWindow;
			//メニュー開放中のmouseOver解除
			if (mainWindow != null) {
				mainWindow.ClearMouseOver();
				if (mainWindow.CaptureDialog != null) {
					mainWindow.CaptureDialog.ClearButtonHilight();
				}
				if (mainWindow.RecorderDialog != null) {
					mainWindow.RecorderDialog.ClearButtonHilight();
				}
				if (mainWindow.EducationToolsDialog != null) {
					mainWindow.EducationToolsDialog.ClearButtonHilight();
				}
			}

			var buttons = new ButtonBase[] { CloseButton };
			//mouseOver関連
			foreach (var button in buttons) {
				var winRect = button.GetRectOnScreen();

				if (winRect.Contains(e.Location.ToWindowsPoint()) && button.IsEnabled) {
					button.AddMouseOverPenId(e.PenID);
				}
				else {
					button.RemoveMouseOverPenId(e.PenID);
				}
			}

			//誰がスポットライトを操作中なのか指定
			if (_dragPenId == penInfo.Id) {
				//ドラッグ中であれば
				if (_dragStartPos != null && _initialBounds != null) {
					// Always transforms from the fixed start point and starting bounds, not the
					// previous move, so each move recomputes the whole change.
					TransformSpotLight(_dragStartPos.Value, e.Location.ToWindowsPoint(), _initialBounds.Value, _dragMode.Value);
				}
			}

			return true;
		}

		public void ClearButtonHilight() {
			var buttons = new ButtonBase[]{
				CloseButton,
			};

			foreach (var button in buttons) {
				button.ClearHilight();
			}
		}

		/// <summary>
		/// Reports true on the close button or anywhere outside the ellipse; false when hidden or
		/// inside the ellipse.
		/// </summary>
		public bool InRange(Point pos) {
			if (!IsVisible)
				return false;

			// DPI値が映るように修正
			double horzDPIScale;
			double vertDPIScale;
			DPIUtil.GetDPIScale(out horzDPIScale, out vertDPIScale);
			// pos arrives in pixels and is converted to DIPs to match the ellipse and button
			// coordinates.
			pos.X /= horzDPIScale;
			pos.Y /= vertDPIScale;

			Rect rect = VisualTreeHelper.GetDescendantBounds(this.CloseButton);
			rect = this.CloseButton.TransformToAncestor(this).TransformBounds(rect);
			if (rect.Contains(pos)) {
				return true;
			}
			else {
				// GDI+ path containment is used for the point-in-ellipse test.
				using (var path = new System.Drawing.Drawing2D.GraphicsPath()) {
					path.AddEllipse(
							(float)(EllipseGeometry1.Center.X - EllipseGeometry1.RadiusX),
							(float)(EllipseGeometry1.Center.Y - EllipseGeometry1.RadiusY),
							(float)EllipseGeometry1.RadiusX * 2,
							(float)EllipseGeometry1.RadiusY * 2);
					return (!path.IsVisible(pos.ToDrawingPoint()));
				}
			}
		}

		#region 移動と拡大縮小の処理、EllipseGeometryにBoundsの生成、Close表示位置調整

		/// <summary>
		/// Positions arrive in pixels and initialBounds in DIPs. All pixel values are divided by
		/// the DPI scale first, then the result always goes through SetBounds.
		/// </summary>
		private void TransformSpotLight(Point startPos, Point curPos,
		  Rect initialBounds, SelectionHandleType mode) {
			double horzDPIScale;
			double vertDPIScale;
			DPIUtil.GetDPIScale(out horzDPIScale, out vertDPIScale);

			System.Drawing.Rectangle displayArea = ApplicationModel.TargetDisplay.Bounds;
			Rect bounds = initialBounds;

			displayArea.X = (int)(displayArea.X / horzDPIScale);
			displayArea.Y = (int)(displayArea.Y / vertDPIScale);
			displayArea.Width = (int)(displayArea.Width / horzDPIScale);
			displayArea.Height = (int)(displayArea.Height / vertDPIScale);
			curPos.X /= horzDPIScale;
			curPos.Y /= vertDPIScale;
			startPos.X /= horzDPIScale;
			startPos.Y /= vertDPIScale;

			//ドラッグを始めた位置から、ドラック中のカーソル位置までの距離を出す
			double dragDistX = curPos.X - startPos.X;
			// The drag offset in DIPs drives both moving and resizing.
			double dragDistY = curPos.Y - startPos.Y;

			//スポットライトの移動は右下が基準
			if (mode.IsMove()) {
				// A move only shifts the box; ReviseBoundsPosition then keeps its center on the
				// display.
				bounds.X = initialBounds.X + dragDistX;
				bounds.Y = initialBounds.Y + dragDistY;
				ReviseBoundsPosition(ref bounds);
			}
			else {
				//拡大縮小する際の場所のタイプを設定
				Point diagonalType;

				// The anchor is the edge opposite the start point: starting right of center
				// anchors the left edge, starting below center anchors the top edge.
				var center = initialBounds.Center();
				//移動の場合は始めドラッグした位置を基準にして保存
				diagonalType = new Point() {
					X = startPos.X >= center.X ? initialBounds.Left : initialBounds.Right,
					Y = startPos.Y >= center.Y ? initialBounds.Top : initialBounds.Bottom
				};

				#region X
				// 横位置を計算
				double ratioX = Math.Abs(curPos.X - diagonalType.X) / Math.Abs(startPos.X - diagonalType.X);
				// A positive product means the pointer is still on the same side of the anchor as
				// the start, so the box scales by ratioX. For example, with X=100 and W=200, a
				// start at 290 anchors 100, and a move to 390 gives ratio 290/190 ≈ 1.53 and width
				// ≈ 305 with X unchanged.
				if ((curPos.X - diagonalType.X) * (startPos.X - diagonalType.X) > 0) {
					// 拡大
					bounds.Width = Math.Min(Math.Max((bounds.Width * ratioX), MinRadius * 2), MaxRadiusX * 2);
					// When the anchor is the right edge (compared as truncated integers), X is
					// recomputed so the right edge stays fixed.
					if ((int)diagonalType.X != (int)initialBounds.X) {
						bounds.X = initialBounds.Right - bounds.Width;
					}
				}
				else {
					// 縮小
					bounds.Width = bounds.Width * ratioX + MinRadius * 2;
					// The pointer has crossed the anchor: width becomes the scaled distance plus
					// twice MinRadius, and X is placed so the box sits against the anchor by that
					// minimum.
					if ((int)diagonalType.X != (int)initialBounds.X) {
						bounds.X = diagonalType.X - MinRadius * 2;
					}
					else {
						bounds.X = initialBounds.Left + MinRadius * 2 - bounds.Width;
					}
				}
				// 縮小されすぎたら元に戻す
				//  Boundsを再設定するため移動もあわせて行われているが
				//  X軸のみ移動の場合は問題ないのでそのままにしておく
				if (bounds.X < -bounds.Width / 2 ||
					bounds.X + bounds.Width > displayArea.Width + bounds.Width / 2) {
					// If the box reaches more than half its width past either side of the display,
					// X and width revert to the ellipse's current bounds, not the starting ones.
					var orgBound = GetBounds();
					bounds.X = orgBound.X;
					bounds.Width = orgBound.Width;
				}
				#endregion

				#region Y
				//縦位置を計算
				double ratioY = Math.Abs(curPos.Y - diagonalType.Y) / Math.Abs(startPos.Y - diagonalType.Y);
				// Vertical pass, the same rules as the horizontal one, using Height, Y, the
				// Top/Bottom anchor and MaxRadiusY.
				if ((curPos.Y - diagonalType.Y) * (startPos.Y - diagonalType.Y) > 0) {
					//拡大
					bounds.Height = Math.Min(Math.Max((bounds.Height * ratioY), MinRadius * 2), MaxRadiusY * 2);
					if ((int)diagonalType.Y != (int)initialBounds.Y) {
						bounds.Y = initialBounds.Bottom - bounds.Height;
					}
				}
				else {
					//縮小
					bounds.Height = bounds.Height * ratioY + MinRadius * 2;
					if ((int)diagonalType.Y != (int)initialBounds.Y) {
						bounds.Y = diagonalType.Y - MinRadius * 2;
					}
					else {
						bounds.Y = initialBounds.Top + MinRadius * 2 - bounds.Height;
					}
				}
				// 縮小されすぎたら元に戻す
				if (bounds.Y < -bounds.Height / 2 ||
					bounds.Y + bounds.Height > displayArea.Height + bounds.Height / 2) {
					var orgBound = GetBounds();
					bounds.Y = orgBound.Y;
					bounds.Height = orgBound.Height;
				}
				#endregion

			}
			SetBounds(bounds);
		}

		private Rect GetBounds() {
			Rect rect = new Rect();
			rect.X = EllipseGeometry1.Center.X - EllipseGeometry1.RadiusX;
			rect.Y = EllipseGeometry1.Center.Y - EllipseGeometry1.RadiusY;
			rect.Width = EllipseGeometry1.RadiusX * 2;
			rect.Height = EllipseGeometry1.RadiusY * 2;
			return rect;
		}

		private void SetBounds(Rect bounds) {
			// Every size passes through here. Width and height are clamped to [2*MinRadius,
			// 2*MaxRadius], so a 30-DIP request with MinRadius 40 becomes 80.
			bounds.Width = Math.Min(Math.Max(bounds.Width, MinRadius * 2), MaxRadiusX * 2);
			bounds.Height = Math.Min(Math.Max(bounds.Height, MinRadius * 2), MaxRadiusY * 2);
			this.EllipseGeometry1.RadiusX = bounds.Width / 2;
			this.EllipseGeometry1.RadiusY = bounds.Height / 2;
			this.EllipseGeometry1.Center = bounds.Center();

			// The rim ellipse is the spotlight radius plus half the stroke minus one; with a
			// thickness of 10 it is 4 DIPs larger.
			double halfThickness = Path2.StrokeThickness / 2 - 1;
			this.EllipseGeometry2.RadiusX = EllipseGeometry1.RadiusX + halfThickness;
			this.EllipseGeometry2.RadiusY = EllipseGeometry1.RadiusY + halfThickness;
			this.EllipseGeometry2.Center = EllipseGeometry1.Center;

			Rect displayArea = ApplicationModel.TargetDisplay.Bounds.ToRect();
			double horzDPIScale;
			double vertDPIScale;
			DPIUtil.GetDPIScale(out horzDPIScale, out vertDPIScale);

			// The display rectangle is converted to DIPs and truncated to whole numbers, as
			// elsewhere in this class.
			displayArea.X = (int)(displayArea.X / horzDPIScale);
			displayArea.Y = (int)(displayArea.Y / vertDPIScale);
			displayArea.Width = (int)(displayArea.Width / horzDPIScale);
			displayArea.Height = (int)(displayArea.Height / vertDPIScale);

			//closeButtonの表示位置を決めるための場所
			Rect closeButtonPosition
			  = new Rect(0, 0, CloseButton.Width, CloseButton.Height);
			//スポットライトのBounds位置から見た(子供の場所だと思ってくれればよい)
			for (int i = 0; i < 4; i++) {
				// Tries top-right, bottom-right, top-left and bottom-left corners in that order.
				// When the box is under 210 DIPs in a dimension, the button moves outside the box
				// by its own size on that axis. The first position fully on the display wins; if
				// none fits, the bottom-left candidate is used.
				if (i == 0) {
					closeButtonPosition.X = bounds.Right - CloseButton.Width;
					closeButtonPosition.Y = bounds.Top;
					if (bounds.Width < 210) {
						closeButtonPosition.X += CloseButton.Width;
					}
					if (bounds.Height < 210) {
						closeButtonPosition.Y -= CloseButton.Height;
					}
				}
				else if (i == 1) {
					closeButtonPosition.X = bounds.Right - CloseButton.Width;
					closeButtonPosition.Y = bounds.Bottom - CloseButton.Height;
					if (bounds.Width < 210) {
						closeButtonPosition.X += CloseButton.Width;
					}
					if (bounds.Height < 210) {
						closeButtonPosition.Y += CloseButton.Height;
					}
				}
				else if (i == 2) {
					closeButtonPosition.X = bounds.X;
					closeButtonPosition.Y = bounds.Y;
					if (bounds.Width < 210) {
						closeButtonPosition.X -= CloseButton.Width;
					}
					if (bounds.Height < 210) {
						closeButtonPosition.Y -= CloseButton.Height;
					}
				}
				else if (i == 3) {
					closeButtonPosition.X = bounds.X;
					closeButtonPosition.Y = bounds.Bottom - CloseButton.Height;
					if (bounds.Width < 210) {
						closeButtonPosition.X -= CloseButton.Width;
					}
					if (bounds.Height < 210) {
						closeButtonPosition.Y += CloseButton.Height;
					}
				}

				//画面内に収まっていたら決定
				if (displayArea.Contains(closeButtonPosition)) {
					break;
				}
			}
			Canvas.SetLeft(this.CloseButton, closeButtonPosition.Left);
			Canvas.SetTop(this.CloseButton, closeButtonPosition.Top);
		}

		private void ReviseBoundsPosition(ref Rect bounds) {
			//DisplayAreaを用意
			System.Drawing.Rectangle displayArea = ApplicationModel.TargetDisplay.Bounds;
			double horzDPIScale;
			double vertDPIScale;
			DPIUtil.GetDPIScale(out horzDPIScale, out vertDPIScale);
			displayArea.X = (int)(displayArea.X / horzDPIScale);
			displayArea.Y = (int)(displayArea.Y / vertDPIScale);
			displayArea.Width = (int)(displayArea.Width / horzDPIScale);
			displayArea.Height = (int)(displayArea.Height / vertDPIScale);

			//EllipseGeometry1.Centerがディスプレイからはみ出ないように値調整
			double displayLeftBorder = displayArea.Left - EllipseGeometry1.RadiusX;
			double displayTopBorder = displayArea.Top - EllipseGeometry1.RadiusY;
			double displayRightBorder = displayArea.Right - EllipseGeometry1.RadiusX;
			double displayBottomBorder = displayArea.Bottom - EllipseGeometry1.RadiusY;

			bounds.X = Math.Min(Math.Max(bounds.X, displayLeftBorder), displayRightBorder);
			bounds.Y = Math.Min(Math.Max(bounds.Y, displayTopBorder), displayBottomBorder);
		}

		private void ReviseBoundsSize(ref Rect bounds) {
			//DisplayAreaを用意
			System.Drawing.Rectangle displayArea = ApplicationModel.TargetDisplay.Bounds;

			Point base2 = bounds.Center();
			if (base2.X < displayArea.Left) {
				bounds.Width = (displayArea.Left - bounds.Left) * 2;
			}
			else if (base2.X > displayArea.Right) {
				double dif = bounds.Right - displayArea.Right;
				bounds.X = displayArea.Right - dif;
				bounds.Width = dif * 2;
			}

			if (base2.Y < displayArea.Top) {
				bounds.Height = (displayArea.Top - bounds.Top) * 2;
			}
			else if (base2.Y > displayArea.Bottom) {
				double dif = bounds.Bottom - displayArea.Bottom;
				bounds.Y = displayArea.Bottom - dif;
				bounds.Height = dif * 2;
			}
		}


		/// <summary>
		/// Passes the other window's handle as the window to move and this window's handle as the
		/// insert-after handle. The NOACTIVATE, NOMOVE and NOSIZE flags limit the call to a z-order
		/// change without activating either window.
		/// </summary>
		private void SetUnderZOrder(Visual visual) {
			if (visual != null) {
				//SpotlightのZ軸上での位置をvisualの下にする
				var thisHndl = Win32Window.GetWindowHandle(this);
				var visHndl = Win32Window.GetWindowHandle(visual);
				// BringWindowToTop は、自身の処理がフォアグラウンドで
				// ない場合はほとんど機能しない。

				// そのかわり、SetWindowPos で force=false にして、
				// 関係が確定しているウインドウ同士だけ入れ替えれば
				// スタックの構造は完全に守られる。
				// TOP にスタックさせようとすると（topmost=true の
				// ウインドウが表示されるかもしれないので）だめ。
				PInvokeUtil.SetWindowPos(visHndl, thisHndl, 0, 0, 0, 0
					, (uint)(PInvokeUtil.SWP.NOACTIVATE | PInvokeUtil.SWP.NOMOVE
					| PInvokeUtil.SWP.NOSIZE));
			}
		}

		private void SetOverZOrder(IntPtr hwnd) {
			if (hwnd != IntPtr.Zero) {
				//SpotlightのZ軸上での位置をvisualの上にする
				var thisHndl = Win32Window.GetWindowHandle(this);
				PInvokeUtil.SetWindowPos(thisHndl, hwnd, 0, 0, 0, 0
					, (uint)(PInvokeUtil.SWP.NOACTIVATE
					| PInvokeUtil.SWP.NOMOVE
					| PInvokeUtil.SWP.NOSIZE));
			}
		}

		/// <summary>
		/// Moves this window to sit directly after visual's window in z-order, with the same flags
		/// as SetUnderZOrder; a null visual does nothing.
		/// </summary>
		private void SetOverZOrder(Visual visual) {
			if (visual != null) {
				//SpotlightのZ軸上での位置をvisualの上にする
				var thisHndl = Win32Window.GetWindowHandle(this);
				var visHndl = Win32Window.GetWindowHandle(visual);
				PInvokeUtil.SetWindowPos(thisHndl, visHndl, 0, 0, 0, 0
					, (uint)(PInvokeUtil.SWP.NOACTIVATE
					| PInvokeUtil.SWP.NOMOVE
					| PInvokeUtil.SWP.NOSIZE));
			}
		}

		// 解像度変更時
		private void ChangeWindowBounds(
			System.Drawing.Rectangle newBounds, System.Drawing.Rectangle oldBounds) {
			// Resolutions below the application minimum are ignored, and the ellipse keeps its
			// size and position.
			var minimumDisplayResolution = ApplicationModel.MinimumDisplayResolution;
			if (newBounds.Width < minimumDisplayResolution.Width
			  || newBounds.Height < minimumDisplayResolution.Height) {
				return;
			}

			// The ellipse is scaled by the size ratio. For example, from 1920 to 1280 wide the
			// ratio is about 0.667, so X=900 and W=300 become 600 and 200.
			double ratioX = (double)newBounds.Width / oldBounds.Width;
			double ratioY = (double)newBounds.Height / oldBounds.Height;

			// DPI値が映るように修正
			double horzDPIScale;
			double vertDPIScale;
			DPIUtil.GetDPIScale(out horzDPIScale, out vertDPIScale);

			Rect bounds = GetBounds();
			bounds.X *= ratioX;
			bounds.Y *= ratioY;
			bounds.Width *= ratioX;
			bounds.Height *= ratioY;

			// A center pushed off the new bounds is placed on the nearest edge, so half the
			// ellipse stays visible.
			Point center = bounds.Center();
			if (center.X < newBounds.Left) {
				bounds.X = newBounds.Left - bounds.Width / 2;
			}
			else if (center.X > newBounds.Right) {
				bounds.X = newBounds.Right - bounds.Width / 2;
			}
			if (center.Y < newBounds.Top) {
				bounds.Y = newBounds.Top - bounds.Height / 2;
			}
			else if (center.Y > newBounds.Bottom) {
				bounds.Y = newBounds.Bottom - bounds.Height / 2;
			}

			// The window is resized to the new display in DIPs and the radius limits are
			// recomputed before SetBounds clamps against them.
			this.Left = newBounds.Left / horzDPIScale;
			this.Top = newBounds.Top / vertDPIScale;
			this.Width = newBounds.Width / horzDPIScale;
			this.Height = newBounds.Height / vertDPIScale;

			var displayBounds = ApplicationModel.TargetDisplay.Bounds.Size;
			this.MaxRadiusX = (int)(newBounds.Width / horzDPIScale) / 2;
			this.MaxRadiusY = (int)(newBounds.Height / vertDPIScale) / 2;

			SetBounds(bounds);
		}

		#endregion

		public System.Drawing.Bitmap CreateGdiplusBitmap(Color transColor) {
			var image = new RenderTargetBitmap(
				(int)this.ActualWidth, (int)this.ActualHeight,
				96.0, 96.0, PixelFormats.Pbgra32);

			// Rendered at 96 DPI over the window's actual size: Path1's fill over the whole area,
			// then the rim stroke, then the close button at its canvas position drawn through a
			// VisualBrush.
			var drawingVisual = new DrawingVisual();
			using (var context2 = drawingVisual.RenderOpen()) {
				context2.DrawRectangle(Path1.Fill, null,
					new Rect(0, 0, image.Width, image.Height));

				context2.DrawGeometry(null,
					new Pen(Path2.Stroke, Path2.StrokeThickness),
					EllipseGeometry2);

				var right = Canvas.GetLeft(CloseButton);
				var top = Canvas.GetTop(CloseButton);
				var vb = new VisualBrush(CloseButton);
				context2.DrawRectangle(vb, null,
					new Rect(right, top, CloseButton.ActualWidth, CloseButton.ActualHeight));
			}
			image.Render(drawingVisual);

			// Encodes to PNG and copies the decoded bitmap, so the returned System.Drawing.Bitmap
			// no longer depends on the disposed stream; the caller owns it.
			using (var os = new MemoryStream()) {
				var encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(image));
				encoder.Save(os);
				os.Seek(0, SeekOrigin.Begin);
				using (var source = new System.Drawing.Bitmap(os)) {
					return new System.Drawing.Bitmap(source);
				}
			}
		}

		#endregion

	}
}
