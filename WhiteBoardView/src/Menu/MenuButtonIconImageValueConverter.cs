/*
 * Picks the icon to show from a multi-binding whose values are, in order, IsEnabled, the normal
 * icon and the disabled icon. A disabled button shows the disabled icon only when one is set,
 * otherwise the normal icon, and wrong-typed or missing inputs yield null.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;
    using WpfApplicationFramework.View;

    /// <summary>
    /// アイコン画像値をコントロールのIsEnabledプロパティを使って、変換するコンバータ
    /// </summary>
    internal class MenuButtonIconImageValueConverter : MultiValueConverterBase
    {
        /// <summary>
        /// 値変換処理
        /// </summary>
        protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var isEnabled = (bool)values[0];
                var iconImage = (ImageSource)values[1];
                var disableIconImage = (ImageSource)values[2];

                if (disableIconImage == null)
                {
                    return iconImage;
                }

                return isEnabled ? iconImage : disableIconImage;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
