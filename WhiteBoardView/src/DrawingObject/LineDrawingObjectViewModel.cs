/*
 * View model for a straight line shape that forwards its endpoints and tip styles to the
 * underlying ILineDrawingObject, raising change notifications only when a value actually changes.
 * Its overrides give the rest of the view three forms of the line: a widened GraphicsPath that is
 * offset and magnified, a selection rectangle with a context-menu handle and optional endpoint
 * handles, and a WPF LineGeometry. GetRevisedEndPosition keeps a freshly drawn line from
 * collapsing into a single pixel.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Windows = System.Windows;
using DrawingCore = System.Drawing;
using DrawingCore2D = System.Drawing.Drawing2D;
using WindowsMedia = System.Windows.Media;

using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Utility;

namespace WhiteBoard.View.DrawingObject
{
    internal class LineDrawingObjectViewModel : ShapeDrawingObjectViewModel
    {
        public LineDrawingObjectViewModel()
            : base(DrawingObjectFactory.CreateShapeDrawingObject(ShapeType.Line))
        {
        }

        public LineDrawingObjectViewModel(ILineDrawingObject drawObj)
            : base(drawObj)
        {
        }

        [ViewModelProperty("StartPosition")]
        public Windows.Point StartPosition
        {
            get
            {
                return this.LineDrawingObject.StartPosition;
            }

            set
            {
                if (this.LineDrawingObject.StartPosition != value)
                {
                    this.LineDrawingObject.StartPosition = value;
                    RaisePropertyChanged(() => this.StartPosition);
                }
            }
        }

        [ViewModelProperty("EndPosition")]
        public Windows.Point EndPosition
        {
            get
            {
                return this.LineDrawingObject.EndPosition;
            }

            set
            {
                if (this.LineDrawingObject.EndPosition != value)
                {
                    this.LineDrawingObject.EndPosition = value;
                    RaisePropertyChanged(() => this.EndPosition);
                }
            }
        }

        [ViewModelProperty("StartTipStyle")]
        public TipStyle StartTipStyle
        {
            get
            {
                return this.LineDrawingObject.StartTipStyle;
            }

            set
            {
                if (this.LineDrawingObject.StartTipStyle != value)
                {
                    this.LineDrawingObject.StartTipStyle = value;
                    RaisePropertyChanged(() => this.StartTipStyle);
                }
            }
        }

        [ViewModelProperty("EndTipStyle")]
        public TipStyle EndTipStyle
        {
            get
            {
                return this.LineDrawingObject.EndTipStyle;
            }

            set
            {
                if (this.LineDrawingObject.EndTipStyle != value)
                {
                    this.LineDrawingObject.EndTipStyle = value;
                    RaisePropertyChanged(() => this.EndTipStyle);
                }
            }
        }

        /// <summary>
        /// Casts the base DrawingObject, so the object passed to the base constructor must
        /// implement ILineDrawingObject or this getter throws.
        /// </summary>
        public ILineDrawingObject LineDrawingObject
        {
            get
            {
                return (ILineDrawingObject)this.DrawingObject;
            }
        }

        public Windows.Point? InitialStartPosition { get; set; }         // 初期描画時の座標(X, Y)
        public Windows.Point? InitialEndPosition { get; set; }

        /// <summary>
        /// If both points fall in the same whole-pixel cell, the end is placed one unit right and
        /// down from the start so the line has length. For example, start (10.2, 5.7) and end
        /// (10.9, 5.1) both floor to (10, 5), so the end becomes (11.2, 6.7). Otherwise the end is
        /// returned unchanged.
        /// </summary>
        public static Windows.Point GetRevisedEndPosition(Windows.Point startPos, Windows.Point endPos)
        {
            var revisedPos = endPos;
            if ((int)Math.Floor(startPos.X) == (int)Math.Floor(endPos.X) && (int)Math.Floor(startPos.Y) == (int)Math.Floor(endPos.Y))
            {
                revisedPos.X = startPos.X + 1.0;
                revisedPos.Y = startPos.Y + 1.0;
            }

            return revisedPos;
        }

        #region ShapeDrawingObjectViewModel

        /// <summary>
        /// Builds the line's outline as a GraphicsPath: the segment is widened with the line's own
        /// pen grown by both margins, then shifted and magnified by the matrix below.
        /// </summary>
        protected internal override void OnGetGraphicsPath(DrawingCore2D.GraphicsPath graphPath, Windows.Vector? trans, Windows.Size? scale, double? angle, Windows.Point? offset, double magnification, Windows.Rect? bounds, float outlineMargin, float outlineMargin2)
        {
            if (!bounds.HasValue)
            {
                bounds = this.Bounds;
            }

            graphPath.AddLine(this.StartPosition.ToDrawingPoint(), this.EndPosition.ToDrawingPoint());
            using (var p = DrawingObjectDrawer.CreateDrawPen(this))
            {
                // Each margin is added on both sides of the stroke, so a margin of 3 turns a
                // 4-unit pen into a 10-unit one.
                p.Width += outlineMargin * 2.0f;
                p.Width += outlineMargin2 * 2.0f;
                // If Widen throws, the path keeps only the bare segment and the transform below
                // still runs.
                try
                {
                    graphPath.Widen(p);
                }
                catch (OutOfMemoryException)
                {
                    // Pathのデータが不正の場合に発生する
                }
            }

            using (var mtx = new DrawingCore2D.Matrix())
            {
                if (offset.HasValue)
                {
                    // Both calls prepend, so a point is scaled first and then shifted by -offset;
                    // for example (100, 50) with offset (20, 10) and magnification 2 becomes (180,
                    // 90).
                    mtx.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);
                }

                mtx.Scale((float)magnification, (float)magnification);
                graphPath.Transform(mtx);
            }
        }

        protected override Windows.Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
        {
            // Rect built from two points spans them in either direction. A horizontal or vertical
            // line gives zero height or width, which is replaced by the line thickness centred on
            // the line.
            Windows.Rect bounds = new Windows.Rect(this.StartPosition, this.EndPosition);
            if (bounds.Width == 0.0)
            {
                bounds.X -= this.Thickness / 2.0;
                bounds.Width = this.Thickness;
            }
            if (bounds.Height == 0.0)
            {
                bounds.Y -= this.Thickness / 2.0;
                bounds.Height = this.Thickness;
            }

            var src = new List<SelectionHandleInfo>();
            // Tip handles are touchSize squares centred on each endpoint; touchSize/2 is integer
            // division and gives 10.
            int touchSize = 20;
            // The context-menu handle is a 40x40 box starting 30 units right of the bounds'
            // top-right corner.
            src.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu) { Bounds = new Windows.Rect(bounds.TopRight.X + 30.0, bounds.TopRight.Y, 40.0, 40.0) });
            if (this.IsResizeEnabled())
            {
                src.Add(new SelectionHandleInfo(SelectionHandleType.MoveLineTip) { Bounds = new Windows.Rect(StartPosition.X - touchSize/2, StartPosition.Y - touchSize/2, touchSize, touchSize) });
                src.Add(new SelectionHandleInfo(SelectionHandleType.MoveLineTip) { Bounds = new Windows.Rect(this.EndPosition.X - touchSize / 2, this.EndPosition.Y - touchSize / 2, touchSize, touchSize) });
            }

            handles = src.ToArray();
            return bounds;
        }

        protected override WindowsMedia.Geometry CreateGeometry()
        {
            return new WindowsMedia.LineGeometry(this.StartPosition, this.EndPosition);
        }
        #endregion
    }
}
