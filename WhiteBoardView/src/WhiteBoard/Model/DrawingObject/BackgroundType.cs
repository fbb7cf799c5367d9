namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// ページ背景タイプ
    /// </summary>
    public enum BackgroundType
    {
        /// <summary>
        /// マスター背景に従う
        /// </summary>
        None,
        White,
        Green,
        Black,
        Transparent,
        Template,
        CustomColor,
        CustomPicture,
        Resource,
        Solid,
    }
}
