/*
 * Code-behind for a menu button derived from MenuButtonBase. It adds two dependency properties,
 * the caption text and how that caption is trimmed, so the XAML template and callers can bind to
 * them. The constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// TextMenuButton.xaml の相互作用ロジック
    /// </summary>
    internal partial class TextMenuButton : MenuButtonBase
    {
        public TextMenuButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text defaults to null, so the button shows no caption until one is set or bound.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(TextMenuButton),
                new UIPropertyMetadata(null));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Defaults to TextTrimming.None, so a long caption is not shortened with an ellipsis
        /// unless a caller sets another value.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyProperty.Register(
                "TextTrimming",
                typeof(TextTrimming),
                typeof(TextMenuButton),
                new UIPropertyMetadata(TextTrimming.None));
        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }
    }
}
