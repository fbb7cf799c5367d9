/*
 * Routed-event argument types and matching handler delegates for the start, progress and end of a
 * drag. Each carries the PenID of the pen that is dragging. Only the dragging arguments carry a
 * Position, which the raiser sets after construction.
 */
using System.Windows;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View.Menu
{
    class DragStartedEventArgs : RoutedEventArgs
    {
        public DragStartedEventArgs(PenID penId, RoutedEvent routedEvent) : base(routedEvent)
        {
            PenID = penId;
        }

        public PenID PenID { get; private set; }
    }

    class DragCompletedEventArgs : RoutedEventArgs
    {
        public DragCompletedEventArgs(PenID penId, RoutedEvent routedEvent) : base(routedEvent)
        {
            PenID = penId;
        }

        public PenID PenID { get; private set; }
    }

    class DraggingEventArgs : RoutedEventArgs
    {
        public DraggingEventArgs(PenID penId,RoutedEvent routedEvent) : base(routedEvent)
        {
            PenID = penId;
        }
      
        public PenID PenID { get; private set; }
      
        /// <summary>
        /// This is settable, unlike PenID, and no constructor sets it, so it reads 0 until it is
        /// assigned.
        /// </summary>
        public double Position { get; set; }
    }

    delegate void DragStartedEventHandler(object sender, DragStartedEventArgs e);

    delegate void DragCompletedEventHandler(object sender, DragCompletedEventArgs e);

    delegate void DraggingEventHandler(object sender, DraggingEventArgs e);
}
