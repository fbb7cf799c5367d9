/*
 * Forwards interaction-message-raised weak events to a stored handler, and accepts them only from
 * InteractionMessageRaisedEventManager.
 */
using System;
using System.Windows;

namespace WpfApplicationFramework.Event
{
	public class InteractionMessageRaisedEventListener : IWeakEventListener
	{
		private EventHandler<Messaging.InteractionMessageRaisedEventArgs> _handler;

		public InteractionMessageRaisedEventListener(EventHandler<Messaging.InteractionMessageRaisedEventArgs> handler)
		{
			_handler = handler;
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Returns false for any other manager and never calls the handler.
			if (managerType != typeof(InteractionMessageRaisedEventManager))
			{
				return false;
			}

			// The cast depends on this manager delivering InteractionMessageRaisedEventArgs.
			_handler.Invoke(sender, (Messaging.InteractionMessageRaisedEventArgs)e);
			return true;
		}
	}
}
