/*
 * Event data for dragging page thumbnails as WPF routed events. One class is raised before a drag
 * begins and can be cancelled, one once it has begun, and one when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace WhiteBoard.View
{
    internal class ItemDragStartingEventArgs : RoutedEventArgs
    {
        public ItemDragStartingEventArgs(IList<PageThumbnailItemViewModel> items, RoutedEvent routedEvent) : base(routedEvent)
        {
            this.Items = items;
            this.Cancel = false;
        }

        public IList<PageThumbnailItemViewModel> Items { get; private set; }

        /// <summary>
        /// Starts false in the constructor, and any handler along the route may set it.
        /// </summary>
        public bool Cancel { get; set; }
    }

    internal class ItemDragStartedEventArgs : RoutedEventArgs
    {
        public ItemDragStartedEventArgs(IList<PageThumbnailItemViewModel> items, RoutedEvent routedEvent) : base(routedEvent)
        {
            this.Items = items;
        }

        public IList<PageThumbnailItemViewModel> Items { get; private set; }
    }

    internal class ItemDragCompletedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Items here is a non-generic IList, unlike the view-model lists carried by the two
        /// classes above.
        /// </summary>
        public ItemDragCompletedEventArgs(int index, IList items, RoutedEvent routedEvent) : base(routedEvent)
        {
            this.Index = index;
            this.Items = items;
        }

        public int Index { get; private set; }

        public IList Items { get; private set; }
    }
}
