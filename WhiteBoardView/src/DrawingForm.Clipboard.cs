/*
 * Covers the drawing form's board and page switching, the stroke fade timer, selection and
 * completion helpers, and clipboard copy and paste. The DrawingBoard and DrawingPage setters run
 * under _renderLock. They move change notifications from the old model to the new one and apply
 * the new page's viewport, magnification and background before the field is switched. Most changes
 * to shared drawing state end with _drawEvent.Set(), which wakes the drawing loop. Copying
 * serializes clones of completed objects into a private clipboard format, adding either plain text
 * or PNG and bitmap renderings. Pasting checks formats in a fixed order and hands the first match
 * to the matching PasteFromClipboard overload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Project;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View
{
	/// <summary>
	/// 描画フォームクラスです.
	/// </summary>
	internal partial class DrawingForm : DrawingFormBase
	{
		/// <summary>
		/// ホワイトボードウィンドウを取得します.
		/// </summary>
		internal MainWindow MainWindow { get { return _mainWindow; } }

		/// <summary>
		/// ボードを取得・設定します.
		/// </summary>
		internal DrawingBoardViewModel DrawingBoard
		{
			get { return _drawBoard; }
			private set
			{
				// The whole switch happens under the render lock, so drawing never sees the
				// handlers and the field out of step. The handler is removed from the old board
				// and added to the new one, so only the current board reaches
				// DrawingBoardViewModel_PropertyChanged.
				lock (this._renderLock)
				{
					// ボードのプロパティ変更通知の登録解除/登録
					if (_drawBoard != null) { _drawBoard.PropertyChanged -= new PropertyChangedEventHandler(DrawingBoardViewModel_PropertyChanged); }
					if (value != null) { value.PropertyChanged += new PropertyChangedEventHandler(DrawingBoardViewModel_PropertyChanged); }
	
					// 描画データを切り替え
					_drawBoard = value;
					// Right after the switch, the handler just attached to the new board receives
					// a CurrentPageIndex notification. This happens even though the index itself
					// was not changed here.
					_drawBoard.RaisePropertyChanged(() => DrawingBoard.CurrentPageIndex);
				}
			}
		}

		/// <summary>
		/// ページを取得・設定します.
		/// </summary>
		internal DrawingPageViewModel DrawingPage
		{
			get { return _drawPage; }
			private set
			{
				DrawingPageViewModel oldPage = this._drawPage;
				DrawingPageViewModel newPage = value;

				// Steps run in a fixed order under the render lock: unsubscribe the old page,
				// subscribe the new one, save the old page's viewport location, apply the new
				// page's view settings, assign the field, then signal drawing.
				lock (this._renderLock)
				{
					// 今のページのプロパティ変更通知の登録解除
					if (oldPage != null) { oldPage.PropertyChanged -= new PropertyChangedEventHandler(DrawingPageViewModel_PropertyChanged); }
					
					// 新しいページのプロパティ変更通知の登録
					if (newPage != null) { newPage.PropertyChanged += new PropertyChangedEventHandler(DrawingPageViewModel_PropertyChanged); }
	
					// 今のページのコレクション変更通知の登録解除
					if (oldPage?.DrawingObjects != null) { oldPage.DrawingObjects.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(DrawingObjects_CollectionChanged); }
	
					// 新しいページのコレクション変更通知の登録
					if (newPage?.DrawingObjects != null) { newPage.DrawingObjects.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(DrawingObjects_CollectionChanged); }
	
					// 切り替えるページに、最後のビューポートの位置を保存
					if (oldPage != null) { oldPage.ViewportLocation = _viewport.Location; }
					
					// 切り替えるページのビューポート位置、倍率を反映
					if (newPage != null)
					{
						// Magnification, viewport location and background are applied while
						// _drawPage still refers to the old page. The field is replaced only after
						// these calls.
						SetMagnification((float)newPage.Magnification, newPage.ViewportLocation, false);
						SetBackgroundType(newPage.IsBackgroundTransparent, false);
					}
	
					// 描画データを切り替え
					_drawPage = newPage;
					
					// Wakes the drawing loop so the newly assigned page is drawn.
					_drawEvent.Set();
	
					// カーソル描画フォームの再描画をします（ビューポート位置、倍率の更新の影響を受ける）
					if (_cursorDrawingForm != null) { _cursorDrawingForm.Refresh(); }
	
					// ペンの操作状況をクリアします
					_scrollPenID = null;
					// Scroll state is cleared so that a pen scroll begun on the old page does not
					// carry its start position and viewport origin over to the new page.
					_scrollStartPos = null;
					_orgViewportPos = null;
				}
			}
		}

		/// <summary>
		/// グループ描画情報のディクショナリを取得します.
		/// </summary>
		internal IDictionary<PenID, GroupInfo> GroupInfoDictionary { get { return this._groupInfoDict; } }
		
		/// <summary>
		/// バックバッファを取得します.
		/// </summary>
		internal BackBuffer BackBuffer { get { return _backBuffer; } }

		/// <summary>
		/// ビューポートを取得します.
		/// </summary>
		public Rectangle Viewport { get { return _viewport; } }

		/// <summary>
		/// 描画スケールを取得します.
		/// </summary>
		public float DrawingScale { get { return _drawScale; } }

		/// <summary>
		/// カーソル描画フォームを取得します.
		/// </summary>
		internal CursorDrawingForm CursorDrawingForm { get { return _cursorDrawingForm; } }

		/// <summary>
		/// 強制的にフォームを閉じるかどうかを取得または設定します.
		/// </summary>
		internal bool ForceClose
		{
			get { return _forceClose; }
			set
			{
				if (_forceClose != value)
				{
					_forceClose = value;
				}
			}
		}

		/// <summary>
		/// フェード開始までの時間を取得します.
		/// </summary>
		private int FadeDelayTime { get { return _fadeDelayTime; } }

		/// <summary>
		/// アルファ値の減少幅を取得します.
		/// </summary>
		private int ReducingAlphaValueRange { get { return _reducingAlphaValueRange; } }

		/// <summary>
		/// 描画ロックオブジェクトを取得します.
		/// </summary>
		public object RenderLock { get { return _renderLock; } }

		/// <summary>
		/// スクロール中のペンIDを取得します.
		/// </summary>
		internal PenID? ScrollPenID { get { return _scrollPenID; } }

		/// <summary>
		/// ジェスチャー制御を取得します.
		/// </summary>
		internal GestureControl GestureController { get { return _gestureCtrl; } }

		/// <summary>
		/// Manipulation 制御を取得します.
		/// </summary>
		internal ManipulationControl ManipulationController { get { return _manipCtrl; } }

		/// <summary>
		/// オブジェクトコンテキストメニューを取得します.
		/// </summary>
		internal DrawingObjectContextMenu DrawingObjectContextMenu { get { return _drawObjContextMenu; } }

		/// <summary>
		/// フォームコンテキストメニューを取得します.
		/// </summary>
		internal DrawingFormContextMenu DrawingFormContextMenu { get { return _drawFormContextMenu; } }

		/// <summary>
		/// 完了している、あるいはキャンセルされたオブジェクト描画のタイムアウト情報を削除します.
		/// </summary>
		/// <param name="penId"></param>
		private void RemoveTimeoutEvent(PenID penId)
		{
			// Every access to _groupTimerDict here is serialized on the dictionary itself. When
			// the pen has a timer, it is stopped, disposed and removed, so a later lookup for this
			// pen finds no entry.
			lock (_groupTimerDict)
			{
				// PenIDのタイマーが既にディクショナリにある場合はそれを取り出し、イベントを削除します
				System.Timers.Timer oldTimer;
				if (_groupTimerDict.ContainsKey(penId))
				{
					oldTimer = _groupTimerDict[penId];
					oldTimer.Elapsed -= (sender, e) => GroupingTimeoutEvent(penId);
					oldTimer.Stop();
					oldTimer.Dispose();
					_groupTimerDict.Remove(penId);
				}
			}
		}


		/// <summary>
		/// フェードタイマーの時間になったらオブジェクトのフェード値の変更をします
		/// </summary>
		/// <param name="source">Eventsを直接登録していないので、使わない</param>
		/// <param name="e">Eventsを直接登録していないので、使わない</param>
		private void FadeStrokeTimer_Tick( object source, EventArgs e )
		{
			// Each tick walks every page of every board, not only the page on screen, so objects
			// on hidden pages keep fading too.
			MainWindowViewModel mainViewModel = this._mainWindow.DataContext as MainWindowViewModel;

			// Tick count in milliseconds, compared below with each object's DrawEndTime. For
			// example, with millSec 1000, DrawEndTime 400 and FadeDelayTime 500, the elapsed 600
			// is at least 500, so the object fades on this tick.
			uint millSec = PInvokeUtil.GetTickCount();

			// 表示中のページでフェードが進んだかどうかのフラグです.
			bool isBaseDraw = false;

			// ボード
			foreach (DrawingBoardViewModel board in mainViewModel.Boards)
			{
				// ページ
				foreach (DrawingPageViewModel page in board.Pages)
				{
					// フェード対象のオブジェクト
					List<DrawingObjectViewModel> nonRecordedObjects = new List<DrawingObjectViewModel>();

					// 描画オブジェクト情報を取得（後でコレクションの内容を削除するためリストを作って取得）
					page.DrawingObjectsRWLock.AcquireReaderLock(-1);
					try
					{
						// Fading objects are copied out under the reader lock. The lock is
						// released in finally before any writer lock is requested below, and
						// removal works on the copy rather than the live collection. The -1
						// timeouts wait without limit.
						foreach (DrawingObjectViewModel drawObj in page.DrawingObjects)
						{
							if (drawObj.IsFade == false) continue;
							nonRecordedObjects.Add(drawObj);
						}
					}
					finally
					{
						page.DrawingObjectsRWLock.ReleaseReaderLock();
					}

					// フェード情報を更新します
					foreach (DrawingObjectViewModel drawObj in nonRecordedObjects)
					{
						try
						{
							// 描画完了時刻からの経過時間とフェード遅延時間とを比較します
							if (( millSec - drawObj.DrawEndTime ) >= FadeDelayTime)
							{
								// フェードしようとするオブジェクトがハイライタだった場合の、フェード減少幅、フェード値計算仕様変更対応
								int useValue = ReducingAlphaValueRange;
								// Highlighter strokes, shapes and texts lose less alpha per tick.
								// For example, with ReducingAlphaValueRange 30, a highlighter
								// loses (int)(30 × 160 / 255) = (int)18.82 = 18 per tick, while
								// other objects lose 30.
								if (( drawObj.Type == DrawingObjectType.Stroke && ( (StrokeDrawingObjectViewModel) drawObj ).IsHighlighter ) ||
									( drawObj.Type == DrawingObjectType.Shape && ( (ShapeDrawingObjectViewModel) drawObj ).IsHighlighter ) ||
									( drawObj.Type == DrawingObjectType.Text && ( (TextDrawingObjectViewModel) drawObj ).IsHighlighter ))
								{
									// 減少幅を元の160/255の減少幅にする
									double ratio = ( 160.0 / 255.0 );
									useValue = (int) ( ReducingAlphaValueRange * ratio );
								}
								// フェード情報の値を使用値で減らす
								drawObj.AlphaValueForFade -= useValue;

								// フェード情報がなくなった場合、描画オブジェクトを削除します
								if (drawObj.AlphaValueForFade == 0)
								{
									// The object is removed once AlphaValueForFade reads back as
									// zero. The writer lock keeps other users of this page's lock
									// out while the collection changes.
									page.DrawingObjectsRWLock.AcquireWriterLock(-1);
									try
									{
										page.DrawingObjects.Remove(drawObj);
									}
									catch (Exception)
									{
										// ページ切り替えで削除した場合に、無いのを削除しようとして例外が発生することがあるが、問題ないので無視します
									}
									finally
									{
										page.DrawingObjectsRWLock.ReleaseWriterLock();
									}
								}

								// 表示中のページの時、再描画フラグを立てる
								if (( page == _drawPage ))
								{
									// Only fading on the displayed page sets the flag. Objects on
									// other pages change without causing a redraw.
									isBaseDraw = true;
								}
							}
						}
						catch (Exception)
						{
							// フェードタイマーの処理が、他の処理よりも先に実行された場合、状態が不整合になり、例外が発生することがあります。
							// 再描画が行われればおかしかったところも解消されますし、フェードタイマーの動作じたいは執拗に繰り返されるので例外は無視します.
						}
					}
				}
			}

			// 表示中のページでフェードした場合は再描画します
			if (isBaseDraw)
			{
				// A single signal is sent after all boards are processed, not one per faded
				// object.
				this._drawEvent.Set();
			}
		}
		/// <summary>
		/// 描画を命令します.
		/// </summary>
		public void Redraw()
		{
			// The parameterless form both signals the drawing loop and invalidates the form.
			this.Redraw(true);
		}
		/// <summary>
		/// 描画を命令します.
		/// </summary>
		/// <param name="invalidate">再描画させるかどうか</param>
		public void Redraw(bool invalidate)
		{
			// Setting _drawEvent wakes the drawing loop. Invalidate additionally queues a WinForms
			// paint of this form.
			this._drawEvent.Set();
			if (invalidate)
			{
				this.Invalidate();
			}
		}

		/// <summary>
		/// 選択を解除します.
		/// </summary>
		/// <param name="penId"></param>
		/// <returns>1つ以上の選択が解除されたらTrue、0個だったらFalse</returns>
		public bool UnselectAll(PenID? penId = null) { return UnselectAll(penId, null); }
		/// <summary>
		/// 選択を解除します.
		/// </summary>
		/// <param name="penId"></param>
		/// <param name="exclusionObjs">除外オブジェクト</param>
		/// <returns>1つ以上の選択が解除されたらTrue、0個だったらFalse</returns>
		public bool UnselectAll(PenID? penId, IList<DrawingObjectViewModel> exclusionObjs)
		{
			// The result is true only if at least one object was still selected before being
			// cleared. Objects found in exclusionObjs by IndexOf keep their selection. For
			// example, selected {A, B} with exclusion {B} clears A and returns true.
			bool isUnselected = false;

			if (_drawPage != null)
			{
				var selectedObjects = _drawPage.GetSelectedDrawingObjects(penId);
				foreach (var drawObj in selectedObjects)
				{
					if (exclusionObjs == null || exclusionObjs.IndexOf(drawObj) < 0)
					{
						if (drawObj.IsSelected)
						{
							isUnselected = true;
						}
						drawObj.IsSelected = false;
					}
				}
				if (isUnselected)
				{
					// The drawing loop is signalled only when a selection actually changed.
					this._drawEvent.Set();
				}
			}
			return isUnselected;
		}

		/// <summary>
		/// タッチによる範囲選択を解除します.
		/// </summary>
		/// <returns>1つ以上の選択が解除されたらTrue、0個だったらFalse</returns>
		private bool UnselectTouchSelection()
		{
			var selectedObjs = GetSelectedObjects();
			if (selectedObjs.Count == 0)
			{
				return false;
			}

			// Collects every selected object not owned by a touch pen, including those with no
			// OwnerId. Passing that list as the exclusion set makes UnselectAll clear only
			// touch-owned selections. For example, a pen-owned A and a touch-owned B result in
			// only B being unselected.
			var exclusionObjs = new List<DrawingObjectViewModel>();
			foreach (var selected in selectedObjs)
			{
				if (selected.OwnerId != null && selected.OwnerId.Value.IsTouch) { continue; }
				exclusionObjs.Add(selected);
			}
			return UnselectAll(null, exclusionObjs);
		}

		/// <summary>
		/// 指定したPenIDの作成途中のオブジェクトを強制完了させます.
		/// </summary>
		/// <param name="targetPenIds">強制完了させるPenIDのリスト</param>
		/// <param name="cancel">完了ではなくキャンセルさせるかどうか</param>
		public void ForceCompleteDrawingObjects(IList<PenID> targetPenIds = null, bool cancel = false)
		{
			// オブジェクト描画
			if (_objDrawingForm != null)
			{
				// Objects still being drawn on the object drawing form are completed or cancelled
				// first. Then eraser work of the chosen pens is ended; a null list means every
				// pen.
				_objDrawingForm.ForceCompleteDrawingObjects(targetPenIds, cancel);
			}
			foreach (PenInfo pen in Pens)
			{
				// 指定リストがnull or 指定ペンIDが指定されている場合は強制完了させる
				if (targetPenIds == null || targetPenIds.IndexOf(pen.Id) >= 0)
				{
					// 消去終了処理
					if (pen.Tool == DrawingTool.Eraser || pen.IsTouchEraseMode)
					{
						// Applies to pens using the eraser tool or touch erase mode. The cancel
						// flag is passed through to EndErasing, and the pen is then marked as no
						// longer drawing.
						EndErasing(pen, null, 0, cancel);
						pen.IsDrawing = false;
					}
				}
			}
		}

		/// <summary>
		/// 作成途中のオブジェクトを完了させます.
		/// </summary>
		public void CompleteDrawingObjects()
		{
			if (_objDrawingForm != null)
			{
				_objDrawingForm.CompletedDrawingObjects();
			}
		}

		/// <summary>
		/// タッチ描画用の作成途中のオブジェクトの削除.
		/// </summary>
		public void ClearCompletedDrawingObjects()
		{
			if (_objDrawingForm != null)
			{
				_objDrawingForm.ClearCompletedObject(true, true);
			}
		}

		/// <summary>
		/// 指定したPenIDの作成途中の選択範囲を強制完了させます.
		/// </summary>
		/// <param name="penId">強制完了させるPenID、未設定の場合は全てのPenID</param>
		public void ForceCompleteSelection(PenID? penId = null)
		{
			if (penId != null)
			{
				// With a pen given, only that pen is checked, and selection is ended only if its
				// tool is Select. Without a pen, every pen with the Select tool is ended.
				PenInfo pen = Pens.GetPen(penId.Value);
				if (pen.Tool == DrawingTool.Select)
				{
					EndSelection(pen, null, 0, -1);
				}
			}
			else
			{
				// 指定がなければ全部強制完了
				foreach (PenInfo pen in Pens) if (pen.Tool == DrawingTool.Select) EndSelection(pen, null, 0, -1);
			}
		}

		/// <summary>
		/// 作成途中のスクロールを強制完了させます.
		/// </summary>
		public void ForceCompleteScroll()
		{
			if (_objDrawingForm != null)
			{
				// The overlay forms are brought to the form's current viewport location, then the
				// scroll state is cleared just as a page switch does.
				_objDrawingForm.DrawOffset = _viewport.Location;
			}
			if (_cursorDrawingForm != null)
			{
				_cursorDrawingForm.Viewport = _viewport.Location;
			}

			// スクロール中のペンをクリア
			_scrollPenID = null;
			_scrollStartPos = null;
			_orgViewportPos = null;
		}

		/// <summary>
		/// 領域キャプチャをキャンセルします.
		/// </summary>
		public void CancelRegionCapture()
		{
			if (_regionCaptureInfo != null)
			{
				// The pending capture info is passed to DrawReversibleRectangle with false before
				// it is dropped. After this, no region capture is in progress.
				DrawReversibleRectangle(_regionCaptureInfo, false);
				_regionCaptureInfo = null;
			}
		}

		/// <summary>
		/// クリップボードにコピーされているオブジェクトの個数を取得します.
		/// </summary>
		public int GetClipBoardObjectCount()
		{
			// Returns only 0 or 1, by running PasteFromClipboard in check-only mode. That mode
			// reports whether a pasteable format is present without adding objects, but it still
			// triggers auto grouping.
			return PasteFromClipboard(new Point() , null , true) ? 1 : 0;
		}

		/// <summary>
		/// 指定したオブジェクト配列が持つ、画像オブジェクトの個数を取得します.
		/// </summary>
		/// <param name="objs"></param>
		/// <returns></returns>
		private int GetImageObjectCount(IList<DrawingObjectViewModel> objs)
		{
			// Counts by Type, whereas GetImageObjectDataSize matches on the image view model
			// class. A null list throws in both.
			int count = 0;
			foreach (DrawingObjectViewModel drawObj in objs)
			{
				if (drawObj.Type == DrawingObjectType.Image) count++;
			}
			return count;
		}

		/// <summary>
		/// 指定したオブジェクトのうち、画像オブジェクトのデータサイズ合計を取得します
		/// </summary>
		/// <param name="objs"></param>
		/// <returns></returns>
		private long GetImageObjectDataSize(IList<DrawingObjectViewModel> objs)
		{
			long ret = 0;
			foreach (DrawingObjectViewModel drawObj in objs)
			{
				if (drawObj is ImageDrawingObjectViewModel imgObj)
				{
					ret += imgObj.ImageDataSize;
				}
			}
			return ret;
		}

		/// <summary>
		/// 選択中のオブジェクトを切り取ってクリップボードに格納します.
		/// </summary>
		public void CutToClipboard()
		{
			// The selected objects of all pens are removed whether or not the copy stored
			// anything, since the bool result of CopyToClipboard is not checked here.
			CopyToClipboard();

			_drawPage.RemoveAllSelectedDrawingObject((PenID?)null);
		}
		/// <summary>
		/// 指定したオブジェクトを切り取ってクリップボードに格納します.
		/// </summary>
		/// <param name="objs"></param>
		public void CutToClipboard(IList<DrawingObjectViewModel> objs)
		{
			CopyToClipboard(objs);
			_drawPage.RemoveDrawingObjects(objs);

		}
		/// <summary>
		/// 選択中のオブジェクトをクリップボードにコピーします.
		/// </summary>
		public void CopyToClipboard()
		{
			CopyToClipboard(_drawPage.GetSelectedDrawingObjects(null));
		}
		/// <summary>
		/// 指定したオブジェクトをクリップボードにコピーします.
		/// </summary>
		/// <param name="drawObjs"></param>
		public bool CopyToClipboard(IList<DrawingObjectViewModel> drawObjs)
		{
			this._copyCount = 0;

			// 自動グループ化
			MainWindowViewModel mainWorldViewModel = (MainWindowViewModel)this._mainWindow.DataContext;
			// Auto grouping is decided before the objects are cloned.
			mainWorldViewModel.AutoGroupingObjectDecide(null);

			var tempList = new List<DrawingObjectViewModel>();
			foreach (var drawObj in drawObjs)
			{
				// Only objects in the Complete state are cloned. Each clone is wrapped in a new
				// view model, and the caller's list is replaced by these wrappers for the rest of
				// the method.
				if (drawObj.State != DrawingObjectState.Complete) continue;
				IDrawingObject newDrawObj = (IDrawingObject)drawObj.DrawingObject.Clone();
				tempList.Add(DrawingObjectViewModel.CreateDrawingObjectViewModel(newDrawObj));
			}
			drawObjs = tempList;

			// When no complete object remains, the clipboard is left untouched.
			if (drawObjs.Count == 0)
			{
				// クリップボードに格納できるものがない
				return false;
			}

			DataObject dataObj = new DataObject();
			// データオブジェクト (WhiteBoard.CLIPBOARD_DATAFORMAT_DRAWINGOBJECT)
			using (MemoryStream stream = new MemoryStream())
			{
				IList<IDrawingObject> copyObjs = new List<IDrawingObject>();
				foreach (DrawingObjectViewModel drawObj in drawObjs)
				{
					copyObjs.Add(drawObj.DrawingObject);
				}
				// The primary screen size is stored alongside the serialized objects. The paste
				// path reads it back through the out parameter but does not use it.
				Rectangle drawingRect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
				WhiteBoardProject.SaveDrawingObjects(copyObjs, stream, drawingRect.Size);
				dataObj.SetData(CLIPBOARD_DATAFORMAT_DRAWINGOBJECT, false, stream);

				// テキストオブジェクトの場合
				if (drawObjs.Count == 1 && drawObjs[0].Type == DrawingObjectType.Text)
				{
					TextDrawingObjectViewModel textDrawObj = (TextDrawingObjectViewModel)drawObjs[0];
					if (string.IsNullOrEmpty(textDrawObj.Text) == false)
					{
						dataObj.SetText(textDrawObj.Text);

						// アプリ外部から貼り付け出来るように、クリップボードに格納しておきます
						System.Windows.Forms.Clipboard.SetDataObject(dataObj, true);
					}
				}
				else
				{
					// 描画される領域
					RectangleF drawObjectBounds = DrawingObjectViewModel.GetDrawingObjectBounds(drawObjs);
					// Adds a 10-unit margin on every side. For example, bounds (100, 50, 200, 80)
					// become (90, 40, 220, 100), giving a 220×100 bitmap drawn with offset (−90,
					// −40), so an object at x = 100 lands at x = 10.
					drawObjectBounds.Inflate(10f, 10f);

					// ビットマップ (System.Windows.Forms.DataFormats.Bitmap)
					using (Bitmap bitmap = new Bitmap((int)drawObjectBounds.Width, (int)drawObjectBounds.Height))
					using (MemoryStream pngStream = new MemoryStream())
					{
						using (Graphics g = Graphics.FromImage(bitmap))
						{
							Point offset = new Point(-(int)drawObjectBounds.X, -(int)drawObjectBounds.Y);

							// Images are drawn in a first pass and all other objects in a second,
							// so strokes, shapes and text end up on top of images. This first
							// rendering keeps a transparent background.
							g.Clear(Color.Transparent);
							foreach (DrawingObjectViewModel drawObj in drawObjs)
							{
								if (drawObj is ImageDrawingObjectViewModel imgObj)
								{
									try
									{
										// Each image is loaded at its original size only for this
										// drawing and is unloaded in finally. Any drawing failure
										// is skipped, so one bad object does not stop the copy.
										imgObj.LoadImage(null, new System.Windows.Size(imgObj.OriginalBounds.Width, imgObj.OriginalBounds.Height));
										DrawObject(g, drawObj, offset, null);
									}
									catch (Exception) { }
									finally
									{
										imgObj.UnloadImage();
									}
								}
							}
							foreach (DrawingObjectViewModel drawObj in drawObjs)
							{
								try
								{
									if (drawObj.Type != DrawingObjectType.Image) { DrawObject(g, drawObj, offset, null); }
								}
								catch (Exception) { }
							}
							// The PNG is saved before the bitmap is cleared, because the same
							// bitmap is reused for the next rendering.
							bitmap.Save(pngStream, ImageFormat.Png);
							dataObj.SetData("PNG", false, pngStream);

							// The same two passes are repeated on a white background for the
							// Bitmap format.
							g.Clear(Color.White);
							foreach (DrawingObjectViewModel drawObj in drawObjs)
							{
								if (drawObj is ImageDrawingObjectViewModel imgObj)
								{
									try
									{
										imgObj.LoadImage(null, new System.Windows.Size(imgObj.OriginalBounds.Width, imgObj.OriginalBounds.Height));
										DrawObject(g, drawObj, offset, null);
									}
									catch (Exception) { }
									finally
									{
										imgObj.UnloadImage();
									}
								}
							}
							foreach (DrawingObjectViewModel drawObj in drawObjs)
							{
								try
								{
									if (drawObj.Type != DrawingObjectType.Image) { DrawObject(g, drawObj, offset, null); }
								}
								catch (Exception) { }
							}
							// The white-background rendering is stored as the Bitmap format.
							dataObj.SetData(System.Windows.Forms.DataFormats.Bitmap, false, bitmap);
						}

						// アプリ外部から貼り付け出来るように、クリップボードに格納しておきます
						System.Windows.Forms.Clipboard.SetDataObject(dataObj, true);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// クリップボードからオブジェクトを貼り付けます.
		/// </summary>
		/// <param name="pos">貼り付け位置（nullの場合、オブジェクト矩形の中心）</param>
		/// <param name="penId">貼り付けを動作させたペンのID</param>
		/// <param name="checkOnly">確認のみでペースト動作させるかどうか</param>
		public bool PasteFromClipboard(Point? pos = null, PenID? penId = null, bool checkOnly = false)
		{
			// 自動グループ化
			MainWindowViewModel mainWorldViewModel = (MainWindowViewModel)this._mainWindow.DataContext;
			// Auto grouping runs on every call, including check-only calls made by
			// GetClipBoardObjectCount.
			mainWorldViewModel.AutoGroupingObjectDecide(null);

			var dataObject = System.Windows.Forms.Clipboard.GetDataObject();
			if (dataObject == null) return false;

			bool isAddImageObject = false;
			try
			{
				// PenIDに該当する選択中オブジェクト情報があったら削除する
				if (penId != null && _selectInfoDict.ContainsKey((PenID)penId)) { _selectInfoDict.Remove((PenID)penId); }

				// Formats are tried in priority order: the private object format, then Text or
				// UnicodeText, then Bitmap, then FileDrop. Only the first match is used.
				if (dataObject.GetDataPresent(CLIPBOARD_DATAFORMAT_DRAWINGOBJECT, false))
				{
					if (checkOnly == false)
					{
						try
						{
							// クリップボードからオブジェクトを取得する
							MemoryStream stream = (MemoryStream)dataObject.GetData(CLIPBOARD_DATAFORMAT_DRAWINGOBJECT, false);
							Size size;
							IList<IDrawingObject> drawObjs = WhiteBoardProject.LoadDrawingObjects(stream, out size);

							// 時間情報を更新する
							int count = 0;
							List<DrawingObjectViewModel> pasteObjs = new List<DrawingObjectViewModel>();
							foreach (IDrawingObject drawObj in drawObjs)
							{
								// ストロークの場合は、貼り付けのタイミングで時間を付け直して疑似的に今書いて貼ったようにします
								if (drawObj.Type == DrawingObjectType.Stroke)
								{
									IStrokeDrawingObject tempStrokeDrawObj = (IStrokeDrawingObject)drawObj;
									// Stroke times are rebased to now, keeping their duration. For
									// example, a stroke at 1000..1500 pasted at tick 90000 with
									// count 0 becomes 90000..90500, and the next stroke starts at
									// 90001.
									int tempTime = tempStrokeDrawObj.EndTime - tempStrokeDrawObj.StartTime;
									tempStrokeDrawObj.StartTime = (int)PInvokeUtil.GetTickCount() + count++;
									tempStrokeDrawObj.EndTime = tempStrokeDrawObj.StartTime + tempTime;
								}
								// ストロークのグループオブジェクトも同じように時間を付け直します
								else if (drawObj.Type == DrawingObjectType.Group)
								{
									// Stroke members of a group are rebased the same way, sharing
									// the same counter. Other member types keep their times.
									foreach (IDrawingObject obj in ( (IDrawingObjectGroup) drawObj ).DrawingObjects)
									{
										if (obj is IStrokeDrawingObject strokeObj)
										{
											int tempTime = strokeObj.EndTime - strokeObj.StartTime;
											strokeObj.StartTime = (int)PInvokeUtil.GetTickCount() + count++;
											strokeObj.EndTime = strokeObj.StartTime + tempTime;
										}
									}
								}

								// PowerPointボードが指定されている場合、画像オブジェクトのコピー、貼付けを動作させない
								if ((_drawBoard.DrawingBoard.Type == DrawingBoardType.PowerPoint) && 
									(drawObj.Type == DrawingObjectType.Image))
								{
									// For this board type, one image at top level or inside a
									// group aborts the whole paste with a message. Nothing has
									// been added yet, because pasting happens only after the loop
									// ends.
									ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.PowerPointImagePasteProhibit_040);
									return false;
								}

								// PowerPointボードが指定されている場合、グループ化オブジェクト内の画像オブジェクトのコピー、貼付けを動作させない
								if ((_drawBoard.DrawingBoard.Type == DrawingBoardType.PowerPoint) && 
									(drawObj.Type == DrawingObjectType.Group))
								{
									foreach ( IDrawingObject obj in ((DrawingObjectGroup)drawObj).DrawingObjects )
									{
										if ( obj.Type == DrawingObjectType.Image )
										{											
											ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.PowerPointImagePasteProhibit_040);
											return false;
										}
									}
								}


								if (drawObj.Type == DrawingObjectType.Image)
								{
									// This flag makes the finally block wait for rendering to
									// finish.
									isAddImageObject = true;
								}
								pasteObjs.Add(DrawingObjectViewModel.CreateDrawingObjectViewModel(drawObj));
							}
							// 貼付けを動作させたマウスのペンID、位置情報が指定されている場合、以下の仕様とします。
							if (( penId != null ) && ( pos != null ))
							{
								// 貼り付け動作を行ったペンIDと、その指し位置情報を渡す
								PasteFromClipboard((Point)pos, (PenID)penId, pasteObjs);
							}
							else
							{
								// 貼り付け動作を行ったペンIDが未指定の場合、PasteFromClipboardメイン動作は、矩形の中心に、オブジェクトを書く動作とする
								PasteFromClipboard(pos, penId, pasteObjs);
							}
						}
						catch (System.OutOfMemoryException) { throw; }
						catch (Exception) { return false; }
					}
					// In check-only mode the presence of the format alone yields true.
					// Out-of-memory errors are rethrown to the outer handler, which shows a
					// message; any other error returns false.
					return true;
				}
				else if (dataObject.GetDataPresent(System.Windows.Forms.DataFormats.Text) ||
						 dataObject.GetDataPresent(System.Windows.Forms.DataFormats.UnicodeText))
				{
					string text = (string)dataObject.GetData(System.Windows.Forms.DataFormats.Text);

					// 空白文字のみで構成されているかどうかの確認
					bool isAllWhiteSpaceChar = true;
					// An empty string leaves the flag true, as does text like " \t", so neither is
					// pasted and both report false.
					foreach (char ch in text)
					{
						if (Char.IsWhiteSpace(ch) == false)
						{
							isAllWhiteSpaceChar = false;
							break;
						}
					}

					// 空文字または空白文字である場合は、クリップボードからのテキスト貼り付けを行わない
					if (isAllWhiteSpaceChar) { return false; }

					// Returns true for usable text in both modes.
					if (checkOnly == false) { PasteFromClipboard(pos, penId, text); }					
					return true;
				}
				else if (dataObject.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap, true))
				{
					if (checkOnly == false)
					{
						// PowerPointボードが指定されている場合、画像オブジェクトのコピー、貼付けを動作させない
						if (_drawBoard.DrawingBoard.Type == DrawingBoardType.PowerPoint)
						{
							// This board type check runs only in paste mode, so check-only mode
							// still reports true for a bitmap.
							ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.PowerPointImagePasteProhibit_040);
							return false;
						}
						// The Bitmap format is read with auto-conversion enabled, matching the
						// presence check above.
						Bitmap bitmap = (Bitmap)dataObject.GetData(System.Windows.Forms.DataFormats.Bitmap, true);
						PasteFromClipboard(pos, penId, bitmap, null);
						isAddImageObject = true;
					}
					return true;
				}
				else if (dataObject.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop, false))
				{
					List<string> filePaths = new List<string>();

					// ファイルパスが1個or複数個クリップボードにコピーされている場合
					string[] objPaths = (string[])dataObject.GetData(System.Windows.Forms.DataFormats.FileDrop, false);
					foreach (string objPath in objPaths)
					{
						try
						{
							// Directories and paths that do not exist are skipped. An exception on
							// one path skips only that path.
							if (Directory.Exists(objPath) || !File.Exists(objPath))
							{
								continue;
							}

							filePaths.Add(objPath);
						}
						catch (Exception) { }
					}
					if (checkOnly == false)
					{
						// The overload is called even when no valid file remains. The image flag
						// is set only when at least one path was kept.
						PasteFromClipboard(pos, penId, filePaths.ToArray());
						isAddImageObject = (filePaths.Count > 0);
					}
					return (filePaths.Count > 0);
				}
				else
				{
					// 未サポート
					return false;
				}
			}
			catch (System.OutOfMemoryException)
			{
				// Out-of-memory errors from any branch end here with an error message and a false
				// result.
				ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.FileLoadFailed_OutOfMemory_025);
				return false;
			}
            catch (Exception)
            {
                return false;
            }
            finally
			{
				// The finally block runs on every exit once the try is entered. When images were
				// added, the completion event is reset before the draw signal, so an older
				// completion cannot end the wait early. The call then blocks until the new objects
				// have been rendered.
				if (isAddImageObject)
				{
					// 画像オブジェクトの追加された場合、追加されるまで待機する
					_renderCompleteEvent.Reset();
					_drawEvent.Set();
					_renderCompleteEvent.WaitOne();
				}
			}
		}
	}
}
