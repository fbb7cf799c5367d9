/*
 * Code-behind for the character recognition settings panel: once the control has loaded, it gives
 * the Bold, Italic and Underline buttons the ToggleButtonStyle resource, but only when the
 * operating system reports Windows 8 or later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework;

namespace WhiteBoard.View.Dialog.Setting
{
    /// <summary>
    /// CharRecognitionSettingPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class CharRecognitionSettingPanel : UserControl
    {
        public CharRecognitionSettingPanel()
        {
            InitializeComponent();
        }

        #region Event handler

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // On earlier systems the three buttons keep whatever style the XAML gives them.
            if (OperatingSystemExtensions.IsWindows8orLater(Environment.OSVersion))
            {
                // FindResource throws if no resource with this key can be found, and the as-cast
                // yields null, which clears the style, if the resource is not a Style.
                BoldButton.Style = FindResource("ToggleButtonStyle") as Style;
                ItalicButton.Style = FindResource("ToggleButtonStyle") as Style;
                UnderLineButton.Style = FindResource("ToggleButtonStyle") as Style;
            }
        }

        #endregion
    }
}
