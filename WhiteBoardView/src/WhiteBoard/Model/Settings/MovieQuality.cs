namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// 録画品質
    /// </summary>
    public enum MovieQuality
    {
        Default,

        /// <summary>
        /// 高品質(既定)
        /// </summary>
        High = Default,

        Standard,

        /// <summary>
        /// 長時間
        /// </summary>
        Long,
    }
}
