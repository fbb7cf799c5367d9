/*
 * Help panel for one pen type: setting Name fills in the pen title, the picture and a list of
 * heading and indented model lines, chosen by one of two recognized names.
 */
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.View.Resource.String.Setting;

namespace WhiteBoard.View.Dialog.Setting
{
    /// <summary>
    ///     PenHelpPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class PenHelpPanel : UserControl
    {
        /// <summary>
        /// Starts empty, so the getter returns an empty string rather than null until a value is
        /// assigned.
        /// </summary>
        private string _name = "";

        public PenHelpPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Declared without new, this property hides FrameworkElement.Name: code holding a
        /// PenHelpPanel reference uses it, while code holding a FrameworkElement reference reads
        /// and writes the element's own Name instead.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // Every assignment rebuilds the content, even when the name is unchanged.
                CreatePenInfo(_name);
            }
        }

        private void CreatePenInfo(string name)
        {
            // Null or empty names leave the previous content in place.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // string.Compare is case-sensitive here, so only the exact names _PB1Link and _PB2Link
            // match; any other name changes nothing.
            if (string.Compare(name, "_PB1Link") == 0)
            {
                _PenName.Text = Resource.String.Setting.ToolTip.PenName1;
                _PenPicture.Source = Resource.Image.Setting.PB1PenPicture;
                // Clearing first makes a switch of name replace the list instead of appending to
                // it; lines with a 32-unit left margin appear indented under the heading added
                // before them.
                _PenInformation.Children.Clear();
                _PenInformation.Children.Add(new TextBlock { Text = Resource.String.Setting.ToolTip.PenInformation1 });
                _PenInformation.Children.Add(new TextBlock { Text = "TH-50PB1", Margin = new Thickness(32, 0, 0, 0) });
                _PenInformation.Children.Add(new TextBlock { Text = "TH-65PB1", Margin = new Thickness(32, 0, 0, 0) });
                _PenInformation.Children.Add(new TextBlock { Text = Resource.String.Setting.ToolTip.PenInformationRemote });
                _PenInformation.Children.Add(new TextBlock { Text = "TY-TPEN1PB", Margin = new Thickness(32, 0, 0, 0) });
                _PenInformation.Children.Add(new TextBlock { Text = "TY-TPEN1RM", Margin = new Thickness(32, 0, 0, 0) });
            }
            else if (string.Compare(name, "_PB2Link") == 0)
            {
                _PenName.Text = Resource.String.Setting.ToolTip.PenName2;
                _PenPicture.Source = Resource.Image.Setting.PB2PenPicture;
                _PenInformation.Children.Clear();
                _PenInformation.Children.Add(new TextBlock { Text = Resource.String.Setting.ToolTip.PenInformation2 });
                _PenInformation.Children.Add(new TextBlock { Text = "TH-50PB2", Margin = new Thickness(32, 0, 0, 0) });
                _PenInformation.Children.Add(new TextBlock { Text = "TH-65PB2", Margin = new Thickness(32, 0, 0, 0) });
                _PenInformation.Children.Add(new TextBlock { Text = Resource.String.Setting.ToolTip.PenInformationNoRemote });
                _PenInformation.Children.Add(new TextBlock { Text = "TY-TPEN2", Margin = new Thickness(32, 0, 0, 0) });
            }
        }
    }
}
