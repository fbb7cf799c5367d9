//------------------------------------------------------------------------------
// アプリケーション設定(WhiteBoard35.exe.config の applicationSettings/WhiteBoard.Properties.Settings)。
// 既定値は設定ファイル(Settings.config)と同じ値。
//------------------------------------------------------------------------------

namespace WhiteBoard.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// 表示言語のロケールID(0:OSの表示言語)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LocaleID {
            get {
                return ((int)(this["LocaleID"]));
            }
        }
        
        /// <summary>
        /// ペンの最大数
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int MaxPenCount {
            get {
                return ((int)(this["MaxPenCount"]));
            }
        }
        
        /// <summary>
        /// ページの最大数
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int MaxPageCount {
            get {
                return ((int)(this["MaxPageCount"]));
            }
        }
        
        /// <summary>
        /// 元に戻せる操作の最大数
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public int MaxEditHistoryCount {
            get {
                return ((int)(this["MaxEditHistoryCount"]));
            }
        }
        
        /// <summary>
        /// ストローク自動グループ化の開始時間[ms]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int AutoStrokeGroupingTimeout {
            get {
                return ((int)(this["AutoStrokeGroupingTimeout"]));
            }
        }
        
        /// <summary>
        /// ストローク自動グループ化の距離[pixel]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int AutoStrokeGroupingDistance {
            get {
                return ((int)(this["AutoStrokeGroupingDistance"]));
            }
        }
        
        /// <summary>
        /// カーソルを隠すまでの時間[ms]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3000")]
        public int CursorHideTimeout {
            get {
                return ((int)(this["CursorHideTimeout"]));
            }
        }
        
        /// <summary>
        /// メニュータブを隠すまでの時間[ms]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3000")]
        public int MenuTabHideTimeout {
            get {
                return ((int)(this["MenuTabHideTimeout"]));
            }
        }
        
        /// <summary>
        /// メニュータブを隠した時に表示する幅[pixel]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8")]
        public int MenuTabShowWidth {
            get {
                return ((int)(this["MenuTabShowWidth"]));
            }
        }
        
        /// <summary>
        /// フェードを始めるまでの時間[ms]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3000")]
        public int FadeDelayTime {
            get {
                return ((int)(this["FadeDelayTime"]));
            }
        }
        
        /// <summary>
        /// フェードで1回に減らすアルファ値
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int ReducingAlphaValueRange {
            get {
                return ((int)(this["ReducingAlphaValueRange"]));
            }
        }
        
        /// <summary>
        /// 文字の初期フォントサイズ
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("48")]
        public int InitialFontSize {
            get {
                return ((int)(this["InitialFontSize"]));
            }
        }
        
        /// <summary>
        /// ウィンドウ選択の待ち時間[s](0:無制限)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int CaptureWindowSelectionTimeout {
            get {
                return ((int)(this["CaptureWindowSelectionTimeout"]));
            }
        }
        
        /// <summary>
        /// 色ボタンのツールチップを表示するまでの時間[ms]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int ColorButtonTooltipInterval {
            get {
                return ((int)(this["ColorButtonTooltipInterval"]));
            }
        }
        
        /// <summary>
        /// ジェスチャー判定の時間[ms]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300")]
        public int ManipulationCheckTimeout {
            get {
                return ((int)(this["ManipulationCheckTimeout"]));
            }
        }
        
        /// <summary>
        /// サムネイル一覧のスクロールボタンのリピート間隔(×50ms)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int PageThumbnailScrollRepeatInterval {
            get {
                return ((int)(this["PageThumbnailScrollRepeatInterval"]));
            }
        }
        
        /// <summary>
        /// サムネイル一覧のドラッグ中のスクロール間隔[ms]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public int PageThumbnailDragScrollInterval {
            get {
                return ((int)(this["PageThumbnailDragScrollInterval"]));
            }
        }
        
        /// <summary>
        /// 筆圧描画の完了待ち時間[ms](0以下:待たない)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PressureDrawingCompleteTimeout {
            get {
                return ((int)(this["PressureDrawingCompleteTimeout"]));
            }
        }
        
        /// <summary>
        /// 筆圧のレベル数
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public int PenPressureLevel {
            get {
                return ((int)(this["PenPressureLevel"]));
            }
        }
        
        /// <summary>
        /// 録画に必要な空き容量[byte]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1073741824")]
        public long MovieRecordingMinFreeSpace {
            get {
                return ((long)(this["MovieRecordingMinFreeSpace"]));
            }
        }
        
        /// <summary>
        /// ストローク補正の係数
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double SmoothingCoefficient {
            get {
                return ((double)(this["SmoothingCoefficient"]));
            }
        }
        
        /// <summary>
        /// 鋭角部分のストローク補正率
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double SmoothingRateForAcuteAngle {
            get {
                return ((double)(this["SmoothingRateForAcuteAngle"]));
            }
        }
        
        /// <summary>
        /// 拡大率によるストローク補正率
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.1")]
        public double SmoothingRateForZoom {
            get {
                return ((double)(this["SmoothingRateForZoom"]));
            }
        }
        
        /// <summary>
        /// 筆圧使用時にストローク補正を行う拡大率
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double SmoothingEnabledRateForZoom {
            get {
                return ((double)(this["SmoothingEnabledRateForZoom"]));
            }
        }
        
        /// <summary>
        /// 筆圧による太さの係数
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double PenPressureThicknessCoefficient {
            get {
                return ((double)(this["PenPressureThicknessCoefficient"]));
            }
        }
        
        /// <summary>
        /// 筆圧反映係数
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double PressureFactorCoefficient {
            get {
                return ((double)(this["PressureFactorCoefficient"]));
            }
        }
        
        /// <summary>
        /// 拡大・縮小ボタンの倍率の刻み
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.25")]
        public double MagnificationStep1 {
            get {
                return ((double)(this["MagnificationStep1"]));
            }
        }
        
        /// <summary>
        /// ジェスチャーによる拡大・縮小の倍率の刻み
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.1")]
        public double MagnificationStep2 {
            get {
                return ((double)(this["MagnificationStep2"]));
            }
        }
        
        /// <summary>
        /// サムネイル一覧のドラッグ中のスクロール量の係数
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public double PageThumbnailDragScrollOffsetFactor {
            get {
                return ((double)(this["PageThumbnailDragScrollOffsetFactor"]));
            }
        }
        
        /// <summary>
        /// ジェスチャーでオブジェクトを選ぶ時の余白[pixel]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public double ObjectSelectionGestureMargin {
            get {
                return ((double)(this["ObjectSelectionGestureMargin"]));
            }
        }
        
        /// <summary>
        /// 回転ジェスチャーと判定する角度[度]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public float ManipulateRotationThreshold {
            get {
                return ((float)(this["ManipulateRotationThreshold"]));
            }
        }
        
        /// <summary>
        /// 縮小ジェスチャーと判定する倍率
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.9")]
        public float ManipulateScaleDownThreshold {
            get {
                return ((float)(this["ManipulateScaleDownThreshold"]));
            }
        }
        
        /// <summary>
        /// 拡大ジェスチャーと判定する倍率
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.1")]
        public float ManipulateScaleUpThreshold {
            get {
                return ((float)(this["ManipulateScaleUpThreshold"]));
            }
        }
        
        /// <summary>
        /// 移動ジェスチャーと判定する距離[pixel]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public float ManipulateTranslationThreshold {
            get {
                return ((float)(this["ManipulateTranslationThreshold"]));
            }
        }
        
        /// <summary>
        /// ページ切り替えジェスチャーと判定する距離[pixel]
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public float PageTransitionGestureThreshold {
            get {
                return ((float)(this["PageTransitionGestureThreshold"]));
            }
        }
        
        /// <summary>
        /// 手のひら消しゴムと判定する接触幅
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public float PalmEraserAreaWidth {
            get {
                return ((float)(this["PalmEraserAreaWidth"]));
            }
        }
        
        /// <summary>
        /// 手のひら消しゴムと判定する接触高さ
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public float PalmEraserAreaHeight {
            get {
                return ((float)(this["PalmEraserAreaHeight"]));
            }
        }
        
        /// <summary>
        /// 手のひら消しゴムと判定する接触面積
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3600")]
        public float PalmEraserAreaSize {
            get {
                return ((float)(this["PalmEraserAreaSize"]));
            }
        }
        
        /// <summary>
        /// 手のひら消しゴムの再描画範囲の幅
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public float PalmEraserInvalidateAreaWidth {
            get {
                return ((float)(this["PalmEraserInvalidateAreaWidth"]));
            }
        }
        
        /// <summary>
        /// 手のひら消しゴムの再描画範囲の高さ
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public float PalmEraserInvalidateAreaHeight {
            get {
                return ((float)(this["PalmEraserInvalidateAreaHeight"]));
            }
        }
        
        /// <summary>
        /// 筆圧の差分の閾値
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.1")]
        public float PressureFactorDifferenceThreshold {
            get {
                return ((float)(this["PressureFactorDifferenceThreshold"]));
            }
        }
        
        /// <summary>
        /// 筆圧の下限値
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.1")]
        public float PressureFactorLowerLimit {
            get {
                return ((float)(this["PressureFactorLowerLimit"]));
            }
        }
        
        /// <summary>
        /// 筆圧をそのまま太さに使う
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsDirectPressure {
            get {
                return ((bool)(this["IsDirectPressure"]));
            }
        }
        
        /// <summary>
        /// 不明なデバイスからのマウス入力を受け付ける
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableUnknownDeviceMouseInput {
            get {
                return ((bool)(this["EnableUnknownDeviceMouseInput"]));
            }
        }
        
        /// <summary>
        /// 手のひら消しゴムの判定を行う
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsEnableCheckPalmEraser {
            get {
                return ((bool)(this["IsEnableCheckPalmEraser"]));
            }
        }
        
        /// <summary>
        /// バージョン情報にペンアダプタのバージョンを表示する
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowPenAdapterVersion {
            get {
                return ((bool)(this["ShowPenAdapterVersion"]));
            }
        }
        
        /// <summary>
        /// 文字変換時のフォントサイズの一覧(「,」または空白区切り)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("24, 36, 48, 72, 96")]
        public string FontSizeList {
            get {
                return ((string)(this["FontSizeList"]));
            }
        }
        
        /// <summary>
        /// ペンアダプタのデバイスID(VID,PID;... 16進、既定の2種は常に含まれる)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PBPenAdapterDeviceIDs {
            get {
                return ((string)(this["PBPenAdapterDeviceIDs"]));
            }
        }
        
        /// <summary>
        /// タッチフレームのデバイスID(VID,PID;... 16進)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0x0FF1,0x0011")]
        public string TouchFrameDeviceIDs {
            get {
                return ((string)(this["TouchFrameDeviceIDs"]));
            }
        }
        
        /// <summary>
        /// 液晶黒板のデバイスID(VID,PID;... 16進)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0x093A,0x8002")]
        public string LFBDeviceIDs {
            get {
                return ((string)(this["LFBDeviceIDs"]));
            }
        }
        
        /// <summary>
        /// プロジェクターのデバイスID(VID,PID;... 16進)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0x1C4D,0x0203")]
        public string ProjectorDeviceIDs {
            get {
                return ((string)(this["ProjectorDeviceIDs"]));
            }
        }
        
        /// <summary>
        /// 手のひら消しゴムに対応するデバイスID(VID,PID;... 16進)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0x0FF1,0x0011")]
        public string PalmEraserSupportedDevice {
            get {
                return ((string)(this["PalmEraserSupportedDevice"]));
            }
        }
    }
}
