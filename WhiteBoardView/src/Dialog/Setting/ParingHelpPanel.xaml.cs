/*
 * Code-behind that loads the panel's XAML; its Name hides the inherited member and only stores a
 * string in _name.
 */
using System.Windows;
using System.Windows.Controls;

namespace WhiteBoard.View.Dialog.Setting
{
  /// <summary>
  /// ParingHelpPanel.xaml の相互作用ロジック
  /// </summary>
  public partial class ParingHelpPanel : UserControl
  {
    private string _name = "";
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    public ParingHelpPanel()
    {
      InitializeComponent();
    }
  }
}
