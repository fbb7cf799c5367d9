/*
 * Carries font settings from a view model to the view as a Freezable interaction message: family
 * name, size, color, and bold, italic and underline flags. Each value is a dependency property, so
 * it can be bound in XAML. TextBoxUpdateAction reads these properties and hands them to
 * TextPropertyDialog.UpdateTextBox.
 */
using System.Windows;
using System.Windows.Media;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Dialog
{
    public class TextBoxUpdateMessage : InteractionMessage
    {
        /// <summary>
        /// Defaults when unbound: null name, size 0, black color and all three style flags false.
        /// </summary>
        public static readonly DependencyProperty FontFamilyNameProperty =
            DependencyProperty.Register("FontFamilyName", typeof(string), typeof(TextBoxUpdateMessage), new UIPropertyMetadata(null));

        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(TextBoxUpdateMessage), new UIPropertyMetadata(0.0d));

        public static readonly DependencyProperty FontColorProperty =
            DependencyProperty.Register("FontColor", typeof(System.Windows.Media.Color), typeof(TextBoxUpdateMessage), new UIPropertyMetadata(System.Windows.Media.Colors.Black));

        public static readonly DependencyProperty IsBoldFontProperty =
            DependencyProperty.Register("IsBoldFont", typeof(bool), typeof(TextBoxUpdateMessage), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsItalicFontProperty =
            DependencyProperty.Register("IsItalicFont", typeof(bool), typeof(TextBoxUpdateMessage), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsUnderlineFontProperty =
            DependencyProperty.Register("IsUnderlineFont", typeof(bool), typeof(TextBoxUpdateMessage), new UIPropertyMetadata(false));

        /// <summary>
        /// Passes a null message key to the base constructor.
        /// </summary>
        public TextBoxUpdateMessage() : this(null) { }

        public TextBoxUpdateMessage(string messageKey) : base(messageKey) { }

        /// <summary>
        /// Freezable cloning calls CreateInstanceCore to get the new object. Here that object is a
        /// TextBoxUpdateMessage built with the same MessageKey and with the font properties that
        /// CreateInstance sets.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return this.CreateInstance();
        }

        private TextBoxUpdateMessage CreateInstance()
        {
            return new TextBoxUpdateMessage(this.MessageKey)
                {
                    FontFamilyName = this.FontFamilyName,
                    FontSize = this.FontSize,
                    FontColor = this.FontColor,
                    IsBoldFont = this.IsBoldFont,
                    IsItalicFont = this.IsItalicFont,
                };
        }

        /// <summary>
        /// Each CLR property wraps GetValue and SetValue on its registered dependency property, so
        /// bindings and these accessors read and write the same stored value.
        /// </summary>
        public string FontFamilyName
        {
            get { return (string)this.GetValue(FontFamilyNameProperty); }
            set { this.SetValue(FontFamilyNameProperty, value); }
        }

        public double FontSize
        {
            get { return (double)this.GetValue(FontSizeProperty); }
            set { this.SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Color is a value type, so an unset property reads as Colors.Black from the metadata
        /// rather than null.
        /// </summary>
        public Color FontColor
        {
            get { return (Color)this.GetValue(FontColorProperty); }
            set { this.SetValue(FontColorProperty, value); }
        }
        
        public bool IsBoldFont
        {
            get { return (bool)this.GetValue(IsBoldFontProperty); }
            set { this.SetValue(IsBoldFontProperty, value); }
        }

        public bool IsItalicFont
        {
            get { return (bool)this.GetValue(IsItalicFontProperty); }
            set { this.SetValue(IsItalicFontProperty, value); }
        }

        public bool IsUnderlineFont
        {
            get { return (bool)this.GetValue(IsUnderlineFontProperty); }
            set { this.SetValue(IsUnderlineFontProperty, value); }
        }
    }
}
