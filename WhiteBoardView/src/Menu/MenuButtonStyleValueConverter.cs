/*
 * Converts a MenuButtonSizeType into one of seven settable Style objects, so a button's style can
 * follow its size category. Each named size returns its own style, None and any other value return
 * DefaultMenuButtonStyle, and input that is not a MenuButtonSizeType yields null.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using WpfApplicationFramework.View;

    /// <summary>
    /// サイズ値をメニューボタン用スタイルに変換するコンバータ
    /// </summary>
    [ValueConversion(typeof(MenuButtonSizeType), typeof(Style))]
    internal class MenuButtonStyleValueConverter : DependencyValueConverterBase
    {
        /// <summary>
        /// デフォルトスタイル
        /// </summary>
        public Style DefaultMenuButtonStyle
        {
            // Styles left unassigned stay null, so the matching size converts to null even though
            // the cast succeeded.
            get;
            set;
        }

        /// <summary>
        /// 特大スタイル
        /// </summary>
        public Style ExtraLargeMenuButtonStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 大スタイル
        /// </summary>
        public Style LargeMenuButtonStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 大スタイル(タッチ対応縦ボタン用)
        /// </summary>
        public Style LargeMenuButtonStyle2
        {
            get;
            set;
        }

        /// <summary>
        /// 中スタイル
        /// </summary>
        public Style MediumMenuButtonStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 小スタイル
        /// </summary>
        public Style SmallMenuButtonStyle
        {
            get;
            set;
        }

        /// <summary>
        /// カスタムスタイル
        /// </summary>
        public Style CustomMenuButtonStyle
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
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing needs a boxed MenuButtonSizeType or its underlying type; null or
                // another type throws and is caught below.
                switch ((MenuButtonSizeType)value)
                {
                    case MenuButtonSizeType.ExtraLarge:
                        return this.ExtraLargeMenuButtonStyle;
                    case MenuButtonSizeType.Large:
                        return this.LargeMenuButtonStyle;
                    case MenuButtonSizeType.Large2:
                        // Large2 maps to its own style, separate from Large, matching the separate
                        // Large2 width and height settings in the other converters.
                        return this.LargeMenuButtonStyle2;
                    case MenuButtonSizeType.Medium:
                        return this.MediumMenuButtonStyle;
                    case MenuButtonSizeType.Small:
                        return this.SmallMenuButtonStyle;
                    case MenuButtonSizeType.Custom:
                        return this.CustomMenuButtonStyle;
                    default:
                        // None and values outside the named cases fall through to the default
                        // style.
                        return this.DefaultMenuButtonStyle;
                }
            }
            catch (Exception)
            {
                // Null here is the same result an unassigned style gives, so callers cannot tell a
                // bad input from a missing style.
                return null;
            }
        }
    }
}
