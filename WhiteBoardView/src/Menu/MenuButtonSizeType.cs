namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// メニューボタンのサイズ種別
    /// </summary>
    internal enum MenuButtonSizeType
    {
        /// <summary>
        /// なし(0px)
        /// </summary>
        None,

        /// <summary>
        /// 小(20px)
        /// </summary>
        Small,

        /// <summary>
        /// 中(40px)
        /// </summary>
        Medium,

        /// <summary>
        /// 大(60px)
        /// </summary>
        Large,

        /// <summary>
        /// 大(幅60px、高さ48px)
        /// </summary>
        Large2,

        /// <summary>
        /// 特大(80px)
        /// </summary>
        ExtraLarge,

        /// <summary>
        /// アイコン画像のピクセルサイズ
        /// </summary>
        Custom,
    }
}
