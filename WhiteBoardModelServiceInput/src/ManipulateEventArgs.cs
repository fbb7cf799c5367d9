/*
 * Carries one manipulation event to managed handlers: position, per-event deltas, and running
 * totals for translation, scale, expansion and rotation. The internal constructor copies a native
 * InputMonitorWrapper.ManipulationEvent field by field. The public parameterless one leaves every
 * property at its default for callers to set.
 */
using System;
using System.Drawing;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// マニピュレーションイベントの情報を格納する
    /// </summary>
    public class ManipulateEventArgs : System.EventArgs
    {
        /// <summary>
        /// Leaves EventType, WindowHandle and all values at their defaults (zero, IntPtr.Zero,
        /// empty points), so code building an event by hand must set what it needs.
        /// </summary>
        public ManipulateEventArgs()
        {
        }
        /// <summary>
        /// 指定されたイベントでManipulateEventArgsを初期化
        /// </summary>
        /// <param name="ev">インプットタッチ情報クラスから発行されたイベントオブジェクト</param>
        internal ManipulateEventArgs(InputMonitorWrapper.ManipulationEvent ev)
        {
            // Each X/Y float pair in the native event becomes one PointF. Every other value is
            // copied as it is, except dwTimestamp, which is cast to int.
            EventType = (ManipulationEventType)ev.nEventType;
            WindowHandle = ev.hWnd;
            Location = new PointF(ev.fX, ev.fY);
            TranslationDelta = new PointF(ev.fTranslationDeltaX, ev.fTranslationDeltaY);
            ScaleDelta = ev.fScaleDelta;
            ExpansionDelta = ev.fExpansionDelta;
            RotationDelta = ev.fRotationDelta;
            CumulativeTranslation = new PointF(ev.fCumulativeTranslationX, ev.fCumulativeTranslationY);
            CumulativeScale = ev.fCumulativeScale;
            CumulativeExpansion = ev.fCumulativeExpansion;
            CumulativeRotation = ev.fCumulativeRotation;
            Timestamp = (int)ev.dwTimestamp;
        }

        #region プロパティ
        /// <summary>
        /// タッチイベント発生の状態を取得または設定
        /// </summary>
        public ManipulationEventType EventType { get; set; }

        /// <summary>
        /// 操作を監視する対象ウィンドウハンドル
        /// </summary>
        public IntPtr WindowHandle { get; set; }

        /// <summary>
        /// 入力座標の中心位置
        /// </summary>
        public PointF Location { get; set; }

        /// <summary>
        /// 横および縦軸に沿った移動量
        /// </summary>
        public PointF TranslationDelta { get; set; }

        /// <summary>
        /// 拡大率
        /// </summary>
        public float ScaleDelta { get; set; }

        /// <summary>
        /// ワイプ距離
        /// </summary>
        public float ExpansionDelta { get; set; }

        /// <summary>
        /// 回転角度
        /// </summary>
        public float RotationDelta { get; set; }

        /// <summary>
        /// 移動量
        /// </summary>
        public PointF CumulativeTranslation { get; set; }

        /// <summary>
        /// 拡大率
        /// </summary>
        public float CumulativeScale { get; set; }

        /// <summary>
        /// ワイプ距離
        /// </summary>
        public float CumulativeExpansion { get; set; }

        /// <summary>
        /// 回転角度
        /// </summary>
        public float CumulativeRotation { get; set; }

        /// <summary>
        /// メッセージ生成時刻を取得
        /// </summary>
        public int Timestamp { get; set; }

        #endregion
    }
}
