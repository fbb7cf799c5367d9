namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// モード切替ボタンの切替先
    /// </summary>
    internal enum ModeChangeType
    {
        None,
        WhiteBoard,
        PowerPoint,
        Desktop,
    }
}
