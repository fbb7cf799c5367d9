/*
 * Adds IsShape to DrawingAttributeType: it is true only for Line, Rectangle, Ellipse and Triangle.
 */
using System;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View {

    internal static class DrawingAttributeTypeExtensions {

        public static Boolean IsShape(this DrawingAttributeType type) {
            // OvalCallout and RightTriangle return false here even though their attribute classes
            // derive from ShapeDrawingAttribute.
            return type == DrawingAttributeType.Line ||
                type == DrawingAttributeType.Rectangle ||
                type == DrawingAttributeType.Ellipse ||
                type == DrawingAttributeType.Triangle;
        }
    }
}
