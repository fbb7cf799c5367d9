using System.Windows.Media;
using WpfApplicationFramework.Model.Settings;

namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// ユーザー設定(ユーザー設定ファイルに保存される)。<see cref="SettingModel.UserProperties"/>で参照する。
    /// </summary>
    [SettingsPropertyPackage("UserSettings")]
    public sealed class UserSettingsPropertyPackage
    {
        private readonly GeneralPackage _general = new GeneralPackage();
        private readonly GesturePackage _gesture = new GesturePackage();
        private readonly PenPackage _pen = new PenPackage();
        private readonly CharRecognitionPackage _charRecognition = new CharRecognitionPackage();
        private readonly TextInsertPackage _textInsert = new TextInsertPackage();
        private readonly CurrentPackage _current = new CurrentPackage();
        private readonly TemporaryPackage _temporary = new TemporaryPackage();
        private readonly MenuPackage _menu = new MenuPackage();
        private readonly MiscellaneousPackage _miscellaneous = new MiscellaneousPackage();
        private readonly MovieRecordingPackage _movieRecording = new MovieRecordingPackage();

        internal UserSettingsPropertyPackage()
        {
        }

        public GeneralPackage General
        {
            get { return _general; }
        }

        public GesturePackage Gesture
        {
            get { return _gesture; }
        }

        public PenPackage Pen
        {
            get { return _pen; }
        }

        public CharRecognitionPackage CharRecognition
        {
            get { return _charRecognition; }
        }

        public TextInsertPackage TextInsert
        {
            get { return _textInsert; }
        }

        public CurrentPackage Current
        {
            get { return _current; }
        }

        public TemporaryPackage Temporary
        {
            get { return _temporary; }
        }

        public MenuPackage Menu
        {
            get { return _menu; }
        }

        public MiscellaneousPackage Miscellaneous
        {
            get { return _miscellaneous; }
        }

        public MovieRecordingPackage MovieRecording
        {
            get { return _movieRecording; }
        }

        /// <summary>
        /// ユーザー設定:全般
        /// </summary>
        [SettingsPropertyPackage("General")]
        public sealed class GeneralPackage : SettingModelPropertyPackage
        {
            internal GeneralPackage()
                : base(false)
            {
            }

            /// <summary>
            /// ファイルの保存先フォルダ
            /// </summary>
            public string DocumentDirectoryPath
            {
                get { return GetValue<string>(null); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 起動直後のモード
            /// </summary>
            public AppStartupMode StartupMode
            {
                get { return GetValue<AppStartupMode>(AppStartupMode.WhiteBoard); }
                set { SetValue(value); }
            }

            /// <summary>
            /// メインメニューの種類
            /// </summary>
            public DrawingMenuType DrawingMenuType
            {
                get { return GetValue<DrawingMenuType>(DrawingMenuType.Detail); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 標準表示のマスター背景色(null:未選択)
            /// </summary>
            public Color? MasterStandardBackgroundColor
            {
                get { return GetValue<Color?>(null); }
                set { SetValue(value); }
            }

            /// <summary>
            /// CUD表示のマスター背景色(null:未選択)
            /// </summary>
            public Color? MasterCudBackgroundColor
            {
                get { return GetValue<Color?>(null); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 標準表示のマスター背景テンプレート番号
            /// </summary>
            public int MasterStandardBackgroundTemplateNumber
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// CUD表示のマスター背景テンプレート番号
            /// </summary>
            public int MasterCudBackgroundTemplateNumber
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// CUD表示
            /// </summary>
            public bool IsCudEnabled
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// メニューのアニメーション
            /// </summary>
            public bool IsUIAnimationEnabled
            {
                get { return GetValue<bool>(true); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 文字入力時にタブレットPC入力パネルを表示する
            /// </summary>
            public bool ShowTabletPCInputPanel
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// メニュータブを自動的に隠す
            /// </summary>
            public bool IsMenuTabAutoHideEnabled
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// タッチフレーム接続中に退避したメニュータブ自動非表示の設定(-1:なし 0:無効 1:有効)
            /// </summary>
            public int IsPrevMenuTabAutoHideEnabled
            {
                get { return GetValue<int>(-1); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 左右のメニューを片側ずつ表示する
            /// </summary>
            public bool IsMenuDisplayOneSideOnly
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// プロジェクトの自動保存のタイミング
            /// </summary>
            public ProjectAutoSaveTiming ProjectAutoSaveTiming
            {
                get { return GetValue<ProjectAutoSaveTiming>(ProjectAutoSaveTiming.PageChange); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ストロークの自動グループ化
            /// </summary>
            public bool IsStrokeAutoGroupingEnabled
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 現在の表示(標準/CUD)のマスター背景色(null:未選択)
            /// </summary>
            public Color? MasterBackgroundColor
            {
                get { return SettingModel.UserProperties.Current.IsCudEnabled ? MasterCudBackgroundColor : MasterStandardBackgroundColor; }
                set
                {
                    if (SettingModel.UserProperties.Current.IsCudEnabled)
                    {
                        MasterCudBackgroundColor = value;
                    }
                    else
                    {
                        MasterStandardBackgroundColor = value;
                    }
                }
            }

            /// <summary>
            /// 現在の表示(標準/CUD)のマスター背景テンプレート番号
            /// </summary>
            public int MasterBackgroundTemplateNumber
            {
                get { return SettingModel.UserProperties.Current.IsCudEnabled ? MasterCudBackgroundTemplateNumber : MasterStandardBackgroundTemplateNumber; }
                set
                {
                    if (SettingModel.UserProperties.Current.IsCudEnabled)
                    {
                        MasterCudBackgroundTemplateNumber = value;
                    }
                    else
                    {
                        MasterStandardBackgroundTemplateNumber = value;
                    }
                }
            }
        }

        /// <summary>
        /// ユーザー設定:ジェスチャー
        /// </summary>
        [SettingsPropertyPackage("Gesture")]
        public sealed class GesturePackage : SettingModelPropertyPackage
        {
            internal GesturePackage()
                : base(false)
            {
            }

            /// <summary>
            /// ジェスチャー機能
            /// </summary>
            public bool IsEnabled
            {
                get { return GetValue<bool>(true); }
                set { SetValue(value); }
            }

            /// <summary>
            /// パン(スクロール)ジェスチャー
            /// </summary>
            public bool IsPanEnabled
            {
                get { return GetValue<bool>(true); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ズームジェスチャー
            /// </summary>
            public bool IsZoomEnabled
            {
                get { return GetValue<bool>(true); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 回転ジェスチャー
            /// </summary>
            public bool IsRotateEnabled
            {
                get { return GetValue<bool>(true); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 手のひら消しゴム
            /// </summary>
            public bool IsPalmEraserEnabled
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// ユーザー設定:ペン
        /// </summary>
        [SettingsPropertyPackage("Pen")]
        public sealed class PenPackage : SettingModelPropertyPackage
        {
            internal PenPackage()
                : base(false)
            {
            }

            /// <summary>
            /// ペンごとの色設定
            /// </summary>
            public bool IsPenColorSettingEnabled
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ストロークの補正
            /// </summary>
            public bool IsSmoothingEnabled
            {
                get { return GetValue<bool>(true); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 筆圧を使う
            /// </summary>
            public bool IsUsingPenPressure
            {
                get { return GetValue<bool>(true); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 筆圧使用時のストローク補正
            /// </summary>
            public bool IsPressureFactorSmoothingEnabled
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// オブジェクトの部分消去
            /// </summary>
            public bool IsObjectPartialEraseEnabled
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ペンのボタン2に割り当てる機能
            /// </summary>
            public PenButtonExtensionType PenButton2Extension
            {
                get { return GetValue<PenButtonExtensionType>(PenButtonExtensionType.None); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ペンのボタン3に割り当てる機能
            /// </summary>
            public PenButtonExtensionType PenButton3Extension
            {
                get { return GetValue<PenButtonExtensionType>(PenButtonExtensionType.None); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// ユーザー設定:文字認識
        /// </summary>
        [SettingsPropertyPackage("CharRecognition")]
        public sealed class CharRecognitionPackage : SettingModelPropertyPackage
        {
            internal CharRecognitionPackage()
                : base(false)
            {
            }

            /// <summary>
            /// 文字認識の言語(ロケールID、0:アプリケーションの言語)
            /// </summary>
            public int Language
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 文字の既定のフォント名
            /// </summary>
            public string DefaultFontFamilyName
            {
                get { return GetValue<string>(null); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 文字の既定のフォントサイズ(0以下:起動時に初期サイズにする)
            /// </summary>
            public int DefaultFontSize
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 文字の既定の色
            /// </summary>
            public Color DefaultFontColor
            {
                get { return GetValue<Color>(Colors.Black); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 文字の既定のスタイル
            /// </summary>
            public System.Drawing.FontStyle DefaultFontStyle
            {
                get { return GetValue<System.Drawing.FontStyle>(System.Drawing.FontStyle.Regular); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// ユーザー設定:文字入力(ペンのインデックス 0:ペン以外 1～4:ペン で引く)
        /// </summary>
        [SettingsPropertyPackage("TextInsert")]
        public sealed class TextInsertPackage : SettingModelPropertyPackage
        {
            internal TextInsertPackage()
                : base(false)
            {
            }

            /// <summary>
            /// ペンごとの最後に使ったフォント名
            /// </summary>
            public string[] LastFontFamilyName
            {
                get { return GetValue<string[]>(CreateArray(SettingModel.UserProperties.CharRecognition.DefaultFontFamilyName)); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ペンごとの最後に使ったフォントサイズ
            /// </summary>
            public int[] LastFontSize
            {
                get { return GetValue<int[]>(CreateArray(SettingModel.UserProperties.CharRecognition.DefaultFontSize)); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ペンごとの最後に使った文字の色
            /// </summary>
            public Color[] LastFontColor
            {
                get { return GetValue<Color[]>(CreateArray(SettingModel.UserProperties.CharRecognition.DefaultFontColor)); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ペンごとの最後に使った文字のスタイル
            /// </summary>
            public System.Drawing.FontStyle[] LastFontStyle
            {
                get { return GetValue<System.Drawing.FontStyle[]>(CreateArray(SettingModel.UserProperties.CharRecognition.DefaultFontStyle)); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ペンのインデックスの数
            /// </summary>
            public const int PEN_INDEX_COUNT = 5;

            /// <summary>
            /// 全てのペンに同じ値を持つ配列を作る
            /// </summary>
            static T[] CreateArray<T>(T value)
            {
                var array = new T[PEN_INDEX_COUNT];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = value;
                }
                return array;
            }
        }

        /// <summary>
        /// ユーザー設定:現在の表示
        /// </summary>
        public sealed class CurrentPackage
        {
            internal CurrentPackage()
            {
            }

            /// <summary>
            /// 現在のCUD表示(再起動で一時的に指定された値、無ければ全般の設定)
            /// </summary>
            public bool IsCudEnabled
            {
                get { return SettingModel.UserProperties.Temporary.IsCudEnabled ?? SettingModel.UserProperties.General.IsCudEnabled; }
            }
        }

        /// <summary>
        /// ユーザー設定:再起動をまたぐ一時的な値
        /// </summary>
        [SettingsPropertyPackage("Temporary")]
        public sealed class TemporaryPackage : SettingModelPropertyPackage
        {
            internal TemporaryPackage()
                : base(false)
            {
            }

            /// <summary>
            /// 再起動後に開くプロジェクトファイル
            /// </summary>
            public string ProjectFilePath
            {
                get { return GetValue<string>(null); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 再起動後のCUD表示(null:全般の設定に従う)
            /// </summary>
            public bool? IsCudEnabled
            {
                get { return GetValue<bool?>(null); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// ユーザー設定:メニューの状態
        /// </summary>
        [SettingsPropertyPackage("Menu")]
        public sealed class MenuPackage
        {
            private readonly WhiteBoardPackage _whiteBoard = new WhiteBoardPackage();
            private readonly PowerPointPackage _powerPoint = new PowerPointPackage();
            private readonly DesktopPackage _desktop = new DesktopPackage();

            internal MenuPackage()
            {
            }

            public WhiteBoardPackage WhiteBoard
            {
                get { return _whiteBoard; }
            }

            public PowerPointPackage PowerPoint
            {
                get { return _powerPoint; }
            }

            public DesktopPackage Desktop
            {
                get { return _desktop; }
            }

            /// <summary>
            /// ホワイトボードのメニュー
            /// </summary>
            [SettingsPropertyPackage("WhiteBoard")]
            public sealed class WhiteBoardPackage : SettingModelPropertyPackage
            {
                internal WhiteBoardPackage()
                    : base(false)
                {
                }

                /// <summary>
                /// 左メニューを開いている
                /// </summary>
                public bool IsLeftMenuOpen
                {
                    get { return GetValue<bool>(false); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 右メニューを開いている
                /// </summary>
                public bool IsRightMenuOpen
                {
                    get { return GetValue<bool>(false); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 左メニュータブを開いている
                /// </summary>
                public bool IsLeftMenuTabOpen
                {
                    get { return GetValue<bool>(false); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 右メニュータブを開いている
                /// </summary>
                public bool IsRightMenuTabOpen
                {
                    get { return GetValue<bool>(false); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 左メニューの位置(-1:既定の位置)
                /// </summary>
                public int LeftMenuPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 右メニューの位置(-1:既定の位置)
                /// </summary>
                public int RightMenuPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 左メニュータブの位置(-1:既定の位置)
                /// </summary>
                public int LeftMenuTabPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 右メニュータブの位置(-1:既定の位置)
                /// </summary>
                public int RightMenuTabPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 背景メニューの上端の位置(-1:既定の位置)
                /// </summary>
                public int BackgroundMenuTopPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 背景メニューの左端の位置(-1:既定の位置)
                /// </summary>
                public int BackgroundMenuLeftPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }
            }

            /// <summary>
            /// PowerPointモードのメニュー
            /// </summary>
            [SettingsPropertyPackage("PowerPoint")]
            public sealed class PowerPointPackage : SettingModelPropertyPackage
            {
                internal PowerPointPackage()
                    : base(false)
                {
                }

                /// <summary>
                /// 左メニューを開いている
                /// </summary>
                public bool IsLeftMenuOpen
                {
                    get { return GetValue<bool>(false); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 右メニューを開いている
                /// </summary>
                public bool IsRightMenuOpen
                {
                    get { return GetValue<bool>(false); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 左メニュータブを開いている
                /// </summary>
                public bool IsLeftMenuTabOpen
                {
                    get { return GetValue<bool>(false); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 右メニュータブを開いている
                /// </summary>
                public bool IsRightMenuTabOpen
                {
                    get { return GetValue<bool>(false); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 左メニューの位置(-1:既定の位置)
                /// </summary>
                public int LeftMenuPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 右メニューの位置(-1:既定の位置)
                /// </summary>
                public int RightMenuPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 左メニュータブの位置(-1:既定の位置)
                /// </summary>
                public int LeftMenuTabPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }

                /// <summary>
                /// 右メニュータブの位置(-1:既定の位置)
                /// </summary>
                public int RightMenuTabPosition
                {
                    get { return GetValue<int>(-1); }
                    set { SetValue(value); }
                }
            }

            /// <summary>
            /// デスクトップモードのメニュー
            /// </summary>
            [SettingsPropertyPackage("Desktop")]
            public sealed class DesktopPackage : SettingModelPropertyPackage
            {
                internal DesktopPackage()
                    : base(false)
                {
                }

                /// <summary>
                /// デスクトップメニューの位置
                /// </summary>
                public DrawingMenuPosition MenuPosition
                {
                    get { return GetValue<DrawingMenuPosition>(DrawingMenuPosition.Right); }
                    set { SetValue(value); }
                }
            }
        }

        /// <summary>
        /// ユーザー設定:その他
        /// </summary>
        [SettingsPropertyPackage("Miscellaneous")]
        public sealed class MiscellaneousPackage : SettingModelPropertyPackage
        {
            internal MiscellaneousPackage()
                : base(false)
            {
            }

            /// <summary>
            /// 起動時に使用許諾契約書を表示する
            /// </summary>
            public bool ShowEULA
            {
                get { return GetValue<bool>(true); }
                set { SetValue(value); }
            }

            /// <summary>
            /// アプリケーションの実行ファイルのパス
            /// </summary>
            public string ApplicationPath
            {
                get { return GetValue<string>(null); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// ユーザー設定:録画
        /// </summary>
        [SettingsPropertyPackage("MovieRecording")]
        public sealed class MovieRecordingPackage : SettingModelPropertyPackage
        {
            internal MovieRecordingPackage()
                : base(false)
            {
            }

            /// <summary>
            /// 録画ファイルの保存先フォルダ
            /// </summary>
            public string DocumentDirectoryPath
            {
                get { return GetValue<string>(null); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 録画ファイルの形式
            /// </summary>
            public MovieFileType FileType
            {
                get { return GetValue<MovieFileType>(MovieFileType.WMV); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 録画品質
            /// </summary>
            public MovieQuality Quality
            {
                get { return GetValue<MovieQuality>(MovieQuality.Default); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 音声を録音する
            /// </summary>
            public bool IsAudioRecording
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 録画メニューを折りたたむ
            /// </summary>
            public bool IsCollapsedRecordMenu
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }
        }
    }
}
