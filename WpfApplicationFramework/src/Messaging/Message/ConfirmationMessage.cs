/*
 * Describes a message box that a view model wants shown: text, caption, buttons, icon, default
 * result and whether a check box appears, all as bindable dependency properties. The answer comes
 * back through the two response slots of the generic base: the clicked MessageBoxResult in the
 * first, and the check-box state as bool? in the second, exposed here as IsChecked. Every
 * constructor with arguments funnels into the six-argument one, which fills every property except
 * IsCheckBoxVisible and passes the message key straight to the base.
 */
namespace WpfApplicationFramework.Messaging.Message  
{  
    using System.Windows;  
  
    /// <summary>  
    /// A specialized ResponsiveInteractionMessage&lt;T&gt; class that provides  
    /// the ability to show a message box which accepts one or more clicks on  
    /// some buttons and a target view manager to handle this message  
    /// requirement.  
    /// </summary>  
    public class ConfirmationMessage :  
        ResponsiveInteractionMessage<MessageBoxResult, bool?>  
    {  
        #region Private Members  
  
        #region Dependency Properties  
  
        /// <summary>
        /// Registered as string with a null default; no constructor checks the text, so null or
        /// empty text passes through to whatever shows the box.
        /// </summary>
        public static readonly DependencyProperty TextProperty =  
            DependencyProperty.Register(  
            "Text",  
            typeof(string),  
            typeof(ConfirmationMessage),  
            new UIPropertyMetadata(null));  
  
        /// <summary>
        /// Null by default. Every constructor that takes a caption overwrites it, even with null,
        /// so this default only survives the parameterless constructor.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =  
            DependencyProperty.Register(  
            "Caption",  
            typeof(string),  
            typeof(ConfirmationMessage),  
            new UIPropertyMetadata(null));  
  
        /// <summary>
        /// Defaults to MessageBoxButton.OK, so a message built with the parameterless constructor
        /// shows a single OK button unless Button is set.
        /// </summary>
        public static readonly DependencyProperty ButtonProperty =  
            DependencyProperty.Register(  
            "Button",  
            typeof(MessageBoxButton),  
            typeof(ConfirmationMessage),  
            new UIPropertyMetadata(MessageBoxButton.OK));  
  
        /// <summary>
        /// Defaults to MessageBoxImage.Asterisk; the constructors with arguments always overwrite
        /// it with the image they receive.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =  
            DependencyProperty.Register(  
            "Image",  
            typeof(MessageBoxImage),  
            typeof(ConfirmationMessage),  
            new UIPropertyMetadata(MessageBoxImage.Asterisk));  
  
        /// <summary>
        /// Defaults to MessageBoxResult.None, the same value that the constructors without a
        /// defaultResult argument pass in, so both paths agree.
        /// </summary>
        public static readonly DependencyProperty DefaultResultProperty =  
            DependencyProperty.Register(  
            "DefaultResult",  
            typeof(MessageBoxResult),  
            typeof(ConfirmationMessage),  
            new UIPropertyMetadata(MessageBoxResult.None));  
  
        /// <summary>
        /// Defaults to false and no constructor sets it, so a caller that wants the check box must
        /// assign IsCheckBoxVisible after construction.
        /// </summary>
        public static readonly DependencyProperty IsCheckBoxVisibleProperty =  
            DependencyProperty.Register(  
            "IsCheckBoxVisible",  
            typeof(bool),  
            typeof(ConfirmationMessage),  
            new UIPropertyMetadata(false));  
        #endregion Dependency Properties  
  
        #endregion Private Members  
  
        #region Constructors  
  
        #region Constructor(s)  
  
        /// <summary>  
        /// Initializes a new instance of the ConfirmationMessage class.  
        /// </summary>  
        public ConfirmationMessage()  
        {  
        }  
  
        /// <summary>  
        /// Initializes a new instance of the ConfirmationMessage class  
        /// without setting the message key.  
        /// </summary>  
        /// <param name="text">A String that specifies the text to display.</param>  
        /// <param name="caption">A String that specifies the title bar caption to display.</param>  
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>  
        /// <param name="image">A MessageBoxImage value that specifies the icon to display.</param>  
        public ConfirmationMessage(  
            string text,  
            string caption,  
            MessageBoxButton button,  
            MessageBoxImage image)  
            : this(text,  
            caption,  
            button,  
            image,  
            MessageBoxResult.None,  
            null)  
        {  
        }  
  
        /// <summary>  
        /// Initializes a new instance of the ConfirmationMessage class  
        /// without setting the message key.  
        /// </summary>  
        /// <param name="text">A String that specifies the text to display.</param>  
        /// <param name="caption">A String that specifies the title bar caption to display.</param>  
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>  
        /// <param name="image">A MessageBoxImage value that specifies the icon to display.</param>  
        /// <param name="defaultResult">A MessageBoxResult value that specifies the default  
        /// result of the message box.</param>  
        public ConfirmationMessage(  
            string text,  
            string caption,  
            MessageBoxButton button,  
            MessageBoxImage image,  
            MessageBoxResult defaultResult)  
            : this(text,  
            caption,  
            button,  
            image,  
            defaultResult,  
            null)  
        {  
        }  
  
        /// <summary>  
        /// Initializes a new instance of the ConfirmationMessage class  
        /// with the specified message key.  
        /// </summary>  
        /// <param name="text">A String that specifies the text to display.</param>  
        /// <param name="caption">A String that specifies the title bar caption to display.</param>  
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>  
        /// <param name="image">A MessageBoxImage value that specifies the icon to display.</param>  
        /// <param name="messageKey">The message key.</param>  
        public ConfirmationMessage(  
            string text,  
            string caption,  
            MessageBoxButton button,  
            MessageBoxImage image,  
            string messageKey)  
            : this(text,  
            caption,  
            button,  
            image,  
            MessageBoxResult.None,  
            messageKey)  
        {  
        }  
  
        /// <summary>  
        /// Initializes a new instance of the ConfirmationMessage class  
        /// with the specified message key.  
        /// </summary>  
        /// <param name="text">A String that specifies the text to display.</param>  
        /// <param name="caption">A String that specifies the title bar caption to display.</param>  
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>  
        /// <param name="image">A MessageBoxImage value that specifies the icon to display.</param>  
        /// <param name="defaultResult">A MessageBoxResult value that specifies the default  
        /// result of the message box.</param>  
        /// <param name="messageKey">The message key.</param>  
        public ConfirmationMessage(  
            string text,  
            string caption,  
            MessageBoxButton button,  
            MessageBoxImage image,  
            MessageBoxResult defaultResult,  
            string messageKey)  
            : base(messageKey)  
        {  
            // Every constructor with arguments ends here; for example, the four-argument form
            // arrives with DefaultResult = None and messageKey = null. Each assignment goes
            // through SetValue, so these become local values that override the registered
            // defaults.
            this.Text = text;  
            this.Caption = caption;  
            this.Button = button;  
            this.Image = image;  
            this.DefaultResult = defaultResult;  
        }  
        #endregion Constructor(s)  
  
        #endregion Constructors  
  
        #region Methods  
  
        #region Protected Methods  
  
        /// <summary>
        /// Freezable calls this while cloning. It rebuilds the message from the current Text,
        /// Caption, Button, Image, DefaultResult and MessageKey, and Freezable's cloning then also
        /// copies locally set dependency property values, such as IsCheckBoxVisible, onto the copy.
        /// </summary>
        protected override Freezable CreateInstanceCore()  
        {  
            return new ConfirmationMessage(  
                this.Text,  
                this.Caption,  
                this.Button,  
                this.Image,  
                this.DefaultResult,  
                this.MessageKey);  
        }  
        #endregion Protected Methods  
  
        #endregion Methods  
  
        #region Properties  
  
        #region Public Properties  
  
        /// <summary>  
        /// String containing the text to display in the message box.  
        /// </summary>  
        /// <value>The message text.</value>  
        public string Text  
        {  
            get  
            {  
                return (string)this.GetValue(TextProperty);  
            }  
            set  
            {  
                this.SetValue(TextProperty, value);  
            }  
        }  
  
        /// <summary>  
        /// Gets or sets the caption that should appear in the message box  
        /// caption bar.  
        /// </summary>  
        /// <value>The message box caption.</value>  
        /// <remarks>  
        /// If the Caption is null or empty string, no caption is displayed in  
        /// the message box.  
        /// An example of a typical caption, which is used for error message  
        /// boxes raised by an application, may be "&lt;TITLE&gt; - Error".  
        /// </remarks>  
        public string Caption  
        {  
            get  
            {  
                // Returns null when no caption was given, because the registered default is null
                // and string is a reference type.
                return (string)this.GetValue(CaptionProperty);  
            }  
            set  
            {  
                this.SetValue(CaptionProperty, value);  
            }  
        }  
  
        /// <summary>  
        /// Gets or sets the button for the message box.  
        /// </summary>  
        /// <value>The message box button.</value>  
        public MessageBoxButton Button  
        {  
            get  
            {  
                // The unboxing cast relies on the registered type MessageBoxButton; SetValue
                // refuses any other type, so only MessageBoxButton values reach this getter.
                return (MessageBoxButton)this.GetValue(ButtonProperty);  
            }  
            set  
            {  
                this.SetValue(ButtonProperty, value);  
            }  
        }  
  
        /// <summary>  
        /// Gets or sets an icon to be used in the message box.  
        /// </summary>  
        /// <value>The message box image.</value>  
        public MessageBoxImage Image  
        {  
            get  
            {  
                return (MessageBoxImage)this.GetValue(ImageProperty);  
            }  
            set  
            {  
                this.SetValue(ImageProperty, value);  
            }  
        }  
  
        /// <summary>  
        /// Gets or sets the default result for the message box.  
        /// </summary>  
        /// <value>The message box default result.</value>  
        public MessageBoxResult DefaultResult  
        {  
            get  
            {  
                // Unboxed from the dependency property; it yields None when nothing has been
                // assigned.
                return (MessageBoxResult)this.GetValue(DefaultResultProperty);  
            }  
            set  
            {  
                this.SetValue(DefaultResultProperty, value);  
            }  
        }  
  
        /// <summary>
        /// Plain wrapper over IsCheckBoxVisibleProperty; because it is a dependency property, it
        /// can be bound in XAML as well as set in code.
        /// </summary>
        public bool IsCheckBoxVisible  
        {  
            get  
            {  
                return (bool)this.GetValue(IsCheckBoxVisibleProperty);  
            }  
            set  
            {  
                this.SetValue(IsCheckBoxVisibleProperty, value);  
            }  
        }  
  
        /// <summary>
        /// Unlike the other properties, this is not backed by a dependency property here. It maps
        /// to Response2, the second response slot, whose type the base class arguments fix as
        /// bool?, so it has three states: true, false and null.
        /// </summary>
        public bool? IsChecked  
        {  
            get  
            {  
                return this.Response2;  
            }  
            set  
            {  
                // Writing IsChecked writes Response2, so a handler can fill the reply through
                // either name.
                this.Response2 = value;  
            }  
        }  
        #endregion Public Properties  
  
        #endregion Properties  
    }  
}
