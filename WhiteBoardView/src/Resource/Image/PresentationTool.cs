/*
 * Accessors of the PresentationTool pictures in the resource package WhiteBoard.View.Resource.Image. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.Image
{
    using System.Windows.Media.Imaging;
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("PresentationTool")]
    public static class PresentationTool
    {
        private const string Package = "WhiteBoard.View.Resource.Image.PresentationTool";

        [Resource("FadePen", Package + ".FadePen")]
        public static BitmapImage FadePen { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".FadePen"); } }

        [Resource("FadePenHL", Package + ".FadePenHL")]
        public static BitmapImage FadePenHL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".FadePenHL"); } }

        [Resource("FadePenHL_d", Package + ".FadePenHL_d")]
        public static BitmapImage FadePenHL_d { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".FadePenHL_d"); } }

        [Resource("FadePen_d", Package + ".FadePen_d")]
        public static BitmapImage FadePen_d { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".FadePen_d"); } }

        [Resource("Magnifier", Package + ".Magnifier")]
        public static BitmapImage Magnifier { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Magnifier"); } }

        [Resource("Magnifier_d", Package + ".Magnifier_d")]
        public static BitmapImage Magnifier_d { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Magnifier_d"); } }

        [Resource("Shade", Package + ".Shade")]
        public static BitmapImage Shade { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Shade"); } }

        [Resource("Shade_d", Package + ".Shade_d")]
        public static BitmapImage Shade_d { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Shade_d"); } }

        [Resource("SpotLight", Package + ".SpotLight")]
        public static BitmapImage SpotLight { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SpotLight"); } }

        [Resource("SpotLight_d", Package + ".SpotLight_d")]
        public static BitmapImage SpotLight_d { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SpotLight_d"); } }
    }
}
