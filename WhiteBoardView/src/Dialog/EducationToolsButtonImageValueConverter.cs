/*
 * Two WPF value converters for the education tool buttons. The first picks a normal or "_d" image
 * for a tool from the bound checked state and the tool name passed as the converter parameter. The
 * second enables the fade pen button for every board type except Desktop. Both return a fallback
 * (null or false) when the bound value cannot be cast.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// 教育ツールのボタンのイメージコンバーター
    /// </summary>
    [ValueConversion(typeof(bool), typeof(ImageSource))]
    class EducationToolsButtonImageValueConverter : ValueConverterBase
    {
        /// <summary>
        /// The parameter names the tool, and the bound value is its checked state.
        /// </summary>
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool isChecked = (bool)value;
                string param = (string)parameter;
                // The comparison ignores case, so "magnifier" also matches. A null parameter
                // matches no branch and yields null.
                if (string.Compare(param, "Magnifier", true) == 0)
                {
                    // Checked selects the normal image; unchecked selects the "_d" variant.
                    if (isChecked == true)
                    {
                        return Resource.Image.PresentationTool.Magnifier;
                    }
                    else
                    {
                        return Resource.Image.PresentationTool.Magnifier_d;
                    }
                }
                else if (string.Compare(param, "ScreenShade", true) == 0)
                {
                    if (isChecked == true)
                    {
                        return Resource.Image.PresentationTool.Shade;
                    }
                    else
                    {
                        return Resource.Image.PresentationTool.Shade_d;
                    }
                }
                else if (string.Compare(param, "SpotLight", true) == 0)
                {
                    if (isChecked == true)
                    {
                        return Resource.Image.PresentationTool.SpotLight;
                    }
                    else
                    {
                        return Resource.Image.PresentationTool.SpotLight_d;
                    }
                }
                else if (string.Compare(param, "FadePen", true) == 0)
                {
                    if (isChecked == true)
                    {
                        return Resource.Image.PresentationTool.FadePen;
                    }
                    else
                    {
                        return Resource.Image.PresentationTool.FadePen_d;
                    }
                }
                else if (string.Compare(param, "FadePenHL", true) == 0)
                {
                    if (isChecked == true)
                    {
                        return Resource.Image.PresentationTool.FadePenHL;
                    }
                    else
                    {
                        return Resource.Image.PresentationTool.FadePenHL_d;
                    }
                }
                else
                {
                    // Unrecognised tool names produce no image.
                    return null;
                }

            }
            catch (Exception)
            {
                // Reached when the value is null or not a bool, because unboxing fails.
                return null;
            }
        }
    }

    /// <summary>
    /// フェードペンボタン有効・無効 変換クラス
    /// </summary>
    [ValueConversion(typeof(Model.DrawingObject.DrawingBoardType), typeof(bool))]
    class FadePenButtonEnabledValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Model.DrawingObject.DrawingBoardType boardType = (Model.DrawingObject.DrawingBoardType)value;
                // Every board type except Desktop enables the button; a value of the wrong type
                // falls to false.
                return (boardType != Model.DrawingObject.DrawingBoardType.Desktop);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
