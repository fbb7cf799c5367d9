namespace WpfApplicationFramework.View.Animation
{
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// SolidColor Brush KeyFrame Collection.
    /// </summary>
    public class SolidColorBrushKeyFrameCollection : KeyFrameCollection<SolidColorBrushKeyFrame>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SolidColorBrushKeyFrameCollection"/> class.
        /// </summary>
        public SolidColorBrushKeyFrameCollection() : base()
        {
        }

        /// <summary>
        /// Delegate the actual instantiation of the SolidColorBrushKeyFrameCollection instance.
        /// </summary>
        /// <returns>Freeze-able of SolidColorBrushKeyFrameCollection.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new SolidColorBrushKeyFrameCollection();
        }

        /// <summary>
        /// Gets a new empty SolidColorBrushKeyFrameCollection.
        /// </summary>
        public static SolidColorBrushKeyFrameCollection Empty
        {
            get
            {
                return new SolidColorBrushKeyFrameCollection();
            }
        }
    }
}
