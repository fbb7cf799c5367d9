/*
 * Message that a view model sends to read or set the bounds of a window, carried as a WPF Rect. It
 * adds no storage of its own: Bounds is another name for the base Response slot, so the sender and
 * whoever handles the message share that one value.
 */
namespace WpfApplicationFramework.Messaging.Message.Windows  
{  
    using System.Windows;  
  
    /// <summary>  
    /// A specialized ResponsiveInteractionMessage&lt;T&gt; class that provides  
    /// the ability to set and get the bounds of the target window.  
    /// </summary>  
    public class WindowRectQueryMessage : ResponsiveInteractionMessage<Rect>  
    {  
        #region Constructors  
  
        #region Constructor(s)  
  
        /// <summary>  
        /// Initializes a new instance of the WindowRectQueryMessage class  
        /// without setting its message key.  
        /// </summary>  
        public WindowRectQueryMessage() : base(null)  
        {  
        }  
  
        /// <summary>  
        /// Initializes a new instance of the WindowRectQueryMessage class  
        /// with the specified message key.  
        /// </summary>  
        /// <param name="messageKey">The message key.</param>  
        public WindowRectQueryMessage(string messageKey)  
            : base(messageKey)  
        {  
        }  
        #endregion Constructor(s)  
  
        #endregion Constructors  
  
        #region Methods  
  
        #region Protected Methods  
  
        /// <summary>
        /// Freezable calls this to create the blank copy when cloning. Passing MessageKey keeps the
        /// clone under the same key; an instance made with the parameterless constructor carries a
        /// null key, and its clone does too.
        /// </summary>
        protected override Freezable CreateInstanceCore()  
        {  
            return new WindowRectQueryMessage(this.MessageKey);  
        }  
        #endregion Protected Methods  
  
        #endregion Methods  
  
        #region Properties  
  
        #region Public Properties  
  
        /// <summary>  
        /// Gets or sets the bounds of the target window.  
        /// </summary>  
        /// <value>The bounds of the target window.</value>  
        public Rect Bounds  
        {  
            get  
            {  
                // Reads and writes go straight to Response, so setting Bounds and setting Response
                // are the same action.
                return this.Response;  
            }  
            set  
            {  
                this.Response = value;  
            }  
        }  
        #endregion Public Properties  
  
        #endregion Properties  
    }  
}
