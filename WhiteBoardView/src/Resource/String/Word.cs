/*
 * Accessors of the Word texts in the resource package WhiteBoard.View.Resource.String. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Word")]
    public static class Word
    {
        private const string Package = "WhiteBoard.View.Resource.String.Word";

        [Resource("BMPFile", Package + ".BMPFile")]
        public static string BMPFile { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".BMPFile"); } }

        [Resource("JPEGFile", Package + ".JPEGFile")]
        public static string JPEGFile { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".JPEGFile"); } }

        [Resource("PDFFile", Package + ".PDFFile")]
        public static string PDFFile { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PDFFile"); } }

        [Resource("PNGFile", Package + ".PNGFile")]
        public static string PNGFile { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PNGFile"); } }

        [Resource("PPTFile", Package + ".PPTFile")]
        public static string PPTFile { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PPTFile"); } }

        [Resource("ProjectFile", Package + ".ProjectFile")]
        public static string ProjectFile { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ProjectFile"); } }

        [ResourcePackage("Language")]
        public static class Language
        {
            private const string Package = "WhiteBoard.View.Resource.String.Word.Language";

            [Resource("Chinese", Package + ".Chinese")]
            public static string Chinese { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Chinese"); } }

            [Resource("English", Package + ".English")]
            public static string English { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".English"); } }

            [Resource("French", Package + ".French")]
            public static string French { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".French"); } }

            [Resource("German", Package + ".German")]
            public static string German { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".German"); } }

            [Resource("Italian", Package + ".Italian")]
            public static string Italian { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Italian"); } }

            [Resource("Japanese", Package + ".Japanese")]
            public static string Japanese { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Japanese"); } }

            [Resource("Russian", Package + ".Russian")]
            public static string Russian { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Russian"); } }

            [Resource("Spanish", Package + ".Spanish")]
            public static string Spanish { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Spanish"); } }
        }
    }
}
