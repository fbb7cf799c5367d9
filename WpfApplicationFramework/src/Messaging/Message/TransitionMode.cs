/*
 * How a TransitionMessage shows its window: None leaves the choice to the action, Normal shows the
 * window modeless, Modal shows it as a dialog.
 */
namespace WpfApplicationFramework.Messaging.Message
{
	public enum TransitionMode
	{
		None,
		Normal,
		Modal,
	}
}
