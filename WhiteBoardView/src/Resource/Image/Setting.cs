/*
 * Accessors of the Setting pictures in the resource package WhiteBoard.View.Resource.Image. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.Image
{
    using System.Windows.Media.Imaging;
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Setting")]
    public static class Setting
    {
        private const string Package = "WhiteBoard.View.Resource.Image.Setting";

        [Resource("PB1PenPicture", Package + ".PB1PenPicture")]
        public static BitmapImage PB1PenPicture { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PB1PenPicture"); } }

        [Resource("PB2PenPicture", Package + ".PB2PenPicture")]
        public static BitmapImage PB2PenPicture { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PB2PenPicture"); } }
    }
}
