using System.Windows.Controls;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// UtilitySubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class UtilitySubMenuPanel : UserControl
    {
        public UtilitySubMenuPanel()
        {
            InitializeComponent();
        }

        public MenuButtonBase[] GetMenuButtons()
        {
            return new MenuButtonBase[]
            {
                this.EducationToolsButton,
                this.ScreenCaptureButton,
                this.PictureRegionSaveButton,
                this.WindowCaptureButton,
                this.PrintButton,
                this.MailSendButton,
                this.TextSaveAllButton,
                this.GestureHelpButton,
                this.AppAboutButton,
            };
        }
    }
}
