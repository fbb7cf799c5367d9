/*
 * Decides, per pen or touch event, whether the event should be ignored, using one shared instance
 * that keeps the recent history of each pen ID. IsIgnoreTouch throttles events for each pen and
 * event type so that at most one passes per 100 ms, and it also records every pen's latest event
 * in _touchLastInfo, which IsOtherPenDown then reads. IsIgnoreMultiTouch rejects finger touches
 * that land close to recent pen positions, both the ones recorded by IsIgnoreTouch in the per-type
 * dictionaries and its own 32-entry pen-move history. Its first check therefore depends on
 * IsIgnoreTouch having already been called for the pen events. Both IsIgnore methods update the
 * shared state under lockObj.
 */
using System;
using WhiteBoard.Model.Service;
using System.Windows.Media;

using System.Timers;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Drawing;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View
{
    /// <summary>
    /// タッチをチェックして、無視する必要があるかを判別するクラス。
    /// </summary>
    public class CheckTouchManager
    {
        /// <summary>
        /// ボタンのクリック判定の取りこぼし防止のタッチ無視判定の時間(ミリ秒)
        /// </summary>
        public const int BUTTON_CLICK_IGNORE_INTERVAL = 100;

        /// <summary>
        ///  <see cref="CheckTouchManager"/>のインスタンスを取得します。
        /// </summary>
        public static CheckTouchManager Instance
        {
            // Eagerly created at type load; every caller shares this instance and its
            // dictionaries.
            get { return _instance; }
        }
        private static readonly CheckTouchManager _instance = new CheckTouchManager();

        /// <summary>
        /// For each pen ID, the last event of that type. Location, Switch and EventType follow
        /// every call, but Timestamp only moves when an event is let through.
        /// </summary>
        Dictionary<PenID, CheckTouchInfo> _touchDownInfo = new Dictionary<PenID, CheckTouchInfo>();
        Dictionary<PenID, CheckTouchInfo> _touchUpInfo = new Dictionary<PenID, CheckTouchInfo>();
        Dictionary<PenID, CheckTouchInfo> _touchMoveInfo = new Dictionary<PenID, CheckTouchInfo>();
        /// <summary>
        /// Guards all dictionaries and the pen-move list inside IsIgnoreTouch and
        /// IsIgnoreMultiTouch.
        /// </summary>
        Object lockObj = new object();

        /// <summary>
        /// マルチタッチのチェック用
        /// </summary>
        Dictionary<PenID, CheckTouchInfo> _touchLastInfo = new Dictionary<PenID, CheckTouchInfo>();
        /// <summary>
        /// ペン移動位置の履歴
        /// </summary>
        List<CheckTouchInfo> _penMoveList = new List<CheckTouchInfo>();


        /// <summary>
        /// Private so that Instance is the only way to obtain the manager.
        /// </summary>
        private CheckTouchManager()
        {
        }

        /// <summary>
        /// 別のペンがタッチされているかを判別。ペンUPは、タッチしているとは認識しない
        /// </summary>
        /// <param name="e">読み取りデータ</param>
        /// <returns></returns>
        public bool IsOtherPenDown(PenTouchEventArgs e)
        {
            // Uses the latest event of each pen recorded by IsIgnoreTouch. It returns false when
            // nothing has been recorded yet, or when every other pen's last event was TouchUp.
            bool otherPenDown = false;
            foreach (CheckTouchInfo info in _touchLastInfo.Values)
            {
                if (info.PenID != e.PenID
                    && info.EventType != PenTouchEventType.TouchUp)
                {
                    otherPenDown = true;
                    break;
                }
            }
            return otherPenDown;
        }

        /// <summary>
        /// ボタンクリック判定補正用で無視すべき状態かを判別。
        /// 
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool IsIgnoreTouch(PenTouchEventArgs e)
        {
            // Starts as ignored, so only the two branches below can let an event through.
            bool isIgnore = true;
            CheckTouchInfo info;
            lock (lockObj)
            {
                Dictionary<PenID, CheckTouchInfo> targetDict = null;
                if (e.EventType == PenTouchEventType.TouchDown)
                {
                    targetDict = _touchDownInfo;
                }
                else if (e.EventType == PenTouchEventType.TouchUp)
                {
                    targetDict = _touchUpInfo;
                }
                else if (e.EventType == PenTouchEventType.TouchMove)
                {
                    targetDict = _touchMoveInfo;
                }
                else
                {
                    // Unknown event types are ignored and leave _touchLastInfo unchanged.
                    return true;
                }

                if (targetDict.TryGetValue(e.PenID, out info))
                {
                    info.Location = new Point(e.Location.X, e.Location.Y);
                    info.Switch = e.Switch;
                    info.EventType = e.EventType;
                    // Example: if the last passed TouchMove was at 1000, one at 1050 gives 1100 <=
                    // 1050, which is false, so it is ignored and the timestamp stays 1000. One at
                    // 1100 passes and becomes the new base.
                    if (info.Timestamp + BUTTON_CLICK_IGNORE_INTERVAL <= e.Timestamp)
                    {
                        info.Timestamp = e.Timestamp;
                        isIgnore = false;
                    }
                }
                else
                {
                    // The first event of a given type for a pen always passes.
                    info = new CheckTouchInfo(e.PenID)
                    {
                        Location = new Point(e.Location.X, e.Location.Y),
                        Switch = e.Switch,
                        Timestamp = e.Timestamp,
                        EventType = e.EventType,
                    };
                    targetDict.Add(info.PenID, info);
                    isIgnore = false;
                }

                // Whether the event was ignored or not, this records it as the pen's latest state
                // for IsOtherPenDown.
                if (!_touchLastInfo.TryGetValue(e.PenID, out info))
                {
                    info = new CheckTouchInfo(e.PenID);
                    _touchLastInfo.Add(info.PenID, info);
                }
                info.Location = new Point(e.Location.X, e.Location.Y);
                info.Switch = e.Switch;
                info.Timestamp = e.Timestamp;
                info.EventType = e.EventType;

            }
            return isIgnore;
        }

        /// <summary>
        /// マルチタッチ認識防止補正用で無視すべき状態かを判別。
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool IsIgnoreMultiTouch(PenTouchEventArgs e)
        {
            // Only finger touches (PenIDType.Touch) can be rejected here, apart from unknown event
            // types, which return true below.
            bool isIgnore = false;
            lock (lockObj)
            {
                Dictionary<PenID, CheckTouchInfo> targetDict = null;
                if (e.EventType == PenTouchEventType.TouchDown)
                {
                    targetDict = _touchDownInfo;
                }
                else if (e.EventType == PenTouchEventType.TouchUp)
                {
                    targetDict = _touchUpInfo;
                }
                else if (e.EventType == PenTouchEventType.TouchMove)
                {
                    targetDict = _touchMoveInfo;
                }
                else
                {
                    return true;
                }

                if (e.PenID.Type == PenIDType.Pen&& e.EventType == PenTouchEventType.TouchMove)
                {
                    // Keeps at most 32 pen moves by dropping the oldest before adding the new one.
                    if (_penMoveList.Count >= 32)
                    {
                        _penMoveList.RemoveAt(0);
                    }
                    CheckTouchInfo info = new CheckTouchInfo(e.PenID)
                    {
                        Location = new Point(e.Location.X, e.Location.Y),
                        Switch = e.Switch,
                        Timestamp = e.Timestamp,
                        EventType = e.EventType,
                    };
                    _penMoveList.Add(info);
                }
                if (e.PenID.Type == PenIDType.Touch)
                {
                    // Tolerances scale with the larger side of the primary screen. For 1920x1080,
                    // 1920 * 1.5 / 100 = 28.8, truncated to 28.
                    Rectangle desktop = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                    int radius = (desktop.Width > desktop.Height) ? desktop.Width : desktop.Height;
                    radius = (int)(radius * 1.5 / 100 );   // 画面サイズの最大値の 1.5% 以内
                    // Compares against pen entries in the dictionary for the same event type, so a
                    // touch down is matched with pen downs. The test is a square box: both axis
                    // distances must be strictly below radius.
                    foreach (KeyValuePair<PenID, CheckTouchInfo> pair in targetDict)
                    {
                        // 15秒以内
                        if (pair.Value.PenID.Type == PenIDType.Pen && e.Timestamp - pair.Value.Timestamp <= 15000)
                        {
                            if (Math.Abs(pair.Value.Location.X - e.Location.X) < radius
                                && Math.Abs(pair.Value.Location.Y - e.Location.Y) < radius)
                            {
                                isIgnore = true;
                                break;
                            }
                        }
                    }
                    // Second, wider box; for 1920x1080, 1920 * 2.5 / 100 = 48.
                    radius = (int)(Math.Max(desktop.Width, desktop.Height) * 2.5 / 100);   // 画面サイズの最大値の 2.5% 以内
                    if (!isIgnore)
                    {
                        // Runs only when the first check found no match, and tests against the
                        // recorded pen-move trail within the same 15000-unit window.
                        foreach (CheckTouchInfo info in _penMoveList)
                        {
                            // 15秒以内
                            if (e.Timestamp - info.Timestamp <= 15000)
                            {
                                if (Math.Abs(info.Location.X - e.Location.X) < radius
                                    && Math.Abs(info.Location.Y - e.Location.Y) < radius)
                                {
                                    isIgnore = true;
                                    break;
                                }
                            }
                        }
                    }
                }

            }

            return isIgnore;
        }

        /// <summary>
        /// <see cref="CheckTouchManager"/>クラスで使用するタッチの情報
        /// </summary>
        public class CheckTouchInfo
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="penId">ペンID</param>
            public CheckTouchInfo(PenID penId)
            {
                // PenID is fixed at construction; the other fields are overwritten freely by the
                // manager.
                PenID = penId;
            }

            /// <summary>
            /// ペンIDを取得
            /// </summary>
            public PenID PenID { get; private set; }

            /// <summary>
            /// 位置情報
            /// </summary>
            public System.Drawing.Point Location { get; set; }
            /// <summary>
            /// スイッチオンの状態 0はオープン、非0はオンを示す
            /// </summary>
            public uint Switch { get; set; }
            /// <summary>
            /// 呼び出されたときのシステム時刻
            /// </summary>
            public int Timestamp { get; set; }
            /// <summary>
            /// ペンの読み取りイベント
            /// </summary>
            public PenTouchEventType EventType { get; set; }

        }

    }
}
