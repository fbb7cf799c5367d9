/*
 * Code-behind for a WPF user control whose only logic is loading its XAML-defined content when it
 * is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace WhiteBoard.View.Dialog.Setting
{
    /// <summary>
    /// CudHelpPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class CudHelpPanel : UserControl
    {
        public CudHelpPanel()
        {
            InitializeComponent();
        }
    }
}
