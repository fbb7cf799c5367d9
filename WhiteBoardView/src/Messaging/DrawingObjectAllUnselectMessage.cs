/*
 * An interaction message asking the receiver to deselect all drawing objects. It carries an
 * optional PenID and a list of view models to exclude, both stored as dependency properties so
 * XAML can bind them.
 */
using System.Collections.Generic;
using System.Windows;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View.Messaging
{
    class DrawingObjectAllUnselectMessage : WpfApplicationFramework.Messaging.InteractionMessage
    {
        /// <summary>
        /// Every overload passes through to the two-argument constructor, with null standing in for
        /// any pen ID or message key that is left out.
        /// </summary>
        public DrawingObjectAllUnselectMessage() : this(null, null) { }
        public DrawingObjectAllUnselectMessage(string messageKey) : this(null, messageKey) { }
        public DrawingObjectAllUnselectMessage(PenID? penId) : this(penId, null) { }
        public DrawingObjectAllUnselectMessage(PenID? penId, string messageKey) : base(messageKey)
        {
            PenID = penId;
        }

        /// <summary>
        /// Freezable cloning creates its new instance here; the constructor carries over PenID and
        /// MessageKey.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DrawingObjectAllUnselectMessage(PenID, MessageKey);
        }

        /// <summary>
        /// The property is nullable, and its default of null means no pen is given.
        /// </summary>
        public static readonly DependencyProperty PenIDProperty = DependencyProperty.Register("PenID", typeof(PenID?), typeof(DrawingObjectAllUnselectMessage), new UIPropertyMetadata(null));

        public PenID? PenID
        {
            get { return (PenID?)GetValue(PenIDProperty); }
            set { SetValue(PenIDProperty, value); }
        }

        /// <summary>
        /// The default is null, so no list is present until one is set or bound.
        /// </summary>
        public static readonly DependencyProperty ExclusionDrawingObjectsProperty = DependencyProperty.Register("ExclusionDrawingObjects", typeof(IList<DrawingObjectViewModel>), typeof(DrawingObjectAllUnselectMessage), new UIPropertyMetadata(null));

        public IList<DrawingObjectViewModel> ExclusionDrawingObjects
        {
            get { return (IList<DrawingObjectViewModel>)GetValue(ExclusionDrawingObjectsProperty); }
            set { SetValue(ExclusionDrawingObjectsProperty, value); }
        }
    }
}
