namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// プロジェクトの自動保存のタイミング
    /// </summary>
    public enum ProjectAutoSaveTiming
    {
        /// <summary>
        /// 自動保存しない
        /// </summary>
        None,

        /// <summary>
        /// ページ切り替え時
        /// </summary>
        PageChange,
    }
}
