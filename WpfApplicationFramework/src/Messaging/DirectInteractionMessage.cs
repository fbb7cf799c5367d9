/*
 * Pairs an interaction message with an optional command in an object that can be declared in XAML.
 * Both values live in dependency properties, so they can be bound. The ContentProperty attribute
 * makes an element nested inside DirectInteractionMessage in XAML become its Message. The class
 * holds no logic of its own; whatever consumes it reads these two properties.
 */
namespace WpfApplicationFramework.Messaging  
{  
    using System.Windows;  
    using System.Windows.Input;  
  
    /// <summary>  
    /// Represents a message that is designed to interact with  
    /// CommandBehaviorCollection.  
    /// </summary>  
    /// <remarks>  
    /// DirectInteractionMessage allows to invoke interaction actions which are  
    /// contained in the attached CommandBehaviorCollection at either a normal  
    /// designated point or an arbitrary point using an instance of the  
    /// ICommand interface at runtime. However, DirectInteractionMessage can be  
    /// used in both ways in other implementations.  
    /// </remarks>  
    [System.Windows.Markup.ContentProperty("Message")]  
    public class DirectInteractionMessage : Freezable  
    {  
        #region Private Members  
  
        #region Dependency Properties  
  
        /// <summary>
        /// Registered with a null default, so Message stays null until set in XAML, in code or by
        /// binding; any InteractionMessage subtype is accepted.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =  
            DependencyProperty.Register(  
            "Message",  
            typeof(InteractionMessage),  
            typeof(DirectInteractionMessage),  
            new UIPropertyMetadata(null));  
  
        /// <summary>
        /// Also null by default, so as far as this class is concerned a message with no callback
        /// command is valid.
        /// </summary>
        public static readonly DependencyProperty CallbackCommandProperty =  
            DependencyProperty.Register(  
            "CallbackCommand",  
            typeof(ICommand),  
            typeof(DirectInteractionMessage),  
            new UIPropertyMetadata(null));  
        #endregion Dependency Properties  
  
        #endregion Private Members  
  
        #region Constructors  
  
        #region Constructor(s)  
  
        /// <summary>  
        /// Initializes a new instance of the DirectInteractionMessage class.  
        /// </summary>  
        public DirectInteractionMessage()  
        {  
        }  
        #endregion Constructor(s)  
  
        #endregion Constructors  
  
        #region Methods  
  
        #region Protected Methods  
  
        /// <summary>
        /// Freezable requires this factory. Returning an empty instance is enough, because
        /// Freezable's cloning then copies the locally set Message and CallbackCommand values onto
        /// the new object.
        /// </summary>
        protected override Freezable CreateInstanceCore()  
        {  
            return new DirectInteractionMessage();  
        }  
        #endregion Protected Methods  
  
        #endregion Methods  
  
        #region Properties  
  
        #region Public Properties  
  
        /// <summary>  
        /// Gets or sets the interaction message.  
        /// </summary>  
        /// <value>  
        /// An instance of InteractionMessage (or its derived type) to interact  
        /// with CommandBehaviorCollection.  
        /// </value>  
        public InteractionMessage Message  
        {  
            get  
            {  
                // SetValue refuses values that are not of the registered type, so the cast here
                // only ever sees an InteractionMessage or null.
                return (InteractionMessage)this.GetValue(MessageProperty);  
            }  
            set  
            {  
                this.SetValue(MessageProperty, value);  
            }  
        }  
  
        /// <summary>  
        /// Gets or sets the callback command.  
        /// </summary>  
        /// <value>  
        /// An instance of ICommand to execute when the incoming response to  
        /// the Message property is received.  
        /// </value>  
        public ICommand CallbackCommand  
        {  
            get  
            {  
                return (ICommand)this.GetValue(CallbackCommandProperty);  
            }  
            set  
            {  
                this.SetValue(CallbackCommandProperty, value);  
            }  
        }  
        #endregion Public Properties  
  
        #endregion Properties  
    }  
}
