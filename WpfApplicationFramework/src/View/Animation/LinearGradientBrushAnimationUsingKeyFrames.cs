/*
 * Animates a LinearGradientBrush property through LinearGradientBrushKeyFrame objects, which are
 * expected in ascending key-time order because the first and last entries are treated as the
 * earliest and latest. The last frame's key time sets the natural duration. On each tick,
 * OnGetCurrentValueCore finds the segment that holds the clock's current time. Before the first
 * frame it blends from the origin brush, between two frames it blends using the later frame, and
 * after the last frame it blends toward the destination brush until the timeline's Duration ends.
 */
namespace WpfApplicationFramework.View.Animation
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Animated using key frames.
    /// </summary>
    [ContentProperty("KeyFrames")]
    public class LinearGradientBrushAnimationUsingKeyFrames : LinearGradientBrushAnimationBase, IKeyFrameAnimation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinearGradientBrushAnimationUsingKeyFrames"/> class.
        /// </summary>
        public LinearGradientBrushAnimationUsingKeyFrames()
            : base()
        {
            // Starts with an empty collection so that XAML content, which reaches KeyFrames
            // through the ContentProperty attribute, has a target, and so that the Count checks
            // below never meet null.
            KeyFrames = new LinearGradientBrushKeyFrameCollection();
        }

        /// <summary>
        /// Freezable Create InstanceCore.
        /// </summary>
        /// <returns>Freezable.</returns>
        protected override Freezable CreateInstanceCore()
        {
            LinearGradientBrushAnimationUsingKeyFrames animation = new LinearGradientBrushAnimationUsingKeyFrames();

            // KeyFrames is a plain CLR property rather than a dependency property, so each frame
            // is cloned here to give the copy its own frames.
            foreach (LinearGradientBrushKeyFrame keyFrame in KeyFrames)
            {
                animation.KeyFrames.Add((LinearGradientBrushKeyFrame)keyFrame.Clone());
            }

            return animation;
        }

        /// <summary>
        /// GetNatural Duration CallBack.
        /// </summary>
        /// <param name="clock">clock.</param>
        /// <returns>a Duration.</returns>
        protected override Duration GetNaturalDurationCore(Clock clock)
        {
            if (KeyFrames.Count > 0)
            {
                // For example, frames at 1 s and 3 s give a natural duration of 3 s; an empty list
                // returns a default Duration.
                return new Duration(KeyFrames[KeyFrames.Count - 1].KeyTime.TimeSpan);
            }
            else
            {
                return new Duration();
            }
        }

        /// <summary>
        /// OnGetCurrentValue Callback.
        /// </summary>
        /// <param name="defaultOriginValue">defaultOriginValue.</param>
        /// <param name="defaultDestinationValue">defaultDestinationValue.</param>
        /// <param name="animationClock">animationClock.</param>
        /// <returns>a LinearGradientBrush.</returns>
        protected override LinearGradientBrush OnGetCurrentValueCore(LinearGradientBrush defaultOriginValue, LinearGradientBrush defaultDestinationValue, AnimationClock animationClock)
        {
            if (KeyFrames.Count == 0)
            {
                // With no frames there is nothing to animate, so the destination brush passes
                // through unchanged; without a current time, the first frame's brush is shown as
                // it is.
                return defaultDestinationValue;
            }

            if (animationClock.CurrentProgress == null || animationClock.CurrentTime == null)
            {
                return KeyFrames[0].Value;
            }

            LinearGradientBrush currentValue = null;

            // get current time
            TimeSpan currentTime = animationClock.CurrentTime.Value;

            LinearGradientBrushKeyFrame firstKey = KeyFrames[0];
            LinearGradientBrushKeyFrame lastKey = KeyFrames[KeyFrames.Count - 1];

            if (currentTime < firstKey.KeyTime.TimeSpan)
            {
                // InterpolateValue walks the origin brush's stops and reads the frame's per-stop
                // color frames at the same positions, so an origin brush with more stops than the
                // first frame cannot be blended and null is returned.
                if (defaultOriginValue.GradientStops.Count > firstKey.Value.GradientStops.Count)
                {
                    return null;
                }

                TimeSpan elapsed = currentTime;
                TimeSpan total = firstKey.KeyTime.TimeSpan;

                // For example, at 250 ms with a first key at 1 s the progress is 0.25.
                double currentframeProgress = elapsed.TotalMilliseconds / total.TotalMilliseconds;

                currentValue = firstKey.InterpolateValue(defaultOriginValue, currentframeProgress);
            }
            else if (currentTime > lastKey.KeyTime.TimeSpan)
            {
                TimeSpan elapsed = currentTime - lastKey.KeyTime.TimeSpan;
                // The tail runs from the last key time to the timeline's Duration; for example,
                // last key at 2 s, Duration 3 s and current 2.5 s give progress 0.5.
                TimeSpan total = Duration.TimeSpan - lastKey.KeyTime.TimeSpan;

                double currentframeProgress = elapsed.TotalMilliseconds / total.TotalMilliseconds;

                LinearGradientBrushKeyFrame lastFrame = null;

                // A temporary frame of the same kind as the last key wraps the destination brush,
                // so the tail keeps the discrete, linear or spline interpolation; a spline frame
                // made here has no KeySpline and falls back to a default one, and any other frame
                // type gives null.
                if (lastKey is DiscreteLinearGradientBrushKeyFrame)
                {
                    lastFrame = new DiscreteLinearGradientBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else if (lastKey is LinearLinearGradientBrushKeyFrame)
                {
                    lastFrame = new LinearLinearGradientBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else if (lastKey is SplineLinearGradientBrushKeyFrame)
                {
                    lastFrame = new SplineLinearGradientBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else
                {
                    // Do not support this key.
                    return null;
                }

                currentValue = lastFrame.InterpolateValue(lastKey.Value, currentframeProgress);
            }
            else
            {
                // loop in keyFrame
                for (int i = 0; i < KeyFrames.Count - 1; i++)
                {
                    LinearGradientBrushKeyFrame firstFrame = KeyFrames[i];
                    LinearGradientBrushKeyFrame secondFrame = KeyFrames[i + 1];

                    // Each adjacent pair checked before the match must have equal stop counts,
                    // because the later frame's color frames are read at the earlier brush's stop
                    // positions; a mismatch gives null.
                    if (firstFrame.Value.GradientStops.Count != secondFrame.Value.GradientStops.Count)
                    {
                        return null;
                    }

                    // The first pair that brackets the current time is used; for example, keys at
                    // 1 s and 3 s with a current time of 2 s give progress 0.5. If no pair
                    // brackets it, the result stays null.
                    if (firstFrame.KeyTime.TimeSpan <= currentTime)
                    {
                        if (currentTime <= secondFrame.KeyTime.TimeSpan)
                        {
                            TimeSpan elapsed = currentTime - firstFrame.KeyTime.TimeSpan;
                            TimeSpan total = secondFrame.KeyTime.TimeSpan - firstFrame.KeyTime.TimeSpan;

                            double currentframeProgress = elapsed.TotalMilliseconds / total.TotalMilliseconds;

                            currentValue = secondFrame.InterpolateValue(firstFrame.Value, currentframeProgress);

                            break;
                        }
                    }
                }
            }

            return currentValue;
        }

        /// <summary>
        /// IKeyFrameAnimation interface implemnt. KeyFrames Interface.
        /// </summary>
        IList IKeyFrameAnimation.KeyFrames
        {
            get
            {
                return KeyFrames;
            }

            set
            {
                // Null and any other collection type are rejected with ArgumentException.
                if (!(value is LinearGradientBrushKeyFrameCollection))
                {
                    throw new ArgumentException("Value type is not 'LinearGradientBrushKeyFrameCollection'");
                }

                KeyFrames = (LinearGradientBrushKeyFrameCollection)value;
            }
        }

        /// <summary>
        /// Gets or sets KeyFrames.
        /// </summary>
        public LinearGradientBrushKeyFrameCollection KeyFrames
        {
            get;
            set;
        }
    }
}
