namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画ボードタイプ
    /// </summary>
    public enum DrawingBoardType
    {
        None,
        Color,
        Desktop,
        PowerPoint,
    }
}
