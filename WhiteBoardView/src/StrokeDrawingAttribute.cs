/*
 * Holds freehand stroke settings on top of the shared fields: a secondary color and thickness,
 * start and end tip styles, and three flags for smoothing and pen pressure. Defaults are yellow
 * (the CUD variant when the static flag is on), thickness 16, smoothing on, and both pressure
 * options off. The copy override transfers all of these after the base fields, so Clone yields a
 * full copy.
 */
using System;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View {

    internal class StrokeDrawingAttribute : DrawingAttribute {

        public StrokeDrawingAttribute()
            : base(DrawingAttributeType.Stroke) {

            // Stroke does not derive from ShapeDrawingAttribute, so it declares its own Color2 and
            // Thickness2 with the same defaults as the shapes.
            this.Color2 = IsCudEnabled ? CudColors.Yellow : Colors.Yellow;
            this.Thickness2 = 16d;

            this.IsSmoothing = true;
            this.IsPressureFactorSmoothing = false;
            this.UsePenPressure = false;
        }

        protected override void OnCopyAttribute(DrawingAttribute attr) {
            base.OnCopyAttribute(attr);

            var strokeAttr = (StrokeDrawingAttribute)attr;
            strokeAttr.Color2 = this.Color2;
            strokeAttr.Thickness2 = this.Thickness2;
            // The tip styles are not set in the constructor, so they start at the enum's default
            // until assigned.
            strokeAttr.StartTipStyle = this.StartTipStyle;
            strokeAttr.EndTipStyle = this.EndTipStyle;

            strokeAttr.IsSmoothing = this.IsSmoothing;
            strokeAttr.IsPressureFactorSmoothing = this.IsPressureFactorSmoothing;
            strokeAttr.UsePenPressure = this.UsePenPressure;
        }

        public Color Color2 {
            get;
            set;
        }

        public Double Thickness2 {
            get;
            set;
        }

        public TipStyle StartTipStyle {
            get;
            set;
        }

        public TipStyle EndTipStyle {
            get;
            set;
        }

        public Boolean IsSmoothing {
            get;
            set;
        }

        public Boolean IsPressureFactorSmoothing {
            get;
            set;
        }

        public Boolean UsePenPressure {
            get;
            set;
        }
    }
}
