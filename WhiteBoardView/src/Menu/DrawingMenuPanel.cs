/*
 * Hosts the drawing menu and manages the submenus opened from it. The constructor loads the
 * markup, rebuilds the fixed button list and creates an animation event that starts signalled. A
 * submenu request closes any open submenu and then opens the new one, but PowerPoint requests
 * whose message names another board type or menu position are dropped. Setting IsOpen to false
 * also closes the submenu. The hide buttons send a synthetic pen touch at a canvas corner to the
 * window's auto-hide control. PresenterContentValueConverter calls ResetMenuButtons and then adds
 * the buttons of the inner panel it builds, so the list always starts from the same four buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WhiteBoard.View.Messaging;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// 電子黒板(描画用)メニューパネル。
    /// WBの描画メニューはこのメニューパネルに設置します。
    /// </summary>
    internal partial class DrawingMenuPanel : MenuPanelBase
    {
        /// <summary>
        /// コンポーネントの初期化処理を実行し、
        /// メニューボタンを設定します。
        /// </summary>
        public DrawingMenuPanel()
        {
            InitializeComponent();
            
            // This reads the hide and switch buttons by their names, so it must run after
            // InitializeComponent has created them.
            this.ResetMenuButtons();
            
            // The event starts signalled, so a wait on it returns at once until something resets
            // it.
            this.AnimateCompleteEvent = new System.Threading.ManualResetEvent( initialState: true );
        }


        /// <summary>
        /// サブメニューを開きます。
        /// </summary>
        /// <param name="type">
        /// 開くサブパネルの種別。
        /// </param>
        /// <param name="placementTarget">
        /// 配置ターゲット。
        /// </param>
        /// <param name="parameter">
        /// 子画面生成用のオプション。null を指定すると無視され、デフォルトで生成されます。
        /// </param>
        public override void OpenSubMenu( SubMenuType type, FrameworkElement placementTarget, object parameter )
        {
            // PowerPoint選択子画面パネル
            // ボード種別がカラー以外、またはメニュー位置が異なるなら、Openは処理せずに返す
            if ( type == SubMenuType.PowerPoint ) 
            {
                // A parameter that is not an OpenPowerPointSelectionMessage, including null, skips
                // both checks and opens the submenu as usual.
                var optMsg = parameter as OpenPowerPointSelectionMessage;
                if ( optMsg != null )
                {
                    // Returning here skips CloseSubMenu, so a submenu that is already open stays
                    // open.
                    if ( optMsg.BoardType != DrawingBoardType.Color ) return;
                    if ( optMsg.MenuPosition != this.MenuPosition ) return;
                }
            }
            
            // Any open submenu is closed before the base class opens the requested one.
            this.CloseSubMenu();
            base.OpenSubMenu( type, placementTarget, parameter );
        }
        
        /// <summary>
        /// メニュー内の非表示ボタン(左右のメニュー間)をクリックしたときの処理。
        /// このメニューを隠します。代わりに左右端へのタッチイベントをメニュータブ自動非表示コントロールへ通知します。
        /// </summary>
        /// <param name="sender">
        /// 送信元オブジェクト。
        /// </param>
        /// <param name="e">
        /// ルート指定イベント情報。
        /// </param>
        private void MenuHideButton_Click( object sender, RoutedEventArgs e )
        {
            var menuHide = sender as MainMenuHideButton;
            if ( menuHide == null ) return;
            
            // The handler does nothing if the panel is not inside a MainWindow or the window has
            // no auto-hide control.
            var wnd = this.FindVisualAncestor<MainWindow>();
            if ( wnd == null ) return;
            if ( wnd.MenuTabAutoHideControl == null ) return;
            
            if ( menuHide.MenuPosition == Model.Settings.DrawingMenuPosition.Left )
            {
                // For the left button, the touch is placed at (0, 0), the top-left corner, and
                // stamped with the tick count cast to Int32.
                wnd.MenuTabAutoHideControl.SetEvent( new Model.Service.Input.PenTouchEventArgs()
                {
                    Location = new System.Drawing.Point( 0, 0 ),
                    Timestamp = (Int32)Model.Utility.PInvokeUtil.GetTickCount(),
                } );
            }
            else if ( menuHide.MenuPosition == Model.Settings.DrawingMenuPosition.Right )
            {
                var wndVm = wnd.DataContext as MainWindowViewModel;
                // For the right button, the touch is placed at the top-right corner of the canvas
                // bounds, which are read from the window's MainWindowViewModel.
                wnd.MenuTabAutoHideControl.SetEvent( new Model.Service.Input.PenTouchEventArgs()
                {
                    Location = wndVm.CanvasBounds.TopRight.ToDrawingPoint(),
                    Timestamp = (Int32)Model.Utility.PInvokeUtil.GetTickCount(),
                } );
            }
        }

        
        
        /// <summary>
        /// <see cref="IsOpen"/> プロパティを参照するためのキーを取得します。
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty
            = DependencyProperty.Register(
                name: "IsOpen",
                propertyType: typeof( bool ),
                ownerType: typeof( DrawingMenuPanel ),
                typeMetadata: new UIPropertyMetadata( false, new PropertyChangedCallback( OnIsOpenPropertyChanged ) ) );

        /// <summary>
        /// <see cref="IsOpenProperty"/> 依存関係プロパティの値が変更されたときに呼ばれるコールバックメソッドを実装します。
        /// </summary>
        /// <param name="d">
        /// イベントが発生した、 <see cref="DependencyObject"/>。
        /// </param>
        /// <param name="e">
        /// イベントデータ。
        /// </param>
        private static void OnIsOpenPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // Only a change to false acts here, by closing the open submenu. A change to true
            // needs no extra work.
            var vm = d as DrawingMenuPanel;
            bool value = (bool)e.NewValue;
            
            if ( !value ) vm.CloseSubMenu();
        }
        
        /// <summary>
        /// メニューパネルの状態を取得または設定します。
        /// true ...メニューパネルは開いています。
        /// false...メニューパネルは閉じています。
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return (bool)this.GetValue( IsOpenProperty );
            }
            set
            {
                this.SetValue( IsOpenProperty, value );
            }
        }
        
        
        /// <summary>
        /// This is created signalled in the constructor, and only this class can replace it.
        /// </summary>
        public ManualResetEvent AnimateCompleteEvent
        {
            get;
            private set;
        }
        
        
        /// <summary>
        ///  取得_拡大ボタン情報
        ///  取得内容：　メインメニュー-拡大ボタン情報型
        /// </summary>
        public MenuButtonBase ZoomInButton 
        { 
            get 
            {
                // Each button accessor looks up its button by a string key through GetMenuButton,
                // so the string must match the key the button is stored under.
                return GetMenuButton( "ZoomInButton" );
            }
        }
        /// <summary>
        ///  取得_縮小ボタン情報
        ///  取得内容：　メインメニュー-縮小ボタン情報型
        /// </summary>
        public MenuButtonBase ZoomOutButton 
        { 
            get 
            {
                return GetMenuButton( "ZoomOutButton" );
            }
        }
        /// <summary>
        ///  取得_手の移動ボタン情報
        ///  取得内容：　メインメニュー-手の移動ボタン情報型
        /// </summary>
        public MenuButtonBase ScrollHandButton 
        { 
            get 
            {
                return GetMenuButton( "ScrollHandButton" );
            }
        }
        /// <summary>
        ///  取得_画像取り込みボタン情報
        ///  取得内容：　メインメニュー-画像ボタン情報型
        /// </summary>
        public MenuButtonBase ImageImportButton 
        { 
            get 
            {
                return GetMenuButton( "ImageImportButton" );
            }
        }
        /// <summary>
        ///  取得_背景切り替えボタン情報
        ///  取得内容：　メインメニュー-背景切り替えボタン情報型
        /// </summary>
        public MenuButtonBase BgdSelectButton 
        { 
            get 
            {
                return GetMenuButton( "BgdSelectButton" );
            }
        }
        
       /// <summary>
       /// メインメニューにある、非表示ボタンとメニュー切替ボタンを設定し直します。
       /// </summary>
        internal void ResetMenuButtons()
        {
            // The hover and pressed flags are cleared before the buttons leave the list, so a
            // button dropped mid-press does not keep that state if it is added again.
            foreach( var btn in _buttons )
            {
                btn.IsMouseOver = false;
                btn.IsPressed = false;
            }
            
            // After this the list holds exactly four buttons: the left and right hide buttons and
            // the simple and detail switch buttons.
            _buttons.Clear();
            _buttons.Add( this.MenuHideButtonL ); //非表示ボタン-メニューパネル左側
            _buttons.Add( this.MenuHideButtonR ); //非表示ボタン-メニューパネル右側
            
            _buttons.Add( this.SimpleMenuChangeButton ); //シンプルメニューパネル切替ボタン
            _buttons.Add( this.DetailMenuChangeButton );   //詳細設定パネル切替ボタン
            
        }
    }
}
