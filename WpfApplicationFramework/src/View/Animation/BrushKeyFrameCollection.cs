/*
 * Typed collection of BrushKeyFrame items, which BrushAnimationUsingKeyFrames holds and clones
 * frame by frame.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public class BrushKeyFrameCollection : KeyFrameCollection<BrushKeyFrame>
    {
        public BrushKeyFrameCollection()
            : base()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BrushKeyFrameCollection();
        }

        /// <summary>
        /// Returns a new empty collection on every call, not a shared instance.
        /// </summary>
        public static BrushKeyFrameCollection Empty
        {
            get
            {
                return new BrushKeyFrameCollection();
            }
        }
    }
}
