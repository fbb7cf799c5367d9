namespace WpfApplicationFramework.View.Animation
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Discrete Linear Gradient Brush Key Frame.
    /// </summary>
    public class DiscreteLinearGradientBrushKeyFrame : LinearGradientBrushKeyFrame
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        public DiscreteLinearGradientBrushKeyFrame() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        public DiscreteLinearGradientBrushKeyFrame(LinearGradientBrush brush) : base(brush)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteLinearGradientBrushKeyFrame"/> class.
        /// </summary>
        /// <param name="brush">LinearGradientBrush.</param>
        /// <param name="keyTime">KeyTime.</param>
        public DiscreteLinearGradientBrushKeyFrame(LinearGradientBrush brush, KeyTime keyTime) : base(brush, keyTime)
        {
        }

        /// <summary>
        /// Freezable Create InstanceCore.
        /// </summary>
        /// <returns>Freezable.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new DiscreteLinearGradientBrushKeyFrame();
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
                this._colorKeyFrames[i] = new DiscreteColorKeyFrame(gradientStopCollection[i].Color, this.KeyTime);
            }

            this._startPointKeyFrame = new DiscretePointKeyFrame(this.Value.StartPoint, this.KeyTime);
            this._endPointKeyFrame = new DiscretePointKeyFrame(this.Value.EndPoint, this.KeyTime);
        }
    }
}
