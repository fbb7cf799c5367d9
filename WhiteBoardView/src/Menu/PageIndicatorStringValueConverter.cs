/*
 * Formats a zero-based page index and a page count as a one-based "current/total" string. It falls
 * back to "--/--" whenever an input is unset, the count is not positive or a cast fails.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using View = WpfApplicationFramework.View;

    /// <summary>
    /// ページ番号と総ページ数から、ページインジケータに表示する文字列を作成するコンバータです。
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    internal class PageIndicatorStringValueConverter : View.MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
                {
                    int nIndex = (int)values[0];
                    int nTotalCount = (int)values[1];

                    if (nTotalCount > 0)
                    {
                        // For example, index 0 with count 5 gives "1/5". The index is not checked
                        // against the count.
                        return string.Format("{0}/{1}", nIndex + 1, nTotalCount);
                    }
                }
            }
            catch (Exception e)
            {
                // 例外が起きた場合はインジケータを表示しないことにする
            }
            return "--/--";
        }
    }

}
