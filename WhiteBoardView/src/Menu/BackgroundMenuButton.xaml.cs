/*
 * Backs a menu button for picking a background. It holds a Color, a TemplateID and an
 * InnerBorderThickness as dependency properties, and passes the first two along with the pen and
 * position when its command fires. The constructor loads the XAML and takes the tooltip interval
 * from the application settings. CreateCommandParameter builds a fresh argument from the current
 * property values on each call.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Service.Office;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// BackgroundMenuButton.xaml の相互作用ロジック
    /// </summary>
    internal partial class BackgroundMenuButton
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color",
            typeof(Color),
            typeof(BackgroundMenuButton),
            new UIPropertyMetadata(Colors.Black));

        public static readonly DependencyProperty TemplateIDProperty = DependencyProperty.Register(
            "TemplateID",
            typeof(int),
            typeof(BackgroundMenuButton),
            new UIPropertyMetadata(0));

        public static readonly DependencyProperty InnerBorderThicknessProperty =
            DependencyProperty.Register(
                "InnerBorderThickness", 
                typeof(double), 
                typeof(BackgroundMenuButton), 
                new UIPropertyMetadata(2.0));

        public BackgroundMenuButton()
        {
            this.InitializeComponent();
            // The setting is read once here, so a later change to it does not reach a button that
            // already exists.
            this.ToolTipInterval = Properties.Settings.Default.ColorButtonTooltipInterval;
        }

        protected override object CreateCommandParameter(PenID penId, DrawingMenuPosition position)
        {
            // Items go in a fixed order: pen ID, position, color, template ID. Any code that reads
            // the collection by index depends on this order.
            CommandParameterCollection parameter = new CommandParameterCollection();

            parameter.Add(penId);
            parameter.Add(position);

            parameter.Add(this.Color);
            parameter.Add(this.TemplateID);

            return parameter;
        }

        public Color Color
        {
            get { return (Color)this.GetValue(ColorProperty); }
            set { this.SetValue(ColorProperty, value); }
        }

        public int TemplateID
        {
            get { return (int)this.GetValue(TemplateIDProperty); }
            set { this.SetValue(TemplateIDProperty, value); }
        }

        public double InnerBorderThickness
        {
            get { return (double)GetValue(InnerBorderThicknessProperty); }
            set { SetValue(InnerBorderThicknessProperty, value); }
        }
    }
}
