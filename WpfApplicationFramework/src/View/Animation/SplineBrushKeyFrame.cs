/*
 * Key frame whose brush blends along a Bézier timing curve: for the current Value it builds spline
 * color, double and point frames for each brush component, all sharing this frame's KeyTime and
 * KeySpline. The spline maps segment progress to an eased progress before each component is
 * blended, so every stop color, offset, point and radius moves with the same easing. A change to
 * KeySpline, Value or KeyTime triggers OnChanged, which rebuilds these frames.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public class SplineBrushKeyFrame : BrushKeyFrame
    {
        /// <summary>
        /// With no spline set, the getter returns a new default KeySpline whose control points
        /// (0,0) and (1,1) make the curve linear; a fresh instance is created on each read.
        /// </summary>
        public KeySpline KeySpline
        {
            get { return (KeySpline)GetValue(KeySplineProperty) ?? new KeySpline(); }
            set { SetValue(KeySplineProperty, value); }
        }
        public static readonly DependencyProperty KeySplineProperty =
                DependencyProperty.Register("KeySpline", typeof(KeySpline), typeof(SplineBrushKeyFrame),
                new UIPropertyMetadata(null));

        public SplineBrushKeyFrame()
            : base()
        {
        }

        public SplineBrushKeyFrame(Brush brush)
            : base(brush)
        {
        }

        public SplineBrushKeyFrame(Brush brush, KeyTime keyTime)
            : base(brush, keyTime)
        {
        }

        /// <summary>
        /// Value and KeyTime are set first, so the internal frames are built once with the default
        /// spline and then rebuilt when KeySpline is assigned here.
        /// </summary>
        public SplineBrushKeyFrame(Brush brush, KeyTime keyTime, KeySpline keySpline)
            : this(brush, keyTime)
        {
            KeySpline = keySpline;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new SplineBrushKeyFrame();
        }

        /// <summary>
        /// Reads KeySpline once for each internal frame; when none is set, each frame gets its own
        /// default instance.
        /// </summary>
        protected internal override void UpdateInternalKeyFrame(object keyValue)
        {
            if (keyValue is SolidColorBrush)
            {
                SolidColorBrush scb = (SolidColorBrush)keyValue;
                InternalSolidColorBrushKeyFrame i = new InternalSolidColorBrushKeyFrame();

                i.Color = new SplineColorKeyFrame(scb.Color, KeyTime, KeySpline);

                _scbKeyFrame = i;
            }
            else if (keyValue is LinearGradientBrush)
            {
                LinearGradientBrush lgb = (LinearGradientBrush)keyValue;
                InternalLinearGradientBrushKeyFrame i = new InternalLinearGradientBrushKeyFrame();

                GradientStopCollection gsc = lgb.GradientStops;
                i.Colors = new ColorKeyFrame[gsc.Count];
                i.Offsets = new DoubleKeyFrame[gsc.Count];

                // One spline color frame and one offset frame per gradient stop, in stop order.
                for (int ii = 0; ii < gsc.Count; ii++)
                {
                    i.Colors[ii] = new SplineColorKeyFrame(gsc[ii].Color, KeyTime, KeySpline);
                    i.Offsets[ii] = new SplineDoubleKeyFrame(gsc[ii].Offset, KeyTime, KeySpline);
                }

                i.StartPoint = new SplinePointKeyFrame(lgb.StartPoint, KeyTime, KeySpline);
                i.EndPoint = new SplinePointKeyFrame(lgb.EndPoint, KeyTime, KeySpline);

                _lgbKeyFrame = i;
            }
            else if (keyValue is RadialGradientBrush)
            {
                RadialGradientBrush rgb = (RadialGradientBrush)keyValue;
                InternalRadialGradientBrushKeyFrame i = new InternalRadialGradientBrushKeyFrame();

                GradientStopCollection gsc = rgb.GradientStops;
                i.Colors = new ColorKeyFrame[gsc.Count];
                i.Offsets = new DoubleKeyFrame[gsc.Count];

                for (int ii = 0; ii < gsc.Count; ii++)
                {
                    i.Colors[ii] = new SplineColorKeyFrame(gsc[ii].Color, KeyTime, KeySpline);
                    i.Offsets[ii] = new SplineDoubleKeyFrame(gsc[ii].Offset, KeyTime, KeySpline);
                }

                // The radial gradient's geometry is eased with the same spline as its stops.
                i.GradientOrigin = new SplinePointKeyFrame(rgb.GradientOrigin, KeyTime, KeySpline);
                i.Center = new SplinePointKeyFrame(rgb.Center, KeyTime, KeySpline);
                i.RadiusX = new SplineDoubleKeyFrame(rgb.RadiusX, KeyTime, KeySpline);
                i.RadiusY = new SplineDoubleKeyFrame(rgb.RadiusY, KeyTime, KeySpline);

                _rgbKeyFrame = i;
            }
        }
    }
}
