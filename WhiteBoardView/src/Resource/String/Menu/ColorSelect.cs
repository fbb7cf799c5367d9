/*
 * Accessors of the ColorSelect texts in the resource package WhiteBoard.View.Resource.String.Menu. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.Menu
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("ColorSelect")]
    public static class ColorSelect
    {
        private const string Package = "WhiteBoard.View.Resource.String.Menu.ColorSelect";

        [Resource("BgdColor", Package + ".BgdColor")]
        public static string BgdColor { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".BgdColor"); } }
    }
}
