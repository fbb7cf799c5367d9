/*
 * Pairs a display's rectangle with its rotation as a comparable value. Equals, == and GetHashCode
 * all use both parts, so two screens are equal only when the bounds and the orientation both
 * match.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WhiteBoard.Model.Service.Input
{
	/// <summary>
	/// ScreenInfoクラス
	/// </summary>
	public struct ScreenInfo
	{
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		/// <param name="bounds">座標系</param>
		/// <param name="orientation">画面東西</param>
		public ScreenInfo(Rectangle bounds, ScreenOrientation orientation)
		{
			_bounds = bounds;
			_orientation = orientation;
		}

		public override bool Equals(object obj)
		{
			if (obj is ScreenInfo == false)
			{
				return false;
			}
			return (this == (ScreenInfo)obj);
		}

		public override int GetHashCode()
		{
			return _bounds.GetHashCode() ^ _orientation.GetHashCode();
		}

		public override string ToString()
		{
			// Right and Bottom are exclusive edges, so a 1920x1080 screen at the origin prints as
			// "ScreenInfo:[0,0,1920,1080(1920x1080) / Angle0]".
			return string.Format("ScreenInfo:[{0},{1},{2},{3}({4}x{5}) / {6}]",
				_bounds.Left, _bounds.Top, _bounds.Right, _bounds.Bottom, _bounds.Width, _bounds.Height, _orientation);
		}

		public static bool operator ==(ScreenInfo a, ScreenInfo b)
		{
			// Rectangle equality compares location and size, so two screens of equal size at
			// different origins differ.
			return ((a._bounds == b._bounds) && (a._orientation == b._orientation));
		}

		public static bool operator !=(ScreenInfo a, ScreenInfo b)
		{
			return (!(a == b));
		}

		/// <summary>
		/// Boundsを取得/設定する
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				return _bounds;
			}
			set
			{
				_bounds = value;
			}
		}

		/// <summary>
		/// Orientationを取得/設定する
		/// </summary>
		public ScreenOrientation Orientation
		{
			get
			{
				return _orientation;
			}
			set
			{
				_orientation = value;
			}
		}

		private Rectangle _bounds;					///< スクリーンの座標系
		private ScreenOrientation _orientation;		///< スクリーンの東西
	}
}
