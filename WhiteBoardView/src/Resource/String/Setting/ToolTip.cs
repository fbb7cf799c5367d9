/*
 * Accessors of the ToolTip texts in the resource package WhiteBoard.View.Resource.String.Setting. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.Setting
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("ToolTip")]
    public static class ToolTip
    {
        private const string Package = "WhiteBoard.View.Resource.String.Setting.ToolTip";

        [Resource("PenInformation1", Package + ".PenInformation1")]
        public static string PenInformation1 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PenInformation1"); } }

        [Resource("PenInformation2", Package + ".PenInformation2")]
        public static string PenInformation2 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PenInformation2"); } }

        [Resource("PenInformationNoRemote", Package + ".PenInformationNoRemote")]
        public static string PenInformationNoRemote { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PenInformationNoRemote"); } }

        [Resource("PenInformationRemote", Package + ".PenInformationRemote")]
        public static string PenInformationRemote { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PenInformationRemote"); } }

        [Resource("PenName1", Package + ".PenName1")]
        public static string PenName1 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PenName1"); } }

        [Resource("PenName2", Package + ".PenName2")]
        public static string PenName2 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PenName2"); } }
    }
}
