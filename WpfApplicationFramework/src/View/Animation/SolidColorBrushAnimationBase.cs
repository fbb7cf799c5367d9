namespace WpfApplicationFramework.View.Animation
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Solid Color Brush Animation Base.
    /// </summary>
    public abstract class SolidColorBrushAnimationBase : AnimationTimeline
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SolidColorBrushAnimationBase"/> class.
        /// </summary>
        protected SolidColorBrushAnimationBase()
        {
        }

        /// <summary>
        /// Gets the value type that the animation produces.
        /// </summary>
        public override Type TargetPropertyType
        {
            get
            {
                return typeof(SolidColorBrush);
            }
        }

        /// <summary>
        /// When implemented in a derived class, returns an animated
        /// value based on a base value and the animation clock.
        /// see: http://msdn.microsoft.com/library/cc218611(VS.90).aspx
        /// </summary>
        /// <param name="defaultOriginValue">defaultOriginValue.</param>
        /// <param name="defaultDestinationValue">defaultDestinationValue.</param>
        /// <param name="animationClock">animationClock.</param>
        /// <returns>a value based on a base value and the animation clock.</returns>
        public override object GetCurrentValue(
                object defaultOriginValue,
                object defaultDestinationValue,
                AnimationClock animationClock)
        {
            this.ReadPreamble();

            if (defaultOriginValue == null)
            {
                throw new ArgumentNullException("defaultOriginValue");
            }

            if (!(defaultOriginValue is SolidColorBrush))
            {
                throw new ArgumentException("defaultOriginValue is not SolidColorBrush.", "defaultOriginValue");
            }

            if (defaultDestinationValue == null)
            {
                throw new ArgumentNullException("defaultDestinationValue");
            }

            if (!(defaultDestinationValue is SolidColorBrush))
            {
                throw new ArgumentException("defaultDestinationValue is not SolidColorBrush.", "defaultDestinationValue");
            }

            if (animationClock == null)
            {
                throw new ArgumentNullException("animationClock");
            }

            if (animationClock.CurrentState == ClockState.Stopped)
            {
                return defaultDestinationValue;
            }

            return this.OnGetCurrentValueCore((SolidColorBrush)defaultOriginValue, (SolidColorBrush)defaultDestinationValue, animationClock);
        }

        /// <summary>
        /// When implemented in a derived class, returns an animated
        /// value based on a base value and the animation clock.
        /// </summary>
        /// <param name="defaultOriginValue">defaultOriginValue.</param>
        /// <param name="defaultDestinationValue">defaultDestinationValue.</param>
        /// <param name="animationClock">animationClock.</param>
        /// <returns>a value based on a base value and the animation clock.</returns>
        protected abstract SolidColorBrush OnGetCurrentValueCore(
                SolidColorBrush defaultOriginValue,
                SolidColorBrush defaultDestinationValue,
                AnimationClock animationClock);
    }
}
