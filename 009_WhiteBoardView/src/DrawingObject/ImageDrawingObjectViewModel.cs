/*
 * Holds the in-memory bitmap for an image drawing object and keeps the model object's file name
 * and cache path in step with it. A private monitor guards every swap or dispose of the bitmap,
 * and LockImage/UnlockImage let outside callers hold the same monitor while they use it. Loading
 * reads a file, or takes a ready bitmap, and can shrink or stretch it to a requested size before
 * it replaces the previous bitmap. Selection handles and the outline path are built from Bounds
 * and OriginalBounds. Static helpers estimate pixel memory at four bytes per pixel for single
 * objects, groups and lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.View.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Matrix = System.Drawing.Drawing2D.Matrix;

namespace WhiteBoard.View.DrawingObject
{
    internal class ImageDrawingObjectViewModel : DrawingObjectViewModel
    {
        /// <summary>
        /// Key for OriginalBounds2 in the drawing object's property collection, so the value is
        /// kept on the model object rather than in this view model.
        /// </summary>
        private const string PROPID_ORIGINALBOUNDS2 = "ImageDrawingObjectProperty.OriginalBounds2";

        /// <summary>
        /// Pixel size of the bitmap now held, which can differ from OriginalImageSize after a
        /// resize; ImageDataSize reads it and UnloadImage sets it to NaN.
        /// </summary>
        private Size _imageSize;
        /// <summary>
        /// Owned by this view model: it is disposed when a loader replaces it, when UnloadImage
        /// runs and when the view model is disposed.
        /// </summary>
        private Bitmap _image;

        public ImageDrawingObjectViewModel()
            : this(DrawingObjectFactory.CreateImageDrawingObject())
        {
        }

        /// <summary>
        /// Monitor shared by the Image getter, the loaders, UnloadImage, CenteringImage and
        /// LockImage/UnlockImage. Monitor is reentrant, so a thread already inside LockImage can
        /// call these members without blocking itself.
        /// </summary>
        private object _imageLock = new object();

        public ImageDrawingObjectViewModel(IImageDrawingObject drawObj)
            : base(drawObj)
        {
            // DrawScale starts at 1.0; within this class nothing else reads or changes it.
            DrawScale = 1.0;
        }

        protected override void OnDisposeManagedResource()
        {
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }
            base.OnDisposeManagedResource();
        }

        /// <summary>
        /// Each resize handle is a 20x20 square centred on a corner or edge midpoint, hence the -10
        /// offsets. The context-menu square sits outside the right edge, and the rotate handle sits
        /// above the top edge. Example: bounds (100,100,200,100) gives the menu handle
        /// (320,100,40,40), the top-left handle (90,90,20,20) and the rotate handle (185,40,30,30).
        /// </summary>
        protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
        {
            Rect bounds = this.Bounds;
            var handleList = new List<SelectionHandleInfo>();
            handleList.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu) { Bounds = new Rect(bounds.TopRight.X - 10 + 30, bounds.TopRight.Y, 40, 40) });
            if (this.IsResizeEnabled())
            {
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft) { Bounds = new Rect(bounds.TopLeft.X - 10, bounds.TopLeft.Y - 10, 20, 20) });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight) { Bounds = new Rect(bounds.TopRight.X - 10, bounds.TopRight.Y - 10, 20, 20) });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft) { Bounds = new Rect(bounds.BottomLeft.X - 10, bounds.BottomLeft.Y - 10, 20, 20) });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight) { Bounds = new Rect(bounds.BottomRight.X - 10, bounds.BottomRight.Y - 10, 20, 20) });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft) { Bounds = new Rect(bounds.Left - 10, bounds.Top + bounds.Height / 2 - 10, 20, 20) });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight) { Bounds = new Rect(bounds.Right - 10, bounds.Top + bounds.Height / 2 - 10, 20, 20) });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter) { Bounds = new Rect(bounds.Left + bounds.Width / 2 - 10, bounds.Top - 10, 20, 20) });
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter) { Bounds = new Rect(bounds.Left + bounds.Width / 2 - 10, bounds.Bottom - 10, 20, 20) });
            }
            if (this.IsRotateEnabled())
            {
                handleList.Add(new SelectionHandleInfo(SelectionHandleType.Rotate) { Bounds = new Rect(bounds.Left + bounds.Width / 2 - 15, bounds.Top - 60, 30, 30) });
            }
            handles = handleList.ToArray();
            return bounds;
        }

        /// <summary>
        /// Starts from the OriginalBounds rectangle and maps it onto the current placement. GDI+
        /// Matrix calls prepend by default, so the points pass through the steps in reverse order
        /// of the calls: scale about the original top-left, rotate, move to the bounds position,
        /// magnify, then subtract offset. Example: OriginalBounds (0,0,100,50) and bounds
        /// (200,100,200,100), with no overrides and angle 0, give tx=200 and sx=2. The corner
        /// (100,50) becomes (200,100) after scaling and (400,200) after the move, which is the
        /// bottom-right of bounds.
        /// </summary>
        protected internal override void OnGetGraphicsPath(GraphicsPath graphPath, Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds, float outlineMargin, float outlineMargin2)
        {
            if (!bounds.HasValue)
            {
                bounds = Bounds;
            }

            graphPath.AddRectangle(OriginalBounds.ToRectangle());

            using (var matrix = new Matrix())
            {
                float tx, ty, sx, sy;
                // When trans or scale is not supplied, they are derived from the difference
                // between bounds and OriginalBounds. In that case bounds.X - tx equals
                // OriginalBounds.X, which is why the scale step in the lines below pivots on the
                // original top-left.
                tx = trans.HasValue ? (float)trans.Value.X : (float)(bounds.Value.X - OriginalBounds.X);
                ty = trans.HasValue ? (float)trans.Value.Y : (float)(bounds.Value.Y - OriginalBounds.Y);
                sx = scale.HasValue ? (float)scale.Value.Width : (float)(bounds.Value.Width / OriginalBounds.Width);
                sy = scale.HasValue ? (float)scale.Value.Height : (float)(bounds.Value.Height / OriginalBounds.Height);

                if (offset.HasValue)
                {
                    matrix.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);
                }

                matrix.Scale((float)magnification, (float)magnification);
                matrix.Translate(tx, ty);
                // Rotation pivots on RotationCenter if it is set, else on the centre of bounds.
                // The angle is the explicit argument, else RotationAngle2 if it is set, else
                // RotationAngle.
                var center = RotationCenter != null ? RotationCenter.GetValueOrDefault() : bounds.Value.Center();
                // The pivot is shifted by -tx because the rotation is applied before the
                // translation by tx. The rotated shape therefore ends up turning about the
                // intended point in final coordinates.
                matrix.Translate((float)(center.X - tx), (float)(center.Y - ty));
                matrix.Rotate((float)(angle == null ? RotationAngle2 != null ? RotationAngle2.GetValueOrDefault() : RotationAngle : angle.GetValueOrDefault()));
                matrix.Translate(-(float)(center.X - tx), -(float)(center.Y - ty));
                matrix.Translate((float)(bounds.Value.X - tx), (float)(bounds.Value.Y - ty));
                matrix.Scale(sx, sy);
                matrix.Translate(-(float)(bounds.Value.X - tx), -(float)(bounds.Value.Y - ty));
                graphPath.Transform(matrix);
            }
        }

        /// <summary>
        /// Setting a new name also raises a change for Image, so bindings read the bitmap again;
        /// the setter itself loads nothing.
        /// </summary>
        [ViewModelProperty("ImageFileName")]
        public string ImageFileName
        {
            get
            {
                return ImageDrawingObject.ImageFileName;
            }
            set
            {
                if (ImageDrawingObject.ImageFileName != value)
                {
                    ImageDrawingObject.ImageFileName = value;
                    RaisePropertyChanged(() => ImageFileName);
                    RaisePropertyChanged(() => Image);
                }
            }
        }

        [ViewModelProperty("ImageCacheFileName")]
        public string ImageCacheFileName
        {
            get
            {
                return ImageDrawingObject.ImageCacheFileName;
            }
            set
            {
                if (ImageDrawingObject.ImageCacheFileName != value)
                {
                    ImageDrawingObject.ImageCacheFileName = value;
                    RaisePropertyChanged(() => ImageCacheFileName);
                }
            }
        }

        /// <summary>
        /// The lock covers only the read of the field. To keep a loader or UnloadImage from
        /// disposing or replacing the returned bitmap while it is in use, bracket the use with
        /// LockImage and UnlockImage.
        /// </summary>
        [ViewModelProperty("Image")]
        public Bitmap Image
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_imageLock, ref lockTaken);
                    return _image;
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_imageLock);
                }
            }
        }

        /// <summary>
        /// The cast holds because both constructors pass an IImageDrawingObject to the base.
        /// </summary>
        public IImageDrawingObject ImageDrawingObject
        {
            get
            {
                return (IImageDrawingObject)DrawingObject;
            }
        }

        /// <summary>
        /// Pixel size of the source before any resize; UnloadImage sets it to NaN.
        /// </summary>
        public Size OriginalImageSize { get; private set; }

        public double DrawScale { get; set; }

        /// <summary>
        /// Example: a held bitmap of 800x600 gives 800*600*4 = 1,920,000 bytes.
        /// </summary>
        public long ImageDataSize
        {
            get { return CalculateImageDataSize((int)_imageSize.Width, (int)_imageSize.Height); }
        }

        /// <summary>
        /// Stored in the model's property bag under PROPID_ORIGINALBOUNDS2. Reading gives null when
        /// no entry exists, and assigning null removes the entry.
        /// </summary>
        internal Rect? OriginalBounds2
        {
            get
            {
                Rect rect;
                if (!DrawingObject.Properties.TryGetValue(PROPID_ORIGINALBOUNDS2, out rect))
                {
                    return null;
                }
                return rect;
            }
            set
            {
                // The property object is built even when value is null, because its ID is the key
                // used for the remove.
                var prop = new DrawingObjectProperty(PROPID_ORIGINALBOUNDS2, value);
                if (value == null)
                {
                    DrawingObject.Properties.Remove(prop.ID);
                }
                else
                {
                    if (DrawingObject.Properties.Contains(prop.ID))
                    {
                        DrawingObject.Properties[prop.ID].Value = prop.Value;
                    }
                    else
                    {
                        DrawingObject.Properties.Add(prop);
                    }
                }
            }
        }

        /// <summary>
        /// Must be paired with UnlockImage on the same thread, since Monitor.Exit throws
        /// SynchronizationLockException on a thread that does not own the lock.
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
        /// Both short overloads pass adjust=false, so a given size is applied exactly, with no
        /// aspect-ratio fitting.
        /// </summary>
        public void LoadImage(string fileName)
        {
            LoadImage(fileName, null, false);
        }

        public void LoadImage(string fileName, Size? size)
        {
            LoadImage(fileName, size, false);
        }

        /// <summary>
        /// With no size, the caller's bitmap itself becomes _image, so the caller must not dispose
        /// it afterwards. With a size, the bitmap may be resized, a cache PNG is written, and
        /// ImageFileName and ImageCacheFileName both point to that cache file.
        /// </summary>
        public void LoadImage(Bitmap bitmapImage, Size? size, bool adjust)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_imageLock, ref lockTaken);

                try
                {
                    Bitmap bmp = bitmapImage;
                    Size originalImageSize = new Size(bmp.Width, bmp.Height);
                    string newFilePath = null;

                    if (size != null)
                    {
                        int cropWidth = (int)size.Value.Width;
                        int cropHeight = (int)size.Value.Height;
                        // With adjust, the image is fitted inside size while keeping its aspect
                        // ratio and is never enlarged. Example: 1600x1200 into 800x800 gives scale
                        // min(0.5, 0.667) = 0.5, so the result is 800x600. Without adjust, size is
                        // used as given, which may stretch the image.
                        if (adjust)
                        {
                            if (bmp.Width > cropWidth || bmp.Height > cropHeight)
                            {
                                double scale = Math.Min(((double)cropWidth) / bmp.Width, ((double)cropHeight) / bmp.Height);
                                cropWidth = (int)(bmp.Width * scale);
                                cropHeight = (int)(bmp.Height * scale);
                            }
                            else
                            {
                                cropWidth = bmp.Width;
                                cropHeight = bmp.Height;
                            }
                        }
                        if (cropWidth != bmp.Width || cropHeight != bmp.Height)
                        {
                            // Truncation can reach zero, so each side is clamped to at least 1.
                            // Example: 1000x2 into 100x100 gives scale 0.1, which yields 100x0 and
                            // becomes 100x1.
                            cropWidth = Math.Max(cropWidth, 1);
                            cropHeight = Math.Max(cropHeight, 1);
                            Bitmap resizedBmp = ImageUtil.ResizeBitmap(bmp, cropWidth, cropHeight);
                            bmp = resizedBmp;
                        }

                        //キャッシュファイルを作成（上記のサイズおよび区間を考慮して作成）
                        DateTime now = DateTime.Now;
                        // The name is the local time down to the second: fourteen digits plus
                        // ".png".
                        string cachedfilename = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}.png",
                            now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                        string cachedFilePath = "";
                        ImageCacheManager.Instance.CreateCacheFile(bmp, cachedfilename, ref cachedFilePath);
                        newFilePath = cachedFilePath;
                    }

                    // The old bitmap is released only after the new one is ready, all under the
                    // lock, so readers that hold the lock never see a disposed bitmap in _image.
                    if (_image != null)
                    {
                        _image.Dispose();
                    }
                    _image = bmp;
                    _imageSize = new Size(bmp.Width, bmp.Height);

                    OriginalImageSize = originalImageSize;

                    // newFilePath is set only when a size was given. A plain bitmap load leaves
                    // both file names unchanged.
                    if (newFilePath != null)
                    {
                        this.ImageFileName = newFilePath;
                        this.ImageCacheFileName = newFilePath;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_imageLock);
            }
        }

        /// <summary>
        /// Path choice: a non-empty fileName wins. Otherwise, if ImageFileName is set, the cache
        /// file is used when it exists, else ImageFileName itself. If neither name gives an
        /// existing file, the method returns and leaves the current image in place.
        /// </summary>
        public void LoadImage(string fileName, Size? size, bool adjust)
        {
            //ImageCacheFileName?.nullの場合はImageFileNameで読み込むが
            //ImageFileNameで読み込むのはsize==nullつまりアンドゥ・リドゥ・設定ファイルから画像モードで読み込む時だけ。
            //画像モードで読み込むときはどのみちImageFileNameがキーファイル相当にする。
            //なのでImageFileNameが更新されているということはそれはImageCacheFileNameの更新も伴う
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_imageLock, ref lockTaken);
                try
                {
                    string filepath = fileName;
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        filepath = fileName;
                    }
                    else if (!String.IsNullOrEmpty(ImageFileName))
                    {
                        if (File.Exists(ImageCacheFileName))
                        {
                            filepath = ImageCacheFileName;
                        }
                        else
                        {
                            filepath = ImageFileName;
                        }
                    }

                    if (!File.Exists(filepath)) return;

                    Bitmap bmp = null;
                    // FileShare.Read lets other readers open the file during decoding.
                    using (FileStream s = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        bmp = new Bitmap(s);

                        Size originalImageSize = new Size(bmp.Width, bmp.Height);
                        // Only JPEG (including Exif), PNG and BMP are accepted. Any other format
                        // is disposed and a FileFormatException is thrown. The finally block still
                        // releases the lock, and _image is left unchanged.
                        if (!(bmp.RawFormat.Equals(ImageFormat.Jpeg) || bmp.RawFormat.Equals(ImageFormat.Exif)
                            || bmp.RawFormat.Equals(ImageFormat.Png) || bmp.RawFormat.Equals(ImageFormat.Bmp)))
                        {
                            bmp.Dispose();
                            throw new FileFormatException("Not supported image file format.");
                        }

                        Bitmap loadedBmp = bmp;
                        // The bitmap is copied because GDI+ needs the source stream kept open for
                        // the life of a bitmap decoded from it. The copy stays valid after the
                        // using block closes the stream.
                        bmp = new Bitmap(loadedBmp);
                        loadedBmp.Dispose();

                        if (size != null)
                        {
                            int cropWidth = (int)size.Value.Width;
                            int cropHeight = (int)size.Value.Height;
                            if (adjust)
                            {
                                if (bmp.Width > cropWidth || bmp.Height > cropHeight)
                                {
                                    double scale = Math.Min(((double)cropWidth) / bmp.Width, ((double)cropHeight) / bmp.Height);
                                    cropWidth = (int)(bmp.Width * scale);
                                    cropHeight = (int)(bmp.Height * scale);
                                }
                                else
                                {
                                    cropWidth = bmp.Width;
                                    cropHeight = bmp.Height;
                                }
                            }
                            if (cropWidth != bmp.Width || cropHeight != bmp.Height)
                            {
                                cropWidth = Math.Max(cropWidth, 1);
                                cropHeight = Math.Max(cropHeight, 1);
                                Bitmap resizedBmp = ImageUtil.ResizeBitmap(bmp, cropWidth, cropHeight);
                                // The intermediate full-size copy is disposed here because only
                                // the resized bitmap is kept.
                                bmp.Dispose();
                                bmp = resizedBmp;
                            }
                        }

                        if (_image != null)
                        {
                            _image.Dispose();
                        }
                        _image = bmp;
                        _imageSize = new Size(bmp.Width, bmp.Height);

                        OriginalImageSize = originalImageSize;

                        // A fresh load from a named file writes a cache file for the bitmap as
                        // held, which may be resized. It then records the source name in
                        // ImageFileName, which also raises the Image change, and the cache path in
                        // ImageCacheFileName.
                        if (!String.IsNullOrEmpty(fileName))
                        {
                            //再読み込みじゃないとき
                            //キャッシュファイルを作成（上記のサイズおよび区間を考慮して作成）
                            string cachedFilePath = "";
                            ImageCacheManager.Instance.CreateCacheFile(bmp, fileName, ref cachedFilePath);
                            this.ImageFileName = fileName;
                            this.ImageCacheFileName = cachedFilePath;
                        }
                        else if (this.ImageCacheFileName == null)
                        {
                            //必要なときだけキャッシュ処理
                            string cachedFilePath = "";
                            ImageCacheManager.Instance.CreateCacheFile(bmp, fileName, ref cachedFilePath);
                            this.ImageCacheFileName = cachedFilePath;
                        }
                    }

                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_imageLock);
            }
        }

        /// <summary>
        /// Raises the Image change even when no image was loaded. The forced full collection runs
        /// while the lock is held, so other lock users wait until it finishes.
        /// </summary>
        public void UnloadImage()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_imageLock, ref lockTaken);
                if (_image != null)
                {
                    _image.Dispose();
                    _image = null;
                    _imageSize.Width = double.NaN;
                    _imageSize.Height = double.NaN;
                    OriginalImageSize = new Size(double.NaN, double.NaN);
                    GC.Collect();
                    GC.WaitForFullGCComplete();
                }
                RaisePropertyChanged(() => Image);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_imageLock);
            }
        }

        /// <summary>
        /// Places the held image at its pixel size in the middle of a canvas of the given size.
        /// Example: a 400x300 image on 1000x800 gives bounds (300,250,400,300). An image larger
        /// than the canvas gets negative X or Y. With no image loaded, Image is null and reading
        /// its Size throws.
        /// </summary>
        public void CenteringImage(Size size)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_imageLock, ref lockTaken);

                Rect bounds = new Rect();
                // Image takes the same lock again; this works because Monitor is reentrant on the
                // owning thread.
                System.Drawing.Size imagesize = Image.Size;
                bounds.Width = imagesize.Width;
                bounds.Height = imagesize.Height;
                bounds.X = (size.Width - bounds.Width) / 2;
                bounds.Y = (size.Height - bounds.Height) / 2;
                this.Bounds = bounds;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_imageLock);
            }
        }

        public static Size CalculateResizedSize(double imageWidth, double imageHeight, Size canvasSize)
        {
            return CalculateResizedSize(new Size(imageWidth, imageHeight), canvasSize);
        }

        /// <summary>
        /// Fits the image inside the canvas while keeping its aspect ratio; it never enlarges.
        /// Example: 3000x2000 into 1500x1500 gives scale min(0.5, 0.75) = 0.5, so the result is
        /// 1500x1000. Sides are truncated to whole numbers only when scaling happens; a smaller
        /// size is returned unchanged.
        /// </summary>
        public static Size CalculateResizedSize(Size imageSize, Size canvasSize)
        {
            Size resizedSize = imageSize;
            if (imageSize.Width > canvasSize.Width || imageSize.Height > canvasSize.Height)
            {
                var scale = Math.Min(canvasSize.Width / imageSize.Width, canvasSize.Height / imageSize.Height);
                resizedSize.Width = (int)(imageSize.Width * scale);
                resizedSize.Height = (int)(imageSize.Height * scale);
            }
            return resizedSize;
        }

        public static long CalculateImageDataSize(int width, int height)
        {
            // Four bytes per pixel. The cast to long before multiplying keeps large sizes such as
            // 50000x50000, which is 2.5 billion pixels, from overflowing int.
            return width * (long)height * 32 / 8;
        }

        public static long CalculateImageDataSize(Bitmap bmp)
        {
            return CalculateImageDataSize(bmp.Width, bmp.Height);
        }

        /// <summary>
        /// Uses the object's Bounds, its displayed size, rather than the bitmap's pixel size. A
        /// group is summed recursively. Returns null for any other type, and also for a group whose
        /// total is zero.
        /// </summary>
        public static long? CalculateImageDataSize(DrawingObjectViewModel drawObj)
        {
            if (drawObj.Type == DrawingObjectType.Image)
            {
                var bounds = drawObj.Bounds;
                return CalculateImageDataSize((int)bounds.Width, (int)(drawObj.Bounds.Height));
            }
            else if (drawObj.Type == DrawingObjectType.Group)
            {
                long sz = CalculateImageDataSize(((DrawingObjectGroupViewModel)drawObj).DrawingObjects);
                if (sz > 0)
                {
                    return sz;
                }
            }
            return null;
        }

        /// <summary>
        /// Non-image, non-group objects add nothing, and nested groups recurse. An empty sequence
        /// gives 0.
        /// </summary>
        public static long CalculateImageDataSize(IEnumerable<DrawingObjectViewModel> drawObjs)
        {
            long size = 0;
            foreach (var drawObj in drawObjs)
            {
                if (drawObj.Type == DrawingObjectType.Image)
                {
                    size += CalculateImageDataSize((int)drawObj.Bounds.Width, (int)(drawObj.Bounds.Height));
                }
                else if (drawObj.Type == DrawingObjectType.Group)
                {
                    size += CalculateImageDataSize(((DrawingObjectGroupViewModel)drawObj).DrawingObjects);
                }
            }
            return size;
        }

    }
}
