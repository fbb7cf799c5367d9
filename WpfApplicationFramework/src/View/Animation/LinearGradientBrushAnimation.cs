/*
 * Animates between two LinearGradientBrush values by building a new brush on every frame. The
 * start point, the end point and each gradient stop's colour and offset are interpolated linearly
 * by the clock's progress. Stops are paired by index, so both brushes need the same number of
 * stops. The default origin and destination values passed in are ignored; only From and To are
 * used.
 */
namespace WpfApplicationFramework.View.Animation
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Represents the LinearGradientBrush extension <see cref="AnimationTimeline"/> class.
    /// </summary>
    /// <CreateDate>2010/03/23</CreateDate>
    public class LinearGradientBrushAnimation : LinearGradientBrushAnimationBase
    {
        public LinearGradientBrushAnimation()
        {
        }

        public LinearGradientBrushAnimation(LinearGradientBrush fromValue, LinearGradientBrush toValue, Duration duration)
        {
            this.From = fromValue;
            this.To = toValue;
            this.Duration = duration;
        }

        /// <summary>
        /// Freezable cloning creates an empty instance here; the property values are then copied
        /// onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LinearGradientBrushAnimation();
        }

        protected override LinearGradientBrush OnGetCurrentValueCore(
            LinearGradientBrush defaultOriginValue,
            LinearGradientBrush defaultDestinationValue,
            AnimationClock animationClock)
        {
            // Stops cannot be paired when the counts differ; From with 2 stops and To with 3
            // yields From for the whole animation.
            if (From.GradientStops.Count != To.GradientStops.Count)
                return From;

            // CurrentProgress is null while the clock is not active, and From is shown in that
            // case.
            if (animationClock.CurrentProgress == null)
                return From;

            var brush = new LinearGradientBrush();
            // Each point moves as From + (To - From) × progress; a start point going from (0,0) to
            // (1,0) is at (0.25,0) when progress is 0.25.
            brush.StartPoint = From.StartPoint + (To.StartPoint - From.StartPoint) * (double)animationClock.CurrentProgress.Value;
            brush.EndPoint = From.EndPoint + (To.EndPoint - From.EndPoint) * (double)animationClock.CurrentProgress.Value;

            for (var i = 0; i < From.GradientStops.Count; i++)
            {
                var from = From.GradientStops[i];
                var to = To.GradientStops[i];

                // Each colour channel, alpha included, becomes from + (to - from) × progress using
                // Color's arithmetic, so progress 0.5 gives the colour midway between the two
                // stops.
                var gc = Color.Subtract(to.Color, from.Color);
                gc = Color.Multiply(gc, (float)animationClock.CurrentProgress.Value);
                gc = Color.Add(gc, from.Color);

                // An offset going from 0.2 to 0.6 is 0.4 when progress is 0.5.
                var o = from.Offset + (to.Offset - from.Offset) * (double)animationClock.CurrentProgress.Value;

                brush.GradientStops.Add(new GradientStop(gc, o));
            }
            // A new brush is returned on every call, so the From and To brushes themselves are
            // never changed.
            return brush;
        }

        #region Dependency properties
        /// <summary>
        /// The From dependency property
        /// </summary>
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(LinearGradientBrush), typeof(LinearGradientBrushAnimation), new UIPropertyMetadata());

        /// <summary>
        /// The To dependency property
        /// </summary>
        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(LinearGradientBrush), typeof(LinearGradientBrushAnimation), new UIPropertyMetadata());

        /// <summary>
        /// Gets or sets the From property - this property specifies where 
        /// the animation begins.
        /// </summary>
        public LinearGradientBrush From
        {
            get { return (LinearGradientBrush)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that this animation should end up having.
        /// </summary>
        public LinearGradientBrush To
        {
            get { return (LinearGradientBrush)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        #endregion
    }
}
