using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// <see cref="MessageBoxImage"/>⇒<see cref="ImageSource"/>の変換クラスです。
    /// </summary>
    [ValueConversion(typeof(MessageBoxImage), typeof(ImageSource))]
    internal class IconImageSourceValueConverter : WpfApplicationFramework.View.ValueConverterBase
    {
        /// <summary>
        /// Standard Win32 IDI_ resource IDs for the predefined system icons.
        /// </summary>
        const int IDI_ASTERISK = 32516;
        const int IDI_EXCLAMATION = 32515;
        const int IDI_HAND = 32513;
        const int IDI_QUESTION = 32514;

        /// <summary>
        /// When hInstance is IntPtr.Zero, LoadIcon returns one of the system's predefined icons.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "LoadIcon")]
        private static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);

        /// <summary>
        /// Converts a MessageBoxImage into the matching system icon as an ImageSource. None,
        /// unsupported values and failures all give null.
        /// </summary>
        protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                MessageBoxImage sender = (MessageBoxImage)value;
                if (sender == MessageBoxImage.None)
                    return null;

                IntPtr hIcon = IntPtr.Zero;

                // LoadIcon
                int resourceId;
                // WPF aliases share values (Information = Asterisk, Warning = Exclamation, Error
                // and Stop = Hand), so those aliases map here too.
                switch (sender)
                {
                    case MessageBoxImage.Asterisk:
                        { resourceId = IDI_ASTERISK; }
                        break;
                    case MessageBoxImage.Exclamation:
                        { resourceId = IDI_EXCLAMATION; }
                        break;
                    case MessageBoxImage.Hand:
                        { resourceId = IDI_HAND; }
                        break;
                    case MessageBoxImage.Question:
                        { resourceId = IDI_QUESTION; }
                        break;
                    default:
                        return null;
                }
                hIcon = LoadIcon(IntPtr.Zero, new IntPtr(resourceId));
                // Int32Rect.Empty converts the whole icon at its native size.
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
