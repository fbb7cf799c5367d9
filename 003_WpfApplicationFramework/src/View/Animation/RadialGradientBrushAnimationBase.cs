using System;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
	/// <summary>Represents a RadialGradientBrush animation.</summary>
	public abstract class RadialGradientBrushAnimationBase : AnimationTimeline
	{
		protected abstract RadialGradientBrush OnGetCurrentValueCore(RadialGradientBrush defaultOriginValue,
			RadialGradientBrush defaultDestinationValue, AnimationClock animationClock);

		/// <summary>Returns the type of object to animate.</summary>
		public override Type TargetPropertyType
		{
			get { return typeof (RadialGradientBrush); }
		}

		/// <summary>Returns the current value for the specified property, according to this current animation.</summary>
		/// <param name="defaultOriginValue">
		///     The value to animate if this is the first animation applied to the specified
		///     property.
		/// </param>
		/// <param name="defaultDestinationValue">
		///     The value toward which to animate if this is the first animation applied to the
		///     specified property and if the animation is additive.
		/// </param>
		/// <param name="animationClock">
		///     The clock that determines the timing of this animation, generally from the
		///     component that is animated.
		/// </param>
		/// <returns>A RadialGradientBrush.</returns>
		public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue,
			AnimationClock animationClock)
		{
			ReadPreamble();
			if (defaultOriginValue == null)
				throw new ArgumentNullException("defaultOriginValue");
			if (defaultDestinationValue == null)
				throw new ArgumentNullException("defaultDestinationValue");
			if (animationClock == null)
				throw new ArgumentNullException("animationClock");
			if (animationClock.CurrentState == ClockState.Stopped)
				return defaultDestinationValue;
			return
				this.OnGetCurrentValueCore(defaultOriginValue as RadialGradientBrush,
					defaultDestinationValue as RadialGradientBrush, animationClock);
		}
	}
}
