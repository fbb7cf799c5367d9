/*
 * View model for rectangle shapes that forwards fill color and corner radius to the
 * IRectangleDrawingObject, raising change notifications only when a value actually changes. Its
 * overrides give the view three forms of the shape: an outline GraphicsPath that is widened,
 * rotated, magnified and offset; a selection rectangle grown by the stroke, with a context-menu
 * handle, eight resize handles and a rotate handle; and a WPF RectangleGeometry with rounded
 * corners. Resize and rotate handles are only added when IsResizeEnabled or IsRotateEnabled allow
 * them.
 */
using System;
using DrawingCore = System.Drawing;
using DrawingCore2D = System.Drawing.Drawing2D;
using Windows = System.Windows;
using WindowsMedia = System.Windows.Media;
using Generic = System.Collections.Generic;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Utility;

namespace WhiteBoard.View.DrawingObject
{
    internal class RectangleDrawingObjectViewModel : ShapeDrawingObjectViewModel
    {
        public RectangleDrawingObjectViewModel()
            : base(DrawingObjectFactory.CreateShapeDrawingObject(ShapeType.Rectangle))
        {
        }

        public RectangleDrawingObjectViewModel(IRectangleDrawingObject drawObj)
            : base(drawObj)
        {
        }
       
        #region プロパティ

        [ViewModelProperty("FillColor")]
        public WindowsMedia.Color FillColor
        {
            get
            {
                return this.RectangleDrawingObject.FillColor;
            }

            set
            {
                if (this.RectangleDrawingObject.FillColor != value)
                {
                    this.RectangleDrawingObject.FillColor = value;
                    RaisePropertyChanged(() => this.FillColor);
                }
            }
        }

        [ViewModelProperty("CornerRadius")]
        public double CornerRadius
        {
            get
            {
                return this.RectangleDrawingObject.CornerRadius;
            }

            set
            {
                if (this.RectangleDrawingObject.CornerRadius != value)
                {
                    this.RectangleDrawingObject.CornerRadius = value;
                    RaisePropertyChanged(() => this.CornerRadius);
                }
            }
        }

        /// <summary>
        /// Casts the base DrawingObject, so the object given to the base constructor must implement
        /// IRectangleDrawingObject or this getter throws.
        /// </summary>
        public IRectangleDrawingObject RectangleDrawingObject
        {
            get
            {
                return (IRectangleDrawingObject)this.DrawingObject;
            }
        }
        #endregion

        #region ShapeDrawingObjectViewModel のオーバーライド

        /// <summary>
        /// When no bounds are passed, the shape's own Bounds are used. Each margin widens the pen
        /// on both sides, as in the line view model.
        /// </summary>
        protected internal override void OnGetGraphicsPath(DrawingCore2D.GraphicsPath graphPath, Windows.Vector? trans, Windows.Size? scale, double? angle, Windows.Point? offset, double magnification, Windows.Rect? bounds, float outlineMargin, float outlineMargin2)
        {
            if (!bounds.HasValue)
            {
                bounds = this.Bounds;
            }

            graphPath.AddRectangle(bounds.Value.ToRectangle());
            using (var p = DrawingObjectDrawer.CreateDrawPen(this))
            {
                p.Width += outlineMargin * 2.0f;
                p.Width += outlineMargin2 * 2.0f;
                try
                {
                    graphPath.Widen(p);
                }
                catch (OutOfMemoryException)
                {
                    // Pathのデータが不正の場合に発生する
                }
            }

            // Every call prepends, so a point goes through them in reverse order. It is first
            // rotated about c in unscaled coordinates, then scaled by magnification, and last
            // shifted by -offset.
            using (var mtx = new DrawingCore2D.Matrix())
            {
                if (offset.HasValue)
                {
                    mtx.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);
                }

                mtx.Scale((float)magnification, (float)magnification);

                // The centre is RotationCenter, or else the centre of bounds. The angle is the
                // first non-null of the angle argument, RotationAngle2 and RotationAngle.
                var c = this.RotationCenter ?? bounds.Value.Center();
                mtx.Translate((float)c.X, (float)c.Y);
                mtx.Rotate((float)(angle ?? this.RotationAngle2 ?? this.RotationAngle));
                mtx.Translate(-(float)c.X, -(float)c.Y);
                graphPath.Transform(mtx);
            }
        }


        protected override Windows.Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
        {
            Windows.Rect bounds;

            // Widening by a pen of the stroke thickness grows the bounds by about half the
            // thickness on each side. A 100x50 rectangle with thickness 4 gives roughly 104x54, so
            // the handles sit on the stroke's outer edge.
            using (var p = new DrawingCore2D.GraphicsPath())
            {
                using (var pen = new DrawingCore.Pen(DrawingCore.Color.Black, (float)this.Thickness))
                {
                    p.AddRectangle(this.Bounds.ToRectangle());
                    p.Widen(pen);
                    bounds = p.GetBounds().ToRect();
                }
            }

            var src = new Generic.List<SelectionHandleInfo>();
            // The context-menu box starts 20 units right of the top-right corner (-10 + 30) and is
            // 40x40.
            src.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu) { Bounds = new Windows.Rect(bounds.TopRight.X - 10.0 + 30.0, bounds.TopRight.Y, 40.0, 40.0) });
            if (this.IsResizeEnabled())
            {
                // Eight 20x20 resize handles, each centred on a corner or an edge midpoint of the
                // grown bounds.
                src.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft) { Bounds = new Windows.Rect(bounds.TopLeft.X - 10.0, bounds.TopLeft.Y - 10.0, 20.0, 20.0) });
                src.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight) { Bounds = new Windows.Rect(bounds.TopRight.X - 10.0, bounds.TopRight.Y - 10.0, 20.0, 20.0) });
                src.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft) { Bounds = new Windows.Rect(bounds.BottomLeft.X - 10.0, bounds.BottomLeft.Y - 10.0, 20.0, 20.0) });
                src.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight) { Bounds = new Windows.Rect(bounds.BottomRight.X - 10.0, bounds.BottomRight.Y - 10.0, 20.0, 20.0) });

                src.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft) { Bounds = new Windows.Rect(bounds.Left - 10.0, bounds.Top + bounds.Height / 2.0 - 10.0, 20.0, 20.0) });
                src.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight) { Bounds = new Windows.Rect(bounds.Right - 10.0, bounds.Top + bounds.Height / 2.0 - 10.0, 20.0, 20.0) });
                src.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter) { Bounds = new Windows.Rect(bounds.Left + bounds.Width / 2.0 - 10.0, bounds.Top - 10.0, 20.0, 20.0) });
                src.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter) { Bounds = new Windows.Rect(bounds.Left + bounds.Width / 2.0 - 10.0, bounds.Bottom - 10.0, 20.0, 20.0) });
            }

            if (this.IsRotateEnabled())
            {
                // The rotate handle is 30x30, centred horizontally, with its top 60 units above
                // the bounds and its centre 45 above.
                src.Add(new SelectionHandleInfo(SelectionHandleType.Rotate) { Bounds = new Windows.Rect(bounds.Left + bounds.Width / 2.0 - 15.0, bounds.Top - 60.0, 30.0, 30.0) });
            }

            handles = src.ToArray();
            return bounds;
        }

        protected override WindowsMedia.Geometry CreateGeometry()
        {
            return new WindowsMedia.RectangleGeometry(this.Bounds, this.CornerRadius, this.CornerRadius);
        }
        #endregion
    }
}
