/*
 * Key frame whose brush blends in proportion to progress: for the current Value it builds linear
 * color, double and point frames for each brush component at this frame's KeyTime.
 * BrushKeyFrame.InterpolateValue therefore moves every stop color, offset, point and radius in a
 * straight line as progress advances.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public class LinearBrushKeyFrame : BrushKeyFrame
    {
        public LinearBrushKeyFrame()
            : base()
        {
        }

        public LinearBrushKeyFrame(Brush brush)
            : base(brush)
        {
        }

        public LinearBrushKeyFrame(Brush brush, KeyTime keyTime)
            : base(brush, keyTime)
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new LinearBrushKeyFrame();
        }

        /// <summary>
        /// Only the internal frame matching the brush type is replaced, here with linear frames;
        /// other brush kinds leave all of them as they were.
        /// </summary>
        protected internal override void UpdateInternalKeyFrame(object keyValue)
        {
            if (keyValue is SolidColorBrush)
            {
                SolidColorBrush scb = (SolidColorBrush)keyValue;
                InternalSolidColorBrushKeyFrame i = new InternalSolidColorBrushKeyFrame();

                // The color frame blends every channel, alpha included, in proportion to progress.
                i.Color = new LinearColorKeyFrame(scb.Color, KeyTime);

                _scbKeyFrame = i;
            }
            else if (keyValue is LinearGradientBrush)
            {
                LinearGradientBrush lgb = (LinearGradientBrush)keyValue;
                InternalLinearGradientBrushKeyFrame i = new InternalLinearGradientBrushKeyFrame();

                // Arrays follow stop order: a base stop offset of 0.2 and 0.6 here give 0.4 at
                // progress 0.5.
                GradientStopCollection gsc = lgb.GradientStops;
                i.Colors = new ColorKeyFrame[gsc.Count];
                i.Offsets = new DoubleKeyFrame[gsc.Count];

                for (int ii = 0; ii < gsc.Count; ii++)
                {
                    i.Colors[ii] = new LinearColorKeyFrame(gsc[ii].Color, KeyTime);
                    i.Offsets[ii] = new LinearDoubleKeyFrame(gsc[ii].Offset, KeyTime);
                }

                // Start and end points also move linearly: an EndPoint going from (1,0) to (1,1)
                // is at (1,0.5) halfway.
                i.StartPoint = new LinearPointKeyFrame(lgb.StartPoint, KeyTime);
                i.EndPoint = new LinearPointKeyFrame(lgb.EndPoint, KeyTime);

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
                    i.Colors[ii] = new LinearColorKeyFrame(gsc[ii].Color, KeyTime);
                    i.Offsets[ii] = new LinearDoubleKeyFrame(gsc[ii].Offset, KeyTime);
                }

                // Radii follow the same rule: RadiusX going from 0.5 to 1.0 is 0.75 at progress
                // 0.5.
                i.GradientOrigin = new LinearPointKeyFrame(rgb.GradientOrigin, KeyTime);
                i.Center = new LinearPointKeyFrame(rgb.Center, KeyTime);
                i.RadiusX = new LinearDoubleKeyFrame(rgb.RadiusX, KeyTime);
                i.RadiusY = new LinearDoubleKeyFrame(rgb.RadiusY, KeyTime);

                _rgbKeyFrame = i;
            }
        }
    }
}
