/*
 * Accessors of the MovieQuality texts in the resource package WhiteBoard.View.Resource.String.Setting. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.Setting
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("MovieQuality")]
    public static class MovieQuality
    {
        private const string Package = "WhiteBoard.View.Resource.String.Setting.MovieQuality";

        [Resource("High", Package + ".High")]
        public static string High { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".High"); } }

        [Resource("Long", Package + ".Long")]
        public static string Long { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Long"); } }

        [Resource("Standard", Package + ".Standard")]
        public static string Standard { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Standard"); } }
    }
}
