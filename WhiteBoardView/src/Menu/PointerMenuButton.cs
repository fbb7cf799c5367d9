/*
 * A menu button tied to a particular pointer. It exposes PointerID and MenuButtonSize as
 * dependency properties. When a command runs, it hands over a parameter collection holding the pen
 * ID followed by this button's PointerID.
 */
using System.Windows;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// PointerMenuButton.xaml ã®ç¸äºä½ç¨ãã¸ãã¯
    /// </summary>
    internal partial class PointerMenuButton : MenuButtonBase
    {
        /// <summary>
        /// Defaults to 0 until a binding or XAML value sets which pointer this button stands for.
        /// </summary>
        public static readonly DependencyProperty PointerIDProperty =
            DependencyProperty.Register("PointerID", typeof(int), typeof(PointerMenuButton), new UIPropertyMetadata(0));

        /// <summary>
        /// Defaults to Medium, which matches one of the three sizes the icon converter handles.
        /// </summary>
        public static readonly DependencyProperty MenuButtonSizeProperty =
            DependencyProperty.Register("MenuButtonSize", typeof(MenuButtonSizeType), typeof(PointerMenuButton), new UIPropertyMetadata(MenuButtonSizeType.Medium));

        #region ã³ã³ã¹ãã©ã¯ã¿
        public PointerMenuButton()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Builds the command parameter. Callers that read the collection by position get the pen
        /// ID first and the pointer ID second, so changing the Add order changes what they receive.
        /// </summary>
        protected override object CreateCommandParameter(PenID penId, DrawingMenuPosition position)
        {
            var parameters = new CommandParameterCollection();
            parameters.Add(penId);
            parameters.Add(this.PointerID);
            return parameters;
        }

        #region ãã­ãã£
        public int PointerID
        {
            get { return (int)GetValue(PointerIDProperty); }
            set { this.SetValue(PointerIDProperty, value); }
        }

        public MenuButtonSizeType MenuButtonSize
        {
            get { return (MenuButtonSizeType)GetValue(MenuButtonSizeProperty); }
            set { this.SetValue(MenuButtonSizeProperty, value); }
        }
        #endregion

    }
}
