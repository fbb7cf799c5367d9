/*
 * Picks the background brush for a dialog button from a multi-binding of hover state, pressed
 * state, hover pointer kind and, when a fourth value is bound, keyboard focus. Hovering without a
 * press shows the focus image unless the hovering pointer is touch. A press that continues after
 * the pointer has left shows an empty ImageBrush. A focused idle button shows the smaller focus
 * image. Every other combination, and any cast or index failure, yields null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Image = WhiteBoard.View.Resource.Image;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(bool[]), typeof(ImageBrush))]
    internal class ImageButtonBorderBackgoundValueConverter : MultiValueConverterBase
    {
        #region IValueConverter メンバ
        protected override object OnConvert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool mouseOvered = (bool)values[0];
                bool pressed = (bool)values[1];
                ButtonBase.MouseOverPenType mouseOverType = (ButtonBase.MouseOverPenType)values[2];
                // With four values, a button that is not hovered, not pressed and focused gets
                // FocusS_M; the three-value branch has no focus case.
                if (4 <= values.GetLength(0))
                {
                    bool getFocusd = (bool)values[3];
                    if (mouseOvered && !pressed)
                    {
                        return mouseOverType == ButtonBase.MouseOverPenType.Touch ? null : new ImageBrush(Image.Menu.Focus_M);
                    }
                    else if (!mouseOvered)
                    {
                        if (pressed)
                            return new ImageBrush();
                    }
                    if (!mouseOvered && !pressed)
                    {
                        if (getFocusd)
                            return new ImageBrush(Image.Menu.FocusS_M);
                    }
                }
                else
                {
                    if (mouseOvered && !pressed)
                    {
                        return mouseOverType == ButtonBase.MouseOverPenType.Touch ? null : new ImageBrush(Image.Menu.Focus_M);
                    }
                    else if (!mouseOvered && pressed)
                    {
                        return new ImageBrush();
                    }
                }
                return null;
            }
            catch (Exception) { return null; }
        }
        #endregion
    }
}
