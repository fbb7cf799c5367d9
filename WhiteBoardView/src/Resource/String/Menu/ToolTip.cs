/*
 * Accessors of the ToolTip texts in the resource package WhiteBoard.View.Resource.String.Menu. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String.Menu
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("ToolTip")]
    public static class ToolTip
    {
        private const string Package = "WhiteBoard.View.Resource.String.Menu.ToolTip";

        [Resource("Back", Package + ".Back")]
        public static string Back { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Back"); } }

        [Resource("ImageImport", Package + ".ImageImport")]
        public static string ImageImport { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ImageImport"); } }

        [Resource("Next", Package + ".Next")]
        public static string Next { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Next"); } }

        [Resource("PageBack", Package + ".PageBack")]
        public static string PageBack { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PageBack"); } }

        [Resource("PageNext", Package + ".PageNext")]
        public static string PageNext { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PageNext"); } }

        [Resource("ReturnToTop", Package + ".ReturnToTop")]
        public static string ReturnToTop { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ReturnToTop"); } }

        [ResourcePackage("BgdSelect")]
        public static class BgdSelect
        {
            private const string Package = "WhiteBoard.View.Resource.String.Menu.ToolTip.BgdSelect";

            [Resource("Aqua", Package + ".Aqua")]
            public static string Aqua { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Aqua"); } }

            [Resource("Black", Package + ".Black")]
            public static string Black { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Black"); } }

            [Resource("Blue", Package + ".Blue")]
            public static string Blue { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Blue"); } }

            [Resource("Fuchsia", Package + ".Fuchsia")]
            public static string Fuchsia { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Fuchsia"); } }

            [Resource("Gray", Package + ".Gray")]
            public static string Gray { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Gray"); } }

            [Resource("Green", Package + ".Green")]
            public static string Green { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Green"); } }

            [Resource("Lime", Package + ".Lime")]
            public static string Lime { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Lime"); } }

            [Resource("Maroon", Package + ".Maroon")]
            public static string Maroon { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Maroon"); } }

            [Resource("Navy", Package + ".Navy")]
            public static string Navy { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Navy"); } }

            [Resource("Olive", Package + ".Olive")]
            public static string Olive { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Olive"); } }

            [Resource("Orange", Package + ".Orange")]
            public static string Orange { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Orange"); } }

            [Resource("Purple", Package + ".Purple")]
            public static string Purple { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Purple"); } }

            [Resource("Red", Package + ".Red")]
            public static string Red { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Red"); } }

            [Resource("Silver", Package + ".Silver")]
            public static string Silver { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Silver"); } }

            [Resource("SkyBlue", Package + ".SkyBlue")]
            public static string SkyBlue { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SkyBlue"); } }

            [Resource("Teal", Package + ".Teal")]
            public static string Teal { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Teal"); } }

            [Resource("White", Package + ".White")]
            public static string White { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".White"); } }

            [Resource("Yellow", Package + ".Yellow")]
            public static string Yellow { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Yellow"); } }
        }

        [ResourcePackage("Color")]
        public static class Color
        {
            private const string Package = "WhiteBoard.View.Resource.String.Menu.ToolTip.Color";

            [Resource("Others", Package + ".Others")]
            public static string Others { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".Others"); } }
        }
    }
}
