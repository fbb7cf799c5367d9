/*
 * Keeps the main window's drawing menus placed and shown to match per-board state. It copies each
 * board's menu open flags and positions between the shared user settings and the board view
 * models. It also lays out the left, right, desktop and background menus and their tabs inside the
 * canvas bounds, and opens or closes them with an optional scale animation. SetMainWindow must be
 * called first, since every public method returns false while no window is set and reads the view
 * model from the window's DataContext. Show and hide calls reset each menu's AnimateCompleteEvent,
 * and ChangeBoardType waits on those events before moving menus, so pending animations finish
 * before the board-type layout is applied. Each public method ends by copying the current board's
 * open flags into MainWindowViewModel and closing the sub-menus of menus no longer visible.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.Menu;
using System.Threading;
using WpfApplicationFramework.Helper;
using System.Windows.Media.Animation;
using WpfApplicationFramework.View;
using WpfApplicationFramework.Service.Application;

namespace WhiteBoard.View
{
    /// <summary>
    /// メニューの位置と表示状態を管理するクラスです。
    /// </summary>
    internal class MenuVisibleManager
    {
        /// <summary>
        /// Created once when the type initialises; the private constructor keeps this the only
        /// instance, reached through Instance.
        /// </summary>
        private static readonly MenuVisibleManager _instance = new MenuVisibleManager();

        /// <summary>
        /// メニューの位置を示す列挙型です。
        /// </summary>
        public enum MenuPosition
        {
            Left, // 左メニュー
            Right, // 右メニュー
        }

        /// <summary>
        /// Set by SetMainWindow and read by every method; while it is null each public method
        /// returns false without touching any menu.
        /// </summary>
        private MainWindow _mainWindow = null;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        private MenuVisibleManager()
        { }

        /// <summary>
        /// このクラスのインスタンスを取得します。
        /// </summary>
        public static MenuVisibleManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// メインウィンドウを設定します。
        /// </summary>
        /// <param name="main">メインウィンドウ</param>
        public void SetMainWindow(ViewWindowBase main)
        {
            // The cast throws InvalidCastException for any ViewWindowBase that is not a
            // MainWindow; a null argument is stored as null, which puts the manager back into the
            // state where every public method returns false.
            _mainWindow = (MainWindow)main;
        }

        /// <summary>
        /// メニュー位置と表示状態の設定情報を更新します。
        /// </summary>
        /// <returns>true:正常 false:失敗</returns>
        public bool LoadSettingsPosition()
        {
            // this._mainWindow == null: MainWindow 読込前 1回だけ
            if (_mainWindow == null)
            {
                return false;
            }
            // The boards live on the MainWindowViewModel bound as DataContext; any other
            // DataContext, or none, makes the load report false.
            MainWindowViewModel mwvm = _mainWindow.DataContext as MainWindowViewModel;
            if (mwvm == null)
            {
                return false;
            }

            // キャンバス枚数分ループ
            foreach (DrawingBoardViewModel board in mwvm.Boards)
            {
                // The try sits inside the loop, so a failure on one board returns false at once
                // while boards already processed keep the values just copied.
                try
                {
                    // Only Color and PowerPoint boards are filled; boards of any other type, such
                    // as Desktop, keep their current values. Every board of one type receives the
                    // same values, since the settings hold one record per type.
                    if (board.Type == DrawingBoardType.Color)
                    {
                        // 白画面の場合
                        board.IsLeftMenuOpen = SettingModel.UserProperties.Menu.WhiteBoard.IsLeftMenuOpen;  
                        board.IsRightMenuOpen = SettingModel.UserProperties.Menu.WhiteBoard.IsRightMenuOpen;  
                        board.LeftMenuPosition = SettingModel.UserProperties.Menu.WhiteBoard.LeftMenuPosition;  
                        board.RightMenuPosition = SettingModel.UserProperties.Menu.WhiteBoard.RightMenuPosition;  
                        board.IsLeftMenuTabOpen = SettingModel.UserProperties.Menu.WhiteBoard.IsLeftMenuTabOpen;  
                        board.IsRightMenuTabOpen = SettingModel.UserProperties.Menu.WhiteBoard.IsRightMenuTabOpen;  
                        board.LeftMenuTabPosition = SettingModel.UserProperties.Menu.WhiteBoard.LeftMenuTabPosition;  
                        board.RightMenuTabPosition = SettingModel.UserProperties.Menu.WhiteBoard.RightMenuTabPosition;
                        // The background menu position is copied only for Color boards; the
                        // PowerPoint record is not read for it.
                        board.BackgroundMenuTopPosition = SettingModel.UserProperties.Menu.WhiteBoard.BackgroundMenuTopPosition;
                        board.BackgroundMenuLeftPosition = SettingModel.UserProperties.Menu.WhiteBoard.BackgroundMenuLeftPosition;
                    }
                    else if(board.Type == DrawingBoardType.PowerPoint)
                    {
                        // PowerPointの場合
                        board.IsLeftMenuOpen = SettingModel.UserProperties.Menu.PowerPoint.IsLeftMenuOpen;
                        board.IsRightMenuOpen = SettingModel.UserProperties.Menu.PowerPoint.IsRightMenuOpen;
                        board.LeftMenuPosition = SettingModel.UserProperties.Menu.PowerPoint.LeftMenuPosition;
                        board.RightMenuPosition = SettingModel.UserProperties.Menu.PowerPoint.RightMenuPosition;
                        board.IsLeftMenuTabOpen = SettingModel.UserProperties.Menu.PowerPoint.IsLeftMenuTabOpen;
                        board.IsRightMenuTabOpen = SettingModel.UserProperties.Menu.PowerPoint.IsRightMenuTabOpen;
                        board.LeftMenuTabPosition = SettingModel.UserProperties.Menu.PowerPoint.LeftMenuTabPosition;
                        board.RightMenuTabPosition = SettingModel.UserProperties.Menu.PowerPoint.RightMenuTabPosition;
                    }
                }
                catch (Exception)
                {
                    // 設定情報にアクセスできない場合は、falseを返却して処理終了
                    return false;
                }
            }
            // Also true when Boards is empty, in which case nothing is copied.
            return true;
        }

        /// <summary>
        /// 各キャンバスのメニュー位置と表示状態の設定情報を保存します。
        /// </summary>
        /// <returns>true:正常 false:失敗</returns>
        public bool SaveSettingsPosition()
        {
            if (_mainWindow == null)
            {
                return false;
            }
            MainWindowViewModel mwvm = _mainWindow.DataContext as MainWindowViewModel;
            if (mwvm == null)
            {
                return false;
            }

            // キャンバス枚数分ループ
            try
            {
                // The loop runs inside the same try as the save, so an exception on any board
                // skips the save entirely.
                foreach (DrawingBoardViewModel board in mwvm.Boards)
                {
                    // Because every board of a type writes the same settings record, when several
                    // Color boards exist the last one in Boards decides what is saved.
                    if (board.DrawingBoard.Type == DrawingBoardType.Color)
                    {
                        SettingModel.UserProperties.Menu.WhiteBoard.IsLeftMenuOpen = board.IsLeftMenuOpen;
                        SettingModel.UserProperties.Menu.WhiteBoard.IsRightMenuOpen = board.IsRightMenuOpen;
                        SettingModel.UserProperties.Menu.WhiteBoard.LeftMenuPosition = board.LeftMenuPosition;
                        SettingModel.UserProperties.Menu.WhiteBoard.RightMenuPosition = board.RightMenuPosition;
                        SettingModel.UserProperties.Menu.WhiteBoard.IsLeftMenuTabOpen = board.IsLeftMenuTabOpen;
                        SettingModel.UserProperties.Menu.WhiteBoard.IsRightMenuTabOpen = board.IsRightMenuTabOpen;
                        SettingModel.UserProperties.Menu.WhiteBoard.LeftMenuTabPosition = board.LeftMenuTabPosition;
                        SettingModel.UserProperties.Menu.WhiteBoard.RightMenuTabPosition = board.RightMenuTabPosition;
                        // Only Color boards carry the background menu position into the settings.
                        SettingModel.UserProperties.Menu.WhiteBoard.BackgroundMenuTopPosition = board.BackgroundMenuTopPosition;
                        SettingModel.UserProperties.Menu.WhiteBoard.BackgroundMenuLeftPosition = board.BackgroundMenuLeftPosition;
                    }
                    else if (board.DrawingBoard.Type == DrawingBoardType.PowerPoint)
                    {
                        // PowerPoint boards update their own record; Desktop and other board types
                        // write nothing.
                        SettingModel.UserProperties.Menu.PowerPoint.IsLeftMenuOpen = board.IsLeftMenuOpen;
                        SettingModel.UserProperties.Menu.PowerPoint.IsRightMenuOpen = board.IsRightMenuOpen;
                        SettingModel.UserProperties.Menu.PowerPoint.LeftMenuPosition = board.LeftMenuPosition;
                        SettingModel.UserProperties.Menu.PowerPoint.RightMenuPosition = board.RightMenuPosition;
                        SettingModel.UserProperties.Menu.PowerPoint.IsLeftMenuTabOpen = board.IsLeftMenuTabOpen;
                        SettingModel.UserProperties.Menu.PowerPoint.IsRightMenuTabOpen = board.IsRightMenuTabOpen;
                        SettingModel.UserProperties.Menu.PowerPoint.LeftMenuTabPosition = board.LeftMenuTabPosition;
                        SettingModel.UserProperties.Menu.PowerPoint.RightMenuTabPosition = board.RightMenuTabPosition;
                    }
                }

                //サービスからインスタンスを取得
                var appSrv = WpfApplicationFramework.Service.ServiceProvider.Default.GetService<WpfApplicationFramework.Service.Application.IApplicationService>(typeof(WpfApplicationFramework.Service.Application.IApplicationService));
                // The shared UserProperties were already changed above, so returning false here
                // leaves the new values in memory without saving them.
                if (appSrv == null)
                {
                    return false;
                }
                //設定情報を取得
                var setting = appSrv.GetModel<SettingModel>("WhiteBoard.Model.Settings.SettingModel");
                // The model is looked up by its full type name string; a null result also returns
                // false without saving.
                if (setting == null)
                {
                    return false;
                }
                //保存
                setting.Save();
            }
            catch (Exception)
            {
                // 設定情報にアクセスできない場合は、falseを返却して処理終了
                return false;
            }

            // Reached only after Save has returned without throwing.
            return true;
        }

        /// <summary>
        /// メニュー位置を強制的にデフォルト値に再設定します。
        /// </summary>
        /// <returns>true:正常 false:失敗</returns>
        public bool ResetMenuPosition()
        {
            // 再設定
            if (_mainWindow == null)
            {
                return false;
            }

            MainWindowViewModel mwvm = _mainWindow.DataContext as MainWindowViewModel;
            if (mwvm == null)
            {
                return false;
            }

            // 戻り値
            bool ret = true;

            // メニュー位置
            int leftMenuPosition = -1;
            // These locals start at -1, meaning no stored position, and are replaced from
            // CurrentBoard at the start of the try.
            int rightMenuPosition = -1;
            int leftMenuTabPosition = -1;
            int rightMenuTabPosition = -1;

            // メニュー左右開閉状態
            bool isLeft = true;
            // The initial left-open, right-closed values are overwritten from the current board
            // before any use.
            bool isRight = false;

            // Everything inside this try is layout; any exception sets ret to false, and the
            // view-model sync and sub-menu closing after the catch still run.
            try
            {
                isLeft = mwvm.CurrentBoard.IsLeftMenuOpen;
                isRight = mwvm.CurrentBoard.IsRightMenuOpen;

                // The four positions are Canvas.Top values saved on the board; a negative value
                // selects the centred default below.
                leftMenuPosition = mwvm.CurrentBoard.LeftMenuPosition;
                rightMenuPosition = mwvm.CurrentBoard.RightMenuPosition;
                leftMenuTabPosition = mwvm.CurrentBoard.LeftMenuTabPosition;
                rightMenuTabPosition = mwvm.CurrentBoard.RightMenuTabPosition;

                // 左メニュー
                DrawingMenuPanel dmL = _mainWindow._menuL;
                double left = mwvm.CanvasBounds.Left;
                // The left menu sits at the canvas left edge. Its default top centres it in the
                // canvas height: Height 800 and menu ActualHeight 300 give (800 - 300) / 2 = 250.
                // The centring uses Height alone and does not add CanvasBounds.Top.
                double top = (mwvm.CanvasBounds.Height - dmL.ActualHeight) / 2;
                // A stored position is used as is unless the menu would run past the bottom, in
                // which case it is pulled up to end at the bottom edge. The result is then raised
                // to at least CanvasBounds.Top.
                if (leftMenuPosition >= 0)
                {
                    if (mwvm.CurrentBoardType != DrawingBoardType.Color)
                    {
                        // 白画面以外では画面下部に余白を開ける必要ない
                        if (leftMenuPosition + dmL.ActualHeight <= mwvm.CanvasBounds.Bottom)
                        {
                            // 下からはみ出さない場合
                            top = leftMenuPosition;
                        }
                        else
                        {
                            // 下からはみ出す場合
                            top = mwvm.CanvasBounds.Bottom - dmL.ActualHeight;
                        }
                    }
                    else
                    {
                        // 白画面の場合は下の部分に幅広な余白を開ける
                        double barHeight = _mainWindow.PageThumbPanel.Header.ActualHeight;
                        // On a Color board the page thumbnail header height is also kept free.
                        // With Bottom 800, menu height 300, header 40 and a stored 600, 600 + 300
                        // > 760, so top becomes 800 - 300 - 40 = 460.
                        if (leftMenuPosition + dmL.ActualHeight <= mwvm.CanvasBounds.Bottom - barHeight)
                        {
                            // 下からはみ出さない場合
                            top = leftMenuPosition;
                        }
                        else
                        {
                            // 下からはみ出す場合
                            top = mwvm.CanvasBounds.Bottom - dmL.ActualHeight - barHeight;
                        }
                    }

                    if (top < mwvm.CanvasBounds.Top)
                    {
                        top = mwvm.CanvasBounds.Top;
                    }
                }
                // The clamped top replaces the stored value in the local, so the left tab default
                // below centres the tab on where the menu actually lands.
                leftMenuPosition = (int)top;

                Canvas.SetLeft(dmL, left);
                Canvas.SetTop(dmL, top);

                // On a Desktop board the drawing menus are closed and hidden; otherwise the left
                // menu's IsOpen and Visibility follow the board's left open flag.
                if (mwvm.CurrentBoardType == DrawingBoardType.Desktop)
                {
                    dmL.IsOpen = false;
                    dmL.Visibility = Visibility.Hidden;
                }
                else
                {
                    dmL.IsOpen = isLeft;
                    if (dmL.IsOpen)
                    {
                        dmL.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        dmL.Visibility = Visibility.Hidden;
                    }
                }

                // 右メニュー
                DrawingMenuPanel dmR = _mainWindow._menuR;

                // 左右対象位置になるようにする
                left = mwvm.CanvasBounds.Right - dmR.ActualWidth;

                // With left set so the menu's right edge meets CanvasBounds.Right, the default top
                // centres the right menu vertically as for the left one.
                top = (mwvm.CanvasBounds.Height - dmR.ActualHeight) / 2;
                if (rightMenuPosition >= 0)
                {
                    // Strict comparison: when the menu would end exactly at Bottom, the else
                    // branch runs, which yields the same top. Unlike the left menu, no thumbnail
                    // header space is reserved on Color boards.
                    if (mwvm.CanvasBounds.Bottom > dmR.ActualHeight + rightMenuPosition)
                    {
                        // 下からはみ出さない場合
                        top = rightMenuPosition;
                    }
                    else
                    {
                        // 下からはみ出す場合
                        top = mwvm.CanvasBounds.Bottom - dmR.ActualHeight;
                    }

                    if (top < mwvm.CanvasBounds.Top)
                    {
                        top = mwvm.CanvasBounds.Top;
                    }
                }
                // As on the left, the clamped top becomes rightMenuPosition and is used below to
                // centre the right tab.
                rightMenuPosition = (int)top;

                // With the one-side-only setting and both sides flagged open, the left menu keeps
                // priority. The right menu is placed at CanvasBounds.Right, just past the canvas's
                // right edge, and treated as closed; only the local flag is cleared, and the
                // board's IsRightMenuOpen keeps its value.
                if (SettingModel.UserProperties.General.IsMenuDisplayOneSideOnly)
                {
                    if (isLeft)
                    {
                        if (isRight)
                        {
                            left = mwvm.CanvasBounds.Right;
                            isRight = false;
                        }
                    }
                }

                Canvas.SetLeft(dmR, left);
                Canvas.SetTop(dmR, top);

                // Same rule as for the left menu, using isRight after the one-side-only rule
                // above.
                if (mwvm.CurrentBoardType == DrawingBoardType.Desktop)
                {
                    dmR.IsOpen = false;
                    dmR.Visibility = Visibility.Hidden;
                }
                else
                {
                    dmR.IsOpen = isRight;
                    if (dmR.IsOpen)
                    {
                        dmR.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        dmR.Visibility = Visibility.Hidden;
                    }
                }

                // 左タブ
                DrawingMenuPanel dmL2 = _mainWindow._menuL;
                // dmL2 is the same left panel as dmL; dmL1 is the left tab.
                DrawingMenuTab dmL1 = _mainWindow._menuTabL;

                left = mwvm.CanvasBounds.Left;

                double y1 = dmL1.ActualHeight;
                double y2 = dmL2.ActualHeight;

                // The default tab top centres the tab on the placed menu: menu top 250, menu
                // height 300 and tab height 60 give 250 + (300 - 60) / 2 = 370.
                top = leftMenuPosition + (y2 - y1) / 2;
                // A stored tab position is clamped between CanvasBounds.Top and Bottom minus the
                // tab height and the thumbnail header height, on every board type. For example,
                // Top 0, Bottom 800, tab 60 and header 40 turn a stored 900 into 700.
                if (leftMenuTabPosition >= 0)
                {
                    top = Math.Min(Math.Max(leftMenuTabPosition, mwvm.CanvasBounds.Top),
                                    mwvm.CanvasBounds.Bottom - dmL1.ActualHeight - _mainWindow.PageThumbPanel.Header.ActualHeight);
                }

                Canvas.SetLeft(dmL1, left);
                Canvas.SetTop(dmL1, top);

                // The tab is the opposite of the panel: hidden while the left menu is open, shown
                // while it is closed, and always hidden on Desktop boards.
                if (mwvm.CurrentBoardType == DrawingBoardType.Desktop)
                {
                    dmL1.SetVisibility(Visibility.Hidden);
                }
                else if (isLeft)
                {
                    dmL1.SetVisibility(Visibility.Hidden);
                }
                else
                {
                    dmL1.SetVisibility(Visibility.Visible);
                }

                // 右タブ
                DrawingMenuPanel dmR2 = _mainWindow._menuR;
                DrawingMenuTab dmR1 = _mainWindow._menuTabR;

                // The right tab is right-aligned to the canvas by its own width and centred on the
                // right menu's clamped top; a stored tab position is clamped as for the left tab.
                left = mwvm.CanvasBounds.Right - dmR1.ActualWidth;
                double y = rightMenuPosition + (dmR2.ActualHeight - dmR1.ActualHeight) / 2;
                if (rightMenuTabPosition >= 0)
                {
                    y = Math.Min(Math.Max(rightMenuTabPosition, mwvm.CanvasBounds.Top),
                                    mwvm.CanvasBounds.Bottom - dmR1.ActualHeight - _mainWindow.PageThumbPanel.Header.ActualHeight);
                }

                Canvas.SetLeft(dmR1, left);
                Canvas.SetTop(dmR1, y);

                // Uses isRight after the one-side-only rule, so a right menu pushed closed there
                // gets its tab shown.
                if (mwvm.CurrentBoardType == DrawingBoardType.Desktop)
                {
                    dmR1.SetVisibility(Visibility.Hidden);
                }
                else if (isRight)
                {
                    dmR1.SetVisibility(Visibility.Hidden);
                }
                else
                {
                    dmR1.SetVisibility(Visibility.Visible);
                }

                // デスクトップメニュー用にボード上のメニュー位置を取得し直す
                leftMenuPosition = mwvm.CurrentBoard.LeftMenuPosition;
                rightMenuPosition = mwvm.CurrentBoard.RightMenuPosition;

                // デスクトップメニュー
                {
                    // デスクトップメニューはメニュー両端
                    DesktopMenuPanel dm2 = _mainWindow._menuDesktop;
                    // dm2 is the desktop menu panel and dm1 its tab; both end up at the same x.
                    DesktopMenuTab dm1 = _mainWindow._menuTabDesktop;

                    // x is replaced in both branches below, while o stays centred in the canvas
                    // height when the relevant stored position is negative.
                    double x = mwvm.CanvasBounds.Right - dm2.ActualWidth;
                    double o = (mwvm.CanvasBounds.Height - dm2.ActualHeight) / 2;

                    // A menu with no side yet takes the side from the desktop settings and is
                    // marked open, so this layout shows it.
                    if (dm2.MenuPosition == DrawingMenuPosition.None)
                    {
                        dm2.MenuPosition = SettingModel.UserProperties.Menu.Desktop.MenuPosition;
                        dm2.IsOpen = true;
                    }

                    // The horizontal position comes from the primary monitor's work area rather
                    // than the canvas, while the vertical clamp still uses CanvasBounds. The left
                    // side reuses the left drawing-menu position, and the right side the right
                    // one.
                    if (dm2.MenuPosition == DrawingMenuPosition.Left)
                    {
                        Rectangle rect = PInvokeUtil.GetPrimaryMonitorWorkArea();
                        x = rect.Left;
                        if (leftMenuPosition >= 0)
                        {
                            if (mwvm.CanvasBounds.Bottom > dm2.ActualHeight + leftMenuPosition)
                            {
                                // 下からはみ出さない場合
                                o = leftMenuPosition;
                            }
                            else
                            {
                                // 下からはみ出す場合
                                o = mwvm.CanvasBounds.Bottom - dm2.ActualHeight;
                            }
                            if (o < mwvm.CanvasBounds.Top)
                            {
                                o = mwvm.CanvasBounds.Top;
                            }
                        }
                    }
                    else
                    {
                        Rectangle rect = PInvokeUtil.GetPrimaryMonitorWorkArea();
                        x = rect.Right - dm2.ActualWidth;
                        if (rightMenuPosition >= 0)
                        {
                            if (mwvm.CanvasBounds.Bottom > dm2.ActualHeight + rightMenuPosition)
                            {
                                // 下からはみ出さない場合
                                o = rightMenuPosition;
                            }
                            else
                            {
                                // 下からはみ出す場合
                                o = mwvm.CanvasBounds.Bottom - dm2.ActualHeight;
                            }
                            if (o < mwvm.CanvasBounds.Top)
                            {
                                o = mwvm.CanvasBounds.Top;
                            }
                        }
                    }

                    Canvas.SetLeft(dm2, x);
                    Canvas.SetTop(dm2, o);

                    // Visibility is only raised here. On a Desktop board an open desktop menu is
                    // shown and a closed one keeps its current Visibility; on any other board it
                    // is hidden.
                    if (mwvm.CurrentBoardType == DrawingBoardType.Desktop)
                    {
                        if (dm2.IsOpen)
                        {
                            dm2.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        dm2.Visibility = Visibility.Hidden;
                    }

                    // The tab shares the menu's x and is centred on it vertically. It is hidden
                    // while the menu is open; otherwise its visibility is left as it was.
                    Canvas.SetLeft(dm1, x);
                    Canvas.SetTop(dm1, o + (dm2.ActualHeight - dm1.ActualHeight) / 2);
                    if (dm2.IsOpen)
                    {
                        dm1.SetVisibility(Visibility.Hidden);
                    }
                }

                // 背景切り替えメニュー
                if (mwvm.CanvasBounds.Height > 0 && mwvm.CanvasBounds.Width > 0)
                {
                    // Skipped while the canvas has no width or height, leaving the background menu
                    // where it is.
                    BackgroundMenuPanel m = _mainWindow.BackgroundSwitcherPanel;

                    // 設定ファイルからの読み込み値に改める
                    int backTop = mwvm.CurrentBoard.BackgroundMenuTopPosition;
                    // Positions come from the current board, which LoadSettingsPosition fills from
                    // the settings for Color boards.
                    int x = mwvm.CurrentBoard.BackgroundMenuLeftPosition;

                    // Top
                    if (backTop >= 0)
                    {
                        // A negative stored top becomes 0; otherwise the menu is pulled up so its
                        // bottom does not pass CanvasBounds.Bottom. With Bottom 800, height 120
                        // and a stored 750, backTop becomes 680.
                        if (backTop + m.ActualHeight > mwvm.CanvasBounds.Bottom)
                        {
                            backTop = (int)(mwvm.CanvasBounds.Bottom - m.ActualHeight);
                        }
                    }
                    else
                    {
                        backTop = 0;
                    }

                    // Left
                    if (x >= 0)
                    {
                        // The horizontal rule matches the vertical one: a negative value becomes
                        // 0, and a menu extending past CanvasBounds.Right is moved left to end
                        // there.
                        if (x + m.ActualWidth > mwvm.CanvasBounds.Right)
                        {
                            x = (int)(mwvm.CanvasBounds.Right - m.ActualWidth);
                        }
                    }
                    else
                    {
                        x = 0;
                    }
                    Canvas.SetTop(m, backTop);
                    Canvas.SetLeft(m, x);
                }
            }
            catch (Exception)
            {
                // 値の読み込みに失敗した場合はfalseを返却
                ret = false;
            }

            // Runs after the catch, so MainWindowViewModel's open flags mirror the current board's
            // flags even when layout failed.
            mwvm.IsLeftMenuOpen = mwvm.CurrentBoard.IsLeftMenuOpen;  // 左メニュー開閉時は左メニューの開閉状態のみ変更
            mwvm.IsRightMenuOpen = mwvm.CurrentBoard.IsRightMenuOpen; // 右メニュー開閉時は右メニューの開閉状態のみ変更
            mwvm.IsDesktopMenuOpen = mwvm.CurrentBoard.IsDesktopMenuOpen;  // デスクトップメニュー開閉時はデスクトップメニューの開閉状態のみ変更

            // Any of the three menus left not visible gets its sub-menu closed, so a sub-menu does
            // not remain open under a hidden parent.
            if(_mainWindow._menuL.Visibility != Visibility.Visible)
            {
                _mainWindow._menuL.CloseSubMenu();
            }
            if (_mainWindow._menuR.Visibility != Visibility.Visible)
            {
                _mainWindow._menuR.CloseSubMenu();
            }
            if (_mainWindow._menuDesktop.Visibility != Visibility.Visible)
            {
                _mainWindow._menuDesktop.CloseSubMenu();
            }

            return ret;
        }

        /// <summary>
        /// メニューの表示状態を変更します。
        /// </summary>
        /// <param name="visible">Visible:表示する Hidden:表示しない</param>
        /// <param name="menuPos">メニュー位置</param>
        /// <returns>true:正常 false:失敗</returns>
        public bool ChangeMenuVisible(Visibility visible, MenuPosition menuPos)
        {
            bool ret = true;

            if (_mainWindow == null)
            {
                return false;
            }

            MainWindowViewModel mwvm = _mainWindow.DataContext as MainWindowViewModel;
            if (mwvm == null)
            {
                return false;
            }

            try
            {
                // The animation setting is read once and passed to each show or hide call below.
                bool anime = SettingModel.UserProperties.General.IsUIAnimationEnabled;

                // On a Desktop board menuPos is ignored and only the desktop menu and its tab
                // change; the tab is shown exactly when the menu is asked to hide.
                if (mwvm.CurrentBoardType == DrawingBoardType.Desktop)
                {
                    if (visible == Visibility.Visible)
                    {
                        // デスクトップメニュー
                        ChangeDesktopMenuVisible(Visibility.Visible, anime, _mainWindow._menuDesktop, _mainWindow._menuTabDesktop);
                        // The tab's visibility is set right away, while the menu itself may still
                        // be animating.
                        _mainWindow._menuTabDesktop.SetVisibility(Visibility.Hidden);

                        mwvm.CurrentBoard.IsDesktopMenuOpen = true;
                        mwvm.IsDesktopMenuOpen = true;
                    }
                    else
                    {
                        // デスクトップメニュー
                        ChangeDesktopMenuVisible(Visibility.Hidden, anime, _mainWindow._menuDesktop, _mainWindow._menuTabDesktop);
                        _mainWindow._menuTabDesktop.SetVisibility(Visibility.Visible);

                        mwvm.CurrentBoard.IsDesktopMenuOpen = false;
                        mwvm.IsDesktopMenuOpen = false;
                    }
                }
                else
                {
                    // When exclude is set, an open request leaves at most one side open.
                    // PowerPoint boards force it regardless of the setting.
                    bool exclude = SettingModel.UserProperties.General.IsMenuDisplayOneSideOnly;

                    // PowerPointの場合は常に片側のメニューのみ表示する
                    if (mwvm.CurrentBoardType == DrawingBoardType.PowerPoint)
                    {
                        exclude = true;
                    }

                    if (exclude)
                    {
                        if (menuPos == MenuPosition.Left)
                        {
                            // 左メニュー
                            if (visible == Visibility.Visible)
                            {
                                // 左を開ける
                                ChangeMenuVisible(Visibility.Visible, menuPos, anime, _mainWindow._menuL, _mainWindow._menuTabL);
                                _mainWindow._menuTabL.SetVisibility(Visibility.Hidden);

                                // 右が開いていたら閉じる
                                if (_mainWindow._menuR.IsVisible)
                                {
                                    // The right menu is animated closed only when it is currently
                                    // rendered (IsVisible); the board's right flag is set false
                                    // below either way.
                                    ChangeMenuVisible(Visibility.Hidden, MenuPosition.Right, anime, _mainWindow._menuR, _mainWindow._menuTabR);
                                    _mainWindow._menuTabR.SetVisibility(Visibility.Visible);
                                }

                                mwvm.CurrentBoard.IsLeftMenuOpen = true;  // DrawingBoardViewModelのIsLeftMenuOpenを更新
                                mwvm.CurrentBoard.IsRightMenuOpen = false; // DrawingBoardViewModelのIsRightMenuOpenを更新
                                mwvm.IsLeftMenuOpen = true;                // MainWindowViewModelのIsLeftMenuOpenを更新
                                mwvm.IsRightMenuOpen = false;              // MainWindowViewModelのIsRightMenuOpenを更新
                            }
                            else
                            {
                                // 左を閉じる
                                ChangeMenuVisible(Visibility.Hidden, menuPos, anime, _mainWindow._menuL, _mainWindow._menuTabL);
                                // Closing a side in exclusive mode does not touch the other side.
                                _mainWindow._menuTabL.SetVisibility(Visibility.Visible);

                                mwvm.CurrentBoard.IsLeftMenuOpen = false;  // DrawingBoardViewModelのIsLeftMenuOpenを更新
                                mwvm.IsLeftMenuOpen = false;               // MainWindowViewModelのIsLeftMenuOpenを更新
                            }
                        }
                        else if (menuPos == MenuPosition.Right)
                        {
                            // 右メニュー
                            if (visible == Visibility.Visible)
                            {
                                // 右を開ける
                                ChangeMenuVisible(Visibility.Visible, menuPos, anime, _mainWindow._menuR, _mainWindow._menuTabR);
                                _mainWindow._menuTabR.SetVisibility(Visibility.Hidden);

                                // 左が開いていたら閉じる
                                if (_mainWindow._menuL.IsVisible)
                                {
                                    ChangeMenuVisible(Visibility.Hidden, MenuPosition.Left, anime, _mainWindow._menuL, _mainWindow._menuTabL);
                                    _mainWindow._menuTabL.SetVisibility(Visibility.Visible);
                                }

                                mwvm.CurrentBoard.IsLeftMenuOpen = false;  // DrawingBoardViewModelのIsLeftMenuOpenを更新
                                mwvm.CurrentBoard.IsRightMenuOpen = true; // DrawingBoardViewModelのIsRightMenuOpenを更新
                                mwvm.IsLeftMenuOpen = false;               // MainWindowViewModelのIsLeftMenuOpenを更新
                                mwvm.IsRightMenuOpen = true;              // MainWindowViewModelのIsRightMenuOpenを更新
                            }
                            else
                            {
                                // 右を閉じる
                                ChangeMenuVisible(Visibility.Hidden, menuPos, anime, _mainWindow._menuR, _mainWindow._menuTabR);
                                _mainWindow._menuTabR.SetVisibility(Visibility.Visible);

                                mwvm.CurrentBoard.IsRightMenuOpen = false; // DrawingBoardViewModelのIsRightMenuOpenを更新
                                mwvm.IsRightMenuOpen = false;              // MainWindowViewModelのIsRightMenuOpenを更新
                            }
                        }
                    }
                    else
                    {
                        // Without exclusion, each side opens and closes independently and only its
                        // own flags change.
                        if (menuPos == MenuPosition.Left)
                        {
                            if (visible == Visibility.Visible)
                            {
                                // 左を開ける
                                ChangeMenuVisible(Visibility.Visible, menuPos, anime, _mainWindow._menuL, _mainWindow._menuTabL);
                                _mainWindow._menuTabL.SetVisibility(Visibility.Hidden);

                                mwvm.CurrentBoard.IsLeftMenuOpen = true;  // DrawingBoardViewModelのIsLeftMenuOpenを更新
                                mwvm.IsLeftMenuOpen = true;               // MainWindowViewModelのIsLeftMenuOpenを更新
                            }
                            else
                            {
                                // 左を閉じる
                                ChangeMenuVisible(Visibility.Hidden, menuPos, anime, _mainWindow._menuL, _mainWindow._menuTabL);
                                _mainWindow._menuTabL.SetVisibility(Visibility.Visible);

                                mwvm.CurrentBoard.IsLeftMenuOpen = false;  // DrawingBoardViewModelのIsLeftMenuOpenを更新
                                mwvm.IsLeftMenuOpen = false;               // MainWindowViewModelのIsLeftMenuOpenを更新

                            }
                        }
                        else if (menuPos == MenuPosition.Right)
                        {
                            if (visible == Visibility.Visible)
                            {
                                // 右を開ける
                                ChangeMenuVisible(Visibility.Visible, menuPos, anime, _mainWindow._menuR, _mainWindow._menuTabR);
                                _mainWindow._menuTabR.SetVisibility(Visibility.Hidden);

                                mwvm.CurrentBoard.IsRightMenuOpen = true;  // DrawingBoardViewModelのIsRightMenuOpenを更新
                                mwvm.IsRightMenuOpen = true;               // MainWindowViewModelのIsRightMenuOpenを更新
                            }
                            else
                            {
                                // 右を閉じる
                                ChangeMenuVisible(Visibility.Hidden, menuPos, anime, _mainWindow._menuR, _mainWindow._menuTabR);
                                _mainWindow._menuTabR.SetVisibility(Visibility.Visible);

                                mwvm.CurrentBoard.IsRightMenuOpen = false;  // DrawingBoardViewModelのIsRightMenuOpenを更新
                                mwvm.IsRightMenuOpen = false;               // MainWindowViewModelのIsRightMenuOpenを更新
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure anywhere above only sets the result; the flag sync and sub-menu
                // closing below still run.
                ret = false;
            }

            mwvm.IsLeftMenuOpen = mwvm.CurrentBoard.IsLeftMenuOpen;  // 左メニュー開閉時は左メニューの開閉状態のみ変更
            mwvm.IsRightMenuOpen = mwvm.CurrentBoard.IsRightMenuOpen; // 右メニュー開閉時は右メニューの開閉状態のみ変更
            mwvm.IsDesktopMenuOpen = mwvm.CurrentBoard.IsDesktopMenuOpen;  // デスクトップメニュー開閉時はデスクトップメニューの開閉状態のみ変更

            // With animation on, a menu being hidden keeps Visibility.Visible until its animation
            // completes, so this check only sees menus that are already hidden.
            if (_mainWindow._menuL.Visibility != Visibility.Visible)
            {
                _mainWindow._menuL.CloseSubMenu();
            }
            if (_mainWindow._menuR.Visibility != Visibility.Visible)
            {
                _mainWindow._menuR.CloseSubMenu();
            }
            if (_mainWindow._menuDesktop.Visibility != Visibility.Visible)
            {
                _mainWindow._menuDesktop.CloseSubMenu();
            }

            return ret;
        }

        /// <summary>
        /// メニューの表示状態を変更します。（左上、右上）
        /// </summary>
        /// <param name="visible">Visible:表示する Hidden:表示しない</param>
        /// <param name="menuPos">メニュー位置</param>
        /// <param name="isAnimation">true:アニメーションあり false:アニメーションなし</param>
        /// <param name="menu">メニューオブジェクト</param>
        /// <param name="menuTab">メニュータブオブジェクト</param>
        /// <returns>true:正常 false:失敗</returns>
        private bool ChangeMenuVisible(Visibility visible,
                                       MenuPosition menuPos,
                                       bool isAnimation,
                                       DrawingMenuPanel menu,
                                       DrawingMenuTab menuTab)
        {
            bool ret = true;

            if (_mainWindow == null)
            {
                return false;
            }

            MainWindowViewModel mwvm = _mainWindow.DataContext as MainWindowViewModel;
            if (mwvm == null)
            {
                return false;
            }

            try
            {
                // Already in the requested state: returns true without moving the menu, animating
                // or changing the z-order. A menu being hidden with animation still reads Visible
                // until the animation completes, so a hide request in that window runs the hide
                // again.
                if (menu.Visibility == visible)
                {
                    return true;
                }

                var board = mwvm.CurrentBoard;

                // Opening centres the menu on its tab. The tab top comes from the board, or from a
                // canvas-centred tab when the stored value is negative.
                if (visible == Visibility.Visible)
                {
                    // 左メニュー
                    int leftDefault = -1;

                    if (menuPos == MenuPosition.Left)
                    {
                        leftDefault = board.LeftMenuTabPosition;
                    }
                    else
                    {
                        leftDefault = board.RightMenuTabPosition;
                    }

                    if (leftDefault < 0)
                    {
                        leftDefault = (int)(mwvm.CanvasBounds.Top + (mwvm.CanvasBounds.Height / 2 - menuTab.ActualHeight / 2));
                    }

                    // Example: tab top 500, tab height 60 and menu height 300 give 500 + 30 - 150
                    // = 380. The value is then clamped between CanvasBounds.Top and Bottom minus
                    // the menu height and its MoveBottomMargin; with Bottom 800 and margin 40 the
                    // upper limit is 460, so 380 stands.
                    double y = leftDefault + menuTab.ActualHeight / 2 - menu.ActualHeight / 2;
                    y = Math.Min(Math.Max(y, mwvm.CanvasBounds.Top),
                                 mwvm.CanvasBounds.Bottom - menu.ActualHeight - menu.MoveBottomMargin);
                    // Final floor at 0 for when the clamp's upper limit is negative, as with a
                    // canvas shorter than the menu plus its margin.
                    if (y < 0)
                    {
                        y = 0;
                    }

                    Canvas.SetTop(menu, y);
                    // The chosen menu top is written back to the board, so later layout and
                    // SaveSettingsPosition use it.
                    if (menuPos == MenuPosition.Left)
                    {
                        board.LeftMenuPosition = (int)y;
                    }
                    else
                    {
                        board.RightMenuPosition = (int)y;
                    }
                }
                else
                {
                    // 左メニュー
                    double leftMobileMenuTabMin = menu.ActualHeight / 2 - menuTab.ActualHeight / 2 + mwvm.CanvasBounds.Top;
                    // Closing computes the range of tab tops a tab centred on the menu can take
                    // while the menu lies within the canvas. With menu 300, tab 60, Top 0 and
                    // Bottom 800 it is 120 to 620; the same range is used for the right side.
                    double leftMobileMenuTabMax = menu.ActualHeight / 2 - menuTab.ActualHeight / 2 + (mwvm.CanvasBounds.Bottom - menu.ActualHeight);

                    int leftDefault = -1;

                    if (menuPos == MenuPosition.Left)
                    {
                        leftDefault = board.LeftMenuPosition;
                    }
                    else
                    {
                        leftDefault = board.RightMenuPosition;
                    }

                    if (leftDefault < 0)
                    {
                        leftDefault = (int)(mwvm.CanvasBounds.Top + (mwvm.CanvasBounds.Height / 2 - menu.ActualHeight / 2));
                    }

                    // The tab is centred on the menu's stored top, or on the canvas-centred
                    // default, and clamped to the canvas: a menu top of 380 gives 380 + 150 - 30 =
                    // 500.
                    double y = leftDefault + menu.ActualHeight / 2 - menuTab.ActualHeight / 2;
                    y = Math.Min(Math.Max(y, mwvm.CanvasBounds.Top), mwvm.CanvasBounds.Bottom - menuTab.ActualHeight);
                    // The tab moves only if it has no stored position or its stored position lies
                    // in that range. A tab parked outside it stays where it was, and its stored
                    // value is kept.
                    if (menuPos == MenuPosition.Left)
                    {
                        if ((board.LeftMenuTabPosition < 0) ||
                            ((leftMobileMenuTabMin <= board.LeftMenuTabPosition) && (board.LeftMenuTabPosition <= leftMobileMenuTabMax)))
                        {
                            Canvas.SetTop(menuTab, y);
                            board.LeftMenuTabPosition = (int)y;
                        }
                    }
                    else
                    {
                        if ((board.RightMenuTabPosition < 0) ||
                            ((leftMobileMenuTabMin <= board.RightMenuTabPosition) && (board.RightMenuTabPosition <= leftMobileMenuTabMax)))
                        {
                            Canvas.SetTop(menuTab, y);
                            board.RightMenuTabPosition = (int)y;
                        }
                    }
                }

                // メニューの出現を拡大、消滅を縮小で表現する
                // 両メニューの中心位置をアニメーション中心とする
                double from = 0;
                double to = 0;

                // RenderTransform must be a ScaleTransform; otherwise the cast throws and the
                // method returns false, with the vertical positions above already applied.
                ScaleTransform xform = (ScaleTransform)menu.RenderTransform;
                // The scale centre is placed on the tab: half the tab width in from the menu's
                // left edge for the left menu, or in from its right edge for the right menu.
                if (menuPos == MenuPosition.Left)
                {
                    xform.CenterX = menuTab.ActualWidth / 2;
                }
                else
                {
                    xform.CenterX = menu.ActualWidth - (menuTab.ActualWidth / 2);
                }
                // CenterY is relative to the menu's top, so the menu's top is subtracted from the
                // tab centre: tab top 500, height 60 and menu top 380 give 150.
                xform.CenterY = Canvas.GetTop(menuTab) + menuTab.ActualHeight / 2 - Canvas.GetTop(menu);

                // Color boards with a Simple or SimpleS main menu use a point five-sixths of the
                // way down the tab instead of its middle; PowerPoint boards use five-sevenths.
                if (mwvm.CurrentBoardType == DrawingBoardType.Color)
                {
                    // 白板でシンプルメニューの場合はさらに下げる
                    if ((mwvm.MainMenuType == DrawingMenuType.Simple) ||
                        (mwvm.MainMenuType == DrawingMenuType.SimpleS))
                    {
                        xform.CenterY = Canvas.GetTop(menuTab) + (menuTab.ActualHeight / 6 * 5) - Canvas.GetTop(menu);
                    }
                }
                else if (mwvm.CurrentBoardType == DrawingBoardType.PowerPoint)
                {
                    xform.CenterY = Canvas.GetTop(menuTab) + (menuTab.ActualHeight / 7 * 5) - Canvas.GetTop(menu);
                }

                // Scale runs between 0.1 and 1, so a closing menu shrinks toward the tab and an
                // opening one grows from it.
                if (visible == Visibility.Visible)
                {
                    // 表示へ
                    to = 1;
                    from = 0.1;
                }
                else
                {
                    // 非表示へ
                    from = 1;
                    to = 0.1;
                }

                // Both axes animate over 200 ms; only the Y animation's Completed handler finishes
                // the state change.
                if (isAnimation)
                {
                    // アニメーションあり
                    DoubleAnimation animeX = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(200)));
                    DoubleAnimation animeY = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(200)));
                    // When opening, the menu is made Visible before it scales up so the growth is
                    // seen; when closing, it stays Visible until the animation ends.
                    if (visible == Visibility.Visible)
                    {
                        menu.Visibility = Visibility.Visible;
                    }

                    // The handler captures visible and menu. It sets IsOpen and, for a close,
                    // Visibility Hidden, then signals AnimateCompleteEvent, which ChangeBoardType
                    // waits on.
                    animeY.Completed += (sender, e) =>
                    {
                        if (visible != Visibility.Visible)
                        {
                            menu.IsOpen = false;
                            menu.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            menu.IsOpen = true;
                        }
                        menu.AnimateCompleteEvent.Set();
                    };

                    // Reset before the animations start, so a waiter blocks until this animation's
                    // Completed handler runs.
                    menu.AnimateCompleteEvent.Reset();

                    menu.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animeX);
                    menu.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animeY);
                }
                else
                {
                    // アニメーションなし
                    menu.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                    // Passing null removes any running scale animation, whose value would
                    // otherwise override the local ScaleX and ScaleY set next.
                    // AnimateCompleteEvent is not touched on this path.
                    menu.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);

                    xform.ScaleX = 1;
                    xform.ScaleY = 1;

                    if (visible == Visibility.Visible)
                    {
                        menu.IsOpen = true;
                        menu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        menu.IsOpen = false;
                        menu.Visibility = Visibility.Hidden;
                    }
                }

                // After opening, the menus are brought forward through SetMenuZOrder; after
                // closing, the page thumbnail panel is brought forward through
                // SetPageThumbnailPanelZOrder.
                if (visible == Visibility.Visible)
                {
                    // メニューをすべて表示しているときはPageThumbnailPanelを最前列にしない
                    _mainWindow.SetMenuZOrder();
                }
                else
                {
                    _mainWindow.SetPageThumbnailPanelZOrder();
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// メニューの表示状態を変更します。（デスクトップ）
        /// </summary>
        /// <param name="visible">Visible:表示する Hidden:表示しない</param>
        /// <param name="isAnimation">true:アニメーションあり false:アニメーションなし</param>
        /// <param name="menu">メニューオブジェクト</param>
        /// <param name="menuTab">メニュータブオブジェクト</param>
        /// <returns>true:正常 false:失敗</returns>
        private bool ChangeDesktopMenuVisible(Visibility visible,
                                              bool isAnimation,
                                              DesktopMenuPanel menu,
                                              DesktopMenuTab menuTab)
        {
            bool ret = true;

            if (_mainWindow == null)
            {
                return false;
            }

            MainWindowViewModel mwvm = _mainWindow.DataContext as MainWindowViewModel;
            if (mwvm == null)
            {
                return false;
            }

            try
            {
                // Same early return as the drawing-menu version when the menu is already in the
                // requested state.
                if (menu.Visibility == visible)
                {
                    return true;
                }

                var board = mwvm.CurrentBoard;

                // Opening centres the desktop menu on its stored tab position, or on a
                // canvas-centred tab when none is stored. It then clamps between CanvasBounds.Top
                // and Bottom minus the menu height, with no bottom margin or 0 floor, and stores
                // the result as DesktopMenuPosition.
                if (visible == Visibility.Visible)
                {
                    // 左メニュー
                    int leftDefault = board.DesktopMenuTabPosition;

                    if (leftDefault < 0)
                    {
                        leftDefault = (int)(mwvm.CanvasBounds.Top + (mwvm.CanvasBounds.Height / 2 - menuTab.ActualHeight / 2));
                    }

                    double y = leftDefault + menuTab.ActualHeight / 2 - menu.ActualHeight / 2;
                    y = Math.Min(Math.Max(y, mwvm.CanvasBounds.Top),
                                 mwvm.CanvasBounds.Bottom - menu.ActualHeight);

                    Canvas.SetTop(menu, y);
                    board.DesktopMenuPosition = (int)y;
                }
                else
                {
                    // 左メニュー
                    double leftMobileMenuTabMin = menu.ActualHeight / 2 - menuTab.ActualHeight / 2 + mwvm.CanvasBounds.Top;
                    // Closing uses the same centred-tab range as the drawing menus: menu 400, tab
                    // 60, Top 0 and Bottom 800 give 170 to 570.
                    double leftMobileMenuTabMax = menu.ActualHeight / 2 - menuTab.ActualHeight / 2 + (mwvm.CanvasBounds.Bottom - menu.ActualHeight);

                    int leftDefault = board.DesktopMenuPosition;

                    if (leftDefault < 0)
                    {
                        leftDefault = (int)(mwvm.CanvasBounds.Top + (mwvm.CanvasBounds.Height / 2 - menu.ActualHeight / 2));
                    }

                    double y = leftDefault + menu.ActualHeight / 2 - menuTab.ActualHeight / 2;
                    y = Math.Min(Math.Max(y, mwvm.CanvasBounds.Top),
                                 mwvm.CanvasBounds.Bottom - menuTab.ActualHeight);
                    // A tab with no stored position, or one inside the range, is re-centred on the
                    // menu.
                    if ((board.DesktopMenuTabPosition < 0) ||
                        ((leftMobileMenuTabMin <= board.DesktopMenuTabPosition) && (board.DesktopMenuTabPosition <= leftMobileMenuTabMax)))
                    {
                        Canvas.SetTop(menuTab, y);
                        board.DesktopMenuTabPosition = (int)y;
                    }
                    else if((board.DesktopMenuTabPosition < leftMobileMenuTabMin) ||
                            (board.DesktopMenuTabPosition > leftMobileMenuTabMax))
                    {
                        // A tab outside the range is not re-centred but kept at its stored top
                        // clamped to the canvas: with Bottom 800 and tab height 60, a stored 900
                        // becomes 740.
                        leftMobileMenuTabMin = mwvm.CanvasBounds.Top;

                        leftMobileMenuTabMax = mwvm.CanvasBounds.Bottom - menuTab.ActualHeight;

                        y = Math.Min(Math.Max(board.DesktopMenuTabPosition, leftMobileMenuTabMin), leftMobileMenuTabMax);

                        Canvas.SetTop(menuTab, y);
                        board.DesktopMenuTabPosition = (int)y;
                    }
                }
                
                // メニューの出現を拡大、消滅を縮小で表現する
                // 両メニューの中心位置をアニメーション中心とする
                double from = 0;
                double to = 0;

                // As in ChangeMenuVisible, the scale centre is the tab's centre relative to the
                // menu, but CenterX is half the tab width from the menu's left edge whichever side
                // the menu is on.
                ScaleTransform xform = (ScaleTransform)menu.RenderTransform;

                xform.CenterX = menuTab.ActualWidth / 2;
                xform.CenterY = Canvas.GetTop(menuTab) + menuTab.ActualHeight / 2 - Canvas.GetTop(menu);

                if (visible == Visibility.Visible)
                {
                    // 表示へ
                    to = 1;
                    from = 0.1;
                }
                else
                {
                    // 非表示へ
                    from = 1;
                    to = 0.1;
                }

                // Animation and completion handling match ChangeMenuVisible, including resetting
                // and then signalling AnimateCompleteEvent; unlike that method, no z-order change
                // follows.
                if (isAnimation)
                {
                    // アニメーションあり
                    DoubleAnimation animeX = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(200)));
                    DoubleAnimation animeY = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(200)));
                    if (visible == Visibility.Visible)
                    {
                        menu.Visibility = Visibility.Visible;
                    }

                    animeY.Completed += (sender, e) =>
                    {
                        if (visible != Visibility.Visible)
                        {
                            menu.IsOpen = false;
                            menu.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            menu.IsOpen = true;
                        }
                        menu.AnimateCompleteEvent.Set();
                    };

                    menu.AnimateCompleteEvent.Reset();

                    menu.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animeX);
                    menu.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animeY);
                }
                else
                {
                    // アニメーションなし
                    menu.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                    // Removing the animations lets the direct ScaleX and ScaleY values take
                    // effect.
                    menu.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);

                    xform.ScaleX = 1;
                    xform.ScaleY = 1;

                    if (visible == Visibility.Visible)
                    {
                        menu.IsOpen = true;
                        menu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        menu.IsOpen = false;
                        menu.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// キャンバスの種類に応じてメニューの表示状態を変更します。
        /// </summary>
        /// <param name="pptStart">PowerPoint起動を区別フラグ</param>
        /// <param name="position">デスクトップメニューの表示位置</param>
        /// <returns>true:正常 false:失敗</returns>
        public bool ChangeBoardType(bool pptStart, DrawingMenuPosition position = DrawingMenuPosition.None)
        {
            var ret = true;
            if (_mainWindow == null)
            {
                return false;
            }

            var mwvm = _mainWindow.DataContext as MainWindowViewModel;
            if (mwvm == null)
            {
                return false;
            }

            try
            {
                // Positions start from the current board's stored values, and negative ones are
                // filled with defaults below. The locals are doubles, so the int casts in the
                // defaults truncate only intermediate values.
                double left = mwvm.CurrentBoard.LeftMenuPosition;
                double right = mwvm.CurrentBoard.RightMenuPosition;
                double leftTab = mwvm.CurrentBoard.LeftMenuTabPosition;
                double rightTab = mwvm.CurrentBoard.RightMenuTabPosition;


                // Tab sizes are taken from the tabs for the current board type rather than from
                // their ActualHeight or ActualWidth.
                double leftTabHeight = _mainWindow._menuTabL.GetTabHeight(mwvm.CurrentBoardType);
                double rightTabHeight = _mainWindow._menuTabR.GetTabHeight(mwvm.CurrentBoardType);

                double leftTabWidth = _mainWindow._menuTabL.GetTabWidth(mwvm.CurrentBoardType);
                double rightTabWidth = _mainWindow._menuTabR.GetTabWidth(mwvm.CurrentBoardType);

                // Drawing boards lay out the left and right menus and tabs; Desktop boards compute
                // left and right from the desktop menu's height only.
                if (mwvm.CurrentBoardType != DrawingBoardType.Desktop)
                {
                    // デフォルト値を設定する
                    if (left < 0)
                    {
                        // The default menu top centres the menu in the canvas height but never
                        // above CanvasBounds.Top. The difference is truncated to int before
                        // halving, so Height 801 and menu 300 give (int)501 / 2 = 250 by integer
                        // division.
                        left = Math.Max((int)mwvm.CanvasBounds.Top, (int)(mwvm.CanvasBounds.Height - _mainWindow._menuL.ActualHeight) / 2);
                    }
                    if (right < 0)
                    {
                        right = Math.Max((int)mwvm.CanvasBounds.Top, (int)(mwvm.CanvasBounds.Height - _mainWindow._menuR.ActualHeight) / 2);
                    }
                    // A missing tab position is centred on the menu: menu top 250, menu height 300
                    // and tab height 60 give 250 + 120 = 370. The canvas-centred branch applies
                    // only when the menu top is still negative after the default above.
                    if (leftTab < 0 && left < 0)
                    {
                        leftTab = Math.Max((int)mwvm.CanvasBounds.Top, (int)(mwvm.CanvasBounds.Height - leftTabHeight) / 2);
                    }
                    else if (leftTab < 0 && left >= 0)
                    {
                        leftTab = left + (_mainWindow._menuL.ActualHeight - leftTabHeight) / 2;
                    }
                    if (rightTab < 0 && right < 0)
                    {
                        rightTab = Math.Max((int)mwvm.CanvasBounds.Top, (int)(mwvm.CanvasBounds.Height - rightTabHeight) / 2);
                    }
                    else if (rightTab < 0 && right >= 0)
                    {
                        rightTab = right + (_mainWindow._menuR.ActualHeight - rightTabHeight) / 2;
                    }

                    // 画面縦幅からメニューがはみ出ないようにする
                    if (mwvm.CanvasBounds.Bottom <= _mainWindow._menuL.ActualHeight + left)
                    {
                        // Anything reaching or passing CanvasBounds.Bottom is pulled up to end
                        // there: Bottom 800, menu height 300 and a top of 600 give 500.
                        left = (int)(mwvm.CanvasBounds.Bottom - _mainWindow._menuL.ActualHeight);
                    }
                    if (mwvm.CanvasBounds.Bottom <= _mainWindow._menuR.ActualHeight + right)
                    {
                        right = (int)(mwvm.CanvasBounds.Bottom - _mainWindow._menuR.ActualHeight);
                    }
                    if (mwvm.CanvasBounds.Bottom <= leftTabHeight + leftTab)
                    {
                        leftTab = (int)(mwvm.CanvasBounds.Bottom - leftTabHeight);
                    }
                    if (mwvm.CanvasBounds.Bottom <= rightTabHeight + rightTab)
                    {
                        rightTab = (int)(mwvm.CanvasBounds.Bottom - rightTabHeight);
                    }

                    // 白画面のときだけ下部に開いているスペースを空けなければならない
                    if (mwvm.CurrentBoardType == DrawingBoardType.Color)
                    {
                        // 左メニュー
                        left = Math.Min(left, (int)(mwvm.CanvasBounds.Bottom - _mainWindow._menuL.ActualHeight - _mainWindow._menuL.MoveBottomMargin));
                        // On Color boards the left menu and left tab also keep the left menu's
                        // MoveBottomMargin free: with margin 40, a left top of 500 becomes
                        // min(500, 800 - 300 - 40) = 460. The right side is not adjusted.
                        leftTab = Math.Min(leftTab, (int)(mwvm.CanvasBounds.Bottom - leftTabHeight - _mainWindow._menuL.MoveBottomMargin));
                    }
                }
                else
                {
                    // デフォルト値を設定する
                    if (left < 0)
                    {
                        // On a Desktop board both sides use the desktop menu's height for the
                        // default and the bottom clamp; the tab values are not used on this path.
                        left = Math.Max((int)mwvm.CanvasBounds.Top, (int)(mwvm.CanvasBounds.Height - _mainWindow._menuDesktop.ActualHeight) / 2);
                    }
                    if (right < 0)
                    {
                        right = Math.Max((int)mwvm.CanvasBounds.Top, (int)(mwvm.CanvasBounds.Height - _mainWindow._menuDesktop.ActualHeight) / 2);
                    }

                    // 画面縦幅からメニューがはみ出ないようにする
                    if (mwvm.CanvasBounds.Bottom <= _mainWindow._menuDesktop.ActualHeight + left)
                    {
                        left = (int)(mwvm.CanvasBounds.Bottom - _mainWindow._menuDesktop.ActualHeight);
                    }
                    if (mwvm.CanvasBounds.Bottom <= _mainWindow._menuDesktop.ActualHeight + right)
                    {
                        right = (int)(mwvm.CanvasBounds.Bottom - _mainWindow._menuDesktop.ActualHeight);
                    }
                }

                // Seven completion events cover the three menus, the three tabs and the page
                // thumbnail panel, and each is waited for in turn. A ManualResetEvent stays set
                // until Reset, so an event with no animation started since its last completion
                // passes straight through.
                ManualResetEvent[] manualEvents = { _mainWindow._menuL.AnimateCompleteEvent,
                                                          _mainWindow._menuR.AnimateCompleteEvent,
                                                          _mainWindow._menuDesktop.AnimateCompleteEvent,
                                                          _mainWindow._menuTabL.AnimateCompleteEvent,
                                                          _mainWindow._menuTabR.AnimateCompleteEvent,
                                                          _mainWindow._menuTabDesktop.AnimateCompleteEvent,
                                                          _mainWindow.PageThumbPanel.AnimateCompleteEvent };
                // 各メニュー、タブ、PageThumbnailPanelのイベント待ち
                foreach (var ev in manualEvents)
                {
                    // アニメーションの完了を待つ
                    while (!ev.WaitOne(1))
                    {
                        // Each wait lasts 1 ms. Between waits, DispatcherHelper.DoEvents is called
                        // so queued UI work, such as an animation's Completed handler that sets
                        // one of these events, can run while this method holds the UI thread.
                        DispatcherHelper.DoEvents();
                    }
                }

                // 白板キャンバス
                switch (mwvm.CurrentBoardType)
                {
                    // White board: the desktop menu and its tab are hidden, and each side's panel
                    // and tab follow the board's open flags, the panel shown exactly when its tab
                    // is hidden. Both sides may be open here.
                    case DrawingBoardType.Color:
                        {
                            // デスクトップメニューを隠す
                            _mainWindow._menuDesktop.Visibility = Visibility.Hidden;
                            _mainWindow._menuTabDesktop.SetVisibility(Visibility.Hidden);

                            if (mwvm.CurrentBoard.IsLeftMenuOpen)
                            {
                                _mainWindow._menuL.Visibility = Visibility.Visible;
                                _mainWindow._menuTabL.SetVisibility(Visibility.Hidden);
                            }
                            else
                            {
                                _mainWindow._menuL.Visibility = Visibility.Hidden;
                                _mainWindow._menuTabL.SetVisibility(Visibility.Visible);
                            }

                            if (mwvm.CurrentBoard.IsRightMenuOpen)
                            {
                                _mainWindow._menuR.Visibility = Visibility.Visible;
                                _mainWindow._menuTabR.SetVisibility(Visibility.Hidden);
                            }
                            else
                            {
                                _mainWindow._menuR.Visibility = Visibility.Hidden;
                                _mainWindow._menuTabR.SetVisibility(Visibility.Visible);
                            }

                            // Clearing the Canvas.Left and scale animations lets the positions set
                            // below and the transform's own scale values take effect, even if an
                            // animation had been applied.
                            _mainWindow._menuL.BeginAnimation(Canvas.LeftProperty, null);
                            _mainWindow._menuR.BeginAnimation(Canvas.LeftProperty, null);

                            _mainWindow._menuL.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                            _mainWindow._menuL.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);
                            _mainWindow._menuR.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                            _mainWindow._menuR.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);

                            // Menus are placed at the computed tops against the canvas edges, with
                            // the right menu and tab aligned by their widths to
                            // CanvasBounds.Right. On this path the computed positions are not
                            // written back to the board.
                            Canvas.SetTop(_mainWindow._menuL, left);
                            Canvas.SetLeft(_mainWindow._menuL, mwvm.CanvasBounds.Left);

                            Canvas.SetTop(_mainWindow._menuR, right);
                            Canvas.SetLeft(_mainWindow._menuR, mwvm.CanvasBounds.Right - _mainWindow._menuR.ActualWidth);

                            Canvas.SetTop(_mainWindow._menuTabL, leftTab);
                            Canvas.SetTop(_mainWindow._menuTabR, rightTab);

                            Canvas.SetLeft(_mainWindow._menuTabL, mwvm.CanvasBounds.Left);
                            Canvas.SetLeft(_mainWindow._menuTabR, mwvm.CanvasBounds.Right - rightTabWidth);

                            // The zoom, scroll, image import and background buttons are enabled on
                            // both panels when present; PowerPoint boards disable the same set.
                            if(_mainWindow._menuL.ZoomInButton != null)
                            {
                                _mainWindow._menuL.ZoomInButton.IsEnabled = true;
                            }
                            if(_mainWindow._menuL.ZoomOutButton != null)
                            {
                                _mainWindow._menuL.ZoomOutButton.IsEnabled = true;
                            }
                            if (_mainWindow._menuL.ScrollHandButton != null)
                            {
                                _mainWindow._menuL.ScrollHandButton.IsEnabled = true;
                            }
                            if(_mainWindow._menuL.ImageImportButton != null)
                            {
                                _mainWindow._menuL.ImageImportButton.IsEnabled = true;
                            }
                            if(_mainWindow._menuL.BgdSelectButton != null)
                            {
                                _mainWindow._menuL.BgdSelectButton.IsEnabled = true;
                            }

                            if (_mainWindow._menuR.ZoomInButton != null)
                            {
                                _mainWindow._menuR.ZoomInButton.IsEnabled = true;
                            }
                            if (_mainWindow._menuR.ZoomOutButton != null)
                            {
                                _mainWindow._menuR.ZoomOutButton.IsEnabled = true;
                            }
                            if (_mainWindow._menuR.ScrollHandButton != null)
                            {
                                _mainWindow._menuR.ScrollHandButton.IsEnabled = true;
                            }
                            if (_mainWindow._menuR.ImageImportButton != null)
                            {
                                _mainWindow._menuR.ImageImportButton.IsEnabled = true;
                            }
                            if (_mainWindow._menuR.BgdSelectButton != null)
                            {
                                _mainWindow._menuR.BgdSelectButton.IsEnabled = true;
                            }
                        }
                        break;
                    case DrawingBoardType.PowerPoint:
                        {
                            //PowerPointキャンバス
                            //デスクトップメニューを隠す
                            _mainWindow._menuDesktop.Visibility = Visibility.Hidden;
                            _mainWindow._menuTabDesktop.SetVisibility(Visibility.Hidden);

                            // On first PowerPoint start both sides are closed and the board's
                            // flags cleared, whatever they held.
                            if (pptStart) //PowerPoint初回起動時は必ず閉じる
                            {
                                _mainWindow._menuL.Visibility = Visibility.Hidden;
                                _mainWindow._menuR.Visibility = Visibility.Hidden;
                                _mainWindow._menuTabL.SetVisibility(Visibility.Visible);
                                _mainWindow._menuTabR.SetVisibility(Visibility.Visible);
                                mwvm.CurrentBoard.IsLeftMenuOpen = false;  // DrawingBoardViewModelのIsLeftMenuOpenを更新
                                mwvm.CurrentBoard.IsRightMenuOpen = false;  // DrawingBoardViewModelのIsRightMenuOpenを更新
                            }else
                            {
                                // Otherwise at most one side is shown. An open left side wins and
                                // hides the right one even if the board flags both as open, and
                                // the board flags themselves are left unchanged here.
                                if (mwvm.CurrentBoard.IsLeftMenuOpen)
                                {
                                    _mainWindow._menuL.Visibility = Visibility.Visible;
                                    _mainWindow._menuR.Visibility = Visibility.Hidden;
                                    _mainWindow._menuTabL.SetVisibility(Visibility.Hidden);
                                    _mainWindow._menuTabR.SetVisibility(Visibility.Visible);
                                }
                                else
                                {
                                    _mainWindow._menuL.Visibility = Visibility.Hidden;
                                    _mainWindow._menuTabL.SetVisibility(Visibility.Visible);

                                    if (mwvm.CurrentBoard.IsRightMenuOpen)
                                    {
                                        _mainWindow._menuR.Visibility = Visibility.Visible;
                                        _mainWindow._menuTabR.SetVisibility(Visibility.Hidden);
                                    }
                                    else
                                    {
                                        _mainWindow._menuR.Visibility = Visibility.Hidden;
                                        _mainWindow._menuTabR.SetVisibility(Visibility.Visible);
                                    }
                                }
                            }

                            // Same animation clearing and placement as for white boards.
                            _mainWindow._menuL.BeginAnimation(Canvas.LeftProperty, null);
                            _mainWindow._menuR.BeginAnimation(Canvas.LeftProperty, null);

                            _mainWindow._menuL.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                            _mainWindow._menuL.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);
                            _mainWindow._menuR.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                            _mainWindow._menuR.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);

                            Canvas.SetTop(_mainWindow._menuL, left);
                            Canvas.SetLeft(_mainWindow._menuL, mwvm.CanvasBounds.Left);

                            Canvas.SetTop(_mainWindow._menuR, right);
                            Canvas.SetLeft(_mainWindow._menuR, mwvm.CanvasBounds.Right - _mainWindow._menuR.ActualWidth);

                            Canvas.SetTop(_mainWindow._menuTabL, leftTab);
                            Canvas.SetTop(_mainWindow._menuTabR, rightTab);

                            Canvas.SetLeft(_mainWindow._menuTabL, mwvm.CanvasBounds.Left);
                            Canvas.SetLeft(_mainWindow._menuTabR, mwvm.CanvasBounds.Right - rightTabWidth);

                            // The same five buttons are disabled on both panels when present.
                            if (_mainWindow._menuL.ZoomInButton != null)
                            {
                                _mainWindow._menuL.ZoomInButton.IsEnabled = false;
                            }
                            if (_mainWindow._menuL.ZoomOutButton != null)
                            {
                                _mainWindow._menuL.ZoomOutButton.IsEnabled = false;
                            }
                            if (_mainWindow._menuL.ScrollHandButton != null)
                            {
                                _mainWindow._menuL.ScrollHandButton.IsEnabled = false;
                            }
                            if (_mainWindow._menuL.ImageImportButton != null)
                            {
                                _mainWindow._menuL.ImageImportButton.IsEnabled = false;
                            }
                            if (_mainWindow._menuL.BgdSelectButton != null)
                            {
                                _mainWindow._menuL.BgdSelectButton.IsEnabled = false;
                            }

                            if (_mainWindow._menuR.ZoomInButton != null)
                            {
                                _mainWindow._menuR.ZoomInButton.IsEnabled = false;
                            }
                            if (_mainWindow._menuR.ZoomOutButton != null)
                            {
                                _mainWindow._menuR.ZoomOutButton.IsEnabled = false;
                            }
                            if (_mainWindow._menuR.ScrollHandButton != null)
                            {
                                _mainWindow._menuR.ScrollHandButton.IsEnabled = false;
                            }
                            if (_mainWindow._menuR.ImageImportButton != null)
                            {
                                _mainWindow._menuR.ImageImportButton.IsEnabled = false;
                            }
                            if (_mainWindow._menuR.BgdSelectButton != null)
                            {
                                _mainWindow._menuR.BgdSelectButton.IsEnabled = false;
                            }

                            // 移動先情報に格納
                            mwvm.CurrentBoard.LeftMenuPosition = (int)left;  // DrawingBoardViewModelのLeftMenuPositionを更新
                            // Only the PowerPoint path stores the computed positions back on the
                            // board, so later show and hide calls start from these clamped values.
                            mwvm.CurrentBoard.RightMenuPosition = (int)right;  // DrawingBoardViewModelのRightMenuPositionを更新
                            mwvm.CurrentBoard.LeftMenuTabPosition = (int)leftTab;  // DrawingBoardViewModelのLeftMenuTabPositionを更新
                            mwvm.CurrentBoard.RightMenuTabPosition = (int)rightTab;  // DrawingBoardViewModelのRightMenuTabPositionを更新
                        }
                        break;
                    // Desktop: the desktop menu is shown, while the left and right panels and
                    // every tab, including the desktop tab, are hidden.
                    case DrawingBoardType.Desktop:
                        {
                            // デスクトップメニューを表示
                            _mainWindow._menuDesktop.Visibility = Visibility.Visible;

                            // 左右メニューを隠す
                            _mainWindow._menuL.Visibility = Visibility.Hidden;
                            _mainWindow._menuR.Visibility = Visibility.Hidden;
                            _mainWindow._menuTabL.SetVisibility(Visibility.Hidden);
                            _mainWindow._menuTabR.SetVisibility(Visibility.Hidden);

                            // メニュータブを隠す
                            _mainWindow._menuTabDesktop.SetVisibility(Visibility.Hidden);

                            // The menu's x comes from the primary monitor work area. Position Left
                            // uses the left top value; anything else, including the default None,
                            // puts the menu on the right using the right top value.
                            Rectangle rect = PInvokeUtil.GetPrimaryMonitorWorkArea();
                            if (position == DrawingMenuPosition.Left)
                            {
                                double x = rect.Left;

                                Canvas.SetTop(_mainWindow._menuDesktop, left);
                                Canvas.SetLeft(_mainWindow._menuDesktop, x);
                                // The desktop tab is centred vertically on the menu and shares its
                                // x.
                                Canvas.SetTop(_mainWindow._menuTabDesktop, left + (_mainWindow._menuDesktop.ActualHeight - _mainWindow._menuTabDesktop.ActualHeight) / 2);
                                Canvas.SetLeft(_mainWindow._menuTabDesktop, x);

                                mwvm.CurrentBoard.IsLeftMenuOpen = true;  // DrawingBoardViewModelのIsLeftMenuOpenを更新
                                mwvm.CurrentBoard.IsRightMenuOpen = false;  // DrawingBoardViewModelのIsRightMenuOpenを更新

                                // The chosen side is recorded on the menu and in the board's left
                                // and right flags, which the sync after the catch copies to
                                // MainWindowViewModel.
                                _mainWindow._menuDesktop.MenuPosition = DrawingMenuPosition.Left;
                            }
                            else
                            {
                                double x = rect.Right;

                                Canvas.SetTop(_mainWindow._menuDesktop, right);
                                Canvas.SetLeft(_mainWindow._menuDesktop, x - _mainWindow._menuDesktop.ActualWidth);
                                Canvas.SetTop(_mainWindow._menuTabDesktop, right + (_mainWindow._menuDesktop.ActualHeight - _mainWindow._menuTabDesktop.ActualHeight) / 2);
                                Canvas.SetLeft(_mainWindow._menuTabDesktop, Canvas.GetLeft(_mainWindow._menuDesktop));

                                mwvm.CurrentBoard.IsLeftMenuOpen = false;  // DrawingBoardViewModelのIsLeftMenuOpenを更新
                                mwvm.CurrentBoard.IsRightMenuOpen = true;  // DrawingBoardViewModelのIsRightMenuOpenを更新

                                _mainWindow._menuDesktop.MenuPosition = DrawingMenuPosition.Right;
                            }
                        }
                        break;
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            // Only the left and right flags are synced here; IsDesktopMenuOpen is left as it was,
            // and only the left and right sub-menus are closed.
            mwvm.IsLeftMenuOpen = mwvm.CurrentBoard.IsLeftMenuOpen;  // 左メニュー開閉時は左メニューの開閉状態のみ変更
            mwvm.IsRightMenuOpen = mwvm.CurrentBoard.IsRightMenuOpen; // 右メニュー開閉時は右メニューの開閉状態のみ変更

            if (_mainWindow._menuL.Visibility != Visibility.Visible)
            {
                _mainWindow._menuL.CloseSubMenu();
            }
            if (_mainWindow._menuR.Visibility != Visibility.Visible)
            {
                _mainWindow._menuR.CloseSubMenu();
            }

            return ret;
        }
    }
}
