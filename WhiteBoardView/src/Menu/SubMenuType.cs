namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// サブメニューの種別
    /// </summary>
    internal enum SubMenuType
    {
        None,
        Color,
        ColorEx,
        File,
        Print,
        PowerPoint,
        Utility,
        AppAbout,
        Pointer,
        Thickness,
        Background,
        BackgroundColor,
        ShapeTool,
        PictureSave,
        PictureRegionSave,
        WindowCapture,
        ScreenCapture,
        GestureHelp,
    }
}
