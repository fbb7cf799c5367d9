/*
 * Defines the attribute classes for shape tools. ShapeDrawingAttribute adds ShapeType, a secondary
 * color and a secondary thickness, but its copy step transfers only ShapeType. Each concrete
 * subclass copies Color2 and Thickness2 itself, together with its own fields. Every subclass
 * constructor sets Color2 to yellow (the CUD variant when the static flag is on) and Thickness2 to
 * 16. Every subclass except the line also starts with a transparent fill. The line adds tip styles
 * and a fixed angle, the rectangle adds a corner radius, and the closed shapes add a fill and an
 * aspect-ratio lock.
 */
using System;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View {

    internal class ShapeDrawingAttribute : DrawingAttribute {

        public ShapeDrawingAttribute(DrawingAttributeType type)
            : base(type) {
        }

        protected override void OnCopyAttribute(DrawingAttribute attr) {
            base.OnCopyAttribute(attr);

            // The cast succeeds because Clone maps every shape type to a ShapeDrawingAttribute
            // subclass.
            var shapeAttr = (ShapeDrawingAttribute)attr;
            // Color2 and Thickness2 are not copied here; each subclass's override copies them.
            shapeAttr.ShapeType = this.ShapeType;
        }

        public ShapeType ShapeType {
            get;
            set;
        }

        public Color Color2 {
            get;
            set;
        }

        public Double Thickness2 {
            get;
            set;
        }
    }

    internal class LineDrawingAttribute : ShapeDrawingAttribute {

        public LineDrawingAttribute()
            : base(DrawingAttributeType.Line) {

            // The tip styles are not set here, so a new line starts with the enum's default value
            // for both.
            this.FixedAngle = 0;

            // Clone also runs this constructor, so a clone first gets the yellow chosen by the
            // current flag, and the copy step then replaces it.
            this.Color2 = IsCudEnabled ? CudColors.Yellow : Colors.Yellow;
            this.Thickness2 = 16d;
        }

        protected override void OnCopyAttribute(DrawingAttribute attr) {
            base.OnCopyAttribute(attr);

            var lineAttr = (LineDrawingAttribute)attr;
            lineAttr.StartTipStyle = this.StartTipStyle;
            lineAttr.EndTipStyle = this.EndTipStyle;

            // FixedAngle is copied along with both tip styles, so a cloned line keeps its angle
            // setting.
            lineAttr.FixedAngle = this.FixedAngle;

            lineAttr.Color2 = this.Color2;
            lineAttr.Thickness2 = this.Thickness2;
        }

        public TipStyle StartTipStyle {
            get;
            set;
        }

        public TipStyle EndTipStyle {
            get;
            set;
        }

        public Int32 FixedAngle {
            get;
            set;
        }
    }

    internal class RectangleDrawingAttribute : ShapeDrawingAttribute {

        public RectangleDrawingAttribute()
            : base(DrawingAttributeType.Rectangle) {

            // The fill starts transparent; CornerRadius and IsFixedAspectRatio are left at 0 and
            // false.
            this.FillColor = Colors.Transparent;

            this.Color2 = IsCudEnabled ? CudColors.Yellow : Colors.Yellow;
            this.Thickness2 = 16d;
        }

        protected override void OnCopyAttribute(DrawingAttribute attr) {
            base.OnCopyAttribute(attr);

            var rectAttr = (RectangleDrawingAttribute)attr;
            rectAttr.FillColor = this.FillColor;
            // CornerRadius exists only on rectangles, so no other shape copies it.
            rectAttr.CornerRadius = this.CornerRadius;
            rectAttr.IsFixedAspectRatio = this.IsFixedAspectRatio;

            rectAttr.Color2 = this.Color2;
            rectAttr.Thickness2 = this.Thickness2;
        }

        public Color FillColor {
            get;
            set;
        }

        public Double CornerRadius {
            get;
            set;
        }

        public Boolean IsFixedAspectRatio {
            get;
            set;
        }
    }

    internal class EllipseDrawingAttribute : ShapeDrawingAttribute {

        public EllipseDrawingAttribute()
            : base(DrawingAttributeType.Ellipse) {

            // The defaults match the rectangle's, except that there is no corner radius.
            this.FillColor = Colors.Transparent;

            this.Color2 = IsCudEnabled ? CudColors.Yellow : Colors.Yellow;
            this.Thickness2 = 16d;
        }

        protected override void OnCopyAttribute(DrawingAttribute attr) {
            base.OnCopyAttribute(attr);

            var ellipseAttr = (EllipseDrawingAttribute)attr;
            ellipseAttr.FillColor = this.FillColor;
            ellipseAttr.IsFixedAspectRatio = this.IsFixedAspectRatio;

            ellipseAttr.Color2 = this.Color2;
            ellipseAttr.Thickness2 = this.Thickness2;
        }

        /// <summary>
        /// Each closed shape declares its own FillColor and IsFixedAspectRatio, so code holding a
        /// ShapeDrawingAttribute must cast to the concrete class to reach them.
        /// </summary>
        public Color FillColor {
            get;
            set;
        }

        public Boolean IsFixedAspectRatio {
            get;
            set;
        }
    }

    internal class TriangleDrawingAttribute : ShapeDrawingAttribute {

        public TriangleDrawingAttribute()
            : base(DrawingAttributeType.Triangle) {

            // The triangle uses the same default fill, secondary color and secondary thickness as
            // the other closed shapes.
            this.FillColor = Colors.Transparent;

            this.Color2 = IsCudEnabled ? CudColors.Yellow : Colors.Yellow;
            this.Thickness2 = 16d;
        }

        protected override void OnCopyAttribute(DrawingAttribute attr) {
            base.OnCopyAttribute(attr);

            var triangleAttr = (TriangleDrawingAttribute)attr;
            triangleAttr.FillColor = this.FillColor;
            triangleAttr.IsFixedAspectRatio = this.IsFixedAspectRatio;

            triangleAttr.Color2 = this.Color2;
            triangleAttr.Thickness2 = this.Thickness2;
        }

        public Color FillColor {
            get;
            set;
        }

        public Boolean IsFixedAspectRatio {
            get;
            set;
        }
    }

    internal class OvalCalloutDrawingAttribute : ShapeDrawingAttribute {

        public OvalCalloutDrawingAttribute()
            : base(DrawingAttributeType.OvalCallout) {

            this.FillColor = Colors.Transparent;

            this.Color2 = IsCudEnabled ? CudColors.Yellow : Colors.Yellow;
            this.Thickness2 = 16d;
        }

        protected override void OnCopyAttribute(DrawingAttribute attr) {
            base.OnCopyAttribute(attr);

            // The cast holds because Clone creates an OvalCalloutDrawingAttribute for the
            // OvalCallout type.
            var ovalCalloutAttr = (OvalCalloutDrawingAttribute)attr;
            ovalCalloutAttr.FillColor = this.FillColor;
            ovalCalloutAttr.IsFixedAspectRatio = this.IsFixedAspectRatio;

            ovalCalloutAttr.Color2 = this.Color2;
            ovalCalloutAttr.Thickness2 = this.Thickness2;
        }

        public Color FillColor {
            get;
            set;
        }

        public Boolean IsFixedAspectRatio {
            get;
            set;
        }
    }

    internal class RightTriangleDrawingAttribute : ShapeDrawingAttribute {

        public RightTriangleDrawingAttribute()
            : base(DrawingAttributeType.RightTriangle) {

            // The right triangle's defaults match the other closed shapes', with a separate
            // DrawingAttributeType value.
            this.FillColor = Colors.Transparent;

            this.Color2 = IsCudEnabled ? CudColors.Yellow : Colors.Yellow;
            this.Thickness2 = 16d;
        }

        protected override void OnCopyAttribute(DrawingAttribute attr) {
            base.OnCopyAttribute(attr);

            // The cast holds because Clone creates a RightTriangleDrawingAttribute for the
            // RightTriangle type.
            var rightTriangleAttr = (RightTriangleDrawingAttribute)attr;
            rightTriangleAttr.FillColor = this.FillColor;
            rightTriangleAttr.IsFixedAspectRatio = this.IsFixedAspectRatio;

            rightTriangleAttr.Color2 = this.Color2;
            rightTriangleAttr.Thickness2 = this.Thickness2;
        }

        public Color FillColor {
            get;
            set;
        }

        public Boolean IsFixedAspectRatio {
            get;
            set;
        }
    }
}
