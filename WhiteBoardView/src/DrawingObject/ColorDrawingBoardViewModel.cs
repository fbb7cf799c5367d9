/*
 * Serves as the view model for a color drawing board. It keeps the board's page list, caps its
 * length at the configured maximum and paints each page's background into a System.Drawing
 * surface. A page transition may first append a page, which is also handed to the thumbnail list
 * view model. If auto-save is set to page change and any page is dirty, it writes the whole board
 * to the auto-save project file. Only after that does the base transition run. The background
 * painter tests the page's background kind in a fixed order, and the first match decides how the
 * surface is cleared and filled.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Project;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework;
using WpfApplicationFramework.Service.Application;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.DrawingObject
{
    /// <summary>
    /// カラー描画ボード用ViewModel
    /// </summary>
    internal class ColorDrawingBoardViewModel : DrawingBoardViewModel
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public ColorDrawingBoardViewModel()
            : this(null, DrawingObjectFactory.CreateDrawingBoard<IColorDrawingBoard>(DrawingBoardType.Color))
        {
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// 
        /// <param name="parent"> 親ViewModel。 </param>
        /// <param name="drawBoard"> このViewModelのModelとして使用するDrawingBoard。 </param>
        public ColorDrawingBoardViewModel(IViewModel parent, IColorDrawingBoard drawBoard)
            : base(parent, drawBoard)
        {
        }

        /// <inheritdoc/>
        protected override int OnGetMaxPageCount()
        {
            // The same setting bounds page creation in OnPageTransition.
            return SettingModel.AppProperties.General.MaxPageCount;
        }

        /// <summary>
        /// A negative pageIndex does nothing at all, and the base transition is not called. An
        /// index past the last page either appends one page or returns. Example: with 3 pages, a
        /// max of 5 and addPage true, index 3 appends a page and continues. Index 5 returns because
        /// 5 &gt;= 5. With addPage false, index 3 returns.
        /// </summary>
        protected override void OnPageTransition(int pageIndex, bool addPage)
        {
            if (pageIndex >= 0)
            {
                if (pageIndex > this.Pages.Count - 1)
                {
                    if (addPage)
                    {
                        if (pageIndex >= SettingModel.AppProperties.General.MaxPageCount)
                        {
                            return;
                        }

                        // AddNewPage appends at the end, so only one page is added, wherever
                        // pageIndex lies past the end.
                        DrawingPageViewModel page = this.AddNewPage();

                        // The thumbnail list is found by its key string and must get the same page
                        // so the thumbnails stay in step with Pages.
                        PageThumbnailListViewModel pageThumbnailListModel = this.AppService.GetViewModel<PageThumbnailListViewModel>("WhiteBoard.View.PageThumbnailListViewModel");
                        pageThumbnailListModel.AddPage(page);
                    }
                    else
                    {
                        return;
                    }
                }

                // Auto-save runs here only when the user setting picks the page-change timing.
                if (SettingModel.UserProperties.General.ProjectAutoSaveTiming == ProjectAutoSaveTiming.PageChange)
                {
                    bool needSave = false;
                    // One pass records whether any page was dirty and also clears every flag, so
                    // the flags are already reset before the save is tried.
                    foreach (DrawingPageViewModel pageModel in this.Pages)
                    {
                        if (pageModel.IsDirtyForProjectAutoSave)
                        {
                            needSave = true;
                        }
                        pageModel.IsDirtyForProjectAutoSave = false;
                    }

                    if (needSave)
                    {
                        try
                        {
                            // The saved project holds only this board, plus the primary screen
                            // size and the current style.
                            WhiteBoardProject2 project = new WhiteBoardProject2();
                            project.DisplayResolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
                            // Any value of IsCudEnabled other than false selects the CUD style.
                            project.Style = (SettingModel.UserProperties.Current.IsCudEnabled != false) ? ProjectStyle.CUD : ProjectStyle.Standard;
                            project.DrawingBoards.Add(this.DrawingBoard);
                            // Each auto-save writes to the same fixed path, replacing the previous
                            // auto-save.
                            project.Save(ApplicationModel.AutoSaveProjectFilePath);
                        }
                        catch (Exception)
                        {
                            // On any save failure every page is marked dirty again, so the next
                            // page change retries the save.
                            foreach (DrawingPageViewModel pageModel in this.Pages)
                            {
                                pageModel.IsDirtyForProjectAutoSave = true;
                            }
                        }
                    }
                }

                // The base transition runs after the optional add and save, both for new pages and
                // for existing ones.
                base.OnPageTransition(pageIndex, addPage);
            }
        }

        /// <inheritdoc/>
        protected override void OnDrawPageBackground(DrawingContext dc, Size size)
        {
            // 処理なし
        }

        /// <summary>
        /// The checks run in order, and the first matching case wins. The template cases stretch
        /// the template over the whole area. The custom picture is drawn at the origin unscaled and
        /// clipped. A transparent page draws the captured image. Everything else gets a solid
        /// color.
        /// </summary>
        protected override void OnDrawPageBackground(System.Drawing.Graphics g, DrawingPageViewModel page, System.Drawing.Size size, BitmapSource backImage, Point? backImageLocation, bool backImageStretch)
        {
            if (page.BackgroundType == BackgroundType.Template)
            {
                // The template bitmap is disposed when the using block ends. The page color is
                // laid under the template before it is stretched to size.
                using (var backImageTemp = (page.GetBitmapTemplateBitmap(page.BackgroundTemplateNumber)))
                {
                    g.Clear(page.BackgroundColor.ToDrawingColor());
                    g.DrawImage(backImageTemp, new System.Drawing.Rectangle(0, 0, size.Width, size.Height));
                }
            }
            else if (page.BackgroundType == BackgroundType.None && page.BackgroundTemplateNumber > 0)
            {
                // A page with no background type but a positive template number still gets its
                // template, but over white instead of the page color.
                using (var backImageTemp = (page.GetBitmapTemplateBitmap(page.BackgroundTemplateNumber)))
                {
                    g.Clear(System.Drawing.Color.White);
                    g.DrawImage(backImageTemp, new System.Drawing.Rectangle(0, 0, size.Width, size.Height));
                }
            }
            else if (page.BackgroundType == BackgroundType.CustomPicture)
            {
                // The custom picture keeps its pixel size and is cut off at the page rectangle.
                using (var backImageTemp = (page.GetBitmapSelectBitmap(page.BackgroundFileName)))
                {
                    g.Clear(page.BackgroundColor.ToDrawingColor());
                    g.DrawImageUnscaledAndClipped(backImageTemp, new System.Drawing.Rectangle(0, 0, size.Width, size.Height));
                }
            }
            else if (page.IsBackgroundTransparent && backImage != null)
            {
                // White goes down first, so it remains if the image conversion below fails.
                g.Clear(System.Drawing.Color.White);
                using (var ms = new MemoryStream())
                {
                    // The WPF BitmapSource is re-encoded as BMP into memory so GDI+ can build a
                    // Bitmap from it. If encoding or decoding throws, the exception is swallowed
                    // and the page stays white.
                    try
                    {
                        BitmapEncoder encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(backImage));
                        encoder.Save(ms);

                        using (var backImageTemp = new System.Drawing.Bitmap(ms))
                        {
                            // Stretch fills the whole area. Otherwise the image keeps its pixel
                            // size at backImageLocation, or at the origin when no location is
                            // given.
                            if (backImageStretch)
                            {
                                g.DrawImage(backImageTemp, 0, 0, size.Width, size.Height);
                            }
                            else
                            {
                                // The coordinates are truncated to whole pixels by the int casts.
                                var point = backImageLocation ?? new Point(0, 0);
                                g.DrawImageUnscaled(backImageTemp, (int)point.X, (int)point.Y, size.Width, size.Height);
                            }
                        }
                    }
                    catch
                    {
                        // クリップボード画像がJPEG やPNG ではなくTiff などで来る場合の対策
                    }
                }
            }
            else
            {
                // This also covers a transparent page whose backImage is null.
                g.Clear(page.BackgroundColor.ToDrawingColor());
            }
        }

        #region Properties
        /// <summary>
        /// Gives a typed view of the base DrawingBoard, which the constructors supply as an
        /// IColorDrawingBoard.
        /// </summary>
        public IColorDrawingBoard ColorDrawingBoard
        {
            get { return (IColorDrawingBoard)this.DrawingBoard; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 末尾に新規ページを挿入する。
        /// </summary>
        /// <returns> ViewModel の末尾に挿入した新規ページ </returns>
        public DrawingPageViewModel AddNewPage()
        {
            // -1 falls outside the valid range, so InsertNewPage appends.
            return this.InsertNewPage(-1);
        }

        /// <summary>
        /// 指定したインデックスの場所に新規ページを挿入する。
        /// </summary>
        /// <returns> ViewModel の指定したインデックスの場所に挿入した新規ページ </returns>
        public DrawingPageViewModel InsertNewPage(int index)
        {
            // A new model page is made by the factory and wrapped with this board as parent. An
            // index equal to Pages.Count is valid for Insert and has the same effect as appending.
            var newPage = new DrawingPageViewModel(this, DrawingObjectFactory.CreateDrawingPage());

            // インデックスの指定が不正な場合は末尾に挿入する。
            if (index < 0 || index > this.Pages.Count)
            {
                this.Pages.Add(newPage);
            }
            else
            {
                this.Pages.Insert(index, newPage);
            }

            return newPage;
        }

        /// <summary>
        /// 指定したページを指定したインデックスに移動する。
        /// </summary>
        /// <param name="page"> 移動するページ。ViewModelに無い場合は何もしない。 </param>
        /// <param name="index"> 指定したページを挿入する位置。存在しないインデックスを指定した場合は末尾に挿入する。 </param>
        public void MovePage(DrawingPageViewModel page, int index)
        {
            // IndexOf returns -1 for a page not in Pages, and then nothing moves.
            var oldIndex = this.Pages.IndexOf(page);
            if (oldIndex >= 0)
            {
                this.MovePage(oldIndex, index);
            }
        }

        /// <summary>
        /// 指定したインデックスのページを別のインデックスへ移動する。
        /// </summary>
        /// <param name="oldIndex"> 移動するページのインデックス  </param>
        /// <param name="newIndex"> 指定したページを挿入する位置  </param>
        public void MovePage(int oldIndex, int newIndex)
        {
            if (oldIndex != newIndex)
            {
                // Equal indexes are skipped. Otherwise both indexes go straight to Pages.Move.
                this.Pages.Move(oldIndex, newIndex);
            }
        }
        #endregion
    }
}
