/*
 * Accessors of the File texts in the resource package WhiteBoard.View.Resource.String.Menu. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.Menu
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("File")]
    public static class File
    {
        private const string Package = "WhiteBoard.View.Resource.String.Menu.File";

        [Resource("LoadProject", Package + ".LoadProject")]
        public static string LoadProject { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".LoadProject"); } }

        [Resource("SaveAs", Package + ".SaveAs")]
        public static string SaveAs { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SaveAs"); } }

        [Resource("SaveAsProject", Package + ".SaveAsProject")]
        public static string SaveAsProject { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SaveAsProject"); } }

        [Resource("SaveImage", Package + ".SaveImage")]
        public static string SaveImage { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SaveImage"); } }

        [Resource("SaveImageFormat_BMP", Package + ".SaveImageFormat_BMP")]
        public static string SaveImageFormat_BMP { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SaveImageFormat_BMP"); } }

        [Resource("SaveImageFormat_JPEG", Package + ".SaveImageFormat_JPEG")]
        public static string SaveImageFormat_JPEG { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SaveImageFormat_JPEG"); } }

        [Resource("SavePDF_AllPage", Package + ".SavePDF_AllPage")]
        public static string SavePDF_AllPage { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SavePDF_AllPage"); } }

        [Resource("SavePDF_CurrentPage", Package + ".SavePDF_CurrentPage")]
        public static string SavePDF_CurrentPage { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SavePDF_CurrentPage"); } }
    }
}
