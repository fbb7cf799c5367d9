namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// ペンのボタンに割り当てる機能
    /// </summary>
    public enum PenButtonExtensionType
    {
        None,
        PageUp,
        PageDown,
        ZoomIn,
        ZoomOut,
        ColorSetting,
    }
}
