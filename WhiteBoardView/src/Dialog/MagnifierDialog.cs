namespace WhiteBoard.View.Dialog
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using WhiteBoard.Model.Application;
    using WhiteBoard.Model.Service.Input;
    using WpfApplicationFramework.View.Markup;
    using WpfApplicationFramework.View.Utility;
    using Rectangle = System.Drawing.Rectangle;

    /// <summary>
    /// 拡大鏡: デスクトップの選択領域を拡大して表示し、ペンで移動できる最前面ウィンドウ
    /// </summary>
    internal class MagnifierDialog : Window, IPenTouchEventListener
    {
        /// <summary>
        /// 拡大率
        /// </summary>
        private const double MAGNIFICATION = 2.0;

        private readonly Image _image = new Image() { Stretch = Stretch.Fill };

        /// <summary>
        /// 拡大している領域(スクリーン座標、ピクセル)
        /// </summary>
        private Rectangle _region;

        private PenID? _dragPenId;

        private Point _dragStartPos;

        private Point _dragStartWindowPos;

        public MagnifierDialog(MainWindow owner)
        {
            this.Owner = owner;
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.Topmost = true;
            var closeButton = new ButtonBase() { Content = "×", ToolTip = new StringResourceExtension("Dialog.Close").ProvideValue(null),
                HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
            closeButton.Click += (sender, e) => owner.CloseMagnifierDialog();
            this.Content = new Border() { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(2), Child = new Grid() { Children = { _image, closeButton } } };
        }

        /// <summary>
        /// 最後に拡大した領域を書き出すファイル(アプリケーション終了時に削除されます)
        /// </summary>
        public static string MagnifierIniFilePath
        {
            get { return Path.Combine(ApplicationModel.AppDataDirectoryPath, "Magnifier.ini"); }
        }

        /// <summary>
        /// 拡大鏡が表示中かどうか
        /// </summary>
        public bool IsExecuting { get; private set; }

        /// <summary>
        /// 最前面への並べ替えを止めるかどうか
        /// </summary>
        public bool IsZOrderSettingDisabled { get; set; }

        /// <summary>
        /// 表示状態を取得または設定します。
        /// </summary>
        public new bool IsVisible
        {
            get { return base.IsVisible; }
            set { this.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public IntPtr WindowHandle
        {
            get { return new WindowInteropHelper(this).Handle; }
        }

        public IEnumerable<IntPtr> GetWindowHandles()
        {
            return new[] { this.WindowHandle };
        }

        /// <summary>
        /// 指定した領域を拡大して表示します。
        /// </summary>
        public void Show(Rectangle region)
        {
            _region = region;
            double scaleX, scaleY;
            DPIUtil.GetDPIScale(out scaleX, out scaleY);
            this.Left = region.Left / scaleX;
            this.Top = region.Top / scaleY;
            this.Width = region.Width * MAGNIFICATION / scaleX;
            this.Height = region.Height * MAGNIFICATION / scaleY;
            _image.Source = Capture(region);
            WriteIniFile(region);
            this.IsExecuting = true;
            base.Show();
        }

        /// <summary>
        /// 拡大している領域を取り込み直します。
        /// </summary>
        public void Update()
        {
            if (!this.IsExecuting)
            {
                return;
            }
            var visibility = this.Visibility;
            this.Visibility = Visibility.Hidden;
            _image.Source = Capture(_region);
            this.Visibility = visibility;
        }

        protected override void OnClosed(EventArgs e)
        {
            this.IsExecuting = false;
            base.OnClosed(e);
        }

        /// <summary>
        /// スクリーン座標(ピクセル)の点が拡大鏡の上にあるかどうか
        /// </summary>
        public bool InRange(Point pos)
        {
            return this.IsExecuting && base.IsVisible && GetBoundsOnScreen().Contains(pos);
        }

        /// <summary>
        /// ペンで移動中に、スクリーン座標(ピクセル)の点が拡大鏡の外にあるかどうか
        /// </summary>
        public bool InRange2(Point pos)
        {
            return _dragPenId != null && !InRange(pos);
        }

        bool IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e)
        {
            _dragPenId = e.PenID;
            _dragStartPos = new Point(e.Location.X, e.Location.Y);
            _dragStartWindowPos = new Point(this.Left, this.Top);
            return true;
        }

        bool IPenTouchEventListener.TouchMove(object sender, PenTouchEventArgs e)
        {
            if (_dragPenId == null || !_dragPenId.Value.Equals(e.PenID))
            {
                return false;
            }
            double scaleX, scaleY;
            DPIUtil.GetDPIScale(out scaleX, out scaleY);
            this.Left = _dragStartWindowPos.X + (e.Location.X - _dragStartPos.X) / scaleX;
            this.Top = _dragStartWindowPos.Y + (e.Location.Y - _dragStartPos.Y) / scaleY;
            return true;
        }

        bool IPenTouchEventListener.TouchUp(object sender, PenTouchEventArgs e)
        {
            if (_dragPenId == null || !_dragPenId.Value.Equals(e.PenID))
            {
                return false;
            }
            _dragPenId = null;
            return true;
        }

        private Rect GetBoundsOnScreen()
        {
            Point topLeft = this.PointToScreen(new Point(0, 0));
            double scaleX, scaleY;
            DPIUtil.GetDPIScale(out scaleX, out scaleY);
            return new Rect(topLeft.X, topLeft.Y, this.ActualWidth * scaleX, this.ActualHeight * scaleY);
        }

        private static BitmapSource Capture(Rectangle region)
        {
            if (region.Width <= 0 || region.Height <= 0)
            {
                return null;
            }
            using (var bitmap = new System.Drawing.Bitmap(region.Width, region.Height))
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(region.Location, System.Drawing.Point.Empty, region.Size);
                }
                IntPtr hBitmap = bitmap.GetHbitmap();
                try
                {
                    return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
        }

        private static void WriteIniFile(Rectangle region)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(MagnifierIniFilePath));
                File.WriteAllText(MagnifierIniFilePath, string.Format(
                    "[Magnifier]\r\nLeft={0}\r\nTop={1}\r\nWidth={2}\r\nHeight={3}\r\n", region.Left, region.Top, region.Width, region.Height));
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
