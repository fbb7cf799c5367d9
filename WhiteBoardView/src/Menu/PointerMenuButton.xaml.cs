/*
 * A WPF menu button that stores a pointer number and a size as dependency properties, and builds
 * its command parameter from the pen ID and that pointer number.
 */
using System.Windows;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// PointerMenuButton.xaml の相互作用ロジック
    /// </summary>
    partial class PointerMenuButton : MenuButtonBase
    {
        /// <summary>
        /// Registered with a default of 0, so a button whose XAML never sets PointerID sends
        /// pointer 0 in its command parameter.
        /// </summary>
        public static readonly DependencyProperty PointerIDProperty =
            DependencyProperty.Register("PointerID", typeof(int), typeof(PointerMenuButton),
                                             new UIPropertyMetadata(0));

        /// <summary>
        /// Falls back to the Medium size when markup leaves it unset.
        /// </summary>
        public static readonly DependencyProperty MenuButtonSizeProperty =
            DependencyProperty.Register("MenuButtonSize", typeof(MenuButtonSizeType), typeof(PointerMenuButton),
                                        new UIPropertyMetadata(MenuButtonSizeType.Medium));

        public PointerMenuButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The position argument is not added; the collection holds the pen ID first and the
        /// pointer ID second, so handlers that read it by index depend on that order.
        /// </summary>
        protected override object CreateCommandParameter(PenID penId, Model.Settings.DrawingMenuPosition position)
        {
            var parameters = new WpfApplicationFramework.View.CommandParameterCollection();

            parameters.Add(penId);
            // Read through the dependency property when the parameter is built, so it reflects the
            // current bound value.
            parameters.Add(PointerID);

            return parameters;
        }

        public int PointerID
        {
            get
            {
                return (int)GetValue(PointerIDProperty);
            }

            set
            {
                SetValue(PointerIDProperty, value);
            }
        }

        public MenuButtonSizeType MenuButtonSize
        {
            get
            {
                return (MenuButtonSizeType)GetValue(MenuButtonSizeProperty);
            }

            set
            {
                SetValue(MenuButtonSizeProperty, value);
            }
        }
    }
}
