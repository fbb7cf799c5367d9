/*
 * Abstract key frame that interpolates a Brush by breaking it into colors, stop offsets, points
 * and radii, and letting WPF's typed key frames blend each part. Whenever a property changes,
 * OnChanged discards the cached pieces and has the subclass's UpdateInternalKeyFrame rebuild the
 * internal frame for the Value's brush type; the subclass chooses discrete, linear or spline
 * frames. InterpolateValue then pairs the base brush with those internal frames component by
 * component. Solid and gradient brushes are bridged by a gradient whose stops all carry the solid
 * color, cached in _tempValue; other mismatches snap to the target at progress 1.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    public abstract class BrushKeyFrame : Freezable, IKeyFrame
    {
        #region Instance Dependency Properties

        public static readonly DependencyProperty KeyTimeProperty =
    DependencyProperty.Register("KeyTime", typeof(KeyTime), typeof(BrushKeyFrame),
        new UIPropertyMetadata(default(KeyTime)));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(Brush), typeof(BrushKeyFrame),
                new UIPropertyMetadata(null));

        #endregion

        /// <summary>
        /// Constructors are protected internal, so only derived frames or this assembly create
        /// them.
        /// </summary>
        protected internal BrushKeyFrame()
            : base()
        {
        }

        protected internal BrushKeyFrame(Brush brush)
            : this()
        {
            Value = brush;
        }

        protected internal BrushKeyFrame(Brush brush, KeyTime keyTime)
            : this(brush)
        {
            KeyTime = keyTime;
        }

        #region Instance Overrides

        protected override void OnChanged()
        {
            base.OnChanged();

            // Invalidate internal key frame for interpolation.
            _tempValue = null;
            // Clearing all three first means only the frame matching the current Value's brush
            // type is filled afterwards; a null Value leaves all of them empty.
            _scbKeyFrame = null;
            _lgbKeyFrame = null;
            _rgbKeyFrame = null;

            if (Value != null)
            {
                UpdateInternalKeyFrame(Value);
            }
        }

        #endregion

        #region Instance Properties / Fields

        public KeyTime KeyTime
        {
            get { return (KeyTime)GetValue(KeyTimeProperty); }
            set { SetValue(KeyTimeProperty, value); }
        }

        public Brush Value
        {
            get { return (Brush)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gradient built to bridge a solid brush and a gradient brush during interpolation;
        /// cleared by OnChanged and by InterpolateValue when no bridge is needed.
        /// </summary>
        private Brush _tempValue = null;

        protected internal abstract void UpdateInternalKeyFrame(object keyValue);

        /// <summary>
        /// Filled by UpdateInternalKeyFrame; InterpolateValue reads the one matching the target
        /// brush type through Nullable.Value, which throws if it was never filled.
        /// </summary>
        protected internal Nullable<InternalSolidColorBrushKeyFrame> _scbKeyFrame = null;
        protected internal Nullable<InternalLinearGradientBrushKeyFrame> _lgbKeyFrame = null;
        protected internal Nullable<InternalRadialGradientBrushKeyFrame> _rgbKeyFrame = null;

        #endregion

        #region Instance Methods

        /// <summary>
        /// keyFrameProgress must lie in [0, 1]. Once Value is set, baseValue is dereferenced, so it
        /// must not be null then.
        /// </summary>
        public Brush InterpolateValue(Brush baseValue, double keyFrameProgress)
        {
            if (keyFrameProgress < 0.0 || keyFrameProgress > 1.0)
            {
                throw new ArgumentOutOfRangeException("keyFrameProgress", (string.Format("'keyFrameProgress' argument is out of range. >> {0}", keyFrameProgress)));
            }

            if (Value == null)
            {
                return baseValue;
            }

            Brush value = Value;
            Type baseBrushType = baseValue.GetType();
            Type valueBrushType = value.GetType();

            if (baseValue is SolidColorBrush && value is GradientBrush)
            {
                // Solid base, gradient target: the target is cloned with every stop set to the
                // base color, so a red solid against a blue-to-white gradient becomes red-to-red
                // and the stops can blend one by one. The copy is reused while all its stops still
                // match the base color.
                if (_tempValue == null || ((GradientBrush)_tempValue).GradientStops.Any(s => s.Color != ((SolidColorBrush)baseValue).Color))
                {
                    Color color = ((SolidColorBrush)baseValue).Color;
                    GradientBrush newColor = ((GradientBrush)value).Clone();

                    foreach (GradientStop gs in newColor.GradientStops)
                    {
                        gs.Color = color;
                    }

                    _tempValue = newColor;
                }

                baseValue = _tempValue;
            }
            else if (baseValue is GradientBrush && value is SolidColorBrush)
            {
                // Gradient base, solid target: the base is cloned with every stop set to the
                // target color, and the internal frames are rebuilt from that clone, so
                // _lgbKeyFrame or _rgbKeyFrame now describe it. It is built once and kept until
                // _tempValue is cleared.
                if (_tempValue == null)
                {
                    Color color = ((SolidColorBrush)value).Color;
                    GradientBrush newColor = ((GradientBrush)baseValue).Clone();

                    foreach (GradientStop gs in newColor.GradientStops)
                    {
                        gs.Color = color;
                    }

                    _tempValue = newColor;

                    UpdateInternalKeyFrame(newColor);
                }

                value = _tempValue;
            }
            else
            {
                _tempValue = null;
            }

            if (baseValue.GetType() != value.GetType())
            {
                // Kinds that cannot be bridged, such as a linear against a radial gradient, hold
                // the base value until progress reaches 1 and then switch to Value.
                return keyFrameProgress < 1.0 ? baseValue : value;
            }

            // Check gradient stops count match.
            GradientBrush gb = baseValue as GradientBrush;
            GradientBrush gs2 = value as GradientBrush;

            if (gb != null && gs2 != null && gb.GradientStops.Count != gs2.GradientStops.Count)
            {
                // Stops are paired by index, so gradients with different stop counts also snap
                // instead of blending.
                return keyFrameProgress < 1.0 ? baseValue : value;
            }

            if (value is SolidColorBrush)
            {
                SolidColorBrush scb = (SolidColorBrush)baseValue;

                // The internal color frame blends from the base brush's color.
                return new SolidColorBrush(_scbKeyFrame.Value.Color.InterpolateValue(scb.Color, keyFrameProgress));
            }
            else if (value is LinearGradientBrush)
            {
                LinearGradientBrush lgb = (LinearGradientBrush)baseValue;
                // Blended stops go into a copy of the base stops; base stop i pairs with target
                // stop i.
                GradientStopCollection gsc = new GradientStopCollection(lgb.GradientStops.Clone());

                for (int i = 0; i < gsc.Count; i++)
                {
                    gsc[i].Color = _lgbKeyFrame.Value.Colors[i].InterpolateValue(lgb.GradientStops[i].Color, keyFrameProgress);
                    gsc[i].Offset = _lgbKeyFrame.Value.Offsets[i].InterpolateValue(lgb.GradientStops[i].Offset, keyFrameProgress);
                }

                // When the bridge started from or ends at a solid brush, the endpoints return a
                // solid brush of the first stop's color, so progress 0 reproduces the solid base
                // and progress 1 the solid target.
                if (baseBrushType == typeof(SolidColorBrush) && keyFrameProgress == 0.0) // Beginning of animation.
                {
                    return new SolidColorBrush(gsc[0].Color);
                }
                else if (valueBrushType == typeof(SolidColorBrush) && keyFrameProgress == 1.0) // End of animation.
                {
                    return new SolidColorBrush(gsc[0].Color);
                }
                else
                {
                    // Otherwise the interpolated LinearGradientBrush is returned.

                    return new LinearGradientBrush(gsc)
                    {
                        StartPoint = _lgbKeyFrame.Value.StartPoint.InterpolateValue(lgb.StartPoint, keyFrameProgress),
                        EndPoint = _lgbKeyFrame.Value.EndPoint.InterpolateValue(lgb.EndPoint, keyFrameProgress)
                    };
                }
            }
            else if (value is RadialGradientBrush)
            {
                // Same as the linear case, plus origin, center and both radii blended component by
                // component.
                RadialGradientBrush rgb = (RadialGradientBrush)baseValue;
                GradientStopCollection gsc = new GradientStopCollection(rgb.GradientStops.Clone());

                for (int i = 0; i < gsc.Count; i++)
                {
                    gsc[i].Color = _rgbKeyFrame.Value.Colors[i].InterpolateValue(rgb.GradientStops[i].Color, keyFrameProgress);
                    gsc[i].Offset = _rgbKeyFrame.Value.Offsets[i].InterpolateValue(rgb.GradientStops[i].Offset, keyFrameProgress);
                }

                if (baseBrushType == typeof(SolidColorBrush) && keyFrameProgress == 0.0) // Beginning of animation.
                {
                    return new SolidColorBrush(gsc[0].Color);
                }
                else if (valueBrushType == typeof(SolidColorBrush) && keyFrameProgress == 1.0) // End of animation.
                {
                    return new SolidColorBrush(gsc[0].Color);
                }
                else
                {
                    // Otherwise the interpolated RadialGradientBrush is returned.

                    return new RadialGradientBrush(gsc)
                    {
                        GradientOrigin = _rgbKeyFrame.Value.GradientOrigin.InterpolateValue(rgb.GradientOrigin, keyFrameProgress),
                        Center = _rgbKeyFrame.Value.Center.InterpolateValue(rgb.Center, keyFrameProgress),
                        RadiusX = _rgbKeyFrame.Value.RadiusX.InterpolateValue(rgb.RadiusX, keyFrameProgress),
                        RadiusY = _rgbKeyFrame.Value.RadiusY.InterpolateValue(rgb.RadiusY, keyFrameProgress)
                    };
                }
            }

            // Brush kinds other than solid, linear and radial end here and yield null.
            return null;
        }

        #endregion

        #region IKeyFrame Members

        KeyTime IKeyFrame.KeyTime
        {
            get
            {
                return KeyTime;
            }
            set
            {
                KeyTime = value;
            }
        }
        object IKeyFrame.Value
        {
            get
            {
                return Value;
            }
            set
            {
                // Non-Brush values, including null, are rejected.
                if (!(value is Brush))
                {
                    throw new ArgumentException("Value type is not 'Brush'");
                }

                Value = (Brush)value;
            }
        }

        #endregion

        protected internal struct InternalSolidColorBrushKeyFrame
        {
            public ColorKeyFrame Color;
        }
        /// <summary>
        /// Colors and Offsets hold one frame per gradient stop, in stop order.
        /// </summary>
        protected internal struct InternalLinearGradientBrushKeyFrame
        {
            public ColorKeyFrame[] Colors;
            public DoubleKeyFrame[] Offsets;
            public PointKeyFrame StartPoint;
            public PointKeyFrame EndPoint;
        }
        protected internal struct InternalRadialGradientBrushKeyFrame
        {
            public ColorKeyFrame[] Colors;
            public DoubleKeyFrame[] Offsets;
            public PointKeyFrame GradientOrigin;
            public PointKeyFrame Center;
            public DoubleKeyFrame RadiusX;
            public DoubleKeyFrame RadiusY;
        }
    }
}
