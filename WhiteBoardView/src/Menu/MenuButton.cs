/*
 * Defines a menu button control whose content comes from its XAML part and whose icon, disabled
 * icon, icon opacity and size category are dependency properties open to bindings and styles.
 * MenuButtonWidth and MenuButtonHeight turn the size category into a fixed pixel size, or for
 * Custom into the pixel size of the icon bitmap. They fall back to 0 for None, for unlisted values
 * and for any failure while reading the icon.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// MenuButton
    /// </summary>
    internal partial class MenuButton : MenuButtonBase
    {
        #region Dependency Properties

        /// <summary>
        /// アイコンイメージプロパティ
        /// </summary>
        public static readonly DependencyProperty IconImageProperty =
            DependencyProperty.Register(
                "IconImage",
                typeof(ImageSource),
                typeof(MenuButton),
                new UIPropertyMetadata(null));

        /// <summary>
        /// 無効時アイコンイメージプロパティ
        /// </summary>
        public static readonly DependencyProperty DisableIconImageProperty =
            DependencyProperty.Register(
                "DisableIconImage",
                typeof(ImageSource),
                typeof(MenuButton),
                new UIPropertyMetadata(null));

        /// <summary>
        /// アイコンイメージの透明度プロパティ
        /// </summary>
        public static readonly DependencyProperty IconImageOpacityProperty =
            DependencyProperty.Register(
                "IconImageOpacity",
                typeof(double),
                typeof(MenuButton),
                new UIPropertyMetadata(1.0));

        /// <summary>
        /// メニューボタンサイズプロパティ
        /// </summary>
        public static readonly DependencyProperty MenuButtonSizeProperty =
            DependencyProperty.Register(
                "MenuButtonSize",
                typeof(MenuButtonSizeType),
                typeof(MenuButton),
                new UIPropertyMetadata(MenuButtonSizeType.None));

        #endregion Dependency Properties

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuButton()
            : base()
        {
            // Loads the XAML-defined content of this partial class; the registered defaults (null
            // icons, opacity 1.0, size None) apply until something is set.
            this.InitializeComponent();
        }

        /// <summary>
        /// アイコン画像を取得、設定する
        /// </summary>
        public ImageSource IconImage
        {
            // Values go through the dependency property store, so a binding or style setter that
            // targets IconImageProperty is seen by this getter as well.
            get { return (ImageSource)this.GetValue(IconImageProperty); }
            set { this.SetValue(IconImageProperty, value); }
        }

        /// <summary>
        /// 無効時のアイコン画像を取得、設定する
        /// </summary>
        public ImageSource DisableIconImage
        {
            get { return (ImageSource)this.GetValue(DisableIconImageProperty); }
            set { this.SetValue(DisableIconImageProperty, value); }
        }

        /// <summary>
        /// アイコンイメージの透明度を取得、設定する
        /// </summary>
        public double IconImageOpacity
        {
            // Defaults to 1.0, fully opaque, from its registration metadata.
            get { return (double)this.GetValue(IconImageOpacityProperty); }
            set { this.SetValue(IconImageOpacityProperty, value); }
        }

        /// <summary>
        /// メニューボタンサイズを取得、設定する
        /// </summary>
        public MenuButtonSizeType MenuButtonSize
        {
            get
            {
                // The cast unboxes the stored enum; the registered default is None, which sizes
                // the button to 0 in both directions.
                return (MenuButtonSizeType)this.GetValue(MenuButtonSizeProperty);
            }

            set
            {
                this.SetValue(MenuButtonSizeProperty, value);
            }
        }

        /// <summary>
        /// メニューボタンの幅を取得する
        /// </summary>
        public double MenuButtonWidth
        {
            get
            {
                // Starts at 0 so None, unknown enum values, a Custom button without an icon and
                // any caught exception all yield a width of 0.
                double width = 0;
                try
                {
                    switch (this.MenuButtonSize)
                    {
                        case MenuButtonSizeType.None:
                            width = 0;
                            break;
                        // Fixed widths: Small 20, Medium 40, Large and Large2 60, ExtraLarge 80.
                        case MenuButtonSizeType.Small:
                            width = 20;
                            break;
                        case MenuButtonSizeType.Medium:
                            width = 40;
                            break;
                        case MenuButtonSizeType.Large:
                            width = 60;
                            break;
                        // Large2 shares the Large width of 60, but its height is 48, giving a
                        // non-square button.
                        case MenuButtonSizeType.Large2:
                            width = 60;
                            break;
                        case MenuButtonSizeType.ExtraLarge:
                            width = 80;
                            break;
                        case MenuButtonSizeType.Custom:
                            // Custom reads the icon's own pixel size; for example a 32x24 bitmap
                            // gives width 32. A non-null IconImage that is not a BitmapSource
                            // makes the cast throw, and the catch turns that into 0.
                            if (this.IconImage != null)
                            {
                                width = ((System.Windows.Media.Imaging.BitmapSource)this.IconImage).PixelWidth;
                            }

                            break;
                        default:
                            width = 0;
                            break;
                    }
                }
                catch (Exception)
                {
                }

                return width;
            }
        }

        /// <summary>
        /// メニューボタンの高さを取得する
        /// </summary>
        public double MenuButtonHeight
        {
            get
            {
                // Mirrors MenuButtonWidth case for case, except that Large2 gives 48 instead of
                // 60.
                double height = 0;
                try
                {
                    switch (this.MenuButtonSize)
                    {
                        case MenuButtonSizeType.None:
                            height = 0;
                            break;
                        case MenuButtonSizeType.Small:
                            height = 20;
                            break;
                        case MenuButtonSizeType.Medium:
                            height = 40;
                            break;
                        case MenuButtonSizeType.Large:
                            height = 60;
                            break;
                        case MenuButtonSizeType.Large2:
                            height = 48;
                            break;
                        case MenuButtonSizeType.ExtraLarge:
                            height = 80;
                            break;
                        case MenuButtonSizeType.Custom:
                            if (this.IconImage != null)
                            {
                                // PixelHeight counts bitmap pixels, not device-independent units,
                                // so the result does not depend on the image's DPI.
                                height = ((System.Windows.Media.Imaging.BitmapSource)this.IconImage).PixelHeight;
                            }

                            break;
                        default:
                            height = 0;
                            break;
                    }
                }
                catch (Exception)
                {
                }

                return height;
            }
        }
    }
}
