/*
 * Where the pointer of a balloon (BalloonDecorator) sits: the side first, then the end of that side.
 */
namespace WpfApplicationFramework.View
{
	public enum BalloonPointerSpot
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		LeftTop,
		LeftBottom,
		RightTop,
		RightBottom,
	}
}
