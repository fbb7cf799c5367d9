/*
 * Serves as the view model for an image drawing object, holding one decoded GDI+ bitmap guarded by
 * a lock. It loads the bitmap from a file or from a given Bitmap, optionally resizes it to fit a
 * target size, and records a copy in the image cache, copying the file and cache names into the
 * model. It also builds selection handles and a graphics path that maps the object's original
 * rectangle to its current position, size and rotation. Static helpers fit a size into a canvas
 * and estimate memory at 4 bytes per pixel, summing through groups. Loading, unloading, centering,
 * the Image getter and LockImage/UnlockImage all share one lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.View.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace WhiteBoard.View.DrawingObject
{
    /// <summary>
    /// 画像描画オブジェクト用ViewModel。
    /// </summary>
    internal class ImageDrawingObjectViewModel : DrawingObjectViewModel
    {
        /// <summary>
        /// This lock is shared by the Image getter, every load method, UnloadImage, CenteringImage
        /// and LockImage/UnlockImage. Monitor locks are reentrant, so a thread holding LockImage
        /// can still call those methods.
        /// </summary>
        private object _imageLock = new object();

        /// <summary>
        /// This is the key under which OriginalBounds2 is kept in the model's property bag.
        /// </summary>
        private const string PROPID_ORIGINALBOUNDS2 = "ImageDrawingObjectProperty.OriginalBounds2";

        /// <summary>
        /// Holds the pixel size of the bitmap after any resize. UnloadImage sets it to NaN.
        /// ImageDataSize is computed from it.
        /// </summary>
        private Size _imageSize;       // 読み込んだイメージの最終サイズ


        #region Constructor

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public ImageDrawingObjectViewModel()
            : this(DrawingObjectFactory.CreateImageDrawingObject())
        {
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// 
        /// <param name="drawObj"> このViewModelのModelとして使用するDrawingObject。 </param>
        public ImageDrawingObjectViewModel(IImageDrawingObject drawObj) : base(drawObj)
        {
            // DrawScale starts at 1.0 and is only set from outside afterwards.
            DrawScale = 1.0;
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnDisposeManagedResource()
        {
            // Releases the GDI+ bitmap before the base cleanup runs.
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }

            base.OnDisposeManagedResource();
        }

        /// <inheritdoc/>
        protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
        {
            // Context menu handle: a 40x40 box whose left edge sits 20 px right of the top-right
            // corner (-10 + 30). Example: a top-right corner at (100,50) gives the box
            // (120,50,40,40).
            var bounds = Bounds;        // 処理が重いプロパティなので一応ローカル変数にキャッシュしておく

            var handleList = new List<SelectionHandleInfo>();
            // コンテキストメニュー表示用
            handleList.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu)
            {
                Bounds = new Rect(bounds.TopRight.X - 10 + 30, bounds.TopRight.Y, 40, 40),
            });

            // リサイズハンドル
            if (this.IsResizeEnabled())
            {
                // Each resize handle is a 20x20 box centered on a corner or an edge midpoint,
                // hence the -10 offsets.
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft)
                {
                    Bounds = new Rect(bounds.TopLeft.X - 10, bounds.TopLeft.Y - 10, 20, 20),
                });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight)
                {
                    Bounds = new Rect(bounds.TopRight.X - 10, bounds.TopRight.Y - 10, 20, 20),
                });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft)
                {
                    Bounds = new Rect(bounds.BottomLeft.X - 10, bounds.BottomLeft.Y - 10, 20, 20),
                });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight)
                {
                    Bounds = new Rect(bounds.BottomRight.X - 10, bounds.BottomRight.Y - 10, 20, 20),
                });

                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft)
                {
                    Bounds = new Rect(bounds.Left - 10, bounds.Top + (bounds.Height / 2.0) - 10, 20, 20),
                });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight)
                {
                    Bounds = new Rect(bounds.Right - 10, bounds.Top + (bounds.Height / 2.0) - 10, 20, 20),
                });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter)
                {
                    Bounds = new Rect(bounds.Left + (bounds.Width / 2.0) - 10, bounds.Top - 10, 20, 20),
                });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter)
                {
                    Bounds = new Rect(bounds.Left + (bounds.Width / 2.0) - 10, bounds.Bottom - 10, 20, 20),
                });
            }

            // 回転ハンドル
            if (this.IsRotateEnabled())
            {
                // The rotate handle is 30x30, centered horizontally, with its top 60 px above the
                // object. Example: left 0, width 200, top 100 gives (85,40,30,30).
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.Rotate)
                {
                    Bounds = new Rect(bounds.Left + (bounds.Width / 2.0) - (int)(30.0 / 2.0), bounds.Top - 30 * 2, 30, 30),
                });
            }

            // The handles go out through the parameter, and the same cached bounds are returned.
            handles = handleList.ToArray();

            return bounds;
        }

        /// <inheritdoc/>
        protected internal override void OnGetGraphicsPath(System.Drawing.Drawing2D.GraphicsPath graphPath, Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds, float outlineMargin, float outlineMargin2)
        {
            // Without explicit bounds, the path is mapped onto the current Bounds.
            if (!bounds.HasValue)
            {
                bounds = this.Bounds;
            }

            // The path starts as the stored OriginalBounds rectangle, and the matrix below moves
            // it to the target place.
            graphPath.AddRectangle(OriginalBounds.ToRectangle());

            using (var matScale = new System.Drawing.Drawing2D.Matrix())
            {
                // Explicit trans and scale win. Otherwise the translation is the offset of bounds
                // from OriginalBounds, and the scale is their size ratio. Example: OriginalBounds
                // (10,10,100,50) and bounds (30,20,200,100) give trans (20,10) and scale (2,2).
                var transX = (float)(trans.HasValue ? trans.Value.X : bounds.Value.X - OriginalBounds.X);
                var transY = (float)(trans.HasValue ? trans.Value.Y : bounds.Value.Y - OriginalBounds.Y);
                var scaleX = (float)(scale.HasValue ? scale.Value.Width : bounds.Value.Width / OriginalBounds.Width);
                var scaleY = (float)(scale.HasValue ? scale.Value.Height : bounds.Value.Height / OriginalBounds.Height);

                // Matrix calls prepend by default, so the last call acts on points first. The
                // order is: scale about (bounds - trans), rotate about (anchor - trans), move by
                // trans, apply magnification, then subtract offset. In the example above, (110,60)
                // scales about (10,10) to (210,110) and then moves to (230,120), the bounds'
                // bottom-right corner.
                if (offset.HasValue)
                {
                    matScale.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);
                }

                matScale.Scale((float)magnification, (float)magnification);     // 拡大率回分、拡縮

                matScale.Translate(transX, transY);     // 移動

                // The pivot is RotationCenter when set, otherwise the bounds' center.
                Point anchor = RotationCenter.HasValue ? RotationCenter.GetValueOrDefault() : bounds.Value.Center();
                matScale.Translate((float)(anchor.X - transX), (float)(anchor.Y - transY));   // 回転の中心点に移動
                // For the angle, the angle argument wins, then RotationAngle2 when set, then
                // RotationAngle.
                matScale.Rotate((float)(angle.HasValue ? angle.Value : (RotationAngle2.HasValue ? RotationAngle2.GetValueOrDefault() : RotationAngle)));      // 画像の回転
                matScale.Translate(-(float)(anchor.X - transX), -(float)(anchor.Y - transY));

                matScale.Translate((float)(bounds.Value.X - transX), (float)(bounds.Value.Y - transY));
                matScale.Scale(scaleX, scaleY);
                matScale.Translate(-(float)(bounds.Value.X - transX), -(float)(bounds.Value.Y - transY));


                graphPath.Transform(matScale);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The model is written only when the value changes. A change also raises a notification
        /// for Image.
        /// </summary>
        [ViewModelProperty("ImageFileName")]
        public string ImageFileName
        {
            get { return ImageDrawingObject.ImageFileName; }
            set
            {
                if (ImageDrawingObject.ImageFileName != value)
                {
                    ImageDrawingObject.ImageFileName = value;
                    RaisePropertyChanged(() => this.ImageFileName);
                    RaisePropertyChanged(() => this.Image);
                }
            }
        }

        /// <summary>
        /// Only this property's notification is raised. Image is not notified here.
        /// </summary>
        [ViewModelProperty("ImageCacheFileName")]
        public string ImageCacheFileName
        {
            get { return ImageDrawingObject.ImageCacheFileName; }
            set
            {
                if (ImageDrawingObject.ImageCacheFileName != value)
                {
                    ImageDrawingObject.ImageCacheFileName = value;
                    RaisePropertyChanged(() => this.ImageCacheFileName);
                }
            }
        }

        /// <summary>
        /// This backing bitmap is replaced and disposed by the load and unload methods.
        /// </summary>
        private System.Drawing.Bitmap _image = null;
        [ViewModelProperty("Image")]
        public System.Drawing.Bitmap Image
        {
            // The lock covers only the read. To keep the returned bitmap from being disposed by a
            // concurrent load or unload, wrap its use in LockImage/UnlockImage.
            get
            {
                lock (_imageLock)
                {
                    return _image;
                }
            }
        }

        public IImageDrawingObject ImageDrawingObject
        {
            get { return (IImageDrawingObject)this.DrawingObject; }
        }

        /// <summary>
        /// This is the pixel size before any resize. UnloadImage sets it to NaN.
        /// </summary>
        public Size OriginalImageSize { get; private set; }

        /// <summary>
        /// 取り込むときの画像の大きさ (キャンバスに収まる大きさ)
        /// </summary>
        public Size PreviewImageSize { get; private set; }

        public double DrawScale { get; set; }

        /// <summary>
        /// Example: a final size of 1920x1080 gives 8,294,400 bytes.
        /// </summary>
        public long ImageDataSize
        {
            get { return CalculateImageDataSize((int)_imageSize.Width, (int)_imageSize.Height); }
        }

        /// <summary>
        /// The value lives in the model's Properties bag, so it is stored with the model. The
        /// getter returns null when the key is absent.
        /// </summary>
        internal Rect? OriginalBounds2
        {
            get
            {
                Rect originalBounds2;

                if (!this.DrawingObject.Properties.TryGetValue(PROPID_ORIGINALBOUNDS2, out originalBounds2))
                {
                    return null;
                }
                return originalBounds2;
            }
            set
            {
                // The property object is built only to supply the ID and value. Null removes the
                // entry, an existing entry is updated in place, and otherwise a new one is added.
                var originalBoundsProp2 = new DrawingObjectProperty(PROPID_ORIGINALBOUNDS2, value);

                if (!value.HasValue)
                {
                    this.DrawingObject.Properties.Remove(originalBoundsProp2.ID);
                }
                else
                {
                    if (this.DrawingObject.Properties.Contains(originalBoundsProp2.ID))
                    {
                        this.DrawingObject.Properties[originalBoundsProp2.ID].Value = originalBoundsProp2.Value;
                    }
                    else
                    {
                        this.DrawingObject.Properties.Add(originalBoundsProp2);
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Must be paired with UnlockImage on the same thread, because Monitor.Exit requires the
        /// owning thread.
        /// </summary>
        public void LockImage()
        {
            Monitor.Enter(_imageLock);
        }


        public void UnlockImage()
        {
            Monitor.Exit(_imageLock);
        }


        /// <summary>
        /// 指定した画像ファイル名の画像を読み込みます。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        public void LoadImage(string fileName)
        {
            // No target size is given, so the file is loaded unresized.
            LoadImage(fileName, null, false);
        }

        /// <summary>
        /// 取り込む画像のプレビューから、キャンバスに収まる大きさの画像描画オブジェクトを作成します。
        /// </summary>
        /// <param name="parent">取り込みを行うViewModel</param>
        /// <param name="canvasBounds">キャンバスの位置と大きさ</param>
        /// <param name="preview">取り込む画像</param>
        public static ImageDrawingObjectViewModel CreateImagePreview(IViewModel parent, Rect canvasBounds, System.Windows.Media.ImageSource preview)
        {
            // A BitmapSource is measured in pixels. Any other ImageSource uses its WPF Width and
            // Height.
            var bitmap = preview as System.Windows.Media.Imaging.BitmapSource;
            var imageSize = (bitmap != null) ? new Size(bitmap.PixelWidth, bitmap.PixelHeight) : new Size(preview.Width, preview.Height);

            var vm = new ImageDrawingObjectViewModel();
            // Only the sizes and bounds are set here, and no bitmap is loaded. The
            // LoadImage(FileInfo) overload later resizes to PreviewImageSize. Example: 1600x1200
            // on an 800x800 canvas gives 800x600 at the canvas location.
            vm.PreviewImageSize = CalculateResizedSize(imageSize, canvasBounds.Size);
            vm.Bounds = new Rect(canvasBounds.Location, vm.PreviewImageSize);
            return vm;
        }

        /// <summary>
        /// 画像ファイルをプレビューの大きさで読み込みます。
        /// </summary>
        /// <param name="file">画像ファイル</param>
        public void LoadImage(FileInfo file)
        {
            // With adjust false, the bitmap is resized to exactly PreviewImageSize unless it
            // already matches.
            LoadImage(file.FullName, this.PreviewImageSize, false);
        }

        /// <summary>
        /// 指定した画像ファイル名の画像を読み込みます。必要ならリサイズします。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="size">サイズ</param>
        public void LoadImage(string fileName, Size? size)
        {
            LoadImage(fileName, size, false);
        }

        /// <summary>
        /// 指定したBitmapのイメージを読み込みます。必要ならリサイズします。
        /// </summary>
        /// <param name="bitmapImage">bitmapImage</param>
        /// <param name="size">サイズ</param>
        /// <param name="adjust">キャンバスサイズに収まると確信しているなら、trueにすると拡大・縮小可能になる</param>
        public void LoadImage(Bitmap bitmapImage, Size? size, bool adjust)
        {
            // Without size, the bitmap is adopted as-is, and no cache file or name change follows.
            // With size and adjust false, the bitmap is forced to exactly that size. With adjust
            // true, it is shrunk keeping its aspect ratio, or kept as-is if it already fits.
            // Example: 400x300 with adjust into 200x200 gives a scale of 0.5 and 200x150.
            lock (_imageLock)
            {
                try
                {
                    Bitmap image = bitmapImage;
                    Size originalImageSize = new Size(image.Width, image.Height);
                    string fullcachePath = null;
                    if (size != null)
                    {
                        int width = (int)size.Value.Width, height = (int)size.Value.Height;

                        // キャンバスサイズに収まるようにあらかじめリサイズする。
                        // 「拡大することもある」が true の場合は縦横比を保ったまま画像を拡大・縮小する。
                        if (adjust)
                        {
                            if ((image.Width > width) || (image.Height > height))
                            {
                                double scale = Math.Min((double)width / (double)image.Width, (double)height / (double)image.Height);
                                width = (int)(image.Width * scale);
                                height = (int)(image.Height * scale);
                            }
                            else
                            {
                                width = image.Width;
                                height = image.Height;
                            }
                        }

                        if (width != image.Width || height != image.Height)
                        {
                            // The clamp keeps a very thin image from truncating to zero. Example:
                            // 1000x1 into 100x100 gives 100x0, which becomes 100x1.
                            width = Math.Max(width, 1);
                            height = Math.Max(height, 1);

                            // When no resize happens, the caller's bitmap itself becomes _image.
                            // It is then disposed by the next load, unload or dispose of this
                            // object.
                            Bitmap resizedimg = ImageUtil.ResizeBitmap(image, width, height);
                            image = resizedimg;
                        }

                        // 指定したイメージファイル名で、キャッシュディレクトリにコピーする
                        DateTime currTime = DateTime.Now;
                        // The cache name comes from the current time to the second in the form
                        // yyyyMMddHHmmss.png, so two loads within one second produce the same
                        // name.
                        string fileName = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}.png", currTime.Year, currTime.Month, currTime.Day, currTime.Hour, currTime.Minute, currTime.Second);
                        fullcachePath = "";
                        // CreateCacheFile reports the cache file's full path back through the ref
                        // argument.
                        ImageCacheManager.Instance.CreateCacheFile(image, fileName, ref fullcachePath);
                    }

                    if (_image != null)
                    {
                        _image.Dispose();
                    }

                    _image = image;
                    _imageSize = new Size(image.Width, image.Height);
                    this.OriginalImageSize = originalImageSize;

                    // The names change only when a cache file was written, which happens only when
                    // a size was given. Both names are then set to the cache path.
                    if (fullcachePath != null)
                    {
                        this.ImageFileName = fullcachePath;
                        this.ImageCacheFileName = fullcachePath;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The path is fileName if it is non-empty. Otherwise, when ImageFileName is set, the
        /// existing cache file is preferred over ImageFileName. If neither name is set, the path
        /// stays empty and the method returns.
        /// </summary>
        public void LoadImage(string fileName, Size? size, bool adjust)
        {
            lock (_imageLock)
            {
                try
                {
                    string filePath = fileName;

                    // File.Existsで判定した際にファイルにアクセスができないためかExistsでnullで返却されるケースがあること対応
                    if(!string.IsNullOrEmpty(fileName))
                    {
                        filePath = fileName;
                    }
                    else if(!string.IsNullOrEmpty(this.ImageFileName))
                    {
                        if(File.Exists(this.ImageCacheFileName))
                        {
                            filePath = this.ImageCacheFileName;
                        }
                        else
                        {
                            filePath = this.ImageFileName;
                        }
                    }

                    // A missing file returns quietly, with no exception and the current image
                    // kept.
                    if(!File.Exists(filePath))
                    {
                        return;
                    }

                    Bitmap bmp = null;

                    // The file is copied into memory so the file handle closes when the using
                    // block ends. The MemoryStream is left open because a GDI+ Bitmap needs its
                    // source stream for its whole lifetime.
                    using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var ms = new MemoryStream();
                        fs.CopyTo(ms);
                        ms.Position = 0;
                        bmp = new Bitmap(ms);

                        var originalImageSize = new Size(bmp.Width, bmp.Height);

                        // 拡張子および形式が対応していない場合はBitmapを生成しない
                        if (!bmp.RawFormat.Equals(ImageFormat.Jpeg) && !bmp.RawFormat.Equals(ImageFormat.Exif) &&
                            !bmp.RawFormat.Equals(ImageFormat.Png) && !bmp.RawFormat.Equals(ImageFormat.Bmp))
                        {
                            // Only JPEG, EXIF, PNG and BMP are accepted. Any other format throws
                            // FileFormatException, and the current image stays loaded.
                            bmp.Dispose();
                            throw new FileFormatException("Not supported image file format.");
                        }

                        // The resize rules match the Bitmap overload. Here the unresized bitmap
                        // belongs to this method, so it is disposed once replaced.
                        if (size != null)
                        {
                            int width = (int)size.Value.Width, height = (int)size.Value.Height;

                            // キャンバスサイズに収まるようにあらかじめリサイズする。
                            // 「拡大することもある」が true の場合は縦横比を保ったまま画像を拡大・縮小する。
                            if (adjust)
                            {
                                if ((bmp.Width > width) || (bmp.Height > height))
                                {
                                    double scale = Math.Min((double)width / (double)bmp.Width, (double)height / (double)bmp.Height);
                                    width = (int)(bmp.Width * scale);
                                    height = (int)(bmp.Height * scale);
                                }
                                else
                                {
                                    width = bmp.Width;
                                    height = bmp.Height;
                                }
                            }

                            if (width != bmp.Width || height != bmp.Height)
                            {
                                width = Math.Max(width, 1);
                                height = Math.Max(height, 1);
                                Bitmap resizedimg = ImageUtil.ResizeBitmap(bmp, width, height);
                                bmp.Dispose();
                                bmp = resizedimg;
                            }
                        }

                        if (this._image != null)
                        {
                            this._image.Dispose();
                        }

                        this._image = bmp;
                        this._imageSize = new Size(bmp.Width, bmp.Height);
                        this.OriginalImageSize = originalImageSize;

                        // A fresh load copies the bitmap into the cache under fileName.
                        // ImageFileName becomes the source path and ImageCacheFileName the cache
                        // path.
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // 指定したイメージファイル名で、キャッシュディレクトリにコピーする
                            string fullcachePath = "";
                            ImageCacheManager.Instance.CreateCacheFile(bmp, fileName, ref fullcachePath);

                            this.ImageFileName = fileName;
                            this.ImageCacheFileName = fullcachePath;
                        }
                        else
                        {
                            // Canvasモデルに復帰する場合
                            // 指定したイメージのキャッシュをもとに、キャッシュディレクトリにコピーする
                            if (this.ImageCacheFileName == null)
                            {
                                // This is the restore path, where fileName is null or empty. A
                                // cache copy is made only when no cache name has been recorded
                                // yet.
                                string fullcachePath = "";
                                ImageCacheManager.Instance.CreateCacheFile(bmp, fileName, ref fullcachePath);
                                this.ImageCacheFileName = fullcachePath;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 画像を破棄します。
        /// </summary>
        public void UnloadImage()
        {
            // Sizes are set to NaN to mark that no image is loaded. Image is notified even when
            // nothing was loaded.
            lock (_imageLock)
            {
                if (_image != null)
                {
                    _image.Dispose();
                    _image = null;
                    _imageSize.Width = double.NaN;
                    _imageSize.Height = double.NaN;
                    this.OriginalImageSize = new Size(double.NaN, double.NaN);
                    GC.Collect();
                    GC.WaitForFullGCComplete();
                }
                RaisePropertyChanged(() => this.Image);
            }
        }

        /// <summary>
        /// 挿入した画像を中央に表示させます。
        /// </summary>
        /// <param name="size">キャンパスのサイズ</param>
        public void CenteringImage(Size size)
        {
            // Centers using the bitmap's pixel size. The Image getter re-enters the lock already
            // held here. Example: a 1000x800 canvas and a 200x100 image give bounds
            // (400,350,200,100).
            lock (_imageLock)
            {
                Rect bounds = new Rect();
                System.Drawing.Size imageSize = this.Image.Size;
                bounds.Width = imageSize.Width;
                bounds.Height = imageSize.Height;
                bounds.X = (size.Width - bounds.Width) / 2;
                bounds.Y = (size.Height - bounds.Height) / 2;
                this.Bounds = bounds;
            }
        }

        /// <summary>
        /// 指定した領域サイズからアスペクト比を保ったまま収まるような画像サイズを計算する。
        /// 指定したサイズ内に収まるのであれば画像サイズをそのまま返却。
        /// </summary>
        /// <param name="imageWidth">画像サイズ</param>
        /// <param name="imageHeight">画像サイズ</param>
        /// <param name="canvasSize">キャンバスサイズ</param>
        public static Size CalculateResizedSize(double imageWidth, double imageHeight, Size canvasSize)
        {
            return CalculateResizedSize(new Size(imageWidth, imageHeight), canvasSize);
        }

        /// <summary>
        /// 指定した領域サイズからアスペクト比を保ったまま収まるような画像サイズを計算する。
        /// 指定したサイズ内に収まるのであれば画像サイズをそのまま返却。
        /// </summary>
        /// <param name="imageSize">画像サイズ</param>
        /// <param name="canvasSize">キャンバスサイズ</param>
        public static Size CalculateResizedSize(Size imageSize, Size canvasSize)
        {
            // Only shrinks, using the smaller of the two ratios, and truncates to whole units. A
            // size that already fits is returned unchanged. Example: 1600x1200 into 800x800 gives
            // 0.5, so 800x600.
            Size resizedImageSize = imageSize;
            if (imageSize.Width > canvasSize.Width || imageSize.Height > canvasSize.Height)
            {
                double scale = Math.Min(canvasSize.Width / imageSize.Width, canvasSize.Height / imageSize.Height);
                resizedImageSize.Width = (int)(imageSize.Width * scale);
                resizedImageSize.Height = (int)(imageSize.Height * scale);
            }
            return resizedImageSize;
        }

        /// <summary>
        /// 指定した画像データサイズを計算する。
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">画像</param>
        /// <returns>指定したサイズの画像データ量</returns>
        public static long CalculateImageDataSize(int width, int height)
        {
            // Assumes 32 bits, or 4 bytes, per pixel. Casting to long before multiplying keeps
            // large sizes from overflowing int. Example: 1920x1080 gives 8,294,400.
            return (long)width * height * 32 / 8;
        }

        /// <summary>
        /// 指定したビットマップの画像データサイズを計算する。
        /// </summary>
        /// <param name="bmp">イメージ</param>
        /// <returns>指定したサイズの画像データ量</returns>
        public static long CalculateImageDataSize(Bitmap bmp)
        {
            return CalculateImageDataSize(bmp.Width, bmp.Height);
        }

        /// <summary>
        /// 画像き描画オブジェクトの画像データサイズを算出する。
        /// </summary>
        /// <param name="drawObj"><DrawingObjectViewModel/></param>
        /// <returns>指定したサイズの画像データ量。おおもとが画像、グループ内の画像でなかった場合はnull</returns>
        public static long? CalculateImageDataSize(DrawingObjectViewModel drawObj)
        {
            // The estimate uses the displayed Bounds truncated to int, not the bitmap's pixel
            // size.
            if (drawObj.Type == DrawingObjectType.Image)
            {
                var bounds = drawObj.Bounds;
                return CalculateImageDataSize((int)bounds.Width, (int)drawObj.Bounds.Height);
            }
            else if (drawObj.Type == DrawingObjectType.Group)
            {
                // A group whose members hold no images sums to 0 and returns null.
                var imageSize = CalculateImageDataSize(((DrawingObjectGroupViewModel)drawObj).DrawingObjects);
                if (imageSize > 0)
                {
                    return imageSize;
                }
            }

            return null;
        }

        /// <summary>
        /// 指定したイメージデータリストサイズを計算する。
        /// </summary>
        /// <param name="drawObjs">DrawingObjectViewModel リスト</param>
        /// <returns>指定したサイズの画像データ量</returns>
        public static long CalculateImageDataSize(IEnumerable<DrawingObjectViewModel> drawObjs)
        {
            // Nested groups are summed recursively, other object types add nothing, and an empty
            // list gives 0.
            long imageSize = 0;

            foreach (var drawObj in drawObjs)
            {
                if (drawObj.Type == DrawingObjectType.Image)
                {
                    imageSize += CalculateImageDataSize((int)drawObj.Bounds.Width, (int)drawObj.Bounds.Height);
                }
                else if (drawObj.Type == DrawingObjectType.Group)
                {
                    imageSize += CalculateImageDataSize(((DrawingObjectGroupViewModel)drawObj).DrawingObjects);
                }
            }

            return imageSize;
        }

        #endregion
    }
}
