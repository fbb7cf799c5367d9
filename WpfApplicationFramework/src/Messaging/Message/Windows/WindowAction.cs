/*
 * What a WindowActionMessage asks of its window. Normal is another name of Normalize.
 */
namespace WpfApplicationFramework.Messaging.Message.Windows
{
    public enum WindowAction
    {
        Close,
        Maximize,
        Minimize,
        Normalize,
        Normal = Normalize,
        Activate,
        Hide,
        Show,
    }
}
