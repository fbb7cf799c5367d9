using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace WhiteBoard.View
{
    /// <summary>
    /// 描画ボード (カラー・PowerPoint・デスクトップ) のビューモデルの基底クラスです。
    /// ボードのページ、現在のページ、ページ遷移、保存・印刷・サムネイル用の画像化と、
    /// ボードごとのメニュー配置・サムネイル表示の状態を持ちます。
    /// </summary>
    internal abstract class DrawingBoardViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// 読み込める画像データ量の上限 (バイト)。1 ピクセル 4 バイトで数えます (ImageDrawingObjectViewModel.CalculateImageDataSize)。
        /// </summary>
        private const long MaxLoadedImageDataSize = 512L * 1024L * 1024L;

        private readonly IDrawingBoard _drawBoard;
        private readonly DrawingPageViewModelCollection _pages;
        private int _currentPageIndex;
        private DrawingPageViewModel _currentPage;

        #endregion

        #region Constructor

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="parent">親ViewModel (MainWindowViewModel)</param>
        /// <param name="drawBoard">このViewModelのModelとして使用するDrawingBoard</param>
        protected DrawingBoardViewModel(IViewModel parent, IDrawingBoard drawBoard)
            : base(parent)
        {
            // ページが送るメッセージ (Parent.Messenger) を MainWindow のトリガーに届けるため、親のメッセンジャーを使います。
            if (parent != null)
            {
                this.Messenger = parent.Messenger;
            }

            _drawBoard = drawBoard;
            _pages = new DrawingPageViewModelCollection(this, drawBoard.DrawingPages);
            _currentPage = this.CurrentPage;

            // ページの削除・挿入・移動の後も、表示中のページを指すインデックスにします。
            _pages.CollectionChanged += (sender, e) =>
            {
                int index = _pages.IndexOf(_currentPage);
                if (index >= 0)
                {
                    _currentPageIndex = index;
                }
            };
        }

        #endregion

        #region Factory

        /// <summary>
        /// ボードの種類に合った描画ボードのViewModelを作成します。
        /// </summary>
        public static DrawingBoardViewModel CreateDrawingBoardViewModel(MainWindowViewModel parent, IDrawingBoard board)
        {
            switch (board.Type)
            {
                case DrawingBoardType.Color:
                    return new ColorDrawingBoardViewModel(parent, (IColorDrawingBoard)board);
                case DrawingBoardType.PowerPoint:
                    return new PowerPointDrawingBoardViewModel(parent, (IPowerPointDrawingBoard)board);
                case DrawingBoardType.Desktop:
                    return new DesktopDrawingBoardViewModel(parent, board);
                default:
                    return null;
            }
        }

        #endregion

        #region Properties

        public IDrawingBoard DrawingBoard
        {
            get { return _drawBoard; }
        }

        public DrawingBoardType Type
        {
            get { return _drawBoard.Type; }
        }

        public MainWindowViewModel MainWindowViewModel
        {
            get { return this.Parent as MainWindowViewModel; }
        }

        [ViewModelProperty("Pages")]
        public DrawingPageViewModelCollection Pages
        {
            get { return _pages; }
        }

        [ViewModelProperty("CurrentPageIndex")]
        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
        }

        /// <summary>
        /// 現在のページ (ページが無いときは null)
        /// </summary>
        [ViewModelProperty("CurrentPage")]
        public DrawingPageViewModel CurrentPage
        {
            get
            {
                if (_currentPageIndex < 0 || _currentPageIndex >= _pages.Count)
                {
                    return null;
                }
                return _pages[_currentPageIndex];
            }
        }

        public int MaxPageCount
        {
            get { return this.OnGetMaxPageCount(); }
        }

        /// <summary>
        /// 読み込み済みの画像データ量 (バイト)
        /// </summary>
        public long LoadedImageDataSize { get; set; }

        // ボードごとのメニュー配置 (MenuVisibleManager が設定ファイルと受け渡しします)
        public bool IsLeftMenuOpen { get; set; }
        public bool IsRightMenuOpen { get; set; }
        public bool IsLeftMenuTabOpen { get; set; }
        public bool IsRightMenuTabOpen { get; set; }
        public bool IsDesktopMenuOpen { get; set; }
        public int LeftMenuPosition { get; set; }
        public int RightMenuPosition { get; set; }
        public int LeftMenuTabPosition { get; set; }
        public int RightMenuTabPosition { get; set; }
        public int DesktopMenuPosition { get; set; }
        public int DesktopMenuTabPosition { get; set; }
        public int BackgroundMenuLeftPosition { get; set; }
        public int BackgroundMenuTopPosition { get; set; }

        // ボードごとのページサムネイル一覧の状態 (ボード切り替えで保存・復元されます)
        public int SelectedPageThumbnailIndex { get; set; }
        public double PageThumbnailViewScrollOffset { get; set; }
        public PageThumbnailViewType PageThumbnailViewType { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// 指定したページに遷移します。
        /// </summary>
        public void TransitionPage(int index)
        {
            this.TransitionPage(index, false);
        }

        /// <summary>
        /// 指定したページに遷移します。
        /// </summary>
        /// <param name="index">遷移先のページのインデックス</param>
        /// <param name="addPage">ページが無いときに追加するか (カラーボード)</param>
        public void TransitionPage(int index, bool addPage)
        {
            this.OnPageTransition(index, addPage);
        }

        /// <summary>
        /// 現在のページに描画オブジェクトを追加します。
        /// </summary>
        public void AddDrawingObject(IDrawingObject obj)
        {
            var page = this.CurrentPage;
            if (page != null)
            {
                page.AddDrawingObject(DrawingObjectViewModel.CreateDrawingObjectViewModel(obj));
            }
        }

        /// <summary>
        /// 全ページの描画オブジェクトの数を取得します。
        /// </summary>
        public int GetDrawingObjectCount()
        {
            return this.GetDrawingObjectCount(null);
        }

        /// <summary>
        /// 全ページの指定した種類の描画オブジェクトの数を取得します。
        /// </summary>
        public int GetDrawingObjectCount(DrawingObjectType? type)
        {
            int count = 0;
            foreach (var page in _pages)
            {
                count += page.GetDrawingObjectCount(type);
            }
            return count;
        }

        /// <summary>
        /// 描画オブジェクトのあるページの数を取得します (保存・送信されるページの数)。
        /// </summary>
        public int GetDrawingPageCount()
        {
            int count = 0;
            foreach (var page in _pages)
            {
                if (page.DrawingObjects.Count != 0)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 画像を追加で読み込めるか確認します。
        /// </summary>
        /// <param name="addImageDataSize">追加する画像データ量</param>
        /// <returns>true:読み込める</returns>
        public bool CheckLoadedImageDataSize(long addImageDataSize)
        {
            return CheckLoadedImageDataSize(this.LoadedImageDataSize, addImageDataSize);
        }

        /// <summary>
        /// 画像を追加で読み込めるか確認します。
        /// </summary>
        /// <param name="currentImageDataSize">読み込み済みの画像データ量</param>
        /// <param name="addImageDataSize">追加する画像データ量</param>
        /// <returns>true:読み込める</returns>
        public static bool CheckLoadedImageDataSize(long currentImageDataSize, long addImageDataSize)
        {
            return currentImageDataSize + addImageDataSize <= MaxLoadedImageDataSize;
        }

        /// <summary>
        /// ページを画像にします (保存・印刷用)。
        /// </summary>
        public BitmapSource GetBitmap(int pageIndex, Size size, BitmapSource backImage)
        {
            return this.GetBitmap(pageIndex, size, backImage, true, false, null);
        }

        /// <summary>
        /// ページを画像にします (保存・印刷用)。
        /// </summary>
        /// <param name="pageIndex">ページのインデックス</param>
        /// <param name="size">画像の大きさ (ピクセル)</param>
        /// <param name="backImage">透明な背景の下に敷く画像 (デスクトップの画像など)</param>
        /// <param name="backImageStretch">背景画像を画像の大きさに合わせるか</param>
        /// <param name="useMagnification">ページの表示倍率と表示位置のとおりに描くか</param>
        /// <param name="shadeImage">上に重ねる画像 (スクリーンシェード)</param>
        public BitmapSource GetBitmap(int pageIndex, Size size, BitmapSource backImage, bool backImageStretch, bool useMagnification, Bitmap shadeImage)
        {
            return this.RenderPage(pageIndex, size, backImage, null, backImageStretch, useMagnification, 1.0, shadeImage);
        }

        /// <summary>
        /// ページを画像にします (サムネイル用)。
        /// </summary>
        /// <param name="scale">DPI の倍率 (画像の解像度を 96 × scale dpi にします)</param>
        public BitmapSource GetBitmap(int pageIndex, Size size, BitmapSource backImage, Point backImageLocation, bool backImageStretch, double scale, Bitmap shadeImage)
        {
            return this.RenderPage(pageIndex, size, backImage, backImageLocation, backImageStretch, false, scale, shadeImage);
        }

        private BitmapSource RenderPage(int pageIndex, Size size, BitmapSource backImage, Point? backImageLocation, bool backImageStretch, bool useMagnification, double scale, Bitmap shadeImage)
        {
            var page = _pages[pageIndex];
            var pixelSize = new System.Drawing.Size(Math.Max(1, (int)Math.Round(size.Width)), Math.Max(1, (int)Math.Round(size.Height)));

            List<DrawingObjectViewModel> objs;
            page.DrawingObjectsRWLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                objs = new List<DrawingObjectViewModel>(page.DrawingObjects);
            }
            finally
            {
                page.DrawingObjectsRWLock.ReleaseReaderLock();
            }

            using (var bmp = new Bitmap(pixelSize.Width, pixelSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    this.OnDrawPageBackground(g, page, pixelSize, backImage, backImageLocation, backImageStretch);

                    double magnification = 1.0;
                    if (useMagnification)
                    {
                        magnification = page.Magnification;
                        g.TranslateTransform(-page.ViewportLocation.X, -page.ViewportLocation.Y);
                    }
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    DrawingForm.DrawObjects(g, objs, null, magnification);
                    g.ResetTransform();

                    if (shadeImage != null)
                    {
                        g.DrawImage(shadeImage, 0, 0, pixelSize.Width, pixelSize.Height);
                    }
                }

                var data = bmp.LockBits(new Rectangle(0, 0, pixelSize.Width, pixelSize.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try
                {
                    var dpi = 96.0 * scale;
                    var source = BitmapSource.Create(pixelSize.Width, pixelSize.Height, dpi, dpi, PixelFormats.Bgra32, null,
                        data.Scan0, data.Stride * pixelSize.Height, data.Stride);
                    source.Freeze();
                    return source;
                }
                finally
                {
                    bmp.UnlockBits(data);
                }
            }
        }

        /// <summary>
        /// ページの上限数を取得します。
        /// </summary>
        protected virtual int OnGetMaxPageCount()
        {
            return _pages.Count;
        }

        /// <summary>
        /// ページを遷移します。範囲外のインデックスは無視します。
        /// </summary>
        protected virtual void OnPageTransition(int pageIndex, bool addPage)
        {
            if (pageIndex < 0 || pageIndex >= _pages.Count)
            {
                return;
            }

            _currentPageIndex = pageIndex;
            _currentPage = _pages[pageIndex];
            this.RaisePropertyChanged(() => this.CurrentPageIndex);
            this.RaisePropertyChanged(() => this.CurrentPage);
            if (this.MainWindowViewModel != null && this.MainWindowViewModel.CurrentBoard == this)
            {
                this.MainWindowViewModel.PageThumbnailListViewModel.SelectPageIndex(this, pageIndex);
            }
        }

        /// <summary>
        /// WPF の描画でページの背景を描きます。
        /// </summary>
        protected virtual void OnDrawPageBackground(DrawingContext dc, Size size)
        {
        }

        /// <summary>
        /// ページを画像にするときに背景を描きます。
        /// </summary>
        protected virtual void OnDrawPageBackground(Graphics g, DrawingPageViewModel page, System.Drawing.Size size, BitmapSource backImage, Point? backImageLocation, bool backImageStretch)
        {
            g.Clear(page.BackgroundColor.ToDrawingColor());
        }

        #endregion
    }
}
