/*
 * View model for a whiteboard whose pages follow a PowerPoint slide show driven through a
 * PowerPointControl. Whiteboard page indexes count only visible slides, while the control is given
 * absolute slide indexes, so values pass through ToRelativeSlideIndex or ToAbsoluteSlideIndex when
 * they cross between the two. StartSlideShow and ResumeSlideShow add a page for each new visible
 * slide, and Next, Back and page transitions move PowerPoint and the whiteboard together, wrapping
 * at either end. After each page change the code raises IsFirstPage and IsLastPage, which are read
 * live from the control. Page backgrounds are slide images scaled to fit on black.
 */
using System;
using System.Linq.Expressions;
using DrawingCore = System.Drawing;
using DrawingCore2D = System.Drawing.Drawing2D;
using Windows = System.Windows;
using WindowsMedia = System.Windows.Media;
using WindowsMediaImaging = System.Windows.Media.Imaging;
using WpfApplicationFramework.View;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Office;

namespace WhiteBoard.View.DrawingObject
{
    internal class PowerPointDrawingBoardViewModel : DrawingBoardViewModel
    {
        /// <summary>
        /// Stays null if constructing the control throws, because the constructor catches that
        /// exception.
        /// </summary>
        private PowerPointControl _pptCtrl;

        public PowerPointDrawingBoardViewModel()
            : this(null, DrawingObjectFactory.CreateDrawingBoard<IPowerPointDrawingBoard>(DrawingBoardType.PowerPoint))
        {
        }

        public PowerPointDrawingBoardViewModel(IViewModel parent, IPowerPointDrawingBoard drawBoard)
            : base(parent, drawBoard)
        {
            try
            {
                _pptCtrl = new PowerPointControl();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDisposeManagedResource()
        {
            if (_pptCtrl != null)
            {
                _pptCtrl.Dispose();
                _pptCtrl = null;
            }

            base.OnDisposeManagedResource();
        }

        #region プロパティ

        /// <summary>
        /// Read from the control on each access, so bindings only see a change through the explicit
        /// RaisePropertyChanged calls after page moves.
        /// </summary>
        [ViewModelProperty("IsFirstPage")]
        public bool IsFirstPage
        {
            get
            {
                return PowerPointControl.IsFirstView();
            }
        }

        [ViewModelProperty("IsLastPage")]
        public bool IsLastPage
        {
            get
            {
                return PowerPointControl.IsLastView();
            }
        }

        public IPowerPointDrawingBoard PowerPointDrawingBoard
        {
            get
            {
                return (IPowerPointDrawingBoard)DrawingBoard;
            }
        }

        public PowerPointControl PowerPointControl
        {
            get
            {
                return _pptCtrl;
            }
        }

        public string FilePath
        {
            get
            {
                return _pptCtrl.FilePath;
            }
        }

        public bool? IsReadOnlyPresentation
        {
            get
            {
                return _pptCtrl.IsReadOnlyPresentation;
            }
        }

        public DrawingBoardType StartupBoardType
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Uses GetSlideCount, whereas the page list is sized by GetVisibleSlideCount.
        /// </summary>
        protected override int OnGetMaxPageCount()
        {
            return _pptCtrl.GetSlideCount();
        }

        /// <summary>
        /// Out-of-range indexes wrap around. Below 0, PowerPoint jumps to its last view; at or past
        /// the visible count, it jumps to its first. In both cases the index becomes that slide's
        /// relative index. An in-range index is made absolute and PowerPoint goes to it. With 5
        /// visible slides, index 5 wraps to the first slide. The base transition then runs with the
        /// possibly changed index.
        /// </summary>
        protected override void OnPageTransition(int pageIndex, bool addPage)
        {
            if (pageIndex < 0)
            {
                pageIndex = _pptCtrl.ToRelativeSlideIndex(this._pptCtrl.LastView());
            }
            else if (pageIndex >= _pptCtrl.GetVisibleSlideCount())
            {
                pageIndex = _pptCtrl.ToRelativeSlideIndex(this._pptCtrl.FirstView());
            }
            else
            {
                _pptCtrl.GotoSlide(_pptCtrl.ToAbsoluteSlideIndex(pageIndex));
            }
            
            base.OnPageTransition(pageIndex, addPage);
            this.RaisePropertyChanged(() => this.IsFirstPage);
            this.RaisePropertyChanged(() => this.IsLastPage);
        }

        protected override void OnDrawPageBackground(DrawingCore.Graphics g, DrawingPageViewModel page, DrawingCore.Size size, WindowsMediaImaging.BitmapSource backImage, Windows.Point? backImageLocation, bool backImageStretch)
        {
            // The black shows in the margins left when the slide's aspect ratio differs from the
            // page's.
            g.Clear(DrawingCore.Color.Black);

            DrawingBoardViewModel brd = page.Parent as DrawingBoardViewModel;
            int index = brd.Pages.IndexOf(page);

            // 非表示スライドを考慮したインデックスを求める必要がある
            index = _pptCtrl.ToAbsoluteSlideIndex(index);
            
            DrawingCore.Bitmap image = this.GetSlideImage2(index);
            // If the slide image can't be fetched, the page stays plain black.
            if (image == null)
            {
                return;
            }

            // The smaller ratio is used so the whole slide fits, and the other axis is centred.
            // Example: a 1920x1080 page and a 1000x750 slide give wScale 1.92 and hScale 1.44, so
            // hScale wins and the slide is drawn 1440x1080 at X = 240.
            double wScale = (double)size.Width / image.Width;
            double hScale = (double)size.Height / image.Height;

            DrawingCore.Rectangle rect = new DrawingCore.Rectangle();
            if (wScale < hScale)
            {
                rect.Width = (int)(image.Width * wScale);
                rect.Height = (int)(image.Height * wScale);
                rect.Y = (size.Height - rect.Height) / 2;
            }
            else
            {
                rect.Width = (int)(image.Width * hScale);
                rect.Height = (int)(image.Height * hScale);
                rect.X = (size.Width - rect.Width) / 2;
            }

            g.InterpolationMode = DrawingCore2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(image, rect);
        }

        /// <summary>
        /// Returns the control's result code unchanged.
        /// </summary>
        public int InitializePowerPoint()
        {
            return _pptCtrl.Initialize();
        }

        public void UninitializePowerPoint(bool closePresentation = true)
        {
            _pptCtrl.Uninitialize(closePresentation);
        }

        /// <summary>
        /// The callback receives the presentation's version and its read-only and final flags, and
        /// its return value goes back to the control.
        /// </summary>
        public delegate int PresentationOpenCallbackDelegate(decimal version, bool readOnly, bool final);
        public int StartSlideShow(string filePath, SlideShowStartMode startMode, PresentationOpenCallbackDelegate callback = null)
        {
            // The view model's own delegate type is wrapped in the control's delegate type with
            // the same signature, since the two delegate types can't be converted directly; a null
            // callback stays null.
            PowerPointControl.PresentationOpenCallbackDelegate tmpCallback = null;
            if (callback != null)
            {
                 tmpCallback = new PowerPointControl.PresentationOpenCallbackDelegate((version, readOnly, final) =>
                     {
                         return callback(version, readOnly, final);
                     });
            }

            int res = _pptCtrl.StartSlideShow(filePath, startMode, tmpCallback);
            // Zero means success. Pages are then added for the visible slides and the whiteboard
            // is moved to PowerPoint's current slide.
            if (res == 0)
            {
                this.UpdatePageCount(true);
            }

            return res;
        }

        /// <summary>
        /// Only result 0 counts as success.
        /// </summary>
        public bool SuspenSlideShow()
        {
            int res = _pptCtrl.SuspendSlideShow();
            if (res != 0)
            {
                return false;
            }

            return true;
        }

        public bool ResumeSlideShow()
        {
            bool edited, different;
            return this.ResumeSlideShow(out edited, out different);
        }

        /// <summary>
        /// edited is set when the visible slide count no longer matches the page count, which also
        /// tops up the pages. different is set only for result 10, and both stay false on success
        /// with an unchanged count.
        /// </summary>
        public bool ResumeSlideShow(out bool edited, out bool different)
        {
            different = false;
            edited = false;

            int res = _pptCtrl.ResumeSlideShow();
            if (res != 0)
            {
                if (res == 10)
                {
                    different = true;
                }

                return false;
            }

            var cnt = _pptCtrl.GetVisibleSlideCount(); // スライドの枚数
            if (cnt != this.Pages.Count)
            {
                edited = true;
                // UpdatePageCount only adds pages, so if slides were removed the extra pages
                // remain.
                UpdatePageCount(false);
            }

            this.RaisePropertyChanged(() => this.IsFirstPage);
            this.RaisePropertyChanged(() => this.IsLastPage);
            return true;
        }

        /// <summary>
        /// On the last page it wraps to PowerPoint's first view; otherwise it tops up the pages and
        /// advances PowerPoint. It calls base.OnPageTransition directly, so this class's override
        /// does not move PowerPoint a second time. Returns CurrentPageIndex after the move.
        /// </summary>
        public int Next()
        {
            int nextIndex;

            if (this.IsLastPage)
            {
                nextIndex = _pptCtrl.ToRelativeSlideIndex(_pptCtrl.FirstView());
            }
            else
            {
                UpdatePageCount(false);

                nextIndex = _pptCtrl.ToRelativeSlideIndex(_pptCtrl.NextView()); // 0ベース
            }
            
            base.OnPageTransition(nextIndex, false);
            this.RaisePropertyChanged(() => this.IsFirstPage);
            this.RaisePropertyChanged(() => this.IsLastPage);
            return this.CurrentPageIndex;
        }

        /// <summary>
        /// Mirror of Next: on the first page it wraps to PowerPoint's last view, otherwise it steps
        /// to the previous view.
        /// </summary>
        public int Back()
        {
            int nextIndex;
            if (this.IsFirstPage)
            {
                nextIndex = _pptCtrl.ToRelativeSlideIndex(_pptCtrl.LastView());
            }
            else
            {
                UpdatePageCount(false);

                nextIndex = _pptCtrl.ToRelativeSlideIndex(_pptCtrl.PrevView()); // 0ベース
            }
            
            base.OnPageTransition(nextIndex, false);
            this.RaisePropertyChanged(() => this.IsFirstPage);
            this.RaisePropertyChanged(() => this.IsLastPage);
            return this.CurrentPageIndex;
        }

        /// <summary>
        /// Appends transparent pages until the page count reaches the visible slide count and never
        /// removes any. Three pages and five visible slides add two; six pages and five slides add
        /// none.
        /// </summary>
        public void UpdatePageCount(bool initPagePos)
        {
            var cnt = _pptCtrl.GetVisibleSlideCount(); // スライドの枚数
            var n = this.Pages.Count;
            for (int i = 0; i < cnt - n; ++i)
            {
                var page = DrawingObjectFactory.CreateDrawingPage();
                this.Pages.Add(new DrawingPageViewModel(this, page) { BackgroundType = BackgroundType.Transparent });
            }

            if (initPagePos)
            {
                // 開始時にPowerPointとホワイトボードの位置を合わせる処理を行う
                int index = _pptCtrl.GetCurrentSlideIndex();
                // A current index at or past the slide count falls back to the first view.
                if (_pptCtrl.GetSlideCount() <= index)
                {
                    index = _pptCtrl.ToRelativeSlideIndex(_pptCtrl.FirstView());
                }
                else
                {
                    index = _pptCtrl.ToRelativeSlideIndex(index);
                }
                
                base.OnPageTransition(index, false);
                this.RaisePropertyChanged(() => this.IsFirstPage);
                this.RaisePropertyChanged(() => this.IsLastPage);
            }
        }

        /// <summary>
        /// Returns a WPF BitmapSource, or null when the control returns a nonzero result;
        /// GetSlideImage2 does the same with a GDI+ Bitmap, which OnDrawPageBackground uses.
        /// </summary>
        public WindowsMediaImaging.BitmapSource GetSlideImage(int nIndex)
        {
            WindowsMediaImaging.BitmapSource image;
            if (this.PowerPointControl.GetSlideImage(nIndex, out image) != 0)
            {
                return null;
            }

            return image;
        }

        public DrawingCore.Bitmap GetSlideImage2(int nIndex)
        {
            DrawingCore.Bitmap image;
            if (this.PowerPointControl.GetSlideImage(nIndex, out image) != 0)
            {
                return null;
            }

            return image;
        }
    }
}
