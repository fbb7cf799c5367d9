/*
 * Picks a menu button image for a WPF binding from the bound DrawingMenuType value and a string
 * converter parameter that names the button. The parameter selects an image pair, and whether the
 * value equals DrawingMenuType.Simple selects one image of that pair. An unknown parameter, or a
 * value that cannot be cast, yields null instead of an image.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using WhiteBoard.Model.Settings;

namespace WhiteBoard.View.Menu {
    [ValueConversion( typeof( DrawingMenuType ), typeof( BitmapImage ) )]
    class SimpleDrawingMenuButtonImageValueConverter : WpfApplicationFramework.View.ValueConverterBase {
        protected override object OnConvert( object value, Type targetType, object parameter, CultureInfo culture ) {
            object result;

            try {
                // Unboxing a null value throws NullReferenceException, and a value of another type
                // throws InvalidCastException; both end in the catch below.
                bool isSimple = (DrawingMenuType) value == DrawingMenuType.Simple;
                // A parameter that is not a string becomes null through the as cast and falls to
                // the default case.
                var converterParameter = parameter as string;

                // Each case takes the first image when the menu type is Simple and the second
                // otherwise; for example "Undo" gives Undo_XL with Simple and Undo_L with any
                // other menu type.
                switch( converterParameter ) {
                    case "DesktopModeChange":           result = isSimple ? Resource.Image.Menu.Desktop_L           : Resource.Image.Menu.Desktop_M;            break;
                    case "WhiteBoardModeChange":        result = isSimple ? Resource.Image.Menu.WhiteBoard_L        : Resource.Image.Menu.WhiteBoard_M;         break;
                    case "PowerPointModeChange":        result = isSimple ? Resource.Image.Menu.PowerPointStart_L   : Resource.Image.Menu.PowerPointStart_M;    break;
                    case "Undo":                        result = isSimple ? Resource.Image.Menu.Undo_XL             : Resource.Image.Menu.Undo_L;               break;
                    case "Undo_d":                      result = isSimple ? Resource.Image.Menu.Undo_d_XL           : Resource.Image.Menu.Undo_d_L;             break;
                    case "Redo":                        result = isSimple ? Resource.Image.Menu.Redo_XL             : Resource.Image.Menu.Redo_L;               break;
                    case "Redo_d":                      result = isSimple ? Resource.Image.Menu.Redo_d_XL           : Resource.Image.Menu.Redo_d_L;             break;
                    case "ShapeTool":                   result = isSimple ? Resource.Image.Menu.LineAndEllipse_XL   : Resource.Image.Menu.LineAndEllipse_L;     break;
                    case "Select":                      result = isSimple ? Resource.Image.Menu.Select_XL           : Resource.Image.Menu.Select_L;             break;
                    case "Marker":                      result = isSimple ? Resource.Image.Menu.Marker_XL           : Resource.Image.Menu.Marker_L;             break;
                    case "HLMarker":                    result = isSimple ? Resource.Image.Menu.HLMarker_XL         : Resource.Image.Menu.HLMarker_L;           break;
                    case "ColorPalette":                result = isSimple ? Resource.Image.Menu.ColorPalette_XL     : Resource.Image.Menu.ColorPalette_L;       break;
                    // The pairs do not share one suffix pattern: here the non-Simple image is
                    // TextInsert_M, and the two cases below use _L2 images.
                    case "TextInsert":                  result = isSimple ? Resource.Image.Menu.TextInsert_XL       : Resource.Image.Menu.TextInsert_M;         break;
                    case "AllClear":                    result = isSimple ? Resource.Image.Menu.AllClear_XL         : Resource.Image.Menu.AllClear_L;           break;
                    case "Single":                      result = isSimple ? Resource.Image.Menu.SingleMode_XL       : Resource.Image.Menu.SingleMode_L2;        break;
                    case "Multi":                       result = isSimple ? Resource.Image.Menu.MultiMode_XL       : Resource.Image.Menu.MultiMode_L2;         break;
                    case "File":                        result = isSimple ? Resource.Image.Menu.File_XL             : Resource.Image.Menu.File_L;               break;
                    case "Exit":                        result = isSimple ? Resource.Image.Menu.Exit_XL             : Resource.Image.Menu.Exit_L;               break;
                    // Matching is exact and case-sensitive, so an unlisted or differently cased
                    // name gives null.
                    default:                            result = null;  break;
                }
            }
            catch( Exception ) {
                // Every exception is caught here, so the binding gets null rather than an
                // exception.
                result = null;
            }
                
            return result;
        }
    }
}
