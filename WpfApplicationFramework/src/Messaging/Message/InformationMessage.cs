/*
 * Describes a message box with an OK button that a view model wants shown: text, caption, icon and,
 * when CheckBoxText is set, a check box whose state comes back through the response slot as
 * IsChecked (CheckInformationDialogAction).
 */
namespace WpfApplicationFramework.Messaging.Message
{
    using System.Windows;

    public class InformationMessage : ResponsiveInteractionMessage<bool?>
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(InformationMessage), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(InformationMessage), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(MessageBoxImage), typeof(InformationMessage), new UIPropertyMetadata(MessageBoxImage.Asterisk));

        public static readonly DependencyProperty CheckBoxTextProperty =
            DependencyProperty.Register("CheckBoxText", typeof(string), typeof(InformationMessage), new UIPropertyMetadata(null));

        public InformationMessage()
        {
        }

        public InformationMessage(string text, string caption, MessageBoxImage image)
            : this(text, caption, image, null)
        {
        }

        public InformationMessage(string text, string caption, MessageBoxImage image, string messageKey)
            : base(messageKey)
        {
            this.Text = text;
            this.Caption = caption;
            this.Image = image;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new InformationMessage(this.Text, this.Caption, this.Image, this.MessageKey)
            {
                CheckBoxText = this.CheckBoxText,
            };
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public string Caption
        {
            get { return (string)this.GetValue(CaptionProperty); }
            set { this.SetValue(CaptionProperty, value); }
        }

        public MessageBoxImage Image
        {
            get { return (MessageBoxImage)this.GetValue(ImageProperty); }
            set { this.SetValue(ImageProperty, value); }
        }

        public string CheckBoxText
        {
            get { return (string)this.GetValue(CheckBoxTextProperty); }
            set { this.SetValue(CheckBoxTextProperty, value); }
        }

        /// <summary>
        /// The check box state the action wrote back (kept in the response slot, which stays
        /// writable after the messenger freezes the message).
        /// </summary>
        public bool? IsChecked
        {
            get { return this.Response; }
            set { this.Response = value; }
        }
    }
}
