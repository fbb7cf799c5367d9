/*
 * Provides animation key frames whose values are whole RadialGradientBrush objects, built from
 * WPF's own colour, point and double key frames. Whenever a dependency property changes, OnChanged
 * drops the cached per-part frames and, if Value is set, has the subclass rebuild them as
 * discrete, linear or spline frames. InterpolateValue then runs each part of the base brush
 * through its cached frame: the stop colours, gradient origin, centre and both radii. It builds a
 * new brush from the results. The cached frames must therefore exist, which means Value must be
 * set, before an animation asks for values.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    /// <summary>
    /// Base for the three interpolation kinds; a subclass only chooses which WPF key frame type
    /// wraps each part of the brush and how to create an empty copy of itself.
    /// </summary>
    public abstract class RadialGradientBrushKeyFrame : Freezable, IKeyFrame
    {
        /// <summary>
        /// Being a dependency property of a Freezable, a change here reaches OnChanged, so the
        /// internal frames are rebuilt with the new time.
        /// </summary>
        public static readonly DependencyProperty KeyTimeProperty = DependencyProperty.Register(
            "KeyTime",
            typeof(KeyTime),
            typeof(RadialGradientBrushKeyFrame),
            new UIPropertyMetadata(default(KeyTime)));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(RadialGradientBrush),
            typeof(RadialGradientBrushKeyFrame),
            new UIPropertyMetadata(null));

        /// <summary>
        /// One colour frame per gradient stop of Value, matched by index to Value.GradientStops;
        /// like the four fields below it, this is null while Value is unset.
        /// </summary>
        protected internal ColorKeyFrame[] _colorKeyFrames = null;
        protected internal PointKeyFrame _gradientOriginKeyFrame = null;
        protected internal PointKeyFrame _centerKeyFrame = null;
        protected internal DoubleKeyFrame _radiusXKeyFrame = null;
        protected internal DoubleKeyFrame _radiusYKeyFrame = null;

        protected internal RadialGradientBrushKeyFrame()
        {
        }

        protected internal RadialGradientBrushKeyFrame(RadialGradientBrush brush)
        {
            // Setting Value raises OnChanged, which builds the internal frames right away.
            this.Value = brush;
        }

        protected internal RadialGradientBrushKeyFrame(RadialGradientBrush brush, KeyTime keyTime)
        {
            // Value is set before KeyTime, so the frames are built twice; the second build carries
            // the given KeyTime.
            this.Value = brush;
            this.KeyTime = keyTime;
        }

        /// <summary>
        /// Freezable calls this after any of its dependency properties changes, so KeyTime, Value
        /// and KeySpline all lead here.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();

            // Clearing first means a frame whose Value became null keeps no frames from the
            // previous brush.
            this._colorKeyFrames = null;
            this._gradientOriginKeyFrame = null;
            this._centerKeyFrame = null;
            this._radiusXKeyFrame = null;
            this._radiusYKeyFrame = null;

            if (this.Value != null)
            {
                this.UpdateInternalKeyFrame();
            }
        }

        /// <summary>
        /// Must fill all five cached fields from Value; OnChanged calls it only when Value is
        /// non-null.
        /// </summary>
        protected internal abstract void UpdateInternalKeyFrame();

        public KeyTime KeyTime
        {
            get { return (KeyTime)this.GetValue(KeyTimeProperty); }
            set { this.SetValue(KeyTimeProperty, value); }
        }

        public RadialGradientBrush Value
        {
            get { return (RadialGradientBrush)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        KeyTime IKeyFrame.KeyTime
        {
            get { return this.KeyTime; }
            set { this.KeyTime = value; }
        }

        object IKeyFrame.Value
        {
            get { return this.Value; }
            set
            {
                // A null value also fails this type test, so Value cannot be cleared through the
                // IKeyFrame interface.
                if ((value is RadialGradientBrush) == false)
                {
                    throw new ArgumentException("Value type is not 'RadialGradientBrush'");
                }

                this.Value = (RadialGradientBrush)value;
            }
        }

        public RadialGradientBrush InterpolateValue(RadialGradientBrush baseValue, double keyFrameProgress)
        {
            // Both ends are allowed: 0.0 and 1.0 pass, 1.01 throws.
            if (keyFrameProgress < 0.0 || keyFrameProgress > 1.0)
            {
                throw new ArgumentOutOfRangeException("keyFrameProgress", string.Format("'keyFrameProgress' argument is out of range. >> {0}", keyFrameProgress));
            }

            // GradientStops.
            var newGradientStops = baseValue.GradientStops.Clone();
            // Stops are paired by index, so the base brush must have no more stops than Value, or
            // the lookup in _colorKeyFrames runs past its end.
            for (var i = 0; i < newGradientStops.Count; i++)
            {
                newGradientStops[i].Color = this._colorKeyFrames[i].InterpolateValue(baseValue.GradientStops[i].Color, keyFrameProgress);
            }

            // Example with a linear frame: Value.RadiusX 1.0, base RadiusX 0.5 and progress 0.4
            // give 0.5 + (1.0 − 0.5) × 0.4 = 0.7. A discrete frame keeps 0.5 until progress
            // reaches 1.0.
            var newBrush = new RadialGradientBrush(newGradientStops)
            {
                GradientOrigin = this._gradientOriginKeyFrame.InterpolateValue(baseValue.GradientOrigin, keyFrameProgress),
                Center = this._centerKeyFrame.InterpolateValue(baseValue.Center, keyFrameProgress),
                RadiusX = this._radiusXKeyFrame.InterpolateValue(baseValue.RadiusX, keyFrameProgress),
                RadiusY = this._radiusYKeyFrame.InterpolateValue(baseValue.RadiusY, keyFrameProgress)
            };

            return newBrush;
        }
    }

    public class DiscreteRadialGradientBrushKeyFrame : RadialGradientBrushKeyFrame
    {
        public DiscreteRadialGradientBrushKeyFrame()
            : base()
        {
        }

        public DiscreteRadialGradientBrushKeyFrame(RadialGradientBrush brush)
            : base(brush)
        {
        }

        public DiscreteRadialGradientBrushKeyFrame(RadialGradientBrush brush, KeyTime keyTime)
            : base(brush, keyTime)
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this empty instance and copies the property values
            // onto it afterwards.
            return new DiscreteRadialGradientBrushKeyFrame();
        }

        /// <summary>
        /// Discrete WPF frames return the base value until progress reaches 1.0 and only then jump
        /// to this frame's value, so the whole brush switches at once.
        /// </summary>
        protected internal override void UpdateInternalKeyFrame()
        {
            // GradientStops.
            var gradientStops = this.Value.GradientStops;
            this._colorKeyFrames = new ColorKeyFrame[gradientStops.Count];
            for (var i = 0; i < gradientStops.Count; i++)
            {
                this._colorKeyFrames[i] = new DiscreteColorKeyFrame(gradientStops[i].Color, this.KeyTime);
            }

            this._gradientOriginKeyFrame = new DiscretePointKeyFrame(this.Value.GradientOrigin, this.KeyTime);
            this._centerKeyFrame = new DiscretePointKeyFrame(this.Value.Center, this.KeyTime);
            this._radiusXKeyFrame = new DiscreteDoubleKeyFrame(this.Value.RadiusX, this.KeyTime);
            this._radiusYKeyFrame = new DiscreteDoubleKeyFrame(this.Value.RadiusY, this.KeyTime);
        }
    }

    public class LinearRadialGradientBrushKeyFrame : RadialGradientBrushKeyFrame
    {
        public LinearRadialGradientBrushKeyFrame()
            : base()
        {
        }

        public LinearRadialGradientBrushKeyFrame(RadialGradientBrush brush)
            : base(brush)
        {
        }

        public LinearRadialGradientBrushKeyFrame(RadialGradientBrush brush, KeyTime keyTime)
            : base(brush, keyTime)
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new LinearRadialGradientBrushKeyFrame();
        }

        /// <summary>
        /// Linear WPF frames move each part in proportion to progress, giving base + (target −
        /// base) × progress for every colour channel, point coordinate and radius.
        /// </summary>
        protected internal override void UpdateInternalKeyFrame()
        {
            // GradientStops.
            var gradientStops = this.Value.GradientStops;
            this._colorKeyFrames = new ColorKeyFrame[gradientStops.Count];
            for (var i = 0; i < gradientStops.Count; i++)
            {
                this._colorKeyFrames[i] = new LinearColorKeyFrame(gradientStops[i].Color, this.KeyTime);
            }

            this._gradientOriginKeyFrame = new LinearPointKeyFrame(this.Value.GradientOrigin, this.KeyTime);
            this._centerKeyFrame = new LinearPointKeyFrame(this.Value.Center, this.KeyTime);
            this._radiusXKeyFrame = new LinearDoubleKeyFrame(this.Value.RadiusX, this.KeyTime);
            this._radiusYKeyFrame = new LinearDoubleKeyFrame(this.Value.RadiusY, this.KeyTime);
        }
    }

    public class SplineRadialGradientBrushKeyFrame : RadialGradientBrushKeyFrame
    {
        /// <summary>
        /// Defaults to null; the spline frames below receive whatever value it holds when they are
        /// built, or a linear spline while it is null.
        /// </summary>
        public static readonly DependencyProperty KeySplineProperty = DependencyProperty.Register(
            "KeySpline",
            typeof(KeySpline),
            typeof(SplineRadialGradientBrushKeyFrame),
            new UIPropertyMetadata(null));

        public SplineRadialGradientBrushKeyFrame()
            : base()
        {
        }

        public SplineRadialGradientBrushKeyFrame(RadialGradientBrush brush)
            : base(brush)
        {
        }

        public SplineRadialGradientBrushKeyFrame(RadialGradientBrush brush, KeyTime keyTime)
            : base(brush, keyTime)
        {
        }

        public SplineRadialGradientBrushKeyFrame(RadialGradientBrush brush, KeyTime keyTime, KeySpline keySpline)
            : base(brush, keyTime)
        {
            // The base constructor has already built frames while KeySpline was still null; this
            // assignment raises OnChanged again, so the frames are rebuilt with the given spline.
            this.KeySpline = keySpline;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new SplineRadialGradientBrushKeyFrame();
        }

        /// <summary>
        /// Every part gets the same KeySpline, so colours, centre, origin and radii all follow one
        /// shared eased progress curve.
        /// </summary>
        protected internal override void UpdateInternalKeyFrame()
        {
            var keySpline = this.KeySpline ?? new KeySpline();

            // GradientStops.
            var gradientStops = this.Value.GradientStops;
            this._colorKeyFrames = new ColorKeyFrame[gradientStops.Count];
            for (var i = 0; i < gradientStops.Count; i++)
            {
                this._colorKeyFrames[i] = new SplineColorKeyFrame(gradientStops[i].Color, this.KeyTime, keySpline);
            }

            this._gradientOriginKeyFrame = new SplinePointKeyFrame(this.Value.GradientOrigin, this.KeyTime, keySpline);
            this._centerKeyFrame = new SplinePointKeyFrame(this.Value.Center, this.KeyTime, keySpline);
            this._radiusXKeyFrame = new SplineDoubleKeyFrame(this.Value.RadiusX, this.KeyTime, keySpline);
            this._radiusYKeyFrame = new SplineDoubleKeyFrame(this.Value.RadiusY, this.KeyTime, keySpline);
        }

        public KeySpline KeySpline
        {
            get { return (KeySpline)this.GetValue(KeySplineProperty); }
            set { this.SetValue(KeySplineProperty, value); }
        }
    }
}
