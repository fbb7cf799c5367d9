/*
 * Provides animation key frames whose values are SolidColorBrush objects, built on WPF's own
 * colour key frames: the derived class hands in a discrete, linear or spline ColorKeyFrame, and
 * OnChanged keeps that frame's colour and key time equal to Value's colour and KeyTime.
 * InterpolateValue runs the base brush's colour through that frame and builds a new brush.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public abstract class SolidColorBrushKeyFrame : Freezable, IKeyFrame
    {
        public static readonly DependencyProperty KeyTimeProperty = DependencyProperty.Register(
            "KeyTime",
            typeof(KeyTime),
            typeof(SolidColorBrushKeyFrame),
            new UIPropertyMetadata(default(KeyTime)));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(SolidColorBrush),
            typeof(SolidColorBrushKeyFrame),
            new UIPropertyMetadata(null));

        protected ColorKeyFrame _colorKeyFrame;

        protected SolidColorBrushKeyFrame(ColorKeyFrame colorKeyFrame)
        {
            this._colorKeyFrame = colorKeyFrame;
        }

        protected SolidColorBrushKeyFrame(ColorKeyFrame colorKeyFrame, SolidColorBrush brush)
            : this(colorKeyFrame)
        {
            this.Value = brush;
        }

        protected SolidColorBrushKeyFrame(ColorKeyFrame colorKeyFrame, SolidColorBrush brush, KeyTime keyTime)
            : this(colorKeyFrame, brush)
        {
            this.KeyTime = keyTime;
        }

        protected override void OnChanged()
        {
            base.OnChanged();

            if (this.Value != null)
            {
                this._colorKeyFrame.Value = this.Value.Color;
            }
            this._colorKeyFrame.KeyTime = this.KeyTime;
        }

        public KeyTime KeyTime
        {
            get { return (KeyTime)GetValue(KeyTimeProperty); }
            set { SetValue(KeyTimeProperty, value); }
        }

        public SolidColorBrush Value
        {
            get { return (SolidColorBrush)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        KeyTime IKeyFrame.KeyTime
        {
            get { return this.KeyTime; }
            set { this.KeyTime = value; }
        }

        object IKeyFrame.Value
        {
            get { return this.Value; }
            set
            {
                if (!(value is SolidColorBrush))
                {
                    throw new ArgumentException("Value type is not 'SolidColorBrush'");
                }
                this.Value = (SolidColorBrush)value;
            }
        }

        public SolidColorBrush InterpolateValue(SolidColorBrush baseValue, double keyFrameProgress)
        {
            if (keyFrameProgress < 0.0 || keyFrameProgress > 1.0)
            {
                string message = string.Format("'keyFrameProgress' argument is out of range. >> {0}", keyFrameProgress);
                throw new ArgumentOutOfRangeException("keyFrameProgress", message);
            }

            return new SolidColorBrush(this._colorKeyFrame.InterpolateValue(baseValue.Color, keyFrameProgress));
        }
    }

    /// <summary>
    /// Jumps to its brush at its key time.
    /// </summary>
    public class DiscreteSolidColorBrushKeyFrame : SolidColorBrushKeyFrame
    {
        public DiscreteSolidColorBrushKeyFrame()
            : base(new DiscreteColorKeyFrame())
        {
        }

        public DiscreteSolidColorBrushKeyFrame(SolidColorBrush brush, KeyTime keyTime)
            : base(new DiscreteColorKeyFrame(brush.Color, keyTime), brush, keyTime)
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new DiscreteSolidColorBrushKeyFrame();
        }
    }

    /// <summary>
    /// Moves linearly to its brush by its key time.
    /// </summary>
    public class LinearSolidColorBrushKeyFrame : SolidColorBrushKeyFrame
    {
        public LinearSolidColorBrushKeyFrame()
            : base(new LinearColorKeyFrame())
        {
        }

        public LinearSolidColorBrushKeyFrame(SolidColorBrush brush, KeyTime keyTime)
            : base(new LinearColorKeyFrame(brush.Color, keyTime), brush, keyTime)
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new LinearSolidColorBrushKeyFrame();
        }
    }
}
