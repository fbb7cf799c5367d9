namespace WhiteBoard.View
{
    /// <summary>
    /// 画面キャプチャの出力先(MainWindow と ScreenCaptureDialog が使う)
    /// </summary>
    internal enum ScreenCaptureSinkType
    {
        None,
        NewPage,
        CurrentPage,
        Clipboard,
        FileJPEG,
        FileBMP,
    }
}
