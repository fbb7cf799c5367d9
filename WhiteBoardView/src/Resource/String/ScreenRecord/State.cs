/*
 * Accessors of the State texts in the resource package WhiteBoard.View.Resource.String.ScreenRecord. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.ScreenRecord
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("State")]
    public static class State
    {
        private const string Package = "WhiteBoard.View.Resource.String.ScreenRecord.State";

        [Resource("Paused", Package + ".Paused")]
        public static string Paused { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Paused"); } }

        [Resource("Running", Package + ".Running")]
        public static string Running { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Running"); } }

        [Resource("Stopped", Package + ".Stopped")]
        public static string Stopped { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Stopped"); } }
    }
}
