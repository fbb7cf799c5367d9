/*
 * Produces a Brush that changes over time by stepping through BrushKeyFrame items in collection
 * order, which must ascend by KeyTime. For the current time it finds the segment the time falls in
 * and turns the time into a 0–1 segment progress. The segment's later frame then interpolates from
 * the earlier frame's value. Before the first frame the starting value is the default origin
 * value, and past the last frame the animation runs on to the default destination value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Collections;

namespace WpfApplicationFramework.View.Animation
{
    [ContentProperty("KeyFrames")]
    public class BrushAnimationUsingKeyFrames : BrushAnimationBase, IKeyFrameAnimation
    {
        public BrushKeyFrameCollection KeyFrames { get; set; }

        #region CLR Methods
        public BrushAnimationUsingKeyFrames()
            : base()
        {
            KeyFrames = new BrushKeyFrameCollection();
        }

        #endregion

        #region Instance Overrides

        /// <summary>
        /// KeyFrames is not a dependency property, so Freezable cloning would not carry it; each
        /// frame is cloned onto the new instance instead.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            BrushAnimationUsingKeyFrames a = new BrushAnimationUsingKeyFrames();

            foreach (BrushKeyFrame keyFrame in KeyFrames)
            {
                a.KeyFrames.Add((BrushKeyFrame)keyFrame.Clone());
            }

            return a;
        }

        /// <summary>
        /// Frames at 0.5 s and 2 s give a natural duration of 2 s; with no frames a default
        /// Duration is returned.
        /// </summary>
        protected override Duration GetNaturalDurationCore(Clock clock)
        {
            if (KeyFrames.Count > 0)
            {
                return new Duration(KeyFrames[KeyFrames.Count - 1].KeyTime.TimeSpan);
            }

            return new Duration();
        }

        protected override Brush OnGetCurrentValueCore(Brush defaultOriginValue, Brush defaultDestinationValue, AnimationClock animationClock)
        {
            if (KeyFrames.Count == 0)
            {
                return defaultDestinationValue;
            }

            #region Clock without current progress or time.

            // A clock without progress or time yields the first frame's value.
            if (!animationClock.CurrentProgress.HasValue || !animationClock.CurrentTime.HasValue)
            {
                return KeyFrames[0].Value;
            }

            #endregion

            Brush currentValue = null;
            TimeSpan currentTime = animationClock.CurrentTime.Value;

            BrushKeyFrame firstKeyFrame = KeyFrames[0];
            BrushKeyFrame lastKeyFrame = KeyFrames[KeyFrames.Count - 1];

            if (currentTime < firstKeyFrame.KeyTime.TimeSpan)
            {
                //
                // Timeline still might be in its first key frame.
                //

                double currentSegmentProgress = currentTime.TotalMilliseconds / firstKeyFrame.KeyTime.TimeSpan.TotalMilliseconds;
                // A first frame at 400 ms and a time of 100 ms give progress 0.25, blended from
                // the default origin value.
                currentValue = firstKeyFrame.InterpolateValue(defaultOriginValue, currentSegmentProgress);
            }
            else if (currentTime > lastKeyFrame.KeyTime.TimeSpan)
            {
                //
                // Timeline is past the "last" key frame.
                //

                TimeSpan currentSegmentTimeSpan = currentTime - lastKeyFrame.KeyTime.TimeSpan;
                // Progress runs from the last frame's time to Duration: Duration 2 s, last frame
                // at 1.5 s and time 1.75 s give 0.25 / 0.5 = 0.5.
                double currentSegmentProgress = currentSegmentTimeSpan.TotalMilliseconds / (Duration.TimeSpan - lastKeyFrame.KeyTime.TimeSpan).TotalMilliseconds;

                BrushKeyFrame defaultKeyFrame = null;

                // A temporary frame of the last frame's kind, holding the destination value, keeps
                // the tail segment's interpolation style; other frame kinds give null.
                if (lastKeyFrame is DiscreteBrushKeyFrame)
                {
                    defaultKeyFrame = new DiscreteBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else if (lastKeyFrame is LinearBrushKeyFrame)
                {
                    defaultKeyFrame = new LinearBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else if (lastKeyFrame is SplineBrushKeyFrame)
                {
                    defaultKeyFrame = new SplineBrushKeyFrame(defaultDestinationValue, Duration.TimeSpan);
                }
                else
                {
                    /*
                     * Only 3 concrete key frame types are known.
                     */

                    return null;
                }

                currentValue = defaultKeyFrame.InterpolateValue(lastKeyFrame.Value, currentSegmentProgress);
            }

            #region Single KeyFrame

            else if (KeyFrames.Count == 1)
            {
                // Only reached when the time equals the single frame's KeyTime, as earlier and
                // later times were handled above.
                currentValue = KeyFrames[0].Value;
            }

            #endregion

            #region Multiple KeyFrames

            else if (KeyFrames.Count >= 2)
            {
                // Takes the first adjacent pair that brackets the time: frames at 0, 1 s and 3 s
                // with time 2 s pick 1 s–3 s at progress 0.5. If no pair brackets it, null is
                // returned.
                for (int i = 0; i < KeyFrames.Count - 1; i++)
                {
                    BrushKeyFrame currentKeyFrame = KeyFrames[i];
                    BrushKeyFrame nextKeyFrame = KeyFrames[i + 1];

                    if (currentKeyFrame.KeyTime.TimeSpan <= currentTime && currentTime <= nextKeyFrame.KeyTime.TimeSpan)
                    {
                        TimeSpan elapsedSegmentTime = currentTime - currentKeyFrame.KeyTime.TimeSpan;
                        TimeSpan totalSegmentTime = nextKeyFrame.KeyTime.TimeSpan - currentKeyFrame.KeyTime.TimeSpan;
                        double currentSegmentProgress = elapsedSegmentTime.TotalMilliseconds / totalSegmentTime.TotalMilliseconds;

                        currentValue = nextKeyFrame.InterpolateValue(currentKeyFrame.Value,
                            currentSegmentProgress);

                        break;
                    }
                }
            }
            #endregion

            return currentValue;
        }

        #endregion

        #region IKeyFrameAnimation Members

        IList IKeyFrameAnimation.KeyFrames
        {
            get
            {
                return KeyFrames;
            }
            set
            {
                // Any other list, and null, is rejected.
                if (!(value is BrushKeyFrameCollection))
                {
                    throw new ArgumentException("Value type is not 'BrushKeyFrameCollection'");
                }

                KeyFrames = (BrushKeyFrameCollection)value;
            }
        }

        #endregion
    }
}
