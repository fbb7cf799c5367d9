/*
 * Keeps an observable list of page thumbnails for the current drawing board, renders their images
 * on a background thread, and edits the board's pages (delete, copy, insert, move) in step with
 * that list. ShowThumbnailView starts a worker thread and a two-second dispatcher timer.
 * UpdateThumbnails puts requests into a locked queue, and the worker takes them one at a time,
 * renders each page and hands a tenth-scale bitmap to its item. The timer queues only the current
 * page, once it is dirty and has been idle for two seconds. Hiding the view stops the worker, the
 * timer and the queue, while page edits bracket their dialogs with the reference-counted
 * DisablePenEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Messaging;
using WhiteBoard.View.Resource.String;
using WhiteBoard.View.Utility;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View
{
	[ViewModel(NAME, AutoRegister = true)]
	class PageThumbnailListViewModel : ViewModelBase
	{
		public const string NAME = "WhiteBoard.View.PageThumbnailListViewModel";

		/// <summary>
		/// Filled on the UI thread and emptied by the worker; every access locks the queue object
		/// itself.
		/// </summary>
		private Queue<UpdateRequest> _updateRequests = new Queue<UpdateRequest>();
		private Thread _updateThread = null;
		/// <summary>
		/// Volatile so the worker loop sees a stop request set from the UI thread.
		/// </summary>
		private volatile bool _endThread = false;
		private DispatcherTimer _updateTimer = null;
		/// <summary>
		/// Created signaled, so the worker runs until SuspendThumbnailUpdating resets it.
		/// </summary>
		private ManualResetEvent _resumeEvent;
		/// <summary>
		/// Nesting depth of DisablePenEvent; input stays blocked while it is above zero.
		/// </summary>
		private int _disablePenEventRefCount = 0;
		/// <summary>
		/// Re-entrancy guard, because ShowThumbnailView pumps the dispatcher while joining the
		/// worker and could be called again during that wait.
		/// </summary>
		private bool _showThumbViewExecuting = false;
		/// <summary>
		/// Aborts the batch in progress between pages; the worker clears it each time it takes a
		/// new request.
		/// </summary>
		private bool _stopUpdateThumbnail = false;

		public PageThumbnailListViewModel(MainWindowViewModel mainWindowVM) : base(mainWindowVM)
		{
			this._resumeEvent = new ManualResetEvent(true);
		}

		/// <summary>
		/// Only signals the worker to leave its loop; unlike ShowThumbnailView it does not join the
		/// thread.
		/// </summary>
		protected override void OnDisposeManagedResource()
		{
			if (_updateThread != null)
			{
				_endThread = true;
				_updateThread = null;
			}
			if (_updateTimer != null)
			{
				_updateTimer.Stop();
				_updateTimer = null;
			}
			base.OnDisposeManagedResource();
		}

		/// <summary>
		/// Fires every 2000 ms at background priority. Only Color and PowerPoint boards are
		/// considered.
		/// </summary>
		private void UpdateTimer_Tick(object sender, EventArgs e)
		{
			var b = this.MainWindowViewModel.CurrentBoard;
			if (b.Type != DrawingBoardType.Color && b.Type != DrawingBoardType.PowerPoint)
			{
				return;
			}
			var p = b.CurrentPage;
			if (p != null)
			{
				if (p.IsDirtyForPageThumbnail)
				{
					// Example: the page changed at tick 10000 and the timer fires at 11500; 1500 <
					// 2000, so it waits, and the tick at 13500 queues it.
					if ((int)PInvokeUtil.GetTickCount() - p.LastUpdateTime >= 2000)
					{
						bool isDrawing = false;
						bool isSelecting = false;
						foreach (var pen in this.MainWindowViewModel.Pens)
						{
							isDrawing |= pen.IsDrawing;
							isSelecting |= pen.IsSelecting;
						}
						// Skipped while any pen is drawing or selecting, so a page is not rendered
						// mid-stroke; the dirty flag stays set and is retried on the next tick.
						if (isDrawing == false && isSelecting == false)
						{
							this.UpdateThumbnails(false, this.MainWindowViewModel.CurrentBoard.CurrentPageIndex);
							// Cleared once the request is queued, not when rendering finishes.
							p.IsDirtyForPageThumbnail = false;
						}
					}
				}
			}
		}


		private readonly ObservableCollection<PageThumbnailItemViewModel> _pageThumbnails = new ObservableCollection<PageThumbnailItemViewModel>();

		[ViewModelProperty("PageThumbnails")]
		public IList<PageThumbnailItemViewModel> PageThumbnails
		{
			get { return this._pageThumbnails; }
		}

		private PageThumbnailViewType _viewType = PageThumbnailViewType.None;

		[ViewModelProperty("ViewType")]
		public PageThumbnailViewType ViewType
		{
			get { return this._viewType; }
			set
			{
				if (this._viewType != value)
				{
					_viewType = value;
					this.RaisePropertyChanged(() => ViewType);
				}
			}
		}

		private int _selectedPageIndex = 0;

		[ViewModelProperty("SelectedPageIndex")]
		public int SelectedPageIndex
		{
			get { return this._selectedPageIndex; }
			set
			{
				if (this._selectedPageIndex != value)
				{
					// Goes through SelectPageIndex, which may also move the board to that page.
					SelectPageIndex(null, value);
				}
			}
		}

		[ViewModelProperty("SelectedPage")]
		public PageThumbnailItemViewModel SelectedPage
		{
			get
			{
				// Null while the index is outside the list, for example before the list has been
				// filled.
				if (0 <= _selectedPageIndex && _selectedPageIndex < _pageThumbnails.Count)
				{
					return this._pageThumbnails[this._selectedPageIndex];
				}
				return null;
			}
		}

		private bool _allowItemDrag = true;

		[ViewModelProperty("AllowItemDrag")]
		public bool AllowItemDrag
		{
			get { return this._allowItemDrag; }
			set
			{
				if (this._allowItemDrag != value)
				{
					_allowItemDrag = value;
					this.RaisePropertyChanged(() => AllowItemDrag);
				}
			}
		}

		private bool _isEnabled = true;     // 画像のドラッグドロップを有効にするか

		// サムネイル画像のドラッグドロップを有効にするか
		[ViewModelProperty("IsEnabled")]
		public bool IsEnabled
		{
			get { return this._isEnabled; }
			set
			{
				if (this._isEnabled != value)
				{
					_isEnabled = value;
					this.RaisePropertyChanged(() => IsEnabled);
				}
			}
		}

		private double _scrollOffset;

		[ViewModelProperty("ScrollOffset")]
		public double ScrollOffset
		{
			get { return this._scrollOffset; }
			set
			{
				if (this._scrollOffset != value)
				{
					DispatcherHelper.DoEvents();
					_scrollOffset = value;
					this.RaisePropertyChanged(() => this.ScrollOffset);
				}
			}
		}



		public MainWindowViewModel MainWindowViewModel
		{
			// The parent passed to the constructor is a MainWindowViewModel, so this cast holds.
			get { return (MainWindowViewModel) this.Parent; }
		}

		/// <summary>
		/// Drops queued requests and sets the flag checked between pages, so the running batch ends
		/// after its current page.
		/// </summary>
		public void StopUpdateThumbnail()
		{
			lock (this._updateRequests)
			{
				_updateRequests.Clear();
			}
			this._stopUpdateThumbnail = true;
		}

		// サムネイル画像の表示を開始するり
		public void ShowThumbnailView(PageThumbnailViewType viewType, bool isAnimation)
		{
			if (_showThumbViewExecuting)
			{
				return;
			}
			_showThumbViewExecuting = true;
			// None means hide: stop the worker, stop the timer and drop pending work.
			if (viewType == PageThumbnailViewType.None)
			{
				// 更新用スレッドの終了待ち
				if (_updateThread != null)
				{
					this._endThread = true;
					// The worker calls Dispatcher.Invoke, which needs this UI thread; joining in
					// 100 ms slices while pumping messages lets that call complete instead of both
					// threads waiting on each other.
					while (!this._updateThread.Join(100))
					{
						// 規定時間内に終了しない場合は、通知を受け取ったかをチェックする
						DispatcherHelper.DoEvents();
					}
					_updateThread = null;
				}
				// 更新用タイマー終了
				if (_updateTimer != null)
				{
					this._updateTimer.Stop();
					_updateTimer = null;
				}
				// 更新要求を消去する
				lock (this._updateRequests)
				{
					_updateRequests.Clear();
				}
				this.Parent.Messenger.Raise(new PageThumbnailViewChangeMessage(PageThumbnailViewType.None, isAnimation, "PageThumbnail"));
			}
			else
			{
				// The worker, timer and view-change message are set up only when the current
				// ViewType is None. Every non-None call rebuilds the item list and queues a full
				// render.
				if (ViewType == PageThumbnailViewType.None)
				{
					if (_updateThread == null)
					{
						_endThread = false;
						_updateThread = new Thread(ThumbnailsUpdateThread);
						_updateThread.Start();
					}
					if (_updateTimer == null)
					{
						_updateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(2000), System.Windows.Threading.DispatcherPriority.Background, UpdateTimer_Tick, base.Dispatcher);
						_updateTimer.Start();
					}
					this.Parent.Messenger.Raise(new PageThumbnailViewChangeMessage(viewType, isAnimation, "PageThumbnail"));
				}
				UpdateThumbnails(true);
			}
			_showThumbViewExecuting = false;
		}

		// サムネイル画像の表示を終了する
		public void HideThumbnailView(bool isAnimation)
		{
			ShowThumbnailView(PageThumbnailViewType.None, isAnimation);
		}



		// すべてのボードのサムネイルを更新する
		public bool UpdateThumbnails(bool reset)
		{
			return this.UpdateThumbnails(reset, default(IEnumerable<int>));
		}

		// 現在のボードのサムネイルを更新する
		public bool UpdateThumbnails(bool reset, int thumbIndex)
		{
			return this.UpdateThumbnails(reset, new int[] { thumbIndex });
		}

		// ボードのサムネイルを更新する
		public bool UpdateThumbnails(bool reset, IEnumerable<int> thumbIndexes)
		{
			// Nothing is queued while the worker is not running, so updates while the view is
			// hidden are ignored.
			if (this._updateThread == null)
			{
				// 更新用のスレッドが起動していない
				return false;
			}
			var board = this.MainWindowViewModel.CurrentBoard;
			// Reset builds one item per board page and syncs the selection to the board's current
			// page.
			if (reset)
			{
				// アイテムを追加する
				this.PageThumbnails.Clear();
				for (int i = 0; i < board.Pages.Count; i++)
				{
					this.PageThumbnails.Add(new PageThumbnailItemViewModel(this, board.Pages[i], i));
				}
				this.SelectedPageIndex = board.CurrentPageIndex;
			}
			lock (this._updateRequests)
			{
				// The board is captured now; null indexes mean every page.
				this._updateRequests.Enqueue(new UpdateRequest(board, thumbIndexes));
			}
			return true;
		}

		// サムネイル画像の更新を一時中断
		public void SuspendThumbnailUpdating()
		{
			// The worker checks this only before taking a request, every 100 ms, so a batch
			// already running is not paused.
			this._resumeEvent.Reset();
		}

		// サムネイル画像の更新を再開
		public void ResumeThumbnailUpdating()
		{
			_resumeEvent.Set();
		}

		/// <summary>
		/// One unit of work for the worker: the board as it was when queued and an optional index
		/// list, copied so later changes to the caller's sequence have no effect.
		/// </summary>
		private class UpdateRequest
		{
			public UpdateRequest(DrawingBoardViewModel board) : this(board, null)
			{ }

			public UpdateRequest(DrawingBoardViewModel board, IEnumerable<int> indexes)
			{
				this.Board = board;
				if (indexes != null)
				{
					this.Indexes = new List<int>(indexes);
				}
			}

			public DrawingBoardViewModel Board { get; private set; }
			public List<int> Indexes { get; private set; }
		}

		/// <summary>
		/// Polls every 100 ms for the resume signal and a queued request; the lock is released
		/// before rendering so the UI thread can queue more meanwhile.
		/// </summary>
		private void ThumbnailsUpdateThread()
		{
			while (_endThread == false)
			{
				if (_resumeEvent.WaitOne(0) == false)
				{
					Thread.Sleep(100);
					continue;
				}
				Monitor.Enter(_updateRequests);
				if (_updateRequests.Count == 0)
				{
					Monitor.Exit(_updateRequests);
					Thread.Sleep(100);
					continue;
				}
				UpdateRequest request = _updateRequests.Dequeue();
				Monitor.Exit(_updateRequests);
				_stopUpdateThumbnail = false;
				UpdateThumbnail(request.Board, request.Indexes);
			}
		}
		/// <summary>
		/// Pages are rendered at the primary screen's pixel size and then scaled down.
		/// </summary>
		private void UpdateThumbnail(DrawingBoardViewModel board, IEnumerable<int> thumbIndexes)
		{
			// DPIスケールを考慮してサイズを作成します
			var b = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			var roundSize = new Size(b.Width, b.Height);
			DPIUtil.GetDPIScale(out var scaleX, out var scaleY);
			// 更新インデックスを作成する
			List<KeyValuePair<int, PageThumbnailItemViewModel>> thumbs = new List<KeyValuePair<int, PageThumbnailItemViewModel>>();
			// The item list is read on the UI thread that owns the collection. Indexes refer to
			// positions at this moment, and out-of-range ones are dropped.
			base.Dispatcher.Invoke(new Action(() =>
			{
			if (thumbIndexes != null)
			{
				foreach (int index in thumbIndexes)
				{
					if (0 <= index && index < PageThumbnails.Count)
					{
						thumbs.Add(new KeyValuePair<int, PageThumbnailItemViewModel>(index, PageThumbnails[index]));
					}
				}
			}
			else
			{
				for (int i =0; i < PageThumbnails.Count; i++)
				{
					thumbs.Add(new KeyValuePair<int, PageThumbnailItemViewModel>(i, PageThumbnails[i]));
				}
			}
			}));
			BitmapSource backImage = null;
			try
			{
				// The desktop capture is used as the backdrop for pages with a transparent
				// background; if it can't be loaded those pages render without it.
				backImage = LoadImageFile(ApplicationModel.DesktopCaptureFilePath);
			}
			catch (Exception)
			{ }
			// サムネイル画像を作成する
			foreach (KeyValuePair<int, PageThumbnailItemViewModel> pair in thumbs)
			{
				if (_endThread || _stopUpdateThumbnail)
				{
					break; // 更新を抜けます
				}
				int index = pair.Key;
				PageThumbnailItemViewModel thumb = pair.Value;
				try
				{
					BitmapSource backImageTemp = null;
					if (0 <= index && index < board.Pages.Count)
					{
						if (board.Pages[index].IsBackgroundTransparent)
						{
							backImageTemp = backImage;
						}
					}
					// サムネイト画像を更新します
					BitmapSource bitmapSource = board.GetBitmap(index, roundSize, backImageTemp, new Point(0, 0), false, scaleX, null);
					// Scaled to 10 percent, for example 1920 x 1080 becomes 192 x 108, then frozen
					// so the UI thread can use a bitmap built on this thread.
					var b1 = new WriteableBitmap(new TransformedBitmap(bitmapSource, new ScaleTransform(0.1, 0.1)));
					b1.Freeze();
					thumb.SetThumbnailImage(b1, false);
				}
				catch (Exception)
				{
					// A failed render gives the item a null image with the flag set to true.
					thumb.SetThumbnailImage(default(BitmapSource), true);
				}
			}
			// A full collection after each batch releases the full-screen renders.
			GC.Collect();
			GC.WaitForFullGCComplete();
			GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// Copies the whole file into memory and closes it before decoding, so the file is not held
		/// open; the frozen image can cross threads.
		/// </summary>
		private BitmapImage LoadImageFile(string fileName)
		{
			var ms = new MemoryStream();
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				ms.SetLength(fs.Length);
				fs.Read(ms.GetBuffer(), 0, (int)fs.Length);
				ms.Seek(0, SeekOrigin.Begin);
			}

			var res = new BitmapImage();
			res.BeginInit();
			res.StreamSource = ms;
			res.EndInit();
			res.Freeze();
			return res;
		}


		// ページインデックスを変更します
		public void SelectPageIndex(DrawingBoardViewModel board, int index)
		{
			if (board == null)
			{
				board = this.MainWindowViewModel.CurrentBoard;
			}
			this._selectedPageIndex = index;
			this.RaisePropertyChanged(() => this.SelectedPageIndex);
			this.RaisePropertyChanged(() => this.SelectedPage);
			if (0 <= this._selectedPageIndex && this._selectedPageIndex < board.Pages.Count && board.CurrentPageIndex != this._selectedPageIndex)
			{
				// ページ遷移
				this.MainWindowViewModel.ForceCompleteDrawingObjects();
				this.MainWindowViewModel.AutoGroupingObjectDecide();
				board.TransitionPage(this._selectedPageIndex, true);
				this.Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("PageTransition"));// メニュー更新
				this.Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("Zoom")); // メニュー更新
				this.Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory")); // メニュー更新
			}
		}


		// ページを削除する
		public bool DeletePage(PageThumbnailItemViewModel page)
		{
			// 最後の１ページは削除できません
			if (this.PageThumbnails.Count < 2)
			{
				return false;
			}
			try
			{
				// ペンイベントを無効にする
				DisablePenEvent(true);
				// 削除処理してよいか確認する
				var mr = this.Parent.Messenger.RaiseConfirmationMessage(Message.AskDeleteCurrentPage, null, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
				if (mr != MessageBoxResult.Yes)
				{
					return false;
				}
			}
			finally
			{
				DisablePenEvent(false);
			}
			// ページの削除
			var index = this.PageThumbnails.IndexOf(page);
			if (index == -1)
			{
				return false;
			}
			// Only color boards support page deletion here.
			var board = this.MainWindowViewModel.CurrentBoard as ColorDrawingBoardViewModel;
			if (board == null)
			{
				return false;
			}
			board.Pages[index].UnloadAllImages();
			// Last page: remove it and select the new last one, e.g. deleting index 2 of 3 selects
			// 1.
			if (index >= this.PageThumbnails.Count - 1)
			{
				// 末尾ページ
				board.Pages.RemoveAt(index);
				this._pageThumbnails.RemoveAt(index);
				SelectedPageIndex = PageThumbnails.Count - 1;
			}
			else
			{
				// 末尾ではない
				this.SelectPageIndex(null, index + 1);
				board.Pages.RemoveAt(index);
				this._pageThumbnails.RemoveAt(index);
				this.SelectPageIndex(null, index);
			}
			// Renumbers every item after removal.
			this.UpdatePageIndex();
			return true;
		}

		// ページを複製する
		public bool CopyPage(PageThumbnailItemViewModel page)
		{
			try
			{
				// ペンイベントを無効にする
				DisablePenEvent(true);
				if (PageThumbnails.Count >= SettingModel.AppProperties.General.MaxPageCount)
				{
					this.Parent.Messenger.RaiseInformationMessage(Message.Error.CannotPageAddMaxCount_032, null, MessageBoxImage.Error);
					return false;
				}
			}
			finally
			{
				DisablePenEvent(false);
			}
			var index = this.PageThumbnails.IndexOf(page);
			if (index == -1)
			{
				return false;
			}
			var insertIndex = index + 1;
			var board = this.MainWindowViewModel.CurrentBoard as ColorDrawingBoardViewModel;
			if (board == null)
			{
				return false;
			}
			var dp = (IDrawingPage) board.Pages[index].DrawingPage.Clone();
			var dpvm = new DrawingPageViewModel(board, dp);
			board.Pages.Insert(insertIndex, dpvm);
			this.PageThumbnails.Insert(insertIndex, new PageThumbnailItemViewModel(this, dpvm));
			this.UpdatePageIndex();
			this.UpdateThumbnails(false, insertIndex);
			return true;
		}

		// ページを挿入する
		public bool InsertPage(PageThumbnailItemViewModel page)
		{
			try
			{
				// ペンイベントを無効にする
				DisablePenEvent(true);
				if (PageThumbnails.Count >= SettingModel.AppProperties.General.MaxPageCount)
				{
					this.Parent.Messenger.RaiseInformationMessage(Message.Error.CannotPageAddMaxCount_032, null, MessageBoxImage.Error);
					return false;
				}
			}
			finally
			{
				DisablePenEvent(false);
			}
			var index = this.PageThumbnails.IndexOf(page);
			if (index == -1)
			{
				return false;
			}
			index++;
			var board = this.MainWindowViewModel.CurrentBoard as ColorDrawingBoardViewModel;
			if (board == null)
			{
				return false;
			}
			var newPage = board.InsertNewPage(index);
			this.PageThumbnails.Insert(index, new PageThumbnailItemViewModel(this, newPage));
			this.SelectedPageIndex = index;
			this.UpdatePageIndex();
			this.UpdateThumbnails(false, index);
			return true;
		}

		// ページを追加する
		public bool AddPage(DrawingPageViewModel page)
		{
			return InsertPage(-1, page);
		}

		// pageを指定したindexの位置に挿入する
		public bool InsertPage(int index, DrawingPageViewModel page)
		{
			if (PageThumbnails.Count >= SettingModel.AppProperties.General.MaxPageCount)
			{
				return false;
			}
			var item = new PageThumbnailItemViewModel(this, page);
			if (0 <= index && index < this.PageThumbnails.Count)
			{
				this.PageThumbnails.Insert(index, item);
			}
			else
			{
				this.PageThumbnails.Add(item);
				index = this.PageThumbnails.Count - 1;
			}
			this.UpdatePageIndex();
			this.UpdateThumbnails(false, index);
			return true;
		}

		// ページの位置を移動する
		public bool MovePage(PageThumbnailItemViewModel page, int index)
		{
			if (page == null)
			{
				return false;
			}
			if (index < 0)
			{
				return false;
			}
			var item = this.PageThumbnails.IndexOf(page);
			if (item < 0)
			{
				return false;
			}
			if (item == index || item + 1 == index)
			{
				return false;
			}
			var board = this.MainWindowViewModel.CurrentBoard as ColorDrawingBoardViewModel;
			if (board == null)
			{
				return false;
			}
			// Moving down removes the item first, shifting later positions by one. Example: five
			// pages, item 1 dropped at 4 ends at 3, just before the former item 4.
			if (item < index)
			{
				index--;
			}
			board.MovePage(item, index);
			_pageThumbnails.Move(item, index);
			this.UpdatePageIndex();
			return true;
		}

		/// <summary>
		/// Keeps each item's PageIndex equal to its list position; needed after every insert,
		/// remove or move.
		/// </summary>
		private void UpdatePageIndex()
		{
			for (int i = 0; i < PageThumbnails.Count; i++)
			{
				PageThumbnails[i].PageIndex = i;
			}
		}

		// サムネイル画像のペンイベントを無効を設定する
		internal void DisablePenEvent(bool disable)
		{
			if (disable)
			{
				if (this._disablePenEventRefCount == 0)
				{
					this.MainWindowViewModel.IgnorePenTouch = true;
					this.MainWindowViewModel.IgnoreKeyboardShortCut = true;
					MainWindowViewModel.IsShowCursor = true;
					this.MainWindowViewModel.EnableCapturePanel(false);
					this.MainWindowViewModel.EnableRecorderPanel(false);
					this.MainWindowViewModel.EnableEducationToolsPanel(false);
				}
				this._disablePenEventRefCount++;
			}
			else
			{
				this._disablePenEventRefCount--;
				if (this._disablePenEventRefCount == 0)
				{
					this.MainWindowViewModel.IgnorePenTouch = false;
					this.MainWindowViewModel.IgnoreKeyboardShortCut = false;
					MainWindowViewModel.IsShowCursor = false;
					this.MainWindowViewModel.EnableCapturePanel(true);
					this.MainWindowViewModel.EnableRecorderPanel(true);
					this.MainWindowViewModel.EnableEducationToolsPanel(true);
				}
			}
		}
	}
}
