namespace WpfApplicationFramework.Event
{
    using System;
    using System.Windows;
    using WpfApplicationFramework.Messaging;

    /// <summary>
    ///  Interaction Message Raised Event Manager.
    /// </summary>
    internal class InteractionMessageRaisedEventManager : WeakEventManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InteractionMessageRaisedEventManager"/> class.
        /// </summary>
        public InteractionMessageRaisedEventManager()
        {
        }

        /// <summary>
        /// Gets the active instance.
        /// </summary>
        public static InteractionMessageRaisedEventManager CurrentManager
        {
            get
            {
                object getManager = GetCurrentManager(typeof(InteractionMessageRaisedEventManager));
                InteractionMessageRaisedEventManager manager = getManager as InteractionMessageRaisedEventManager;
                if (manager == null)
                {
                    manager = new InteractionMessageRaisedEventManager();
                    SetCurrentManager(typeof(InteractionMessageRaisedEventManager), manager);
                }

                return manager;
            }
        }

        /// <summary>
        /// Add listener.
        /// </summary>
        /// <param name="source">The InteractionMessenger.</param>
        /// <param name="listener">The IWeakEventListener.</param>
        public static void AddListener(InteractionMessenger source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        /// <summary>
        /// Remove listener.
        /// </summary>
        /// <param name="source">The InteractionMessenger.</param>
        /// <param name="listener">The IWeakEventListener.</param>
        public static void RemoveListener(InteractionMessenger source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        /// <summary>
        /// Start Listening Implement.
        /// </summary>
        /// <param name="source">source.</param>
        protected override void StartListening(object source)
        {
            InteractionMessenger messenger = source as InteractionMessenger;
            if (messenger != null)
            {
                messenger.Raised += new EventHandler<InteractionMessageRaisedEventArgs>(this.Messenger_Raised);
            }
        }

        /// <summary>
        /// Stop Listening Implement.
        /// </summary>
        /// <param name="source">source.</param>
        protected override void StopListening(object source)
        {
            InteractionMessenger messenger = source as InteractionMessenger;
            if (messenger != null)
            {
                messenger.Raised -= new EventHandler<InteractionMessageRaisedEventArgs>(this.Messenger_Raised);
            }
        }

        /// <summary>
        /// Messenger_Raised.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">Event Args.</param>
        private void Messenger_Raised(object sender, InteractionMessageRaisedEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }
    }
}
