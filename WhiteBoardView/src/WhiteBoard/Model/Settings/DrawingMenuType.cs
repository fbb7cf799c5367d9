namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// メインメニューの種類
    /// </summary>
    public enum DrawingMenuType
    {
        None,

        /// <summary>
        /// 簡易メニュー
        /// </summary>
        Simple,

        /// <summary>
        /// 簡易メニュー(高さの低い画面用)
        /// </summary>
        SimpleS,

        /// <summary>
        /// 標準メニュー
        /// </summary>
        Detail,

        /// <summary>
        /// 旧メニュー
        /// </summary>
        Legacy,
    }
}
