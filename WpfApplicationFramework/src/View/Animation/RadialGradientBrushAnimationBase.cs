using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
	/// <summary>
	/// <see cref="System.Windows.Media.RadialGradientBrush"/> クラス のアニメーションを表す基本クラスを提供します。
	/// </summary>
	public abstract class RadialGradientBrushAnimationBase : AnimationTimeline
	{
		/// <summary>
		/// <see cref="RadialGradientBrushAnimationBase"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		protected RadialGradientBrushAnimationBase()
		{
		}

		/// <summary>
		/// 現在のアニメーション値を取得する。
		/// </summary>
		/// <param name="defaultOriginValue">
		/// アニメーション対象の プロパティの元の値。 アニメーション対象プロパティに基づき
		/// 直接的に値が提供される必要があります。
		/// </param>
		/// <param name="defaultDestinationValue">
		///  origin の値とアニメーションによる値の 
		/// 2 つから補間された値である defaultDestinationValue、defaultOriginValue に基づき値が提供される必要があります。
		/// </param>
		/// <param name="animationClock">
		/// アニメーションを管理する AnimationClock。 AnimationClock は、
		/// 対象プロパティをレンダリングするクロック (アニメーション
		/// 対象オブジェクト用) の子孫です。
		/// </param>
		/// <returns>現在のアニメーション値。</returns>
		public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
		{
			this.ReadPreamble();

			if (defaultOriginValue == null)
				throw new ArgumentNullException("defaultOriginValue");
			if (defaultDestinationValue == null)
				throw new ArgumentNullException("defaultDestinationValue");
			if (animationClock == null)
				throw new ArgumentNullException("animationClock");

			if (animationClock.CurrentState == ClockState.Stopped)
				return defaultDestinationValue;
			else
				return this.OnGetCurrentValueCore(defaultOriginValue as RadialGradientBrush, defaultDestinationValue as RadialGradientBrush, animationClock);
		}

		/// <summary>
		/// 現在のアニメーション値を取得する。
		/// </summary>
		/// <param name="defaultOriginValue">
		/// アニメーション対象の プロパティの元の値。 アニメーション対象プロパティに基づき
		/// 直接的に値が提供される必要があります。
		/// </param>
		/// <param name="defaultDestinationValue">
		///  origin の値とアニメーションによる値の 
		/// 2 つから補間された値である defaultDestinationValue、defaultOriginValue に基づき値が提供される必要があります。
		/// </param>
		/// <param name="animationClock">
		/// アニメーションを管理する AnimationClock。 AnimationClock は、
		/// 対象プロパティをレンダリングするクロック (アニメーション
		/// 対象オブジェクト用) の子孫です。
		/// </param>
		/// <returns>現在のアニメーション値。</returns>
		protected abstract RadialGradientBrush OnGetCurrentValueCore(RadialGradientBrush defaultOriginValue, RadialGradientBrush defaultDestinationValue, AnimationClock animationClock);

		/// <summary>
		/// アニメーション対象プロパティの 型を取得します。
		/// </summary>
		/// <returns>アニメーション型。<see cref="System.Windows.Media.RadialGradientBrush"/>。</returns>
		public override Type TargetPropertyType
		{
			get { return typeof(RadialGradientBrush); }
		}
	}
}
