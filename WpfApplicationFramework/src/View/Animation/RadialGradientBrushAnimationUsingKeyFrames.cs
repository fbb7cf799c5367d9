/*
 * Animates a RadialGradientBrush through an ordered list of key frames. Before the first key time
 * it blends from the origin value into the first frame, and between two frames the later frame
 * interpolates from the earlier one's value. After the last key time it blends from the last frame
 * toward the destination value until Duration ends. Frames are taken to be in time order with
 * TimeSpan key times, and adjacent brushes must have equal gradient stop counts, otherwise null is
 * returned.
 */
using System;
using System.Diagnostics.Contracts;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

namespace WpfApplicationFramework.View.Animation
{
	/// <summary>
	/// キー フレームが <see cref="System.Windows.Media.RadialGradientBrush"/> 値となる <see cref="System.Windows.Media.RadialGradientBrush"/> 値を生成する。
	/// </summary>
	[ContentProperty("KeyFrames")]
	public class RadialGradientBrushAnimationUsingKeyFrames : RadialGradientBrushAnimationBase, IKeyFrameAnimation
	{
		/// <summary>
		/// <see cref="RadialGradientBrushAnimationUsingKeyFrames"/> クラスの新しいインスタンスを初期化する。
		/// </summary>
		public RadialGradientBrushAnimationUsingKeyFrames()
		{
			// Starts with an empty collection, so XAML content can add frames without first
			// assigning a collection.
			this.KeyFrames = new RadialGradientBrushKeyFrameCollection();
		}

		/// <summary>
		/// 現在の <see cref="RadialGradientBrushAnimationUsingKeyFrames"/> の複製である Freezable オブジェクトの新しいインスタンスを作成する。 
		/// コピーは,オリジナルとは同一ですが、
		/// すべてのプロパティがコピーされ, ローカル値は空の状態になります。
		/// </summary>
		/// <returns> <see cref="RadialGradientBrushAnimationUsingKeyFrames"/> の複製である新しいインスタンス。.</returns>
		protected override Freezable CreateInstanceCore()
		{
			RadialGradientBrushAnimationUsingKeyFrames copy = new RadialGradientBrushAnimationUsingKeyFrames();

			foreach (RadialGradientBrushKeyFrame keyFrame in this.KeyFrames)
			{
				// Each key frame is cloned, so the copy does not share frame objects with this
				// animation.
				copy.KeyFrames.Add((RadialGradientBrushKeyFrame)keyFrame.Clone());
			}

			return copy;
		}

		/// <summary>
		/// クロックが継続期間を持たない場合を除いて、 アニメーションの自然な期間を返す。
		/// </summary>
		/// <param name="clock">クロック</param>
		/// <returns>自然な継続期間、<see cref="RadialGradientBrushAnimationUsingKeyFrames"/> は <see cref="System.TimeSpan"/> を返す。</returns>
		protected override Duration GetNaturalDurationCore(Clock clock)
		{
			// The natural duration is the last frame's key time; for example, frames at 0.5 s and
			// 2 s give 2 s. With no frames a default Duration is returned.
			return this.KeyFrames.Count == 0 ? new Duration() : new Duration(this.KeyFrames[this.KeyFrames.Count - 1].KeyTime.TimeSpan);
		}

		/// <summary>
		/// 継続時間と現在の時刻に基づいて、 このアニメーションで定義された<see cref="System.Windows.Media.RadialGradientBrush"/> 値を返す。
		/// </summary>
		/// <param name="defaultOriginValue">アニメーションの開始値。この値はゼロ時刻または累積されるアニメーションのケースでは、このの前に定義された出力のアニメーションを表す。</param>
		/// <param name="defaultDestinationValue">アニメーションの終了値 このパラメータは、現在のアニメーション動作が停止した場合にのみ返される</param>
		/// <param name="animationClock">アニメーションのクロック この値は、インターバルを含む現在の時刻の表現である</param>
		/// <returns>生成されたアニメーションの値。</returns>
		protected override RadialGradientBrush OnGetCurrentValueCore(RadialGradientBrush defaultOriginValue, RadialGradientBrush defaultDestinationValue, AnimationClock animationClock)
		{
			if (this.KeyFrames.Count == 0)
			{
				// ビルドされたキー フレームのリストが空です。
				return defaultDestinationValue;
			}

			if (!animationClock.CurrentProgress.HasValue || !animationClock.CurrentTime.HasValue)
			{
				// 現在の進行状況を取得できない場合は最初のキー フレームの値を返す。
				return this.KeyFrames[0].Value;
			}

			RadialGradientBrush animatedRadialGradientBrush = null;

			TimeSpan currentTime = animationClock.CurrentTime.Value;
			RadialGradientBrushKeyFrame firstKeyFrame = this.KeyFrames[0];
			RadialGradientBrushKeyFrame lastKeyFrame = this.KeyFrames[this.KeyFrames.Count - 1];

			if (currentTime < firstKeyFrame.KeyTime.TimeSpan)
			{
				if (defaultOriginValue.GradientStops.Count > firstKeyFrame.Value.GradientStops.Count)
				{
					// 補間用のグラデーションは各キーフレーム間で同じ方向が要求されます。
					return null;
				}

				// Progress runs from time zero to the first key time, with defaultOriginValue as
				// the starting brush; for example, 250 ms into a first frame at 1000 ms gives
				// 0.25.
				double unitInterval = currentTime.TotalMilliseconds / firstKeyFrame.KeyTime.TimeSpan.TotalMilliseconds;
				animatedRadialGradientBrush = firstKeyFrame.InterpolateValue(defaultOriginValue, unitInterval);
			}
			else if (currentTime > lastKeyFrame.KeyTime.TimeSpan)
			{
				// Progress runs from the last key time to the end of Duration; for example, a last
				// frame at 1 s, a Duration of 2 s and a current time of 1.5 s give 0.5.
				double unitInterval = (currentTime - lastKeyFrame.KeyTime.TimeSpan).TotalMilliseconds / (this.Duration.TimeSpan - lastKeyFrame.KeyTime.TimeSpan).TotalMilliseconds;

				RadialGradientBrushKeyFrame tempKeyFrame = null;
				// A throwaway frame of the same kind as the last one, whose value is
				// defaultDestinationValue, keeps the final segment's discrete, linear or spline
				// behaviour when blending toward the destination.
				if (lastKeyFrame is DiscreteRadialGradientBrushKeyFrame)
				{
					tempKeyFrame = new DiscreteRadialGradientBrushKeyFrame(defaultDestinationValue, this.Duration.TimeSpan);
				}
				else if (lastKeyFrame is LinearRadialGradientBrushKeyFrame)
				{
					tempKeyFrame = new LinearRadialGradientBrushKeyFrame(defaultDestinationValue, this.Duration.TimeSpan);
				}
				else if (lastKeyFrame is SplineRadialGradientBrushKeyFrame)
				{
					tempKeyFrame = new SplineRadialGradientBrushKeyFrame(defaultDestinationValue, this.Duration.TimeSpan);
				}
				else
				{
					// 補間チェックのためのダミー値はありません。
					return null;
				}

				animatedRadialGradientBrush = tempKeyFrame.InterpolateValue(lastKeyFrame.Value, unitInterval);
			}
			else
			{
				// Pairs are scanned in list order, and the stop-count check applies to every pair
				// up to the matching one, so a mismatch earlier in the list yields null even when
				// the current segment matches.
				for (int i = 0; i < this.KeyFrames.Count - 1; i++)
				{
					RadialGradientBrushKeyFrame prevKey = this.KeyFrames[i];
					RadialGradientBrushKeyFrame thisKey = this.KeyFrames[i + 1];

					if (prevKey.Value.GradientStops.Count != thisKey.Value.GradientStops.Count)
					{
						// 補間用のグラデーションは各キーフレーム間で同じ方向が要求されます。
						return null;
					}

					if (prevKey.KeyTime.TimeSpan <= currentTime && currentTime <= thisKey.KeyTime.TimeSpan)
					{
						// For frames at 1 s and 3 s and a current time of 2 s, this gives (2000 −
						// 1000) / (3000 − 1000) = 0.5.
						double unitInterval = (currentTime - prevKey.KeyTime.TimeSpan).TotalMilliseconds / (thisKey.KeyTime.TimeSpan - prevKey.KeyTime.TimeSpan).TotalMilliseconds;
						animatedRadialGradientBrush = thisKey.InterpolateValue(prevKey.Value, unitInterval);

						break;
					}
				}
			}

			return animatedRadialGradientBrush;
		}

		#region IKeyFrameAnimation メンバ

		System.Collections.IList IKeyFrameAnimation.KeyFrames
		{
			get { return this.KeyFrames; }
			// Only a RadialGradientBrushKeyFrameCollection is accepted through the interface; null
			// or any other IList throws ArgumentException.
			set
			{
				RadialGradientBrushKeyFrameCollection keyFrames = value as RadialGradientBrushKeyFrameCollection;
				if (keyFrames == null)
					throw new ArgumentException("Value type is not 'RadialGradientBrushKeyFrameCollection'");

				this.KeyFrames = keyFrames;
			}
		}

		/// <summary>
		/// このアニメーションに使用される <see cref="RadialGradientBrushKeyFrame"/> オブジェクトの配列を<see cref="System.Windows.Media.RadialGradientBrush"/>を表す値で取得または設定する。
		/// </summary>
		public RadialGradientBrushKeyFrameCollection KeyFrames
		{
			get;
			set;
		}

		#endregion
	}
}
