/*
 * Menu panels on the board canvas that take pen, touch and mouse input through
 * IPenTouchEventListener: each event goes first to any open submenu popup, then this panel
 * hit-tests its registered buttons to press, hover or click them, or starts a drag when a Border
 * is touched. Between a touch-down and its touch-up, _touchDownButtonDict remembers which button
 * each pen pressed, and _dragStartPos with _dragPenID tracks the single drag in progress. At most
 * one submenu Popup is open per panel; its child panel can open its own, forming the chain that
 * SubMenuPanel walks. A click fires only when a pen is released over the same button it pressed,
 * and not within 100 ms of its previous click.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using WhiteBoard.Model;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.Dialog;
using WhiteBoard.View.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.Messaging.Actions;
using WpfApplicationFramework.Messaging.Actions.IO;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;

namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// メニューパネル基底クラス
	/// </summary>
	class MenuPanelBase : UserControl, IPenTouchEventListener
	{
		#region 定数宣言

		/// <summary>
		/// ボタンを連打と認識しないインターバル
		/// </summary>
		public const int BUTTON_CLICK_IGNORE_INTERVAL = 100;

		#endregion 定数宣言

		#region フィールド

		/// <summary>
		/// Side the menu is docked to; it chooses the submenu popup placement and which board field
		/// stores the dragged position.
		/// </summary>
		public static readonly DependencyProperty MenuPositionProperty = DependencyProperty.Register(
			"MenuPosition", typeof(DrawingMenuPosition), typeof(MenuPanelBase), new UIPropertyMetadata(DrawingMenuPosition.None));

		/// <summary>
		/// Area the dragged menu is clamped to; submenus bind it to the view model's CanvasBounds.
		/// </summary>
		public static readonly DependencyProperty CanvasBoundsProperty = DependencyProperty.Register(
			"CanvasBounds", typeof(Rect), typeof(MenuPanelBase), new UIPropertyMetadata(new Rect()));

		/// <summary>
		/// Every touch handler looks pens up here by PenID, so it has to be set before input
		/// arrives.
		/// </summary>
		public static readonly DependencyProperty PensProperty = DependencyProperty.Register(
			"Pens", typeof(PenCollection), typeof(MenuPanelBase), new UIPropertyMetadata(null));

		/// <summary>
		/// When true, touching a Border in this panel does not start a drag.
		/// </summary>
		public static readonly DependencyProperty IsSubMenuProperty = DependencyProperty.Register(
			"IsSubMenu", typeof(bool), typeof(MenuPanelBase), new UIPropertyMetadata(false));

		/// <summary>
		/// Registered under the name "MoveBottomMargin" and read through the MoveBottomMargin
		/// property; dragging keeps this much room between the menu's bottom and the canvas bottom.
		/// </summary>
		public static readonly DependencyProperty MaxMovablePositionProperty = DependencyProperty.Register(
			"MoveBottomMargin", typeof(double), typeof(MenuPanelBase), new UIPropertyMetadata(0.0));

		/// <summary>
		/// ドラッグ開始通知イベント
		/// </summary>
		public static readonly RoutedEvent DragStartedEvent = EventManager.RegisterRoutedEvent("DragStarted"
			, RoutingStrategy.Direct, typeof(DragStartedEventHandler), typeof(MenuPanelBase));

		/// <summary>
		/// ドラッグ終了通知イベント
		/// </summary>
		public static readonly RoutedEvent DragCompletedEvent = EventManager.RegisterRoutedEvent("DragCompleted"
			, RoutingStrategy.Direct, typeof(DragCompletedEventHandler), typeof(MenuPanelBase));

		/// <summary>
		/// Filled only through AddMenuButton(s); hover updates, mouse-over clearing and
		/// GetMenuButton all go through this list rather than the visual tree.
		/// </summary>
		protected readonly List<MenuButtonBase> _buttons = new List<MenuButtonBase>();

		/// <summary>
		/// ボタンを押してる間ボタンを保持する
		/// </summary>
		protected Dictionary<PenID, MenuButtonBase> _touchDownButtonDict = new Dictionary<PenID, MenuButtonBase>();

		///  前回のボタンクリック時間を保持する
		private Dictionary<PenID, int> _clickTimeDict = new Dictionary<PenID, int>();

		/// <summary>
		/// ドラッグ開始位置
		/// </summary>
		protected Point? _dragStartPos;

		/// <summary>
		/// ドラッグ開始ペンID
		/// </summary>
		protected PenID? _dragPenID;

		/// <summary>
		/// Non-null while a submenu is open; OpenSubMenu refuses to open a second one, and
		/// CloseSubMenu sets it back to null.
		/// </summary>
		protected Popup _subMenuPopup;

		/// <summary>
		/// Pen tied to the open submenu, claimed in OnTouchUp's finally block by the first release
		/// after the popup appeared; CloseSubMenu(PenID) compares against it.
		/// </summary>
		private PenID? _openSubMenuPenID;

		/// <summary>
		/// Set only when the Opened handler disabled this dialog, so the Closed handler re-enables
		/// just the dialogs this panel turned off.
		/// </summary>
		private bool _disableCaptureDialog;

		/// <summary>
		/// Same bookkeeping as _disableCaptureDialog, for the recorder dialog.
		/// </summary>
		private bool _disableRecorderDialog;

		/// <summary>
		/// Same bookkeeping as _disableCaptureDialog, for the education tools dialog.
		/// </summary>
		private bool _disableEducationDialog;

		#endregion フィールド

		/// <summary>
		/// Windows XPかどうか
		/// </summary>
		private readonly bool _isWindowsXP;

		public MenuPanelBase()
		{
			// Resets per-pen state when the panel is hidden.
			IsVisibleChanged += MenuPanelBase_IsVisibleChanged;
			CursorUtil.SetDummyCursor(this);

			// Windows XPかどうかを事前に算出しておく
			_isWindowsXP = Environment.OSVersion.IsWindowsXP();
		}

		/// <summary>
		/// 表示状態が変化した時に必ず呼ばれます。
		/// </summary>
		private void MenuPanelBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only the change to hidden matters: a pen that is pressing, dragging or hovering when
			// the panel hides will never release over it, so its entries would otherwise stay
			// behind.
			if(!(bool)e.NewValue)
			{
				// すべての点をクリア
				_touchDownButtonDict.Clear();
				_dragStartPos = null;
				_dragPenID = null;
				foreach(var button in _buttons)
				{
					button.HoveredPenIDs.Clear();
					button.IsMouseOver = false;
				}
			}
		}

		/// <summary>
		/// サブメニューが開いたら
		/// </summary>
		private void SubMenuPopup_Opened(object sender, EventArgs e)
		{
			var popup = sender as Popup;
			if(popup == null) return;

			// While a submenu is open, the main window's tool dialogs that are currently enabled
			// are disabled, and flags record which ones.
			if(this.FindVisualAncestor<MainWindow>() is MainWindow mw)
			{
				if(mw.CaptureDialog != null && mw.CaptureDialog.IsEnabled)
				{
					mw.CaptureDialog.SetEnabled(false);
					_disableCaptureDialog = true;
				}
				if(mw.RecorderDialog != null && mw.RecorderDialog.IsEnabled)
				{
					mw.RecorderDialog.SetEnabled(false);
					_disableRecorderDialog = true;
				}
				if(mw.EducationToolsDialog != null && mw.EducationToolsDialog.IsEnabled)
				{
					mw.EducationToolsDialog.SetEnabled(false);
					_disableEducationDialog = true;
				}
			}

			// タッチ処理の外部サービスにサブメニューのウィンドウハンドルを登録して
			// サブメニューに対してのタッチダウンがタッチクライアントを認識するようにする
			var touchMonitor = ServiceProvider.Default.GetService<IPenTouchMonitor>(
				"WhiteBoard.Model.Service.PenTouchMonitor");
			// The wrapper is kept in popup.Tag so the Closed handler can unregister the same
			// window instance.
			if(touchMonitor != null) {
				var win32 = new Win32Window(popup.Child);
				popup.Tag = win32;
				touchMonitor.RegsterTouchWindow(win32, false);
			}

			// The handler detaches itself; OpenSubMenu builds a new Popup every time, so each
			// popup only needs it once.
			popup.Opened -= SubMenuPopup_Opened;
		}

		/// <summary>
		/// サブメニューが閉じたら
		/// </summary>
		private void SubMenuPopup_Closed(object sender, EventArgs e)
		{
			var popup = sender as Popup;
			if(popup == null) return;

			// Only dialogs flagged by the Opened handler are re-enabled; a dialog that was already
			// disabled stays disabled.
			if(this.FindVisualAncestor<MainWindow>() is MainWindow mw)
			{
				if(mw.CaptureDialog != null && this._disableCaptureDialog)
				{
					mw.CaptureDialog.SetEnabled(true);
					_disableCaptureDialog = false;
				}
				if(mw.RecorderDialog != null && this._disableRecorderDialog)
				{
					mw.RecorderDialog.SetEnabled(true);
					_disableRecorderDialog = false;
				}
				if(mw.EducationToolsDialog != null && this._disableEducationDialog)
				{
					mw.EducationToolsDialog.SetEnabled(true);
					_disableEducationDialog = false;
				}
			}

			// タッチ処理を行うクライアントの登録を解除する
			var touchMonitor = ServiceProvider.Default.GetService<IPenTouchMonitor>(
				"WhiteBoard.Model.Service.PenTouchMonitor");
			if(touchMonitor != null) {
				// Tag holds the wrapper only if the touch monitor existed when the popup opened.
				var win32 = popup.Tag as Win32Window;
				if(win32 != null) {
					touchMonitor.UnregsterTouchWindow(win32);
				}
			}

			// サブメニューのバインドを全てクリアする
			var subMenu = popup.Child as DrawingSubMenuPanel;
			if(subMenu != null)
			{
				// Removes the CanvasBounds and Pens bindings set in OpenSubMenu, so the closed
				// panel stops following the view model.
				BindingOperations.ClearAllBindings(subMenu);
			}

			popup.Closed -= SubMenuPopup_Closed;
			// Re-enables this panel each time one of its submenus closes.
			IsEnabled = true;
		}


		public DrawingMenuPosition MenuPosition
		{
			get { return (DrawingMenuPosition)GetValue( MenuPositionProperty ); }
			set { SetValue( MenuPositionProperty, value ); }
		}

		public Rect CanvasBounds
		{
			get { return (Rect)GetValue( CanvasBoundsProperty ); }
			set { SetValue( CanvasBoundsProperty, value ); }
		}

		public PenCollection Pens
		{
			get { return (PenCollection)GetValue( PensProperty ); }
			set { SetValue( PensProperty, value ); }
		}

		public bool IsSubMenu
		{
			get { return (bool)GetValue( IsSubMenuProperty ); }
			set { SetValue( IsSubMenuProperty, value ); }
		}
		
		/// <summary>
		/// 動的プロパティ：メニューをドラッグしたときに確保する下端の余白
		/// </summary>
		public double MoveBottomMargin
		{
			get { return (double)GetValue( MaxMovablePositionProperty ); }
			set { SetValue( MaxMovablePositionProperty, value ); }
		}

		#region IPenTouchEventListener インスタンス メソッド

		/// <summary>
		/// Each interface method wraps the matching virtual handler; any exception turns into
		/// false, the same result as an event this panel did not consume.
		/// </summary>
		bool IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e)
		{
			try
			{
				return OnTouchDown(sender, e);
			}
			catch (Exception)
			{
				return false;
			}
		}

		bool IPenTouchEventListener.TouchUp(object sender, PenTouchEventArgs e)
		{
			try
			{
				return OnTouchUp( sender, e );
			}
			catch (Exception)
			{
				return false;
			}
		}

		bool IPenTouchEventListener.TouchMove(object sender, PenTouchEventArgs e)
		{
			try
			{
				return OnTouchMove( sender, e );
			}
			catch (Exception)
			{
				return false;
			}
		}

		#endregion IPenTouchEventListener インスタンス メソッド

		#region イベント

		/// <summary>
		/// ドラッグ開始イベント
		/// </summary>
		public event DragStartedEventHandler DragStarted
		{
			add { AddHandler( DragStartedEvent, value ); }
			remove { RemoveHandler( DragStartedEvent, value ); }
		}

		/// <summary>
		/// ドラッグ終了イベント
		/// </summary>
		public event DragCompletedEventHandler DragCompleted
		{
			add { AddHandler( DragCompletedEvent, value ); }
			remove { RemoveHandler( DragCompletedEvent, value ); }
		}

		#endregion イベント

		#region プロテクテッド インスタンス メソッド

		/// <summary>
		/// Returns true when the press lands on a button or a drag surface and is consumed; a pen
		/// that is drawing, or a press on neither, returns false.
		/// </summary>
		protected virtual bool OnTouchDown(object sender, PenTouchEventArgs e)
		{
			// サブメニューが表示されている場合
			if (_subMenuPopup != null)
			{
				// The open submenu gets the event first; if it consumes it, this panel does
				// nothing more.
				var subMenu = _subMenuPopup.Child as IPenTouchEventListener;
				if (subMenu != null && subMenu.TouchDown(sender, e))
				{
					return true;
				}

				// サブメニューを開いたペン、またはタッチでのタッチダウンが
				// サブメニュー枠外にある場合
				if (_openSubMenuPenID == e.PenID && _subMenuPopup.Child != null || e.PenID.IsTouch)
				{
					// The submenu's screen rectangle is its screen origin plus its descendant
					// bounds size. The test runs for the pen that opened it or for any touch, and
					// a press outside that rectangle closes the submenu.
					Rect bounds = VisualTreeHelper.GetDescendantBounds(_subMenuPopup.Child);
					Point pos = _subMenuPopup.Child.PointToScreen(new Point(0, 0));
					Rect rect = new Rect(pos.X, pos.Y, bounds.Width, bounds.Height);
					if (!rect.Contains(e.Location.ToWindowsPoint()))
					{
						// サブメニューを閉じる
						CloseSubMenu();
					}
				}
			}

			InRange(e.Location.ToWindowsPoint());

			PenInfo pen = Pens.GetPen( e.PenID );
			Point pos2 = e.GetPosition(this);
			// ボタンを押して離した場合は必ず前回の保持値を削除する
			if( _touchDownButtonDict.ContainsKey(pen.Id) && !e.ObjectSelectSwitch )
			{
				// A stale press from this pen is dropped unless the object-select switch is held,
				// or a PB1 pen has Switch1 held; in those cases the earlier button stays recorded.
				if( e.PenGeneration != PenGeneration.PB1 || !e.Switch1 )
				{
					_touchDownButtonDict.Remove( pen.Id );
				}
			}

			// A new press by the dragging pen abandons its previous drag.
			if( _dragStartPos.HasValue && _dragPenID == pen.Id )
			{
				_dragStartPos = null;
				_dragPenID = null;
			}

			// A pen already drawing is ignored, so a stroke that passes over the menu is not taken
			// over by it.
			if( pen.IsDrawing )
			{
				return false;
			}

			if( e.TipSwitch )
			{
				// 消しゴムツールなら
				if( pen.Tool == DrawingTool.Eraser )
				{
					var mainWindowVM = DataContext as MainWindowViewModel;
					// 自動グルーピング対象のオブジェクトを確定しておく
					mainWindowVM.AutoGroupingObjectDecide( null );
				}

				// サーフェスのボタンならクリックしたことにして
				MenuButtonBase button = this.HitTest<MenuButtonBase>( pos2 );
				// Any tip press on a button is consumed and returns true, whether or not the
				// button ends up pressed.
				if( button != null )
				{
					// 消しゴムスイッチ用のボタンの場合、戻す
					if( button is ThicknessMenuButton )
					{
						(button as ThicknessMenuButton).IsPressedByEraserSwitch = false;
					}

					// スイッチ1が押されている場合は終了
					if( e.Switch1 )
					{
						// With Switch1 held the touch is swallowed, and no button is pressed.
						return true;
					}

					// ボタンタッチ時にサブメニュー上だったらボタン押さない
					if( _subMenuPopup != null )
					{
						// Compares the submenu's window rectangle with the button's last screen
						// MousePosition, which the move handlers keep updated; a touch that lands
						// on the submenu where it overlaps this button does not press the button.
						HwndSource hwnd = (HwndSource)PresentationSource.FromVisual( _subMenuPopup.Child );
						PInvokeUtil.RECT r;
						PInvokeUtil.GetWindowRect( new HandleRef( hwnd, hwnd.Handle ), out r );
						var subrect = new Rect( r.left, r.top, r.right - r.left, r.bottom - r.top );
						if( subrect.Contains( button.MousePosition ) )
						{
							// サブメニュー上だったらボタン押さない
							button = null;
						}
					}

					if( button != null )
					{
						button.IsPressed = true;
						// Records which button the pen pressed, so OnTouchUp can check that the
						// pen is released over the same one.
						_touchDownButtonDict.Add( pen.Id, button );
					}
					return true;
				}

				// ドラッグ処理（サーフェスならドラッグ開始）
				Border border = this.HitTest<Border>( pos2 );
				// A Border that is not a button counts as the panel's drag surface.
				if( border != null )
				{
					// Only top-level panels drag, and only one drag runs at a time; a second pen
					// touching a Border is consumed but starts nothing.
					if( !IsSubMenu && !_dragStartPos.HasValue )
					{
						_dragStartPos = pos2;
						_dragPenID = pen.Id;

						// ページリストが表示される場合は非表示にする
						if( sender is MainWindow )
						{
							( (MainWindow)sender ).PageThumbPanel.ThumbListOpenButtonL.ClearHilight();
							( (MainWindow)sender ).PageThumbPanel.ThumbListOpenButtonR.ClearHilight();
						}
						// The Direct routed event carries the pen id, so listeners know which pen
						// is dragging.
						RaiseEvent( new DragStartedEventArgs( pen.Id, DragStartedEvent ) );
					}
					return true;
				}
			}

			else if( e.NormalEraserSwitch )
			{
				// 自動グルーピング対象のオブジェクトを確定しておく
				var mainWindowVM = DataContext as MainWindowViewModel;
				// With the eraser switch, only ThicknessMenuButton reacts. IsPressedByEraserSwitch
				// marks how it was pressed, and a later tip press on any ThicknessMenuButton
				// clears that mark.
				mainWindowVM.AutoGroupingObjectDecide( e.PenID );

				// サーフェスのボタンならクリックしたことにして
				ThicknessMenuButton button = this.HitTest<ThicknessMenuButton>( pos2 );
				if( button != null )
				{
					button.IsPressed = true;
					button.IsPressedByEraserSwitch = true;
					_touchDownButtonDict.Add( pen.Id, button );
					return true;
				}
			}
			// Reached when the press hit neither a button nor a drag surface, or when no tip or
			// eraser switch was active.
			return false;
		}

		/// <summary>
		/// Ends a press: clicks the pressed button or finishes the drag, and in all cases clears
		/// this pen's press and drag state in the finally block.
		/// </summary>
		protected virtual bool OnTouchUp(object sender, PenTouchEventArgs e)
		{
			// サブメニューが表示されている場合
			if (_subMenuPopup != null)
			{
				var subMenu = _subMenuPopup.Child as IPenTouchEventListener;
				if (subMenu != null && subMenu.TouchUp(sender, e))
				{
					return true;
				}
			}

			PenInfo pen = Pens.GetPen( e.PenID );
			Point pos = e.GetPosition(this);

			// A drawing pen's release belongs to the canvas, not the menu.
			if( pen.IsDrawing )
			{
				return false;
			}

			MenuButtonBase button;
			int clickTime;

			try
			{
				// A click needs the pen to be released over the button it pressed; if it is
				// released elsewhere nothing runs, and the finally block forgets the press.
				if (_touchDownButtonDict.TryGetValue(pen.Id, out button))
				{
					MenuButtonBase hitTest = this.HitTest<MenuButtonBase>(pos);
					if (hitTest == button)
					{
						if (e.Switch1)
						{
							return true;
						}

						// On a pen's first click, clickTime is int.MaxValue, so the gap is huge
						// and the click runs; for example, a timestamp of 5000 gives about 2.1
						// billion.
						if (!_clickTimeDict.TryGetValue(e.PenID, out clickTime))
						{
							clickTime = int.MaxValue;
							_clickTimeDict.Add(e.PenID, e.Timestamp);
						}

						// ボタンが連打でないならボタンを実行する
						if(Math.Abs(e.Timestamp - clickTime) > BUTTON_CLICK_IGNORE_INTERVAL)
						{
							// ダイアログの表示位置を更新
							Point dispPosition = e.Location.ToWindowsPoint();
							// Every dialog's display position is set to the release point, so
							// whatever dialog the command opens appears near where the user
							// tapped.
							SelectionDialogAction.DisplayPosition = dispPosition;
							SelectionDialogAction.DisplayPosition = dispPosition;
							MessageBox.DisplayPosition = dispPosition;
							AppVersionDialog.DisplayPosition = dispPosition; // 初期表示する画面の座標 （前回表示画面ではなくて
							SettingDialog.DisplayPosition = dispPosition; // 同様
							FileSaveMsgDialog.DisplayPosition = dispPosition;// 同様
							PowerPointFileSaveMsgDialog.DisplayPosition = dispPosition;
							ScreenCaptureDialog.DisplayPosition = dispPosition;
							ScreenRecorderDialog.DisplayPosition = dispPosition;
							EducationToolsDialog.DisplayPosition = dispPosition;
							GestureHelpDialog.DisplayPosition = dispPosition;


							// Any open tooltip on the button is closed before its command runs.
							button.CloseToolTip();

							// ペンIDをコマンドが実行できるようにTagプロパティに登録
							button.Tag = e.PenID;

							var mw = sender as MainWindow;

							// Unfinished strokes or selections are completed before the command
							// runs, so none are left half-done on screen.
							if( sender is MainWindow && ( (MainWindow)sender ).DataContext is MainWindowViewModel )
							{
								// 未完成の線や範囲選択などが画面上に残らないように強制的に終了させる
								( ( MainWindowViewModel )( ( MainWindow )sender ).DataContext ).ForceCompleteDrawingObjects();
							} 

							// ページリストが表示される場合は非表示にする
							if( mw != null )
							{
								// Clears highlights on the thumbnail-list open buttons and on any
								// open tool dialog.
								mw.PageThumbPanel.ThumbListOpenButtonL.ClearHilight();
								mw.PageThumbPanel.ThumbListOpenButtonR.ClearHilight();
								if( mw.CaptureDialog != null )
								{
									mw.CaptureDialog.ClearButtonHilight();
								}
								if( mw.RecorderDialog != null )
								{
									mw.RecorderDialog.ClearButtonHilight();
								}
								if( mw.EducationToolsDialog != null )
								{
									mw.EducationToolsDialog.ClearButtonHilight();
								}
							}

							// Raises Click, then runs the button's command with the pen and the
							// menu side.
							button.RaiseEvent(new RoutedEventArgs(MenuButtonBase.ClickEvent, this));
							button.ExecuteCommand(e.PenID, MenuPosition);
						}
						// The timestamp is stored even for a click that was ignored. For example,
						// with clicks at 5000, 5080 and 5160, the last two are each 80 ms apart
						// (≤100) and both are skipped.
						_clickTimeDict[e.PenID] = e.Timestamp;
						if (e.PenID.IsTouch)
						{
							// For touch, the thread is blocked for 100 ms after each release on a
							// button.
							Thread.Sleep(BUTTON_CLICK_IGNORE_INTERVAL);
						}

						button.IsPressed = false;
					}
					// Reports the release as consumed whenever the pen had a pressed button, even
					// if no click ran.
					return true;
				}

				// Ends a drag: the dialog positions follow the release point, and DragCompleted
				// fires; the finally block clears the drag fields.
				if (_dragStartPos.HasValue && _dragPenID == pen.Id)
				{
					// ダイアログの表示位置を更新
					Point dispPosition = e.Location.ToWindowsPoint();
					SelectionDialogAction.DisplayPosition = dispPosition;
					SelectionDialogAction.DisplayPosition = dispPosition;
					MessageBox.DisplayPosition = dispPosition;
					AppVersionDialog.DisplayPosition = dispPosition; // 初期表示する画面の座標 （前回表示画面ではなくて
					SettingDialog.DisplayPosition = dispPosition; // 同様
					FileSaveMsgDialog.DisplayPosition = dispPosition;// 同様
					PowerPointFileSaveMsgDialog.DisplayPosition = dispPosition;
					ScreenCaptureDialog.DisplayPosition = dispPosition;
					ScreenRecorderDialog.DisplayPosition = dispPosition;
					EducationToolsDialog.DisplayPosition = dispPosition;
					GestureHelpDialog.DisplayPosition = dispPosition;

					RaiseEvent(new DragCompletedEventArgs(pen.Id, DragCompletedEvent));
					return true;
				}

				return false;
			}
			finally
			{
				// Runs on every return path, including the Switch1 early return, so this pen's
				// press and drag are always cleared.
				_touchDownButtonDict.Remove( pen.Id );
				if (_dragStartPos.HasValue && _dragPenID == pen.Id)
				{
					_dragStartPos = null;
					_dragPenID = null;
				}
				// The first release after a submenu opens (usually the tap that opened it) claims
				// it. Later releases leave it alone until CloseSubMenu resets it.
				if (_subMenuPopup != null && !_openSubMenuPenID.HasValue)
				{
					_openSubMenuPenID = e.PenID;
				}
				
				// A mouse has no lift-off, so its hover is dropped when the button is released.
				if (e.PenID.Type == PenIDType.Mouse)
				{
					// マウスの場合はタッチアップでボタンのマウスオーバー状態を解除する
					foreach (var menuButton in _buttons)
					{
						menuButton.MousePosition = e.Location.ToWindowsPoint();
						menuButton.HoveredPenIDs.Remove(pen.Id);
						menuButton.IsMouseOver = menuButton.HoveredPenIDs.Count > 0;
					}
				}
			}
		}

		/// <summary>
		/// Updates hover for every button, then moves the panel when this pen owns the drag;
		/// returns true when it consumes the move.
		/// </summary>
		protected virtual bool OnTouchMove(object sender, PenTouchEventArgs e)
		{
			// サブメニューが表示されている場合
			if (_subMenuPopup != null)
			{
				var subMenu = _subMenuPopup.Child as IPenTouchEventListener;
				if (subMenu != null && subMenu.TouchMove(sender, e))
				{
					return true;
				}
			}

			PenInfo pen = Pens.GetPen( e.PenID );
			Point pos = e.GetPosition(this);
			if( pen.IsDrawing )
			{
				return false;
			}

			// Windows XPの場合はここでペンタッチ時のタッチムーブを弾く
			if (_isWindowsXP && pen.IsSelecting)
			{
				// On Windows XP only, moves from a pen that is selecting are left unhandled.
				return false;
			}

			// 強制的にボタンがマウスオーバー状態になるのを防ぐ
			MenuButtonBase button = this.HitTest<MenuButtonBase>(pos);
			// The hover check is scoped to this panel: hovering over a button updates each
			// registered button, and anywhere else this pen's hover is cleared.
			if( button != null )
			{
				// スイッチ1が押されている場合はこのタッチムーブは処理しない
				if( e.Switch1 )
				{
					return true;
				}

				List<Rect> list = new List<Rect>();
				// Collects the window rectangles of the whole chain of nested submenus.
				for(MenuPanelBase subPopup = this.SubMenuPanel;
				    subPopup != null;
				    subPopup = subPopup.SubMenuPanel)
				{
					HwndSource hwnd = (HwndSource)PresentationSource.FromVisual( subPopup );
					PInvokeUtil.RECT r;
					PInvokeUtil.GetWindowRect( new HandleRef( hwnd, hwnd.Handle ), out r );
					list.Add( new Rect( r.left, r.top, r.right - r.left, r.bottom - r.top ) );
				}

				foreach( var btn in _buttons )
				{
					// Each button's MousePosition is kept in screen coordinates; OnTouchDown later
					// reads it for its submenu-overlap test.
					btn.MousePosition = e.Location.ToWindowsPoint();

					// サブメニューが開いているところを除外する
					foreach( var r in list )
					{
						// A pointer over any submenu window cancels the hover for this and every
						// later button in the loop.
						if( r.Contains( btn.MousePosition ) )
						{
							button = null;
							break;
						}
					}

					// 他の要素に隠れているボタンがマウスオーバー状態になるのを防ぐ
					if( button != null && button == btn )
					{
						// A button covered by another visible element is not hovered, even though
						// the hit test found it.
						if( !IsCanMouseOverButton( btn ) )
						{
							button = null;
						}
						else if( !btn.HoveredPenIDs.Contains( pen.Id ) )
						{
							btn.HoveredPenIDs.Add( pen.Id );
						}
					}
					else
					{
						btn.HoveredPenIDs.Remove( pen.Id );
					}

					// Hover is tracked per pen, so a button stays highlighted while any pen is
					// over it.
					btn.IsMouseOver = btn.HoveredPenIDs.Count > 0;
				}
			}
			else
			{
				// ボタン外ではホバーしてなかったことにする
				foreach( var button2 in _buttons )
				{
					button2.MousePosition = e.Location.ToWindowsPoint();
					button2.HoveredPenIDs.Remove( pen.Id );
					button2.IsMouseOver = button2.HoveredPenIDs.Count > 0;
				}
			}

			// A pen holding a button never drags.
			if( _touchDownButtonDict.ContainsKey( pen.Id ) )
			{
				return true;
			}

			// ドラッグ処理（y軸方向にドラッグ）
			if( _dragStartPos.HasValue && _dragPenID == pen.Id )
			{
				// メニューの上端の位置を下端の余白を考慮して制限する
				double menuPosition = Canvas.GetTop(this) + ( pos.Y - ( _dragStartPos.Value ).Y );
				// （上端 , ドラッグ後（y軸方向）の位置）
				var calcTop = CanvasBounds.Bottom - this.ActualHeight - MoveBottomMargin;
				// Because pos is measured in the panel's own coordinates, the grabbed point stays
				// under the pen. The new top is then clamped; with bounds 0–1080, height 600 and
				// margin 40, the top is limited to 0..440.
				menuPosition =Math.Max(Math.Min(menuPosition, calcTop), CanvasBounds.Top);

				// The vertical move is applied for every MenuPosition, including Upper.
				Canvas.SetTop(this, menuPosition);
				// 移動後の位置を現在のボードに保存する
				try
				{
					var currentBoard = (DataContext as MainWindowViewModel).CurrentBoard;
					// The desktop board keeps a single position whatever the side. Positions are
					// stored as int, and the tab position is set to -1.
					if( currentBoard.Type == DrawingBoardType.Desktop )
					{
						currentBoard.DesktopMenuPosition = (int)menuPosition;
						currentBoard.DesktopMenuTabPosition = -1;
					}
					else if( MenuPosition == DrawingMenuPosition.Left )
					{
						currentBoard.LeftMenuPosition = (int)menuPosition;
						currentBoard.LeftMenuTabPosition = -1;
					}
					else if( MenuPosition == DrawingMenuPosition.Right )
					{
						currentBoard.RightMenuPosition = (int)menuPosition;
						currentBoard.RightMenuTabPosition = -1;
					}
					else if( MenuPosition == DrawingMenuPosition.Upper )
					{
						// （左端 , ドラッグ後（x軸方向）の位置）
						double sideMargin = Canvas.GetLeft( this ) + ( pos.X - _dragStartPos.Value.X );
						// For the Upper bar, the pen's x movement is also clamped to the canvas
						// width; this horizontal offset is not saved on the board.
						var calcSide = CanvasBounds.Right - this.ActualWidth;
						sideMargin = Math.Max( Math.Min( sideMargin, calcSide ), CanvasBounds.Left );
						// （x軸方向に）Topバーを移動させる処理
						Canvas.SetLeft( this, sideMargin );
					}
				}
				catch( Exception excpt )
				{
					// A failure while saving is only written to debug output; the move on screen
					// has already happened.
					Debug.WriteLine( excpt.ToString());
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// 指定した座標がメニューの表示範囲内かを判定する
		/// </summary>
		public virtual bool InRange(Point pos)
		{
			// The descendant bounds are local, so they are shifted by the panel's canvas Left/Top
			// when it sits under the MainWindow.
			Rect bound =  VisualTreeHelper.GetDescendantBounds(this);

			//移動可能メニューだったら、オフセットをかけておく
			var mw = this.FindVisualAncestor<MainWindow>();
			if ( mw != null )
			{
				var offset = new Vector( Canvas.GetLeft( this ), Canvas.GetTop( this ) );
				bound.Offset( offset );
			}

			if ( bound.Contains( pos ) )
			{
				return true;
			}

			//サブメニューを開いている時はサブメニューのチェックをする
			if(InRangeSubMenu(pos))
			{
				// A point counts as inside if it falls on any open submenu.
				return true;
			}

			return false;
		}

		/// <summary>
		/// 指定した座標がメニューのサブメニューの表示範囲内かを判定する
		/// </summary>
		public virtual bool InRangeSubMenu(Point pos)
		{
			// Each level's point is converted to that submenu's own coordinates. Because InRange
			// also checks its own submenus, deeper levels are checked again by the parents.
			for(var submenu = SubMenuPanel;
				submenu != null;
				submenu = submenu.SubMenuPanel)
			{
				//スクリーン座標をサブメニューの座標に変換して判定する
				var screen_subMenu_pos = submenu.PointFromScreen(pos);
				if(submenu.InRange(screen_subMenu_pos)) //内側
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// タッチダウンをキャンセルするときに呼ばれます
		/// </summary>
		public virtual void CancelTouchDown()
		{
			// Closes the submenu and drops every pen's press and drag.
			CloseSubMenu();
			_touchDownButtonDict.Clear();

			_dragStartPos = null;
			_dragPenID = null;
		}

		/// <summary>
		/// マウスオーバー状態を解除します。ペンIDを指定しない場合は、すべての描画ペンによるマウスオーバーが解除される
		/// </summary>
		public virtual void ClearMouseOver(PenID? penId = null)
		{
			// With a pen given, only buttons that pen was hovering are reset, and their
			// IsMouseOver is forced off even if another pen still hovers.
			if (penId != null)
			{
				foreach (MenuButtonBase button in _buttons)
				{
					if (button.HoveredPenIDs.Remove(penId.Value))
					{
						//後処理
						button.IsPressed = false;
						button.IsMouseOver = false;
					}
				}
			}
			else
			{
				foreach (MenuButtonBase button in _buttons)
				{
					button.HoveredPenIDs.Clear();
					button.IsPressed = false;
					button.IsMouseOver = false;
				}
			}
			// The same clearing is passed on to the open submenu panel.
			if (_subMenuPopup != null)
			{
				var subMenu = _subMenuPopup.Child as DrawingSubMenuPanel;
				if (subMenu != null) subMenu.ClearMouseOver(penId);
			}
			
		}

		/// <summary>
		/// サブメニューを開きます
		/// </summary>
		public virtual void OpenSubMenu(SubMenuType type, FrameworkElement placementTarget, object parameter)
		{
			// サブメニューが開いている時はサブメニュー開かない
			if (_subMenuPopup != null) return;

			// 無効なボタンなら開かない
			if( placementTarget != null && !placementTarget.IsEnabled) return;

			MainWindowViewModel vm = DataContext as MainWindowViewModel;
			// ペンIDが登録されていれば自動グルーピング対象のオブジェクトを確定する
			if( placementTarget != null && placementTarget.Tag is PenID )
			{
				// OnTouchUp stores the pressing pen in the button's Tag before running its
				// command, so the pen can be recovered here.
				vm.AutoGroupingObjectDecide( (PenID)placementTarget.Tag );
			}

			// サブメニューを生成する
			DrawingSubMenuPanel subMenu = new DrawingSubMenuPanel(this)
			{
				DataContext = DataContext,
				MenuPosition = MenuPosition
			};
			// Sets what the submenu shows, using the type and parameter passed in.
			subMenu.SetSubMenuType(type, parameter);

			// ObservableCollectionではなくMVVMを利用する時は、動的にバインドした方がいい模様
			subMenu.SetBinding(CanvasBoundsProperty, new Binding()
			{
				Path = new PropertyPath( PropertySupport.ExtractPropertyName( () => vm.CanvasBounds ) )
			});
			// Binds the submenu's Pens to the view model's Pens; these bindings are removed again
			// in SubMenuPopup_Closed.
			subMenu.SetBinding(PensProperty, new Binding()
			{
				Path = new PropertyPath( PropertySupport.ExtractPropertyName( () => vm.Pens ) )
			});

			//幅や高さがInfinityとなったものを再度計測する
			subMenu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			
			// A menu docked left opens its submenu to the right of the button; any other side
			// opens it to the left.
			_subMenuPopup = new Popup
			{
				PlacementTarget = placementTarget,
				Placement = MenuPosition == DrawingMenuPosition.Left ? PlacementMode.Right : PlacementMode.Left,
				Child = subMenu,
				AllowsTransparency = true,
				PopupAnimation = PopupAnimation.Fade
			};
			// The fade animation is skipped when UI animation is turned off in the user settings.
			if( ! SettingModel.UserProperties.General.IsUIAnimationEnabled )
			{
				_subMenuPopup.PopupAnimation = PopupAnimation.None;
			}
			// Both handlers detach themselves after they run once.
			_subMenuPopup.Opened += SubMenuPopup_Opened;
			_subMenuPopup.Closed += SubMenuPopup_Closed;
			// Opening the popup raises Opened, which disables the dialogs and registers the popup
			// window for touch input.
			_subMenuPopup.IsOpen = true;
		}

		/// <summary>
		/// サブメニューを閉じます
		/// </summary>
		public virtual void CloseSubMenu()
		{
			// Nested submenus close first. The fade is turned off so the popup disappears at once,
			// and clearing IsOpen raises the Closed handler; the fields are then reset so a new
			// submenu can open.
			if (_subMenuPopup != null)
			{
				DrawingSubMenuPanel subMenu = _subMenuPopup.Child as DrawingSubMenuPanel;
				if (subMenu != null)
				{
					subMenu.CloseChildSubMenu(); // 入れ子になったサブメニューを再帰的に閉じる
				}

				_subMenuPopup.PopupAnimation = PopupAnimation.None;
				_subMenuPopup.IsOpen = false;
				_subMenuPopup = null;
				_openSubMenuPenID = null;
			}
		}

		/// <summary>
		/// 指定したペンIDに対応したサブメニューを閉じます
		/// </summary>
		public virtual void CloseSubMenu(PenID penId)
		{
			// Closes the submenu only if this pen opened it, or if a touch opened it (any pen may
			// then close it). An unclaimed popup, with a null id, stays open.
			if (_openSubMenuPenID == penId || (_openSubMenuPenID != null && _openSubMenuPenID.Value.IsTouch))
			{
				if (_subMenuPopup != null)
				{
					var subMenu = _subMenuPopup.Child as DrawingSubMenuPanel;
					if (subMenu != null)
					{
						subMenu.CloseChildSubMenu(); // 入れ子になったサブメニューを再帰的に閉じる
					}

					_subMenuPopup.PopupAnimation = PopupAnimation.None;
					_subMenuPopup.IsOpen = false;
					_subMenuPopup = null;
					_openSubMenuPenID = null;
				}
			}
		}

		#endregion プロテクテッド インスタンス メソッド

		#region プロテクテッド インスタンス プロパティ

		/// <summary>
		/// Null when no submenu is open or its child is not a MenuPanelBase.
		/// </summary>
		public MenuPanelBase SubMenuPanel
		{
			get
			{
				MenuPanelBase popup = null;
				if (_subMenuPopup != null)
				{
					popup = _subMenuPopup.Child as MenuPanelBase;
				}

				return popup;
			}
		}

		/// <summary>
		/// ドラッグ中かどうかを取得します
		/// </summary>
		public bool IsDragging
		{
			// True while any pen is dragging this panel.
			get { return _dragStartPos.HasValue; }
		}

		#endregion プロテクテッド インスタンス プロパティ

		#region プライベート インスタンス メソッド

		/// <summary>
		/// 指定した名前のボタンを取得する
		/// </summary>
		internal MenuButtonBase GetMenuButton(string name)
		{
			// Returns the first registered button with that name, or null if none matches.
			foreach (MenuButtonBase button in _buttons)
			{
				if (button.Name == name)
				{
					return button;
				}
			}

			return null;
		}

		/// <summary>
		/// メニューパネルに指定したメニューボタンを追加する
		/// </summary>
		/// <param name="button">メニューボタン</param>
		internal void AddMenuButton(MenuButtonBase button)
		{
			AddMenuButtons(new [] { button });
		}

		/// <summary>
		/// メニューパネルに指定したメニューボタンを追加する
		/// </summary>
		/// <param name="buttons">メニューボタン列</param>
		internal void AddMenuButtons(IEnumerable<MenuButtonBase> buttons)
		{
			// Buttons are not checked for duplicates; a button added twice is visited twice in
			// every loop.
			_buttons.AddRange(buttons);
		}

		#endregion プライベート インスタンス メソッド

		/// <summary>
		/// 指定したボタンが他の要素に隠れておらずマウスオーバー可能かを判定する
		/// </summary>
		/// <returns>true:マウスオーバー可,false:マウスオーバー不可</returns>
		internal bool IsCanMouseOverButton(MenuButtonBase button)
		{
			Debug.Assert(button != null, "button != null");
			Debug.Assert(this.Parent != null, "Parent != null");

			// 画面に配置されているすべてのメニューを対象に判定する
			Canvas canvas = null;	// 画面キャンバス
			FrameworkElement parent = this;// 自分の親
			// Looks for the Canvas that hosts the panel; if none is found, the button counts as
			// not covered.
			while (parent.Parent is Popup)
			{
				parent = ((MenuPanelBase)parent).Parent as FrameworkElement;
			}

			if (parent != null)
			{
				canvas = parent.Parent as Canvas;
			}

			if (canvas == null)
			{
				return true;
			}

			var outScreenButtonRect = GetRectOnScreen(button);
			// Each side shrinks by 0.5, so an element that merely touches an edge does not block.
			// For example, a 40×40 button at (100,100) is tested from (100.5,100.5) to
			// (139.5,139.5).
			outScreenButtonRect.Inflate(-0.5, -0.5);

			for (int i = 0; i < canvas.Children.Count; i++)
			{
				var child = canvas.Children[i];
				UIElement[] chkElms = null;	// 判定要素
				bool isVisible = child.IsVisible;
				// Only visible siblings with a higher z-index than this panel's host block the
				// button; equal z-index, including this panel itself, does not.
				int childZIndex = Panel.GetZIndex(child);

				// ページサムネイル一覧の場合は、構成要素ごとに判定する
				if (child is PageThumbnailListPanel)
				{
					var thumbList = (PageThumbnailListPanel)child;
					// The thumbnail list is tested part by part, so only the areas its body and
					// open buttons actually cover count.
					chkElms = new UIElement[] { thumbList.Body, thumbList.OpenLeftBotton, thumbList.OpenRightButton };
				}
				else
				{
					chkElms = new[] { child };
				}

				// 背景色メニュー以外から判定する場合は、背景色メニューのZインデックスを1つ上として扱う
				if (child is BackgroundMenuPanel && !(this is BackgroundMenuPanel))
				{
					// The background menu's z-index is raised by one, so it blocks other menus at
					// the same z-index but not itself.
					childZIndex++;
				}

				// 表示されていて、自分より手前にある要素の場合は、
				if (isVisible && childZIndex > Panel.GetZIndex(parent))
				{
					// 配列要素単位で判定
					foreach (var elm in chkElms)
					{
						var outScreenElmRect = GetRectOnScreen(elm);

						// 左上、右上、左下、右下のどこかを含んでいたら不可
						if (outScreenElmRect.Contains(outScreenButtonRect.TopLeft) ||
							outScreenElmRect.Contains(outScreenButtonRect.TopRight) ||
							outScreenElmRect.Contains(outScreenButtonRect.BottomLeft) ||
							outScreenElmRect.Contains(outScreenButtonRect.BottomRight))
						{
							// The button is blocked if an element covers any of its four corners;
							// an element lying fully inside the button without reaching a corner
							// does not block it.
							return false;
						}
					}
				}
				
				// サブメニューに重なっている場合も不可
				if (child is MenuPanelBase)
				{
					// An open submenu of any panel on the canvas, including this one, blocks the
					// button regardless of z-index.
					var submenu = ((MenuPanelBase)child).SubMenuPanel;
					if (submenu != null)
					{
						var outScreenSubMenuRect = GetRectOnScreen(submenu);
						if (outScreenSubMenuRect.Contains(outScreenButtonRect.TopLeft) ||
							outScreenSubMenuRect.Contains(outScreenButtonRect.TopRight) ||
							outScreenSubMenuRect.Contains(outScreenButtonRect.BottomLeft) ||
							outScreenSubMenuRect.Contains(outScreenButtonRect.BottomRight))
						{
							return false;
						}
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// 画面上のコントロールの位置を取得する
		/// </summary>
		private Rect GetRectOnScreen(UIElement control)
		{
			// The screen point of the control's top-left corner plus its RenderSize gives the
			// rectangle used in the overlap tests.
			Point lt = control.PointToScreen(new Point(0.0, 0.0));
			return new Rect(lt.X, lt.Y, control.RenderSize.Width, control.RenderSize.Height);
		}
	}
}
