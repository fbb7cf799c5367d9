namespace WpfApplicationFramework.View.Animation
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Spline Linear Gradient Brush Key Frame.
    /// </summary>
    public class SplineLinearGradientBrushKeyFrame : LinearGradientBrushKeyFrame
    {
        /// <summary>
        /// KeySplineProperty.
        /// </summary>
        public static readonly DependencyProperty KeySplineProperty =
                    DependencyProperty.Register(
                        "KeySpline",
                        typeof(KeySpline),
                        typeof(SplineLinearGradientBrushKeyFrame),
                        new UIPropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="SplineLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        public SplineLinearGradientBrushKeyFrame() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplineLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        public SplineLinearGradientBrushKeyFrame(LinearGradientBrush brush)
            : base(brush)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplineLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        /// <param name="keyTime">KeyTime.</param>
        public SplineLinearGradientBrushKeyFrame(LinearGradientBrush brush, KeyTime keyTime)
            : base(brush, keyTime)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplineLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        /// <param name="keyTime">KeyTime.</param>
        /// <param name="keySpline">KeySpline.</param>
        public SplineLinearGradientBrushKeyFrame(LinearGradientBrush brush, KeyTime keyTime, KeySpline keySpline)
            : this(brush, keyTime)
        {
            this.KeySpline = keySpline;
        }

        /// <summary>
        /// Freezable Create InstanceCore.
        /// </summary>
        /// <returns>Freezable.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new SplineLinearGradientBrushKeyFrame();
        }

        /// <summary>
        /// Update Internal KeyFrame.
        /// </summary>
        protected internal override void UpdateInternalKeyFrame()
        {
            GradientStopCollection gradientStopCollection = this.Value.GradientStops;
            KeySpline keySpline = this.KeySpline ?? new KeySpline();

            this._colorKeyFrames = new ColorKeyFrame[gradientStopCollection.Count];

            for (int i = 0; i < gradientStopCollection.Count; i++)
            {
                this._colorKeyFrames[i] = new SplineColorKeyFrame(gradientStopCollection[i].Color, this.KeyTime, keySpline);
            }

            this._startPointKeyFrame = new SplinePointKeyFrame(this.Value.StartPoint, this.KeyTime, keySpline);
            this._endPointKeyFrame = new SplinePointKeyFrame(this.Value.EndPoint, this.KeyTime, keySpline);
        }

        /// <summary>
        /// Gets or sets KeySpline.
        /// </summary>
        public KeySpline KeySpline
        {
            get
            {
                return (KeySpline)GetValue(KeySplineProperty);
            }

            set
            {
                SetValue(KeySplineProperty, value);
            }
        }
    }
}
