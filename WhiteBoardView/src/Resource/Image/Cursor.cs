/*
 * Accessors of the Cursor pictures in the resource package WhiteBoard.View.Resource.Image. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.Image
{
    using System.Windows.Media.Imaging;
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Cursor")]
    public static class Cursor
    {
        private const string Package = "WhiteBoard.View.Resource.Image.Cursor";

        [Resource("Arrow", Package + ".Arrow")]
        public static BitmapImage Arrow { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Arrow"); } }

        [Resource("Beam2", Package + ".Beam2")]
        public static BitmapImage Beam2 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Beam2"); } }

        [Resource("Cross", Package + ".Cross")]
        public static BitmapImage Cross { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Cross"); } }

        [Resource("FadePen", Package + ".FadePen")]
        public static BitmapImage FadePen { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".FadePen"); } }

        [Resource("FadePenHL", Package + ".FadePenHL")]
        public static BitmapImage FadePenHL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".FadePenHL"); } }

        [Resource("Hand", Package + ".Hand")]
        public static BitmapImage Hand { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Hand"); } }

        [Resource("SizeAll", Package + ".SizeAll")]
        public static BitmapImage SizeAll { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SizeAll"); } }

        [Resource("SizeNESW", Package + ".SizeNESW")]
        public static BitmapImage SizeNESW { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SizeNESW"); } }

        [Resource("SizeNS", Package + ".SizeNS")]
        public static BitmapImage SizeNS { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SizeNS"); } }

        [Resource("SizeNWSE", Package + ".SizeNWSE")]
        public static BitmapImage SizeNWSE { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SizeNWSE"); } }

        [Resource("SizeWE", Package + ".SizeWE")]
        public static BitmapImage SizeWE { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SizeWE"); } }
    }
}
