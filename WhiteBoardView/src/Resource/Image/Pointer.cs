/*
 * Accessors of the Pointer pictures in the resource package WhiteBoard.View.Resource.Image. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.Image
{
    using System.Windows.Media.Imaging;
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Pointer")]
    public static class Pointer
    {
        private const string Package = "WhiteBoard.View.Resource.Image.Pointer";

        [Resource("Pointer_0101", Package + ".Pointer_0101")]
        public static BitmapImage Pointer_0101 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer_0101"); } }

        [Resource("Pointer_0102", Package + ".Pointer_0102")]
        public static BitmapImage Pointer_0102 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer_0102"); } }

        [Resource("Pointer_0201", Package + ".Pointer_0201")]
        public static BitmapImage Pointer_0201 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer_0201"); } }

        [Resource("Pointer_0202", Package + ".Pointer_0202")]
        public static BitmapImage Pointer_0202 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer_0202"); } }

        [Resource("Pointer_0301", Package + ".Pointer_0301")]
        public static BitmapImage Pointer_0301 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer_0301"); } }

        [Resource("Pointer_0302", Package + ".Pointer_0302")]
        public static BitmapImage Pointer_0302 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer_0302"); } }

        [Resource("Pointer_0401", Package + ".Pointer_0401")]
        public static BitmapImage Pointer_0401 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer_0401"); } }

        [Resource("Pointer_0402", Package + ".Pointer_0402")]
        public static BitmapImage Pointer_0402 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer_0402"); } }
    }
}
