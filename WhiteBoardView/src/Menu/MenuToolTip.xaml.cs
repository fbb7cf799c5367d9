/*
 * A tooltip body whose text is a dependency property, so it can be bound or styled; its TextBlock
 * binds to this property by finding the control as an ancestor.
 */
using System.Windows;
using System.Windows.Controls;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// MenuToolTip.xaml の相互作用ロジック
    /// </summary>
    partial class MenuToolTip : UserControl
    {
        /// <summary>
        /// The null default leaves the tooltip blank until Text is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(MenuToolTip), new UIPropertyMetadata(null));

        public MenuToolTip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// テキストを取得または設定します。
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
