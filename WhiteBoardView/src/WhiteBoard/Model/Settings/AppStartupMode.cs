namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// 起動直後のモード
    /// </summary>
    public enum AppStartupMode
    {
        /// <summary>
        /// ホワイトボード(カラーボード)で起動
        /// </summary>
        WhiteBoard,

        /// <summary>
        /// デスクトップモードで起動
        /// </summary>
        Desktop,
    }
}
