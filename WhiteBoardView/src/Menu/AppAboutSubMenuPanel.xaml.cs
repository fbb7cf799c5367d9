/*
 * Sub-menu panel for application information; it hands its three buttons, declared in the XAML, to
 * callers as an array.
 */
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.Dialog;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// アプリ情報サブメニューパネル
    /// </summary>
    partial class AppAboutSubMenuPanel : UserControl
    {
        /// <summary>
        /// インスタンスを初期化する
        /// </summary>
        public AppAboutSubMenuPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// メニュー選択ボタン一覧を取得する
        /// </summary>
        /// <returns>メニュー選択ボタン一覧</returns>
        public MenuButtonBase[] GetMenuButtons()
        {
            // Builds a new array on each call, in the order manual, new version, app version. The
            // buttons are the XAML fields set up by InitializeComponent.
            return (new MenuButtonBase[] 
            { 
                this.ManualButton, 
                this.NewVersionButton, 
                this.AppVersionButton
            });
        }
    }
}
