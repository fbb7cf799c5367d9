/*
 * Supplies the view model for a triangle shape. It turns the shape's rectangle into a GDI+
 * triangle path, widens that path by the pen and the outline margins, and applies offset,
 * magnification and rotation to it. It also computes the selection rectangle and the handles
 * placed around it. OnGetGraphicsPath calls SetTriangleGrapicsPath first, which resets the path,
 * so the caller's GraphicsPath is overwritten rather than appended to. FillColor and CornerRadius
 * read and write the triangle model reached through PathDrawingObject.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.DrawingObject
{
    class TriangleDrawingObjectViewModel : ShapeDrawingObjectViewModel
    {
        public TriangleDrawingObjectViewModel()
            : base(DrawingObjectFactory.CreateShapeDrawingObject(ShapeType.Triangle))
        {
        }

        public TriangleDrawingObjectViewModel(ITriangleDrawingObject drawObj)
            : base(drawObj)
        {
        }

        protected override internal void OnGetGraphicsPath(
            GraphicsPath graphPath, Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds, float outlineMargin, float outlineMargin2)
        {
            // A null bounds falls back to the stored Bounds, so the path matches the shape as it
            // currently stands.
            if (bounds == null)
                bounds = this.Bounds;

            this.SetTriangleGrapicsPath(graphPath, bounds);

            using (System.Drawing.Pen shapePen = DrawingObjectDrawer.CreateDrawPen(this))
            {
                // Widening spreads the pen width evenly across the outline, so each margin is
                // added twice to grow the path by that margin on each side; for example, width 4
                // with margins 1 and 2 becomes 10, reaching 5 past the edge.
                shapePen.Width += outlineMargin * 2;
                shapePen.Width += outlineMargin2 * 2;

                // If Widen throws OutOfMemoryException, the exception is swallowed and the
                // transform below is still applied to the path as it stands.
                try
                {
                    graphPath.Widen(shapePen);
                }
                catch (System.OutOfMemoryException)
                {
                }
            }

            // Matrix operations prepend by default, so points are effectively rotated about the
            // center first, then scaled by magnification, then shifted by the negated offset in
            // magnified units.
            using (System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix())
            {
                if (offset != null)
                    matrix.Translate((float)-offset.Value.X,
                                     (float)-offset.Value.Y);

                matrix.Scale((float)magnification, (float)magnification);

                // An explicit RotationCenter takes precedence; otherwise the pivot comes from the
                // same bounds that were used to build the path.
                var center = this.RotationCenter ?? bounds.Value.Center();

                matrix.Translate((float)center.X,
                                 (float)center.Y);

                // A supplied angle overrides the stored RotationAngle, and GDI+ interprets it in
                // degrees.
                matrix.Rotate((float)(angle ?? this.RotationAngle));

                matrix.Translate(-(float)center.X,
                                 -(float)center.Y);

                graphPath.Transform(matrix);
            }
        }

        /// <summary>
        /// The selection rectangle comes from the ellipse inscribed in Bounds, widened by a pen of
        /// Thickness, rather than from the triangle path; the handles are then positioned relative
        /// to that rectangle and returned through handles.
        /// </summary>
        protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
        {
            Rect bounds;

            using (var path = new GraphicsPath())
            {
                path.AddEllipse(this.Bounds.ToRectangle());

                using (var pen = new System.Drawing.Pen(System.Drawing.Color.Black, (float)this.Thickness))
                {
                    path.Widen(pen);
                }

                bounds = path.GetBounds().ToRect();
            }

            var list = new List<SelectionHandleInfo>();

            // The context menu handle is 40x40, with its left edge 20 to the right of the
            // selection and its top aligned with the selection's top; for a selection at
            // (0,0,100,50) it sits at (120,0).
            list.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu)
            {
                Bounds = new Rect(bounds.TopRight.X - 10 + 30, bounds.TopRight.Y, 40, 40)
            });

            // Each resize handle is 20x20, and the -10 offset centers it on a corner or an edge
            // midpoint.
            if (this.IsResizeEnabled())
            {
                list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft)
                {
                    Bounds = new Rect(bounds.TopLeft.X - 10, bounds.TopLeft.Y - 10, 20, 20)
                });

                list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight)
                {
                    Bounds = new Rect(bounds.TopRight.X - 10, bounds.TopRight.Y - 10, 20, 20)
                });

                list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft)
                {
                    Bounds = new Rect(bounds.BottomLeft.X - 10, bounds.BottomLeft.Y - 10, 20, 20)
                });

                list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight)
                {
                    Bounds = new Rect(bounds.BottomRight.X - 10, bounds.BottomRight.Y - 10, 20, 20)
                });

                list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft)
                {
                    Bounds = new Rect(bounds.Left - 10, bounds.Top + bounds.Height / 2 - 10, 20, 20)
                });

                list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight)
                {
                    Bounds = new Rect(bounds.Right - 10, bounds.Top + bounds.Height / 2 - 10, 20, 20)
                });

                list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter)
                {
                    Bounds = new Rect(bounds.Left + bounds.Width / 2 - 10, bounds.Top - 10, 20, 20)
                });

                list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter)
                {
                    Bounds = new Rect(bounds.Left + bounds.Width / 2 - 10, bounds.Bottom - 10, 20, 20)
                });
            }

            if (this.IsRotateEnabled())
            {
                // The rotate handle is 30x30, centered horizontally, with its center 45 above the
                // top edge; for a selection at (0,0,100,50) its corner is at (35,-60).
                list.Add(new SelectionHandleInfo(SelectionHandleType.Rotate)
                {
                    Bounds = new Rect(bounds.Left + bounds.Width / 2 - 15, bounds.Top - 60, 30, 30)
                });
            }

            handles = list.ToArray();

            return bounds;
        }

        protected override Geometry CreateGeometry()
        {
            // Returns a PathGeometry that contains no figures.
            return new PathGeometry();
        }

        [ViewModelProperty("FillColor")]
        public Color FillColor
        {
            get
            {
                return this.PathDrawingObject.FillColor;
            }
            set
            {
                // Writing only when the value differs avoids raising PropertyChanged when the same
                // value is assigned again; CornerRadius follows the same rule.
                if (this.PathDrawingObject.FillColor != value)
                {
                    this.PathDrawingObject.FillColor = value;

                    this.RaisePropertyChanged(() => this.FillColor);
                }
            }
        }

        [ViewModelProperty("CornerRadius")]
        public double CornerRadius
        {
            get
            {
                return this.PathDrawingObject.CornerRadius;
            }
            set
            {
                if (this.PathDrawingObject.CornerRadius != value)
                {
                    this.PathDrawingObject.CornerRadius = value;

                    this.RaisePropertyChanged(() => this.CornerRadius);
                }
            }
        }

        public ITriangleDrawingObject PathDrawingObject
        {
            // The cast throws InvalidCastException if the model behind DrawingObject is not an
            // ITriangleDrawingObject.
            get { return (ITriangleDrawingObject)this.DrawingObject; }
        }

        internal void SetTriangleGrapicsPath(GraphicsPath path, Rect? bounds = null)
        {
            // Reset clears any earlier figures, so the path afterwards holds only this triangle.
            path.Reset();

            if (bounds == null)
                bounds = this.Bounds;

            // The apex is the top center and the base runs along the bottom edge. X, Y, Width and
            // Height are each truncated to int separately, and Width/2 is integer division, so
            // bounds (10.7,5.2,21,30) give (20,5), (10,35) and (31,35).
            path.AddPolygon(new[] {
            new System.Drawing.Point((int)bounds.Value.X + (int)bounds.Value.Width / 2, (int)bounds.Value.Y),
            new System.Drawing.Point((int)bounds.Value.X, (int)bounds.Value.Y + (int)bounds.Value.Height),
            new System.Drawing.Point((int)bounds.Value.X + (int)bounds.Value.Width, (int)bounds.Value.Y + (int)bounds.Value.Height)});
        }
    }
}
