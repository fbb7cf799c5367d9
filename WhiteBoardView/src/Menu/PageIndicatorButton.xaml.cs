/*
 * A menu button that displays the current page position. PageIndex, PageCount and MenuButtonSize
 * are dependency properties for the XAML to bind against, and the command parameter carries only
 * the pen and the menu position.
 */
namespace WhiteBoard.View.Menu
{
    using System.Windows;
    using System.Windows.Controls;
    using View = WpfApplicationFramework.View;
    using WhiteBoard.Model.Settings;
    using WhiteBoard.Model.Service.Input;


    /// <summary>
    /// PageIndicatorButton.xaml の相互作用ロジック
    /// </summary>
    internal partial class PageIndicatorButton : MenuButtonBase
    {
        #region 依存関係プロパティ

        /// <summary>
        /// PageIndicatorStringValueConverter treats this as zero-based and adds one for display.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty
            = DependencyProperty.Register("PageIndex", typeof(int), typeof(PageIndicatorButton), new UIPropertyMetadata(0));

        /// <summary>
        /// Defaults to 0, and PageIndicatorStringValueConverter shows its "--/--" placeholder for a
        /// count of 0 instead of a number.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty
            = DependencyProperty.Register("PageCount", typeof(int), typeof(PageIndicatorButton), new UIPropertyMetadata(0));

        public static readonly DependencyProperty MenuButtonSizeProperty
            = DependencyProperty.Register("MenuButtonSize", typeof(MenuButtonSizeType), typeof(PageIndicatorButton), 
            new UIPropertyMetadata(MenuButtonSizeType.Medium));

        #endregion 依存関係プロパティ


        #region コンストラクタ

        public PageIndicatorButton()
            : base()
        {
            InitializeComponent();
        }

        #endregion コンストラクタ


        #region パブリック プロパティ

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }
              
        public MenuButtonSizeType MenuButtonSize
        {
            get { return (MenuButtonSizeType)GetValue(MenuButtonSizeProperty); }
            set { SetValue(MenuButtonSizeProperty, value); }
        }
      
        #endregion パブリック プロパティ


        #region オーバーライド

        /// <summary>
        /// Unlike the background button's four elements, this parameter has only two, pen and
        /// position. The page index and count are not included.
        /// </summary>
        protected override object CreateCommandParameter(PenID penId, DrawingMenuPosition position)
        {
            var commandParameter = new View.CommandParameterCollection();
            commandParameter.Add(penId);
            commandParameter.Add(position);

            return commandParameter;
        }

        #endregion オーバーライド
    }
}
