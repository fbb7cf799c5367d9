/*
 * The pen and touch monitor service as the windows, menus and dialogs see it. They obtain it from
 * ServiceProvider under PenTouchMonitor.NAME, subscribe to its events, register their windows and
 * start or stop it; PenTouchMonitor is the implementation.
 */
using System;
using System.Windows.Forms;
using WpfApplicationFramework.Service;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// ペン・タッチ入力の監視サービス
    /// </summary>
    public interface IPenTouchMonitor : IService, IDisposable
    {
        /// <summary>
        /// TouchDown イベント (raised on a polling thread)
        /// </summary>
        event PenTouchEventHandler TouchDown;

        /// <summary>
        /// TouchUp イベント (raised on a polling thread)
        /// </summary>
        event PenTouchEventHandler TouchUp;

        /// <summary>
        /// TouchMove イベント (raised on a polling thread)
        /// </summary>
        event PenTouchEventHandler TouchMove;

        /// <summary>
        /// Mouse Wheel イベント
        /// </summary>
        event MouseWheelEventHandler MouseWheel;

        /// <summary>
        /// Manipulate イベント
        /// </summary>
        event ManipulateEventHandler Manipulate;

        /// <summary>
        /// Gesture イベント
        /// </summary>
        event GestureEventHandler Gesture;

        /// <summary>
        /// タッチパネルの入力を無視するか否かを示す値を取得／設定します。
        /// </summary>
        bool IgnorePenTouch { get; set; }

        /// <summary>
        /// データの監視を開始します。
        /// </summary>
        void StartMonitoring();

        /// <summary>
        /// データの監視を終了します。
        /// </summary>
        void StopMonitoring();

        /// <summary>
        /// Registers a window for touch input, with manipulation support when manipulation is true.
        /// </summary>
        bool RegsterTouchWindow(IWin32Window window, bool manipulation);

        /// <summary>
        /// Unregisters a window registered with RegsterTouchWindow.
        /// </summary>
        void UnregsterTouchWindow(IWin32Window window);

        /// <summary>
        /// Registers a window for the given gestures.
        /// </summary>
        bool RegsterGestureWindow(IWin32Window window, GestureType gestureTypes);

        /// <summary>
        /// Unregisters a window registered with RegsterGestureWindow.
        /// </summary>
        void UnregsterGestureWindow(IWin32Window window);

        /// <summary>
        /// スクリーンサイズと方向を取得します。
        /// </summary>
        ScreenInfo GetScreenInfo();

        /// <summary>
        /// スクリーンサイズと方向を設定します。
        /// </summary>
        void SetScreenInfo(ScreenInfo screenInfo);

        /// <summary>
        /// 現在の各フラグを取得します。
        /// </summary>
        PenTouchMonitorFlags GetFlags();

        /// <summary>
        /// 各フラグを設定します。
        /// </summary>
        void SetFlags(PenTouchMonitorFlags flags);

        /// <summary>
        /// 滑らかプレッシャー変換テーブルを読み込みます。
        /// </summary>
        void LoadPressureConvertionTable(string fileName);

        /// <summary>
        /// 滑らかプレッシャー変換テーブルをクリアします。
        /// </summary>
        void ClearPressureConvertionTable();

        /// <summary>
        /// PBアダプタのバージョンを取得します。
        /// </summary>
        bool TryGetPBAdapterVersion(uint productId, out ushort version, ushort? usagePage = null, ushort? usage = null);
    }
}
