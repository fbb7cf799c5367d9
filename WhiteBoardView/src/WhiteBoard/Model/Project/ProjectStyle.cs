namespace WhiteBoard.Model.Project
{
    /// <summary>
    /// プロジェクトの表示スタイル(プロジェクトファイルには名前で保存される)
    /// </summary>
    public enum ProjectStyle
    {
        /// <summary>
        /// 標準表示
        /// </summary>
        Standard,

        /// <summary>
        /// CUD(カラーユニバーサルデザイン)表示
        /// </summary>
        CUD,
    }
}
