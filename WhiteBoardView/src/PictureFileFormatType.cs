namespace WhiteBoard.View
{
    /// <summary>
    /// 画像保存のファイル形式です。
    /// </summary>
    internal enum PictureFileFormatType
    {
        None,
        JPEG,
        PNG,
        BMP,
    }
}
