/*
 * View model for one page thumbnail that holds its selection state, page index and links to the
 * list and page view models. The delete, copy and insert commands forward to the list view model
 * with this item as the target. The thumbnail image and its invalid flag are guarded by
 * _imageLock, so SetThumbnailImage can update them together from another thread. A change
 * notification for Image is raised only when the image reference actually changes.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
	[ViewModel(NAME)]
	internal class PageThumbnailItemViewModel : ViewModelBase
	{
		public const string NAME = "WhiteBoard.View.PageThumbnailItemViewModel";

		/// <summary>
		/// Guards _image and _isImageInvalid so readers never see one updated without the other.
		/// </summary>
		private object _imageLock = new object();
		private BitmapSource _image;
		private bool _isImageInvalid;
		private bool _isSelected;
		private int _pageIndex;


		public PageThumbnailItemViewModel(PageThumbnailListViewModel thumListVM, DrawingPageViewModel pageVM, int index)
		{
			PageThumbnailListViewModel = thumListVM;
			DrawingPageViewModel = pageVM;
			PageIndex = index;
		}
		public PageThumbnailItemViewModel(PageThumbnailListViewModel thumListVM, DrawingPageViewModel pageVM)
			: this(thumListVM, pageVM, 0)
		{
		}

		#region 外部公開プロパティ

		[ViewModelProperty("IsSelected")]
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					RaisePropertyChanged(() => IsSelected);
				}
			}
		}

		[ViewModelProperty("PageIndex")]
		public int PageIndex
		{
			get { return _pageIndex; }
			set
			{
				if (_pageIndex != value)
				{
					_pageIndex = value;
					RaisePropertyChanged(() => PageIndex);
				}
			}
		}

		[ViewModelProperty("IsPageEditEnabled")]
		public bool IsPageEditEnabled
		{
			get
			{
				// Computed on every read; this class raises no change notification when the board
				// type changes.
				var boardType = PageThumbnailListViewModel.MainWindowViewModel.CurrentBoardType;
				return (boardType == DrawingBoardType.Color);
			}
		}

		[ViewModelProperty("PageDeleteCommand")]
		public ICommand PageDeleteCommand
		{
			get
			{
				// A new command object is built on each read of the property.
				return new DelegateCommand(
					() => {
						// The last remaining page cannot be deleted; with one thumbnail both the
						// action and CanExecute refuse.
						if (PageThumbnailListViewModel.PageThumbnails.Count < 2)
						{
							return;
						}
						PageThumbnailListViewModel.DeletePage(this);
					},
					() => {
						if (PageThumbnailListViewModel.PageThumbnails.Count < 2)
						{
							return false;
						}
						return true;
					});
			}
		}

		[ViewModelProperty("PageCopyCommand")]
		public ICommand PageCopyCommand
		{
			get
			{
				return new DelegateCommand(
					() => {
						PageThumbnailListViewModel.CopyPage(this);
					},
					() => {
						return true;
					});
			}
		} 

		[ViewModelProperty("PageInsertCommand")]
		public ICommand PageInsertCommand
		{
			get
			{
				return new DelegateCommand(
					() => {
						PageThumbnailListViewModel.InsertPage(this);
					},
					() => {
						return true;
					});
			}
		}
		#endregion // 外部公開プロパティ

		public PageThumbnailListViewModel PageThumbnailListViewModel { get; private set; }
		public DrawingPageViewModel DrawingPageViewModel { get; private set; }
		public BitmapSource Image
		{
			get
			{
				lock (_imageLock)
				{
					return _image;
				}
			}
		}

		//プレビュー画像は、更新が必要であれば、このフラグが立ちます。
		public bool IsImageInvalid
		{
			get
			{
				lock (_imageLock)
				{
					return _isImageInvalid;
				}
			}
		}

		public void SetThumbnailImage(BitmapSource image, bool invalid)
		{
			BitmapSource prevImage;
			lock (_imageLock)
			{
				prevImage = _image;
				//サムネイルイメージを保持。
				_image = image;
				//プレビューがInvalidか否か。
				_isImageInvalid = invalid;
			}
			// Compared by reference, so passing the same bitmap with only the invalid flag changed
			// raises no notification.
			if (!ReferenceEquals(prevImage, _image))
			{
				RaisePropertyChanged(() => Image);
			}
		}
	}
}
