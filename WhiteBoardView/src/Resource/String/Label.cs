/*
 * Accessors of the Label texts in the resource package WhiteBoard.View.Resource.String. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Label")]
    public static class Label
    {
        private const string Package = "WhiteBoard.View.Resource.String.Label";

        [Resource("AppName", Package + ".AppName")]
        public static string AppName { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AppName"); } }

        [Resource("ImageFileFilter", Package + ".ImageFileFilter")]
        public static string ImageFileFilter { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ImageFileFilter"); } }
    }
}
