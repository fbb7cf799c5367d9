/*
 * Ink drawing object holding a StrokeCollection plus style values. Each style setter stores its
 * value and immediately writes it onto every stroke currently in the collection. Strokes added
 * later keep their own attributes until a setter runs again. Dash style and tip styles reach only
 * CustomStroke instances. OnCopyObject clones the strokes first and then replays every setter on
 * the copy.
 */
using System.Windows.Ink;
using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// ペン描画／蛍光ペン／消しゴム描画
    /// </summary>
    internal class StrokeDrawingObject : DrawingObject, IStrokeDrawingObject
    {
        private Color _color;
        private double _thickness;
        private PenStyle _penStyle;
        private bool _isHighlighter;
        private TipStyle _startTipStyle;
        private TipStyle _endTipStyle;

        /// <summary>
        /// No style setter runs in the constructors, so the backing fields keep their defaults and
        /// the strokes keep their own DrawingAttributes until a property is assigned.
        /// </summary>
        public StrokeDrawingObject()
            : base(DrawingObjectType.Stroke)
        {
            this.Strokes = new System.Windows.Ink.StrokeCollection();
        }
        public StrokeDrawingObject(System.Windows.Ink.Stroke stroke)
            : base(DrawingObjectType.Stroke)
        {
            this.Strokes = new System.Windows.Ink.StrokeCollection();
            this.Strokes.Add(stroke);
        }

        public StrokeDrawingObject(System.Windows.Ink.StrokeCollection strokes)
            : base(DrawingObjectType.Stroke)
        {
            // A new collection holding the given strokes, so later additions or removals do not
            // affect the caller's collection.
            this.Strokes = new System.Windows.Ink.StrokeCollection(strokes);
        }

        #region DrawingObject 実装

        /// <summary>
        /// 描画情報をコピーして、複製を生成します。
        /// </summary>
        /// <param name="content">複製した描画情報を受け取るオブジェクト</param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);
            // The target must be a StrokeDrawingObject, otherwise the cast throws
            // InvalidCastException.
            StrokeDrawingObject other = (StrokeDrawingObject)content;
            // Strokes must be replaced before the setters below run, so they rewrite the clone's
            // strokes. This also unifies per-stroke differences: strokes of mixed colours all take
            // this.Color.
            other.Strokes = this.Strokes.Clone();
            other.Color = this.Color;
            other.Thickness = this.Thickness;
            other.Style = this.Style;
            other.IsHighlighter = this.IsHighlighter;
            other.StartTipStyle = this.StartTipStyle;
            other.EndTipStyle = this.EndTipStyle;
            other.IsSmoothing = this.IsSmoothing;
            other.UsePenPressure = this.UsePenPressure;
            other.StartTime = this.StartTime;
            other.EndTime = this.EndTime;
        } // void OnCopyObject(object)

        #endregion


        #region IStrokeDrawingObject 実装

        public StrokeCollection Strokes
        {
            get;
            private set;
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                foreach (var stroke in this.Strokes)
                {
                    stroke.DrawingAttributes.Color = _color;
                }
            }
        }

        public double Thickness
        {
            get
            {
                return _thickness;
            }
            set
            {
                // Width and height are set equally, so the stylus tip is as wide as it is tall.
                _thickness = value;
                foreach (var stroke in this.Strokes)
                {
                    stroke.DrawingAttributes.Width = _thickness;
                    stroke.DrawingAttributes.Height = _thickness;
                }
            }
        }

        public PenStyle Style
        {
            get
            {
                return this._penStyle;
            }
            set
            {
                this._penStyle = value;
                foreach (var stroke in this.Strokes)
                {
                    // Plain Stroke objects have no dash style and are skipped.
                    var custom = stroke as CustomStroke;
                    if (custom != null)
                        custom.DashStyle = _penStyle.ToDashStyle();
                }
            }
        }

        public bool IsHighlighter
        {
            get
            {
                return _isHighlighter;
            }
            set
            {
                _isHighlighter = value;
                foreach (var stroke in this.Strokes)
                {
                    stroke.DrawingAttributes.IsHighlighter = _isHighlighter;
                    // Highlighter strokes get a rectangular tip, ordinary strokes an elliptical
                    // one.
                    stroke.DrawingAttributes.StylusTip = _isHighlighter ? System.Windows.Ink.StylusTip.Rectangle : System.Windows.Ink.StylusTip.Ellipse;
                }
            }
        }

        public TipStyle StartTipStyle
        {
            get
            {
                return _startTipStyle;
            }
            set
            {
                _startTipStyle = value;
                foreach (var stroke in this.Strokes)
                {
                    var custom = stroke as CustomStroke;
                    if (custom != null)
                        custom.StartTipStyle = _startTipStyle;
                }
            }
        }

        public TipStyle EndTipStyle
        {
            get
            {
                return _endTipStyle;
            }
            set
            {
                _endTipStyle = value;
                foreach (var stroke in this.Strokes)
                {
                    var custom = stroke as CustomStroke;
                    if (custom != null)
                        custom.EndTipStyle = _endTipStyle;
                }
            }
        }

        /// <summary>
        /// Unlike the style properties above, these are plain values that are not pushed onto the
        /// strokes. OnCopyObject carries them over to copies.
        /// </summary>
        public bool IsSmoothing
        {
            get;
            set;
        }

        public bool UsePenPressure
        {
            get;
            set;
        }

        public int StartTime
        {
            get;
            set;
        }

        public int EndTime
        {
            get;
            set;
        }

        #endregion
    }
}
