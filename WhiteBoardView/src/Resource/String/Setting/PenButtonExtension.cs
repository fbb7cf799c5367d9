/*
 * Accessors of the PenButtonExtension texts in the resource package WhiteBoard.View.Resource.String.Setting. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.Setting
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("PenButtonExtension")]
    public static class PenButtonExtension
    {
        private const string Package = "WhiteBoard.View.Resource.String.Setting.PenButtonExtension";

        [Resource("ColorSetting", Package + ".ColorSetting")]
        public static string ColorSetting { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ColorSetting"); } }

        [Resource("None", Package + ".None")]
        public static string None { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".None"); } }

        [Resource("PageDown", Package + ".PageDown")]
        public static string PageDown { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PageDown"); } }

        [Resource("PageUp", Package + ".PageUp")]
        public static string PageUp { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PageUp"); } }

        [Resource("ZoomIn", Package + ".ZoomIn")]
        public static string ZoomIn { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ZoomIn"); } }

        [Resource("ZoomOut", Package + ".ZoomOut")]
        public static string ZoomOut { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ZoomOut"); } }
    }
}
