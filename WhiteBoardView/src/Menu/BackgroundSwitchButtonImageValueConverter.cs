/*
 * A multi-value converter that turns a color and a template number into the brush shown on a
 * background switch button. A non-transparent color yields a solid brush of that color and ignores
 * the template number. A transparent color selects one of the menu images by template number.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using View = WpfApplicationFramework.View;
    using static WhiteBoard.View.Resource.Image.Menu;

    /// <summary>
    /// 背景色と背景テンプレート番号から、背景切り替えボタンに表示するブラシを作成するコンバータです。
    /// </summary>
    [ValueConversion(typeof(object[]), typeof(Brush))]
    internal class BackgroundSwitchButtonImageValueConverter : View.MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Binding order matters: values[0] must be a Color and values[1] an int. Any other
                // type makes the cast throw, and the catch returns null.
                Color paletteColor = (Color)values[0];

                int templateNo = (int)values[1];

                if (paletteColor == Colors.Transparent)
                {
                    switch (templateNo)
                    {
                        case 0:     // 背景テンプレート：グリッド透明           
                            return new ImageBrush(BgdTransparent_M);
                        case 1:     // 背景テンプレート：英罫線         
                            return new ImageBrush(BgdTemplate1_M);
                        case 2:     // 背景テンプレート：方眼罫線        
                            return new ImageBrush(BgdTemplate2_M);
                        case 3:     // 背景テンプレート：原稿用紙        
                            return new ImageBrush(BgdTemplate3_M);
                       case 100:     // 背景テンプレート：ブラックボードスクリーン初期化画像   
                            return new ImageBrush(Desktop_M);
                        // Template numbers other than 0 to 3 and 100 give no brush.
                        default:
                            return null;
                    }
                }
                 // 背景テンプレート：以外
                return new SolidColorBrush(paletteColor);
            }
            catch (Exception e)
            {
                // 例外が起きた場合は透明色（仕様）を作成
                return null;
            }
        }
    }
}
