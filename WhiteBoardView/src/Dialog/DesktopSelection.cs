namespace WhiteBoard.View
{
    /// <summary>
    /// RegionSelectCanvas でデスクトップから選ぶ対象
    /// </summary>
    internal enum DesktopSelectionMode
    {
        /// <summary>
        /// 選択しない
        /// </summary>
        None,

        /// <summary>
        /// ウィンドウ(子ウィンドウを含む)
        /// </summary>
        Window,

        /// <summary>
        /// トップレベルウィンドウ
        /// </summary>
        TopWindow,

        /// <summary>
        /// 矩形領域
        /// </summary>
        Region,
    }

    /// <summary>
    /// デスクトップのウィンドウ選択完了イベントを処理するメソッド
    /// </summary>
    internal delegate void DesktopWindowSelectedEventHandler(object sender, DesktopWindowSelectedEventArgs e);

    /// <summary>
    /// デスクトップの領域選択完了イベントを処理するメソッド
    /// </summary>
    internal delegate void DesktopRegionSelectedEventHandler(object sender, DesktopRegionSelectedEventArgs e);
}
