/*
 * Code-behind for a user control that only builds its XAML-declared layout; its size-change
 * handler is empty.
 */
namespace WhiteBoard.View.Dialog.Setting {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// 記録設定/動画記録設定パネル
    /// </summary>
    partial class MovieRecordingSettingPanel : UserControl {
        public MovieRecordingSettingPanel() {
            // Creates the controls declared in the matching XAML, so it must run before any of
            // them are used.
            InitializeComponent();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e) {}
    }
}
