/*
 * Line shape of the drawing model: it holds a start point, an end point and a tip style for each
 * end, and copies them when duplicated, after the shape base has copied its own state.
 */
using System.Windows;

//IDrawingObject->ILineDrawingObject->LineDrawingObject

namespace WhiteBoard.Model.DrawingObject
{

    class LineDrawingObject : ShapeDrawingObject, ILineDrawingObject
    {
        public LineDrawingObject() : base(ShapeType.Line) { }

        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);
            // The target must be a LineDrawingObject; any other type throws InvalidCastException
            // here.
            var newObject = (LineDrawingObject)content;
            newObject.StartPosition = StartPosition;
            newObject.EndPosition = EndPosition;
            newObject.StartTipStyle = StartTipStyle;
            newObject.EndTipStyle = EndTipStyle;
        }

        #region ILineDrawingObject

        public Point StartPosition { get; set; }
        public Point EndPosition { get; set; }

        public TipStyle StartTipStyle { get; set; }
        public TipStyle EndTipStyle { get; set; }
        #endregion

    }
}
