namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// PointerImageValueConverter に渡す MultiBinding の値の並び
    /// </summary>
    internal enum PointerImageValue
    {
        PenID,
        ButtonType,
        IsHighContrastMode,
    }
}
