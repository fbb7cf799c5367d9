/*
 * Accessors of the DrawingObjectMenu texts in the resource package WhiteBoard.View.Resource.String.Menu. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.Menu
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("DrawingObjectMenu")]
    public static class DrawingObjectMenu
    {
        private const string Package = "WhiteBoard.View.Resource.String.Menu.DrawingObjectMenu";

        [Resource("CharRecognition", Package + ".CharRecognition")]
        public static string CharRecognition { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".CharRecognition"); } }

        [Resource("Copy", Package + ".Copy")]
        public static string Copy { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Copy"); } }

        [Resource("Cut", Package + ".Cut")]
        public static string Cut { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Cut"); } }

        [Resource("Delete", Package + ".Delete")]
        public static string Delete { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Delete"); } }

        [Resource("Duplicate", Package + ".Duplicate")]
        public static string Duplicate { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Duplicate"); } }

        [Resource("Grouping", Package + ".Grouping")]
        public static string Grouping { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Grouping"); } }

        [Resource("Lock", Package + ".Lock")]
        public static string Lock { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Lock"); } }

        [Resource("Paste", Package + ".Paste")]
        public static string Paste { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Paste"); } }

        [Resource("TextEdit", Package + ".TextEdit")]
        public static string TextEdit { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".TextEdit"); } }

        [Resource("Ungrouping", Package + ".Ungrouping")]
        public static string Ungrouping { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Ungrouping"); } }

        [ResourcePackage("LockMenu")]
        public static class LockMenu
        {
            private const string Package = "WhiteBoard.View.Resource.String.Menu.DrawingObjectMenu.LockMenu";

            [Resource("All", Package + ".All")]
            public static string All { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".All"); } }

            [Resource("MoveAndRotateEnable", Package + ".MoveAndRotateEnable")]
            public static string MoveAndRotateEnable { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".MoveAndRotateEnable"); } }

            [Resource("MoveEnable", Package + ".MoveEnable")]
            public static string MoveEnable { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".MoveEnable"); } }

            [Resource("None", Package + ".None")]
            public static string None { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".None"); } }
        }
    }
}
