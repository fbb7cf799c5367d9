/*
 * Draws a speech balloon behind a single child element: a rounded rectangle with a triangular
 * pointer at one of eight edge positions. Measuring reserves PointerLength on the vertical axis
 * for top and bottom spots, or on the horizontal axis for left and right spots, plus the border on
 * each side. Arranging uses GetBoundsWithoutPointer to find the balloon body and places the child
 * inside it less the border. Rendering builds the outline as a StreamGeometry from the same body
 * rectangle, fills it with Background and strokes it with a BorderBrush pen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfApplicationFramework.View
{
    public class BalloonDecorator
        : Decorator
    {
        #region Fields

        /// <summary>
        /// The default comes from CreateDefaultBackgroundBrush, which runs once when the type is
        /// initialised, so every instance that leaves Background unset starts from that same brush
        /// object.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(BalloonDecorator),
                                        new UIPropertyMetadata(CreateDefaultBackgroundBrush()));

        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(BalloonDecorator),
                                        new UIPropertyMetadata(Brushes.Black));

        /// <summary>
        /// A single number, not a Thickness: it is the pen width of the outline, it is taken off
        /// every side of the body when arranging the child, and it is added twice to each axis when
        /// measuring.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(double), typeof(BalloonDecorator),
                                        new UIPropertyMetadata(1.0));

        /// <summary>
        /// Used as the corner arc radius, but CreateBalloonGeometry limits it to half of the full
        /// rendered height.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(double), typeof(BalloonDecorator),
                                        new UIPropertyMetadata(10.0));

        /// <summary>
        /// Depth of the pointer outward from the body edge; a value of 0 draws no pointer and
        /// reserves no space for one.
        /// </summary>
        public static readonly DependencyProperty PointerLengthProperty =
            DependencyProperty.Register("PointerLength", typeof(double), typeof(BalloonDecorator),
                                        new UIPropertyMetadata(10.0));

        /// <summary>
        /// The first word names the edge the pointer sits on and the second names the end of that
        /// edge it is near; BottomLeft is the default.
        /// </summary>
        public static readonly DependencyProperty PointerSpotProperty =
            DependencyProperty.Register("PointerSpot", typeof(BalloonPointerSpot), typeof(BalloonDecorator),
                                        new UIPropertyMetadata(BalloonPointerSpot.BottomLeft));

        /// <summary>
        /// Pointer layout along its edge: the pointer starts OPENING_GAP (10) past the end of the
        /// corner arc, with its tip at that same offset. Its base ends 3 * OPENING_GAP (30) from
        /// the arc, so the base is 20 units wide.
        /// </summary>
        private const int OPENING_GAP = 10;

        #endregion

        #region Constructors

        public BalloonDecorator()
        {
            // Aligns rendered edges to device pixels so the thin outline stays sharp.
            SnapsToDevicePixels = true;
        }

        #endregion

        #region Methods

        #region Private Methods

        /// <summary>
        /// Returns the body rectangle, which is bounds minus the strip reserved for the pointer on
        /// its side. For a 100 x 80 area with TopLeft and length 10 the result is Y = 10, Height =
        /// 70; with BottomLeft it is Y = 0, Height = 70. Sizes are clamped at 0, and the position
        /// is set outright rather than offset, so bounds must start at the origin, as both callers'
        /// rectangles do.
        /// </summary>
        private Rect GetBoundsWithoutPointer(Rect bounds, double pointerLength, BalloonPointerSpot pointerSpot)
        {
            if (pointerSpot == BalloonPointerSpot.TopLeft ||
                pointerSpot == BalloonPointerSpot.TopRight)
            {
                // The offset reads the PointerLength property while the size uses the parameter;
                // every caller passes PointerLength, so the two agree.
                bounds.Y = PointerLength;
                bounds.Height = Math.Max(bounds.Height - pointerLength, 0);
            }
            else if (pointerSpot == BalloonPointerSpot.BottomLeft ||
                     pointerSpot == BalloonPointerSpot.BottomRight)
            {
                bounds.Y = 0;
                bounds.Height = Math.Max(bounds.Height - pointerLength, 0);
            }
            else if (pointerSpot == BalloonPointerSpot.LeftTop ||
                     pointerSpot == BalloonPointerSpot.LeftBottom)
            {
                bounds.X = PointerLength;
                bounds.Width = Math.Max(bounds.Width - pointerLength, 0);
            }
            else if (pointerSpot == BalloonPointerSpot.RightTop ||
                     pointerSpot == BalloonPointerSpot.RightBottom)
            {
                bounds.X = 0;
                bounds.Width = Math.Max(bounds.Width - pointerLength, 0);
            }
            return bounds;
        }

        /// <summary>
        /// Builds the closed outline. arcSize is taken from the full height before the pointer
        /// strip is removed, so a 15-high area with CornerRadius 10 uses arcs of 7.5. The eight
        /// points are the ends of the corner arcs: 0 and 1 on the left edge (top, bottom), 2 and 3
        /// on the bottom (left, right), 4 and 5 on the right (bottom, top), 6 and 7 on the top
        /// (right, left).
        /// </summary>
        private StreamGeometry CreateBalloonGeometry(Rect bounds, double pointerLength, BalloonPointerSpot pointerSpot)
        {
            var arcSize = Math.Min(CornerRadius, bounds.Height/2);
            bounds = GetBoundsWithoutPointer(bounds, pointerLength, pointerSpot);
            var points = new[]
                             {
                                 new Point(bounds.X, bounds.Y + arcSize),
                                 new Point(bounds.X, bounds.Bottom - arcSize),
                                 new Point(bounds.X + arcSize, bounds.Bottom),
                                 new Point(bounds.Right - arcSize, bounds.Bottom),
                                 new Point(bounds.Right, bounds.Bottom - arcSize),
                                 new Point(bounds.Right, bounds.Y + arcSize),
                                 new Point(bounds.Right - arcSize, bounds.Y),
                                 new Point(bounds.X + arcSize, bounds.Y)
                             };
            var streamGeometry = new StreamGeometry
                                     {
                                         FillRule = FillRule.Nonzero
                                     };
            using (var context = streamGeometry.Open())
            {
                // These four spots use a walk that starts at point 0 and goes down the left edge,
                // along the bottom, up the right and back along the top, counterclockwise on
                // screen; the other four use the reverse walk from point 7. Each pointer is
                // inserted right after the arc that leads onto its edge, so in either direction it
                // lands next to the corner its name gives.
                if (pointerSpot == BalloonPointerSpot.TopRight ||
                    pointerSpot == BalloonPointerSpot.BottomLeft ||
                    pointerSpot == BalloonPointerSpot.LeftTop ||
                    pointerSpot == BalloonPointerSpot.RightBottom)
                {
                    context.BeginFigure(points[0], isFilled: true, isClosed: true);
                    // A pointer is added only when pointerLength is positive; otherwise that edge
                    // is one straight line.
                    if (pointerLength > 0 && pointerSpot == BalloonPointerSpot.LeftTop)
                    {
                        // LeftTop example with length 10 and arcSize 10: the body starts at X =
                        // 10, so point 0 is (10, 10). The path goes to (10, 20), out to the tip at
                        // (0, 20), then diagonally back to (10, 40) before continuing down the
                        // edge.
                        context.LineTo(new Point(points[0].X, points[0].Y + OPENING_GAP), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[0].X - pointerLength, points[0].Y + OPENING_GAP), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[0].X, points[0].Y + OPENING_GAP + OPENING_GAP*2),
                                       isStroked: true, isSmoothJoin: false);
                    }

                    context.LineTo(points[1], isStroked: true, isSmoothJoin: false);
                    // The arc sweep follows the walk direction, so each corner bulges outward;
                    // each arc is a quarter turn, so the large-arc flag is false.
                    context.ArcTo(points[2], new Size(arcSize, arcSize), 0, false, SweepDirection.Counterclockwise,
                                  isStroked: true, isSmoothJoin: false);

                    if (pointerLength > 0 && pointerSpot == BalloonPointerSpot.BottomLeft)
                    {
                        // BottomLeft: the base runs rightward along the bottom from point 2, and
                        // the tip hangs below it by pointerLength, inside the strip
                        // GetBoundsWithoutPointer left free at the bottom.
                        context.LineTo(new Point(points[2].X + OPENING_GAP, points[2].Y), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[2].X + OPENING_GAP, points[2].Y + pointerLength), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[2].X + OPENING_GAP + OPENING_GAP*2, points[2].Y),
                                       isStroked: true, isSmoothJoin: false);
                    }

                    context.LineTo(points[3], isStroked: true, isSmoothJoin: false);
                    context.ArcTo(points[4], new Size(arcSize, arcSize), 0, false, SweepDirection.Counterclockwise,
                                  isStroked: true, isSmoothJoin: false);

                    if (pointerLength > 0 && pointerSpot == BalloonPointerSpot.RightBottom)
                    {
                        context.LineTo(new Point(points[4].X, points[4].Y - OPENING_GAP), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[4].X + pointerLength, points[4].Y - OPENING_GAP), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[4].X, points[4].Y - OPENING_GAP - OPENING_GAP*2),
                                       isStroked: true, isSmoothJoin: false);
                    }

                    context.LineTo(points[5], isStroked: true, isSmoothJoin: false);
                    context.ArcTo(points[6], new Size(arcSize, arcSize), 0, false, SweepDirection.Counterclockwise,
                                  isStroked: true, isSmoothJoin: false);

                    if (pointerLength > 0 && pointerSpot == BalloonPointerSpot.TopRight)
                    {
                        context.LineTo(new Point(points[6].X - OPENING_GAP, points[6].Y), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[6].X - OPENING_GAP, points[6].Y - pointerLength), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[6].X - OPENING_GAP - OPENING_GAP*2, points[6].Y),
                                       isStroked: true, isSmoothJoin: false);
                    }

                    context.LineTo(points[7], isStroked: true, isSmoothJoin: false);
                    // The last arc returns to point 0, and isClosed on BeginFigure closes the
                    // figure for stroking.
                    context.ArcTo(points[0], new Size(arcSize, arcSize), 0, false, SweepDirection.Counterclockwise,
                                  isStroked: true, isSmoothJoin: false);
                }
                else
                {
                    // Reverse walk: from point 7 rightward along the top, down the right edge,
                    // back along the bottom and up the left edge, clockwise on screen, so these
                    // arcs use SweepDirection.Clockwise.
                    context.BeginFigure(points[7], isFilled: true, isClosed: true);
                    if (pointerLength > 0 && pointerSpot == BalloonPointerSpot.TopLeft)
                    {
                        // TopLeft: from the top-left arc end, the pointer rises above the top edge
                        // by pointerLength, into the strip that was left empty by setting the
                        // body's Y to PointerLength.
                        context.LineTo(new Point(points[7].X + OPENING_GAP, points[7].Y), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[7].X + OPENING_GAP, points[7].Y - pointerLength), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[7].X + OPENING_GAP + OPENING_GAP*2, points[7].Y),
                                       isStroked: true, isSmoothJoin: false);
                    }

                    context.LineTo(points[6], isStroked: true, isSmoothJoin: false);
                    context.ArcTo(points[5], new Size(arcSize, arcSize), 0, false, SweepDirection.Clockwise,
                                  isStroked: true, isSmoothJoin: false);

                    if (pointerLength > 0 && pointerSpot == BalloonPointerSpot.RightTop)
                    {
                        context.LineTo(new Point(points[5].X, points[5].Y + OPENING_GAP), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[5].X + pointerLength, points[5].Y + OPENING_GAP), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[5].X, points[5].Y + OPENING_GAP + OPENING_GAP*2),
                                       isStroked: true, isSmoothJoin: false);
                    }

                    context.LineTo(points[4], isStroked: true, isSmoothJoin: false);
                    context.ArcTo(points[3], new Size(arcSize, arcSize), 0, false, SweepDirection.Clockwise,
                                  isStroked: true, isSmoothJoin: false);

                    if (pointerLength > 0 && pointerSpot == BalloonPointerSpot.BottomRight)
                    {
                        // BottomRight: walking leftward along the bottom, the base starts 10 units
                        // left of point 3 and the tip drops below the edge by pointerLength.
                        context.LineTo(new Point(points[3].X - OPENING_GAP, points[3].Y), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[3].X - OPENING_GAP, points[3].Y + pointerLength), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[3].X - OPENING_GAP - OPENING_GAP*2, points[3].Y),
                                       isStroked: true, isSmoothJoin: false);
                    }

                    context.LineTo(points[2], isStroked: true, isSmoothJoin: false);
                    context.ArcTo(points[1], new Size(arcSize, arcSize), 0, false, SweepDirection.Clockwise,
                                  isStroked: true, isSmoothJoin: false);

                    if (pointerLength > 0 && pointerSpot == BalloonPointerSpot.LeftBottom)
                    {
                        context.LineTo(new Point(points[1].X, points[1].Y - OPENING_GAP), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[1].X - pointerLength, points[1].Y - OPENING_GAP), isStroked: true,
                                       isSmoothJoin: false);
                        context.LineTo(new Point(points[1].X, points[1].Y - OPENING_GAP - OPENING_GAP*2),
                                       isStroked: true, isSmoothJoin: false);
                    }

                    context.LineTo(points[0], isStroked: true, isSmoothJoin: false);
                    context.ArcTo(points[7], new Size(arcSize, arcSize), 0, false, SweepDirection.Clockwise,
                                  isStroked: true, isSmoothJoin: false);
                }
            }
            return streamGeometry;
        }

        /// <summary>
        /// Vertical gradient from white at the top to RGB (239, 240, 246) at 80 percent of the
        /// height; below that point the last color is held.
        /// </summary>
        private static Brush CreateDefaultBackgroundBrush()
        {
            return new LinearGradientBrush(
                new GradientStopCollection
                    {
                        new GradientStop(Colors.White, 0.0),
                        new GradientStop(Color.FromRgb(239, 240, 246), 0.8)
                    },
                new Point(0, 0),
                new Point(0, 1));
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The desired size is the child's desired size, plus twice BorderThickness on each axis,
        /// plus PointerLength on the pointer axis. Example: a child wanting 100 x 40, with border
        /// 1, length 10 and BottomLeft, gives 102 x 52. With no child the result is 2 x 12.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var child = Child;
            var measureSize = new Size(0, 0);
            if (child != null)
            {
                Size childConstraint;
                if (PointerSpot == BalloonPointerSpot.TopLeft ||
                    PointerSpot == BalloonPointerSpot.TopRight ||
                    PointerSpot == BalloonPointerSpot.BottomLeft ||
                    PointerSpot == BalloonPointerSpot.BottomRight)
                {
                    // The child is offered the constraint minus the pointer strip, clamped at 0
                    // because Size rejects negative values; the border is not subtracted here, and
                    // an infinite constraint stays infinite.
                    childConstraint = new Size(constraint.Width, Math.Max(0, constraint.Height - PointerLength));
                }
                else
                {
                    childConstraint = new Size(Math.Max(0, constraint.Width - PointerLength), constraint.Height);
                }


                child.Measure(childConstraint);

                measureSize.Width += child.DesiredSize.Width;
                measureSize.Height += child.DesiredSize.Height;
            }

            measureSize.Width += BorderThickness*2;
            measureSize.Height += BorderThickness*2;

            if (PointerSpot == BalloonPointerSpot.TopLeft ||
                PointerSpot == BalloonPointerSpot.TopRight ||
                PointerSpot == BalloonPointerSpot.BottomLeft ||
                PointerSpot == BalloonPointerSpot.BottomRight)
            {
                measureSize.Height += PointerLength;
            }
            else
            {
                measureSize.Width += PointerLength;
            }

            return measureSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var child = Child;
            if (child != null)
            {
                // Continuing the 102 x 52 BottomLeft example, the body is (0, 0, 102, 42), and
                // deflating it by the border gives the child (1, 1, 100, 40), matching what it
                // measured.
                var bounds = new Rect(arrangeSize);
                bounds = GetBoundsWithoutPointer(bounds, PointerLength, PointerSpot);
                var borderedBounds = Rect.Inflate(bounds, BorderThickness*-1, BorderThickness*-1);
                child.Arrange(borderedBounds);
            }

            // Returns the full arrange size, pointer strip included, so RenderSize also covers the
            // pointer.
            return arrangeSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            var rect = new Rect(RenderSize);
            var balloon = CreateBalloonGeometry(rect, PointerLength, PointerSpot);
            // The pen is centered on the path, so along the outer edges half of each stroke falls
            // outside rect and is cut off by this clip.
            dc.PushClip(new RectangleGeometry(rect));
            // Background fills the body and pointer as one figure, and a BorderBrush pen of width
            // BorderThickness strokes its outline.
            dc.DrawGeometry(Background, new Pen(BorderBrush, BorderThickness), balloon);
            dc.Pop();
        }

        #endregion

        #endregion

        #region Background Property

        public Brush Background
        {
            get
            {
                return (Brush)GetValue(BackgroundProperty);
            }
            set
            {
                SetValue(BackgroundProperty, value);
            }
        }

        #endregion

        #region BorderBrush Property

        public Brush BorderBrush
        {
            get
            {
                return (Brush)GetValue(BorderBrushProperty);
            }
            set
            {
                SetValue(BorderBrushProperty, value);
            }
        }

        #endregion

        #region BorderThickness Property

        public double BorderThickness
        {
            get
            {
                return (double)GetValue(BorderThicknessProperty);
            }
            set
            {
                SetValue(BorderThicknessProperty, value);
            }
        }

        #endregion

        #region CornerRadius Property

        public double CornerRadius
        {
            get
            {
                return (double)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        #endregion

        #region PointerLength Property

        public double PointerLength
        {
            get
            {
                return (double)GetValue(PointerLengthProperty);
            }
            set
            {
                SetValue(PointerLengthProperty, value);
            }
        }

        #endregion

        #region PointerSpot Property

        public BalloonPointerSpot PointerSpot
        {
            get
            {
                return (BalloonPointerSpot)GetValue(PointerSpotProperty);
            }
            set
            {
                SetValue(PointerSpotProperty, value);
            }
        }

        #endregion
    }
}
