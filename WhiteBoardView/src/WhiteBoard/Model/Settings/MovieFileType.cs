namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// 録画ファイルの形式
    /// </summary>
    public enum MovieFileType
    {
        None,
        AVI,
        WMV,
    }
}
