/*
 * Supplies the three one-way converters the message dialog's XAML uses for button text, button
 * visibility and the icon image. The two button converters take the dialog's MessageBoxButton
 * together with a ConverterParameter that names the slot, "Button1" to "Button3". This lets one
 * button set give a different text and visibility to each slot, with the texts read from
 * CheckMessageBox's static properties. The icon converter loads a stock system icon through user32
 * and wraps it as a BitmapSource. A failure returns an empty string, a collapsed visibility or
 * null instead of throwing, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// DataBindingのコンバータです。
    /// </summary>
    [ValueConversion(typeof(MessageBoxButton), typeof(string))]
    internal class ButtonTextValueConverter : IValueConverter
    {
        #region フィールド

        #endregion

        #region IValueConverter メンバ

        /// <summary>
        /// ソースから宛先へ値を渡す際に呼ばれます
        /// </summary>
        /// <param name="value">ソース</param>
        /// <param name="targetType">バインドされている宛先の型名</param>
        /// <param name="parameter">サブ値の情報</param>
        /// <param name="culture">Cultureの情報</param>
        /// <returns>宛先で使われる値</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The unboxing cast throws when the value is not a MessageBoxButton. The catch
                // below turns that into an empty text.
                var button = (MessageBoxButton)value;

                switch ((string)parameter)
                {
                    case "Button1":
                        // With YesNoCancel the slots read Yes, No and Cancel. With OKCancel they
                        // read OK and Cancel.
                        return ((button == MessageBoxButton.YesNo) || (button == MessageBoxButton.YesNoCancel)) ? CheckMessageBox.YesButtonText : CheckMessageBox.OKButtonText;
                    case "Button2":
                        return ((button == MessageBoxButton.YesNo) || (button == MessageBoxButton.YesNoCancel)) ? CheckMessageBox.NoButtonText : CheckMessageBox.CancelButtonText;
                    case "Button3":
                        return CheckMessageBox.CancelButtonText;
                }

                // A parameter that names no slot gives an empty text.
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 宛先からソースへ値を渡す際に呼ばれます
        /// </summary>
        /// <param name="value">宛先</param>
        /// <param name="targetType">バインドされている元の型</param>
        /// <param name="parameter">サブ値の情報</param>
        /// <param name="culture">Cultureの情報</param>
        /// <returns>元の値</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way, so converting back is refused.
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// DataBindingのコンバータです。
    /// </summary>
    [ValueConversion(typeof(MessageBoxButton), typeof(Visibility))]
    internal class ButtonVisibilityValueConverter : IValueConverter
    {
        #region フィールド

        #endregion

        #region IValueConverter メンバ

        /// <summary>
        /// ソースから宛先へ値を渡す際に呼ばれます
        /// </summary>
        /// <param name="value">ソース</param>
        /// <param name="targetType">バインドされている宛先の型名</param>
        /// <param name="parameter">サブ値の情報</param>
        /// <param name="culture">Cultureの情報</param>
        /// <returns>宛先で使われる値</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A value that is not a MessageBoxButton throws here and is caught below as
                // Collapsed.
                var button = (MessageBoxButton)value;

                switch ((string)parameter)
                {
                    case "Button1":
                        // Every button set has a first button, so slot 1 is always shown.
                        return Visibility.Visible;
                    case "Button2":
                        // Slot 2 is hidden only for OK. OKCancel, YesNo and YesNoCancel all show
                        // it.
                        return ((button == MessageBoxButton.OK) ? Visibility.Collapsed : Visibility.Visible);
                    case "Button3":
                        // Slot 3 appears only for YesNoCancel, so the other sets show at most two
                        // buttons.
                        return ((button == MessageBoxButton.YesNoCancel) ? Visibility.Visible : Visibility.Collapsed);
                }

                // A parameter that names no slot hides the button.
                return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 宛先からソースへ値を渡す際に呼ばれます
        /// </summary>
        /// <param name="value">宛先</param>
        /// <param name="targetType">バインドされている元の型</param>
        /// <param name="parameter">サブ値の情報</param>
        /// <param name="culture">Cultureの情報</param>
        /// <returns>元の値</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// IconのImageSourceを返却するコンバータです。
    /// </summary>
    [ValueConversion(typeof(MessageBoxImage), typeof(ImageSource))]
    internal class IconImageSourceValueConverter : IValueConverter
    {
        #region フィールド

        /// <summary>
        /// アスタリスク
        /// </summary>
        private const int IDI_ASTERISK = 32516;

        /// <summary>
        /// エクスクラメーション
        /// </summary>
        private const int IDI_EXCLAMATION = 32515;

        /// <summary>
        /// ハンド
        /// </summary>
        private const int IDI_HAND = 32513;

        /// <summary>
        /// クエッション
        /// </summary>
        private const int IDI_QUESTION = 32514;

        /// <summary>
        /// Called with a null instance handle and an integer resource id from the IDI_ constants,
        /// so a stock system icon is loaded.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);

        #endregion

        #region IValueConverter メンバ

        /// <summary>
        /// ソースから宛先へ値を渡す際に呼ばれます
        /// </summary>
        /// <param name="value">ソース</param>
        /// <param name="targetType">バインドされている宛先の型名</param>
        /// <param name="parameter">サブ値の情報</param>
        /// <param name="culture">Cultureの情報</param>
        /// <returns>宛先で使われる値</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                MessageBoxImage image = (MessageBoxImage)value;
                // No icon gives a null source, so the Image shows nothing and takes no space
                // beside the text.
                if (image == MessageBoxImage.None)
                {
                    return null;
                }

                var hIcon = IntPtr.Zero;
                int iconId;

                // MessageBoxImage's alias values share these cases: Information equals Asterisk,
                // Warning equals Exclamation, and Error and Stop equal Hand.
                switch (image)
                {
                    case MessageBoxImage.Asterisk:
                        iconId = IDI_ASTERISK;
                        break;
                    case MessageBoxImage.Exclamation:
                        iconId = IDI_EXCLAMATION;
                        break;
                    case MessageBoxImage.Hand:
                        iconId = IDI_HAND;
                        break;
                    case MessageBoxImage.Question:
                        iconId = IDI_QUESTION;
                        break;
                    default:
                        // Any other enum value gives no image.
                        return null;
                }

                hIcon = LoadIcon(IntPtr.Zero, new IntPtr(iconId));
                // Int32Rect.Empty takes the whole icon, and the empty size options keep its own
                // size, which suits Stretch="None" in the XAML.
                return Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Exception)
            {
                // A failure while loading or converting the icon gives a dialog without an icon
                // instead of an error.
                return null;
            }
        }

        /// <summary>
        /// 宛先からソースへ値を渡す際に呼ばれます
        /// </summary>
        /// <param name="value">宛先</param>
        /// <param name="targetType">バインドされている元の型</param>
        /// <param name="parameter">サブ値の情報</param>
        /// <param name="culture">Cultureの情報</param>
        /// <returns>元の値</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Icons are display-only, so converting back is refused.
            throw new NotSupportedException();
        }

        #endregion
    }
}
