using System.Windows;
using System.Windows.Media.Animation;

namespace WpfApplicationFramework.View.Animation
{
	/// <summary>
	/// <see cref="RadialGradientBrushKeyFrame"/> オブジェクトの<see cref="KeyFrameCollection&lt;T&gt;"/>型、
	/// コレクションを表現する
	/// </summary>
	public class RadialGradientBrushKeyFrameCollection : KeyFrameCollection<RadialGradientBrushKeyFrame>
	{
		/// <summary>
		/// <see cref="RadialGradientBrushKeyFrameCollection"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public RadialGradientBrushKeyFrameCollection()
		{
		}

		/// <summary>
		/// 空の <see cref="RadialGradientBrushKeyFrameCollection"/> の新しいインスタンスを作成します。
		/// </summary>
		/// <returns>新しい <see cref="RadialGradientBrushKeyFrameCollection"/>。</returns>
		protected override Freezable CreateInstanceCore()
		{
			return new RadialGradientBrushKeyFrameCollection();
		}

		/// <summary>
		/// 空の<see cref="RadialGradientBrushKeyFrameCollection"/> インスタンスを取得します。
		/// </summary>
		public static RadialGradientBrushKeyFrameCollection Empty { get { return new RadialGradientBrushKeyFrameCollection(); } }
	}
}
