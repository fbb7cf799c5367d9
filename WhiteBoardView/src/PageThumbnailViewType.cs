namespace WhiteBoard.View
{
    /// <summary>
    /// ページサムネイル一覧の表示状態です。
    /// </summary>
    internal enum PageThumbnailViewType
    {
        None,
        Normal,
        FullScreen,
    }
}
