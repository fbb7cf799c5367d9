/*
 * Turns native pen, touch, raw-input mouse, manipulation and gesture events into managed events.
 * StartMonitoring refreshes the device sets, installs a window-procedure hook, starts native
 * monitoring and launches two worker threads, or five when IsWindows7orLater reports true.
 * StopMonitoring sets the end flag and joins them all. Each worker drains a native buffer of up to
 * 10 events, filters it against the monitor flags and the shared device-id sets, and raises the
 * matching event. Touch, pen and gesture activity sets a timestamp window in which unknown-device
 * mouse input is dropped. Wheel events go through a queue to a separate thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;

using System.Windows.Forms;

using WpfApplicationFramework;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Service;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// ペンタッチ監視サービス
    /// </summary>
    [Service(NAME, Singleton = true)]
    public sealed class PenTouchMonitor : ServiceBase, IPenTouchMonitor
    {
        #region Const Fields

        /// <summary>サービス名</summary>
        /// <remarks>.NETリモーティングで使用するURIのパスにもなる</remarks>
        public const String NAME = "WhiteBoard.Model.Service.PenTouchMonitor";

        /// <summary>
        /// Device id given to ordinary mice and to devices with a negative id. All such mouse
        /// events then share one id, while recorded dongle devices keep their own.
        /// </summary>
        private const int DEFAULT_MOUSE_ID                 = 0x100;
        /// <summary>
        /// Milliseconds the raw-input thread sleeps after an unknown-device mouse-down before it
        /// reads the cursor position. The ignore-mouse timer puts _unknownMouseDelayTime back to
        /// this value.
        /// </summary>
        private const int UNKNOWN_MOUSE_DELAYTIME          = 150;

        #endregion Const Field Members

        #region Fields

        // 監視状態
        private Boolean _isMonitoring;
        // 監視スレッド
        private List<Thread> _monitorThreads;
        // スレッド終了フラグ
        private volatile bool _endThread;

        // 監視フラグ
        private volatile PenTouchMonitorFlags _monitorFlags;

        // フックヘルパー
        private Win32HookHelper _hook;

        // 筆圧変換テーブル
        private List<int[]> _pressureConvTbl = new List<int[]>();

        // アドインテンデント除外デバイス
        private HashSet<UInt64> _mouseExcusionDeviceIds = new HashSet<UInt64>();

        // ドングルマウスデバイス
        private HashSet<UInt64> _dongleMouseDeviceIds = new HashSet<UInt64>();

        // マウスイベント無視タイマー
        private System.Timers.Timer _ignoreMouseTimer;

        /// <summary>
        /// Unknown-device mouse events whose timestamp is below this value are dropped.
        /// SetIgnoreMouseEvent sets it to the latest touch, pen or gesture timestamp plus 200, and
        /// it starts at 0, so nothing is suppressed before the first such event.
        /// </summary>
        private long _lastTouchTime;

        // マウスホイールイベントキュー
        private Queue<MouseWheelEventArgs> _mouseWheelEventQeueu = new Queue<MouseWheelEventArgs>();

        // 不明マウス遅延時間
        private int _unknownMouseDelayTime = UNKNOWN_MOUSE_DELAYTIME;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal PenTouchMonitor()
        {
            // Starts false, so unknown-device mouse input is not suppressed by this switch until a
            // caller sets it.
            IgnorePenTouch = false;

            // Native monitoring is set up once here and released only in
            // OnDisposeUnmanagedResource, so Start and Stop can be called repeatedly in between.
            InputMonitorWrapper.Initialize();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// マネージリソースを解放する
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            // Stops and joins the worker threads and removes the hook before the base class
            // releases managed resources. StopMonitoring returns at once if monitoring is not
            // running.
            StopMonitoring();

            base.OnDisposeManagedResource();
        }

        /// <summary>
        /// アンマネージリソースを解放する
        /// </summary>
        protected override void OnDisposeUnmanagedResource()
        {
            // Pairs with the Initialize call in the constructor.
            InputMonitorWrapper.Uninitialize();

            base.OnDisposeUnmanagedResource();
        }

        /// <summary>
        /// 監視を開始する
        /// </summary>
        public void StartMonitoring()
        {
            try
            {
                lock (_lockObj)
                {
                    // Calling StartMonitoring while monitoring is already running does nothing.
                    // This keeps a second hook and a second set of threads from being created.
                    if (_isMonitoring)
                    {
                        return;
                    }
                    
                    // The device sets are rebuilt before any raw input flows. The first mouse
                    // events can then already be checked against the exclusion and dongle sets.
                    UpdateExcusionDeviceList();

                    // The hook calls HookProc for window messages. HookProc rebuilds the device
                    // sets when device nodes change while monitoring runs.
                    _hook = new Win32HookHelper(Win32HookHelper.HookType.CallWndProc, HookProc);

                    InputMonitorWrapper.RawInput_StartMonitoring();

                    // Multi-touch monitoring is started only when IsWindows7orLater reports true.
                    // The multi-touch, manipulation and gesture threads below follow the same
                    // test.
                    if (Environment.OSVersion.IsWindows7orLater())
                    {
                        InputMonitorWrapper.MultiTouch_StartMonitoring();
                    }

                    // Cleared before the threads start. Otherwise a flag left true by an earlier
                    // StopMonitoring would end each new loop at once.
                    _endThread = false;

                    // 監視スレッド開始
                    _monitorThreads = new List<Thread>();
                    // Raw input and wheel dispatch run on every OS. With the three threads added
                    // below, the list holds five threads when IsWindows7orLater is true and two
                    // otherwise.
                    _monitorThreads.Add(new Thread(RawInputMonitorThread));
                    _monitorThreads.Add(new Thread(MouseWheelEventMonitorThread));

                    if (Environment.OSVersion.IsWindows7orLater())
                    {
                        _monitorThreads.Add(new Thread(MultiTouchMonitorThread));
                        _monitorThreads.Add(new Thread(ManipulateMonitorThread));
                        _monitorThreads.Add(new Thread(GestureMonitorThread));
                    }

                    foreach (var thread in _monitorThreads)
                    {
                        thread.Start();
                    }

                    // Set only after every thread has started. If anything above throws, the flag
                    // stays false and a later call can retry.
                    _isMonitoring = true;
                }
            }
            catch (PenTouchMonitorException)
            {
                // On failure the hook is disposed so no window hook is left behind. Native
                // monitoring and any threads already started are not touched here.
                if (_hook != null)
                {
                    _hook.Dispose();
                    _hook = null;
                }

                throw;
            }
            catch (Exception ex)
            {
                if (_hook != null)
                {
                    _hook.Dispose();
                    _hook = null;
                }

                // Every other exception is wrapped with this method as the source. Callers
                // therefore only see PenTouchMonitorException.
                throw new PenTouchMonitorException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 監視を停止する
        /// </summary>
        public void StopMonitoring()
        {
            try
            {
                lock (_lockObj)
                {
                    if (!_isMonitoring)
                    {
                        return;
                    }

                    // The worker loops read this volatile flag on each pass and between events of
                    // a batch, so they leave after their current native call returns.
                    _endThread = true;

                    // Join blocks until every worker has left its loop. The native monitoring
                    // below is stopped only after no thread is still reading from it.
                    foreach (var thread in _monitorThreads)
                    {
                        thread.Join();
                    }
                    _monitorThreads = null;

                    // Both native monitors are stopped here, even when multi-touch monitoring was
                    // not started.
                    InputMonitorWrapper.RawInput_StopMonitoring();
                    InputMonitorWrapper.MultiTouch_StopMonitoring();

                    if (_hook != null)
                    {
                        _hook.Dispose();
                        _hook = null;
                    }

                    // Uses the same lock object the raw-input thread and the device-list methods
                    // use for both sets.
                    lock (_mouseExcusionDeviceIds)
                    {
                        _mouseExcusionDeviceIds.Clear();
                        _dongleMouseDeviceIds.Clear();
                    }

                    // Cleared last, so StartMonitoring can run again after a full stop.
                    _isMonitoring = false;
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// マルチタッチ監視するウィンドウを登録する
        /// </summary>
        /// <param name="window">マルチタッチウィンドウ</param>
        /// <param name="manipulation">
        /// True = マルチタッチと同時に <see cref="Manipulate"/> イベントも生成する
        /// False = <see cref="Manipulate"/> イベントは生成しない
        /// </param>
        /// <returns>
        /// True = マルチタッチ監視ウィンドウに追加成功
        /// False = マルチタッチ監視ウィンドウに追加失敗（既に登録済み）
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="window"/> が null です</exception>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public Boolean RegsterTouchWindow(IWin32Window window, Boolean manipulation)
        {
            try
            {
                lock (_lockObj)
                {
                    // A null window fails at window.Handle. That exception is caught below and
                    // wrapped into PenTouchMonitorException.
                    int result = InputMonitorWrapper.MultiTouch_RegisterWindow(window.Handle, manipulation);
                    if (result < 0)
                    {
                        throw new PenTouchMonitorException(
                            "MultiTouch_RegisterWindow() failed.", result, MethodBase.GetCurrentMethod());
                    }

                    // A negative native result has already thrown. The native result 0 becomes
                    // true, and any positive result becomes false; the method docs call that case
                    // an already registered window.
                    return result == 0;
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// マルチタッチ監視するウィンドウを解除する
        /// </summary>
        /// <param name="window">マルチタッチウィンドウ</param>
        /// <remarks>マルチタッチ監視ウィンドウに未登録なウィンドウの場合、何もしない</remarks>
        /// <exception cref="ArgumentNullException"><paramref name="window"/> が null です</exception>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public void UnregsterTouchWindow(IWin32Window window)
        {
            try
            {
                lock (_lockObj)
                {
                    int result = InputMonitorWrapper.MultiTouch_UnregisterWindow(window.Handle);
                    if (result < 0)
                    {
                        throw new PenTouchMonitorException(
                            "MultiTouch_UnregisterWindow() failed.", result, MethodBase.GetCurrentMethod());
                    }
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// ジェスチャー監視するウィンドウを登録する
        /// </summary>
        /// <param name="window">ジェスチャーウィンドウ</param>
        /// <param name="gestureTypes">ジェスチャー</param>
        /// <returns>
        /// True = ジェスチャー監視ウィンドウに追加成功
        /// False = ジェスチャー監視ウィンドウに追加失敗（既に登録済み）
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="window"/> が null です</exception>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public Boolean RegsterGestureWindow(IWin32Window window, GestureType gestureTypes)
        {
            // Records whether gesture monitoring was running, so the finally block restarts it
            // only in that case.
            Boolean gestureMonitoring = false;

            try
            {
                lock (_lockObj)
                {
                    // Gesture monitoring is paused while the window list changes. A result of 0
                    // means it had been running.
                    int result = InputMonitorWrapper.Gesture_StopMonitoring();
                    gestureMonitoring = (result == 0);

                    // The GestureType flags are passed to native code unchanged as a uint bit
                    // mask.
                    result = InputMonitorWrapper.Gesture_RegisterWindow(window.Handle, (uint)gestureTypes);
                    if (result < 0)
                    {
                        throw new PenTouchMonitorException(
                            "RegsterGestureWindow() failed.", result, MethodBase.GetCurrentMethod());
                    }

                    // The finally block runs after this return, so monitoring restarts before the
                    // caller gets the result.
                    return result == 0;
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                // Runs on success and on failure alike. A failed registration still leaves gesture
                // monitoring as it was before the call.
                if (gestureMonitoring)
                {
                    InputMonitorWrapper.Gesture_StartMonitoring();
                }
            }
        }

        /// <summary>
        /// ジェスチャー監視するウィンドウを解除する
        /// </summary>
        /// <param name="window">ジェスチャーウィンドウ</param>
        /// <remarks>ジェスチャー監視ウィンドウに未登録なウィンドウの場合、何もしない</remarks>
        /// <exception cref="ArgumentNullException"><paramref name="window"/> が null です</exception>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public void UnregsterGestureWindow(IWin32Window window)
        {
            // Same pause-and-restart pattern as RegsterGestureWindow.
            Boolean gestureMonitoring = false;

            try
            {
                lock (_lockObj)
                {
                    int result = InputMonitorWrapper.Gesture_StopMonitoring();
                    gestureMonitoring = (result == 0);

                    result = InputMonitorWrapper.Gesture_UnregisterWindow(window.Handle);
                    if (result < 0)
                    {
                        throw new PenTouchMonitorException(
                            "Gesture_UnregisterWindow() failed.", result, MethodBase.GetCurrentMethod());
                    }
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                if (gestureMonitoring)
                {
                    InputMonitorWrapper.Gesture_StartMonitoring();
                }
            }
        }

        /// <summary>
        /// 画面情報を取得する
        /// </summary>
        /// <returns>画面情報</returns>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public ScreenInfo GetScreenInfo()
        {
            try
            {
                lock (_lockObj)
                {
                    Rectangle bounds;
                    ScreenOrientation orientation;

                    // The native layer fills the screen bounds and orientation, which are wrapped
                    // in a ScreenInfo.
                    InputMonitorWrapper.RawInput_GetScreenInfo(out bounds, out orientation);

                    return new ScreenInfo(bounds, orientation);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 画面情報を設定する
        /// </summary>
        /// <param name="screenInfo">画面情報</param>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public void SetScreenInfo(ScreenInfo screenInfo)
        {
            try
            {
                lock (_lockObj)
                {
                    // A null screenInfo fails here and is wrapped into PenTouchMonitorException.
                    InputMonitorWrapper.RawInput_SetScreenInfo(
                        screenInfo.Bounds, screenInfo.Orientation);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 監視フラグを取得する
        /// </summary>
        /// <returns>監視フラグ</returns>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public PenTouchMonitorFlags GetFlags()
        {
            try
            {
                lock (_lockObj)
                {
                    return _monitorFlags;
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 監視フラグを設定する
        /// </summary>
        /// <param name="flags">監視フラグ</param>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public void SetFlags(PenTouchMonitorFlags flags)
        {
            try
            {
                lock (_lockObj)
                {
                    // The managed copy is stored first. The worker threads read _monitorFlags
                    // directly, so IgnorePenInput, IgnoreTouchInput and
                    // EnableUnknownDeviceMouseInput take effect without touching native state.
                    _monitorFlags = flags;

                    InputMonitorWrapper.MonitorFlags inputMonitorFlags;
                    // The current native flags are read and changed bit by bit. Native bits other
                    // than SingleTouch and ManipulationDisabled keep their values.
                    InputMonitorWrapper.MultiTouch_GetFlags(out inputMonitorFlags);

                    // Copies the SingleTouch bit onto the native flags. For example, if
                    // SingleTouch is clear in flags, the native SingleTouch bit is cleared even if
                    // it was set before.
                    if ((flags & PenTouchMonitorFlags.SingleTouch) != 0)
                    {
                        inputMonitorFlags |= InputMonitorWrapper.MonitorFlags.SingleTouch;
                    }
                    else
                    {
                        inputMonitorFlags &= ~InputMonitorWrapper.MonitorFlags.SingleTouch;
                    }

                    if ((flags & PenTouchMonitorFlags.ManipulationDisabled) != 0)
                    {
                        inputMonitorFlags |= InputMonitorWrapper.MonitorFlags.ManipulationDisabled;
                    }
                    else
                    {
                        inputMonitorFlags &= ~InputMonitorWrapper.MonitorFlags.ManipulationDisabled;
                    }

                    // Only SingleTouch and ManipulationDisabled are mirrored to native code. The
                    // remaining PenTouchMonitorFlags stay managed-only.
                    InputMonitorWrapper.MultiTouch_SetFlags(inputMonitorFlags);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// ファイルから筆圧変換テーブルを読み込む
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="fileName"/> が null です
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="fileName"/> が 空文字列（""）です
        /// </exception>
        /// <exception cref="DirectoryNotFoundException">
        /// <paramref name="fileName"/> のパスにあるファイルが存在しない
        /// </exception>
        /// <exception cref="FileNotFoundException">
        /// ファイルが存在しない
        /// </exception>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public void LoadPressureConvertionTable(String fileName)
        {
            try
            {
                lock (_lockObj)
                {
                    List<Int32[]> table = new List<Int32[]>();

                    // A missing file or directory surfaces as PenTouchMonitorException, because
                    // the catch below wraps every other exception.
                    using (StreamReader sr = new StreamReader(fileName))
                    {
                        while (!sr.EndOfStream)
                        {
                            // Each line is read as "threshold,value". Extra fields are ignored.
                            // For example, "120,90,x" gives {120, 90}.
                            String[] buf = sr.ReadLine().Split(',');
                            // Lines with fewer than two fields, including empty lines, are
                            // skipped. A non-numeric field makes int.Parse throw, and the existing
                            // table is then left unchanged.
                            if (2 <= buf.Length)
                            {
                                table.Add(new Int32[] {
                                    int.Parse(buf[0]),
                                    int.Parse(buf[1]),
                                });
                            }
                        }
                    }

                    // The table is replaced only after the whole file has parsed, so a bad file
                    // never leaves half a table in use.
                    SetPressureConvertionTable(table);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 筆圧変換テーブルをクリアする
        /// </summary>
        /// <exception cref="PenTouchMonitorException">
        /// 予期しないエラーが発生した
        /// </exception>
        public void ClearPressureConvertionTable()
        {
            try
            {
                // Passing null clears the table. The raw-input thread then leaves pressure values
                // unchanged.
                SetPressureConvertionTable(null);
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(
                    ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// PBアダプタのバージョンを取得する
        /// </summary>
        /// <param name="productId">製品ID</param>
        /// <param name="version">バージョン</param>
        /// <returns>True = 取得成功, False = 取得失敗</returns>
        public Boolean TryGetPBAdapterVersion(
            UInt32 productId, out UInt16 version, UInt16? usagePage, UInt16? usage)
        {
            // version is 0 on every false return, including when an exception is swallowed.
            version = 0;

            try
            {
                lock (_lockObj)
                {
                    // Looks up the HID device with the DeviceVendorID vendor, the given product id
                    // and the optional usage page and usage. A null result means no matching
                    // device.
                    HIDDeviceInfo info = PenTouchMonitorUtil.GetHIDDeviceInfo(
                        (UInt32)DeviceVendorID.Lorvolin, productId, usagePage, usage);

                    if (info == null)
                    {
                        return false;
                    }

                    // Only the low 16 bits of VersionNumber are kept. For example, 0x00010203
                    // gives 0x0203.
                    version = (UInt16)(info.VersionNumber & 0x0000FFFF);
                    return true;
                }
            }
            catch (Exception)
            {
                // Every error, including a PenTouchMonitorException, is reported as false rather
                // than thrown.
                return false;
            }
        }

        #endregion Public Methods
        
        #region CustomEvents

        // TouchDownイベント
        private PenTouchEventHandler m_TouchDown;
        /// <summary>
        /// TouchDownイベント
        /// </summary>
        public event PenTouchEventHandler TouchDown
        {
            add
            {
                PenTouchEventHandler prv;
                // Subscription is lock-free. The loop rebuilds the delegate from the value it read
                // and publishes it only if m_TouchDown still holds that value.
                PenTouchEventHandler cur = this.m_TouchDown;
                do
                {
                    prv = cur;
                    PenTouchEventHandler nxt = (PenTouchEventHandler)Delegate.Combine(prv, value);
                    // If another thread changed the field in between, CompareExchange returns the
                    // newer delegate. The loop then retries with it, so concurrent subscriptions
                    // are not lost.
                    cur = Interlocked.CompareExchange(ref this.m_TouchDown, nxt, prv);
                } while (cur != prv);
            }
            remove
            {
                PenTouchEventHandler prv;
                PenTouchEventHandler cur = this.m_TouchDown;
                do
                {
                    prv = cur;
                    PenTouchEventHandler nxt = (PenTouchEventHandler)Delegate.Remove(prv, value);
                    // Same retry pattern for removal. Removing a handler that was never added
                    // leaves the delegate as it was.
                    cur = Interlocked.CompareExchange(ref this.m_TouchDown, nxt, prv);
                } while (cur != prv);
            }
        }

        // TouchUpイベント
        private PenTouchEventHandler m_TouchUp;
        /// <summary>
        /// TouchUpイベント
        /// </summary>
        public event PenTouchEventHandler TouchUp
        {
            add
            {
                PenTouchEventHandler prv;
                PenTouchEventHandler cur = this.m_TouchUp;
                do
                {
                    prv = cur;
                    PenTouchEventHandler nxt = (PenTouchEventHandler)Delegate.Combine(prv, value);
                    // Same compare-and-retry subscription as TouchDown, applied to m_TouchUp.
                    cur = Interlocked.CompareExchange(ref this.m_TouchUp, nxt, prv);
                } while (cur != prv);
            }
            remove
            {
                PenTouchEventHandler prv;
                PenTouchEventHandler cur = this.m_TouchUp;
                do
                {
                    prv = cur;
                    PenTouchEventHandler nxt = (PenTouchEventHandler)Delegate.Remove(prv, value);
                    cur = Interlocked.CompareExchange(ref this.m_TouchUp, nxt, prv);
                } while (cur != prv);
            }
        }

        //TouchMoveイベント
        private PenTouchEventHandler m_TouchMove;
        /// <summary>
        /// TouchMoveイベント
        /// </summary>
        public event PenTouchEventHandler TouchMove
        {
            add
            {
                PenTouchEventHandler prv;
                PenTouchEventHandler cur = this.m_TouchMove;
                do
                {
                    prv = cur;
                    PenTouchEventHandler nxt = (PenTouchEventHandler)Delegate.Combine(prv, value);
                    // Same compare-and-retry subscription as TouchDown, applied to m_TouchMove.
                    cur = Interlocked.CompareExchange(ref this.m_TouchMove, nxt, prv);
                } while (cur != prv);
            }
            remove
            {
                PenTouchEventHandler prv;
                PenTouchEventHandler cur = this.m_TouchMove;
                do
                {
                    prv = cur;
                    PenTouchEventHandler nxt = (PenTouchEventHandler)Delegate.Remove(prv, value);
                    cur = Interlocked.CompareExchange(ref this.m_TouchMove, nxt, prv);
                } while (cur != prv);
            }
        }

        // MouseWheelイベント
        private MouseWheelEventHandler m_MouseWheel;
        /// <summary>
        /// MouseWheelイベント
        /// </summary>
        public event MouseWheelEventHandler MouseWheel
        {
            add
            {
                MouseWheelEventHandler prv;
                MouseWheelEventHandler cur = this.m_MouseWheel;
                do
                {
                    prv = cur;
                    MouseWheelEventHandler nxt = (MouseWheelEventHandler)Delegate.Combine(prv, value);
                    // Same compare-and-retry subscription, applied to m_MouseWheel.
                    cur = Interlocked.CompareExchange(ref this.m_MouseWheel, nxt, prv);
                } while (cur != prv);
            }
            remove
            {
                MouseWheelEventHandler prv;
                MouseWheelEventHandler cur = this.m_MouseWheel;
                do
                {
                    prv = cur;
                    MouseWheelEventHandler nxt = (MouseWheelEventHandler)Delegate.Remove(prv, value);
                    cur = Interlocked.CompareExchange(ref this.m_MouseWheel, nxt, prv);
                } while (cur != prv);
            }
        }

        // Manipulateイベント
        private ManipulateEventHandler m_Manipulate;
        /// <summary>
        /// Manipulateイベント
        /// </summary>
        public event ManipulateEventHandler Manipulate
        {
            add
            {
                ManipulateEventHandler prv;
                ManipulateEventHandler cur = this.m_Manipulate;
                do
                {
                    prv = cur;
                    ManipulateEventHandler nxt =
                        (ManipulateEventHandler)Delegate.Combine(prv, value);
                    // Same compare-and-retry subscription, applied to m_Manipulate.
                    cur = Interlocked.CompareExchange(ref this.m_Manipulate, nxt, prv);
                } while (cur != prv);
            }
            remove
            {
                ManipulateEventHandler prv;
                ManipulateEventHandler cur = this.m_Manipulate;
                do
                {
                    prv = cur;
                    ManipulateEventHandler nxt =
                        (ManipulateEventHandler)Delegate.Remove(prv, value);
                    cur = Interlocked.CompareExchange(ref this.m_Manipulate, nxt, prv);
                } while (cur != prv);
            }
        }

        // Gestureイベント
        private GestureEventHandler m_Gesture;
        /// <summary>
        /// Gestureイベント
        /// </summary>
        public event GestureEventHandler Gesture
        {
            add
            {
                GestureEventHandler prv;
                GestureEventHandler cur = this.m_Gesture;
                do
                {
                    prv = cur;
                    GestureEventHandler nxt = (GestureEventHandler)Delegate.Combine(prv, value);
                    // Same compare-and-retry subscription, applied to m_Gesture.
                    cur = Interlocked.CompareExchange(ref this.m_Gesture, nxt, prv);
                } while (cur != prv);
            }
            remove
            {
                GestureEventHandler prv;
                GestureEventHandler cur = this.m_Gesture;
                do
                {
                    prv = cur;
                    GestureEventHandler nxt = (GestureEventHandler)Delegate.Remove(prv, value);
                    cur = Interlocked.CompareExchange(ref this.m_Gesture, nxt, prv);
                } while (cur != prv);
            }
        }
        #endregion CustomEvents

        #region Private Methods

        /// <summary>
        /// Read only by the raw-input thread. When true, unknown-device mouse events are dropped.
        /// </summary>
        public Boolean IgnorePenTouch
        {
            get;
            set;
        }

        /// <summary>
        /// 筆圧変換テーブルをセットする
        /// </summary>
        /// <param name="table">筆圧変換テーブル</param>
        public void SetPressureConvertionTable(IList<Int32[]> table)
        {
            lock (_lockObj)
            {
                // Locks the list object itself, the same lock the raw-input thread takes while
                // converting pressure. A swap can never be seen half done.
                lock (_pressureConvTbl)
                {
                    // 前の変換テーブルをクリア
                    _pressureConvTbl.Clear();

                    // 新しい変換テーブルをセット
                    if (table != null)
                    {
                        foreach (Int32[] item in table)
                        {
                            // Each row is cloned, so later changes to the caller's arrays do not
                            // affect the table in use. The lookup reads two entries per row and
                            // stops at the first threshold above the pressure, so rows are meant
                            // to be in ascending threshold order.
                            _pressureConvTbl.Add((Int32[])item.Clone());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RawInput監視スレッド
        /// </summary>
        private void RawInputMonitorThread()
        {
            // One buffer of 10 entries is reused for every native read. The count returned says
            // how many entries are valid.
            var events = new InputMonitorWrapper.RawInputEvent[10];
            while (!_endThread)
            {
                try
                {
                    // Reads up to 10 pending raw-input events. The inner loop also checks
                    // _endThread, so a stop request stops a batch part way.
                    var count = (int)InputMonitorWrapper.RawInput_GetEvent(events, 10);
                    for (int i = 0; 
                        i < count && !_endThread; 
                        i++)
                    {
                        InputMonitorWrapper.RawInputEvent evt = events[i];

                        // The Mask bits select the event family. Mouse and pen events are filtered
                        // here, while other families go straight on to pressure conversion and
                        // dispatch.
                        if ((evt.nEventType & InputMonitorWrapper.RawInputEventType.Mask) 
                            == InputMonitorWrapper.RawInputEventType.Mouse)
                        {
                            // A mouse event with no device handle or a negative device id is
                            // treated as an unknown device. It is processed only when
                            // EnableUnknownDeviceMouseInput is set, IgnorePenTouch is false, and
                            // the timestamp is not inside the window set by recent touch, pen or
                            // gesture input.
                            if (
                                ((evt.SourceDevice.hDevice == IntPtr.Zero) ||
                                (evt.nDeviceID < 0)))
                            {
                                // 不明マウスはタッチボードドングルなので有効オプションがある場合のみ処理
                                if ((_monitorFlags & PenTouchMonitorFlags.EnableUnknownDeviceMouseInput) == 0 || 
                                    IgnorePenTouch ||
                                    _lastTouchTime > evt.dwTimestamp)
                                {
                                    continue;
                                }

                                // WM_MOUSE系の更新を待つためウェイト
                                if (evt.nEventType == InputMonitorWrapper.RawInputEventType.MouseDown)
                                {
                                    Thread.Sleep(
                                        _unknownMouseDelayTime > 0 ? _unknownMouseDelayTime : 50);

                                    // The event location is replaced with the cursor position read
                                    // after the sleep.
                                    POINT wk = new POINT();
                                    GetCursorPos(out wk);
                                    evt.lLocationX = wk.X;
                                    evt.lLocationY = wk.Y;
                                }

                                // WM_TOUCHDOWNとWM_MOUSEDOWNの混在を防ぐため、
                                //   WM_TOUCHDOWNの後はWM_MOUSEDOWNを無視する
                                if (_lastTouchTime > evt.dwTimestamp)
                                {
                                    continue;
                                }

                                // 不明マウス時間短縮
                                if (evt.nEventType == InputMonitorWrapper.RawInputEventType.MouseDown)
                                {
                                    // Touch input arriving during the sleep was caught by the
                                    // check above. Only then is the delay shortened for the next
                                    // mouse-downs.
                                    _unknownMouseDelayTime = 0;
                                }
                            }

                            // Runs for every mouse event that has a device handle whose HID vendor
                            // and product ids can be read, including unknown-device events that
                            // got this far.
                            if (
                                (evt.SourceDevice.hDevice != IntPtr.Zero) &&
                                RawInputUtil.GetHIDDeviceID(
                                    evt.SourceDevice.hDevice, out ushort vendorId, out ushort productId))
                            {
                                // UInt32.MaxValue in either field means the ids were not filled
                                // in. Both are then taken from the HID query.
                                if ((evt.SourceDevice.dwVendorID == UInt32.MaxValue) ||
                                    (evt.SourceDevice.dwProductID == UInt32.MaxValue))
                                {
                                    evt.SourceDevice.dwVendorID = vendorId;
                                    evt.SourceDevice.dwProductID = productId;
                                }

                                // Builds the 64-bit key in the same way as
                                // UpdateExcusionDeviceList and ExclusionMouseDevice. The set
                                // lookups below only match when the key is built the same way
                                // everywhere.
                                var devId = CreateMouseDeviceId(
                                    (uint)evt.nDeviceID, vendorId, productId);

                                // The continue below is inside the lock. Leaving the loop body
                                // releases the lock before the next event is read.
                                lock (_mouseExcusionDeviceIds)
                                {
                                    // アドインテンデント除外デバイスは無視
                                    if (_mouseExcusionDeviceIds.Contains(devId))
                                    {
                                        continue;
                                    }

                                    // デバイスIDを統一
                                    if (!_dongleMouseDeviceIds.Contains(devId))
                                    {
                                        // Devices not recorded as dongles take DEFAULT_MOUSE_ID.
                                        // Only recorded dongle devices that are not excluded keep
                                        // their own id.
                                        evt.nDeviceID = DEFAULT_MOUSE_ID;
                                    }
                                }
                            }

                            // 不明デバイスは、統一
                            if (evt.nDeviceID < 0)
                            {
                                // An event with a negative id, such as an unknown device without a
                                // readable HID id, also falls back to the shared id.
                                evt.nDeviceID = DEFAULT_MOUSE_ID;
                            }
                        }
                        else if ((evt.nEventType & InputMonitorWrapper.RawInputEventType.Mask)
                            == InputMonitorWrapper.RawInputEventType.Pen)
                        {
                            // A pen event is used only when IgnorePenInput is clear and its source
                            // matches the DeviceVendorID vendor and the PBPen product. Every other
                            // pen event is dropped.
                            if (((_monitorFlags & PenTouchMonitorFlags.IgnorePenInput) != 0) ||
                                (evt.SourceDevice.dwVendorID != (uint)PenTouchMonitor.DeviceVendorID.Lorvolin) ||
                                (evt.SourceDevice.dwProductID != (uint)PenTouchMonitor.DeviceProductID.PBPen))
                            {
                                continue;
                            }

                            // An accepted pen event opens the mouse-ignore window, so
                            // unknown-device mouse input that follows within 200 ms of its
                            // timestamp is dropped.
                            SetIgnoreMouseEvent((long)evt.dwTimestamp);
                        }

                        // マウスホイールイベントはキューに入れる
                        if (evt.nEventType == InputMonitorWrapper.RawInputEventType.MouseWheel)
                        {
                            // The queue is shared with MouseWheelEventMonitorThread. Wheel events
                            // skip pressure conversion and are raised from that thread.
                            lock (_mouseWheelEventQeueu)
                            {
                                _mouseWheelEventQeueu.Enqueue(new MouseWheelEventArgs(evt));
                            }

                            continue;
                        }

                        // 圧力の修正
                        lock (_pressureConvTbl)
                        {
                            // conv holds the value of the previous row. It starts at 0, so a
                            // pressure below the first threshold becomes 0.
                            int conv = 0;
                            foreach (int[] table in _pressureConvTbl)
                            {
                                // Pressure is scaled from 0 to 1 up to 0 to 255 for the lookup.
                                // For example, with rows {50,40} and {100,90}, 0.3 gives 76.5: it
                                // is not below 50, so conv becomes 40, and it is below 100, so the
                                // pressure becomes 40/255. At 0.5, 127.5 passes every threshold
                                // and the pressure stays 0.5.
                                if ((evt.fPressureFactor * 255f) < table[0])
                                {
                                    evt.fPressureFactor = conv / 255f;
                                    break;
                                }

                                // With an empty table this loop never runs and the pressure is
                                // left unchanged.
                                conv = table[1];
                            }
                        }

                        // イベント発生
                        RaiseTouchEvent(new PenTouchEventArgs(evt));
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// MouseWheelEvent監視スレッド（ウィンドウがそのスレッドで作られた場合に限りマウスホイールが正常動作する為、
        /// アプリが正常動作する為、強制的にsendする）
        /// </summary>
        private void MouseWheelEventMonitorThread()
        {
            // This loop polls the queue about once per millisecond rather than waiting on a
            // signal.
            while (!_endThread)
            {
                Thread.Sleep(1);
                MouseWheelEventArgs evt;
                lock (_mouseWheelEventQeueu)
                {
                    if (_mouseWheelEventQeueu.Count == 0)
                    {
                        // Inside the while loop, continue releases the lock and goes back to the
                        // sleep.
                        continue;
                    }

                    evt = _mouseWheelEventQeueu.Dequeue();
                }

                // The handler is called outside the queue lock, so the raw-input thread can keep
                // adding wheel events while it runs.
                RaiseMouseWheelEvent(evt);

                lock (_mouseWheelEventQeueu)
                {
                    // After each raised event the rest of the queue is discarded. Wheel events
                    // that arrived while the handler ran are dropped, and at most one event is
                    // raised per pass.
                    _mouseWheelEventQeueu.Clear();
                }
            }
        }

        /// <summary>
        /// MultiTouch監視スレッド
        /// </summary>
        private void MultiTouchMonitorThread()
        {
            var events = new InputMonitorWrapper.MultiTouchEvent[10];
            while (!_endThread)
            {
                try
                {
                    // Events are read even when touch input is ignored. This empties the native
                    // buffer so ignored touches are not delivered later.
                    var count = InputMonitorWrapper.MultiTouch_GetEvent(events, 10);

                    // With IgnoreTouchInput set, the whole batch is skipped. Those touches do not
                    // open the mouse-ignore window and do not exclude any device.
                    if ((_monitorFlags & PenTouchMonitorFlags.IgnoreTouchInput) != 0)
                    {
                        continue;
                    }

                    for (int i = 0;
                            i < count && !_endThread;
                            i++)
                    {
                        InputMonitorWrapper.MultiTouchEvent evt = events[i];
                        // Each touch, including pen-device touches skipped below, opens the 200 ms
                        // window that suppresses unknown-device mouse input.
                        SetIgnoreMouseEvent((long)evt.dwTickCount);
                        // Any raw-input mouse with the same vendor and product ids as this touch
                        // source is added to the exclusion set. The raw-input thread then drops
                        // its mouse events.
                        ExclusionMouseDevice(
                            (ushort)evt.SourceDevice.dwVendorID, 
                            (ushort)evt.SourceDevice.dwProductID);

                        // Touches from the PBPen device are not raised here, so pen contacts are
                        // not reported through multi-touch events.
                        if ((evt.SourceDevice.dwVendorID == (uint)PenTouchMonitor.DeviceVendorID.Lorvolin) && 
                            (evt.SourceDevice.dwProductID == (uint)PenTouchMonitor.DeviceProductID.PBPen))
                        {
                            continue;
                        }

                        RaiseTouchEvent(new PenTouchEventArgs(evt));
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// Manipulate監視スレッド
        /// </summary>
        private void ManipulateMonitorThread()
        {
            var events = new InputMonitorWrapper.ManipulationEvent[10];
            while (!_endThread)
            {
                try
                {
                    // Manipulation events pass through without filtering. The Manipulate event is
                    // raised once for each of them.
                    var count = InputMonitorWrapper.MultiTouch_GetManipulationEvent(events, 10);

                    for (int i = 0;
                            i < count && !_endThread;
                            i++)
                    {
                        RaiseManipulateEvent(new ManipulateEventArgs(events[i]));
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// Gesture監視スレッド
        /// </summary>
        private void GestureMonitorThread()
        {
            var events = new InputMonitorWrapper.GestureEvent[10];
            while (!_endThread)
            {
                try
                {
                    var count = InputMonitorWrapper.Gesture_GetEvent(events, 10);

                    for (int i = 0;
                        i < count && !_endThread;
                        i++)
                    {
                        // Gestures also open the mouse-ignore window before the event is raised.
                        SetIgnoreMouseEvent((long)events[i].dwTimestamp);
                        RaiseGestureEvent(GestureEventArgs.CreateGestureEventArgs(events[i]));
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        #region イベント発生メソッド

        /// <summary>
        /// TouchEvent発生メソッド
        /// </summary>
        /// <param name="e">TouchEvent引数</param>
        private void RaiseTouchEvent(PenTouchEventArgs e)
        {
            // Only TouchDown, TouchUp and TouchMove are dispatched. Any other event type is
            // dropped silently.
            switch (e.EventType)
            {
                case PenTouchEventType.TouchDown:
                    RaiseTouchDownEvent(e); break;
                case PenTouchEventType.TouchUp:
                    RaiseTouchUpEvent(e); break;
                case PenTouchEventType.TouchMove:
                    RaiseTouchMoveEvent(e); break;
            }
        }

        private void RaiseTouchDownEvent(PenTouchEventArgs e)
        {
            e.EventType = PenTouchEventType.TouchDown;
            // The handler is copied to a local first. An unsubscribe on another thread between the
            // null check and the call cannot then make it null.
            PenTouchEventHandler handler = this.m_TouchDown;

            if (handler != null)
            {
                try
                {
                    // Handler exceptions are swallowed, so a failing subscriber cannot stop the
                    // monitor thread that raised the event.
                    handler(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        private void RaiseTouchUpEvent(PenTouchEventArgs e)
        {
            e.EventType = PenTouchEventType.TouchUp;
            PenTouchEventHandler handler = this.m_TouchUp;

            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        private void RaiseTouchMoveEvent(PenTouchEventArgs e)
        {
            e.EventType = PenTouchEventType.TouchMove;
            PenTouchEventHandler handler = this.m_TouchMove;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        private void RaiseMouseWheelEvent(MouseWheelEventArgs e)
        {
            // Same copy-then-invoke pattern. Runs on MouseWheelEventMonitorThread rather than the
            // raw-input thread.
            MouseWheelEventHandler handler = this.m_MouseWheel;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        private void RaiseManipulateEvent(ManipulateEventArgs e)
        {
            ManipulateEventHandler handler = this.m_Manipulate;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        private void RaiseGestureEvent(GestureEventArgs e)
        {
            GestureEventHandler handler = m_Gesture;
            if (handler != null)
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// アドインテンデント除外デバイスリストを更新する
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.StartsWith(System.String)")]
        private void UpdateExcusionDeviceList()
        {
            // Both sets are emptied under the shared lock before the device scan.
            lock (_mouseExcusionDeviceIds)
            {
                _mouseExcusionDeviceIds.Clear();
                _dongleMouseDeviceIds.Clear();
            }

            // マウスデバイスを取得する
            var devList = RawInputUtil.GetRawInputDevices(RawInputUtil.RawInputDeviceType.Mouse);

            foreach (var dev in devList)
            {
                // Every raw-input mouse device is queried. Only devices whose HID vendor and
                // product ids match PBPen are recorded.
                var devInfo = RawInputUtil.GetRawInputDeviceInfo(dev.hDevice);

                // アドインテンデント、もしくは、ドングルの場合
                if (devInfo.dwType == RawInputUtil.RawInputDeviceType.Mouse)
                {
                    // Devices whose HID ids cannot be read are skipped.
                    if (!RawInputUtil.GetHIDDeviceID(
                        dev.hDevice, out ushort vendorId, out ushort productId))
                    {
                        continue;
                    }

                    // PBペン以外は対象外
                    if ((vendorId != (ushort)PenTouchMonitor.DeviceVendorID.Lorvolin) ||
                        (productId != (ushort)PenTouchMonitor.DeviceProductID.PBPen))
                    {
                        continue;
                    }

                    // The key combines the mouse id from the device info with the HID vendor and
                    // product ids.
                    var devId = CreateMouseDeviceId(devInfo.mouse.dwId, vendorId, productId);

                    lock (_mouseExcusionDeviceIds)
                    {
                        // A key already in the exclusion set is skipped, and then it is not added
                        // to the dongle set a second time.
                        if (_mouseExcusionDeviceIds.Contains(devId))
                        {
                            continue;
                        }

                        // When IsWindows7orLater is true, matching devices are excluded, so their
                        // mouse events are dropped. Otherwise they are only recorded as dongles
                        // and keep their own device id in raw-input events.
                        if (Environment.OSVersion.IsWindows7orLater())
                        {
                            // 除外リストに追加
                            _mouseExcusionDeviceIds.Add(devId);
                        }

                        // ドングルのデバイスかどうか判別できるように記録しておく
                        _dongleMouseDeviceIds.Add(devId);
                    }
                }
            }
        }

        /// <summary>
        /// アドインテンデント除外マウスデバイスにを追加する
        /// </summary>
        private void ExclusionMouseDevice(ushort vendorId, ushort productId)
        {
            try
            {
                // Device enumeration runs on every multi-touch event that calls this method.
                var devList = RawInputUtil.GetRawInputDevices(RawInputUtil.RawInputDeviceType.Mouse);

                foreach (var dev in devList)
                {
                    // ベンダー、プロダクトIDを取得する
                    ushort devVendorId, devProductId;
                    if (!RawInputUtil.GetHIDDeviceID(
                        dev.hDevice, out devVendorId, out devProductId))
                    {
                        continue;
                    }

                    if ((devVendorId != vendorId) ||
                        (devProductId != productId))
                    {
                        continue;
                    }

                    // The key is built in the same layout as in the raw-input thread, so the
                    // exclusion test there matches this entry.
                    var devInfo = RawInputUtil.GetRawInputDeviceInfo(dev.hDevice);
                    var devId = CreateMouseDeviceId(devInfo.mouse.dwId, devVendorId, devProductId);

                    lock (_mouseExcusionDeviceIds)
                    {
                        // Adding a key that is already present would do nothing. The continue
                        // simply moves on to the next device.
                        if (_mouseExcusionDeviceIds.Contains(devId))
                        {
                            continue;
                        }

                        // 除外リストに追加
                        _mouseExcusionDeviceIds.Add(devId);
                    }
                }
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// マウスイベント無視をセットする
        /// </summary>
        private void SetIgnoreMouseEvent(Int64 evtimestamp)
        {
            // Length of the mouse-ignore window and interval of the timer that restores the
            // unknown-mouse delay.
            const Int64 IGNORE_MS = 200;

            try
            {
                // For example, a touch at timestamp 10000 drops unknown-device mouse events
                // stamped below 10200.
                _lastTouchTime = evtimestamp + IGNORE_MS;

                // The timer is created once on first use and reused after that. Its handler stops
                // the timer and puts the delay back to 150 ms.
                if (_ignoreMouseTimer == null)
                {
                    _ignoreMouseTimer = new System.Timers.Timer(IGNORE_MS);
                    _ignoreMouseTimer.Elapsed +=
                        (t, ags) =>
                        {
                            // The timer itself serves as the lock. Its Elapsed handler and the
                            // restart below cannot then interleave.
                            lock (_ignoreMouseTimer)
                            {
                                _ignoreMouseTimer.Stop();
                                _unknownMouseDelayTime = UNKNOWN_MOUSE_DELAYTIME;
                            }
                        };
                }

                // Stop followed by Start restarts the 200 ms countdown. The delay is only restored
                // 200 ms after the last touch, pen or gesture event.
                lock (_ignoreMouseTimer)
                {
                    _ignoreMouseTimer.Stop();
                    _ignoreMouseTimer.Start();
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// マウスデバイスIDを生成する
        /// </summary>
        /// <param name="mouseId">マウスデバイスID</param>
        /// <param name="venderId">ベンダーID</param>
        /// <param name="productId">プロダクトID</param>
        /// <returns>マウスデバイスID+ベンダーID+プロダクトIDを含めたデバイスID</returns>
        private UInt64 CreateMouseDeviceId(UInt32 mouseId, UInt16 venderId, UInt16 productId)
        {
            // Layout: mouse id in the high 32 bits, vendor id in bits 16 to 31, product id in bits
            // 0 to 15. For example, mouse id 2, vendor 0x1234 and product 0x5678 give
            // 0x0000000212345678.
            return ((UInt64)mouseId << 32) | (UInt32)(venderId << 16) | productId;
        }

        /// <summary>
        /// CWPSTRUCT構造体
        /// </summary>
        private struct CWPSTRUCT
        {
            /// <summary>
            /// Field order follows the Win32 CWPSTRUCT layout that Marshal.PtrToStructure reads
            /// from the hook's lParam.
            /// </summary>
            public IntPtr lParam;
            public IntPtr wParam;
            public Int32 msg;
            public IntPtr hwnd;
        }

        /// <summary>
        /// フックプロシージャ
        /// </summary>
        private Int32 HookProc(Int32 code, IntPtr wParam, IntPtr lParam)
        {
            const Int32 HC_ACTION = 0;
            const Int32 WM_DEVICECHANGE = 0x0219;
            const Int32 DBT_DEVNODES_CHANGED = 0x0007;

            // ドングル関連のメッセージ
            if (code == HC_ACTION)
            {
                // Only HC_ACTION calls are decoded. Other codes go straight to the next hook.
                CWPSTRUCT cwp = (CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPSTRUCT));

                // WM_DEVICECHANGE かつ、wParam が DBT_DEVNODES_CHANGED の場合のみ状態更新
                if ((cwp.msg == WM_DEVICECHANGE) &&
                    (cwp.wParam.ToInt32() == DBT_DEVNODES_CHANGED))
                {
                    // The device sets are rebuilt first. The native layer is told about the change
                    // only after that.
                    UpdateExcusionDeviceList();

                    // Passes the original hwnd, wParam and lParam to the native raw-input layer.
                    InputMonitorWrapper.RawInput_NotifyDeviceChange(
                        cwp.hwnd, (UInt32)cwp.wParam.ToInt32(), cwp.lParam);
                }
            }

            // Every message is passed on to the next hook whether or not it was handled here.
            return _hook.CallNextHook(code, wParam, lParam);
        }

        /// <summary>
        /// POINT構造体
        /// </summary>
        public struct POINT
        {
            /// <summary>
            /// Two 32-bit fields in the order of the Win32 POINT that GetCursorPos fills.
            /// </summary>
            public int X;
            public int Y;
            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
            /// <summary>
            /// Lets the struct be used where a System.Drawing.Point is expected, and the reverse,
            /// by copying X and Y.
            /// </summary>
            public static implicit operator Point(POINT p)
            {
                return new Point(p.X, p.Y);
            }
            public static implicit operator POINT(Point p)
            {
                return new POINT(p.X, p.Y);
            }
        }

        /// <summary>
        /// Used by the raw-input thread to read the cursor position after the unknown-mouse delay.
        /// A nonzero return means success.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern int GetCursorPos(out POINT lpPoint);
        #endregion Function Members

        /// <summary>
        /// ベンダーID
        /// </summary>
        public enum DeviceVendorID
        {
            /// <summary>
            /// 対応機器ベンダー
            /// </summary>
            Lorvolin = 0x04DA,
        }

        /// <summary>
        /// プロダクトID
        /// </summary>
        public enum DeviceProductID
        {
            /// <summary>
            /// PBペン
            /// </summary>
            PBPen = 0x390B,

            /// <summary>
            /// PBマウス
            /// </summary>
            PBMouse = 0x3912,

            /// <summary>
            /// 有線ペン1（新）
            /// </summary>
            WiredPen1 = 0x3913,

            /// <summary>
            /// 有線ペン2（旧）
            /// </summary>
            WiredPen2 = 0x3914,
        }
    }
}
