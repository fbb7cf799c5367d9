/*
 * A spline-interpolated key frame for animating a SolidColorBrush. Each constructor builds a
 * SplineColorKeyFrame from the brush's color and key time and hands it to the base class, which
 * keeps it as _colorKeyFrame. The KeySpline dependency property is copied into that inner frame
 * whenever this frame changes.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
    /// <summary>
    /// スプラインと単色ブラシキーフレームのクラスです。
    /// </summary>
    public class SplineSolidColorBrushKeyFrame : SolidColorBrushKeyFrame
    {
        #region プロパティ群

        /// <summary>
        /// キースプラインプロパティ
        /// </summary>
        public static readonly DependencyProperty KeySplineProperty =
            DependencyProperty.Register("KeySpline", typeof(KeySpline), typeof(SplineSolidColorBrushKeyFrame), new UIPropertyMetadata(null));

        /// <summary>
        /// キースプラインです。
        /// </summary>
        public KeySpline KeySpline
        {
            get { return (KeySpline)GetValue(KeySplineProperty); }
            set { SetValue(KeySplineProperty, value); }
        }

        #endregion

        #region コンストラクタ群

        /// <summary>
        /// 既定値を持つ新しいインスタンスを生成します。
        /// </summary>
        public SplineSolidColorBrushKeyFrame()
            : base(new SplineColorKeyFrame())
        {
        }

        /// <summary>
        /// 指定された色のみを持つ新しいインスタンスを生成します。
        /// </summary>
        /// <param name="brush">特定の色</param>
        public SplineSolidColorBrushKeyFrame(SolidColorBrush brush)
            : base(new SplineColorKeyFrame(brush.Color), brush)
        {
        }
        /// <summary>
        /// 指定された色とキー時刻だけを持つ新しいインスタンスを生成します。
        /// </summary>
        /// <param name="brush">特定の色</param>
        /// <param name="keyTime">キー時刻</param>
        public SplineSolidColorBrushKeyFrame(SolidColorBrush brush, KeyTime keyTime)
            : base(new SplineColorKeyFrame(brush.Color, keyTime), brush, keyTime)
        {
        }

        /// <summary>
        /// 指定された色、キー時刻、キースプラインを持つ新しいインスタンスを生成します。
        /// </summary>
        /// <param name="brush">特定の色</param>
        /// <param name="keyTime">キー時刻</param>
        /// <param name="keySpline">キースプライン</param>
        public SplineSolidColorBrushKeyFrame(SolidColorBrush brush, KeyTime keyTime, KeySpline keySpline)
            : base(new SplineColorKeyFrame(brush.Color, keyTime, keySpline), brush, keyTime)
        {
        }

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get an empty instance of the derived type, so a copy
            // stays a SplineSolidColorBrushKeyFrame.
            return new SplineSolidColorBrushKeyFrame();
        }
        #endregion

        #region オーバーライド メソッド

        /// <summary>
        /// 変更時にキースプラインを内部のキーフレームへ反映します。
        /// </summary>
        protected override void OnChanged()
        {
            // The base handling runs first, and then the current KeySpline is pushed into the
            // inner color frame. A null property becomes a default KeySpline, whose control points
            // (0,0) and (1,1) give linear timing.
            base.OnChanged();
            ((SplineColorKeyFrame)_colorKeyFrame).KeySpline = KeySpline ?? new KeySpline();
        }

        #endregion
    }
}
