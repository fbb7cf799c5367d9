/*
 * Turns the current board type into a toggle state: true only when the binding's
 * ConverterParameter string names that same board type, so one converter serves the Desktop, Color
 * and PowerPoint toggles.
 */
using System;
using System.Windows.Data;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    [ValueConversion(typeof(DrawingBoardType), typeof(bool))]
    class ModeToggleButtonStateValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                DrawingBoardType type = (DrawingBoardType)value;
                // A null or unrecognised parameter falls to default and yields false.
                switch ((string)parameter)
                {
                    case "Desktop":
                        return (type == DrawingBoardType.Desktop);
                    case "Color":
                        return (type == DrawingBoardType.Color);
                    case "PowerPoint":
                        return (type == DrawingBoardType.PowerPoint);
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                // A value that is not a DrawingBoardType, or a parameter that is not a string,
                // makes a cast throw and gives false.
                return false;
            }
        }
    }
}
