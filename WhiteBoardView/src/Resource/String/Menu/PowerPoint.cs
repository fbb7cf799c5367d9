/*
 * Accessors of the PowerPoint texts in the resource package WhiteBoard.View.Resource.String.Menu. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.Menu
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("PowerPoint")]
    public static class PowerPoint
    {
        private const string Package = "WhiteBoard.View.Resource.String.Menu.PowerPoint";

        [Resource("NewFileOpen", Package + ".NewFileOpen")]
        public static string NewFileOpen { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NewFileOpen"); } }
    }
}
