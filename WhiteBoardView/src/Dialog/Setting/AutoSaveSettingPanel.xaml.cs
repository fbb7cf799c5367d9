/*
 * Code-behind for a UserControl whose constructor only loads its XAML-defined content; all layout
 * and behavior live in the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WhiteBoard.View.Dialog.Setting
{
    /// <summary>
    /// AutoSaveSettingPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class AutoSaveSettingPanel : UserControl
    {
        public AutoSaveSettingPanel()
        {
            this.InitializeComponent();
        }
    }
}
