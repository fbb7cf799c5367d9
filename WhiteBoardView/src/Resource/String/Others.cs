/*
 * Accessors of the Others texts in the resource package WhiteBoard.View.Resource.String. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Others")]
    public static class Others
    {
        private const string Package = "WhiteBoard.View.Resource.String.Others";

        [Resource("EULAFileName", Package + ".EULAFileName")]
        public static string EULAFileName { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".EULAFileName"); } }

        [Resource("ManualURL", Package + ".ManualURL")]
        public static string ManualURL { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ManualURL"); } }

        [Resource("ManualURLforPJ", Package + ".ManualURLforPJ")]
        public static string ManualURLforPJ { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ManualURLforPJ"); } }

        [Resource("NewVersionURL", Package + ".NewVersionURL")]
        public static string NewVersionURL { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NewVersionURL"); } }

        [Resource("NewVersionURLforPJ", Package + ".NewVersionURLforPJ")]
        public static string NewVersionURLforPJ { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NewVersionURLforPJ"); } }
    }
}
