namespace WpfApplicationFramework.View.Animation
{
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Linear Gradient Brush KeyFrame Collection.
    /// </summary>
    public class LinearGradientBrushKeyFrameCollection : KeyFrameCollection<LinearGradientBrushKeyFrame>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGradientBrushKeyFrameCollection"/> class.
        /// </summary>
        public LinearGradientBrushKeyFrameCollection() : base()
        {
        }

        /// <summary>
        /// Delegate the actual instantiation of the LinearGradientBrushKeyFrameCollection instance.
        /// </summary>
        /// <returns>Freeze-able of LinearGradientBrushKeyFrameCollection.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new LinearGradientBrushKeyFrameCollection();
        }

        /// <summary>
        /// Gets a new empty LinearGradientBrushKeyFrameCollection.
        /// </summary>
        public static LinearGradientBrushKeyFrameCollection Empty
        {
            get
            {
                return new LinearGradientBrushKeyFrameCollection();
            }
        }
    }
}
