/*
 * Picks the next-page tooltip. Non-PowerPoint boards always get the page-next text. PowerPoint
 * boards get "return to top" on the last item and "next" otherwise, with values[0] the board type
 * and values[1] the is-last flag.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.View.Resource.String;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(object[]), typeof(string))]
    class PageNextToolTipValueConverter : MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                DrawingBoardType boardType = (DrawingBoardType)values[0];
                if (boardType == DrawingBoardType.PowerPoint)
                {
                    // While the is-last binding is unset, no tooltip is shown instead of guessing
                    // one.
                    if (values[1] == DependencyProperty.UnsetValue) return null;
                    bool isLast = (bool)values[1];
                    if (isLast)
                        return Resource.String.Menu.ToolTip.ReturnToTop;
                    else
                        return Resource.String.Menu.ToolTip.Next;
                }
                else
                {
                    return Resource.String.Menu.ToolTip.PageNext;
                }
            }
            catch (Exception)
            {
                // Any failed cast, such as a missing or wrong-typed value, clears the tooltip.
                return null;
            }
        }
    }
}
