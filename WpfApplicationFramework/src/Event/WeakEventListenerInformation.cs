/*
 * Records one weak subscription: the event source is held only through a WeakReference, so this
 * record does not keep it alive. The handler delegate and the listener are held by ordinary
 * references.
 */
using System;
using System.Windows;

namespace WpfApplicationFramework.Event
{
    public sealed class WeakEventListenerInformation
    {
        #region Constructors

        internal WeakEventListenerInformation(object eventSource,
            Delegate handler, IWeakEventListener listener)
        {
            Source = new WeakReference(eventSource);
            Handler = handler;
            Listener = listener;
        }

        #endregion

        #region Properties

        public WeakReference Source
        {
            get;
            private set;
        }

        public Delegate Handler
        {
            get;
            private set;
        }

        public IWeakEventListener Listener
        {
            get;
            private set;
        }

        #endregion
    }
}
