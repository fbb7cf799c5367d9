/*
 * Loads standard Windows system icons by their predefined resource IDs through LoadIcon and
 * converts each one into a WPF BitmapSource. The named helpers each pass one of the IDI_ constants
 * to the general GetIcon method.
 */
namespace WpfApplicationFramework.View.Helper
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;


    public static class IconLoader
    {
        private const int IDI_APPLICATION = 32512;
        private const int IDI_HAND = 32513;
        private const int IDI_QUESTION = 32514;
        private const int IDI_EXCLAMATION = 32515;
        private const int IDI_ASTERISK = 32516;
        private const int IDI_WINLOGO = 32517;
        private const int IDI_SHIELD = 32518;

        [DllImport("user32.dll", EntryPoint = "LoadIcon")]
        private static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);

        public static BitmapSource GetIcon(int id)
        {
            // A null module handle makes LoadIcon pick from the predefined system icons.
            return GetIcon(IntPtr.Zero, id);
        }

        public static BitmapSource GetIcon(IntPtr hInstance, int id)
        {
            // The integer ID is passed in place of a name pointer, which is how LoadIcon accepts
            // numeric resource IDs.
            var hIcon = LoadIcon(hInstance, new IntPtr(id));
            // Int32Rect.Empty converts the whole icon at its own size; icons from LoadIcon are
            // shared system icons, so the handle is not destroyed here.
            return Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public static BitmapSource GetApplicationIcon() { return GetIcon(IDI_APPLICATION); }
        /// <summary>
        /// The information icon uses IDI_ASTERISK, and the error icon below uses IDI_HAND.
        /// </summary>
        public static BitmapSource GetInformationIcon() { return GetIcon(IDI_ASTERISK); }
        public static BitmapSource GetQuestionIcon() { return GetIcon(IDI_QUESTION); }
        public static BitmapSource GetWarningIcon() { return GetIcon(IDI_EXCLAMATION); }
        public static BitmapSource GetErrorIcon() { return GetIcon(IDI_HAND); }
        public static BitmapSource GetWinLogoIcon() { return GetIcon(IDI_WINLOGO); }
        public static BitmapSource GetShieldIcon() { return GetIcon(IDI_SHIELD); }

    }
}
