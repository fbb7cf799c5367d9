/*
 * Holds the settings every drawing tool shares: a fixed tool type, color, thickness, pen style,
 * and highlighter and fade flags. New instances default to black, thickness 5 and solid style.
 * Clone picks the concrete subclass from the type, constructs it, and then runs the virtual
 * OnCopyAttribute chain, where each subclass copies its own extra properties after calling the
 * base. The static IsCudEnabled flag is read by subclass constructors to pick their secondary
 * color.
 */
using System;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View {

    internal abstract class DrawingAttribute : ICloneable {
        /// <summary>
        /// Shared by all instances and read only inside constructors, so changing it affects
        /// attributes created afterwards, including clones, but not existing ones.
        /// </summary>
        public static bool IsCudEnabled;

        private readonly DrawingAttributeType _type;

        public DrawingAttribute(DrawingAttributeType type) {
            _type = type;
            this.Color = Colors.Black;
            this.Thickness = 5d;
            this.Style = PenStyle.Solid;
        }

        /// <summary>
        /// The explicit ICloneable implementation forwards to the typed, overridable Clone.
        /// </summary>
        object ICloneable.Clone() {
            return this.Clone();
        }

        public DrawingAttributeType Type {
            get {
                return _type;
            }
        }

        public Color Color {
            get;
            set;
        }

        public Double Thickness {
            get;
            set;
        }

        public PenStyle Style {
            get;
            set;
        }

        public Boolean IsHighlighter {
            get;
            set;
        }

        public Boolean IsFade {
            get;
            set;
        }

        protected virtual void OnCopyAttribute(DrawingAttribute attr) {
            attr.Color = this.Color;
            attr.Thickness = this.Thickness;
            attr.Style = this.Style;
            attr.IsHighlighter = this.IsHighlighter;
            attr.IsFade = this.IsFade;
        }

        public virtual DrawingAttribute Clone() {
            DrawingAttribute attr;
            // The new instance comes from the type, not from GetType, so each type value must map
            // to the class that stores its extra fields. A type missing from the switch throws
            // InvalidOperationException.
            switch(_type) {
                case DrawingAttributeType.Stroke:
                    attr = new StrokeDrawingAttribute();
                    break;
                case DrawingAttributeType.Line:
                    attr = new LineDrawingAttribute();
                    break;
                case DrawingAttributeType.Rectangle:
                    attr = new RectangleDrawingAttribute();
                    break;
                case DrawingAttributeType.Ellipse:
                    attr = new EllipseDrawingAttribute();
                    break;
                case DrawingAttributeType.Triangle:
                    attr = new TriangleDrawingAttribute();
                    break;
                case DrawingAttributeType.OvalCallout:
                    attr = new OvalCalloutDrawingAttribute();
                    break;
                case DrawingAttributeType.RightTriangle:
                    attr = new RightTriangleDrawingAttribute();
                    break;
                case DrawingAttributeType.Text:
                    attr = new TextDrawingAttribute();
                    break;
                default:
                    throw new InvalidOperationException();
            }
            // Copying runs after construction, so copied values overwrite the defaults set by the
            // new instance's constructor.
            this.OnCopyAttribute(attr);
            return attr;
        }
    }
}
