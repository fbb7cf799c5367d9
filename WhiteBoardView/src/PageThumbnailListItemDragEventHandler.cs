namespace WhiteBoard.View
{
    internal delegate void ItemDragStartingEventHandler(object sender, ItemDragStartingEventArgs e);

    internal delegate void ItemDragStartedEventHandler(object sender, ItemDragStartedEventArgs e);

    internal delegate void ItemDragCompletedEventHandler(object sender, ItemDragCompletedEventArgs e);
}
