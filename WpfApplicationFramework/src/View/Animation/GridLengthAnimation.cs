/*
 * Animates a GridLength from From to To in a straight line over the clock's progress, ignoring the
 * default origin and destination values passed in. The result always takes To's unit type, and
 * From contributes only its number.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation), new UIPropertyMetadata(default(GridLength)));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation), new UIPropertyMetadata(default(GridLength)));

        #region CLR Methods
        public GridLengthAnimation() : base() { }

        public GridLengthAnimation(GridLength fromValue, GridLength toValue, Duration duration) : this()
        {
            From = fromValue;
            To = toValue;
            Duration = duration;
        }
        #endregion

        #region Instance Members
        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }
        #endregion

        #region Instance Overrides

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        /// <summary>
        /// Freezable cloning starts from this blank instance; From, To and Duration are dependency
        /// properties that the framework copies.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        /// <summary>
        /// Requires a clock with progress, since CurrentProgress.Value is read directly. Both
        /// branches trace the same line: From 100 to To 300 at progress 0.25 gives 150, and From
        /// 300 to To 100 at 0.25 gives 0.75 * 200 + 100 = 250.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            double fromVal = From.Value;
            double toVal = To.Value;

            if (fromVal > toVal)
                return new GridLength((1 - animationClock.CurrentProgress.Value) * (fromVal - toVal) + toVal, To.GridUnitType);
            else
                return new GridLength(animationClock.CurrentProgress.Value * (toVal - fromVal) + fromVal, To.GridUnitType);
        }

        #endregion
    }
}
