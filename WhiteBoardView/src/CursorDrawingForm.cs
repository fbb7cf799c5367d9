/*
 * Draws a cursor for each pen, finger or mouse on a transparent, borderless, top-most form that
 * sits over the drawing form. OnTouchMove filters each move and stores it as the newest event for
 * its pen in _lastEvent, then sets _drawEvent. DrawThread wakes on that event, rebuilds each pen's
 * bitmap through UpdateCursorImage (sized by GetCursorSize, change-checked with GetPenColor and
 * GetPenSize) into _prevCursorDict, and repaints the changed areas with DrawUpdate. ThreadProc
 * polls every 10 ms and erases cursors that have been idle longer than the configured timeout, and
 * EraseCursor removes one cursor or all of them and triggers a repaint. Both dictionaries are
 * shared between the UI thread and the two worker threads and are changed under locks on
 * themselves; the threads start in OnLoad and are stopped by StopThread or OnClosed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Utility;
using WhiteBoard.View;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Utility;
using Point = System.Drawing.Point;

namespace WhiteBoard.View
{
	/// <summary>
	/// カーソル描画用フォーム
	/// </summary>
	class CursorDrawingForm : DrawingFormBase
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// カーソルのタイプ
		/// </summary>
		private enum CursorType
		{
			/// <summary>
			/// Every value except None keys a bitmap that LoadCursorBitmap adds to _cursorBmpDict;
			/// None has no bitmap, so indexing the dictionary with it would throw
			/// KeyNotFoundException.
			/// </summary>
			None,
			Arrow,
			SizeAll,
			SizeNS,
			SizeWE,
			SizeNESW,
			SizeNWSE,
			Hand,
			Beam,
			FadePen,
			FadePenHL,
		}

		/// <summary>
		/// カーソル情報
		/// </summary>
		private class CursorInfo
		{
			/// <summary>
			/// Copies the hover icon, tool and fade state from the pen when the entry is created.
			/// ARGB and PenSize are not set here; UpdateCursorImage supplies them with an object
			/// initializer. A null DrawingAttribute counts as not fading.
			/// </summary>
			public CursorInfo(PenInfo penInfo, System.Drawing.Point pos, Int32 timestamp, float scale)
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
			/// 最終更新時刻取得/設定
			/// </summary>
			public Int32 Timestamp
			{
				// Time of the last event applied to this cursor. ThreadProc compares it with
				// GetTickCount and erases the cursor once the difference reaches the hide timeout.
				get;
				set;
			}

			/// <summary>
			/// ホバリングユーザーアイコンID取得/設定
			/// </summary>
			public Int32 HoverIconID
			{
				// Key into _hbCursorBmpDict. A value with no key, such as the -1 that
				// UpdateCursorImage assigns to touch on the desktop board, draws no hover icon.
				get;
				set;
			}

			/// <summary>
			/// ホバリングユーザーアイコン表示フラグを取得/設定
			/// </summary>
			public bool ShowHoverIcon
			{
				get;
				set;
			}

			/// <summary>
			/// キャンバススケール値 取得/設定
			/// </summary>
			public float Scale
			{
				// DrawingScale at the time the image was built. A different current scale forces a
				// rebuild, because pen and eraser cursors are drawn at the scaled size.
				get;
				set;
			}

			/// <summary>
			/// ペン色(ARGB)取得/設定
			/// </summary>
			public int ARGB
			{
				// Pen colour at the time the image was built. It is compared with a fresh
				// GetPenColor value to decide whether the bitmap must be redrawn, and it also
				// fills the pen-tool cursor.
				get;
				set;
			}

			/// <summary>
			/// ペン太さ取得/設定
			/// </summary>
			public Size PenSize
			{
				// Unscaled size from GetPenSize at the time the image was built. It is used only
				// to detect changes; the drawn size comes from GetCursorSize.
				get;
				set;
			}

			/// <summary>
			/// 消えるペン取得/設定
			/// </summary>
			public bool IsFade
			{
				get;
				set;
			}

			/// <summary>
			/// 描画ツール
			/// </summary>
			public DrawingTool Tool
			{
				get;
				set;
			}

			/// <summary>
			/// 座標取得/設定
			/// </summary>
			public System.Drawing.Point Pos
			{
				get;
				set;
			}

			/// <summary>
			/// カーソル画像取得/設定
			/// </summary>
			public Bitmap CursorImage
			{
				// Bitmap owned by this entry. UpdateCursorImage disposes the old one before
				// drawing a new one, and DrawUpdate skips entries whose image is null.
				get;
				set;
			}

			/// <summary>
			/// 描画領域
			/// </summary>
			public System.Drawing.Rectangle DrawBounds
			{
				// Centres the image on Pos plus PosOffset. Example: a 32x32 image at Pos (100,50)
				// with offset (0,0) gives bounds (84,34,32,32). With no image the result is an
				// empty rectangle at the origin.
				get
				{
					Rectangle bounds = new Rectangle();
					if (CursorImage != null)
					{
						bounds.Width = CursorImage.Width;
						bounds.Height = CursorImage.Height;
						Point offset = this.PosOffset;
						bounds.X = offset.X + this.Pos.X - bounds.Width / 2;
						bounds.Y = offset.Y + this.Pos.Y - bounds.Height / 2;
					}
					return bounds;
				}
			}

			/// <summary>
			/// 座標オフセット取得/設定
			/// </summary>
			public System.Drawing.Point PosOffset
			{
				// Set only to (0,0) when an image is rebuilt, and left at its default for new
				// entries, so DrawBounds is always centred on Pos.
				get;
				set;
			}
		}

		/// <summary>
		/// カーソル描画用のイベント情報を表します。<see cref="CursorInfo"/>
		/// </summary>
		private class CursorEventInfo
		{
			/// <summary>
			/// Newest pen state and event for one pen. EraseCursor nulls both fields instead of
			/// removing the entry, and DrawThread skips entries where either field is null.
			/// </summary>
			public PenInfo PenInfo;
			public PenTouchEventArgs EventArgs;
		}
		#region [private]変数

		/// <summary>
		/// 描画フォーム
		/// </summary>
		private readonly DrawingForm _drawForm;

		/// <summary>
		/// 最後に処理したマウス移動イベントの時刻
		/// </summary>
		private long _lastMouseMoveEventTime;

		/// <summary>
		/// カーソル情報
		/// </summary>
		private readonly Dictionary<PenID, CursorInfo> _prevCursorDict = new Dictionary<PenID, CursorInfo>();

		/// <summary>
		/// 消去済みカーソルの画像(描画スレッドで破棄)
		/// </summary>
		private readonly List<Bitmap> _erasedCursorImages = new List<Bitmap>();

		/// <summary>
		/// カーソル用画像情報
		/// </summary>
		private Dictionary<CursorType, Bitmap> _cursorBmpDict = new Dictionary<CursorType, Bitmap>();

		/// <summary>
		/// カーソル用画像情報
		/// </summary>
		private Dictionary<Int32, Bitmap> _hbCursorBmpDict = new Dictionary<Int32, Bitmap>();

		/// <summary>
		/// 消去用カーソル描画領域
		/// </summary>
		private List<Rectangle> _lastDrawRectangle = new List<Rectangle>();

		/// <summary>
		/// 描画スレッド終了要求イベント
		/// </summary>
		private System.Threading.ManualResetEvent _drawThreadCancel = new System.Threading.ManualResetEvent(false);

		/// <summary>
		/// 描画用のイベントを表します。此処が当たったら、スレッド動作。
		/// </summary>
		private System.Threading.ManualResetEvent _drawEvent = new System.Threading.ManualResetEvent(false);

		/// <summary>
		/// ペンごとの最後のイベント
		/// </summary>
		private Dictionary<PenID, CursorEventInfo> _lastEvent = new Dictionary<PenID, CursorEventInfo>();
		#endregion

		#region [private]メソッド

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here before the base form.
			if( disposing && ( this.components != null ) )
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CursorDrawingForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 0, 0 );
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.IsTransparentBackground = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CursorDrawingForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.ResumeLayout( false );
		}

		#endregion [private]メソッド

		#region [private]変数

		/// <summary>
		/// カーソル描画スレッド
		/// </summary>
		System.Threading.Thread _thread;
		/// <summary>
		/// カーソル描画スレッド延長実行フラグ(動作延長:true / スレッド終了:false)
		/// </summary>
		volatile bool _endThread = false;
		/// <summary>
		/// リモートホバりングモード
		/// </summary>
		private bool _remoteHoverMode;

		/// <summary>
		/// 描画用のスレッドを表します。
		/// </summary>
		System.Threading.Thread _drawThread;


		/// <summary>
		/// 最後のボードのタイプ
		/// </summary>
		DrawingBoardType _lastBoardType;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// カーソル描画用のフォームクラスのインスタンスを初期化します。
		/// </summary>
		public CursorDrawingForm( DrawingForm drawForm )
			: base( drawForm.Pens )
		{
			// The bitmaps load before InitializeComponent. The scale starts at 1 and the viewport
			// at the origin until the owner sets them.
			_drawForm = drawForm;
			this.DrawingScale = 1.0F;
			this.Viewport = new System.Drawing.Point( 0, 0 );
			LoadCursorBitmap();
			this.InitializeComponent();

			//Windows8以上はディスプレイ複製のためにキャプチャー対象決めるので、
			//なにかしらタイトルを付けておく。
			if ( System.Environment.OSVersion.IsWindows8orLater() )
			{
				Text = Resource.String.Label.AppName;
			}
		}

		/// <summary>
		/// カーソル描画用のフォームクラスのインスタンスを初期化します。
		/// </summary>
		public CursorDrawingForm( DrawingForm drawForm, bool remoteHoverMode )
			: base( drawForm.Pens )
		{
			// Same as the other constructor, plus the remote hover flag. That flag makes
			// UpdateCursorImage draw hover icons instead of tool cursors, keeps the cursor on
			// touch-down and removes the drawing-in-progress skip in OnTouchMove.
			_drawForm = drawForm;
			_remoteHoverMode = remoteHoverMode;
			this.DrawingScale = 1.0F;
			this.Viewport = new System.Drawing.Point( 0, 0 );
			LoadCursorBitmap();
			this.InitializeComponent();

			//Windows8以上はディスプレイ複製のためにキャプチャー対象決めるので、
			//なにかしらタイトルを付けておく。
			if ( System.Environment.OSVersion.IsWindows8orLater() )
			{
				Text = Resource.String.Label.AppName;
			}
		}

		#endregion コンストラクタ

		#region[プロパティオーバーライド]

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				// ORs in the extended style bit labelled WS_EX_TRANSPARENT and keeps every style
				// the base class already set.
				System.Windows.Forms.CreateParams cp = base.CreateParams;
				//WS_EX_TRANSPARENT
				cp.ExStyle |= 0x20;
				return cp;
			}
		}
		#endregion

		#region [protected]メソッドオーバーライド

		protected override void OnLoad( EventArgs e )
		{
			// The worker threads start only once the form is loaded and has a handle, which both
			// the touch-effect call and DrawThread's CreateGraphics rely on.
			base.OnLoad( e );

			//タッチエフェクトを無効に。
			MultiTouchUtil.EnableToggleTouchEffect( Handle, false );

			//カーソル描画スレッド開始
			_endThread = false;
			// _endThread is cleared first so that ThreadProc's loop runs and OnClosing goes back
			// to turning close requests into the exit command.
			_thread = new System.Threading.Thread( this.ThreadProc );
			_thread.Start();

			//マウスやペンカーソル描画スレッド開始
			if ( _drawThread == null )
			{
				// Both events are reset before the thread starts, so a stale cancel or draw signal
				// from an earlier run cannot end the thread at once or trigger a paint.
				_drawEvent.Reset();

				_drawThreadCancel.Reset();
				_drawThread = new System.Threading.Thread( this.DrawThread );
				_drawThread.Start();
			}
		}

		/// <summary>
		/// アクティベートスルー対応。フォーム自体がアクティブになっても描画画面のボタン類を有効に。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnActivated( EventArgs e )
		{
			base.OnActivated( e );

			// Hands focus back to the drawing form whenever this overlay is activated, so the
			// overlay doesn't keep focus from the drawing form.
			_drawForm.Focus();
		}

		/// <summary>
		/// ThreadProc stops only through the volatile flag and is not joined, so it may finish one
		/// more pass after this returns. The draw thread is signalled and joined, so it has exited
		/// before this method returns. Setting _endThread also lets OnClosing close the form.
		/// </summary>
		public void StopThread()
		{
			//カーソル描画スレッド終了
			if ( _thread != null )
			{
				_endThread = true;
				_thread = null;
			}

			//マウスやペンカーソル描画スレッド終了
			if ( _drawThread != null )
			{
				_drawThreadCancel.Set();
				_drawThread.Join();
				_drawThread = null;
			}
		}

		protected override void OnClosing( CancelEventArgs e )
		{
			// While _endThread is still false, a close request runs the main view model's exit
			// command and is cancelled. The form closes only after StopThread or OnClosed has set
			// the flag, or when the main window or its view model is missing.
			if ( !_endThread && _drawForm != null && _drawForm.MainWindow != null && _drawForm.MainWindow.DataContext is MainWindowViewModel )
			{
				MainWindowViewModel viewModel = _drawForm.MainWindow.DataContext as MainWindowViewModel;
				viewModel.AppExitCommand.Execute( new CommandParameterCollection( new bool[] { false } ) );

				e.Cancel = true;
				return;
			}

			base.OnClosing( e );
		}

		/// <summary>
		/// Unlike StopThread, this only signals the draw thread and does not wait for it to finish.
		/// </summary>
		protected override void OnClosed( EventArgs e )
		{
			//カーソル描画スレッド終了
			if ( _thread != null )
			{
				_endThread = true;
				_thread = null;
			}

			//マウスやペンカーソル描画スレッド終了
			if ( _drawThread != null )
			{
				_drawThreadCancel.Set();
				_drawThread = null;
			}

			base.OnClosed( e );
		}

		/// <summary>
		/// A contact removes that pen's cursor, and EraseCursor then triggers a repaint that clears
		/// it from the screen; in remote hover mode the icon stays. Every path returns false.
		/// </summary>
		protected override bool OnTouchDown( PenInfo penInfo, PenTouchEventArgs e )
		{
			//カーソル描画消去
			if ( !_remoteHoverMode )
				EraseCursor( penInfo.Id );

			return false;
		}

		/// <summary>
		/// Runs on the input thread and draws nothing. It filters the event, records it as the
		/// newest one for its pen and wakes DrawThread, so a burst of moves collapses to the latest
		/// move per pen.
		/// </summary>
		protected override bool OnTouchMove( PenInfo penInfo, PenTouchEventArgs e )
		{
			//描画中はブラシの描画は外部デバイスで行っているため処理なし
			//ただし、消しゴムとフィルタと図形認識描画と横線ツールと認識部品に関しては本体のみ
			if ( penInfo.IsDrawing &&
				penInfo.Tool != DrawingTool.Eraser &&
				penInfo.Tool != DrawingTool.Select &&
				penInfo.Tool != DrawingTool.Scroll &&
				penInfo.Tool != DrawingTool.RegionCapture &&
				penInfo.Tool != DrawingTool.TextInsert &&
				penInfo.Tool != DrawingTool.AutoChart &&
				!_remoteHoverMode &&
				!penInfo.IsButtonEraseMode)
			{
				return false;
			}

			//パームイレースの無効領域上だったらカーソルは無し
			if ( penInfo.Id.IsTouch && !penInfo.IsTouchEraseMode && _drawForm.ContainPalmEraserInvalidRegion( e.Location ) )
			{
				EraseCursor( penInfo.Id );
				return false;
			}

			// A mouse with no cursor entry has its first move after a gap of more than 200
			// dropped, and that move's time is recorded. Example: last=1000; a move at 1300 is
			// dropped and last becomes 1300; a move at 1310 passes because 1500 is not less than
			// 1310. Once the draw thread has created an entry for the mouse, this check is
			// skipped.
			lock ( this._prevCursorDict )
			{
				//マウスイベントはペン・指が登録されている時に発生するものなので、登録されている時は無視。
				if ( !this._prevCursorDict.ContainsKey( penInfo.Id ) && penInfo.Id.IsMouse )
				{
					//前回の記録から200ms以上経過したマウスイベントは間引く(エラー対策)
					if ( _lastMouseMoveEventTime + 200 < e.Timestamp )
					{
						_lastMouseMoveEventTime = e.Timestamp;
						return false;
					}
				}
			}

			lock ( this._lastEvent )
			{
				// The entry is reused and overwritten, so only the newest event per pen survives
				// until DrawThread copies the list.
				if ( this._lastEvent.ContainsKey( penInfo.Id ) )
				{
					this._lastEvent[penInfo.Id].PenInfo = penInfo;
					this._lastEvent[penInfo.Id].EventArgs = e;
				}
				else
				{
					var info = new CursorEventInfo();
					info.PenInfo = penInfo;
					info.EventArgs = e;
					this._lastEvent.Add( penInfo.Id, info );
				}
			}

			//ボードのタイプを保存
			MainWindowViewModel mainViewModel = ( _drawForm.MainWindow.DataContext as MainWindowViewModel );
			// The board type is cached here because UpdateCursorImage, which runs on DrawThread,
			// uses it to decide whether to apply the desktop hover-icon remapping.
			if ( mainViewModel != null )
			{
				this._lastBoardType = mainViewModel.CurrentBoardType;
			}
			//描画用スレッドを実行する
			_drawEvent.Set();

			//メソッド内で停止中のスクリーンセーバーのキャンセル処理を行う
			if ( CursorDrawingForm.IsRunningScreenSaver() == 0 )
			{
				CancelScreenSaver();
			}

			return false;
		}

		#endregion [protected]メソッドオーバーライド

		#region [public]プロパティ

		/// <summary>
		/// 表示スケール
		/// </summary>
		public float DrawingScale
		{
			// Display scale, 1 at construction. GetCursorSize uses it for pen and eraser cursor
			// sizes, and HitTest uses it to map page coordinates to the screen.
			get;
			set;
		}

		/// <summary>
		/// 表示視点座標値(Unitは1dot単位で、DrawingScaleを考慮しない値)
		/// </summary>
		public Point Viewport
		{
			// Display origin in unscaled dots. HitTest subtracts it after scaling and rotation.
			get;
			set;
		}

		/// <summary>
		/// 描画カーソルの描画有無を設定
		/// </summary>
		public Boolean IsNoDrawingCursor
		{
			// When true, DrawUpdate still composes the cursor areas and records them for erasing,
			// but paints nothing to the screen.
			get;
			set;
		}
		#endregion

		#region [private]メソッド

		/// <summary>
		/// カーソル用画像リソースのロード
		/// </summary>
		private void LoadCursorBitmap()
		{
			// Both dictionaries are cleared first so that a repeated call does not fail on
			// duplicate keys. The hover keys ending in 01 are the values UpdateCursorImage derives
			// for pens 1 to 4; the keys ending in 02 can only come from a pen's own HoverIconID.
			_cursorBmpDict.Clear();
			_cursorBmpDict.Add( CursorType.Arrow, new System.Drawing.Bitmap( Resource.Image.Cursor.Arrow.StreamSource ) );
			_cursorBmpDict.Add( CursorType.SizeAll, new System.Drawing.Bitmap( Resource.Image.Cursor.SizeAll.StreamSource ) );
			_cursorBmpDict.Add( CursorType.SizeNS, new System.Drawing.Bitmap( Resource.Image.Cursor.SizeNS.StreamSource ) );
			_cursorBmpDict.Add( CursorType.SizeWE, new System.Drawing.Bitmap( Resource.Image.Cursor.SizeWE.StreamSource ) );
			_cursorBmpDict.Add( CursorType.SizeNESW, new System.Drawing.Bitmap( Resource.Image.Cursor.SizeNESW.StreamSource ) );
			_cursorBmpDict.Add( CursorType.SizeNWSE, new System.Drawing.Bitmap( Resource.Image.Cursor.SizeNWSE.StreamSource ) );
			_cursorBmpDict.Add( CursorType.Hand, new System.Drawing.Bitmap( Resource.Image.Cursor.Hand.StreamSource ) );
			_cursorBmpDict.Add( CursorType.Beam, new System.Drawing.Bitmap( Resource.Image.Cursor.Beam2.StreamSource ) );
			_cursorBmpDict.Add( CursorType.FadePen, new System.Drawing.Bitmap( Resource.Image.Cursor.FadePen.StreamSource ) );
			_cursorBmpDict.Add( CursorType.FadePenHL, new System.Drawing.Bitmap( Resource.Image.Cursor.FadePenHL.StreamSource ) );

			_hbCursorBmpDict.Clear();
			_hbCursorBmpDict.Add( 0x0101, new System.Drawing.Bitmap( Resource.Image.Pointer.Pointer_0101.StreamSource ) );
			_hbCursorBmpDict.Add( 0x0201, new System.Drawing.Bitmap( Resource.Image.Pointer.Pointer_0201.StreamSource ) );
			_hbCursorBmpDict.Add( 0x0301, new System.Drawing.Bitmap( Resource.Image.Pointer.Pointer_0301.StreamSource ) );
			_hbCursorBmpDict.Add( 0x0401, new System.Drawing.Bitmap( Resource.Image.Pointer.Pointer_0401.StreamSource ) );
			_hbCursorBmpDict.Add( 0x0102, new System.Drawing.Bitmap( Resource.Image.Pointer.Pointer_0102.StreamSource ) );
			_hbCursorBmpDict.Add( 0x0202, new System.Drawing.Bitmap( Resource.Image.Pointer.Pointer_0202.StreamSource ) );
			_hbCursorBmpDict.Add( 0x0302, new System.Drawing.Bitmap( Resource.Image.Pointer.Pointer_0302.StreamSource ) );
			_hbCursorBmpDict.Add( 0x0402, new System.Drawing.Bitmap( Resource.Image.Pointer.Pointer_0402.StreamSource ) );
		}

		/// <summary>
		/// カーソル画像更新
		/// </summary>
		/// <param name="penInfo">ペン情報</param>
		/// <param name="e">イベント情報</param>
		private void UpdateCursorImage( PenInfo penInfo, PenTouchEventArgs e )
		{
			// Runs on DrawThread for one pen's newest event. It reuses the existing bitmap when
			// nothing visible changed; otherwise it rebuilds the bitmap at the size from
			// GetCursorSize, drawing the tool cursor, or the hover icon in remote hover mode.
			// Exceptions are swallowed, so one raised before the new bitmap exists, such as
			// GetCursorSize's ArgumentException for an unknown tool, leaves the entry without an
			// image, and DrawUpdate skips it.
			try
			{
				CursorInfo cursorInfo = null;

				int hoverImageId = penInfo.HoverIconID;
				bool showHoverIcon = penInfo.ShowHoverIcon;

				//クリア情報を取得し、カーソル画像が更新必要かチェック
				bool hasCursorInfo;
				lock ( this._prevCursorDict )
				{
					hasCursorInfo = _prevCursorDict.TryGetValue( penInfo.Id, out cursorInfo );
				}
				if ( hasCursorInfo )
				{
					//遠隔操作の場合はイレーサー中もアイコンを表示
					if ( this._lastBoardType == DrawingBoardType.Desktop )
					{
						if ( this._remoteHoverMode && ( !this._hbCursorBmpDict.ContainsKey( hoverImageId ) ) )
						{
							if ( penInfo.Id.IsPen && ( 1 <= penInfo.Id.ID ) && ( penInfo.Id.ID <= 4 ) )
							{
								hoverImageId = ( ( penInfo.Id.ID << 8 ) | 0x0001 );
							}
							else if ( penInfo.Id.IsTouch )
							{
								hoverImageId = ( -1 );
							}
							else if ( penInfo.Id.IsMouse )
							{
								hoverImageId = 0x0101;
							}
							else
							{
								hoverImageId = 0x0101;
							}
						}
					}

					Boolean isUpdate = false;
					Size penSize;

					// In remote hover mode, a change of icon or of its visibility forces a
					// rebuild, on top of the checks below.
					if ( this._remoteHoverMode )
					{
						if ( ( hoverImageId != cursorInfo.HoverIconID ) || ( showHoverIcon != cursorInfo.ShowHoverIcon ) )
						{
							isUpdate = true;
						}
					}

					// The chain stops at the first matching branch. A tool or scale change, or a
					// change of the fade flag, rebuilds the bitmap. Select and TextInsert always
					// rebuild. Scroll, RegionCapture and AutoChart skip the colour and size
					// comparison because their images don't depend on them.
					if ( cursorInfo.Tool != penInfo.Tool || cursorInfo.Scale != DrawingScale )
					{
						isUpdate = true;
					}
					else if ( penInfo.DrawingAttribute != null && cursorInfo.IsFade != penInfo.DrawingAttribute.IsFade )
					{
						isUpdate = true;
					}
					else if ( penInfo.Tool == DrawingTool.Select )
					{
						isUpdate = true;
					}
					else if ( penInfo.Tool == DrawingTool.TextInsert )
					{
						isUpdate = true;
					}
					else if ( penInfo.Tool != DrawingTool.Scroll && penInfo.Tool != DrawingTool.RegionCapture && penInfo.Tool != DrawingTool.AutoChart )
					{
						int newARGB = GetPenColor( penInfo ).ToArgb();
						penSize = GetPenSize( penInfo, e );
						if ( cursorInfo.ARGB != newARGB )
						{
							isUpdate = true;
						}
						if ( cursorInfo.PenSize != penSize )
						{
							isUpdate = true;
						}
					}

					//描画が必要かチェック
					if ( !isUpdate )
					{
						// Nothing visible changed, so only the position and timestamp move. The
						// old bitmap is reused and DrawBounds follows the new Pos.
						cursorInfo.Pos = e.Location;
						cursorInfo.Timestamp = e.Timestamp;
						return;
					}

					//古いのが存在するとき
					if ( cursorInfo.CursorImage != null )
					{
						cursorInfo.CursorImage.Dispose();
					}
					// Any old bitmap was disposed above, and clearing the reference
					// leaves the entry with no image until the new bitmap is assigned further
					// down.
					cursorInfo.CursorImage = null;

					//各値の記録
					cursorInfo.Tool = penInfo.Tool;
					cursorInfo.Pos = e.Location;
					cursorInfo.Timestamp = e.Timestamp;
					cursorInfo.Scale = DrawingScale;
					cursorInfo.HoverIconID = hoverImageId;
					cursorInfo.ShowHoverIcon = showHoverIcon;
					cursorInfo.ARGB = GetPenColor( penInfo ).ToArgb();
					cursorInfo.PenSize = GetPenSize( penInfo, e );
					// Every compared value is refreshed at once, so the next event compares
					// against exactly what this bitmap shows.
					cursorInfo.PosOffset = new System.Drawing.Point( 0, 0 );
				}
				else
				{
					//カーソル情報が無い場合は生成(ペンID登録時、新規に登録)
					//古いデータが無いと視聴側から来ているので、新規作成・登録
					cursorInfo = new CursorInfo( penInfo, e.Location, e.Timestamp, DrawingScale ) { ARGB = GetPenColor( penInfo ).ToArgb(), PenSize = GetPenSize( penInfo, e ), HoverIconID = hoverImageId, ShowHoverIcon = showHoverIcon };
					// If an entry appeared for this pen in the meantime, the new one is not
					// stored, and the image built below goes only into this local object.
					lock ( this._prevCursorDict )
					{
						if ( !this._prevCursorDict.ContainsKey( penInfo.Id ) )
						{
							this._prevCursorDict.Add( penInfo.Id, cursorInfo );
						}
					}
				}

				//カーソルサイズ取得
				Size cursorSize = new Size();
				// This throws for tools it doesn't know, and the outer catch then ends the update.
				GetCursorSize( penInfo, DrawingScale, ref cursorSize, e );

				//カーソルイメージの開始
				Size bitmapSize = new Size( cursorSize.Width, cursorSize.Height );
				Bitmap hoverImage = null;
				// A hover icon larger than the cursor widens the bitmap so that both fit when
				// centred.
				if ( this._hbCursorBmpDict.TryGetValue( cursorInfo.HoverIconID, out hoverImage ) )
				{
					if ( hoverImage.Width > bitmapSize.Width )
					{
						bitmapSize.Width = hoverImage.Width;
					}
					if ( hoverImage.Height > bitmapSize.Height )
					{
						bitmapSize.Height = hoverImage.Height;
					}
				}
				// One extra pixel each way makes room for the border that DrawRectangle draws on
				// the right and bottom edges. Example: a 10x10 cursor gives an 11x11 bitmap, and
				// the shape's X = (11-10)/2 = 0.
				bitmapSize.Width = Math.Max( bitmapSize.Width, cursorSize.Width + 1 );
				bitmapSize.Height = Math.Max( bitmapSize.Height, cursorSize.Height + 1 );
				cursorInfo.CursorImage = new Bitmap( bitmapSize.Width, bitmapSize.Height );
				Graphics g = Graphics.FromImage( cursorInfo.CursorImage );
				try
				{
					//カーソル描画処理開始(アイコン→ペン・消しゴム等に)
					//描画イメージの作成
					if ( !this._remoteHoverMode )
					{
						//描画カーソル描画
						{
							//消しゴム時は白抜き黒線の四角を表示
							if ( penInfo.IsButtonEraseMode || ( e.IsRemotePen == false && e.IsBackIR == true ) )
							{
								// Button-erase mode, or a local event flagged as back IR, draws a
								// white square with a black border at the eraser size, whatever
								// the tool.
								using ( SolidBrush brush = new SolidBrush( Color.White ) )
								{
									using ( Pen pen = new Pen( Color.Black ) )
									{
										Rectangle imageRect = new Rectangle();
										imageRect.Width = cursorSize.Width;
										imageRect.Height = cursorSize.Height;
										imageRect.X = ( bitmapSize.Width - imageRect.Width ) / 2;
										imageRect.Y = ( bitmapSize.Height - imageRect.Height ) / 2;
										g.FillRectangle( brush, imageRect );
										g.DrawRectangle( pen, imageRect );
									}
								}
							}
							else
							{
								//ペンの場合
								if ( penInfo.DrawingAttribute != null && penInfo.DrawingAttribute.IsFade )
								{
									// The fade check comes before the tool checks, so any fading
									// attribute gets the fade pen image, with the highlighter
									// variant only for HLMarker.
									Rectangle imageRect = new Rectangle();
									Bitmap image;
									if ( penInfo.Tool == DrawingTool.HLMarker )
									{
										image = this._cursorBmpDict[CursorType.FadePenHL];
									}
									else
									{
										image = this._cursorBmpDict[CursorType.FadePen];
									}
									imageRect.Width = image.Width;
									imageRect.Height = image.Height;
									imageRect.X = ( bitmapSize.Width - imageRect.Width ) / 2;
									imageRect.Y = ( bitmapSize.Height - imageRect.Height ) / 2;
									g.DrawImageUnscaledAndClipped( image, imageRect );
								}
								else if ( penInfo.Tool == DrawingTool.Select )
								{
									// No cursor is drawn without a page. GetSelectionCursor picks
									// the image and angle from what is under e.Location, and the
									// size stays cursorSize.
									if ( this._drawForm.DrawingPage != null )
									{
										Rectangle imageRect = new Rectangle( e.Location, cursorSize );
										float angle;
										CursorType selCursorType = GetSelectionCursor( penInfo.Id, ref imageRect, out angle );

										// Translating to the centre, rotating and translating back
										// rotates the image about the bitmap centre;
										// ResetTransform then clears the transform.
										g.TranslateTransform( bitmapSize.Width / 2, bitmapSize.Height / 2 );
										g.RotateTransform( angle );
										g.TranslateTransform( -bitmapSize.Width / 2, -bitmapSize.Height / 2 );
										imageRect.X = ( bitmapSize.Width - imageRect.Width ) / 2;
										imageRect.Y = ( bitmapSize.Height - imageRect.Height ) / 2;
										g.DrawImageUnscaledAndClipped(
											this._cursorBmpDict[selCursorType], imageRect );
										g.ResetTransform();
									}
								}
								else if ( penInfo.Tool == DrawingTool.Scroll )
								{
									bool isDraw = true;
									// While a scroll is owned by one touch pen, other touch pens
									// get an empty bitmap, so only the scrolling finger shows the
									// hand.
									if ( penInfo.Id.IsTouch && _drawForm.ScrollPenID != null )
									{
										isDraw = ( _drawForm.ScrollPenID.Value == penInfo.Id );
									}
									if ( isDraw )
									{
										Bitmap image = this._cursorBmpDict[CursorType.Hand];
										Rectangle imageRect = new Rectangle();
										imageRect.Width = image.Width;
										imageRect.Height = image.Height;
										imageRect.X = ( bitmapSize.Width - imageRect.Width ) / 2;
										imageRect.Y = ( bitmapSize.Height - imageRect.Height ) / 2;
										g.DrawImageUnscaledAndClipped( image, imageRect );
									}
								}
								else if ( penInfo.Tool == DrawingTool.RegionCapture )
								{
									Bitmap image = this._cursorBmpDict[CursorType.Arrow];
									Rectangle imageRect = new Rectangle();
									imageRect.Width = image.Width;
									imageRect.Height = image.Height;
									imageRect.X = ( bitmapSize.Width - imageRect.Width ) / 2;
									imageRect.Y = ( bitmapSize.Height - imageRect.Height ) / 2;
									g.DrawImageUnscaledAndClipped( image, imageRect );
								}
								else if ( penInfo.Tool == DrawingTool.TextInsert )
								{
									Bitmap image = this._cursorBmpDict[CursorType.Beam];
									Rectangle imageRect = new Rectangle();
									imageRect.Width = image.Width;
									imageRect.Height = image.Height;
									imageRect.X = ( bitmapSize.Width - imageRect.Width ) / 2;
									imageRect.Y = ( bitmapSize.Height - imageRect.Height ) / 2;
									g.DrawImageUnscaledAndClipped( image, imageRect );
								}
								else if ( penInfo.Tool == DrawingTool.AutoChart )
								{
									Bitmap image = this._cursorBmpDict[CursorType.Arrow];

									Rectangle imageRect = new Rectangle();
									imageRect.Width = image.Width;
									imageRect.Height = image.Height;
									imageRect.X = ( bitmapSize.Width - imageRect.Width ) / 2;
									imageRect.Y = ( bitmapSize.Height - imageRect.Height ) / 2;

									g.DrawImageUnscaledAndClipped( image, imageRect );
								}
								else
								{
									//色取得
									Color color = Color.FromArgb( cursorInfo.ARGB );

									//ブラシ・ペン定義
									using ( SolidBrush brush = new SolidBrush( color ) )
									{
										// Pen tools draw a shape in the stored pen colour with a
										// black outline at the scaled size. Tools not listed below
										// leave the bitmap transparent.
										using ( Pen pen = new Pen( Color.Black ) )
										{
											Rectangle imageRect = new Rectangle();
											imageRect.Width = cursorSize.Width;
											imageRect.Height = cursorSize.Height;
											imageRect.X = ( bitmapSize.Width - imageRect.Width ) / 2;
											imageRect.Y = ( bitmapSize.Height - imageRect.Height ) / 2;

											//ペン別カーソル描画
											if ( penInfo.Tool == DrawingTool.Eraser )
											{
												g.FillRectangle( brush, imageRect );
												g.DrawRectangle( pen, imageRect );
											}
											else if ( penInfo.Tool == DrawingTool.Marker )
											{
												// A 5-pixel marker circle is drawn 4 pixels wide or
												// high; every other size is kept.
												if ( imageRect.Width == 5 )
												{
													imageRect.Width = 4;
												}
												if ( imageRect.Height == 5 )
												{
													imageRect.Height = 4;
												}
												g.FillEllipse( brush, imageRect );
												g.DrawEllipse( pen, imageRect );
											}
											else if ( penInfo.Tool == DrawingTool.HLMarker )
											{
												g.FillRectangle( brush, imageRect );
												g.DrawRectangle( pen, imageRect );
											}
											else if ( penInfo.Tool == DrawingTool.Shape )
											{
												if ( imageRect.Width == 5 )
												{
													imageRect.Width = 4;
												}
												if ( imageRect.Height == 5 )
												{
													imageRect.Height = 4;
												}
												// Highlighter shapes show a square and other shapes
												// a circle. DrawingAttribute is read without a null
												// check here, so a null attribute ends in the outer
												// catch.
												if ( penInfo.DrawingAttribute.IsHighlighter )
												{
													g.FillRectangle( brush, imageRect );
													g.DrawRectangle( pen, imageRect );
												}
												else
												{
													g.FillEllipse( brush, imageRect );
													g.DrawEllipse( pen, imageRect );
												}
											}
										}
									}
								}
							}
						}
					}
					else if ( hoverImage != null && cursorInfo.ShowHoverIcon )
					{
						//ホバリングカーソル描画
						Rectangle imageRect = new Rectangle();
						// In remote hover mode only the hover icon is drawn, centred, and only
						// when the pen asks to show it and its ID has a bitmap; otherwise the
						// bitmap stays empty.
						imageRect.Width = hoverImage.Width;
						imageRect.Height = hoverImage.Height;
						imageRect.X = ( bitmapSize.Width - hoverImage.Width ) / 2;
						imageRect.Y = ( bitmapSize.Height - hoverImage.Height ) / 2;
						g.DrawImageUnscaledAndClipped( hoverImage, imageRect );
					}
				}
				finally
				{
					// The Graphics is released even when drawing throws, before the outer catch
					// swallows the exception.
					g.Dispose();
				}
			}
			catch ( Exception exc )
			{
				//対処しない
			}
		}

		/// <summary>
		/// ペン色取得
		/// </summary>
		/// <param name="penInfo">ペン情報</param>
		/// <returns>色</returns>
		private Color GetPenColor( PenInfo penInfo )
		{
			// White is returned for a null attribute, for a highlighter attribute of an unlisted
			// type, or after any exception. Highlighters give their Color2 and other attributes
			// give Color.
			System.Drawing.Color color = System.Drawing.Color.White;
			try
			{
				if ( penInfo.DrawingAttribute != null )
				{
					if ( penInfo.DrawingAttribute.IsHighlighter )
					{
						StrokeDrawingAttribute strokeAttr = penInfo.DrawingAttribute as StrokeDrawingAttribute;
						if ( strokeAttr != null )
						{
							color = strokeAttr.Color2.ToDrawingColor();
						}
						else
						{
							LineDrawingAttribute lineAttr = penInfo.DrawingAttribute as LineDrawingAttribute;
							if ( lineAttr != null )
							{
								color = lineAttr.Color2.ToDrawingColor();
							}
							else
							{
								RectangleDrawingAttribute rectAttr = penInfo.DrawingAttribute as RectangleDrawingAttribute;
								if ( rectAttr != null )
								{
									color = rectAttr.Color2.ToDrawingColor();
								}
								else
								{
									EllipseDrawingAttribute ellipseAttr = penInfo.DrawingAttribute as EllipseDrawingAttribute;
									if ( ellipseAttr != null )
									{
										color = ellipseAttr.Color2.ToDrawingColor();
									}
									else
									{
										TriangleDrawingAttribute triangleAttr = penInfo.DrawingAttribute as TriangleDrawingAttribute;
										if ( triangleAttr != null )
										{
											color = triangleAttr.Color2.ToDrawingColor();
										}
									}
								}
							}
						}
					}
					else
					{
						color = penInfo.DrawingAttribute.Color.ToDrawingColor();
					}
				}
			}
			catch ( Exception )
			{
				//対処しない
			}
			return color;
		}

		/// <summary>
		/// ペンサイズ取得
		/// </summary>
		/// <param name="penInfo">ペン情報</param>
		/// <returns>サイズ</returns>
		private Size GetPenSize( PenInfo penInfo, PenTouchEventArgs e )
		{
			// Gives the unscaled size used only for change detection in UpdateCursorImage. Width
			// comes from the tool's thickness, and height copies width unless the eraser size
			// supplies both. Example: a marker of thickness 8 gives 8x8.
			Size size = new Size( 0, 0 );
			try
			{
				// The erase-mode condition is excluded here so that it falls through to the eraser
				// sizes below, even when an attribute exists.
				if ( penInfo.DrawingAttribute != null && !penInfo.IsButtonEraseMode && !( e.IsRemotePen == false && e.IsBackIR == true ) )
				{
					if ( penInfo.Tool == DrawingTool.Marker )
					{
						{
							size.Width = (int)( penInfo.DrawingAttribute.Thickness );
						}
					}
					else if ( penInfo.Tool == DrawingTool.HLMarker )
					{
						StrokeDrawingAttribute attr = (StrokeDrawingAttribute)penInfo.DrawingAttribute;
						{
							size.Width = (int)( attr.Thickness2 );
						}
					}
					else if ( penInfo.Tool == DrawingTool.Shape )
					{
						if ( penInfo.ShapeType == ShapeType.Line )
						{
							LineDrawingAttribute attr = (LineDrawingAttribute)penInfo.DrawingAttribute;
							if ( attr.IsHighlighter )
							{
								size.Width = (int)( attr.Thickness2 );
							}
							else
							{
								size.Width = (int)( attr.Thickness );
							}
						}
						else if ( penInfo.ShapeType == ShapeType.Rectangle )
						{
							RectangleDrawingAttribute attr = (RectangleDrawingAttribute)penInfo.DrawingAttribute;
							if ( attr.IsHighlighter )
							{
								size.Width = (int)( attr.Thickness2 );
							}
							else
							{
								size.Width = (int)( attr.Thickness );
							}
						}
						else if ( penInfo.ShapeType == ShapeType.Ellipse )
						{
							EllipseDrawingAttribute attr = (EllipseDrawingAttribute)penInfo.DrawingAttribute;
							if ( attr.IsHighlighter )
							{
								size.Width = (int)( attr.Thickness2 );
							}
							else
							{
								size.Width = (int)( attr.Thickness );
							}
						}
						else if ( penInfo.ShapeType == ShapeType.Triangle )
						{
							TriangleDrawingAttribute attr = (TriangleDrawingAttribute)penInfo.DrawingAttribute;
							if ( attr.IsHighlighter )
							{
								size.Width = (int)( attr.Thickness2 );
							}
							else
							{
								size.Width = (int)( attr.Thickness );
							}
						}
						else if ( penInfo.ShapeType == ShapeType.RightTriangle )
						{
							RightTriangleDrawingAttribute attr = (RightTriangleDrawingAttribute)penInfo.DrawingAttribute;
							if ( attr.IsHighlighter )
							{
								size.Width = (int)( attr.Thickness2 );
							}
							else
							{
								size.Width = (int)( attr.Thickness );
							}
						}
					}
				}
				//消しゴム時の描画カーソル表示
				else if ( penInfo.IsButtonEraseMode || ( e.IsRemotePen == false && e.IsBackIR == true ) )
				{
					// Touch-erase mode takes the full eraser size, which can be non-square; other
					// button erasing uses EraserThickness2 as the width only.
					if ( penInfo.IsTouchEraseMode )
					{
						size = penInfo.EraserSize;
					}
					else
					{
						size.Width = (int)( penInfo.EraserThickness2 );
					}
				}
				else if ( penInfo.Tool == DrawingTool.Eraser )
				{
					// The Eraser tool is reached only when DrawingAttribute is null, because any
					// attribute takes the first branch.
					size.Width = (int)( penInfo.EraserThickness );
				}
			}
			catch ( Exception exc )
			{
				//対処しない
			}

			// A zero height means only the width was set, so the size becomes square. Unknown
			// shape types stay 0x0.
			if ( size.Height == 0 )
			{
				size.Height = size.Width;
			}

			return size;
		}

		/// <summary>
		/// カーソル画像サイズ取得
		/// </summary>
		/// <param name="penInfo">ペン情報</param>
		/// <param name="scale">スケール値</param>
		/// <param name="size">カーソル画像サイズ</param>

		private void GetCursorSize( PenInfo penInfo, float scale, ref Size size, PenTouchEventArgs e )
		{
			// Gives the drawn cursor size in pixels. Eraser, marker and highlighter thicknesses
			// are multiplied by scale directly, image-based tools use their bitmap width, and
			// unknown tools throw. A null DrawingAttribute on marker or highlighter throws
			// NullReferenceException, which is also caught in UpdateCursorImage.
			if ( penInfo.IsButtonEraseMode || ( e.IsRemotePen == false && e.IsBackIR == true ) )
			{
				if ( penInfo.IsTouchEraseMode )
				{
					size = penInfo.EraserSize;
				}
				else
				{
					var width = (int)( penInfo.EraserThickness2 * scale );
					size = new Size( width, width );
				}
			}
			else if ( penInfo.Tool == DrawingTool.Eraser )
			{
				var width = (int)( penInfo.EraserThickness * scale );
				size = new Size( width, width );
			}
			else if ( penInfo.Tool == DrawingTool.Marker )
			{
				if ( penInfo.DrawingAttribute.IsFade )
				{
					var width = this._cursorBmpDict[CursorType.FadePen].Width;
					size = new Size( width, width );
				}
				else
				{
					var width = (int)( penInfo.DrawingAttribute.Thickness * scale );
					size = new Size( width, width );
				}
			}
			else if ( penInfo.Tool == DrawingTool.HLMarker )
			{
				if ( penInfo.DrawingAttribute.IsFade )
				{
					var width = this._cursorBmpDict[CursorType.FadePenHL].Width;
					size = new Size( width, width );
				}
				else
				{
					StrokeDrawingAttribute attr = (StrokeDrawingAttribute)penInfo.DrawingAttribute;
					var width = (int)( attr.Thickness2 * scale );
					// The highlighter cursor is a third as wide as it is tall. Example: Thickness2
					// 30 at scale 1 gives 10x30.
					size = new Size( width / 3, width );
				}
			}
			else if ( penInfo.Tool == DrawingTool.Shape )
			{
				if ( penInfo.ShapeType == ShapeType.Line )
				{
					var attr = (LineDrawingAttribute)penInfo.DrawingAttribute;
					if ( attr.IsHighlighter )
					{
						var width = (int)( attr.Thickness2 );
						size = new Size( width / 3, width );
					}
					else
					{
						var width = (int)( attr.Thickness );
						size = new Size( width, width );
					}
				}
				else if ( penInfo.ShapeType == ShapeType.Rectangle )
				{
					var attr = (RectangleDrawingAttribute)penInfo.DrawingAttribute;
					if ( attr.IsHighlighter )
					{
						var width = (int)( attr.Thickness2 );
						size = new Size( width / 3, width );
					}
					else
					{
						var width = (int)( attr.Thickness );
						size = new Size( width, width );
					}
				}
				else if ( penInfo.ShapeType == ShapeType.Ellipse )
				{
					var attr = (EllipseDrawingAttribute)penInfo.DrawingAttribute;
					if ( attr.IsHighlighter )
					{
						var width = (int)( attr.Thickness2 );
						size = new Size( width / 3, width );
					}
					else
					{
						var width = (int)( attr.Thickness );
						size = new Size( width, width );
					}
				}
				else if ( penInfo.ShapeType == ShapeType.Triangle )
				{
					var attr = (TriangleDrawingAttribute)penInfo.DrawingAttribute;
					if ( attr.IsHighlighter )
					{
						var width = (int)( attr.Thickness2 );
						size = new Size( width / 3, width );
					}
					else
					{
						var width = (int)( attr.Thickness );
						size = new Size( width, width );
					}
				}
				else if ( penInfo.ShapeType == ShapeType.RightTriangle )
				{
					var attr = (RightTriangleDrawingAttribute)penInfo.DrawingAttribute;
					if ( attr.IsHighlighter )
					{
						var width = (int)( attr.Thickness2 );
						size = new Size( width / 3, width );
					}
					else
					{
						var width = (int)( attr.Thickness );
						size = new Size( width, width );
					}
				}
				// Shape sizes are computed unscaled and scaled once here. Example: a highlighter
				// line with Thickness2 30 at scale 2 gives 10x30, then 20x60.
				size.Width = (int)( size.Width * scale );
				size.Height = (int)( size.Height * scale );
			}
			else if ( penInfo.Tool == DrawingTool.Select )
			{
				var width = this._cursorBmpDict[CursorType.Arrow].Width;
				size = new Size( width, width );
			}
			else if ( penInfo.Tool == DrawingTool.Scroll )
			{
				// The scroll hand has a fixed 24x24 size instead of its bitmap width.
				var width = 24;
				size = new Size( width, width );
			}
			else if ( penInfo.Tool == DrawingTool.RegionCapture )
			{
				var width = this._cursorBmpDict[CursorType.Arrow].Width;
				size = new Size( width, width );
			}
			else if ( penInfo.Tool == DrawingTool.TextInsert )
			{
				var width = this._cursorBmpDict[CursorType.Beam].Width;
				size = new Size( width, width );
			}
			else if ( penInfo.Tool == DrawingTool.AutoChart )
			{
				var width = this._cursorBmpDict[CursorType.Arrow].Width;
				size = new Size( width, width );
			}
			else
			{
				throw new ArgumentException( "Invalid drawing tool type." );
			}
		}

		/// <summary>
		/// 描画領域情報
		/// </summary>
		private class DrawImageInfo
		{
			/// <summary>
			/// 描画領域
			/// </summary>
			public Rectangle DrawBounds
			{
				// Area in form client coordinates. DrawImage is null for an area that only needs
				// erasing, because it is where a cursor was drawn last time.
				get;
				set;
			}

			/// <summary>
			/// 描画用カーソル画像
			/// </summary>
			public Bitmap DrawImage
			{
				get;
				set;
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		private void DrawUpdate( Graphics g )
		{
			// Groups last frame's cursor areas, which need erasing, with this frame's cursor areas
			// into clusters of overlapping rectangles. Each cluster is composed off-screen over
			// the background colour and drawn in one call, so an old position is cleared and a new
			// one drawn without flicker between them. It runs under the _prevCursorDict lock taken
			// by DrawThread.
			try
			{
				List<List<DrawImageInfo>> drawImageList = new List<List<DrawImageInfo>>();

				//消去用描画領域で重なりあう部分は統合する
				foreach ( Rectangle bounds in _lastDrawRectangle )
				{
					// A rectangle joins the first cluster it intersects. Every later cluster it
					// also intersects is moved into that first one and emptied. Example:
					// A={(0,0,10,10)}, B={(20,0,10,10)}; a new rectangle (5,0,20,10) joins A, then
					// B moves into A, giving one cluster.
					bool isAdded = false;
					if ( drawImageList.Count != 0 )
					{
						int index = -1;

						for ( int i = 0; i < drawImageList.Count; i++ )
						{
							var infoList = drawImageList[i];
							bool isContain = false;
							foreach ( var item in infoList )
							{
								if ( Rectangle.Intersect( item.DrawBounds, bounds ) != Rectangle.Empty )
								{
									isContain = true;
									break;
								}
							}

							if ( isContain )
							{
								if ( index == -1 )
								{
									DrawImageInfo newInfo = new DrawImageInfo();
									newInfo.DrawBounds = bounds;
									infoList.Add( newInfo );
									index = i;
									isAdded = true;
								}
								else
								{
									foreach ( var temp in infoList )
									{
										drawImageList[index].Add( temp );
									}
									infoList.Clear();
								}
							}
						}
					}

					if ( !isAdded )
					{
						DrawImageInfo newInfo = new DrawImageInfo();
						newInfo.DrawBounds = bounds;
						List<DrawImageInfo> newList = new List<DrawImageInfo>();
						newList.Add( newInfo );
						drawImageList.Add( newList );
					}
				}

				//今回の描画領域と重なりあう部分は統合する
				foreach ( CursorInfo info in this._prevCursorDict.Values )
				{
					// Current cursors are merged the same way but carry their bitmap, so they are
					// drawn on top of the erased areas.
					if ( info.CursorImage != null )
					{
						bool isAdded = false;
						Rectangle bounds = info.DrawBounds;
						if ( drawImageList.Count != 0 )
						{
							int index = -1;

							for ( int i = 0; i < drawImageList.Count; i++ )
							{
								var infoList = drawImageList[i];
								bool isContain = false;
								foreach ( var item in infoList )
								{
									if ( Rectangle.Intersect( item.DrawBounds, bounds ) != Rectangle.Empty )
									{
										isContain = true;
										break;
									}
								}

								if ( isContain )
								{
									if ( index == -1 )
									{
										DrawImageInfo newInfo = new DrawImageInfo();
										newInfo.DrawBounds = bounds;
										newInfo.DrawImage = info.CursorImage;
										infoList.Add( newInfo );
										index = i;
										isAdded = true;
									}
									else
									{
										foreach ( var temp in infoList )
										{
											drawImageList[index].Add( temp );
										}
										infoList.Clear();
									}
								}
							}
						}

						if ( !isAdded )
						{
							DrawImageInfo newInfo = new DrawImageInfo();
							newInfo.DrawBounds = bounds;
							newInfo.DrawImage = info.CursorImage;
							List<DrawImageInfo> newList = new List<DrawImageInfo>();
							newList.Add( newInfo );
							drawImageList.Add( newList );
						}
					}
				}

				// The list is refilled below with only the areas that receive a cursor image,
				// ready for erasing in the next pass.
				_lastDrawRectangle.Clear();

				foreach ( var infoList in drawImageList )
				{
					// Clusters emptied by merging are skipped.
					if ( infoList.Count == 0 )
					{
						continue;
					}

					// The cluster's union bounds. Example: (0,0,10,10) and (5,0,20,10) give
					// (0,0,25,10).
					int left = infoList[0].DrawBounds.Left;
					int top = infoList[0].DrawBounds.Top;
					int right = infoList[0].DrawBounds.Right;
					int bottom = infoList[0].DrawBounds.Bottom;
					for ( int i = 1; i < infoList.Count; i++ )
					{
						var info = infoList[i];

						if ( left > info.DrawBounds.Left )
							left = info.DrawBounds.Left;
						if ( top > info.DrawBounds.Top )
							top = info.DrawBounds.Top;
						if ( right < info.DrawBounds.Right )
							right = info.DrawBounds.Right;
						if ( bottom < info.DrawBounds.Bottom )
							bottom = info.DrawBounds.Bottom;
					}

					Rectangle bounds = new Rectangle( left, top, right - left, bottom - top );
					using ( var bitmap = new Bitmap( bounds.Width, bounds.Height ) )
					{
						using ( var tempGraphics = Graphics.FromImage( bitmap ) )
						{
							//背景色で塗りつぶす
							using ( SolidBrush brush = new SolidBrush( this.BackColor ) )
							{
								// Filling with BackColor is what erases old cursors: areas without
								// an image keep only this colour.
								tempGraphics.FillRectangle( brush, 0, 0, bounds.Width, bounds.Height );
							}

							foreach ( var info in infoList )
							{
								if ( info.DrawImage != null )
								{
									int drawPosX = info.DrawBounds.X - bounds.X;
									int drawPosY = info.DrawBounds.Y - bounds.Y;
									tempGraphics.DrawImage( info.DrawImage, drawPosX, drawPosY );
									// Only areas that really hold a cursor are remembered for
									// erasing next time.
									this._lastDrawRectangle.Add( info.DrawBounds );
								}
							}

							if ( this.IsNoDrawingCursor == false )
							{
								// On Windows XP the composed bitmap is copied through a memory
								// device context with TransparentBlt, keyed on the background
								// colour, instead of Graphics.DrawImage.
								if ( System.Environment.OSVersion.IsWindowsXP() )
								{
									//GetHdc で裏画面にハンドル?を渡すと描画できない (F1 ヘルプ上もその旨記載)
									//ハンドルを取得する裏画面を変更することで対処
									IntPtr hdc = g.GetHdc();
									IntPtr memoryDevice = IntPtr.Zero;
									IntPtr bitmapWindowsDevice = IntPtr.Zero;
									IntPtr prevObject = IntPtr.Zero;
									try
									{
										// Create memory device context.
										memoryDevice = PInvokeUtil.CreateCompatibleDC( hdc );
										// Create device-dependent bitmap (expensive operation).
										bitmapWindowsDevice = bitmap.GetHbitmap();
										// Select the bitmap into the memory device context.
										prevObject = PInvokeUtil.SelectObject( memoryDevice, bitmapWindowsDevice );
										// subtraction operation.
										uint crTransparent = (uint)(this.BackColor.B << 16 | this.BackColor.G << 8 | this.BackColor.R);
										PInvokeUtil.TransparentBlt( hdc, bounds.X, bounds.Y, bounds.Width, bounds.Height, memoryDevice, 0, 0, bounds.Width, bounds.Height, crTransparent );
									}
									finally
									{
										// The previous object is selected back into the memory DC
										// before the bitmap is deleted, because GDI objects should
										// not be deleted while selected. The DC is deleted next,
										// and the HDC is released last.
										if ( prevObject != IntPtr.Zero )
										{
											// restore previous object
											PInvokeUtil.SelectObject( memoryDevice, prevObject );
										}
										if ( bitmapWindowsDevice != IntPtr.Zero )
										{
											PInvokeUtil.DeleteObject( bitmapWindowsDevice );
										}
										if ( memoryDevice != IntPtr.Zero )
										{
											PInvokeUtil.DeleteDC( memoryDevice );
										}
										g.ReleaseHdc( hdc );
									}
								}
								else
								{
									// The original clip is restored after each cluster, so the
									// next cluster is not limited to this one's bounds.
									using ( System.Drawing.Region clip = g.Clip )
									using ( System.Drawing.Region newClip = new System.Drawing.Region( bounds ) )
									{
										g.Clip = newClip;
										g.DrawImage( bitmap, bounds );
										g.Clip = clip;
									}
								}
							}
						}
					}
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// カーソル描画消去
		/// </summary>
		public void EraseCursor( PenID? penId = null )
		{
			// Null removes every cursor. Event entries are kept with null fields so that
			// DrawThread skips them, and removing the cursor entries lets the repaint started here
			// paint over their last areas with the background colour.
			if ( penId != null )
			{
				lock ( this._lastEvent )
				{
					if ( this._lastEvent.ContainsKey( penId.Value ) )
					{
						this._lastEvent[penId.Value].PenInfo = null;
						this._lastEvent[penId.Value].EventArgs = null;
					}
				}
				lock ( this._prevCursorDict )
				{
					CursorInfo removedInfo;
					if ( this._prevCursorDict.TryGetValue( penId.Value, out removedInfo ) )
					{
						if ( removedInfo.CursorImage != null )
						{
							this._erasedCursorImages.Add( removedInfo.CursorImage );
						}
						this._prevCursorDict.Remove( penId.Value );
					}
				}
			}
			else
			{
				lock ( this._lastEvent )
				{
					foreach ( var item in this._lastEvent )
					{
						item.Value.PenInfo = null;
						item.Value.EventArgs = null;
					}
				}
				lock ( this._prevCursorDict )
				{
					_prevCursorDict.Clear();
				}
			}

			//描画用スレッドを実行する
			_drawEvent.Set();
		}

		/// <summary>
		/// Bounding Box選択からカーソル形状を取得
		/// </summary>
		/// <param name="penId">ペンID</param>
		/// <param name="bounds">カーソル描画領域</param>
		/// <param name="angle">カーソルの回転角度</param>
		/// <returns>カーソルのタイプ</returns>

		private CursorType GetSelectionCursor( PenID penId, ref Rectangle bounds, out float angle )
		{
			// Returns Arrow unless the point hits a group button, a move area or a single
			// selection's handle. The angle is non-zero only for resize handles, where it matches
			// the object's rotation.
			CursorType selCursorType = CursorType.Arrow;
			Rectangle boundsBackup = bounds;
			Dictionary<PenID, Int32> selectObjectCountDictionary = new Dictionary<PenID, int>();

			angle = 0.0f;

			DrawingForm.GroupInfo groupInfo;
			// This pen's group and character-recognition buttons count only while the group is not
			// being transformed; the context-menu button counts at any time. A hit returns Hand
			// immediately.
			if ( this._drawForm.GroupInfoDictionary.TryGetValue( penId, out groupInfo ) )
			{
				if ( ( !groupInfo.IsTransforming &&
					( HitTest( boundsBackup.Location, groupInfo.GroupButtonBounds, new PointF( 0.0f, 0.0f ), 0.0f ) ||
					  HitTest( boundsBackup.Location, groupInfo.CharRecognizeButtonBounds, new PointF( 0.0f, 0.0f ), 0.0f ) ) ) ||
					HitTest( boundsBackup.Location, groupInfo.ContextMenuButtonBounds, new PointF( 0.0f, 0.0f ), 0.0f ) )
				{
					return CursorType.Hand;
				}
			}

			// Counts the selected objects per owner, so the handle checks below can require
			// exactly one selected object for this pen.
			foreach ( DrawingObjectViewModel drawObj in this._drawForm.DrawingPage.DrawingObjects )
			{
				if ( drawObj.IsSelected )
				{
					if ( drawObj.OwnerId != null )
					{
						if ( !selectObjectCountDictionary.ContainsKey( drawObj.OwnerId.Value ) )
						{
							selectObjectCountDictionary.Add( drawObj.OwnerId.Value, 1 );
						}
						else
						{
							selectObjectCountDictionary[drawObj.OwnerId.Value]++;
						}
					}
				}
			}

			// Walks objects from the last in the list to the first. The loop does not stop on a
			// hit, so a hit on an object earlier in the list replaces one found before it.
			for ( int i = this._drawForm.DrawingPage.DrawingObjects.Count - 1; i >= 0; i-- )
			{
				var drawObj = this._drawForm.DrawingPage.DrawingObjects[i];
				if ( !drawObj.IsSelected || drawObj.IsTransforming )
				{
					continue;
				}

				// Bounding Boxとピン位置・回転角度を取得
				SelectionHandleInfo[] handleInfos;
				var selectionBounds = drawObj.GetSelectionBounds( out handleInfos );
				var rotateAngle = (float)( drawObj.RotationAngle + drawObj.RotationAngleDifference );
				var center = drawObj.Bounds.Center();
				{
					// 移動ハンドルにヒットしているか調べる
					if ( drawObj.IsMoveEnabled() )//ここはカーソル画像だから、外部デバイスあるとかないは考慮しない。
					{
						bool hitResult;

						var lineDrawObj = drawObj as LineDrawingObjectViewModel;
						if ( lineDrawObj != null )
						{
							hitResult = HitTest( boundsBackup.Location, lineDrawObj );
						}
						else
						{
							hitResult = HitTest( boundsBackup.Location, selectionBounds.ToRectangle(), center.ToDrawingPoint(), rotateAngle );
						}

						if ( hitResult )
						{
							selCursorType = CursorType.SizeAll;
							bounds = new Rectangle( boundsBackup.X - boundsBackup.Width / 2, boundsBackup.Y - boundsBackup.Height / 2, boundsBackup.Width, boundsBackup.Height );
						}
					}

					//選択オブジェクトが1つの時のみハンドルを調べる
					Int32 selectedObjectCount = 0;
					selectObjectCountDictionary.TryGetValue( penId, out selectedObjectCount );
					// Handles are tested only when this pen owns exactly one selected object that
					// can be resized or rotated.
					if ( selectedObjectCount == 1 && ( drawObj.IsResizeEnabled() || drawObj.IsRotateEnabled() ) )
					{
						// リサイズ・回転ハンドルにヒットしているか調べる
						foreach ( var handleInfo in handleInfos )
						{
							var handleBounds = handleInfo.Bounds;
							if ( handleInfo.Type == SelectionHandleType.ShowContextMenu )
							{
								if ( drawObj.ContextMenuButtonOffset != null )
								{
									// The context-menu handle is shifted by the object's button
									// offset before hit testing, so the test matches where the
									// button is drawn.
									handleBounds.Offset( drawObj.ContextMenuButtonOffset.Value.X, drawObj.ContextMenuButtonOffset.Value.Y );
								}
							}

							if ( HitTest( boundsBackup.Location, handleBounds.ToRectangle(), center.ToDrawingPoint(), rotateAngle ) )
							{
								// ハンドル毎にカーソルの角度を調整
								switch ( handleInfo.Type )
								{
									case SelectionHandleType.ResizeTopLeft:
									case SelectionHandleType.ResizeBottomRight:
										{
											selCursorType = CursorType.SizeNWSE;
											angle = rotateAngle;
											break;
										}
									case SelectionHandleType.ResizeBottomLeft:
									case SelectionHandleType.ResizeTopRight:
										{
											selCursorType = CursorType.SizeNESW;
											angle = rotateAngle;
											break;
										}
									case SelectionHandleType.ResizeTopCenter:
									case SelectionHandleType.ResizeBottomCenter:
										{
											selCursorType = CursorType.SizeNS;
											angle = rotateAngle;
											break;
										}
									case SelectionHandleType.ResizeCenterLeft:
									case SelectionHandleType.ResizeCenterRight:
										{
											selCursorType = CursorType.SizeWE;
											angle = rotateAngle;
											break;
										}
									// Any other handle type, such as the context-menu handle,
									// shows the hand without rotation.
									default:
										{
											selCursorType = CursorType.Hand;
											break;
										}
								}
								bounds = new Rectangle( boundsBackup.X - boundsBackup.Width / 2, boundsBackup.Y - boundsBackup.Height / 2, boundsBackup.Width, boundsBackup.Height );
								// Only the first handle hit is used for this object.
								break;
							}
						}
					}
				}
			}

			return selCursorType;
		}

		/// <summary>
		/// Matrix calls prepend by default, so points are scaled first, then rotated about the
		/// scaled centre, then shifted by the viewport. Example: scale 2, viewport (100,0), angle 0
		/// and rect (10,10,5,5) give (20,20,10,10), then (-80,20,10,10). Centre is a copy, so
		/// scaling it here does not affect the caller.
		/// </summary>
		private bool HitTest( PointF pos, RectangleF bounds, PointF center, float angle )
		{
			bool hitResult;
			using ( var graphicsPath = new GraphicsPath() )
			using ( var matrix = new Matrix() )
			{
				// スケーリングを加味した回転の中心位置と表示範囲に対し、表示原点を加味した座標変換を行う
				center.X *= this.DrawingScale;
				center.Y *= this.DrawingScale;
				matrix.Translate( -this.Viewport.X, -this.Viewport.Y );
				matrix.RotateAt( angle, center );
				matrix.Scale( this.DrawingScale, this.DrawingScale );
				graphicsPath.AddRectangle( bounds );
				graphicsPath.Transform( matrix );
				hitResult = graphicsPath.IsVisible( pos );
			}
			return hitResult;
		}

		/// <summary>
		/// The hit band is widened so that, on screen, it reaches at least 15 pixels from the
		/// centre of the line. Example: pen width 4 at scale 1 gives half-width 2 and margin
		/// (15-2)/1 = 13; a half-width of 15 or more gives margin 0.
		/// </summary>
		private bool HitTest( PointF pos, LineDrawingObjectViewModel drawObj )
		{
			// ヒット範囲を幅15px相当で設定
			// (幅がn(<15)pxの場合は上下にm(>15)/2-n/2ずつマージンをとる)
			float hitTestPermissionWidth = 0.0f;

			using ( var drawPen = DrawingObjectDrawer.CreateDrawPen( drawObj ) )
			{
				var penWidth = drawPen.Width * this.DrawingScale / 2.0f;
				hitTestPermissionWidth = ( Math.Max( penWidth, 15.0f ) - penWidth ) / this.DrawingScale;
			}

			// ヒットテスト用の座標変換を行う
			using ( var graphicsPath = drawObj.GetGraphicsPath( this.Viewport.ToWindowsPoint(), this.DrawingScale, hitTestPermissionWidth, 0.0f ) )
			{
				return graphicsPath.IsVisible( pos );
			}
		}

		/// <summary>
		/// カーソル用スレッド処理
		/// </summary>
		private void ThreadProc()
		{
			//カーソルを隠すタイムアウト時間
			Int32 timeout = SettingModel.AppProperties.General.CursorHideTimeout;
			// The timeout is read once, so a changed setting takes effect only when the thread
			// restarts. The pen list is reused between passes and cleared after each erase.
			List<PenID> penlist = new List<PenID>();

			//カーソル描画スレッド動作
			while ( !_endThread )
			{
				System.Threading.Thread.Sleep( 10 );
				lock ( this._prevCursorDict )
				{
					//カーソル情報無しは処理をスルー
					if ( _prevCursorDict.Count == 0 )
					{
						continue;
					}

					//時刻取得
					UInt32 timestamp = PInvokeUtil.GetTickCount();

					//カーソル消去
					foreach ( KeyValuePair<PenID, CursorInfo> pair in _prevCursorDict )
					{
						// A cursor whose last update is at least timeout old is collected. It is
						// erased after the loop because EraseCursor changes the dictionary being
						// enumerated.
						if ( ( timestamp - pair.Value.Timestamp ) >= timeout )
						{
							penlist.Add( pair.Key );
						}
					}

					if ( !this.IsDisposed )
					{
						//最新の状態を取得する為
						if ( penlist.Count > 0 )
						{
							foreach ( var penId in penlist )
							{
								// EraseCursor takes the same lock again on this thread, which
								// Monitor allows, and wakes DrawThread to paint over the area.
								EraseCursor( penId );
							}

							penlist.Clear();
						}
					}
				}
			}
		}

		/// <summary>
		/// カーソル用スレッド処理
		/// </summary>
		private void DrawThread()
		{
			// Polls the cancel event and the draw event with 1 ms waits, so a cancel is noticed
			// within a few milliseconds even while no drawing is requested.
			while ( !_drawThreadCancel.WaitOne( 1 ) )
			{
				//描画スレッド実行
				if ( _drawEvent.WaitOne( 1 ) )
				{
					//描画完了後は　シグナルを非状態に戻す
					_drawEvent.Reset();

					// The event is reset before the copy, so a move recorded during this pass sets
					// it again and causes another pass.
					List<CursorEventInfo> tempEvents = new List<CursorEventInfo>();

					// ペンごとの最後のイベントを複製
					lock ( this._lastEvent )
					{
						tempEvents = new List<CursorEventInfo>( this._lastEvent.Values );
					}

					foreach ( var item in tempEvents )
					{
						// Entries nulled by EraseCursor get no image update; their removal from
						// _prevCursorDict is what clears them in DrawUpdate.
						if ( item.EventArgs != null && item.PenInfo != null )
						{
							this.UpdateCursorImage( item.PenInfo, item.EventArgs );
						}
						else
						{
							item.EventArgs = null;
							item.PenInfo = null;
						}
					}

					// Painting holds the _prevCursorDict lock, so ThreadProc and EraseCursor
					// cannot change the cursors while DrawUpdate enumerates them.
					lock ( this._prevCursorDict )
					{
						using ( Graphics g = this.CreateGraphics() )
						{
							DrawUpdate( g );
						}
						foreach ( Bitmap image in this._erasedCursorImages )
						{
							image.Dispose();
						}
						this._erasedCursorImages.Clear();
					}
				}
			}
		}

		#endregion [private]メソッド

		#region [public-pinvoke]メソッド

		///<summary>
		///スクリーンセーバーの状態チェックを行う。
		///</summary>
		/// <returns>0：スクリーンセーバーは動作してない / 1：スクリーンセーバーが動作中</returns>
		[DllImport( "WhiteBoard.Native.dll", EntryPoint = "IsRunningScreenSaver" )]
		private static extern Int32 IsRunningScreenSaver();

		///<summary>
		///スクリーンセーバーの動作をキャンセルする
		///</summary>
		/// <returns>0：実行成功 / 1：実行失敗</returns>
		[DllImport( "WhiteBoard.Native.dll", EntryPoint = "CancelScreenSaver" )]
		private static extern Int32 CancelScreenSaver();

		#endregion [public-pinvoke]メソッド
	}
}
