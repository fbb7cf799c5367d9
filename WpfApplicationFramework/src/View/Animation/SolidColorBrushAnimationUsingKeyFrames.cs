/*
 * Animates a SolidColorBrush property through SolidColorBrushKeyFrame objects, which are expected
 * in ascending key-time order. When the base class's GetCurrentValue reaches
 * OnGetCurrentValueCore, both default brushes and the clock have already been checked for null,
 * and a stopped clock has already returned the destination brush. The last frame's key time gives
 * the natural duration. The current time then selects one of three segments: a leading segment
 * from the origin brush, a segment between two frames, or a tail toward the destination brush that
 * ends at the timeline's Duration.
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
    /// Solid Color Brush Animation Using KeyFrames.
    /// </summary>
    [ContentProperty("KeyFrames")]
    public class SolidColorBrushAnimationUsingKeyFrames : SolidColorBrushAnimationBase, IKeyFrameAnimation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SolidColorBrushAnimationUsingKeyFrames"/> class.
        /// </summary>
        public SolidColorBrushAnimationUsingKeyFrames()
            : base()
        {
            // Starts empty so that XAML content added through the ContentProperty attribute has a
            // collection to fill.
            KeyFrames = new SolidColorBrushKeyFrameCollection();
        }

        /// <summary>
        /// Freezable Create InstanceCore.
        /// </summary>
        /// <returns>Freezable.</returns>
        protected override Freezable CreateInstanceCore()
        {
            SolidColorBrushAnimationUsingKeyFrames animation = new SolidColorBrushAnimationUsingKeyFrames();

            // KeyFrames is a plain CLR property, so the frames are cloned one by one to give the
            // copy its own list.
            foreach (SolidColorBrushKeyFrame keyFrame in KeyFrames)
            {
                animation.KeyFrames.Add((SolidColorBrushKeyFrame)keyFrame.Clone());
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
                // For example, frames at 0.5 s and 2 s give a natural duration of 2 s; with no
                // frames a default Duration is returned.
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
        /// <returns>a SolidColorBrush.</returns>
        protected override SolidColorBrush OnGetCurrentValueCore(SolidColorBrush defaultOriginValue, SolidColorBrush defaultDestinationValue, AnimationClock animationClock)
        {
            if (KeyFrames.Count == 0)
            {
                // With no frames, the destination brush passes through; without a current time,
                // the first frame's brush is returned.
                return defaultDestinationValue;
            }

            if (animationClock.CurrentProgress == null || animationClock.CurrentTime == null)
            {
                return KeyFrames[0].Value;
            }

            SolidColorBrush currentValue = null;

            // Get current time
            TimeSpan currentTime = animationClock.CurrentTime.Value;

            SolidColorBrushKeyFrame firstKey = KeyFrames[0];
            SolidColorBrushKeyFrame lastKey = KeyFrames[KeyFrames.Count - 1];

            if (currentTime < firstKey.KeyTime.TimeSpan)
            {
                // Progress runs from 0 at time zero to 1 at the first key time; for example, 400
                // ms with a first key at 800 ms gives 0.5, blended from the origin brush.
                TimeSpan elapsed = currentTime;
                TimeSpan total = firstKey.KeyTime.TimeSpan;

                double currentframeProgress = elapsed.TotalMilliseconds / total.TotalMilliseconds;

                currentValue = firstKey.InterpolateValue(defaultOriginValue, currentframeProgress);
            }
            else if (currentTime > lastKey.KeyTime.TimeSpan)
            {
                TimeSpan elapsed = currentTime - lastKey.KeyTime.TimeSpan;
                // The tail runs from the last key time to the timeline's Duration; for example,
                // last key at 2 s, Duration 4 s and current 3 s give progress 0.5.
                TimeSpan total = Duration.TimeSpan - lastKey.KeyTime.TimeSpan;

                double currentframeProgress = elapsed.TotalMilliseconds / total.TotalMilliseconds;

                SolidColorBrushKeyFrame lastFrame = null;

                // A temporary frame of the last key's kind wraps the destination brush so the tail
                // keeps the same interpolation; other frame types give null.
                if (lastKey is DiscreteSolidColorBrushKeyFrame)
                {
                    lastFrame = new DiscreteSolidColorBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else if (lastKey is LinearSolidColorBrushKeyFrame)
                {
                    lastFrame = new LinearSolidColorBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else if (lastKey is SplineSolidColorBrushKeyFrame)
                {
                    lastFrame = new SplineSolidColorBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else
                {
                    // Do not support this.
                    return null;
                }

                currentValue = lastFrame.InterpolateValue(lastKey.Value, currentframeProgress);
            }
            else
            {
                // loop in keyFrame
                for (int i = 0; i < KeyFrames.Count - 1; i++)
                {
                    SolidColorBrushKeyFrame firstFrame = KeyFrames[i];
                    SolidColorBrushKeyFrame secondFrame = KeyFrames[i + 1];

                    // The first pair where the first key time is less than or equal to the current
                    // time and the current time is less than or equal to the second key time is
                    // used; for example, keys at 1 s and 2 s with a current time of 1.25 s give
                    // 0.25. A time that falls exactly on a shared key matches the earlier pair
                    // with progress 1, and if no pair matches the result stays null.
                    if (firstFrame.KeyTime.TimeSpan <= currentTime)
                    {
                        if (currentTime <= secondFrame.KeyTime.TimeSpan)
                        {
                            TimeSpan elapsed = currentTime - firstFrame.KeyTime.TimeSpan;
                            TimeSpan total = secondFrame.KeyTime.TimeSpan - firstFrame.KeyTime.TimeSpan;

                            double currentframeProgress = elapsed.TotalMilliseconds / total.TotalMilliseconds;

                            // The later frame supplies the interpolation and the target, and the
                            // earlier frame's brush is the start.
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
                if (!(value is SolidColorBrushKeyFrameCollection))
                {
                    throw new ArgumentException("Value type is not 'SolidColorBrushKeyFrameCollection'");
                }

                KeyFrames = (SolidColorBrushKeyFrameCollection)value;
            }
        }

        /// <summary>
        /// Gets or sets KeyFrames.
        /// </summary>
        public SolidColorBrushKeyFrameCollection KeyFrames
        {
            get;
            set;
        }
    }
}
