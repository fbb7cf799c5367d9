/*
 * Picks the next-page button icon from four bound values: enabled flag, button size, board type
 * and an is-last flag. The icon first depends on size and enabled state. On a PowerPoint board at
 * the last item it is replaced by the matching return icon, so the button reads as going back
 * rather than forward.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.View.Resource.Image;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(object[]), typeof(BitmapImage))]
    class PageNextIconImageValueConverter : MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage img = null;
            try
            {
                // values[0] chooses the normal or the dimmed "_d" image.
                bool enabled = (bool)values[0];
                MenuButtonSizeType sizeType = (MenuButtonSizeType)values[1];
                // A size other than Medium, Large or ExtraLarge leaves img null, and no icon is
                // shown.
                switch (sizeType)
                {
                    case MenuButtonSizeType.Medium:
                        img = enabled ? Resource.Image.Menu.PageNext_M : Resource.Image.Menu.PageNext_d_M;
                        break;
                    case MenuButtonSizeType.Large:
                        img = enabled ? Resource.Image.Menu.PageNext_L : Resource.Image.Menu.PageNext_d_L;
                        break;
                    case MenuButtonSizeType.ExtraLarge:
                        img = enabled ? Resource.Image.Menu.PageNext_XL : Resource.Image.Menu.PageNext_d_XL;
                        break;
                }

                DrawingBoardType boardType = (DrawingBoardType)values[2];
                if (boardType == DrawingBoardType.PowerPoint)
                {
                    // An unset fourth value counts as not last. A PowerPoint board whose last-flag
                    // binding has not resolved therefore keeps the next-page icon.
                    bool isLast = (values[3] != DependencyProperty.UnsetValue) ? (bool)values[3] : false;
                    if (isLast)
                    {
                        switch (sizeType)
                        {
                            case MenuButtonSizeType.Medium:
                                img = enabled ? Resource.Image.Menu.Return_M : Resource.Image.Menu.Return_d_M;
                                break;
                            case MenuButtonSizeType.Large:
                                img = enabled ? Resource.Image.Menu.Return_L : Resource.Image.Menu.Return_d_L;
                                break;
                            case MenuButtonSizeType.ExtraLarge:
                                img = enabled ? Resource.Image.Menu.Return_XL : Resource.Image.Menu.Return_d_XL;
                                break;
                        }
                    }
                }

                return img;
            }
            catch (Exception)
            {
                // Returns whatever was chosen before the failure. If the board-type cast throws,
                // the page-next image picked from the first two values still appears.
                return img;
            }
        }
    }
}
