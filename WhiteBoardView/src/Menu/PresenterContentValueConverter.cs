/*
 * Chooses the inner drawing menu panel to show. It reads the menu type from values[0] and the main
 * DrawingMenuPanel from values[1]. It resets the main panel's buttons, builds a new panel for the
 * type and copies the main panel's menu position to it (except for Legacy). It then registers the
 * new panel's buttons with the main panel and returns the new panel as content. It returns null
 * for an unhandled type or on any exception.
 */
using System;
using System.Windows;
using System.Windows.Data;
using WpfApplicationFramework.View;
using WhiteBoard.View.Menu;
using WhiteBoard.Model.Settings;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// メインパネルから使用するメニューパネルを選びます。
    /// (設定によって変わるメニュー作成)
    /// </summary>
    [ValueConversion( typeof( object ), typeof( DrawingMenuType ) )]
    internal class PresenterContentValueConverter : WpfApplicationFramework.View.MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Both casts throw if the binding gives fewer than two values or values of the
                // wrong types, and the catch then returns null.
                var type = (DrawingMenuType)values[0];
                var vm = (WhiteBoard.View.Menu.DrawingMenuPanel)values[1];
                
                // 詳細メニューパネルによっては、メインメニューのボタンを内蔵するので
                // 先ず、メインメニューから全ボタンを削除する
                vm.ResetMenuButtons();  // メインメニューから
                
                // The reset above runs before this switch, so the main panel ends up with its four
                // fixed buttons plus only the new panel's buttons. For an unhandled type, it keeps
                // only the four fixed buttons.
                switch (type)
                {
                    case DrawingMenuType.Legacy:
                        {
                            // The legacy panel is not given the main panel's MenuPosition, unlike
                            // the other two.
                            var pnl = new LegacyDrawingMenuPanel();
                            vm.AddMenuButtons( pnl.GetMenuButtons() );
                            return pnl;
                        }

                    case DrawingMenuType.Simple:    //シンプルUI
                    case DrawingMenuType.SimpleS:
                        {
                            var pnl = new SimpleDrawingMenuPanel();
                            pnl.MenuPosition = vm.MenuPosition;
                            vm.AddMenuButtons( pnl.GetMenuButtons() );
                            return pnl;
                        }
                                        
                    case DrawingMenuType.Detail:    //詳細設定
                        {
                            var pnl = new DetailDrawingMenuPanel();
                            pnl.MenuPosition = vm.MenuPosition;
                            vm.AddMenuButtons( pnl.GetMenuButtons() );
                            return pnl;
                        }                                        
                }
            }
            catch ( Exception )
            {
                // エラーが出たらnullを返す。
            }
            // This is reached for menu types the switch does not handle and after any caught
            // exception.
            return null;
        }
    }
}
