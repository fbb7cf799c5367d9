/*
 * Abstract AnimationTimeline base for animating LinearGradientBrush values. GetCurrentValue
 * rejects null arguments and returns the destination value while the clock is stopped. Otherwise
 * it casts both values with as, so a value of another type arrives as null, and passes them to the
 * subclass's OnGetCurrentValueCore.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public abstract class LinearGradientBrushAnimationBase : AnimationTimeline
    {
        protected LinearGradientBrushAnimationBase() : base()
        {
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            // ReadPreamble performs the Freezable read check, including thread access, before any
            // state is used.
            this.ReadPreamble();

            if (defaultOriginValue == null)
            {
                throw new ArgumentNullException("defaultOriginValue");
            }
            if (defaultDestinationValue == null)
            {
                throw new ArgumentNullException("defaultDestinationValue");
            }
            if (animationClock == null)
            {
                throw new ArgumentNullException("animationClock");
            }

            if (animationClock.CurrentState == ClockState.Stopped)
            {
                return defaultDestinationValue;
            }

            return this.OnGetCurrentValueCore(defaultOriginValue as LinearGradientBrush, defaultDestinationValue as LinearGradientBrush, animationClock);
        }

        protected abstract LinearGradientBrush OnGetCurrentValueCore(LinearGradientBrush defaultOriginValue, LinearGradientBrush defaultDestinationValue, AnimationClock animationClock);

        /// <summary>
        /// Tells the animation system which property type this timeline can animate.
        /// </summary>
        public override Type TargetPropertyType
        {
            get
            {
                return typeof(LinearGradientBrush);
            }
        }
    }
}
