/*
 * Converts a MenuButtonSizeType into a control height for bindings, choosing among seven settable
 * heights that all start at 0. Each named size returns its own property, None and any other value
 * return DefaultMenuButtonHeight, and input that is not a MenuButtonSizeType makes the conversion
 * return null.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using WpfApplicationFramework.View;

    /// <summary>
    /// サイズ値をコントロール高さに変換するコンバータ
    /// </summary>
    [ValueConversion(typeof(MenuButtonSizeType), typeof(double))]
    internal class MenuButtonHeightValueConverter : DependencyValueConverterBase
    {
        /// <summary>
        /// デフォルト高さ
        /// </summary>
        public double DefaultMenuButtonHeight
        {
            // Each height is a plain settable property defaulting to 0, so any size whose height
            // is never assigned converts to 0.
            get;
            set;
        }

        /// <summary>
        /// 特大高さ
        /// </summary>
        public double ExtraLargeMenuButtonHeight
        {
            get;
            set;
        }

        /// <summary>
        /// 大高さ
        /// </summary>
        public double LargeMenuButtonHeight
        {
            get;
            set;
        }

        /// <summary>
        /// 大高さ(タッチ対応縦ボタン用)
        /// </summary>
        public double LargeMenuButtonHeight2
        {
            get;
            set;
        }

        /// <summary>
        /// 中高さ
        /// </summary>
        public double MediumMenuButtonHeight
        {
            get;
            set;
        }

        /// <summary>
        /// 小高さ
        /// </summary>
        public double SmallMenuButtonHeight
        {
            get;
            set;
        }

        /// <summary>
        /// カスタム高さ
        /// </summary>
        public double CustomMenuButtonHeight
        {
            get;
            set;
        }

        /// <summary>
        /// 値変換処理
        /// </summary>
        /// <param name="value">バインド元からの入力</param>
        /// <param name="targetType">バインド先で期待されるプロパティCLR型</param>
        /// <param name="parameter">目的のコンバート動作に必要な変換動作の調整に使用される引数</param>
        /// <param name="culture">言語、地域</param>
        /// <returns>変換した結果</returns>
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Unboxing needs a boxed MenuButtonSizeType or a boxed value of its underlying
                // type; null or any other type throws and is caught below.
                switch ((MenuButtonSizeType)value)
                {
                    case MenuButtonSizeType.ExtraLarge:
                        return this.ExtraLargeMenuButtonHeight;
                    case MenuButtonSizeType.Large:
                        return this.LargeMenuButtonHeight;
                    case MenuButtonSizeType.Large2:
                        // Large2 has its own height setting, separate from Large, so the two sizes
                        // can differ.
                        return this.LargeMenuButtonHeight2;
                    case MenuButtonSizeType.Medium:
                        return this.MediumMenuButtonHeight;
                    case MenuButtonSizeType.Small:
                        return this.SmallMenuButtonHeight;
                    case MenuButtonSizeType.Custom:
                        return this.CustomMenuButtonHeight;
                    // None and any value outside the named cases, such as a number cast to the
                    // enum, get the default height.
                    default:
                        return this.DefaultMenuButtonHeight;
                }
            }
            catch (Exception)
            {
                // A failed cast yields null instead of a height, so the caller must cope with a
                // result that is not a double.
                return null;
            }
        }
    }
}
