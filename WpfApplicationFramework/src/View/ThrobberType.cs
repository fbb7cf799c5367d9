/*
 * The look of a Throbber: a ring of bars or a ring of circles.
 */
namespace WpfApplicationFramework.View
{
	public enum ThrobberType
	{
		Bar,
		Circle,
	}
}
