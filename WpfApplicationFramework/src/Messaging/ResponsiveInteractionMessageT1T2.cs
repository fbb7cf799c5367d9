/*
 * Adds a second typed response to the one-response message, kept at index 1 of the inherited
 * Responses.
 */
using System.Windows;

namespace WpfApplicationFramework.Messaging
{
    public class ResponsiveInteractionMessage<T1, T2>
        : ResponsiveInteractionMessage<T1>
    {
        #region Constructors

        public ResponsiveInteractionMessage()
            : this(null)
        {
        }

        /// <summary>
        /// Passes a count of 2 to the base, matching the two typed responses.
        /// </summary>
        public ResponsiveInteractionMessage(string messageKey)
            : this(2, messageKey)
        {
        }

        protected ResponsiveInteractionMessage(int resCount, string messageKey)
            : base(resCount, messageKey)
        {
        }

        #endregion

        #region Methods

        #region Protected Methods

        /// <summary>
        /// WPF calls this when cloning a Freezable, so clones keep this two-response type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ResponsiveInteractionMessage<T1, T2>();
        }

        #endregion

        #endregion

        #region Response2 Property

        public T2 Response2
        {
            get
            {
                object res = Responses[1];
                // A null or mismatched value gives default(T2), for example 0 when T2 is int.
                return (res is T2) ? (T2)res : default(T2);
            }
            set
            {
                Responses[1] = value;
            }
        }

        #endregion
    }
}
