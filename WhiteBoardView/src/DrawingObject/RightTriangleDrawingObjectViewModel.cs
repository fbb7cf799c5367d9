/*
 * Supplies the geometry and selection handles of a right-triangle shape. OnGetGraphicsPath builds
 * the triangle from a bounding rectangle and transforms it for rotation, magnification and offset.
 * OnGetSelectionBounds derives the selection rectangle and places context-menu, resize and rotate
 * handles around it, adding the resize and rotate handles only when those actions are enabled.
 * FillColor and CornerRadius read and write the underlying drawing object through
 * PathDrawingObject.
 */
using System.Drawing.Drawing2D;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using Point = System.Drawing.Point;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework;
using WpfApplicationFramework.View;

using WV = System.Windows.Vector;

namespace WhiteBoard.View.DrawingObject
{
    internal class RightTriangleDrawingObjectViewModel : ShapeDrawingObjectViewModel
    {
        public RightTriangleDrawingObjectViewModel()
            : base(DrawingObjectFactory.CreateShapeDrawingObject(ShapeType.RightTriangle))
        {
        }

        public RightTriangleDrawingObjectViewModel(IRightTriangleDrawingObject drawObj)
            : base(drawObj)
        {
        }

        protected internal override void OnGetGraphicsPath(GraphicsPath graphPath, WV? trans, Size? scale, double? angle,
                                                           System.Windows.Point? offset, double magnification, Rect? bounds,
                                                           float outlineMargin, float outlineMargin2)
        {
            if (!bounds.HasValue)
            {
                bounds = Bounds;    // GetBoundsを使うとrecursionになる
            }

            // Vertices run top-left, bottom-right, bottom-left, putting the right angle at
            // bottom-left. Position and size are truncated separately: X 10.7 with Width 20.6
            // gives a right edge of 10 + 20 = 30.
            Point[] ptArray = new Point[3];
            ptArray[0].X = (int)bounds.Value.X;
            ptArray[0].Y = (int)bounds.Value.Y;
            ptArray[1].X = (int)bounds.Value.X + (int)bounds.Value.Width;
            ptArray[1].Y = (int)bounds.Value.Y + (int)bounds.Value.Height;
            ptArray[2].X = (int)bounds.Value.X;
            ptArray[2].Y = (int)bounds.Value.Y + (int)bounds.Value.Height;

            graphPath.AddPolygon(ptArray);

            // GDI+ Matrix calls prepend by default, so points take these steps in reverse: rotate
            // about the center, scale by magnification, then subtract the offset in scaled units.
            // For example, with no rotation, magnification 2 and offset (50, 0), the point (100,
            // 0) becomes (200, 0) and then (150, 0).
            var matrix = new System.Drawing.Drawing2D.Matrix();
            try
            {
                if (offset.HasValue)
                {
                    matrix.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);
                }
                matrix.Scale((float)magnification, (float)magnification);
                // RotationCenter overrides the bounds center, and angle, in degrees, overrides
                // RotationAngle.
                var cntr = RotationCenter ?? bounds.Value.Center();
                matrix.Translate((float)cntr.X, (float)cntr.Y);
                matrix.Rotate((float)(angle ?? RotationAngle));
                matrix.Translate(-(float)cntr.X, -(float)cntr.Y);
                graphPath.Transform(matrix);
            }
            finally
            {
                if (matrix != null)
                {
                    matrix.Dispose();
                }
            }
        }

        protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
        {
            // The selection rectangle is the bounding box of an ellipse inscribed in Bounds and
            // widened by a pen of width Thickness, so it reaches about half the thickness past
            // Bounds: Bounds (0, 0, 100, 50) with Thickness 10 gives roughly (-5, -5, 110, 60).
            Rect rect;
            using (GraphicsPath tmpHit = new GraphicsPath())
            {
                tmpHit.AddEllipse(Bounds.ToRectangle());
                using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black, (float)Thickness))
                {
                    tmpHit.Widen(pen);
                }
                rect = tmpHit.GetBounds().ToRect();
            }

            // The 40×40 context-menu handle sits 20 to the right of the rectangle, aligned with
            // its top: a right edge at 110 puts the handle at X 130.
            var hds = new[]{
                new SelectionHandleInfo(SelectionHandleType.ShowContextMenu)  { Bounds = new Rect(rect.TopRight.X - 10 + 30, rect.TopRight.Y     , 40, 40)},
            };
            // Resize handles are 20×20 squares centred on the four corners and the four edge
            // midpoints.
            if (this.IsResizeEnabled())
            {
                hds = hds.Concat(new[]{
                        new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft)     { Bounds = new Rect(rect.TopLeft.X     - 10, rect.TopLeft.Y     - 10, 20, 20)},
                        new SelectionHandleInfo(SelectionHandleType.ResizeTopRight)    { Bounds = new Rect(rect.TopRight.X    - 10, rect.TopRight.Y    - 10, 20, 20)},
                        new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft)  { Bounds = new Rect(rect.BottomLeft.X  - 10, rect.BottomLeft.Y  - 10, 20, 20)},
                        new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight) { Bounds = new Rect(rect.BottomRight.X - 10, rect.BottomRight.Y - 10, 20, 20)},
                        new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft)  { Bounds = new Rect(rect.Left           - 10, rect.Top + rect.Height / 2 - 10, 20, 20)},
                        new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight) { Bounds = new Rect(rect.Right          - 10, rect.Top + rect.Height / 2 - 10, 20, 20)},
                        new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter)   { Bounds = new Rect(rect.Left + rect.Width / 2 - 10, rect.Top    - 10, 20, 20)},
                        new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter){ Bounds = new Rect(rect.Left + rect.Width / 2 - 10, rect.Bottom - 10, 20, 20)},
                }).ToArray();
            }

            // The 30×30 rotate handle is centred horizontally and ends 30 above the top edge.
            if (this.IsRotateEnabled())
            {
                hds = hds.Concat(new[]{
                        new SelectionHandleInfo(SelectionHandleType.Rotate)            { Bounds = new Rect(rect.Left + rect.Width / 2 - 15, rect.Top     - 60, 30, 30)},
                }).ToArray();
            }

            handles = hds.ToArray();
            return rect;
        }

        protected override Geometry CreateGeometry()
        {
            return new PathGeometry();
        }


        /// <summary>
        /// Setters write through to the drawing object and raise PropertyChanged only when the
        /// value differs.
        /// </summary>
        [ViewModelProperty("FillColor")]
        public Color FillColor
        {
            get
            {
                return PathDrawingObject.FillColor;
            }
            set
            {
                if (PathDrawingObject.FillColor != value)
                {
                    PathDrawingObject.FillColor = value;
                    RaisePropertyChanged(() => FillColor);
                }
            }
        }

        [ViewModelProperty("CornerRadius")]
        public double CornerRadius
        {
            get
            {
                return PathDrawingObject.CornerRadius;
            }
            set
            {
                // A NaN radius never compares equal, so assigning NaN notifies every time.
                if (PathDrawingObject.CornerRadius != value)
                {
                    PathDrawingObject.CornerRadius = value;
                    RaisePropertyChanged(() => CornerRadius);
                }
            }
        }

        /// <summary>
        /// The cast runs on every access and throws InvalidCastException if DrawingObject does not
        /// implement ITriangleDrawingObject.
        /// </summary>
        public ITriangleDrawingObject PathDrawingObject
        {
            get
            {
                return (ITriangleDrawingObject)DrawingObject;
            }
        }
    }
}
