/*
 * A menu button with a MainMenuType dependency property, plus converters that derive its look from
 * the current drawing-menu type and position. Width, height, image and visibility all depend on
 * the same DrawingMenuType value. A Simple or SimpleS menu gets a larger button that offers the
 * switch to the detail menu, Detail gets a button that offers the switch back to the simple menu,
 * and other types get the 20-pixel fallback. Every converter catches exceptions from an unexpected
 * value and returns its fallback.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// MainMenuTypeChangeButton.xaml の相互作用ロジック
    /// </summary>
    internal partial class MainMenuTypeChangeButton : MenuButtonBase
    {
        public MainMenuTypeChangeButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The default is DrawingMenuType.None, which every converter here treats as the fallback
        /// case.
        /// </summary>
        public static readonly DependencyProperty MainMenuTypeProperty =
            DependencyProperty.Register("MainMenuType",
                                        typeof(DrawingMenuType),
                                        typeof(MainMenuTypeChangeButton),
                                        new UIPropertyMetadata(DrawingMenuType.None));

        public DrawingMenuType MainMenuType
        {
            get { return (DrawingMenuType)GetValue(MainMenuTypeProperty); }
            set { SetValue(MainMenuTypeProperty, value); }
        }
    }

    #region ValueConverter

    [ValueConversion(typeof(DrawingMenuType), typeof(double))]
    internal class MainMenuTypeChangeButtonWidthValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // For example, Simple gives 80, SimpleS and Detail give 60, and Legacy or any
                // other value gives 20.
                switch ((DrawingMenuType)value)
                {
                    case DrawingMenuType.Simple:
                        return 80.0;
                    case DrawingMenuType.SimpleS:
                        return 60.0;
                    case DrawingMenuType.Detail:
                        return 60.0;
                    case DrawingMenuType.Legacy:
                        return 20.0;
                    default:
                        return 20.0;
                }
            }
            catch (Exception)
            {
                return 20.0;
            }
        }
    }

    [ValueConversion(typeof(DrawingMenuType), typeof(double))]
    internal class MainMenuTypeChangeButtonHeightValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                DrawingMenuType menuType = (DrawingMenuType)value;
                // Only the two simple layouts are taller, at 40 against 20 for Detail, Legacy and
                // the rest.
                if (menuType == DrawingMenuType.Simple || menuType == DrawingMenuType.SimpleS)
                {
                    return 40.0;
                }

                return 20.0;
            }
            catch (Exception)
            {
                return 20.0;
            }
        }
    }

    [ValueConversion(typeof(ImageSource), typeof(DrawingMenuType))]
    internal class MainMenuTypeChangeButtonImageValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                DrawingMenuType menuType = (DrawingMenuType)value;
                // The image shows the menu the button switches to. The simple layouts show the
                // detail-change image, Detail shows the simple-change one, and other types get no
                // image.
                if (menuType == DrawingMenuType.Simple || menuType == DrawingMenuType.SimpleS)
                {
                    return WhiteBoard.View.Resource.Image.Menu.DetailMenuChange;
                }
                if (menuType == DrawingMenuType.Detail)
                {
                    return WhiteBoard.View.Resource.Image.Menu.SimpleMenuChange;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    [ValueConversion(typeof(Visibility), typeof(DrawingMenuType))]
    internal class MainMenuTypeChangeButtonVisibilityValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                DrawingMenuType menuType = (DrawingMenuType)value;
                // The parameter says which of the two switch buttons this is, compared ignoring
                // case; a null or any other parameter always collapses.
                string s = parameter as string;
                // The detail button is visible under Simple or SimpleS and the simple button only
                // under Detail, so at most one of the pair shows for any menu type.
                if (0 == string.Compare(s, "detail", true))
                {
                    if (menuType == DrawingMenuType.Simple ||
                        menuType == DrawingMenuType.SimpleS)
                    {
                        return Visibility.Visible;
                    }
                }
                else if (0 == string.Compare(s, "simple", true))
                {
                    if (menuType == DrawingMenuType.Detail)
                    {
                        return Visibility.Visible;
                    }
                }

                return Visibility.Collapsed;

            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }

    [ValueConversion(typeof(Visibility), typeof(DrawingMenuType))]
    internal class MainMenuTypeChangeButtonVisibilityValueConverter2 : MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only the first bound value is used and the rest are ignored; an empty array
                // falls into the catch and collapses. A new single-value converter is built on
                // each call.
                var convertor = new MainMenuTypeChangeButtonVisibilityValueConverter();
                return convertor.Convert(values[0], targetType, parameter, culture);
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }

    [ValueConversion(typeof(HorizontalAlignment), typeof(DrawingMenuPosition))]
    internal class MainMenuTypeChangeButtonHorizontalAlignmentValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Left and Right map directly. Any other position, or a value that is not a
                // position, centres the button.
                DrawingMenuPosition position = (DrawingMenuPosition)value;
                if (position == DrawingMenuPosition.Left)
                {
                    return HorizontalAlignment.Left;
                }
                else if (position == DrawingMenuPosition.Right)
                {
                    return HorizontalAlignment.Right;
                }

                return HorizontalAlignment.Center;
            }
            catch (Exception)
            {
                return HorizontalAlignment.Center;
            }
        }
    }

    #endregion
}
