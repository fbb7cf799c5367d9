namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// メニューの表示位置
    /// </summary>
    public enum DrawingMenuPosition
    {
        None,
        Left,
        Right,
        Upper,
    }
}
