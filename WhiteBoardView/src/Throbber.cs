/*
 * Draws a spinning loading indicator as a ring of twelve spokes or dots shaded from black to light
 * gray, turned one step at a time. A nested FrameworkElement renders the ring once into a
 * DrawingVisual, and that element is wrapped in a VisualBrush. Draw reuses the brush and a shared
 * RotateTransform across renders and rebuilds the brush only when ThrobberType changes. Reset
 * drops the cached brush, host and transform so the next Draw builds them again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    public class Throbber : UserControl
    {
        private ThrobberVisualHost _throbberHost;
        private Brush _throbberBrush;
        private Transform _throbberTrans;

        /// <summary>
        /// Without an argument the control shows spokes (Bar) rather than dots.
        /// </summary>
        public Throbber() : this(ThrobberType.Bar) { }
        public Throbber(ThrobberType type)
        {
            ThrobberType = type;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The indicator is centred in a rectangle the size of DesiredSize, anchored at the
            // origin.
            Draw(drawingContext, new Rect(DesiredSize));
        }

        // ---
        // implementation

        public ThrobberType ThrobberType { get; set; }

        public void Draw(DrawingContext drawingContext, Rect drawingRect)
        {
            // The indicator is always 32 by 32 whatever the rectangle size. Despite its name,
            // center is the top-left corner of that square: for a 100 by 60 rectangle at 0,0 it is
            // (34,14), which puts circleCenter at (50,30).
            Size size = new Size(32, 32);
            Point center = new Point(drawingRect.Left + (drawingRect.Width - size.Width) / 2,
                drawingRect.Top + (drawingRect.Height - size.Height) / 2);
            Rect buttonRect = new Rect(center, size);
            Point circleCenter = new Point(buttonRect.Left + buttonRect.Width / 2,
                buttonRect.Top + buttonRect.Height / 2);

            // Testing the brush first keeps the host dereference from running before the first
            // build; a type change swaps both host and brush.
            if (_throbberBrush == null
                || _throbberHost.ThrobberType != ThrobberType)
            {
                // A radius of 16 fills the 32-unit square, and 12 elements match the twelve
                // 30-degree key frames below.
                _throbberHost = new ThrobberVisualHost(ThrobberType, circleCenter, 16.0, 12);
                _throbberBrush = new VisualBrush(_throbberHost);
            }

            if (_throbberTrans == null)
            {
                var animation = new DoubleAnimationUsingKeyFrames();
                animation.AutoReverse = false;
                animation.RepeatBehavior = RepeatBehavior.Forever;
                {
                    for (int i = 1; i <= 12; ++i)
                    {
                        // Twelve discrete frames jump the angle 30, 60 up to 360 degrees, which
                        // looks like 0, so the ring moves exactly one element per step instead of
                        // turning smoothly.
                        animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(30.0 * i));
                    }
                }
                animation.Freeze();

                _throbberTrans = new RotateTransform(0.0, circleCenter.X, circleCenter.Y);
                _throbberTrans.ApplyAnimationClock(RotateTransform.AngleProperty, animation.CreateClock());
            }
            // The transform survives across renders, so its pivot is moved to the current centre
            // each time in case the layout rectangle has changed.
            var rotate = (RotateTransform)_throbberTrans;
            rotate.CenterX = circleCenter.X;
            rotate.CenterY = circleCenter.Y;
            drawingContext.PushTransform(_throbberTrans);

            drawingContext.DrawRectangle(_throbberBrush, null, buttonRect);
            // Pop undoes the PushTransform so later drawing on the same context is not rotated.
            drawingContext.Pop();
        }

        public void Reset()
        {
            // All three caches are cleared together, so the animation also restarts from a new
            // clock.
            _throbberHost = null;
            _throbberBrush = null;
            _throbberTrans = null;
        }

        class ThrobberVisualHost : FrameworkElement
        {
            /// <summary>
            /// Holds the single DrawingVisual; the two overrides below expose it so the VisualBrush
            /// can render this element.
            /// </summary>
            private VisualCollection _children;

            public ThrobberVisualHost(ThrobberType type, Point center, double radius, int count)
            {
                ThrobberType = type;

                _children = new VisualCollection(this);
                DrawingVisual drawingVisual = new DrawingVisual();
                DrawingContext drawingContext = drawingVisual.RenderOpen();
                if (type == ThrobberType.Bar)
                {
                    DrawBarThrobber(drawingContext, center, radius, count);
                }
                else
                {
                    DrawCircleThrobber(drawingContext, center, radius, count);
                }
                // Close commits the recorded drawing to the visual before it joins the child
                // collection.
                drawingContext.Close();
                _children.Add(drawingVisual);
            }

            // ---
            // overrided FrameworkElemen's Methods

            protected override int VisualChildrenCount
            {
                get { return _children.Count; }
            }

            protected override Visual GetVisualChild(int index)
            {
                if (index < 0 || index >= _children.Count)
                {
                    throw new ArgumentOutOfRangeException();
                }
                return _children[index];
            }

            // ---
            // implementation

            public ThrobberType ThrobberType { get; private set; }

            private void DrawCircleThrobber(DrawingContext drawingContext, Point center, double radius, int count)
            {
                // Angles are kept in degrees and divided by 180/π for the trig calls; y is negated
                // because screen y grows downward, so elements are placed counterclockwise
                // starting at three o'clock.
                double angleDiff = 360.0 / count;
                double radian = 180.0 / Math.PI;
                double angle = 0.0;
                for (int i = 0; i < count; ++i)
                {
                    double x = Math.Cos(angle / radian) * radius + center.X;
                    double y = -Math.Sin(angle / radian) * radius + center.Y;
                    // Shade rises with the index: 255/12 = 21.25 per step, so element 0 is black
                    // (0) and element 11 is 233.
                    byte gray = (byte)(((double)byte.MaxValue / count) * i);

                    SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(gray, gray, gray));
                    drawingContext.DrawEllipse(brush, null, new Point(x, y), 4, 4);

                    angle += angleDiff;
                }
            }

            private void DrawBarThrobber(DrawingContext drawingContext, Point center, double radius, int count)
            {
                double angleDiff = 360.0 / count;
                double radian = 180.0 / Math.PI;
                double angle = 0.0;
                for (int i = 0; i < count; ++i)
                {
                    // Each bar runs from the full radius inward to half of it, from 16 to 8 units
                    // from the centre.
                    Point start = new Point(Math.Cos(angle / radian) * radius + center.X,
                        -Math.Sin(angle / radian) * radius + center.Y);
                    Point end = new Point(Math.Cos(angle / radian) * (radius / 2.0) + center.X,
                        -Math.Sin(angle / radian) * (radius / 2.0) + center.Y);
                    byte gray = (byte)(((double)byte.MaxValue / count) * i);

                    SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(gray, gray, gray));
                    drawingContext.DrawLine(new Pen(brush, 2), start, end);

                    angle += angleDiff;
                }
            }
        }
    }
}
