/*
 * Converts a MenuButtonSizeType into a control width, picking one of seven settable widths that
 * each default to 0. Each named size returns its own property, None and any other value return
 * DefaultMenuButtonWidth, and input that is not a MenuButtonSizeType yields null.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using WpfApplicationFramework.View;

    /// <summary>
    /// サイズ値をコントロール幅に変換するコンバータ
    /// </summary>
    [ValueConversion(typeof(MenuButtonSizeType), typeof(double))]
    internal class MenuButtonWidthValueConverter : DependencyValueConverterBase
    {
        /// <summary>
        /// デフォルト幅
        /// </summary>
        public double DefaultMenuButtonWidth
        {
            // Widths never assigned remain 0, so the matching size produces a zero width rather
            // than an error.
            get;
            set;
        }

        /// <summary>
        /// 特大幅
        /// </summary>
        public double ExtraLargeMenuButtonWidth
        {
            get;
            set;
        }

        /// <summary>
        /// 大幅
        /// </summary>
        public double LargeMenuButtonWidth
        {
            get;
            set;
        }

        /// <summary>
        /// 大幅(タッチ対応縦ボタン用)
        /// </summary>
        public double LargeMenuButtonWidth2
        {
            get;
            set;
        }

        /// <summary>
        /// 中幅
        /// </summary>
        public double MediumMenuButtonWidth
        {
            get;
            set;
        }

        /// <summary>
        /// 小幅
        /// </summary>
        public double SmallMenuButtonWidth
        {
            get;
            set;
        }

        /// <summary>
        /// カスタム幅
        /// </summary>
        public double CustomMenuButtonWidth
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
                // Unboxing needs a boxed MenuButtonSizeType or its underlying type; null or
                // another type throws and is caught below.
                switch ((MenuButtonSizeType)value)
                {
                    case MenuButtonSizeType.ExtraLarge:
                        return this.ExtraLargeMenuButtonWidth;
                    case MenuButtonSizeType.Large:
                        return this.LargeMenuButtonWidth;
                    case MenuButtonSizeType.Large2:
                        // Large2 has a width separate from Large; unlike
                        // MenuButton.MenuButtonWidth, where both are fixed at 60, the value here
                        // is whatever was assigned.
                        return this.LargeMenuButtonWidth2;
                    case MenuButtonSizeType.Medium:
                        return this.MediumMenuButtonWidth;
                    case MenuButtonSizeType.Small:
                        return this.SmallMenuButtonWidth;
                    case MenuButtonSizeType.Custom:
                        // Custom returns the configured CustomMenuButtonWidth, not the icon's
                        // pixel width that MenuButton.MenuButtonWidth uses.
                        return this.CustomMenuButtonWidth;
                    default:
                        // None and values outside the named cases get the default width.
                        return this.DefaultMenuButtonWidth;
                }
            }
            catch (Exception)
            {
                // The result is null, not a number, when the cast fails.
                return null;
            }
        }
    }
}
