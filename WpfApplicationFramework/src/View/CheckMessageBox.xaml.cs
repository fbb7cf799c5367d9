/*
 * Shows a modal message dialog that takes the same inputs as a standard message box, with an
 * optional checkbox whose state the caller reads back afterwards. Callers set Text, Caption,
 * Button, Image and the checkbox properties, then call Show. Show sets the owner and blocks in
 * ShowDialog until the window closes, then returns Result. A button click only records its choice
 * in _result and closes the window. OnClosed turns that choice into Result, or picks a default for
 * the button set when the window was closed without a click. The window is its own DataContext, so
 * the XAML's icon, text, checkbox and three buttons follow these properties through converters
 * that also read the static button texts shared by every instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// CheckMessageBox.xaml の相互作用ロジック
    /// </summary>
    public partial class CheckMessageBox : Window
    {
        #region フィールド

        /// <summary>
        /// Textプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty TextProperty;

        /// <summary>
        /// Captionプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty CaptionProperty;

        /// <summary>
        /// Buttonプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty ButtonProperty;

        /// <summary>
        /// Imageプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty ImageProperty;

        /// <summary>
        /// DefaultResultプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty DefaultResultProperty;

        /// <summary>
        /// Resultプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty ResultProperty;

        /// <summary>
        /// IsCheckBoxVisibleプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty IsCheckBoxVisibleProperty;

        /// <summary>
        /// CheckBoxTextプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty CheckBoxTextProperty;

        /// <summary>
        /// IsCheckedプロパティの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty;

        /// <summary>
        /// ボタン押下時のResult
        /// </summary>
        private MessageBoxResult? _result;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CheckMessageBox()
        {
            // Loads the XAML, which creates the bound controls and hooks the three Button*_Click
            // handlers, so it must run before the dialog is used.
            this.InitializeComponent();
        }

        static CheckMessageBox()
        {
            // Runs once per type before any instance exists. The defaults are an empty text, an
            // OK-only button set, no icon, a result of None, and a hidden, unticked checkbox.
            TextProperty                = DependencyProperty.Register("Text", typeof(string), typeof(CheckMessageBox), new UIPropertyMetadata(string.Empty));
            // Caption has both a coercion that replaces null and a change callback that copies the
            // coerced value to Title.
            CaptionProperty             = DependencyProperty.Register("Caption", typeof(string), typeof(CheckMessageBox), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnCaptionPropertyChanged), new CoerceValueCallback(CoerceCaptionPropertyValue)));
            ButtonProperty              = DependencyProperty.Register("Button", typeof(MessageBoxButton), typeof(CheckMessageBox), new UIPropertyMetadata(MessageBoxButton.OK));
            ImageProperty               = DependencyProperty.Register("Image", typeof(MessageBoxImage), typeof(CheckMessageBox), new UIPropertyMetadata(MessageBoxImage.None));
            DefaultResultProperty       = DependencyProperty.Register("DefaultResult", typeof(MessageBoxResult), typeof(CheckMessageBox), new UIPropertyMetadata(MessageBoxResult.None));
            ResultProperty              = DependencyProperty.Register("Result", typeof(MessageBoxResult), typeof(CheckMessageBox), new UIPropertyMetadata(MessageBoxResult.None));
            IsCheckBoxVisibleProperty   = DependencyProperty.Register("IsCheckBoxVisible", typeof(bool), typeof(CheckMessageBox), new UIPropertyMetadata(false));
            CheckBoxTextProperty        = DependencyProperty.Register("CheckBoxText", typeof(string), typeof(CheckMessageBox), new UIPropertyMetadata(string.Empty));
            IsCheckedProperty           = DependencyProperty.Register("IsChecked", typeof(bool), typeof(CheckMessageBox), new UIPropertyMetadata(false));
            // These statics are process-wide. A change affects every dialog whose bindings are
            // evaluated after it, for example to localize the button texts.
            DefaultCaption              = string.Empty;
            OKButtonText                = "OK";
            CancelButtonText            = "Cancel";
            YesButtonText               = "Yes";
            NoButtonText                = "No";
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// メッセージボックスのテキスト
        /// </summary>
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// ダイアログのタイトル
        /// </summary>
        public string Caption
        {
            get { return (string)this.GetValue(CaptionProperty); }
            set { this.SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// ダイアログのタイトルプロパティの変更コールバックメソッド
        /// </summary>
        /// <param name="d">依存関係プロパティを持つオブジェクト</param>
        /// <param name="e">依存関係プロパティの変更イベントデータ</param>
        private static void OnCaptionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckMessageBox win = d as CheckMessageBox;
            string caption = (string)e.NewValue;
            // Only Caption drives Title, so setting Title directly leaves Caption unchanged.
            win.Title = caption;
        }

        /// <summary>
        /// ダイアログのタイトルプロパティの値の強制変換コールバックメソッド
        /// </summary>
        /// <param name="d">依存関係プロパティを持つオブジェクト</param>
        /// <param name="baseValue">変換前の値</param>
        /// <returns>変換後の値を返します</returns>
        private static object CoerceCaptionPropertyValue(DependencyObject d, object baseValue)
        {
            string caption = (string)baseValue;
            // A null caption is replaced by DefaultCaption before it is stored. With
            // DefaultCaption "App", setting Caption to null gives Caption and Title "App".
            return (caption != null ? caption : DefaultCaption);
        }

        /// <summary>
        /// 表示するボタンの指定
        /// </summary>
        public MessageBoxButton Button
        {
            get { return (MessageBoxButton)this.GetValue(ButtonProperty); }
            set { this.SetValue(ButtonProperty, value); }
        }

        /// <summary>
        /// 表示するアイコンの指定
        /// </summary>
        public MessageBoxImage Image
        {
            get { return (MessageBoxImage)this.GetValue(ImageProperty); }
            set { this.SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// デフォルトのボタンの指定
        /// </summary>
        public MessageBoxResult DefaultResult
        {
            get { return (MessageBoxResult)this.GetValue(DefaultResultProperty); }
            set { this.SetValue(DefaultResultProperty, value); }
        }

        /// <summary>
        /// クリックされたボタン
        /// </summary>
        public MessageBoxResult Result
        {
            // Written only by OnClosed, so it stays None until the dialog has closed.
            get { return (MessageBoxResult)this.GetValue(ResultProperty); }
            set { this.SetValue(ResultProperty, value); }
        }

        /// <summary>
        /// チェックボックスの表示設定
        /// </summary>
        public bool IsCheckBoxVisible
        {
            get { return (bool)this.GetValue(IsCheckBoxVisibleProperty); }
            set { this.SetValue(IsCheckBoxVisibleProperty, value); }
        }

        /// <summary>
        /// チェックボックスのコンテンツ
        /// </summary>
        public string CheckBoxText
        {
            get { return (string)this.GetValue(CheckBoxTextProperty); }
            set { this.SetValue(CheckBoxTextProperty, value); }
        }

        /// <summary>
        /// チェックしたかどうかを示す
        /// </summary>
        public bool IsChecked
        {
            // The XAML CheckBox binds IsChecked two-way by default, so a tick by the user lands
            // here for the caller to read after Show returns.
            get { return (bool)this.GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// ダイアログのタイトル
        /// </summary>
        public static string DefaultCaption
        {
            // Used only when Caption is coerced from null.
            get;
            set;
        }

        /// <summary>
        /// OKボタンの初期値
        /// </summary>
        public static string OKButtonText
        {
            get;
            set;
        }

        /// <summary>
        /// Cancelボタンの初期値
        /// </summary>
        public static string CancelButtonText
        {
            get;
            set;
        }

        /// <summary>
        /// Yesボタンの初期値
        /// </summary>
        public static string YesButtonText
        {
            get;
            set;
        }

        /// <summary>
        /// Noボタンの初期値
        /// </summary>
        public static string NoButtonText
        {
            get;
            set;
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <returns>ボタン押下結果が返却されます。</returns>
        public MessageBoxResult Show(Window owner)
        {
            // The owner is set before showing so that WindowStartupLocation CenterOwner can place
            // the dialog over it.
            this.Owner = owner;

            // Blocks until the window closes. A WPF window cannot be shown again once closed, so
            // each Show needs a new instance.
            this.ShowDialog();             // モーダルなwindow表示 
            // OnClosed has already written Result by the time ShowDialog returns.
            return this.Result;
        }

        #endregion

        #region オーバーライドメソッド

        /// <summary>
        /// ウィンドウのハンドルが作られた時に呼ばれる。
        /// </summary>
        /// <param name="e">イベントデータを格納する EventArgs。</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The window handle first exists in OnSourceInitialized, which is why the native style
            // change is made here and not in the constructor.
            var hwnd = new WindowInteropHelper(this).Handle;

            // The existing extended style is read and OR-ed with the modal-frame bit, so the other
            // bits are kept.
            Win32API.SetWindowLong(hwnd, Win32API.GWL_EXSTYLE, Win32API.GetWindowLong(hwnd, Win32API.GWL_EXSTYLE) | Win32API.WS_EX_DLGMODALFRAME);
            // FRAMECHANGED makes the new frame style take effect. NOSIZE, NOMOVE and NOZORDER make
            // the zero position, size and insert-after arguments ignored.
            Win32API.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, Win32API.SWP_NOSIZE | Win32API.SWP_NOMOVE | Win32API.SWP_NOZORDER | Win32API.SWP_FRAMECHANGED);
        }

        /// <summary>
        /// ウィンドウが閉じたときに発生します。
        /// </summary>
        /// <param name="e">イベントデータを格納する EventArgs</param>
        protected override void OnClosed(EventArgs e)
        {
            // A null _result means no button was clicked, for example when the window was closed
            // from its title bar.
            if (this._result != null)
            {
                this.Result = (MessageBoxResult)this._result;
            }
            else
            {
                // Closing without a click picks the answer that declines: OKCancel and YesNoCancel
                // give Cancel, YesNo gives No, and OK gives None.
                switch (this.Button)
                {
                    case MessageBoxButton.OKCancel:
                        this.Result = MessageBoxResult.Cancel;
                        break;
                    case MessageBoxButton.YesNo:
                        this.Result = MessageBoxResult.No;
                        break;
                    case MessageBoxButton.YesNoCancel:
                        this.Result = MessageBoxResult.Cancel;
                        break;
                    default:
                        this.Result = MessageBoxResult.None;
                        break;
                }
            }
            base.OnClosed(e);
        }

        #endregion

        #region イベントハンドラ

        /// <summary>
        /// Button1クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            // Button1 is Yes for the Yes/No sets and OK otherwise, matching the text the converter
            // gives the same slot.
            if (this.Button == MessageBoxButton.YesNo || this.Button == MessageBoxButton.YesNoCancel)
            {
                this._result = MessageBoxResult.Yes;
            }
            else
            {
                this._result = MessageBoxResult.OK;
            }
            this.Close();
        }

        /// <summary>
        /// Button2クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            // Button2 is No for the Yes/No sets and Cancel otherwise. For an OK-only set the
            // button is collapsed and cannot be clicked.
            if (this.Button == MessageBoxButton.YesNo || this.Button == MessageBoxButton.YesNoCancel)
            {
                this._result = MessageBoxResult.No;
            }
            else
            {
                this._result = MessageBoxResult.Cancel;
            }
            this.Close();
        }

        /// <summary>
        /// Button3クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            // Button3 is visible only for YesNoCancel, where it is always Cancel.
            this._result = MessageBoxResult.Cancel;
            this.Close();
        }

        #endregion
        #region ネイティブメソッドラッパー(WIN32API)

        /// <summary>
        /// ネイティブメソッドラッパー(WIN32API)
        /// </summary>
        private class Win32API
        {
            /// <summary>拡張ウィンドウのスタイルを変更する。</summary>
            public const int GWL_EXSTYLE = (-20);
            /// <summary>モーダルフレーム ウィンドウのスタイルを持つウィンドウ。</summary>
            public const int WS_EX_DLGMODALFRAME = 0x00000001;
            /// <summary>ウィンドウの現在のサイズを使用する。</summary>
            public const int SWP_NOSIZE = 0x0001;
            /// <summary>ウィンドウの現在の位置を使用する。</summary>
            public const int SWP_NOMOVE = 0x0002;
            /// <summary>現在の Z オーダーを保持する。</summary>
            public const int SWP_NOZORDER = 0x0004;
            /// <summary>ウィンドウのフレーム変更を通知する。</summary>
            public const int SWP_FRAMECHANGED = 0x0020;

            /// <summary>アプリケーションが WM_SETICON メッセージを送信する。</summary>
            public const uint WM_SETICON = 0x0080;

            /// <summary>指定されたウィンドウの情報を取得します。</summary>
            /// <param name="hwnd">ウィンドウのハンドル</param>
            /// <param name="index">取得する値の 0 基準のオフセット</param>
            /// <returns>ウィンドウの情報</returns>
            [DllImport("user32.dll")]
            public static extern Int32 GetWindowLong(IntPtr hwnd, Int32 index);

            /// <summary>指定されたウィンドウに情報を設定します。</summary>
            /// <param name="hwnd">ウィンドウへのハンドル</param>
            /// <param name="index">設定する値へのオフセット</param>
            /// <param name="newStyle">置換する新しい値</param>
            /// <returns></returns>
            [DllImport("user32.dll")]
            public static extern Int32 SetWindowLong(IntPtr hwnd, Int32 index, Int32 newStyle);

            /// <summary>子ウィンドウ、ポップアップ ウィンドウ、最上位レベルのウィンドウのサイズ、位置、Z オーダーを変更する関数。</summary>
            /// <param name="hwnd">ウィンドウのハンドル</param>
            /// <param name="hwndInsertAfter">ウィンドウの Z オーダー</param>
            /// <param name="x">ウィンドウの左端の位置</param>
            /// <param name="y">ウィンドウの上端の位置</param>
            /// <param name="width">幅</param>
            /// <param name="height">高さ</param>
            /// <param name="flags">ウィンドウのサイズ設定</param>
            /// <returns></returns>
            [DllImport("user32.dll")]
            public static extern Boolean SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, Int32 x, Int32 y,
                                                      Int32 width, Int32 height, UInt32 flags);

            /// <summary>指定したウィンドウにメッセージを送信するする関数。</summary>
            /// <param name="hwnd">メッセージを受け取るウィンドウのハンドル</param>
            /// <param name="msg">送信するメッセージ</param>
            /// <param name="wParam">メッセージに特有の追加情報</param>
            /// <param name="lParam">メッセージに特有の追加情報</param>
            /// <returns></returns>
            [DllImport("user32.dll")]
            public static extern IntPtr SendMessage(IntPtr hwnd, UInt32 msg, IntPtr wParam, IntPtr lParam);
        }

        #endregion
    }
}
