/*
 * Accessors of the Message texts in the resource package WhiteBoard.View.Resource.String. Each property reads its
 * key (the package name and the property name) through ResourceDictionaryHelper, which asks the application
 * service's resource dictionary (the files under the Resource folder beside the exe) and gives null when missing.
 */
namespace WhiteBoard.View.Resource.String
{
    using WpfApplicationFramework.Service.Application;

    [ResourcePackage("Message")]
    public static class Message
    {
        private const string Package = "WhiteBoard.View.Resource.String.Message";

        [Resource("AskAppExit", Package + ".AskAppExit")]
        public static string AskAppExit { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskAppExit"); } }

        [Resource("AskAppRestartToReturnCudDisabled", Package + ".AskAppRestartToReturnCudDisabled")]
        public static string AskAppRestartToReturnCudDisabled { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskAppRestartToReturnCudDisabled"); } }

        [Resource("AskAppRestartToReturnCudEnabled", Package + ".AskAppRestartToReturnCudEnabled")]
        public static string AskAppRestartToReturnCudEnabled { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskAppRestartToReturnCudEnabled"); } }

        [Resource("AskAppRestartWithCudDisabled", Package + ".AskAppRestartWithCudDisabled")]
        public static string AskAppRestartWithCudDisabled { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskAppRestartWithCudDisabled"); } }

        [Resource("AskAppRestartWithCudEnabled", Package + ".AskAppRestartWithCudEnabled")]
        public static string AskAppRestartWithCudEnabled { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskAppRestartWithCudEnabled"); } }

        [Resource("AskAutoSaveLoading", Package + ".AskAutoSaveLoading")]
        public static string AskAutoSaveLoading { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskAutoSaveLoading"); } }

        [Resource("AskAutoSaveProjectSave", Package + ".AskAutoSaveProjectSave")]
        public static string AskAutoSaveProjectSave { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskAutoSaveProjectSave"); } }

        [Resource("AskDeleteCurrentPage", Package + ".AskDeleteCurrentPage")]
        public static string AskDeleteCurrentPage { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskDeleteCurrentPage"); } }

        [Resource("AskLoadCudProject", Package + ".AskLoadCudProject")]
        public static string AskLoadCudProject { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskLoadCudProject"); } }

        [Resource("AskLoadStandardProject", Package + ".AskLoadStandardProject")]
        public static string AskLoadStandardProject { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskLoadStandardProject"); } }

        [Resource("AskMovieRecordingEnd", Package + ".AskMovieRecordingEnd")]
        public static string AskMovieRecordingEnd { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskMovieRecordingEnd"); } }

        [Resource("AskPageClear", Package + ".AskPageClear")]
        public static string AskPageClear { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskPageClear"); } }

        [Resource("AskReadOnlyPresentationOpen2", Package + ".AskReadOnlyPresentationOpen2")]
        public static string AskReadOnlyPresentationOpen2 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskReadOnlyPresentationOpen2"); } }

        [Resource("AskRegionPictureSave", Package + ".AskRegionPictureSave")]
        public static string AskRegionPictureSave { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskRegionPictureSave"); } }

        [Resource("AskSave", Package + ".AskSave")]
        public static string AskSave { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskSave"); } }

        [Resource("AskSaveAndAppRestartWithCudDisabled", Package + ".AskSaveAndAppRestartWithCudDisabled")]
        public static string AskSaveAndAppRestartWithCudDisabled { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskSaveAndAppRestartWithCudDisabled"); } }

        [Resource("AskSaveAndAppRestartWithCudEnabled", Package + ".AskSaveAndAppRestartWithCudEnabled")]
        public static string AskSaveAndAppRestartWithCudEnabled { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskSaveAndAppRestartWithCudEnabled"); } }

        [Resource("AskSlideShowExit", Package + ".AskSlideShowExit")]
        public static string AskSlideShowExit { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".AskSlideShowExit"); } }

        [Resource("FileSaved", Package + ".FileSaved")]
        public static string FileSaved { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".FileSaved"); } }

        [Resource("PleaseWait", Package + ".PleaseWait")]
        public static string PleaseWait { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PleaseWait"); } }

        [ResourcePackage("Error")]
        public static class Error
        {
            private const string Package = "WhiteBoard.View.Resource.String.Message.Error";

            [Resource("CannotPageAddMaxCount_032", Package + ".CannotPageAddMaxCount_032")]
            public static string CannotPageAddMaxCount_032 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".CannotPageAddMaxCount_032"); } }

            [Resource("ChangeSaveFolder_006", Package + ".ChangeSaveFolder_006")]
            public static string ChangeSaveFolder_006 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ChangeSaveFolder_006"); } }

            [Resource("FileLoadFailed_009", Package + ".FileLoadFailed_009")]
            public static string FileLoadFailed_009 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".FileLoadFailed_009"); } }

            [Resource("FileLoadFailed_OutOfMemory_025", Package + ".FileLoadFailed_OutOfMemory_025")]
            public static string FileLoadFailed_OutOfMemory_025 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".FileLoadFailed_OutOfMemory_025"); } }

            [Resource("FileNotFound_010", Package + ".FileNotFound_010")]
            public static string FileNotFound_010 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".FileNotFound_010"); } }

            [Resource("FilePathTooLong_022", Package + ".FilePathTooLong_022")]
            public static string FilePathTooLong_022 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".FilePathTooLong_022"); } }

            [Resource("FileSaveFailed", Package + ".FileSaveFailed")]
            public static string FileSaveFailed { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".FileSaveFailed"); } }

            [Resource("ImageLoadCapacityOver_046", Package + ".ImageLoadCapacityOver_046")]
            public static string ImageLoadCapacityOver_046 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ImageLoadCapacityOver_046"); } }

            [Resource("ImagePasteCapacityOver_047", Package + ".ImagePasteCapacityOver_047")]
            public static string ImagePasteCapacityOver_047 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ImagePasteCapacityOver_047"); } }

            [Resource("InvalidDocumentSaveFolder", Package + ".InvalidDocumentSaveFolder")]
            public static string InvalidDocumentSaveFolder { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".InvalidDocumentSaveFolder"); } }

            [Resource("MailCreationFailed_048", Package + ".MailCreationFailed_048")]
            public static string MailCreationFailed_048 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".MailCreationFailed_048"); } }

            [Resource("MovieRecordingNoDrive_039", Package + ".MovieRecordingNoDrive_039")]
            public static string MovieRecordingNoDrive_039 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".MovieRecordingNoDrive_039"); } }

            [Resource("MovieRecordingNoFreeSpace_035", Package + ".MovieRecordingNoFreeSpace_035")]
            public static string MovieRecordingNoFreeSpace_035 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".MovieRecordingNoFreeSpace_035"); } }

            [Resource("MovieRecordingRunningError_036", Package + ".MovieRecordingRunningError_036")]
            public static string MovieRecordingRunningError_036 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".MovieRecordingRunningError_036"); } }

            [Resource("MovieRecordingStopLimitFileSize_043", Package + ".MovieRecordingStopLimitFileSize_043")]
            public static string MovieRecordingStopLimitFileSize_043 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".MovieRecordingStopLimitFileSize_043"); } }

            [Resource("MovieRecordingStopNoFreeSpace_042", Package + ".MovieRecordingStopNoFreeSpace_042")]
            public static string MovieRecordingStopNoFreeSpace_042 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".MovieRecordingStopNoFreeSpace_042"); } }

            [Resource("NotEnoughFreeSpace_007", Package + ".NotEnoughFreeSpace_007")]
            public static string NotEnoughFreeSpace_007 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NotEnoughFreeSpace_007"); } }

            [Resource("NotFoundDrawingObject_005", Package + ".NotFoundDrawingObject_005")]
            public static string NotFoundDrawingObject_005 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NotFoundDrawingObject_005"); } }

            [Resource("NotFoundMailer_011", Package + ".NotFoundMailer_011")]
            public static string NotFoundMailer_011 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NotFoundMailer_011"); } }

            [Resource("NotFoundSupportPowerPoint_014", Package + ".NotFoundSupportPowerPoint_014")]
            public static string NotFoundSupportPowerPoint_014 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NotFoundSupportPowerPoint_014"); } }

            [Resource("NotFoundVisibleSlide_030", Package + ".NotFoundVisibleSlide_030")]
            public static string NotFoundVisibleSlide_030 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NotFoundVisibleSlide_030"); } }

            [Resource("NotSupportedOS_003", Package + ".NotSupportedOS_003")]
            public static string NotSupportedOS_003 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NotSupportedOS_003"); } }

            [Resource("NotSupportedResolution_004", Package + ".NotSupportedResolution_004")]
            public static string NotSupportedResolution_004 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NotSupportedResolution_004"); } }

            [Resource("PSNAppRunning_002", Package + ".PSNAppRunning_002")]
            public static string PSNAppRunning_002 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PSNAppRunning_002"); } }

            [Resource("PairingToolLaunchFailed_020", Package + ".PairingToolLaunchFailed_020")]
            public static string PairingToolLaunchFailed_020 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PairingToolLaunchFailed_020"); } }

            [Resource("PictureResolutionTooLarge_021", Package + ".PictureResolutionTooLarge_021")]
            public static string PictureResolutionTooLarge_021 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PictureResolutionTooLarge_021"); } }

            [Resource("PictureResolutionTooLarge_045", Package + ".PictureResolutionTooLarge_045")]
            public static string PictureResolutionTooLarge_045 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PictureResolutionTooLarge_045"); } }

            [Resource("PowerPointDifferentSlide", Package + ".PowerPointDifferentSlide")]
            public static string PowerPointDifferentSlide { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PowerPointDifferentSlide"); } }

            [Resource("PowerPointImagePasteProhibit_040", Package + ".PowerPointImagePasteProhibit_040")]
            public static string PowerPointImagePasteProhibit_040 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PowerPointImagePasteProhibit_040"); } }

            [Resource("PowerPointInvalidStateChanged_018", Package + ".PowerPointInvalidStateChanged_018")]
            public static string PowerPointInvalidStateChanged_018 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PowerPointInvalidStateChanged_018"); } }

            [Resource("PowerPointNotWritablePresentation_031", Package + ".PowerPointNotWritablePresentation_031")]
            public static string PowerPointNotWritablePresentation_031 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PowerPointNotWritablePresentation_031"); } }

            [Resource("PowerPointSaveFailed_019", Package + ".PowerPointSaveFailed_019")]
            public static string PowerPointSaveFailed_019 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PowerPointSaveFailed_019"); } }

            [Resource("PrintFailed_013", Package + ".PrintFailed_013")]
            public static string PrintFailed_013 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PrintFailed_013"); } }

            [Resource("ProjectFileNewerVersion_041", Package + ".ProjectFileNewerVersion_041")]
            public static string ProjectFileNewerVersion_041 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ProjectFileNewerVersion_041"); } }

            [Resource("RectangleCaptureFailed_033", Package + ".RectangleCaptureFailed_033")]
            public static string RectangleCaptureFailed_033 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".RectangleCaptureFailed_033"); } }

            [Resource("RectangleRecordFailed_034", Package + ".RectangleRecordFailed_034")]
            public static string RectangleRecordFailed_034 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".RectangleRecordFailed_034"); } }

            [Resource("ResolutionChangedAppExit_023", Package + ".ResolutionChangedAppExit_023")]
            public static string ResolutionChangedAppExit_023 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ResolutionChangedAppExit_023"); } }

            [Resource("SaveFolderCannotWriteFile_044", Package + ".SaveFolderCannotWriteFile_044")]
            public static string SaveFolderCannotWriteFile_044 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SaveFolderCannotWriteFile_044"); } }

            [Resource("SaveFolderNotFound_008", Package + ".SaveFolderNotFound_008")]
            public static string SaveFolderNotFound_008 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SaveFolderNotFound_008"); } }

            [Resource("ScreenCaptureFailed_049", Package + ".ScreenCaptureFailed_049")]
            public static string ScreenCaptureFailed_049 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ScreenCaptureFailed_049"); } }

            [Resource("SlideShowAlreadyStarted_016", Package + ".SlideShowAlreadyStarted_016")]
            public static string SlideShowAlreadyStarted_016 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SlideShowAlreadyStarted_016"); } }

            [Resource("SlideShowStartupFailed_015", Package + ".SlideShowStartupFailed_015")]
            public static string SlideShowStartupFailed_015 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".SlideShowStartupFailed_015"); } }

            [Resource("WebBrowserLaunchFailed_050", Package + ".WebBrowserLaunchFailed_050")]
            public static string WebBrowserLaunchFailed_050 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".WebBrowserLaunchFailed_050"); } }
        }

        [ResourcePackage("Warning")]
        public static class Warning
        {
            private const string Package = "WhiteBoard.View.Resource.String.Message.Warning";

            [Resource("NotFoundSupportedDevice", Package + ".NotFoundSupportedDevice")]
            public static string NotFoundSupportedDevice { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".NotFoundSupportedDevice"); } }

            [Resource("PSNAppInstalled", Package + ".PSNAppInstalled")]
            public static string PSNAppInstalled { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PSNAppInstalled"); } }

            [Resource("PairingToolLaunch", Package + ".PairingToolLaunch")]
            public static string PairingToolLaunch { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PairingToolLaunch"); } }

            [Resource("PresentationEdited", Package + ".PresentationEdited")]
            public static string PresentationEdited { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PresentationEdited"); } }

            [Resource("PresentationReadOnly", Package + ".PresentationReadOnly")]
            public static string PresentationReadOnly { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".PresentationReadOnly"); } }

            [Resource("ProjectorConnected", Package + ".ProjectorConnected")]
            public static string ProjectorConnected { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".ProjectorConnected"); } }

            [Resource("RecordingFileSystem", Package + ".RecordingFileSystem")]
            public static string RecordingFileSystem { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".RecordingFileSystem"); } }

            [Resource("RecordingFolderAccessDenied2", Package + ".RecordingFolderAccessDenied2")]
            public static string RecordingFolderAccessDenied2 { get { return ResourceDictionaryHelper.GetResource<string>(Package + ".RecordingFolderAccessDenied2"); } }
        }
    }
}
