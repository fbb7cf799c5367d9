/*
 * An object that keeps the weak event listeners it owns alive for as long as it lives.
 */
namespace WpfApplicationFramework.Event
{
	public interface IWeakEventListenerCollection
	{
		WeakEventListenerCollection Listeners { get; }
	}
}
