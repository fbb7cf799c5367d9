namespace WpfApplicationFramework.View.Animation
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Linear Linear Gradient Brush Key Frame.
    /// </summary>
    public class LinearLinearGradientBrushKeyFrame : LinearGradientBrushKeyFrame
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinearLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        public LinearLinearGradientBrushKeyFrame() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        public LinearLinearGradientBrushKeyFrame(LinearGradientBrush brush) : base(brush)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        /// <param name="keyTime">KeyTime.</param>
        public LinearLinearGradientBrushKeyFrame(LinearGradientBrush brush, KeyTime keyTime) : base(brush, keyTime)
        {
        }

        /// <summary>
        /// Freezable Create InstanceCore.
        /// </summary>
        /// <returns>Freezable.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new LinearLinearGradientBrushKeyFrame();
        }

        /// <summary>
        /// Update Internal KeyFrame.
        /// </summary>
        protected internal override void UpdateInternalKeyFrame()
        {
            GradientStopCollection gradientStopCollection = this.Value.GradientStops;

            this._colorKeyFrames = new ColorKeyFrame[gradientStopCollection.Count];

            for (int i = 0; i < gradientStopCollection.Count; i++)
            {
                this._colorKeyFrames[i] = new LinearColorKeyFrame(gradientStopCollection[i].Color, this.KeyTime);
            }

            this._startPointKeyFrame = new LinearPointKeyFrame(this.Value.StartPoint, this.KeyTime);
            this._endPointKeyFrame = new LinearPointKeyFrame(this.Value.EndPoint, this.KeyTime);
        }
    }
}
