/*
 * Base for key frames whose value is a LinearGradientBrush. Whenever the Freezable reports a
 * change, OnChanged discards the cached frames and rebuilds them through the subclass's
 * UpdateInternalKeyFrame: one ColorKeyFrame per gradient stop, plus PointKeyFrames for the start
 * and end points. InterpolateValue runs these cached frames against a base brush to produce a new
 * brush part of the way toward Value, which is how the animation classes blend between frames.
 */
namespace WpfApplicationFramework.View.Animation
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Linear Gradient Brush Key Frame.
    /// </summary>
    public abstract class LinearGradientBrushKeyFrame : Freezable, IKeyFrame
    {
        /// <summary>
        /// Key Time.
        /// </summary>
        public static readonly DependencyProperty KeyTimeProperty =
                    DependencyProperty.Register(
                        "KeyTime",
                        typeof(KeyTime),
                        typeof(LinearGradientBrushKeyFrame),
                        new UIPropertyMetadata(default(KeyTime)));

        /// <summary>
        /// Value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
                    DependencyProperty.Register(
                        "Value",
                        typeof(LinearGradientBrush),
                        typeof(LinearGradientBrushKeyFrame),
                        new UIPropertyMetadata(null));

        /// <summary>
        /// _colorKeyFrames.
        /// </summary>
        protected internal ColorKeyFrame[] _colorKeyFrames = null;

        /// <summary>
        /// _startPointKeyFrame.
        /// </summary>
        protected internal PointKeyFrame _startPointKeyFrame = null;

        /// <summary>
        /// _endPointKeyFrame.
        /// </summary>
        protected internal PointKeyFrame _endPointKeyFrame = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGradientBrushKeyFrame"/> class.
        /// </summary>
        protected internal LinearGradientBrushKeyFrame()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        protected internal LinearGradientBrushKeyFrame(LinearGradientBrush brush)
            : this()
        {
            // Setting Value triggers OnChanged, which fills the caches from this brush's stops and
            // points.
            this.Value = brush;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        /// <param name="keyTime">KeyTime.</param>
        protected internal LinearGradientBrushKeyFrame(LinearGradientBrush brush,  KeyTime keyTime)
            : this()
        {
            // Value is set before KeyTime, and the second assignment triggers another rebuild, so
            // the caches end up carrying the given key time.
            this.Value = brush;
            this.KeyTime = keyTime;
        }

        /// <summary>
        /// On Changed Event.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();

            // The caches are cleared first so that a null Value leaves them null rather than
            // holding frames from an earlier brush; InterpolateValue therefore needs a frame whose
            // Value is set.
            this._colorKeyFrames = null;
            this._startPointKeyFrame = null;
            this._endPointKeyFrame = null;

            if (this.Value != null)
            {
                // The subclass chooses the discrete, linear or spline kind of each cached frame.
                this.UpdateInternalKeyFrame();
            }
        }

        /// <summary>
        /// Update Internal KeyFrame.
        /// </summary>
        protected internal abstract void UpdateInternalKeyFrame();

        /// <summary>
        /// Gets or sets KeyTime.
        /// </summary>
        public KeyTime KeyTime
        {
            get
            {
                return (KeyTime)GetValue(KeyTimeProperty);
            }

            set
            {
                SetValue(KeyTimeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets LinearGradientBrush value.
        /// </summary>
        public LinearGradientBrush Value
        {
            get
            {
                return (LinearGradientBrush)GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// KeyTime IKeyFrame interface.
        /// </summary>
        KeyTime IKeyFrame.KeyTime
        {
            get
            {
                return this.KeyTime;
            }

            set
            {
                this.KeyTime = value;
            }
        }

        /// <summary>
        /// Value IKeyFrame interface.
        /// </summary>
        object IKeyFrame.Value
        {
            get
            {
                return this.Value;
            }

            set
            {
                // Null and non-brush values are rejected with ArgumentException, although the
                // typed Value property accepts null.
                if (!(value is LinearGradientBrush))
                {
                    throw new ArgumentException("Value type is not 'LinearGradientBrush'");
                }

                this.Value = (LinearGradientBrush)value;
            }
        }

        /// <summary>
        /// InterpolateValue.
        /// </summary>
        /// <param name="baseValue">base value.</param>
        /// <param name="keyFrameProgress">key frame progress.</param>
        /// <returns>a LinearGradientBrush.</returns>
        public LinearGradientBrush InterpolateValue(LinearGradientBrush baseValue, double keyFrameProgress)
        {
            // Progress must lie in the range 0 to 1 inclusive; for example, 1.2 throws
            // ArgumentOutOfRangeException.
            if (keyFrameProgress < 0.0 || keyFrameProgress > 1.0)
            {
                string message = string.Format("'keyFrameProgress' argument is out of range. >> {0}", keyFrameProgress);
                throw new ArgumentOutOfRangeException("keyFrameProgress", message);
            }

            // The base brush's stops are cloned so the base brush is left unchanged; the clone
            // also supplies the stop offsets, which are kept as they are because only colors are
            // blended.
            GradientStopCollection gradientStopCollection = baseValue.GradientStops.Clone();

            for (int i = 0; i < gradientStopCollection.Count; i++)
            {
                // Base stop i is paired with cached color frame i, so the base brush must have no
                // more stops than Value had when the caches were built. Each color frame blends
                // from the base color toward its own color; for example, a linear frame at 0.5
                // gives the midpoint.
                gradientStopCollection[i].Color = _colorKeyFrames[i].InterpolateValue(baseValue.GradientStops[i].Color, keyFrameProgress);
            }

            // The start and end points are blended the same way, and each call returns a new
            // brush.
            return new LinearGradientBrush(gradientStopCollection)
            {
                StartPoint = _startPointKeyFrame.InterpolateValue(baseValue.StartPoint, keyFrameProgress),
                EndPoint = _endPointKeyFrame.InterpolateValue(baseValue.EndPoint, keyFrameProgress),
            };
        }
    }
}
