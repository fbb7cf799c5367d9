/*
 * Switches the drawing window's main menu layout. Invoke finds the enclosing MainWindow and passes
 * the MainMenuType property to the static ChangeMainMenuType, which can also be called directly.
 * That method updates the view model's menu type, then hides both side menus and their tabs and
 * pumps the dispatcher. With everything hidden it resets menu positions and disables background
 * selection on PowerPoint boards, then restores each element's earlier visibility.
 */
using System.Windows;
using System.Windows.Interactivity;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    internal class MainMenuTypeChangeAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Defaults to DrawingMenuType.None, so a trigger that never sets it passes None through to
        /// the view model.
        /// </summary>
        public static readonly DependencyProperty MainMenuTypeProperty =
            DependencyProperty.Register("MainMenuType", typeof(DrawingMenuType), typeof(MainMenuTypeChangeAction), new UIPropertyMetadata(DrawingMenuType.None));
        #region プロパティ
        public DrawingMenuType MainMenuType
        {
            get { return (DrawingMenuType)GetValue(MainMenuTypeProperty); }
            set { SetValue(MainMenuTypeProperty, value); }
        }
        #endregion

        #region イベント処理
        #region TriggerAction<FrameworkElement>
        protected override void Invoke(object parameter)
        {
            // The action only works inside a MainWindow visual tree; with no such ancestor it does
            // nothing.
            var mainWin = base.AssociatedObject.FindVisualAncestor<MainWindow>();
            if (mainWin == null) return;
            ChangeMainMenuType(mainWin, MainMenuType);
        }
        #endregion
        #endregion

        #region イベント
        public static void ChangeMainMenuType(MainWindow mainWindow, DrawingMenuType menuType)
        {
            var viewModel = mainWindow.DataContext as MainWindowViewModel;
            // Nothing changes unless the window's DataContext is a MainWindowViewModel.
            if (viewModel == null) return;

            //--- メニュー最小化/最大化中断処理
            if (!mainWindow._menuL.AnimateCompleteEvent.WaitOne(0) ||
                !mainWindow._menuR.AnimateCompleteEvent.WaitOne(0))
                return;

            // Simple becomes SimpleS on short primary screens: a height of 800 gives SimpleS,
            // while 1080 keeps Simple.
            if (menuType == DrawingMenuType.Simple)
            {
                var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                if (bounds.Height <= 800)
                {
                    viewModel.MainMenuType = DrawingMenuType.SimpleS;
                }
                else
                {
                    viewModel.MainMenuType = DrawingMenuType.Simple;
                }
            }
            else
            {
                viewModel.MainMenuType = menuType;
            }

            mainWindow.CloseSubMenu();
            mainWindow.ClearMouseOver();
            // The four visibilities are saved before hiding so the exact earlier state, even
            // Collapsed, is put back at the end rather than forced to Visible.
            Visibility menuLVisibility = mainWindow._menuL.Visibility;
            Visibility menuRVisibility = mainWindow._menuR.Visibility;
            Visibility menuTabLVisibility = mainWindow._menuTabL.Visibility;
            Visibility menuTabRVisibility = mainWindow._menuTabR.Visibility;
            mainWindow._menuL.Visibility = Visibility.Hidden;
            mainWindow._menuR.Visibility = Visibility.Hidden;
            mainWindow._menuTabL.SetVisibility(Visibility.Hidden);
            mainWindow._menuTabR.SetVisibility(Visibility.Hidden);

            // Lets the dispatcher run pending work from the menu type change while the menus are
            // hidden, so the rebuild is not drawn on screen.
            WpfApplicationFramework.Helper.DispatcherHelper.DoEvents();

            // Signals both tabs' animation-complete events after the forced hide.
            mainWindow._menuTabL.AnimateCompleteEvent.Set();
            mainWindow._menuTabR.AnimateCompleteEvent.Set();

            MenuVisibleManager.Instance.ResetMenuPosition();

            //--- B5CX-100_PCカラースポットライト機能削除に伴う対応
            if (viewModel.CurrentBoardType == Model.DrawingObject.DrawingBoardType.PowerPoint)
            {
                // Either side menu may lack this button, so each is null-checked separately before
                // being disabled.
                var bgdmBtnL = mainWindow._menuL.BgdSelectButton;
                var bgdmBtnR = mainWindow._menuR.BgdSelectButton;
                if (bgdmBtnL != null)
                {
                    bgdmBtnL.IsEnabled = false;
                }

                if (bgdmBtnR != null)
                {
                    bgdmBtnR.IsEnabled = false;
                }
            }

            // Restores the saved visibilities; the tabs go through SetVisibility, as when they
            // were hidden.
            mainWindow._menuL.Visibility = menuLVisibility;
            mainWindow._menuR.Visibility = menuRVisibility;
            mainWindow._menuTabL.SetVisibility(menuTabLVisibility);
            mainWindow._menuTabR.SetVisibility(menuTabRVisibility);
        }
        #endregion
    }
}
