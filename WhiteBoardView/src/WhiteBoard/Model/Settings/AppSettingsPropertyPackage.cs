using WpfApplicationFramework.Model.Settings;

namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// アプリケーション設定(起動時にアプリケーションの設定ファイルと起動引数から設定され、保存されない)。
    /// <see cref="SettingModel.AppProperties"/>で参照する。
    /// </summary>
    [SettingsPropertyPackage("AppSettings")]
    public sealed class AppSettingsPropertyPackage
    {
        private readonly GeneralPackage _general = new GeneralPackage();
        private readonly PenPackage _pen = new PenPackage();
        private readonly CharRecognitionPackage _charRecognition = new CharRecognitionPackage();
        private readonly MovieRecordingPackage _movieRecording = new MovieRecordingPackage();
        private readonly FadePackage _fade = new FadePackage();

        internal AppSettingsPropertyPackage()
        {
        }

        public GeneralPackage General
        {
            get { return _general; }
        }

        public PenPackage Pen
        {
            get { return _pen; }
        }

        public CharRecognitionPackage CharRecognition
        {
            get { return _charRecognition; }
        }

        public MovieRecordingPackage MovieRecording
        {
            get { return _movieRecording; }
        }

        public FadePackage Fade
        {
            get { return _fade; }
        }

        /// <summary>
        /// アプリケーション設定:全般
        /// </summary>
        [SettingsPropertyPackage("General")]
        public sealed class GeneralPackage : SettingModelPropertyPackage
        {
            internal GeneralPackage()
                : base(true)
            {
            }

            /// <summary>
            /// アプリケーションの言語(ロケールID)
            /// </summary>
            public int AppLocaleID
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ペンの最大数
            /// </summary>
            public int MaxPenCount
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ページの最大数
            /// </summary>
            public int MaxPageCount
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 元に戻せる操作の最大数
            /// </summary>
            public int MaxEditHistoryCount
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 背景色を透明にする(起動引数 /t)
            /// </summary>
            public bool IsBackColorTransparent
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 起動引数で指定された起動直後のモード(null:ユーザー設定に従う)
            /// </summary>
            public AppStartupMode? StartupMode
            {
                get { return GetValue<AppStartupMode?>(null); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ストローク自動グループ化の開始時間[ms]
            /// </summary>
            public int AutoStrokeGroupingTimeout
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ストローク自動グループ化の距離
            /// </summary>
            public int AutoStrokeGroupingDistance
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// カーソルを隠すまでの時間[ms]
            /// </summary>
            public int CursorHideTimeout
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// メニュータブを隠すまでの時間[ms]
            /// </summary>
            public int MenuTabHideTimeout
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// メニュータブを隠した時に表示する幅
            /// </summary>
            public int MenuTabShowWidth
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ドライバーチェックでドライバーが見つかった
            /// </summary>
            public bool IsPSNDriverInstalled
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ペアリングツールのファイル名(アプリケーションのフォルダの親フォルダにある)
            /// </summary>
            public string PairingToolFileName
            {
                get { return GetValue<string>("PDPairingTool.exe"); }
                set { SetValue(value); }
            }

            /// <summary>
            /// アプリケーションデータのフォルダ名(%LOCALAPPDATA%の下)
            /// </summary>
            public string AppDataDirectoryName
            {
                get { return GetValue<string>("WhiteBoard"); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// アプリケーション設定:ペン
        /// </summary>
        [SettingsPropertyPackage("Pen")]
        public sealed class PenPackage : SettingModelPropertyPackage
        {
            internal PenPackage()
                : base(true)
            {
            }

            /// <summary>
            /// ストローク補正の係数
            /// </summary>
            public double SmoothingCoefficient
            {
                get { return GetValue<double>(0.0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 鋭角部分のストローク補正率
            /// </summary>
            public double SmoothingRateForAcuteAngle
            {
                get { return GetValue<double>(0.0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 拡大率によるストローク補正率
            /// </summary>
            public double SmoothingRateForZoom
            {
                get { return GetValue<double>(0.0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// ストローク補正を行う拡大率
            /// </summary>
            public double SmoothingEnabledRateForZoom
            {
                get { return GetValue<double>(0.0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 筆圧のレベル数
            /// </summary>
            public int PenPressureLevel
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 筆圧による太さの係数
            /// </summary>
            public double PenPressureThicknessCoefficient
            {
                get { return GetValue<double>(0.0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 筆圧反映係数
            /// </summary>
            public double PressureFactorCoefficient
            {
                get { return GetValue<double>(0.0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 筆圧をそのまま太さに使う
            /// </summary>
            public bool IsDirectPressure
            {
                get { return GetValue<bool>(false); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// アプリケーション設定:文字認識
        /// </summary>
        [SettingsPropertyPackage("CharRecognition")]
        public sealed class CharRecognitionPackage : SettingModelPropertyPackage
        {
            internal CharRecognitionPackage()
                : base(true)
            {
            }

            /// <summary>
            /// 文字認識できる言語(ロケールID)の一覧
            /// </summary>
            public int[] LanguageList
            {
                get { return GetValue<int[]>(new int[0]); }
                set { SetValue(value); }
            }

            /// <summary>
            /// 文字変換時のフォントサイズの一覧
            /// </summary>
            public int[] FontSizeList
            {
                get { return GetValue<int[]>(new int[0]); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// アプリケーション設定:録画
        /// </summary>
        [SettingsPropertyPackage("MovieRecording")]
        public sealed class MovieRecordingPackage : SettingModelPropertyPackage
        {
            internal MovieRecordingPackage()
                : base(true)
            {
            }

            /// <summary>
            /// 録画に必要な空き容量[byte]
            /// </summary>
            public long MinFreeSpace
            {
                get { return GetValue<long>(0L); }
                set { SetValue(value); }
            }
        }

        /// <summary>
        /// アプリケーション設定:フェード
        /// </summary>
        [SettingsPropertyPackage("Fade")]
        public sealed class FadePackage : SettingModelPropertyPackage
        {
            internal FadePackage()
                : base(true)
            {
            }

            /// <summary>
            /// フェードを始めるまでの時間[ms]
            /// </summary>
            public int FadeDelayTime
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }

            /// <summary>
            /// フェードで1回に減らすアルファ値
            /// </summary>
            public int ReducingAlphaValueRange
            {
                get { return GetValue<int>(0); }
                set { SetValue(value); }
            }
        }
    }
}
