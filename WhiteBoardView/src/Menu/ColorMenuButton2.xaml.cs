/*
 * A menu button that carries a Color and an inner border thickness as dependency properties. When
 * the base class asks for a command parameter, it packs the pen, the menu position and the current
 * color into one collection. The constructor builds the XAML content and then takes the tooltip
 * interval from the application settings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    partial class ColorMenuButton2 : MenuButtonBase
    {
        /// <summary>
        /// Defaults to black until a color is set or bound.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(ColorMenuButton2),
            new UIPropertyMetadata(Colors.Black));

        /// <summary>
        /// Defaults to 2.0 until set or bound.
        /// </summary>
        public static readonly DependencyProperty InnerBorderThicknessProperty =
            DependencyProperty.Register("InnerBorderThickness", typeof(double), typeof(ColorMenuButton2),
            new UIPropertyMetadata(2.0));

        public ColorMenuButton2()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so this settings value replaces any interval given
            // in the XAML.
            ToolTipInterval = Properties.Settings.Default.ColorButtonTooltipInterval;
        }

        /// <summary>
        /// Builds the parameter in a fixed order: pen ID, menu position, then Color. The color is
        /// read when this is called, so a later color change shows up in the next parameter built.
        /// </summary>
        protected override object CreateCommandParameter(PenID penId, DrawingMenuPosition position)
        {
            var ret = new CommandParameterCollection();
            ret.Add(penId);
            ret.Add(position);
            ret.Add(this.Color);
            return ret;
        }

        // ---
        // public

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public double InnerBorderThickness
        {
            get { return (double)GetValue(InnerBorderThicknessProperty); }
            set { SetValue(InnerBorderThicknessProperty, value); }
        }
    }
}
