/*
 * Weak-event manager for the Raised event of EventNotificator<T>. AddListener and RemoveListener
 * go through one shared manager per T. That manager subscribes to the source's Raised event itself
 * and forwards each event to the registered listeners with DeliverEvent. Listeners are held
 * weakly, so a long-lived source does not keep them alive.
 */
namespace WpfApplicationFramework.Event
{
    using System;
    using System.Windows;

    /// <summary>
    /// Represents the manager for 'EventNotification.Raised' event.
    /// </summary>
    /// <CreateDate>2010/01/03</CreateDate>
    public class EventNotificationRaisedEventManager<T> : WeakEventManager where T : EventArgs
    {
        #region Constructor

        public EventNotificationRaisedEventManager()
        {
        }

        #endregion

        #region Protected Method

        protected override void StartListening(object source)
        {
            // A source that is not an EventNotificator<T> is ignored silently.
            var es = source as EventNotificator<T>;
            if (es != null)
            {
                es.Raised += new EventHandler<T>(EventNotificator_Raised);
            }
        }

        protected override void StopListening(object source)
        {
            var es = source as EventNotificator<T>;
            if (es != null)
            {
                // A new delegate for the same instance method compares equal, so this removes the
                // handler added in StartListening.
                es.Raised -= new EventHandler<T>(EventNotificator_Raised);
            }
        }

        private void EventNotificator_Raised(object sender, T e)
        {
            DeliverEvent(sender, e);
        }

        #endregion

        #region Static

        public static EventNotificationRaisedEventManager<T> CurrentManager
        {
            get
            {
                // WeakEventManager keeps managers per thread, so a manager for this closed generic
                // type is created lazily the first time it is used on each thread.
                var manager = GetCurrentManager(typeof(EventNotificationRaisedEventManager<T>)) as EventNotificationRaisedEventManager<T>;
                if (manager == null)
                {
                    manager = new EventNotificationRaisedEventManager<T>();
                    SetCurrentManager(typeof(EventNotificationRaisedEventManager<T>), manager);
                }
                return manager;
            }
        }

        public static void AddListener(EventNotificator<T> source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(EventNotificator<T> source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        #endregion
    }
}
