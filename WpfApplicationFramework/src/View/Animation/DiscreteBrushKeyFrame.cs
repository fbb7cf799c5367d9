/*
 * Key frame whose brush switches rather than blends: for the current Value it builds discrete
 * color, double and point frames for each brush component, all at this frame's KeyTime. Discrete
 * frames keep the base value until progress reaches 1 and then jump to the target. As a result,
 * BrushKeyFrame.InterpolateValue keeps the starting colors and geometry through the segment and
 * takes on this frame's brush only at its end.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public class DiscreteBrushKeyFrame : BrushKeyFrame
    {
        public DiscreteBrushKeyFrame()
            : base()
        {
        }

        public DiscreteBrushKeyFrame(Brush brush)
            : base(brush)
        {
        }

        public DiscreteBrushKeyFrame(Brush brush, KeyTime keyTime)
            : base(brush, keyTime)
        {
        }

        /// <summary>
        /// Freezable cloning starts from this blank instance; Value and KeyTime are dependency
        /// properties, so the framework copies them onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DiscreteBrushKeyFrame();
        }

        /// <summary>
        /// Called from OnChanged with Value and from InterpolateValue with a bridged gradient; it
        /// replaces only the internal frame that matches the brush's type and leaves the others as
        /// they were.
        /// </summary>
        protected internal override void UpdateInternalKeyFrame(object keyValue)
        {
            if (keyValue is SolidColorBrush)
            {
                SolidColorBrush scb = (SolidColorBrush)keyValue;
                InternalSolidColorBrushKeyFrame i = new InternalSolidColorBrushKeyFrame();

                i.Color = new DiscreteColorKeyFrame(scb.Color, KeyTime);

                _scbKeyFrame = i;
            }
            else if (keyValue is LinearGradientBrush)
            {
                LinearGradientBrush lgb = (LinearGradientBrush)keyValue;
                InternalLinearGradientBrushKeyFrame i = new InternalLinearGradientBrushKeyFrame();

                GradientStopCollection gsc = lgb.GradientStops;
                // One color frame and one offset frame per gradient stop, indexed like the stops,
                // so three stops give arrays of length three.
                i.Colors = new ColorKeyFrame[gsc.Count];
                i.Offsets = new DoubleKeyFrame[gsc.Count];

                for (int ii = 0; ii < gsc.Count; ii++)
                {
                    i.Colors[ii] = new DiscreteColorKeyFrame(gsc[ii].Color, KeyTime);
                    i.Offsets[ii] = new DiscreteDoubleKeyFrame(gsc[ii].Offset, KeyTime);
                }

                i.StartPoint = new DiscretePointKeyFrame(lgb.StartPoint, KeyTime);
                i.EndPoint = new DiscretePointKeyFrame(lgb.EndPoint, KeyTime);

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
                    i.Colors[ii] = new DiscreteColorKeyFrame(gsc[ii].Color, KeyTime);
                    i.Offsets[ii] = new DiscreteDoubleKeyFrame(gsc[ii].Offset, KeyTime);
                }

                i.GradientOrigin = new DiscretePointKeyFrame(rgb.GradientOrigin, KeyTime);
                i.Center = new DiscretePointKeyFrame(rgb.Center, KeyTime);
                i.RadiusX = new DiscreteDoubleKeyFrame(rgb.RadiusX, KeyTime);
                i.RadiusY = new DiscreteDoubleKeyFrame(rgb.RadiusY, KeyTime);

                _rgbKeyFrame = i;
            }
        }
    }
}
