/*
 * Multi-binding converter that decides whether the pointer change button is shown. The first bound
 * value, when true, hides the button outright; otherwise the second value, a DrawingMenuType,
 * hides it for the Legacy layout and shows it for the others.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Service;
using System.Windows.Data;
using System.Windows.Media.Animation;
using WhiteBoard.View.Resource;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
  [ValueConversion(typeof(Visibility), typeof(DrawingMenuType))]
  class PointerChangeButtonVisibilityValueConverter : MultiValueConverterBase
  {
    protected override object OnConvert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      try
      {
        // The first value is checked before the menu type is read, so a true flag hides the button
        // even when the second value cannot be read.
        var value1 = (bool)values[0];
        if (value1 == true)
        {
          return Visibility.Collapsed;
        }
        // For example, values of false and Simple give Visible, and false and Legacy give
        // Collapsed.
        DrawingMenuType type = (DrawingMenuType)values[1];
        var b = (type == DrawingMenuType.Legacy);
        return b ? Visibility.Collapsed : Visibility.Visible;
      }
      catch (Exception)
      {
        // Any value that cannot be unboxed, such as an unresolved binding, or fewer than two
        // values when the first is false, hides the button.
        return Visibility.Collapsed;
      }
    }
  }
}
