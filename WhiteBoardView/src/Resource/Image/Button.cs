/*
 * Accessors of the Button pictures in the resource package WhiteBoard.View.Resource.Image. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.Image
{
    using System.Windows.Media.Imaging;
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Button")]
    public static class Button
    {
        private const string Package = "WhiteBoard.View.Resource.Image.Button";

        [Resource("Keyboard", Package + ".Keyboard")]
        public static BitmapImage Keyboard { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Keyboard"); } }

        [Resource("Keyboard_d", Package + ".Keyboard_d")]
        public static BitmapImage Keyboard_d { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Keyboard_d"); } }

        [Resource("ObjectContextMenu", Package + ".ObjectContextMenu")]
        public static BitmapImage ObjectContextMenu { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".ObjectContextMenu"); } }

        [Resource("ObjectContextMenu2", Package + ".ObjectContextMenu2")]
        public static BitmapImage ObjectContextMenu2 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".ObjectContextMenu2"); } }
    }
}
