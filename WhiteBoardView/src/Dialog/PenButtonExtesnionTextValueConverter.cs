/*
 * Turns a PenButtonExtensionType value into its display text from the Setting.PenButtonExtension
 * string resources, with one case for each enum member; only the forward conversion is defined
 * here.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Resource.String;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(PenButtonExtensionType), typeof(String))]
    class PenButtonExtesnionTextValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var p = (PenButtonExtensionType)value;
                switch (p)
                {
                    case PenButtonExtensionType.None:
                        return WhiteBoard.View.Resource.String.Setting.PenButtonExtension.None;
                    case PenButtonExtensionType.ColorSetting:
                        return WhiteBoard.View.Resource.String.Setting.PenButtonExtension.ColorSetting;
                    case PenButtonExtensionType.PageUp:
                        return WhiteBoard.View.Resource.String.Setting.PenButtonExtension.PageUp;
                    case PenButtonExtensionType.PageDown:
                        return WhiteBoard.View.Resource.String.Setting.PenButtonExtension.PageDown;
                    case PenButtonExtensionType.ZoomIn:
                        return WhiteBoard.View.Resource.String.Setting.PenButtonExtension.ZoomIn;
                    case PenButtonExtensionType.ZoomOut:
                        return WhiteBoard.View.Resource.String.Setting.PenButtonExtension.ZoomOut;
                    // An enum value without a case returns null, as does a null or wrong-type
                    // input through the caught cast; a new PenButtonExtensionType member needs its
                    // own case and resource string before it can be shown.
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
