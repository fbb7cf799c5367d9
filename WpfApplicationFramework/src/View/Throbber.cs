/*
 * Draws a 32×32 busy indicator centered in the control's desired size. A ring of 12 gray spokes or
 * dots is painted once into a DrawingVisual owned by a private host element and wrapped in a
 * VisualBrush. That brush is drawn under a RotateTransform whose angle a repeating key-frame
 * animation steps one spoke at a time. The host, brush and transform are cached across renders and
 * rebuilt only when the type differs from the cached host's type or after Reset clears them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View
{
    public class Throbber : UserControl
    {
        /// <summary>
        /// The cached host's ThrobberType is compared with the current one to detect that the
        /// graphics need rebuilding.
        /// </summary>
        private ThrobberVisualHost _throbberHost;
        private Brush _throbberBrush;
        private Transform _throbberTrans;

        public Throbber()
            : this(ThrobberType.Bar)  
        { }

        public Throbber(ThrobberType type)
        {
            ThrobberType = type;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Rect(DesiredSize) has its origin at 0,0, so drawing is relative to the control's own
            // coordinate space.
            Draw(drawingContext, new Rect(DesiredSize));
        }

        /// <summary>
        /// Setting this does not trigger a redraw; the new graphics appear at the next OnRender.
        /// </summary>
        public ThrobberType ThrobberType
        {
            get;
            set;
        }

        public void Draw(DrawingContext drawingContext, Rect drawingRect)
        {
            Size botSize = new Size(32, 32);
            // Example: a 100×60 rect at the origin gives botPos (34,14) and botCenter (50,30).
            Point botPos = new Point(drawingRect.Left + (drawingRect.Width - botSize.Width) / 2,
                                     drawingRect.Top + (drawingRect.Height - botSize.Height) / 2);
            Rect botRect = new Rect(botPos, botSize);
            Point botCenter = new Point(botRect.Left + botRect.Width / 2, botRect.Top + botRect.Height / 2);
            int nDivCount = 12;

            // Host and brush are always assigned and cleared together, so a non-null brush means
            // _throbberHost can be dereferenced.
            if (_throbberBrush == null ||
                _throbberHost.ThrobberType != ThrobberType)
            {
                // A radius of 16 is half of the 32-unit box, so the spoke tips reach its edges.
                _throbberHost = new ThrobberVisualHost(ThrobberType, botCenter, 16, nDivCount);
                _throbberBrush = new VisualBrush(_throbberHost);
            }

            if (_throbberTrans == null)
            {
                DoubleAnimationUsingKeyFrames aroundAnime =
                    new DoubleAnimationUsingKeyFrames();
                aroundAnime.AutoReverse = false;
                aroundAnime.RepeatBehavior = RepeatBehavior.Forever;
                // Integer division gives 30 degrees per step, so the frames are 30, 60 … 360 and
                // the last equals a full turn. With a count that does not divide 360 the steps
                // round down, for example 7 gives 51 and a final 357.
                for (int i = 1; i <= nDivCount; i++)
                {
                    aroundAnime.KeyFrames.Add(new DiscreteDoubleKeyFrame(
                        (360 / nDivCount) * i));
                }
                aroundAnime.Freeze();

                // The transform is created once; its rotation center is updated on every draw
                // below so it follows the rectangle when the size later changes.
                _throbberTrans = new RotateTransform(0, botCenter.X, botCenter.Y);
                _throbberTrans.ApplyAnimationClock(RotateTransform.AngleProperty,
                    aroundAnime.CreateClock());
            }

            RotateTransform rotateTrans = (RotateTransform)_throbberTrans;
            rotateTrans.CenterX = botCenter.X;
            rotateTrans.CenterY = botCenter.Y;

            // The transform applies only to the rectangle drawn before Pop.
            drawingContext.PushTransform(_throbberTrans);
            drawingContext.DrawRectangle(_throbberBrush, null, botRect);
            drawingContext.Pop();
        }

        /// <summary>
        /// Forces the next Draw to rebuild everything at the then-current center; it does not
        /// request a redraw.
        /// </summary>
        public void Reset()
        {
            _throbberHost = null;
            _throbberBrush = null;
            _throbberTrans = null;
        }

        /// <summary>
        /// Exposes a single DrawingVisual child through VisualChildrenCount and GetVisualChild so
        /// the element can serve as a VisualBrush's visual.
        /// </summary>
        private class ThrobberVisualHost : FrameworkElement
        {
            private VisualCollection _children;

            public ThrobberVisualHost(ThrobberType type, Point center, double radius, int count)
            {
                ThrobberType = type;

                _children = new VisualCollection(this);

                DrawingVisual visual = new DrawingVisual();
                DrawingContext drawContext = visual.RenderOpen();
                if (type == WpfApplicationFramework.View.ThrobberType.Bar)
                {
                    DrawBarThrobber(drawContext, center, radius, count);
                }
                else
                {
                    DrawCircleThrobber(drawContext, center, radius, count);
                }
                drawContext.Close();

                // Adding the visual to the collection created with this as owner makes it a visual
                // child of the host.
                _children.Add(visual);
            }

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

            public ThrobberType ThrobberType
            {
                get;
                private set;
            }

            private void DrawCircleThrobber(DrawingContext drawingContext, Point center, double radius, int count)
            {
                // With 12 items each step is 30 degrees. dgrToRad holds degrees per radian, so
                // dividing by it converts degrees to radians.
                var diff = 360.0 / count;
                double dgrToRad = (180 / Math.PI);
                double degree = 0;

                for (int i = 0; i < count; i++)
                {
                    double x = Math.Cos(degree / dgrToRad) * radius + center.X;
                    // Y is negated because screen Y grows downward, so the items are laid out
                    // counterclockwise on screen starting from the right.
                    double y = -1 * Math.Sin(degree / dgrToRad) * radius + center.Y;
                    // Shades run from black at i = 0 to 255 / 12 × 11 = 233.75, truncated to 233,
                    // so the item to the right is darkest.
                    byte gray = (byte)(255.0 / count * i);
                    var brush = new SolidColorBrush(Color.FromRgb(gray, gray, gray));
                    drawingContext.DrawEllipse(
                        brush,
                        null,
                        new Point(x, y), 
                        4,            // radiusX  
                        4);           // radiusY

                    degree += diff;
                }
            }

            private void DrawBarThrobber(DrawingContext drawingContext, Point center, double radius, int count)
            {
                var diff = 360.0 / count;
                double dgrToRad = (180 / Math.PI);
                double degree = 0;

                for (int i = 0; i < count; i++)
                {
                    Point point1 = new Point(Math.Cos(degree / dgrToRad) * radius + center.X,
                                    -1 * Math.Sin(degree / dgrToRad) * radius + center.Y);
                    // The inner point sits at half the radius, so each spoke spans from 8 to 16
                    // units out from the center.
                    Point point2 = new Point(Math.Cos(degree / dgrToRad) * (radius / 2) + center.X,
                                             -1 * Math.Sin(degree / dgrToRad) * (radius / 2) + center.Y);
                    byte gray = (byte)(255.0 / count * i);
                    var brush = new SolidColorBrush(Color.FromRgb(gray, gray, gray));
                    Pen pen = new Pen(brush, 2);
                    
                    drawingContext.DrawLine(pen, point1, point2);

                    degree += diff;
                }
            }
        }
    }
}
