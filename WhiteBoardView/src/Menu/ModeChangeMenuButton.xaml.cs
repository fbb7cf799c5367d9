/*
 * Provides a mode-switch menu button that grows by 20% while the pointer is over it. Its
 * dependency properties hold the normal and disabled icons, the mode the button stands for, and
 * its size class, so XAML can bind to them. The mode sets the horizontal origin of the scaling,
 * which decides the edge the enlarged button grows away from.
 */
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// ModeChangeMenuButton.xaml の相互作用ロジック
    /// </summary>
    partial class ModeChangeMenuButton : MenuButtonBase
    {
        public static readonly DependencyProperty IconImageProperty = DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(ModeChangeMenuButton), new UIPropertyMetadata((null)));
        public static readonly DependencyProperty DisableIconImageProperty = DependencyProperty.Register("DisableIconImage", typeof(ImageSource), typeof(ModeChangeMenuButton), new UIPropertyMetadata((null)));
        /// <summary>
        /// The default of None leaves the zoom anchored at the left edge.
        /// </summary>
        public static readonly DependencyProperty ModeChangeTypeProperty = DependencyProperty.Register("ModeChangeType", typeof(ModeChangeType), typeof(ModeChangeMenuButton), new UIPropertyMetadata(ModeChangeType.None));
        public static readonly DependencyProperty MenuButtonSizeProperty = DependencyProperty.Register("MenuButtonSize", typeof(MenuButtonSizeType), typeof(ModeChangeMenuButton), new UIPropertyMetadata(MenuButtonSizeType.Medium));

       /// <summary>
       /// Initializes a new instance of the <see cref="ModeChangeMenuButton"/> class.
       /// </summary>
       public ModeChangeMenuButton()
            : base()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The scale origin depends on the mode: WhiteBoard grows evenly from the centre,
        /// PowerPoint grows leftward from its right edge, and Desktop or None grows rightward from
        /// its left edge. For example, PowerPoint at width 40 has its origin at 40, so the 48-wide
        /// scaled button sticks out 8 px to the left. A vertical origin of 0 means it always grows
        /// downward.
        /// </summary>
        protected override void OnIsMouseOverChanged(bool newValue, bool oldValue)
        {
            if (newValue)
            {
                var originX = 0d;
                switch (this.ModeChangeType)
                {
                    case ModeChangeType.WhiteBoard:
                        originX = this.ActualWidth / 2;
                        break;
                    case ModeChangeType.PowerPoint:
                        originX = this.ActualWidth;
                        break;
                    case ModeChangeType.Desktop:
                        originX = 0;
                        break;
                    default:
                        break;
                }
                // RenderTransform only changes how the button is drawn, so neighbouring elements
                // do not move.
                this.RenderTransform = new ScaleTransform(1.2, 1.2, originX, 0);
            }
            else
            {
                // The identity transform restores normal size when the pointer leaves.
                this.RenderTransform = Transform.Identity;
            }

        }
        public ImageSource IconImage
        {
            get { return (ImageSource)GetValue(IconImageProperty); }
            set { SetValue(IconImageProperty, value); }
        }
        public ImageSource DisableIconImage
        {
            get { return (ImageSource)GetValue(DisableIconImageProperty); }
            set { SetValue(DisableIconImageProperty, value); }
        }

        public ModeChangeType ModeChangeType
        {
            get { return (ModeChangeType)GetValue(ModeChangeTypeProperty); }
            set { SetValue(ModeChangeTypeProperty, value); }
        }

        public MenuButtonSizeType MenuButtonSize
        {
            get { return (MenuButtonSizeType)GetValue(MenuButtonSizeProperty); }
            set { SetValue(MenuButtonSizeProperty, value); }
        }
   }
}
