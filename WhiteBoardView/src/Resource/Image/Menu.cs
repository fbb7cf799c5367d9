/*
 * Accessors of the Menu pictures in the resource package WhiteBoard.View.Resource.Image. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.Image
{
    using System.Windows.Media.Imaging;
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Menu")]
    public static class Menu
    {
        private const string Package = "WhiteBoard.View.Resource.Image.Menu";

        [Resource("AllClear_L", Package + ".AllClear_L")]
        public static BitmapImage AllClear_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".AllClear_L"); } }

        [Resource("AllClear_XL", Package + ".AllClear_XL")]
        public static BitmapImage AllClear_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".AllClear_XL"); } }

        [Resource("BgdTemplate1_M", Package + ".BgdTemplate1_M")]
        public static BitmapImage BgdTemplate1_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".BgdTemplate1_M"); } }

        [Resource("BgdTemplate2_M", Package + ".BgdTemplate2_M")]
        public static BitmapImage BgdTemplate2_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".BgdTemplate2_M"); } }

        [Resource("BgdTemplate3_M", Package + ".BgdTemplate3_M")]
        public static BitmapImage BgdTemplate3_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".BgdTemplate3_M"); } }

        [Resource("BgdTransparent_M", Package + ".BgdTransparent_M")]
        public static BitmapImage BgdTransparent_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".BgdTransparent_M"); } }

        [Resource("ColorPalette_L", Package + ".ColorPalette_L")]
        public static BitmapImage ColorPalette_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".ColorPalette_L"); } }

        [Resource("ColorPalette_XL", Package + ".ColorPalette_XL")]
        public static BitmapImage ColorPalette_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".ColorPalette_XL"); } }

        [Resource("Desktop_L", Package + ".Desktop_L")]
        public static BitmapImage Desktop_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Desktop_L"); } }

        [Resource("Desktop_M", Package + ".Desktop_M")]
        public static BitmapImage Desktop_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Desktop_M"); } }

        [Resource("Desktop_XL", Package + ".Desktop_XL")]
        public static BitmapImage Desktop_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Desktop_XL"); } }

        [Resource("DetailMenuChange", Package + ".DetailMenuChange")]
        public static BitmapImage DetailMenuChange { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".DetailMenuChange"); } }

        [Resource("Exit_L", Package + ".Exit_L")]
        public static BitmapImage Exit_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Exit_L"); } }

        [Resource("Exit_XL", Package + ".Exit_XL")]
        public static BitmapImage Exit_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Exit_XL"); } }

        [Resource("File_L", Package + ".File_L")]
        public static BitmapImage File_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".File_L"); } }

        [Resource("File_XL", Package + ".File_XL")]
        public static BitmapImage File_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".File_XL"); } }

        [Resource("FocusS_M", Package + ".FocusS_M")]
        public static BitmapImage FocusS_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".FocusS_M"); } }

        [Resource("Focus_M", Package + ".Focus_M")]
        public static BitmapImage Focus_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Focus_M"); } }

        [Resource("HLMarker_L", Package + ".HLMarker_L")]
        public static BitmapImage HLMarker_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".HLMarker_L"); } }

        [Resource("HLMarker_XL", Package + ".HLMarker_XL")]
        public static BitmapImage HLMarker_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".HLMarker_XL"); } }

        [Resource("LineAndEllipse_L", Package + ".LineAndEllipse_L")]
        public static BitmapImage LineAndEllipse_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".LineAndEllipse_L"); } }

        [Resource("LineAndEllipse_XL", Package + ".LineAndEllipse_XL")]
        public static BitmapImage LineAndEllipse_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".LineAndEllipse_XL"); } }

        [Resource("Marker_L", Package + ".Marker_L")]
        public static BitmapImage Marker_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Marker_L"); } }

        [Resource("Marker_XL", Package + ".Marker_XL")]
        public static BitmapImage Marker_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Marker_XL"); } }

        [Resource("MenuTab_L", Package + ".MenuTab_L")]
        public static BitmapImage MenuTab_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".MenuTab_L"); } }

        [Resource("MenuTab_M", Package + ".MenuTab_M")]
        public static BitmapImage MenuTab_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".MenuTab_M"); } }

        [Resource("MenuTab_XL", Package + ".MenuTab_XL")]
        public static BitmapImage MenuTab_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".MenuTab_XL"); } }

        [Resource("MultiMode_L2", Package + ".MultiMode_L2")]
        public static BitmapImage MultiMode_L2 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".MultiMode_L2"); } }

        [Resource("MultiMode_XL", Package + ".MultiMode_XL")]
        public static BitmapImage MultiMode_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".MultiMode_XL"); } }

        [Resource("PageBack_L", Package + ".PageBack_L")]
        public static BitmapImage PageBack_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageBack_L"); } }

        [Resource("PageBack_M", Package + ".PageBack_M")]
        public static BitmapImage PageBack_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageBack_M"); } }

        [Resource("PageBack_XL", Package + ".PageBack_XL")]
        public static BitmapImage PageBack_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageBack_XL"); } }

        [Resource("PageNext_L", Package + ".PageNext_L")]
        public static BitmapImage PageNext_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageNext_L"); } }

        [Resource("PageNext_M", Package + ".PageNext_M")]
        public static BitmapImage PageNext_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageNext_M"); } }

        [Resource("PageNext_XL", Package + ".PageNext_XL")]
        public static BitmapImage PageNext_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageNext_XL"); } }

        [Resource("PageNext_d_L", Package + ".PageNext_d_L")]
        public static BitmapImage PageNext_d_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageNext_d_L"); } }

        [Resource("PageNext_d_M", Package + ".PageNext_d_M")]
        public static BitmapImage PageNext_d_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageNext_d_M"); } }

        [Resource("PageNext_d_XL", Package + ".PageNext_d_XL")]
        public static BitmapImage PageNext_d_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageNext_d_XL"); } }

        [Resource("PageThumbnailView_L", Package + ".PageThumbnailView_L")]
        public static BitmapImage PageThumbnailView_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageThumbnailView_L"); } }

        [Resource("PageThumbnailView_M", Package + ".PageThumbnailView_M")]
        public static BitmapImage PageThumbnailView_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageThumbnailView_M"); } }

        [Resource("PageThumbnailView_XL", Package + ".PageThumbnailView_XL")]
        public static BitmapImage PageThumbnailView_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PageThumbnailView_XL"); } }

        [Resource("PowerPointExit_L", Package + ".PowerPointExit_L")]
        public static BitmapImage PowerPointExit_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PowerPointExit_L"); } }

        [Resource("PowerPointExit_M", Package + ".PowerPointExit_M")]
        public static BitmapImage PowerPointExit_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PowerPointExit_M"); } }

        [Resource("PowerPointExit_XL", Package + ".PowerPointExit_XL")]
        public static BitmapImage PowerPointExit_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PowerPointExit_XL"); } }

        [Resource("PowerPointStart_L", Package + ".PowerPointStart_L")]
        public static BitmapImage PowerPointStart_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PowerPointStart_L"); } }

        [Resource("PowerPointStart_M", Package + ".PowerPointStart_M")]
        public static BitmapImage PowerPointStart_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PowerPointStart_M"); } }

        [Resource("PowerPointStart_XL", Package + ".PowerPointStart_XL")]
        public static BitmapImage PowerPointStart_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PowerPointStart_XL"); } }

        [Resource("Recorder2_L", Package + ".Recorder2_L")]
        public static BitmapImage Recorder2_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Recorder2_L"); } }

        [Resource("Recorder2_M", Package + ".Recorder2_M")]
        public static BitmapImage Recorder2_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Recorder2_M"); } }

        [Resource("Recorder2_XL", Package + ".Recorder2_XL")]
        public static BitmapImage Recorder2_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Recorder2_XL"); } }

        [Resource("Recorder_L", Package + ".Recorder_L")]
        public static BitmapImage Recorder_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Recorder_L"); } }

        [Resource("Recorder_M", Package + ".Recorder_M")]
        public static BitmapImage Recorder_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Recorder_M"); } }

        [Resource("Recorder_XL", Package + ".Recorder_XL")]
        public static BitmapImage Recorder_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Recorder_XL"); } }

        [Resource("Redo_L", Package + ".Redo_L")]
        public static BitmapImage Redo_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Redo_L"); } }

        [Resource("Redo_XL", Package + ".Redo_XL")]
        public static BitmapImage Redo_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Redo_XL"); } }

        [Resource("Redo_d_L", Package + ".Redo_d_L")]
        public static BitmapImage Redo_d_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Redo_d_L"); } }

        [Resource("Redo_d_XL", Package + ".Redo_d_XL")]
        public static BitmapImage Redo_d_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Redo_d_XL"); } }

        [Resource("Return_L", Package + ".Return_L")]
        public static BitmapImage Return_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Return_L"); } }

        [Resource("Return_M", Package + ".Return_M")]
        public static BitmapImage Return_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Return_M"); } }

        [Resource("Return_XL", Package + ".Return_XL")]
        public static BitmapImage Return_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Return_XL"); } }

        [Resource("Return_d_L", Package + ".Return_d_L")]
        public static BitmapImage Return_d_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Return_d_L"); } }

        [Resource("Return_d_M", Package + ".Return_d_M")]
        public static BitmapImage Return_d_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Return_d_M"); } }

        [Resource("Return_d_XL", Package + ".Return_d_XL")]
        public static BitmapImage Return_d_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Return_d_XL"); } }

        [Resource("Select_L", Package + ".Select_L")]
        public static BitmapImage Select_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Select_L"); } }

        [Resource("Select_XL", Package + ".Select_XL")]
        public static BitmapImage Select_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Select_XL"); } }

        [Resource("SimpleMenuChange", Package + ".SimpleMenuChange")]
        public static BitmapImage SimpleMenuChange { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SimpleMenuChange"); } }

        [Resource("SingleMode_L2", Package + ".SingleMode_L2")]
        public static BitmapImage SingleMode_L2 { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SingleMode_L2"); } }

        [Resource("SingleMode_XL", Package + ".SingleMode_XL")]
        public static BitmapImage SingleMode_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".SingleMode_XL"); } }

        [Resource("TextInsert_M", Package + ".TextInsert_M")]
        public static BitmapImage TextInsert_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".TextInsert_M"); } }

        [Resource("TextInsert_XL", Package + ".TextInsert_XL")]
        public static BitmapImage TextInsert_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".TextInsert_XL"); } }

        [Resource("Undo_L", Package + ".Undo_L")]
        public static BitmapImage Undo_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Undo_L"); } }

        [Resource("Undo_XL", Package + ".Undo_XL")]
        public static BitmapImage Undo_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Undo_XL"); } }

        [Resource("Undo_d_L", Package + ".Undo_d_L")]
        public static BitmapImage Undo_d_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Undo_d_L"); } }

        [Resource("Undo_d_XL", Package + ".Undo_d_XL")]
        public static BitmapImage Undo_d_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Undo_d_XL"); } }

        [Resource("WhiteBoard_L", Package + ".WhiteBoard_L")]
        public static BitmapImage WhiteBoard_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".WhiteBoard_L"); } }

        [Resource("WhiteBoard_M", Package + ".WhiteBoard_M")]
        public static BitmapImage WhiteBoard_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".WhiteBoard_M"); } }

        [Resource("WhiteBoard_XL", Package + ".WhiteBoard_XL")]
        public static BitmapImage WhiteBoard_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".WhiteBoard_XL"); } }

        [ResourcePackage("Pointer")]
        public static class Pointer
        {
            private const string Package = "WhiteBoard.View.Resource.Image.Menu.Pointer";

            [Resource("Pointer0101_L", Package + ".Pointer0101_L")]
            public static BitmapImage Pointer0101_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0101_L"); } }

            [Resource("Pointer0101_M", Package + ".Pointer0101_M")]
            public static BitmapImage Pointer0101_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0101_M"); } }

            [Resource("Pointer0101_XL", Package + ".Pointer0101_XL")]
            public static BitmapImage Pointer0101_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0101_XL"); } }

            [Resource("Pointer0102_L", Package + ".Pointer0102_L")]
            public static BitmapImage Pointer0102_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0102_L"); } }

            [Resource("Pointer0102_M", Package + ".Pointer0102_M")]
            public static BitmapImage Pointer0102_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0102_M"); } }

            [Resource("Pointer0102_XL", Package + ".Pointer0102_XL")]
            public static BitmapImage Pointer0102_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0102_XL"); } }

            [Resource("Pointer0201_L", Package + ".Pointer0201_L")]
            public static BitmapImage Pointer0201_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0201_L"); } }

            [Resource("Pointer0201_M", Package + ".Pointer0201_M")]
            public static BitmapImage Pointer0201_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0201_M"); } }

            [Resource("Pointer0201_XL", Package + ".Pointer0201_XL")]
            public static BitmapImage Pointer0201_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0201_XL"); } }

            [Resource("Pointer0202_L", Package + ".Pointer0202_L")]
            public static BitmapImage Pointer0202_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0202_L"); } }

            [Resource("Pointer0202_M", Package + ".Pointer0202_M")]
            public static BitmapImage Pointer0202_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0202_M"); } }

            [Resource("Pointer0202_XL", Package + ".Pointer0202_XL")]
            public static BitmapImage Pointer0202_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0202_XL"); } }

            [Resource("Pointer0301_L", Package + ".Pointer0301_L")]
            public static BitmapImage Pointer0301_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0301_L"); } }

            [Resource("Pointer0301_M", Package + ".Pointer0301_M")]
            public static BitmapImage Pointer0301_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0301_M"); } }

            [Resource("Pointer0301_XL", Package + ".Pointer0301_XL")]
            public static BitmapImage Pointer0301_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0301_XL"); } }

            [Resource("Pointer0302_L", Package + ".Pointer0302_L")]
            public static BitmapImage Pointer0302_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0302_L"); } }

            [Resource("Pointer0302_M", Package + ".Pointer0302_M")]
            public static BitmapImage Pointer0302_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0302_M"); } }

            [Resource("Pointer0302_XL", Package + ".Pointer0302_XL")]
            public static BitmapImage Pointer0302_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0302_XL"); } }

            [Resource("Pointer0401_L", Package + ".Pointer0401_L")]
            public static BitmapImage Pointer0401_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0401_L"); } }

            [Resource("Pointer0401_M", Package + ".Pointer0401_M")]
            public static BitmapImage Pointer0401_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0401_M"); } }

            [Resource("Pointer0401_XL", Package + ".Pointer0401_XL")]
            public static BitmapImage Pointer0401_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0401_XL"); } }

            [Resource("Pointer0402_L", Package + ".Pointer0402_L")]
            public static BitmapImage Pointer0402_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0402_L"); } }

            [Resource("Pointer0402_M", Package + ".Pointer0402_M")]
            public static BitmapImage Pointer0402_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0402_M"); } }

            [Resource("Pointer0402_XL", Package + ".Pointer0402_XL")]
            public static BitmapImage Pointer0402_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".Pointer0402_XL"); } }

            [Resource("PointerNone_L", Package + ".PointerNone_L")]
            public static BitmapImage PointerNone_L { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PointerNone_L"); } }

            [Resource("PointerNone_M", Package + ".PointerNone_M")]
            public static BitmapImage PointerNone_M { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PointerNone_M"); } }

            [Resource("PointerNone_XL", Package + ".PointerNone_XL")]
            public static BitmapImage PointerNone_XL { get { return ResourceDictionaryHelper.GetResource<BitmapImage>(Package + ".PointerNone_XL"); } }
        }
    }
}
