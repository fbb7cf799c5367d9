/*
 * Hosts the pen color panel and the background color panel on separate tabs of one control. On
 * each load, it disables the background tab for PowerPoint boards and briefly switches tabs so
 * that the first tab is shown again after loading. The pen panel's height follows the background
 * panel's height. GetMenuButtons returns both panels' buttons, pen first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Menu {
    /// <summary>
    /// ColorSubMenuPanelEx.xaml の相互作用ロジック
    /// </summary>
    internal partial class ColorSubMenuPanelEx : UserControl {

        public ColorSubMenuPanelEx() {
            InitializeComponent();

            //★★★取り急ぎの対応。ペンの太さが消即時に変更されない・・・
            this.Loaded += (sender, e) => {
                // The cast gives null when DataContext is not a MainWindowViewModel, and the next
                // line would then throw.
                MainWindowViewModel vm = this.DataContext as MainWindowViewModel;
                if(vm.CurrentBoardType == DrawingBoardType.PowerPoint) {
                    this.BackgroundTab.IsEnabled = false;
                } else {
                    this.BackgroundTab.IsEnabled = true;
                }

                // Selects the second tab now and queues the switch back to the first tab on the
                // dispatcher, so the first tab is selected again after the current Loaded handling
                // finishes.
                TabCtrl.SelectedIndex = 1;
                this.Dispatcher.BeginInvoke(new Action(() => {
                    TabCtrl.SelectedIndex = 0;
                }));
            };

            this.BgdColorPanel.SizeChanged += (sender, e) => {
                // Keeps both tab pages the same height whichever one is measured.
                this.PenColorPanel.Height = e.NewSize.Height;
            };

        }

        public MenuButtonBase[] GetMenuButtons() {
            List<MenuButtonBase> buttons = new List<MenuButtonBase>();
            buttons.AddRange(this.PenColorPanel.GetMenuButtons());
            buttons.AddRange(this.BgdColorPanel.GetMenuButtons());
            return buttons.ToArray();
        }
    }
}
