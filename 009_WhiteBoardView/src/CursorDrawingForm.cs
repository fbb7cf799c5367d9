/*
 * Draws a live cursor image for every pen, touch or mouse pointer on a borderless, topmost form
 * laid over the drawing form. The input callbacks OnTouchMove and OnTouchDown only record the
 * latest PenInfo and event for each pointer in _lastEvent and signal _drawEvent. A dedicated draw
 * thread then rebuilds each cursor bitmap in UpdateCursorImage, keeps it in _prevCursorDict, and
 * paints old and new cursor areas to the screen in DrawUpdate. A second background thread,
 * ThreadProc, erases cursors whose last timestamp is older than the configured hide timeout. Both
 * dictionaries are shared across threads and guarded by locks on themselves. OnLoad starts the
 * threads, and StopThread or OnClosed signals them to end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View
{
	#region Class CursorDrawingForm

	/// <summary>
	///   カーソル描画用フォームを表すクラス
	/// </summary>
	/// <remarks>カーソル描画用のダブルバッファリングされたフルスクリーンウィンドウ</remarks>
	[SuppressMessage("Security", "CA2122:ConfigureSecurityDemandsToSuppressLinkDemands", Justification = "to enable FullScreen form to handle some filter like ScreenSaver.")]
	internal class CursorDrawingForm : DrawingFormBase
	{
		#region Type CursorType

		/// <summary>
		/// Keys of _cursorBmpDict. LoadCursorBitmap loads a bitmap for every member except None.
		/// </summary>
		private enum CursorType
		{
			None = 0,
			Arrow = 1,
			SizeAll = 2,
			SizeNS = 3,
			SizeWE = 4,
			SizeNESW = 5,
			SizeNWSE = 6,
			Hand = 7,
			Beam = 8,
			FadePen = 9,
			FadePenHL = 10,
		}

		#endregion // Type CursorType

		private IContainer components = null;

		/// <summary>
		/// The main drawing form. It supplies the pen set, takes focus, and provides the
		/// palm-eraser region, the scroll pen, the selection groups and the drawing page used to
		/// choose cursors.
		/// </summary>
		private readonly DrawingForm _drawForm;
		/// <summary>
		/// Thread running ThreadProc. It is never joined; it ends on its own once _endThread is
		/// true, within about one 10 ms sleep.
		/// </summary>
		private Thread _thread;
		/// <summary>
		/// Stop flag for ThreadProc, written on the UI side and polled on the background thread.
		/// OnClosing also reads it to tell whether shutdown has already begun.
		/// </summary>
		private volatile Boolean _endThread;
		/// <summary>
		/// Set only by the two-argument constructor. When true, cursors are drawn only as hover
		/// icons from _hbCursorBmpDict, touch-down does not erase them, and OnTouchMove skips its
		/// drawing-in-progress filter.
		/// </summary>
		private Boolean _remoteHoverMode;
		/// <summary>
		/// Thread running DrawThread. It is null when no draw thread runs, which lets OnLoad avoid
		/// starting a second one.
		/// </summary>
		private Thread _drawThread;
		/// <summary>
		/// Board type read from the main view model on each accepted move. UpdateCursorImage uses
		/// it to pick a fallback hover icon on the desktop board.
		/// </summary>
		private DrawingBoardType _lastBoardType;
		/// <summary>
		/// Timestamp of the last mouse move that OnTouchMove held back. It is written only in that
		/// branch.
		/// </summary>
		private Int64 _lastMouseMoveEventTime;

		/// <summary>
		/// Cursors currently on screen, keyed by pointer and guarded by a lock on the dictionary
		/// itself. DrawUpdate reads it, ThreadProc scans it for timeouts, and EraseCursor removes
		/// entries from it.
		/// </summary>
		private readonly Dictionary<PenID, CursorInfo> _prevCursorDict = new Dictionary<PenID, CursorInfo>();
		/// <summary>
		/// Images of erased cursors, disposed by DrawThread under the _prevCursorDict lock.
		/// </summary>
		private readonly List<Bitmap> _erasedCursorImages = new List<Bitmap>();
		/// <summary>
		/// Fixed tool cursor bitmaps, filled once by LoadCursorBitmap from the constructor.
		/// </summary>
		private Dictionary<CursorType, Bitmap> _cursorBmpDict = new Dictionary<CursorType, Bitmap>();
		/// <summary>
		/// Hover icon bitmaps keyed by hover icon ID. UpdateCursorImage looks up the cursor's icon
		/// ID here both to draw the remote icon and to widen the canvas.
		/// </summary>
		private Dictionary<Int32, Bitmap> _hbCursorBmpDict = new Dictionary<Int32, Bitmap>();

		/// <summary>
		/// Screen rectangles that held a cursor image in the previous frame. DrawUpdate repaints
		/// them with the background colour unless a current cursor covers them, which is how moved
		/// or erased cursors disappear. Only the draw thread touches this list.
		/// </summary>
		private List<Rectangle> _lastDrawRectangle = new List<Rectangle>();
		/// <summary>
		/// Signalled by StopThread and OnClosed to end the DrawThread loop. OnLoad resets it before
		/// starting a new draw thread.
		/// </summary>
		private readonly ManualResetEvent _drawThreadCancel = new ManualResetEvent(false);
		/// <summary>
		/// Manual-reset flag meaning work is pending, set by OnTouchMove and EraseCursor.
		/// DrawThread resets it before taking its snapshot, so a move that arrives while a frame is
		/// being drawn sets it again and triggers another frame rather than being lost.
		/// </summary>
		private readonly ManualResetEvent _drawEvent = new ManualResetEvent(false);

		#region Native Methods

		/// <summary>
		/// Native entry points in WhiteBoard.Native.dll, both returning Int32. OnTouchMove calls
		/// CancelScreenSaver whenever IsRunningScreenSaver returns 0.
		/// </summary>
		[DllImport("WhiteBoard.Native.dll", EntryPoint = "IsRunningScreenSaver")]
		private static extern Int32 IsRunningScreenSaver();

		[DllImport("WhiteBoard.Native.dll", EntryPoint = "CancelScreenSaver")]
		private static extern Int32 CancelScreenSaver();

		#endregion // Native Methods

		#region Type CursorEventInfo

		/// <summary>
		/// Latest input for one pointer, handed from the input side to DrawThread. Both members
		/// being null means the pointer was erased and DrawThread skips it. The entry itself stays
		/// in _lastEvent and is filled again on the pointer's next move.
		/// </summary>
		private class CursorEventInfo
		{
			public PenInfo PenInfo;
			public PenTouchEventArgs EventArgs;
		}

		#endregion // Type CursorEventInfo

		/// <summary>
		/// Latest event per pointer. OnTouchMove writes it and EraseCursor empties it, both under a
		/// lock on the dictionary. DrawThread copies its values before processing them.
		/// </summary>
		private readonly Dictionary<PenID, CursorEventInfo> _lastEvent = new Dictionary<PenID, CursorEventInfo>();

		#region Type DrawImageInfo

		/// <summary>
		/// One entry in a DrawUpdate group: a screen rectangle and the cursor image to paint there.
		/// A null DrawImage marks an old cursor area that only receives the background colour.
		/// </summary>
		private class DrawImageInfo
		{
			public Rectangle DrawBounds
			{
				get;
				set;
			}

			public Bitmap DrawImage
			{
				get;
				set;
			}
		}


		#endregion // Type DrawImageInfo


		#region Type CursorInfo

		/// <summary>
		/// The state a cursor bitmap was rendered for, plus the bitmap itself. UpdateCursorImage
		/// compares the stored tool, scale, fade flag, colour, size and hover icon with new input
		/// to decide whether to rebuild the image or only move it.
		/// </summary>
		private class CursorInfo
		{
			/// <summary>
			/// Takes the timestamp, position, hover icon, tool and fade flag from the input.
			/// UpdateCursorImage fills in colour, size and image afterwards. A null
			/// DrawingAttribute gives IsFade false.
			/// </summary>
			public CursorInfo(PenInfo penInfo, Point pos, Int32 timestamp, Single scale)
			{
				this.Timestamp = timestamp;
				this.Pos = pos;
				this.HoverIconID = penInfo.HoverIconID;
				this.ShowHoverIcon = penInfo.ShowHoverIcon;
				this.Scale = scale;
				this.Tool = penInfo.Tool;
				this.IsFade = penInfo.DrawingAttribute != null ? penInfo.DrawingAttribute.IsFade : false;
			}

			/// <summary>
			/// Input timestamp of the latest move. ThreadProc compares it with GetTickCount to hide
			/// idle cursors.
			/// </summary>
			public Int32 Timestamp
			{
				get;
				set;
			}

			public Int32 HoverIconID
			{
				get;
				set;
			}

			public Boolean ShowHoverIcon
			{
				get;
				set;
			}

			/// <summary>
			/// DrawingScale at render time. A change forces a rebuild because pen and eraser cursor
			/// sizes are scaled.
			/// </summary>
			public Single Scale
			{
				get;
				set;
			}

			/// <summary>
			/// Colour stored as a packed ARGB integer, so it can be compared directly and turned
			/// back into a Color when drawing.
			/// </summary>
			public Int32 ARGB
			{
				get;
				set;
			}

			public Size PenSize
			{
				get;
				set;
			}

			public Boolean IsFade
			{
				get;
				set;
			}

			public DrawingTool Tool
			{
				get;
				set;
			}

			public Point Pos
			{
				get;
				set;
			}

			public Bitmap CursorImage
			{
				get;
				set;
			}

			/// <summary>
			/// Screen rectangle of the image, centred on Pos plus PosOffset. Example: an 11 x 11
			/// image at Pos (100, 50) with no offset gives X = 100 - 5 = 95 and Y = 50 - 5 = 45.
			/// Without an image the result is an empty rectangle at (0, 0).
			/// </summary>
			public Rectangle DrawBounds
			{
				get
				{
					var result = new System.Drawing.Rectangle();

					if (CursorImage != null)
					{
						result.Width = this.CursorImage.Width;
						result.Height = this.CursorImage.Height;

						var offset = PosOffset;
						result.X = offset.X + this.Pos.X - result.Width / 2;
						result.Y = offset.Y + this.Pos.Y - result.Height / 2;
					}

					return result;
				}
			}

			/// <summary>
			/// Extra shift of the image away from the pointer position. UpdateCursorImage resets it
			/// to (0, 0) on every rebuild.
			/// </summary>
			public Point PosOffset
			{
				get;
				set;
			}
		}

		#endregion // Type CursorInfo

		#region Ctor

		/// <summary>
		/// Starts at scale 1 and viewport (0, 0). The cursor bitmaps are loaded once here, before
		/// the window is set up.
		/// </summary>
		public CursorDrawingForm(DrawingForm drawForm): base(drawForm.Pens)
		{
			_drawForm = drawForm;
			DrawingScale = 1.0f;
			Viewport = new Point(0, 0);

			LoadCursorBitmap();

			InitializeComponent();

			// Windows8での動作不良を回避する(DdWin8NoActivate)ため、
			// ウィンドウ名が無い場合にカーソルフォームが正常に動作しないので、ウィンドウ名を付ける
			if (OperatingSystemExtensions.IsWindows8orLater(Environment.OSVersion))
			{
				Text = Resource.String.Label.AppName;
			}
		}

		/// <summary>
		/// Same setup as the other constructor, but it also sets _remoteHoverMode, which switches
		/// the form to drawing hover icons only.
		/// </summary>
		public CursorDrawingForm(DrawingForm drawForm, Boolean remoteHoverMode): base(drawForm.Pens)
		{
			_drawForm = drawForm;
			_remoteHoverMode = remoteHoverMode;

			DrawingScale = 1.0f;
			Viewport = new Point(0, 0);

			LoadCursorBitmap();

			InitializeComponent();

			// Windows8での動作不良を回避する(DdWin8NoActivate)ため、
			// ウィンドウ名が無い場合にカーソルフォームが正常に動作しないので、ウィンドウ名を付ける
			if (OperatingSystemExtensions.IsWindows8orLater(Environment.OSVersion))
			{
				Text = Resource.String.Label.AppName;
			}
		}

		#endregion // Ctor

		#region Method Dispose
		/// <summary>
		///   使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true</param>
		protected override void Dispose(Boolean disposing)
		{
			// Only designer components are disposed here. base.Dispose runs in every case.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion // Dispose

		#region Method InitializeComponent
		/// <summary>
		/// Borderless, hidden from the taskbar and always on top. The Control system colour is the
		/// transparency key, so background pixels show whatever lies beneath the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CursorDrawingForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(0, 0);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.IsTransparentBackground = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CursorDrawingForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.ResumeLayout(false);
		}
		#endregion // InitializeComponent

		#region Property CreateParams
		/// <summary>
		///   マウス入力を透過させるウィンドウスタイルを付加する
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				createParams.ExStyle |= 0x20; // WS_EX_TRANSPARENT
				return createParams;
			}
		}
		#endregion // CreateParams

		#region Property DrawingScale
		/// <summary>
		///   描画の拡大率
		/// </summary>
		public Single DrawingScale
		{
			// Read when sizing cursors and in HitTest. A new value makes UpdateCursorImage rebuild
			// each cursor on that pointer's next move.
			get;
			set;
		}
		#endregion // DrawingScale

		#region Property Viewport
		/// <summary>
		///   表示位置
		/// </summary>
		public Point Viewport
		{
			// Screen offset that HitTest subtracts when mapping drawing coordinates to the screen.
			get;
			set;
		}
		#endregion // Viewport

		#region Property IsNoDrawingCursor
		/// <summary>
		///   カーソルを画面に描画しないかどうか
		/// </summary>
		public Boolean IsNoDrawingCursor
		{
			// When true, DrawUpdate still composes frames and tracks rectangles but sends nothing
			// to the screen.
			get;
			set;
		}
		#endregion // IsNoDrawingCursor

		#region Method OnLoad
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			MultiTouchUtil.EnableToggleTouchEffect(this.Handle, false);

			// A new ThreadProc thread starts on every load. The stop flag is cleared first so that
			// thread does not exit at once.
			_endThread = false;
			_thread = new Thread(new ThreadStart(ThreadProc));
			_thread.Start();

			// The draw thread starts only if none is running. Both events are reset first, so a
			// signal left over from an earlier run neither cancels the new thread nor triggers a
			// frame immediately.
			if (_drawThread == null)
			{
				_drawEvent.Reset();
				_drawThreadCancel.Reset();
				_drawThread = new Thread(new ThreadStart(DrawThread));
				_drawThread.Start();
			}
		}
		#endregion // OnLoad

		#region Method OnActivated
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			// アクティブは描画フォームへ渡す
			_drawForm.Focus();
		}
		#endregion // OnActivated

		#region Method StopThread
		/// <summary>
		///   別スレッド処理の停止
		/// </summary>
		public void StopThread()
		{
			// Only flags ThreadProc and drops the reference. That thread exits by itself after its
			// current 10 ms sleep.
			if (_thread != null)
			{
				_endThread = true;
				_thread = null;
			}

			if (_drawThread != null)
			{
				// Cancelling and then joining the draw thread means no frame is drawn after this
				// returns. Calling it from the draw thread itself would block forever on Join.
				_drawThreadCancel.Set();
				_drawThread.Join();
				_drawThread = null;
			}
		}
		#endregion // StopThread

		#region Method OnClosing
		protected override void OnClosing(CancelEventArgs e)
		{
			// While the stop flag is still clear and a main view model exists, a close request is
			// sent to the application exit command with false, and the close itself is cancelled.
			// Once StopThread has set the flag, the close goes through.
			if (!_endThread && _drawForm != null && _drawForm.MainWindow != null)
			{
				var viewModel = ((System.Windows.FrameworkElement) _drawForm.MainWindow).DataContext as MainWindowViewModel;
				if (viewModel != null)
				{
					// スレッド動作中はアプリケーション終了処理に任せる
					viewModel.AppExitCommand.Execute(new CommandParameterCollection(new Boolean[] { false }));
					e.Cancel = true;
					return;
				}
			}

			base.OnClosing(e);
		}
		#endregion // OnClosing

		#region Method OnClosed
		protected override void OnClosed(EventArgs e)
		{
			// Sends the same signals as StopThread, but the draw thread is not joined, so one more
			// frame may still be in progress.
			if (_thread != null)
			{
				_endThread = true;
				_thread = null;
			}

			if (_drawThread != null)
			{
				_drawThreadCancel.Set();
				_drawThread = null;
			}

			base.OnClosed(e);
		}
		#endregion // OnClosed

		#region Method OnTouchDown
		protected override Boolean OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
		{
			// A new contact removes that pointer's cursor at once. In remote hover mode the cursor
			// is kept.
			if (_remoteHoverMode == false)
			{
				EraseCursor(penInfo.Id);
			}

			return false;
		}
		#endregion // OnTouchDown

		#region Method OnTouchMove
		protected override Boolean OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
		{
			// While a stroke is being drawn with a tool outside this list, moves are ignored,
			// unless in remote hover mode or button-erase mode. So a cursor erased by OnTouchDown
			// stays hidden until drawing ends. Eraser, select, scroll, capture, text and chart
			// tools keep updating during contact.
			if (penInfo.IsDrawing &&
				(penInfo.Tool != DrawingTool.Eraser) &&
				(penInfo.Tool != DrawingTool.Select) &&
				(penInfo.Tool != DrawingTool.Scroll) &&
				(penInfo.Tool != DrawingTool.RegionCapture) &&
				(penInfo.Tool != DrawingTool.TextInsert) &&
				(penInfo.Tool != DrawingTool.AutoChart) &&
				(_remoteHoverMode == false) &&
				(penInfo.IsButtonEraseMode == false))
			{
				return false;
			}

			// パーム消去無効領域上のタッチはカーソルを消す
			if (penInfo.Id.IsTouch && !penInfo.IsTouchEraseMode && _drawForm.ContainPalmEraserInvalidRegion(e.Location))
			{
				EraseCursor(penInfo.Id);
				return false;
			}

			lock (_prevCursorDict)
			{
				// A mouse with no cursor on screen gets one only after two moves within 200 ms.
				// Example: held-back move at 1000, next move at 1300; 1200 < 1300, so it is also
				// held back and 1300 is stored. A move at 1350 passes, because 1500 is not below
				// 1350. Once the cursor exists, every move passes.
				if (_prevCursorDict.ContainsKey(penInfo.Id) == false &&
					penInfo.Id.IsMouse &&
					_lastMouseMoveEventTime + 200 < e.Timestamp)
				{
					_lastMouseMoveEventTime = e.Timestamp;
					return false;
				}
			}

			lock (_lastEvent)
			{
				// Only the newest event per pointer is kept. Moves not yet drawn are overwritten,
				// so a slow frame skips intermediate positions instead of queueing them.
				if (_lastEvent.ContainsKey(penInfo.Id))
				{
					_lastEvent[penInfo.Id].PenInfo = penInfo;
					_lastEvent[penInfo.Id].EventArgs = e;
				}
				else
				{
					var eventInfo = new CursorEventInfo();
					eventInfo.PenInfo = penInfo;
					eventInfo.EventArgs = e;
					_lastEvent.Add(penInfo.Id, eventInfo);
				}
			}

			// The board type is cached here so the draw thread can use it.
			var viewModel = ((System.Windows.FrameworkElement) _drawForm.MainWindow).DataContext as MainWindowViewModel;
			if (viewModel != null)
			{
				_lastBoardType = viewModel.CurrentBoardType;
			}

			// Wakes DrawThread, which renders from _lastEvent on its own thread. This method never
			// draws.
			_drawEvent.Set();

			if (IsRunningScreenSaver() == 0)
			{
				CancelScreenSaver();
			}

			return false;
		}
		#endregion // OnTouchMove

		#region Method LoadCursorBitmap
		/// <summary>
		/// 画像ファイルからのカーソルの読み込み
		/// </summary>
		private void LoadCursorBitmap()
		{
			// Cleared first so the Add calls below cannot fail on duplicate keys.
			_cursorBmpDict.Clear();
			_cursorBmpDict.Add(CursorType.Arrow, new Bitmap(View.Resource.Image.Cursor.Arrow.StreamSource));
			_cursorBmpDict.Add(CursorType.SizeAll, new Bitmap(View.Resource.Image.Cursor.SizeAll.StreamSource));
			_cursorBmpDict.Add(CursorType.SizeNS, new Bitmap(View.Resource.Image.Cursor.SizeNS.StreamSource));
			_cursorBmpDict.Add(CursorType.SizeWE, new Bitmap(View.Resource.Image.Cursor.SizeWE.StreamSource));
			_cursorBmpDict.Add(CursorType.SizeNESW, new Bitmap(View.Resource.Image.Cursor.SizeNESW.StreamSource));
			_cursorBmpDict.Add(CursorType.SizeNWSE, new Bitmap(View.Resource.Image.Cursor.SizeNWSE.StreamSource));
			_cursorBmpDict.Add(CursorType.Hand, new Bitmap(View.Resource.Image.Cursor.Hand.StreamSource));
			_cursorBmpDict.Add(CursorType.Beam, new Bitmap(View.Resource.Image.Cursor.Beam2.StreamSource));
			_cursorBmpDict.Add(CursorType.FadePen, new Bitmap(View.Resource.Image.Cursor.FadePen.StreamSource));
			_cursorBmpDict.Add(CursorType.FadePenHL, new Bitmap(View.Resource.Image.Cursor.FadePenHL.StreamSource));

			_hbCursorBmpDict.Clear();
			// Keys are hover icon IDs. For pens 1 to 4, UpdateCursorImage's fallback computes (ID
			// << 8) | 1, which lands on the four keys ending in 01 here.
			_hbCursorBmpDict.Add(0x101, new Bitmap(View.Resource.Image.Pointer.Pointer_0101.StreamSource));
			_hbCursorBmpDict.Add(0x201, new Bitmap(View.Resource.Image.Pointer.Pointer_0201.StreamSource));
			_hbCursorBmpDict.Add(0x301, new Bitmap(View.Resource.Image.Pointer.Pointer_0301.StreamSource));
			_hbCursorBmpDict.Add(0x401, new Bitmap(View.Resource.Image.Pointer.Pointer_0401.StreamSource));
			_hbCursorBmpDict.Add(0x102, new Bitmap(View.Resource.Image.Pointer.Pointer_0102.StreamSource));
			_hbCursorBmpDict.Add(0x202, new Bitmap(View.Resource.Image.Pointer.Pointer_0202.StreamSource));
			_hbCursorBmpDict.Add(0x302, new Bitmap(View.Resource.Image.Pointer.Pointer_0302.StreamSource));
			_hbCursorBmpDict.Add(0x402, new Bitmap(View.Resource.Image.Pointer.Pointer_0402.StreamSource));
		}
		#endregion // LoadCursorBitmap

		#region Method UpdateCursorImage
		/// <summary>
		/// 描画カーソルの更新
		/// </summary>
		/// <param name="penInfo"></param>
		/// <param name="e"></param>
		private void UpdateCursorImage(PenInfo penInfo, PenTouchEventArgs e)
		{
			// Runs on the draw thread. It either moves the pointer's existing cursor bitmap or
			// builds a new one. Any exception is swallowed, and the frame goes on with whatever
			// state had been reached.
			try
			{
				CursorInfo cur = null;
				Int32 hoverIconID = penInfo.HoverIconID;
				Boolean showHoverIcon = penInfo.ShowHoverIcon;

				// For an existing cursor, the code first decides whether its image still matches
				// the input.
				Boolean exists;
				lock (_prevCursorDict)
				{
					exists = _prevCursorDict.TryGetValue(penInfo.Id, out cur);
				}
				if (exists)
				{
					// On the desktop board in remote hover mode, an icon ID with no bitmap is
					// replaced. Pens 1 to 4 get (ID << 8) | 1, so pen 3 gives 0x301. Touch gets
					// -1, which has no bitmap, so nothing is drawn. Mouse and all other pointers
					// get 0x101. This substitution runs only for a cursor that already exists.
					if (_lastBoardType == DrawingBoardType.Desktop && _remoteHoverMode)
					{
						if (_hbCursorBmpDict.ContainsKey(hoverIconID) == false)
						{
							if (penInfo.Id.IsPen
								&& (1 <= penInfo.Id.ID && penInfo.Id.ID <= 4))
							{
								hoverIconID = (penInfo.Id.ID << 8) | 1;
							}
							else if (penInfo.Id.IsTouch)
							{
								hoverIconID = -1;
							}
							else if (penInfo.Id.IsMouse)
							{
								hoverIconID = 0x101;
							}
							else
							{
								hoverIconID = 0x101;
							}
						}
					}

					Boolean changed = false;

					// In remote hover mode, a change of icon or of its visibility forces a
					// rebuild.
					if (_remoteHoverMode)
					{
						if (hoverIconID != cur.HoverIconID ||
							showHoverIcon != cur.ShowHoverIcon)
						{
							changed = true;
						}
					}

					// A new tool, a new scale or a change of fade flag forces a rebuild. Select
					// and TextInsert rebuild on every move; the select cursor shape depends on
					// what lies under the pointer. For drawing tools, the colour and the unscaled
					// size from GetPenSize are compared.
					if (cur.Tool != penInfo.Tool)
					{
						changed = true;
					}
					else if (cur.Scale != this.DrawingScale)
					{
						changed = true;
					}
					else if (penInfo.DrawingAttribute != null && cur.IsFade != penInfo.DrawingAttribute.IsFade)
					{
						changed = true;
					}
					else if (penInfo.Tool == DrawingTool.Select)
					{
						changed = true;
					}
					else if (penInfo.Tool == DrawingTool.TextInsert)
					{
						changed = true;
					}
					else if ((penInfo.Tool != DrawingTool.Scroll) &&
                             (penInfo.Tool != DrawingTool.RegionCapture) &&
                             (penInfo.Tool != DrawingTool.AutoChart))
					{
						Int32 argb = GetPenColor(penInfo).ToArgb();
						if (cur.ARGB != argb)
						{
							changed = true;
						}

						Size penSize = GetPenSize(penInfo, e);
						if (cur.PenSize != penSize)
						{
							changed = true;
						}
					}

					// When nothing changed, only the position and time are updated. DrawUpdate
					// then paints the same bitmap at the new DrawBounds, so no new bitmap is
					// allocated.
					if (!changed)
					{
						// No problem to simply update time and position
						cur.Pos = e.Location;
						cur.Timestamp = e.Timestamp;

						return;
					}
					else
					{
                        // 1フレームでも遅延なく更新するために、裏で別スレッドで更新したBitmapに置き換える方式
                        if (cur.CursorImage != null) cur.CursorImage.Dispose();
                        cur.CursorImage = null;
						// The stored state, including colour and size, is refreshed so the next
						// comparison runs against what the new image shows.
						cur.Tool = penInfo.Tool;
						cur.Pos = e.Location;
						cur.Timestamp = e.Timestamp;
						cur.Scale = this.DrawingScale;
						cur.HoverIconID = hoverIconID;
						cur.ShowHoverIcon = showHoverIcon;
						cur.ARGB = GetPenColor(penInfo).ToArgb();
						cur.PenSize = GetPenSize(penInfo, e);
						cur.PosOffset = new Point(0, 0);
					}
				}
				else
				{
					// For a new pointer, the entry is built first. It is added under the lock only
					// if the key is still absent.
					cur = new CursorInfo(penInfo, e.Location, e.Timestamp, this.DrawingScale);
					cur.ARGB = GetPenColor(penInfo).ToArgb();
					cur.PenSize = GetPenSize(penInfo, e);
					cur.HoverIconID = hoverIconID;
					cur.ShowHoverIcon = showHoverIcon;

					lock (_prevCursorDict)
					{
						if (false == _prevCursorDict.ContainsKey(penInfo.Id))
						{
							_prevCursorDict.Add(penInfo.Id, cur);
						}
					}
				}

				// The canvas starts at the scaled cursor size from GetCursorSize and grows to fit
				// a hover icon whose ID matches. It is always at least one pixel larger than the
				// cursor in each direction, because a one-pixel DrawRectangle outline covers Width
				// + 1 pixels. Example: a 10 x 10 cursor with no icon gives an 11 x 11 canvas, with
				// the shape at (0, 0).
				var size = new Size();
				GetCursorSize(penInfo, DrawingScale, ref size, e);
				var canvasSize = new Size(size.Width, size.Height);

				Bitmap remoteCursorBitmap = null;
				if (_hbCursorBmpDict.TryGetValue(cur.HoverIconID, out remoteCursorBitmap))
				{
					if (remoteCursorBitmap.Width > canvasSize.Width)
					{
						canvasSize.Width = remoteCursorBitmap.Width;
					}
					if (remoteCursorBitmap.Height > canvasSize.Height)
					{
						canvasSize.Height = remoteCursorBitmap.Height;
					}
				}

				canvasSize.Width = Math.Max(canvasSize.Width, size.Width + 1);
				canvasSize.Height = Math.Max(canvasSize.Height, size.Height + 1);

				// A new Bitmap starts fully transparent, so only the drawn shape shows when
				// DrawUpdate composites it.
				cur.CursorImage = new Bitmap(canvasSize.Width, canvasSize.Height);
				using (var g = Graphics.FromImage(cur.CursorImage))
				{

					if (_remoteHoverMode == false)
					{
						if (penInfo.IsButtonEraseMode ||
							(e.IsRemotePen == false && (e.IsBackIR == true)))
						{
							// ボタン消去モード、ボタン消去ジェスチャ中,あるいは、バックでのリモート操作の消しゴムフェード時は白四角でカーソルを表示
							using (Brush brush = new SolidBrush(Color.White))
							{
								using (Pen pen = new Pen(Color.Black))
								{
									Rectangle rectimg = new Rectangle();
									rectimg.Width = size.Width;
									rectimg.Height = size.Height;
									rectimg.X = (canvasSize.Width - rectimg.Width) / 2;
									rectimg.Y = (canvasSize.Height - rectimg.Height) / 2;

									g.FillRectangle(brush, rectimg);
									g.DrawRectangle(pen, rectimg);
								}
							}
						}
						else
						{
							// Fade mode draws a fixed, unscaled bitmap centred on the canvas: the
							// HLMarker fade bitmap for that tool and the FadePen bitmap for every
							// other tool.
							if (penInfo.DrawingAttribute != null && penInfo.DrawingAttribute.IsFade)
							{
								Rectangle rectimg = new Rectangle();
								Bitmap imgCursor;

								// 消しゴム、マーカーフェードは固有のカーソル
								if (penInfo.Tool == DrawingTool.HLMarker)
								{
									imgCursor = _cursorBmpDict[CursorType.FadePenHL];
								}
								else
								{
									imgCursor = _cursorBmpDict[CursorType.FadePen];
								}

								rectimg.Width = imgCursor.Width;
								rectimg.Height = imgCursor.Height;
								rectimg.X = (canvasSize.Width - rectimg.Width) / 2;
								rectimg.Y = (canvasSize.Height - rectimg.Height) / 2;

								g.DrawImageUnscaledAndClipped(imgCursor, rectimg);
							}
							else if (penInfo.Tool == DrawingTool.Select)
							{
								// 図形上にある時、選択できるカーソル形状に切り替え

								if (_drawForm.DrawingPage != null)
								{
									// GetSelectionCursor hit-tests the pointer location and may
									// move these bounds. X and Y are recomputed below to centre
									// the image on the canvas, so only the size is used. The
									// graphics are rotated about the canvas centre by the returned
									// angle, which is non-zero only over resize handles.
									var posBounds = new Rectangle(e.Location, size);
									Single angle;
									CursorType selectionCursor = GetSelectionCursor(penInfo.Id, ref posBounds, out angle);

									// 指定した角度で、中心点を基準に画像を回転
									g.TranslateTransform(canvasSize.Width / 2, canvasSize.Height / 2);
									g.RotateTransform(angle);
									g.TranslateTransform(-(canvasSize.Width / 2), -(canvasSize.Height / 2));

									// 変形しない、カーソル小画像はキャンバスサイズよりデフォルトで小さい。上部中央へ配置。
									posBounds.X = (canvasSize.Width - posBounds.Width) / 2;
									posBounds.Y = (canvasSize.Height - posBounds.Height) / 2;
									g.DrawImageUnscaledAndClipped(_cursorBmpDict[selectionCursor], posBounds);

									g.ResetTransform();
								}
							}
							else if (penInfo.Tool == DrawingTool.Scroll)
							{
								// A touch pointer draws the hand only if it is the scrolling pen
								// or no scroll pen is set. Otherwise its canvas stays transparent.
								Boolean isDraw = true;
								if (penInfo.Id.IsTouch)
								{
									if (_drawForm.ScrollPenID != null)
									{
										isDraw = (_drawForm.ScrollPenID.Value == penInfo.Id);
									}
								}

								if (isDraw)
								{
									// 変形しない、カーソル小画像はキャンバスサイズよりデフォルトで小さい。上部中央へ配置。
									var image = _cursorBmpDict[CursorType.Hand];
									var drawImage = new Rectangle();
									drawImage.Width = image.Width;
									drawImage.Height = image.Height;
									drawImage.X = (canvasSize.Width - drawImage.Width) / 2;
									drawImage.Y = (canvasSize.Height - drawImage.Height) / 2;

									g.DrawImageUnscaledAndClipped(image, drawImage);
								}
							}
							else if (penInfo.Tool == DrawingTool.RegionCapture)
							{
								// 変形しない、カーソル小画像はキャンバスサイズよりデフォルトで小さい。上部中央へ配置。
								var image = _cursorBmpDict[CursorType.Arrow];
								var drawImage = new Rectangle();
								drawImage.Width = image.Width;
								drawImage.Height = image.Height;
								drawImage.X = (canvasSize.Width - drawImage.Width) / 2;
								drawImage.Y = (canvasSize.Height - drawImage.Height) / 2;

								g.DrawImageUnscaledAndClipped(image, drawImage);
							}
							else if (penInfo.Tool == DrawingTool.TextInsert)
							{
								// 変形しない、カーソル小画像はキャンバスサイズよりデフォルトで小さい。上部中央へ配置。
								var image = _cursorBmpDict[CursorType.Beam];
								var drawImage = new Rectangle();
								drawImage.Width = image.Width;
								drawImage.Height = image.Height;
								drawImage.X = (canvasSize.Width - drawImage.Width) / 2;
								drawImage.Y = (canvasSize.Height - drawImage.Height) / 2;

								g.DrawImageUnscaledAndClipped(image, drawImage);
							}
							else if (penInfo.Tool == DrawingTool.AutoChart)
							{
								// 変形しない、カーソル小画像はキャンバスサイズよりデフォルトで小さい。上部中央へ配置。
								var image = _cursorBmpDict[CursorType.Arrow];
								var drawImage = new Rectangle();
								drawImage.Width = image.Width;
								drawImage.Height = image.Height;
								drawImage.X = (canvasSize.Width - drawImage.Width) / 2;
								drawImage.Y = (canvasSize.Height - drawImage.Height) / 2;

								g.DrawImageUnscaledAndClipped(image, drawImage);
							}
							else
							{
								// For drawing tools, the shape takes the scaled cursor size, is
								// filled with the pen colour and is outlined in black. Erasers and
								// highlighters are rectangles; markers and non-highlighter shapes
								// are ellipses.
								Color stCursorARGB = Color.FromArgb(cur.ARGB);
								using (Brush brush = new SolidBrush(stCursorARGB))
								{
									using (Pen pen = new Pen(Color.Black))
									{
										var rectimg = new Rectangle();
										rectimg.Width = size.Width;
										rectimg.Height = size.Height;
										rectimg.X = (canvasSize.Width - rectimg.Width) / 2;
										rectimg.Y = (canvasSize.Height - rectimg.Height) / 2;

										if (penInfo.Tool == DrawingTool.Eraser)
										{
											g.FillRectangle(brush, rectimg);
											g.DrawRectangle(pen, rectimg);
										}
										else if (penInfo.Tool == DrawingTool.Marker)
										{
											// An ellipse with a side of 5 is drawn with that side
											// at 4. The Shape branch below applies the same rule.
											if (rectimg.Width == 5)
											{
												rectimg.Width = 4;
											}
											if (rectimg.Height == 5)
											{
												rectimg.Height = 4;
											}

											g.FillEllipse(brush, rectimg);
											g.DrawEllipse(pen, rectimg);
										}
										else if (penInfo.Tool == DrawingTool.HLMarker)
										{
											g.FillRectangle(brush, rectimg);
											g.DrawRectangle(pen, rectimg);
										}
										else if (penInfo.Tool == DrawingTool.Shape)
										{
											if (rectimg.Width == 5)
											{
												rectimg.Width = 4;
											}
											if (rectimg.Height == 5)
											{
												rectimg.Height = 4;
											}

											// For the Shape tool, highlighter shapes use a
											// rectangle and all others an ellipse.
											if (penInfo.DrawingAttribute.IsHighlighter)
											{
												g.FillRectangle(brush, rectimg);
												g.DrawRectangle(pen, rectimg);
											}
											else
											{
												g.FillEllipse(brush, rectimg);
												g.DrawEllipse(pen, rectimg);
											}
										}
									}
								}
							}
						}
					}
					else if (remoteCursorBitmap != null && cur.ShowHoverIcon)
					{
						// Remote hover mode draws only the hover icon whose ID was found, and only
						// when the pen asks for it. The icon is centred on a canvas that is at
						// least as large as the icon.
						var drawImage = new Rectangle();
						drawImage.Width = remoteCursorBitmap.Width;
						drawImage.Height = remoteCursorBitmap.Height;
						drawImage.X = (canvasSize.Width - remoteCursorBitmap.Width) / 2;
						drawImage.Y = (canvasSize.Height - remoteCursorBitmap.Height) / 2;

						g.DrawImageUnscaledAndClipped(remoteCursorBitmap, drawImage);
					}
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion // UpdateCursorImage

		#region Method GetPenColor
		/// <summary>
		///   カーソルに表示する描画用ペンのを取得
		/// </summary>
		/// <param name = "penInfo">ペン情報</param>
		/// <returns>ペンの色</returns>
		private Color GetPenColor(PenInfo penInfo)
		{
			// Falls back to white when there is no attribute or when any exception occurs.
			// Highlighters take Color2 from whichever of the listed attribute types they are; an
			// attribute of another type stays white. Non-highlighters use Color.
			var penColor = Color.White;

			try
			{
				if (penInfo.DrawingAttribute != null)
				{
					if (penInfo.DrawingAttribute.IsHighlighter)
					{
						// 蛍光ペンは塗りつぶし色を使用する。
						var strokeAttibute = penInfo.DrawingAttribute as StrokeDrawingAttribute;
						if (strokeAttibute != null)
						{
							penColor = ((System.Windows.Media.Color) (strokeAttibute.Color2)).ToDrawingColor();
						}

						var lineAttribute = penInfo.DrawingAttribute as LineDrawingAttribute;
						if (lineAttribute != null)
						{
							penColor = ((System.Windows.Media.Color) (lineAttribute.Color2)).ToDrawingColor();
						}

						var rectAttribute = penInfo.DrawingAttribute as RectangleDrawingAttribute;
						if (rectAttribute != null)
						{
							penColor = ((System.Windows.Media.Color) (rectAttribute.Color2)).ToDrawingColor();
						}

						var ellAttribute = penInfo.DrawingAttribute as EllipseDrawingAttribute;
						if (ellAttribute != null)
						{
							penColor = ((System.Windows.Media.Color) (ellAttribute.Color2)).ToDrawingColor();
						}

						var triAttribute = penInfo.DrawingAttribute as TriangleDrawingAttribute;
						if (triAttribute != null)
						{
							penColor = ((System.Windows.Media.Color) (triAttribute.Color2)).ToDrawingColor();
						}
					}
					else
					{
						penColor = ((System.Windows.Media.Color) (penInfo.DrawingAttribute.Color)).ToDrawingColor();
					}
				}
			}
			catch(Exception)
			{
			}

			return penColor;
		}
		#endregion // GetPenColor

		#region Method GetPenSize
		/// <summary>
		///   カーソルに表示する描画用ペンのを取得
		/// </summary>
		/// <param name = "penInfo">ペン情報</param>
		/// <returns>ペンのサイズ</returns>
		private Size GetPenSize(PenInfo penInfo, PenTouchEventArgs e)
		{
			// Returns the unscaled size that UpdateCursorImage uses only to detect changes;
			// GetCursorSize computes the drawn size separately. Most branches set only Width, and
			// Height copies it at the end.
			var penSize = new Size(0, 0);

			try
			{
				// Normal path: the pen has an attribute and no erase case applies. HLMarker and
				// each shape type cast the attribute to a concrete type. A cast that fails throws,
				// is caught, and leaves the width at 0.
				if (penInfo.DrawingAttribute != null && !penInfo.IsButtonEraseMode &&
					!(e.IsRemotePen == false && e.IsBackIR == true))	// バックIRでのリモート操作の蛍光ペンは消しゴムと同じでサイズ表示
				{
					if (penInfo.Tool == DrawingTool.Marker)
					{
						penSize.Width = (int) penInfo.DrawingAttribute.Thickness;
					}
					else if (penInfo.Tool == DrawingTool.HLMarker)
					{
						StrokeDrawingAttribute strokeAttribute = (StrokeDrawingAttribute) penInfo.DrawingAttribute;
						penSize.Width = (int) strokeAttribute.Thickness2;
					}
					else if (penInfo.Tool == DrawingTool.Shape)
					{
						if (penInfo.ShapeType == ShapeType.Line)
						{
							var lineDrawingAttribute = (LineDrawingAttribute) penInfo.DrawingAttribute;
							if (lineDrawingAttribute.IsHighlighter)
							{
								penSize.Width = (int) lineDrawingAttribute.Thickness2;
							}
							else
							{
								penSize.Width = (int) lineDrawingAttribute.Thickness;
							}
						}
						else if (penInfo.ShapeType == ShapeType.Rectangle)
						{
							var rectangleDrawingAttribute = (RectangleDrawingAttribute) penInfo.DrawingAttribute;
							if (rectangleDrawingAttribute.IsHighlighter)
							{
								penSize.Width = (int) rectangleDrawingAttribute.Thickness2;
							}
							else
							{
								penSize.Width = (int) rectangleDrawingAttribute.Thickness;
							}
						}
						else if (penInfo.ShapeType == ShapeType.Ellipse)
						{
							var ellipseDrawingAttribute = (EllipseDrawingAttribute) penInfo.DrawingAttribute;
							if (ellipseDrawingAttribute.IsHighlighter)
							{
								penSize.Width = (int) ellipseDrawingAttribute.Thickness2;
							}
							else
							{
								penSize.Width = (int) ellipseDrawingAttribute.Thickness;
							}
						}
						else if (penInfo.ShapeType == ShapeType.Triangle)
						{
							var triangleDrawingAttribute = (TriangleDrawingAttribute) penInfo.DrawingAttribute;
							if (triangleDrawingAttribute.IsHighlighter)
							{
								penSize.Width = (int) triangleDrawingAttribute.Thickness2;
							}
							else
							{
								penSize.Width = (int) triangleDrawingAttribute.Thickness;
							}
						}
						else if (penInfo.ShapeType == ShapeType.RightTriangle)
						{
							var rightTriangleDrawingAttribute = (RightTriangleDrawingAttribute) penInfo.DrawingAttribute;
							if (rightTriangleDrawingAttribute.IsHighlighter)
							{
								penSize.Width = (int) rightTriangleDrawingAttribute.Thickness2;
							}
							else
							{
								penSize.Width = (int) rightTriangleDrawingAttribute.Thickness;
							}
						}
					}
				}
				else
				{
					// In erase cases, touch erase uses EraserSize as a whole and otherwise
					// EraserThickness2 is used. The Eraser tool outside erase cases uses
					// EraserThickness. Anything else stays 0 x 0.
					if (penInfo.IsButtonEraseMode ||
						(e.IsRemotePen == false && (e.IsBackIR == true)))
					{
						if (penInfo.IsTouchEraseMode)
						{
							penSize = penInfo.EraserSize;
						}
						else
						{
							penSize.Width = (int) penInfo.EraserThickness2;
						}
					}
					else if (penInfo.Tool == DrawingTool.Eraser)
					{
						penSize.Width = (int) penInfo.EraserThickness;
					}
				}
			}
			catch(Exception)
			{
			}

			// Width-only sizes become squares. For example, a Marker with Thickness 6.7 gives 6 x
			// 6 after truncation.
			if (penSize.Height == 0)
			{
				penSize.Height = penSize.Width;
			}

			return penSize;
		}
		#endregion // GetPenSize

		#region Method GetCursorSize
		/// <summary>
		///   カーソルのサイズを取得
		/// </summary>
		/// <param name="penInfo">ペン情報</param>
		/// <param name="scale">拡大縮小すコーレ</param>
		/// <param name="size">カーソルのサイズ</param>
		void GetCursorSize(PenInfo penInfo, Single scale, ref Size size, PenTouchEventArgs e)
		{
			// Computes the on-screen size, in pixels, of the shape drawn for the pointer. Erase
			// cases come first, whatever the tool. Touch erase uses EraserSize without scaling,
			// while EraserThickness2 is scaled.
			if (penInfo.IsButtonEraseMode ||
				(e.IsRemotePen == false && (e.IsBackIR == true)))
			{
				if (penInfo.IsTouchEraseMode)
				{
					size = penInfo.EraserSize;
				}
				else
				{
					int thickness = (int) (penInfo.EraserThickness2 * scale);
					size = new Size(thickness, thickness);
				}
			}
			else if (penInfo.Tool == DrawingTool.Eraser)
			{
				// Eraser size is EraserThickness times scale, truncated. For example, 20 at scale
				// 1.5 gives 30 x 30.
				int thickness = (int) (penInfo.EraserThickness * scale);
				size = new Size(thickness, thickness);
			}
			else if (penInfo.Tool == DrawingTool.Marker)
			{
				// Fade markers use the fade bitmap's width, unscaled. Plain markers scale their
				// thickness.
				if (penInfo.DrawingAttribute.IsFade)
				{
					// 蛍光ペンのフェードモードの場合には、暗転中の拡大はせず、カーソルサイズは一定。
					int size2 = _cursorBmpDict[CursorType.FadePen].Width;
					size = new Size(size2, size2);
				}
				else
				{
					int size2 = (int) (penInfo.DrawingAttribute.Thickness * scale);
					size = new Size(size2, size2);
				}
			}
			else if (penInfo.Tool == DrawingTool.HLMarker)
			{
				if (penInfo.DrawingAttribute.IsFade)
				{
					int size2 = _cursorBmpDict[CursorType.FadePenHL].Width;
					size = new Size(size2, size2);
				}
				else
				{
					// A highlighter gets a tall rectangle one third as wide as it is high. For
					// example, Thickness2 24 at scale 1 gives 8 x 24.
					var attribute = (StrokeDrawingAttribute) penInfo.DrawingAttribute;
					Int32 size2 = (int) (attribute.Thickness2 * scale);
					size = new Size(size2 / 3, size2);
				}
			}
			else if (penInfo.Tool == DrawingTool.Shape)
			{
				// Shape sizes are taken unscaled here and scaled together at the end; highlighter
				// shapes are one third as wide as they are high. Example: a highlighter line with
				// Thickness2 9 at scale 2 gives 3 x 9, then 6 x 18. Any other ShapeType keeps the
				// size passed in.
				if (penInfo.ShapeType == ShapeType.Line)
				{
					var lineAttribute = (LineDrawingAttribute) penInfo.DrawingAttribute;
					if (lineAttribute.IsHighlighter)
					{
						Int32 thickness = (int) lineAttribute.Thickness2;
						size = new Size(thickness / 3, thickness);
					}
					else
					{
						Int32 thickness = (int) lineAttribute.Thickness;
						size = new Size(thickness, thickness);
					}
				}
				else if (penInfo.ShapeType == ShapeType.Rectangle)
				{
					var rectAttribute = (RectangleDrawingAttribute) penInfo.DrawingAttribute;
					if (rectAttribute.IsHighlighter)
					{
						Int32 thickness = (int) rectAttribute.Thickness2;
						size = new Size(thickness / 3, thickness);
					}
					else
					{
						Int32 thickness = (int) rectAttribute.Thickness;
						size = new Size(thickness, thickness);
					}
				}
				else if (penInfo.ShapeType == ShapeType.Ellipse)
				{
					var ellipAttribute = (EllipseDrawingAttribute) penInfo.DrawingAttribute;
					if (ellipAttribute.IsHighlighter)
					{
						Int32 thickness = (int) ellipAttribute.Thickness2;
						size = new Size(thickness / 3, thickness);
					}
					else
					{
						Int32 thickness = (int) ellipAttribute.Thickness;
						size = new Size(thickness, thickness);
					}
				}
				else if (penInfo.ShapeType == ShapeType.Triangle)
				{
					var triangleAttribute = (TriangleDrawingAttribute) penInfo.DrawingAttribute;
					if (triangleAttribute.IsHighlighter)
					{
						Int32 thickness = (int) triangleAttribute.Thickness2;
						size = new Size(thickness / 3, thickness);
					}
					else
					{
						Int32 thickness = (int) triangleAttribute.Thickness;
						size = new Size(thickness, thickness);
					}
				}
				else if (penInfo.ShapeType == ShapeType.RightTriangle)
				{
					var rightTriangleAttribute = (RightTriangleDrawingAttribute) penInfo.DrawingAttribute;
					if (rightTriangleAttribute.IsHighlighter)
					{
						Int32 thickness = (int) rightTriangleAttribute.Thickness2;
						size = new Size(thickness / 3, thickness);
					}
					else
					{
						Int32 thickness = (int) rightTriangleAttribute.Thickness;
						size = new Size(thickness, thickness);
					}
				}

				// Shape sizes are truncated twice: once when reading the thickness and again after
				// scaling.
				size.Width = (int) (size.Width * scale);
				size.Height = (int) (size.Height * scale);
			}
			else if (penInfo.Tool == DrawingTool.Select)
			{
				// カーソル描画タイミング時に拡大縮小の変更は無いため、拡大は等倍固定。
				var image = _cursorBmpDict[CursorType.Arrow];
				Int32 selectionCursorSize = image.Width;
				size = new Size(selectionCursorSize, selectionCursorSize);
			}
			else if (penInfo.Tool == DrawingTool.Scroll)
			{
				// カーソル描画タイミング時に拡大縮小の変更は無いため、拡大は等倍固定。
				Int32 ScrollCursorSize = 24;
				size = new Size(ScrollCursorSize, ScrollCursorSize);
			}
			else if (penInfo.Tool == DrawingTool.RegionCapture)
			{
				// カーソル描画タイミング時に拡大縮小の変更は無いため、拡大は等倍固定。
				var image = _cursorBmpDict[CursorType.Arrow];
				Int32 selectionCursorSize = image.Width;
				size = new Size(selectionCursorSize, selectionCursorSize);
			}
			else if (penInfo.Tool == DrawingTool.TextInsert)
			{
				// カーソル描画タイミング時に拡大縮小の変更は無いため、拡大は等倍固定。
				var image = _cursorBmpDict[CursorType.Beam];
				Int32 TextInsertCursorSize = image.Width;
				size = new Size(TextInsertCursorSize, TextInsertCursorSize);
			}
			else if (penInfo.Tool == DrawingTool.AutoChart)
			{
				// カーソル描画タイミング時に拡大縮小の変更は無いため、拡大は等倍固定。
				var image = _cursorBmpDict[CursorType.Arrow];
				Int32 AutoChartCursorSize = image.Width;
				size = new Size(AutoChartCursorSize, AutoChartCursorSize);
			}
			else
			{
				// Any other tool throws. UpdateCursorImage catches the exception, so no new bitmap
				// is made for that move. A cursor whose old image was already released then has
				// none, and DrawUpdate skips it.
				throw new ArgumentException("Invalid drawing tool type.");
			}
		}
		#endregion // GetCursorSize

		#region Method DrawUpdate
		/// <summary>
		///   スクリーンの更新
		/// </summary>
		void DrawUpdate(Graphics g)
		{
			// Composes one frame. Previous cursor areas and current cursor images are gathered
			// into groups of overlapping rectangles, each group is painted as one bitmap over its
			// union, and the image rectangles are kept for the next frame. Any exception ends the
			// frame silently. DrawThread calls this while holding the _prevCursorDict lock.
			try
			{
				var drawGroup = new List<List<DrawImageInfo>>();

				#region 前バッファの描画範囲をグループ化

				// Old rectangles are grouped first. Rectangle.Intersect returns a zero-width but
				// non-empty result for rectangles that only share an edge, so touching rectangles
				// also join a group. A rectangle that matches several groups is added to the
				// first; the later groups' entries are moved into it, leaving those groups empty.
				foreach (Rectangle bounds in _lastDrawRectangle)
				{
					Boolean IsGrouped = false;

					if (drawGroup.Count != 0)
					{
						Int32 groupIndex = -1;
						for (int i = 0; i < drawGroup.Count; i++)
						{
							var group = drawGroup[i];

							Boolean intersect = false;
							foreach (var info in group)
							{
								if (Rectangle.Intersect(info.DrawBounds, bounds) != Rectangle.Empty)
								{
									intersect = true;
									break;
								}
							}

							if (intersect)
							{
								if (groupIndex == -1)
								{
									var info = new DrawImageInfo();
									info.DrawBounds = bounds;
									group.Add(info);
									groupIndex = i;
									IsGrouped = true;
								}
								else
								{
									foreach (var info in group)
									{
										drawGroup[groupIndex].Add(info);
									}

									group.Clear();
								}
							}
						}
					}

					// A rectangle that overlaps no group starts a group of its own.
					if (IsGrouped == false)
					{
						var image = new DrawImageInfo();
						image.DrawBounds = bounds;
						var group = new List<DrawImageInfo>();
						group.Add(image);
						drawGroup.Add(group);
					}
				}

				#endregion // 前バッファの描画範囲をグループ化

				#region 相対接点のあるグループを結合
				// The current cursors are grouped the same way, this time carrying their bitmaps.
				// Cursors without an image are left out.
				foreach (CursorInfo penInfo in _prevCursorDict.Values)
				{
					if (penInfo.CursorImage != null)
					{
						Boolean IsGrouped = false;
						// Example of a moved cursor: old area (100, 100, 11, 11) and new bounds
						// (105, 100, 11, 11) overlap, so both land in one group.
						Rectangle bounds = penInfo.DrawBounds;

						if (drawGroup.Count != 0)
						{
							Int32 groupIndex = -1;
							for (int i = 0; i < drawGroup.Count; i++)
							{
								var group = drawGroup[i];

								Boolean intersect = false;
								foreach (var info in group)
								{
									if (Rectangle.Intersect(info.DrawBounds, bounds) != Rectangle.Empty)
									{
										intersect = true;
										break;
									}
								}

								if (intersect)
								{
									if (groupIndex == -1)
									{
										var info = new DrawImageInfo();
										info.DrawBounds = bounds;
										info.DrawImage = penInfo.CursorImage;
										group.Add(info);
										groupIndex = i;
										IsGrouped = true;
									}
									else
									{
										foreach (var info in group)
										{
											drawGroup[groupIndex].Add(info);
										}

										group.Clear();
									}
								}
							}
						}

						if (IsGrouped == false)
						{
							var image = new DrawImageInfo();
							image.DrawBounds = bounds;
							image.DrawImage = penInfo.CursorImage;
							var group = new List<DrawImageInfo>();
							group.Add(image);
							drawGroup.Add(group);
						}
					}
				}

				#endregion // 相対接点のあるグループを結合

				#region 再描画
				// Cleared here and refilled only with rectangles that receive an image in this
				// frame. Areas painted with background alone are not kept.
				_lastDrawRectangle.Clear();

				foreach (var group in drawGroup)
				{
					if (group.Count != 0)
					{
						// Computes the union of the group. For the example above this spans (100,
						// 100) to (116, 111), giving a 16 x 11 bitmap.
						Int32 left = group[0].DrawBounds.Left;
						Int32 top = group[0].DrawBounds.Top;
						Int32 right = group[0].DrawBounds.Right;
						Int32 bottom = group[0].DrawBounds.Bottom;

						for (Int32 i = 1; i < group.Count; i++)
						{
							var info = group[i];
							if (left > info.DrawBounds.Left)
							{
								left = info.DrawBounds.Left;
							}
							if (top > info.DrawBounds.Top)
							{
								top = info.DrawBounds.Top;
							}
							if (right < info.DrawBounds.Right)
							{
								right = info.DrawBounds.Right;
							}
							if (bottom < info.DrawBounds.Bottom)
							{
								bottom = info.DrawBounds.Bottom;
							}
						}

						Rectangle drawBounds = new Rectangle(left, top, right - left, bottom - top);
                        using (Bitmap drawBitmap = new Bitmap(drawBounds.Width, drawBounds.Height))
                        {
                            using (Graphics drawingPageGraphics = Graphics.FromImage(drawBitmap))
                            {
                                // Filling with BackColor erases old cursor pixels inside the
                                // union. Images are then drawn on top in group order, so later
                                // entries cover earlier ones.
                                Color color = this.BackColor;
                                using (Brush brush = new SolidBrush(color))
                                {
                                    drawingPageGraphics.FillRectangle(brush, 0, 0, drawBounds.Width, drawBounds.Height);
                                }

                                foreach (var image in group)
                                {
                                    if (image.DrawImage != null)
                                    {
                                        // Offset of the image inside the group bitmap. In the
                                        // example, the new cursor lands at (5, 0).
                                        int drawPosX = image.DrawBounds.X - drawBounds.X;
                                        int drawPosY = image.DrawBounds.Y - drawBounds.Y;
                                        drawingPageGraphics.DrawImage(image.DrawImage, drawPosX, drawPosY);

                                        _lastDrawRectangle.Add(image.DrawBounds);
                                    }
                                }

                                #region boost グラフィックカード上でカーソルを描画

                                if (IsNoDrawingCursor == false)
                                {
                                    // boostが有効なとき(マウスの移動を検出したとき)は、カーソルの描画処理をCursorDrawingFormからDrawingFormに移動させたことへの対応として、
                                    // 暗転時に描画できるようにカーソル描画をここで追加で行う

                                    if (OperatingSystemExtensions.IsWindowsXP(Environment.OSVersion))
                                    {
                                        // On Windows XP, the group bitmap is copied to the form's
                                        // device context with TransparentBlt, passing the
                                        // BackColor value as the key colour. The finally block
                                        // releases the GDI objects in reverse order and releases
                                        // the HDC from GetHdc last, because GDI+ calls on g are
                                        // not allowed until then.
                                        IntPtr targetDC = g.GetHdc();
                                        IntPtr cursorDC = IntPtr.Zero;
                                        IntPtr DIB = IntPtr.Zero;
                                        IntPtr oldBmp = IntPtr.Zero;

                                        try
                                        {
                                            cursorDC = PInvokeUtil.CreateCompatibleDC(targetDC);
                                            DIB = drawBitmap.GetHbitmap();
                                            oldBmp = PInvokeUtil.SelectObject(cursorDC, DIB);

                                            UInt32 color32 = (UInt32)(this.BackColor.B << 16 | this.BackColor.G << 8 | this.BackColor.R);
                                            PInvokeUtil.TransparentBlt(targetDC, drawBounds.X, drawBounds.Y, drawBounds.Width, drawBounds.Height, cursorDC, 0, 0,
                                                drawBounds.Width, drawBounds.Height, color32);
                                        }
                                        finally
                                        {
                                            if (oldBmp != IntPtr.Zero)
                                            {
                                                PInvokeUtil.SelectObject(cursorDC, oldBmp);
                                            }
                                            if(DIB != IntPtr.Zero)
                                            {
                                                PInvokeUtil.DeleteObject(DIB);
                                            }
                                            if(cursorDC != IntPtr.Zero)
                                            {
                                                PInvokeUtil.DeleteDC(cursorDC);
                                            }
                                            g.ReleaseHdc(targetDC);
                                        }
                                    }
                                    else
                                    {
                                        // TransparentBltがサポートしてないので、Win7・boost以外は、GDI+で代用
                                        Region clipBack = g.Clip;
                                        // On other systems, GDI+ draws the bitmap clipped to the
                                        // group rectangle and then restores the previous clip.
                                        using (Region clipRegion = new Region(drawBounds))
                                        {
                                            g.Clip = clipRegion;
                                            g.DrawImage(drawBitmap, drawBounds);
                                        }
                                        g.Clip = clipBack;
                                        clipBack.Dispose();
                                    }
                                }

                                #endregion // boost グラフィックカード上でカーソルを描画
                            }
                        }
					}
				}

				#endregion // 再描画
			}
			catch (Exception)
			{
			}
		}
		#endregion // DrawUpdate

		#region Method EraseCursor
		/// <summary>
		///   カーソルの消去
		/// </summary>
		public void EraseCursor(PenID? penId)
		{
			// Removes one pointer's cursor, or every cursor when penId is null. The _lastEvent
			// entry is emptied so DrawThread skips it, and the cursor is removed from
			// _prevCursorDict. The draw signal makes the next frame repaint the old rectangle with
			// background. ThreadProc calls this while already holding the _prevCursorDict lock,
			// which works because the lock is reentrant on the same thread.
			if (penId != null)
			{
				lock (_lastEvent)
				{
					if (_lastEvent.ContainsKey(penId.Value))
					{
						_lastEvent[penId.Value].PenInfo = null;
						_lastEvent[penId.Value].EventArgs = null;
					}
				}

				lock (_prevCursorDict)
				{
					CursorInfo removed;
					if (_prevCursorDict.TryGetValue(penId.Value, out removed))
					{
						if (removed.CursorImage != null)
						{
							_erasedCursorImages.Add(removed.CursorImage);
						}
						_prevCursorDict.Remove(penId.Value);
					}
				}
			}
			else
			{
				lock (_lastEvent)
				{
					foreach (var item in _lastEvent)
					{
						item.Value.PenInfo = null;
						item.Value.EventArgs = null;
					}
				}

				lock (_prevCursorDict)
				{
					_prevCursorDict.Clear();
				}
			}

			_drawEvent.Set();
		}
		#endregion // EraseCursor

		#region Method GetSelectionCursor
		/// <summary>
		///   選択カーソルの種類を取得
		/// </summary>
		/// <param name="penId">センサー入力デバイス</param>
		/// <param name="bounds">描画範囲</param>
		/// <param name="angle">回転角度</param>
		/// <returns> カーソル画像</returns>
		private CursorType GetSelectionCursor(PenID penId, ref Rectangle bounds, out Single angle)
		{
			// Chooses the select-tool cursor for the pointer position. The pen group's group or
			// character-recognition buttons (only while the group is not transforming), or its
			// context-menu button, return Hand at once. Otherwise the result starts as Arrow with
			// angle 0, and selected objects are tested from the last one down to the first.
			var result = CursorType.Arrow;
			var posBounds = bounds;

			// 選択された図形ごとの本数を調べる
			Dictionary<PenID, Int32> selectCount = new Dictionary<PenID, Int32>();
			angle = 0F;

			DrawingForm.GroupInfo groupInfo;
			if (_drawForm.GroupInfoDictionary.TryGetValue(penId, out groupInfo))
			{
				if (((groupInfo.IsTransforming == false) &&
				     ((HitTest(posBounds.Location, groupInfo.GroupButtonBounds, new PointF(0, 0), 0)) ||
				      (HitTest(posBounds.Location, groupInfo.CharRecognizeButtonBounds, new PointF(0, 0), 0)))) ||
				    (HitTest(posBounds.Location, groupInfo.ContextMenuButtonBounds, new PointF(0,0),0)))
				{
					return CursorType.Hand;
				}
			}


			// Counts selected objects per owning pointer. Only this pointer's count is used later.
			foreach (DrawingObjectViewModel drawingObject in _drawForm.DrawingPage.DrawingObjects)
			{
				if (drawingObject.IsSelected)
				{
					if (drawingObject.OwnerId != null)
					{
						if (false == selectCount.ContainsKey(drawingObject.OwnerId.Value))
						{
							selectCount.Add(drawingObject.OwnerId.Value, 1);
						}
						else
						{
							selectCount[drawingObject.OwnerId.Value]++;
						}
					}
				}
			}

			// The loop does not stop on a hit, so when several selected objects match, the one
			// with the lowest index sets the final result.
			for (int i = _drawForm.DrawingPage.DrawingObjects.Count - 1; i >= 0; i--)
			{
				DrawingObjectViewModel drawingObject = _drawForm.DrawingPage.DrawingObjects[i];

				if (drawingObject.IsSelected && drawingObject.IsTransforming == false)
				{
					var handles = new SelectionHandleInfo[0];
					var selectionBounds = drawingObject.GetSelectionBounds(out handles);

					var angleTemp = (Single) (drawingObject.RotationAngle + drawingObject.RotationAngleDifference);
					var center = drawingObject.Bounds.Center();

					#region 図形上

					// For movable objects, lines are hit-tested against their widened stroke and
					// all others against the rotated selection bounds. A hit gives SizeAll and
					// centres bounds on the pointer.
					if (drawingObject.IsMoveEnabled())
					{
						Boolean HitBool = false;
						var lineDrawingObject = drawingObject as LineDrawingObjectViewModel;
						if (lineDrawingObject != null)
						{
							HitBool = HitTest(posBounds.Location, lineDrawingObject);
						}
						else
						{
							HitBool = HitTest(posBounds.Location, selectionBounds.ToRectangle(), center.ToDrawingPoint(), angleTemp);
						}
							
						if (HitBool)
						{
							result = CursorType.SizeAll;
							bounds = new Rectangle(posBounds.X - posBounds.Width / 2, posBounds.Y - posBounds.Height / 2, posBounds.Width, posBounds.Height);
						}
					}

					#endregion

					#region 図形八点上

					// A missing key leaves outValue at 0, so handles are tested only when this
					// pointer owns exactly one selected object.
					Int32 outValue;
					selectCount.TryGetValue(penId, out outValue);
					if (outValue == 1)
					{
						#region 選択カーソルの上が単一選択

						if (drawingObject.IsResizeEnabled() || drawingObject.IsRotateEnabled())
						{
							foreach (SelectionHandleInfo selectionHandle in handles)
							{
								System.Windows.Rect selectionBound = selectionHandle.Bounds;
								if (selectionHandle.Type == SelectionHandleType.ShowContextMenu)
								{
									// The context-menu handle is shifted by the object's button
									// offset, when one is set, before it is tested.
									if(drawingObject.ContextMenuButtonOffset != null)
									{
										selectionBound.Offset(drawingObject.ContextMenuButtonOffset.Value.X, drawingObject.ContextMenuButtonOffset.Value.Y);
									}
								}
								if (HitTest(posBounds.Location, selectionBound.ToRectangle(), center.ToDrawingPoint(), angleTemp))
								{
									// Corner and edge handles give the matching resize cursor and
									// pass the object's rotation as angle, so the image is turned
									// with the object. Any other handle gives Hand and leaves
									// angle unchanged. Only the first handle hit counts.
									switch (selectionHandle.Type)
									{
										case SelectionHandleType.ResizeTopLeft:
										case SelectionHandleType.ResizeBottomRight:
											result = CursorType.SizeNWSE;
											angle = angleTemp;
											break;
										case SelectionHandleType.ResizeBottomLeft:
										case SelectionHandleType.ResizeTopRight:
											result = CursorType.SizeNESW;
											angle = angleTemp;
											break;
										case SelectionHandleType.ResizeTopCenter:
										case SelectionHandleType.ResizeBottomCenter:
											result = CursorType.SizeNS;
											angle = angleTemp;
											break;
										case SelectionHandleType.ResizeCenterLeft:
										case SelectionHandleType.ResizeCenterRight:
											result = CursorType.SizeWE;
											angle = angleTemp;
											break;
										default:
											result = CursorType.Hand;
											break;
									}
									bounds = new Rectangle(posBounds.X - posBounds.Width / 2, posBounds.Y - posBounds.Height / 2, posBounds.Width, posBounds.Height);
									break;
								}
							}
						}
						#endregion
					}
					#endregion
				}
			}

			return result;
		}
		#endregion // GetSelectionCursor

		#region Method HitTest
		/// <summary>
		///   座標位置が矩形にあたっているか触ているか
		/// </summary>
		/// <param name="pos">座標位置</param>
		/// <param name="bounds">矩形</param>
		/// <param name="center">矩形の中心点</param>
		/// <param name="angle">矩形の角度(矩形の中心点を基準にしています)</param>
		/// <returns>指定座標が矩形内に含まれていたらtrue。それ以外はfalse。</returns>
		private Boolean HitTest(PointF pos, RectangleF bounds, PointF center, Single angle)
		{
			// Maps a rectangle from drawing coordinates to the screen and tests pos there. Matrix
			// calls prepend by default, so points are scaled first, then rotated about the scaled
			// centre, then shifted by -Viewport. Example: bounds (10, 10, 20, 20) at scale 2,
			// angle 0 and viewport (5, 0) become (15, 20, 40, 40). center is a struct copy, so
			// scaling it does not change the caller's value.
			using (var path = new GraphicsPath())
			{
				using (var matrix = new Matrix())
				{
					center.X *= this.DrawingScale;
					center.Y *= this.DrawingScale;

					matrix.Translate(-this.Viewport.X, -this.Viewport.Y);
					matrix.RotateAt(angle, center);
					matrix.Scale(this.DrawingScale, this.DrawingScale);

					path.AddRectangle(bounds);
					path.Transform(matrix);

					return path.IsVisible(pos);
				}
			}
		}

		/// <summary>
		///   座標位置が矩形にあたっているか触ているか
		/// </summary>
		/// <param name="pos">座標位置</param>
		/// <param name="drawObj">矩形</param>
		/// <returns>指定座標が矩形内に含まれていたらtrue。それ以外はfalse。</returns>
		private Boolean HitTest(PointF pos, LineDrawingObjectViewModel drawObj)
		{
			// Widens the line's hit area so that half the pen width plus the extra is at least 15
			// screen pixels; the extra is converted back to drawing units. Example: a pen width of
			// 4 at scale 2 gives a half-width of 4 screen pixels, so addValue is (15 - 4) / 2 =
			// 5.5.
			var addValue = 0f;
			using (var drawPen = DrawingObjectDrawer.CreateDrawPen(drawObj))
			{
				var width = drawPen.Width * this.DrawingScale / 2;
				addValue = (Math.Max(width, 15) - width) / this.DrawingScale;
			}

			using (var drawGraphicsPath = drawObj.GetGraphicsPath(this.Viewport.ToWindowsPoint(), this.DrawingScale, addValue, 0f))
			{
				return drawGraphicsPath.IsVisible(pos);
			}
		}

		#endregion // HitTest

		#region Method ThreadProc
		/// <summary>
		///   別スレッド処理
		/// </summary>
		private void ThreadProc()
		{
			// The timeout is read once when the thread starts, so a changed setting applies only
			// after the next load.
			Int32 cursorHideTimeout = SettingModel.AppProperties.General.CursorHideTimeout;
			var dwords = new List<PenID>();

			while (!_endThread)
			{
				Thread.Sleep(10);

				// Every 10 ms, under the dictionary lock, cursors whose timestamp lags
				// GetTickCount by at least the timeout are erased. Example: tick 5000, timestamp
				// 3000 and timeout 2000 give 2000 >= 2000, so that cursor goes. When no cursor is
				// shown, continue releases the lock right away.
				lock (_prevCursorDict)
				{
					if (_prevCursorDict.Count == 0)
					{
						continue;
					}

					UInt32 tick = PInvokeUtil.GetTickCount();

					foreach (var cursor in _prevCursorDict)
					{
						if ((long) tick - cursor.Value.Timestamp >= cursorHideTimeout)
						{
							dwords.Add(cursor.Key);
						}
					}

					// IDs are collected before erasing because EraseCursor removes entries from
					// the dictionary being enumerated. The list is reused and cleared after each
					// use.
					if (IsDisposed == false && dwords.Count > 0)
					{
						foreach (var item in dwords)
						{
							EraseCursor(item);
						}
						dwords.Clear();
					}
				}
			}
		}
		#endregion // ThreadProc

		#region Method DrawThread
		/// <summary>
		///   バッファを置き換えたカーソルの描画
		/// </summary>
		private void DrawThread()
		{
			// Polls the cancel and draw signals with 1 ms waits. Each frame resets the draw signal
			// and copies the _lastEvent values under that lock. It then renders each live pointer
			// with UpdateCursorImage outside the _prevCursorDict lock, and composes the frame
			// under that lock so timeouts and erases cannot change the cursor set mid-frame.
			while (!_drawThreadCancel.WaitOne(1))
			{
				if (_drawEvent.WaitOne(1))
				{
					_drawEvent.Reset();

					var eventList = new List<CursorEventInfo>();
					lock (_lastEvent)
					{
						eventList = new List<CursorEventInfo>(_lastEvent.Values);
					}

					foreach (var item in eventList)
					{
						// Entries emptied by EraseCursor are skipped.
						if (item.EventArgs != null && item.PenInfo != null)
						{
							UpdateCursorImage(item.PenInfo, item.EventArgs);
						}
						else
						{
							item.EventArgs = null;
							item.PenInfo = null;
						}
					}

					lock (_prevCursorDict)
					{
						// A new Graphics for the form is created and disposed on every frame.
						using(Graphics g = this.CreateGraphics())
						{
							DrawUpdate(g);
						}
						foreach (Bitmap image in _erasedCursorImages)
						{
							image.Dispose();
						}
						_erasedCursorImages.Clear();
					}
				}
			}
		}
		#endregion // DrawThread
	}
	#endregion // Class CursorDrawingForm
}
