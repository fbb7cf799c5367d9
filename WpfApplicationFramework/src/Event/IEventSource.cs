/*
 * A source of one event that listeners can follow weakly through WeakEventTriggeredManager.
 */
using System;

namespace WpfApplicationFramework.Event
{
	public interface IEventSource<TEventArgs>
		where TEventArgs : EventArgs
	{
		event EventHandler<TEventArgs> Triggered;
	}
}
