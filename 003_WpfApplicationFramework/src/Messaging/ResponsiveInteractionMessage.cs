/*
 * Typed message whose single answer from the view is kept in slot zero of the base Responses
 * collection.
 */
namespace WpfApplicationFramework.Messaging
{
    public class ResponsiveInteractionMessage<T> : ResponsiveInteractionMessage
    {
        public ResponsiveInteractionMessage()
            : this(1, null)
        {
        }

        public ResponsiveInteractionMessage(string messageKey)
            : this(1, messageKey)
        {
        }

        protected ResponsiveInteractionMessage(int resCount, string messageKey)
            : base(resCount, messageKey)
        {
        }

        /// <summary>
        /// Freezable cloning starts from this fresh instance of the same closed generic type.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ResponsiveInteractionMessage<T>();
        }

        public T Response
        {
            get
            {
                var r = Responses[0];
                // A stored value that is not a T, including null, reads as default(T), such as 0
                // for int.
                return r is T ? (T)r : default(T);
            }
            set { Responses[0] = value; }
        }
    }
}
