/*
 * Collects pen, touch, manipulation and mouse input from a native input monitor library on
 * background threads and passes it on as .NET events. StartMonitoring fills the mouse exclusion
 * and dongle ID sets and installs a call-window hook that refills them when devices change. It
 * then starts the native raw input monitor, and on Windows 7 or later the multi-touch monitor, and
 * launches one polling thread per source. StopMonitoring sets a shared stop flag, joins the
 * threads and tears these down. Each pen or touch event opens a 200 ms window in which mouse input
 * from unidentified devices is dropped, so one physical stroke is not reported twice. Raw pen
 * pressure passes through a step table loaded from CSV, and wheel events are queued for a separate
 * thread that delivers them and discards any backlog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;
using WpfApplicationFramework;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Service;
using Timer = System.Timers.Timer;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// The constructor is internal, so only code in this assembly can create an instance; the
    /// native library is initialized in the constructor and uninitialized in
    /// OnDisposeUnmanagedResource.
    /// </summary>
    [Service(NAME, Singleton = true)]
    public sealed class PenTouchMonitor : ServiceBase, IPenTouchMonitor
    {
        #region 列挙型

        /// <summary>
        /// デバイスのベンダーID
        /// </summary>
        public enum DeviceVendorID
        {
            /// <summary>
            /// Compared against SourceDevice.dwVendorID of raw input and multi-touch events and
            /// passed to HID lookups; on the raw input path, pen input is accepted only from this
            /// vendor with the PBPen product ID.
            /// </summary>
            Lorvolin = 1242,
        }

        /// <summary>
        /// デバイスのプロダクトID
        /// </summary>
        public enum DeviceProductID
        {
            /// <summary>PB Pen</summary>
            PBPen = 14603,    // 正式名称は規定されてないです

            PBMouse = 14610,  // PB Mouse

            WiredPen1 = 14611,  // 有線ペンタイプ1

            WiredPen2 = 14612,  // 有線ペンタイプ2
        }

        #endregion 列挙型

        #region 構造体

        /// <summary>
        /// Laid out sequentially as two 32-bit integers so it marshals directly to the Win32 POINT
        /// that GetCursorPos fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
            /// <summary>
            /// Implicit conversions let this struct be used wherever System.Drawing.Point is
            /// expected and the other way round; both copy X and Y unchanged.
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
        /// Fills lpPoint with the cursor position in screen coordinates; RawInputMonitorThread uses
        /// it to give delayed unknown-device mouse-down events a location and ignores the return
        /// value.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetCursorPos(out POINT lpPoint);

        /// <summary>
        /// Mirrors the Win32 CWPSTRUCT field order (lParam, wParam, message, hwnd); the sequential
        /// layout is what lets HookProc read the hooked message with Marshal.PtrToStructure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CWPSTRUCT
        {
            public IntPtr lParam;
            public IntPtr wParam;
            public int msg;
            public IntPtr hwnd;
        }

        #endregion 構造体

        #region 定数

        /// <summary>
        /// サービス名
        /// </summary>
        public const string NAME = "WhiteBoard.Model.Service.PenTouchMonitor";

        /// <summary>
        /// デフォルトのマウス識別子
        /// </summary>
        private const int DEFAULT_MOUSE_ID = (1 << 8);
        /// <summary>
        /// マウス識別不明時の遅延時間
        /// </summary>
        private const int UNKNOWN_MOUSE_DELAYTIME = 150;
        #endregion 定数

        /// <summary>
        /// [MM] 監視中か否かを示す値
        /// </summary>
        private bool _isMonitoring = false;

        /// <summary>
        /// [MM] ペンタッチ監視用スレッドリスト
        /// </summary>
        private List<System.Threading.Thread> _monitorThreads;

        /// <summary>
        /// [MT] スレッド終了フラグ
        /// </summary>
        private volatile bool _endThread = false;

        /// <summary>
        /// [MT] モニタリングフラグ
        /// </summary>
        private volatile PenTouchMonitorFlags _monitorFlags = 0;

        /// <summary>
        /// フックヘルパー
        /// </summary>
        private Win32HookHelper _hook;

        /// <summary>
        /// 滑らかプレッシャー変換テーブル
        /// </summary>
        private List<int[]> _pressureConvTbl = new List<int[]>();

        /// <summary>
        /// マウス除外デバイスリスト
        /// </summary>
        private HashSet<ulong> _mouseExcusionDeviceIds = new HashSet<ulong>();

        /// <summary>
        /// ドングルマウスデバイスリスト
        /// </summary>
        private HashSet<ulong> _dongleMouseDeviceIds = new HashSet<ulong>();

        /// <summary>
        /// 滑らかマウスホイール用キュー
        /// </summary>
        private Queue<MouseWheelEventArgs> _mouseWheelEventQeueu = new Queue<MouseWheelEventArgs>();

        /// <summary>
        /// マウス無視タイマー
        /// </summary>
        private Timer _ignoreMouseTimer;

        /// <summary>
        /// 最後にタッチ入力を受け取った時間
        /// </summary>
        private long _lastTouchTime = 0;

        /// <summary>
        /// 未知マウス認識時の遅延時間
        /// </summary>
        private int _unknownMouseDelayTime = UNKNOWN_MOUSE_DELAYTIME;

        #region イベント

        /// <summary>
        /// TouchDown イベント
        /// </summary>
        public event PenTouchEventHandler TouchDown;

        /// <summary>
        /// TouchUp イベント
        /// </summary>
        public event PenTouchEventHandler TouchUp;

        /// <summary>
        /// TouchMove イベント
        /// </summary>
        public event PenTouchEventHandler TouchMove;

        /// <summary>
        /// Mouse Wheel イベント
        /// </summary>
        public event MouseWheelEventHandler MouseWheel;

        /// <summary>
        /// Manipulate イベント
        /// </summary>
        public event ManipulateEventHandler Manipulate;

        /// <summary>
        /// Gesture イベント
        /// </summary>
        public event GestureEventHandler Gesture;

        #endregion イベント

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal PenTouchMonitor()
        {
            // Defaults to false; RawInputMonitorThread consults this only for unknown-device mouse
            // input, which it drops while the value is true.
            this.IgnorePenTouch = false;

            // 入力モニタライブラリを初期化
            InputMonitorWrapper.Initialize();

            return;
        }

        /// <summary>
        /// 管理する値を解放します。
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            // Joins the polling threads and removes the hook while managed state is still
            // available; StopMonitoring returns at once if monitoring never started.
            this.StopMonitoring();

            base.OnDisposeManagedResource();
            return;
        }

        /// <summary>
        /// 管理しない値を解放します。
        /// </summary>
        protected override void OnDisposeUnmanagedResource()
        {
            // 入力モニタライブラリを開放
            InputMonitorWrapper.Uninitialize();

            // Pairs with InputMonitorWrapper.Initialize in the constructor.
            base.OnDisposeUnmanagedResource();
            return;
        }

        #endregion コンストラクタ

        #region メソッド

        /// <summary>
        /// データの監視を開始します。
        /// </summary>
        /// <exception cref="PenTouchMonitorException" />    
        public void StartMonitoring()
        {
            // Runs entirely under _lockObj, and the _isMonitoring check turns a second call into a
            // no-op. The exclusion sets are filled before the hook and threads exist, so the first
            // raw events are already filtered. On any failure the hook is disposed and the error
            // is rethrown as PenTouchMonitorException.
            try
            {
                lock (_lockObj)
                {
                    if (this._isMonitoring)
                    {
                        return;
                    }

                    // マウス除外デバイスリスト更新
                    this.UpdateExcusionDeviceList();

                    // フック
                    _hook = new Win32HookHelper(Win32HookHelper.HookType.WH_CALLWNDPROC, new Win32HookHelper.HookProc(this.HookProc));

                    // The native monitors are started before the polling threads that read from
                    // them are created.
                    InputMonitorWrapper.RawInput_StartMonitoring();

                    // Multi-touch and gesture monitoring and their three polling threads exist
                    // only on Windows 7 or later; on earlier systems only the raw input and wheel
                    // threads run.
                    if (OperatingSystemExtensions.IsWindows7orLater(Environment.OSVersion))
                    {
                        InputMonitorWrapper.MultiTouch_StartMonitoring();
                        InputMonitorWrapper.Gesture_StartMonitoring();
                    }

                    // Resets the shared stop flag, which a previous StopMonitoring left true;
                    // without this reset the new threads would leave their loops at once.
                    this._endThread = false;

                    // A new list on each start; StopMonitoring joins exactly these threads and
                    // then nulls the list.
                    this._monitorThreads = new List<System.Threading.Thread>();
                    this._monitorThreads.Add(new System.Threading.Thread(this.RawInputMonitorThread));
                    this._monitorThreads.Add(new System.Threading.Thread(this.MouseWheelEventMonitorThread));

                    if (OperatingSystemExtensions.IsWindows7orLater(Environment.OSVersion))
                    {
                        this._monitorThreads.Add(new System.Threading.Thread(this.MultiTouchMonitorThread));
                        this._monitorThreads.Add(new System.Threading.Thread(this.ManipulateMonitorThread));
                        this._monitorThreads.Add(new System.Threading.Thread(this.GestureMonitorThread));
                    }

                    // These are foreground threads because IsBackground is never set, so they keep
                    // the process alive until StopMonitoring ends them.
                    foreach (System.Threading.Thread thread in this._monitorThreads)
                    {
                        thread.Start();
                    }

                    // Set last, so a failure anywhere above leaves the service marked as not
                    // monitoring and a later call runs StartMonitoring again.
                    this._isMonitoring = true;
                }
            }
            catch (PenTouchMonitorException)
            {
                //モニタリングに失敗した場合は、フックを解除する
                if (_hook != null)
                {
                    // The hook is the only resource released here before the exception propagates
                    // unchanged to the caller.
                    _hook.Dispose();
                    _hook = null;
                }

                throw;
            }
            catch (Exception ex)
            {
                //モニタリングに失敗した場合は、フックを解除する
                if (_hook != null)
                {
                    _hook.Dispose();
                    _hook = null;
                }
                // Any other exception is wrapped together with the current method, so callers only
                // have to catch PenTouchMonitorException.
                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// データの監視を終了します。
        /// </summary>
        /// <exception cref="PenTouchMonitorException" />    
        public void StopMonitoring()
        {
            try
            {
                // Runs under _lockObj and returns at once when not monitoring, so Dispose after an
                // absent or failed start does nothing here.
                lock (_lockObj)
                {
                    if (!this._isMonitoring)
                    {
                        return;
                    }

                    // Every polling loop checks this volatile flag at the top and between events,
                    // so setting it asks each thread to finish its current batch and exit.
                    this._endThread = true;

                    foreach (System.Threading.Thread thread in this._monitorThreads)
                    {
                        // Join waits for each thread to leave its loop, so the native monitors
                        // below are stopped only once no thread is still reading from them.
                        thread.Join();
                    }

                    this._monitorThreads = null;

                    InputMonitorWrapper.RawInput_StopMonitoring();

                    InputMonitorWrapper.MultiTouch_StopMonitoring();

                    InputMonitorWrapper.Gesture_StopMonitoring();

                    if (_hook != null)
                    {
                        _hook.Dispose();
                        _hook = null;
                    }

                    // Clearing the sets means the next StartMonitoring rebuilds them from whatever
                    // devices are present at that time.
                    this._mouseExcusionDeviceIds.Clear();
                    this._dongleMouseDeviceIds.Clear();

                    this._isMonitoring = false;
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Registers the specified window to receive touch and/or gesture input.
        /// </summary>
        /// <param name="window">Specifies the window to register for touch/gesture input.</param>
        /// <param name="manipulation">Specifies whether to receive manipulation support.</param>
        /// <returns>Returns true on success.</returns>
        /// <exception cref="PenTouchMonitorException" />    
        public bool RegsterTouchWindow(IWin32Window window, bool manipulation)
        {
            try
            {
                lock (_lockObj)
                {
                    // A negative native result is a failure and throws; zero returns true, and any
                    // positive result returns false without throwing.
                    int hr = InputMonitorWrapper.MultiTouch_RegisterWindow(window.Handle, manipulation);
                    if (hr < 0)
                    {
                        throw new PenTouchMonitorException(
                            "MultiTouch_RegisterWindow() failed.", hr,
                            System.Reflection.MethodBase.GetCurrentMethod());
                    }

                    return (hr == 0);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {

                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Unregisters the specified window for touch and/or gesture input.
        /// </summary>
        /// <param name="window">Specifies the window to unregister.</param>
        /// <exception cref="PenTouchMonitorException" />    
        public void UnregsterTouchWindow(IWin32Window window)
        {
            try
            {
                lock (_lockObj)
                {
                    // Only negative results count as errors; zero and positive results are
                    // accepted silently.
                    int hr = InputMonitorWrapper.MultiTouch_UnregisterWindow(window.Handle);
                    if (hr < 0)
                    {
                        throw new PenTouchMonitorException(
                            "MultiTouch_UnregisterWindow() failed.", hr,
                            System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {

                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Registers the specified window for gesture input.
        /// </summary>
        /// <param name="window">Specifies the window to register for gesture input.</param>
        /// <param name="gestureTypes">Specifies the gestures to monitor.</param>
        /// <returns>Returns true on success.</returns>
        /// <exception cref="PenTouchMonitorException" />    
        public bool RegsterGestureWindow(IWin32Window window, GestureType gestureTypes)
        {
            // Gesture monitoring is paused around the registration. The finally block restarts it
            // only when the stop call here returned 0, so it resumes even if registration throws
            // and is left alone when the stop returned anything else.
            bool disableGestureMonitor = false;
            int hr = 0;

            try
            {
                lock (_lockObj)
                {
                    hr = InputMonitorWrapper.Gesture_StopMonitoring();
                    disableGestureMonitor = (hr == 0);

                    hr = InputMonitorWrapper.Gesture_RegisterWindow(window.Handle, (uint)gestureTypes);
                    if (hr < 0)
                    {
                        throw new PenTouchMonitorException(
                            "RegsterGestureWindow() failed.", hr,
                            System.Reflection.MethodBase.GetCurrentMethod());
                    }

                    // Same convention as touch registration: 0 gives true, a positive result gives
                    // false, and a negative one has already thrown.
                    return (hr == 0);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {

                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                if (disableGestureMonitor == true)
                {
                    InputMonitorWrapper.Gesture_StartMonitoring();
                }
            }
        }

        /// <summary>
        /// Unregisters the specified window for gesture input.
        /// </summary>
        /// <param name="window">Specifies the window to unregister.</param>
        /// <exception cref="PenTouchMonitorException" />    
        public void UnregsterGestureWindow(IWin32Window window)
        {
            // Same pause-and-restore pattern as RegsterGestureWindow: monitoring restarts in the
            // finally block only if the stop call here returned 0.
            bool disableGestureMonitor = false;
            int hr = 0;

            try
            {
                lock (_lockObj)
                {
                    hr = InputMonitorWrapper.Gesture_StopMonitoring();
                    disableGestureMonitor = (hr == 0);

                    hr = InputMonitorWrapper.Gesture_UnregisterWindow(window.Handle);
                    if (hr < 0)
                    {
                        throw new PenTouchMonitorException(
                            "Gesture_UnregisterWindow() failed.", hr,
                            System.Reflection.MethodBase.GetCurrentMethod());
                    }
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {

                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                if (disableGestureMonitor == true)
                {
                    InputMonitorWrapper.Gesture_StartMonitoring();
                }
            }
        }

        /// <summary>
        /// スクリーンサイズと方向を取得します。
        /// <para>初期値は、EnumDisplaySettings APIの「ディスプレイモードの数」で取得できます。</para>
        /// </summary>
        /// <returns>スクリーンサイズと方向</returns>
        /// <exception cref="PenTouchMonitorException" />    
        public ScreenInfo GetScreenInfo()
        {
            try
            {
                lock (_lockObj)
                {
                    Rectangle bounds;
                    System.Windows.Forms.ScreenOrientation orientation;
                    // Reads the bounds and orientation held by the native raw input monitor and
                    // packages them as a ScreenInfo.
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

                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// スクリーンサイズと方向を設定します。
        /// </summary>
        /// <param name="screenInfo">スクリーンサイズと方向</param>
        /// <exception cref="PenTouchMonitorException" />    
        public void SetScreenInfo(ScreenInfo screenInfo)
        {
            try
            {
                lock (_lockObj)
                {
                    // Pushes the bounds and orientation down to the native raw input monitor; any
                    // failure surfaces as PenTouchMonitorException.
                    InputMonitorWrapper.RawInput_SetScreenInfo(screenInfo.Bounds, screenInfo.Orientation);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 現在の各フラグを取得します。
        /// </summary>
        /// <returns>各フラグ</returns>
        /// <exception cref="PenTouchMonitorException" />    
        public PenTouchMonitorFlags GetFlags()
        {
            try
            {
                lock (_lockObj)
                {
                    // _monitorFlags is volatile and is written only under this lock in SetFlags,
                    // so this read is ordered with those writes.
                    return this._monitorFlags;
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 各フラグを設定します。
        /// </summary>
        /// <param name="flags">各フラグ</param>
        /// <exception cref="PenTouchMonitorException" />    
        public void SetFlags(PenTouchMonitorFlags flags)
        {
            try
            {
                lock (_lockObj)
                {
                    // The full flag set is kept for the polling threads, which read it without
                    // locking; only SingleTouch and ManipulationDisabled are forwarded to the
                    // native multi-touch monitor.
                    this._monitorFlags = flags;

                    // マルチタッチ用のモニターフラグ設定

                    InputMonitorWrapper.MonitorFlags multiTouchFlags;
                    // Read-modify-write: the current native flags are fetched so that bits this
                    // method does not manage stay as they are. Example: with native flags
                    // SingleTouch|X and a flags argument lacking SingleTouch but holding
                    // ManipulationDisabled, the native result is X|ManipulationDisabled.
                    InputMonitorWrapper.MultiTouch_GetFlags(out multiTouchFlags);

                    if ((flags & PenTouchMonitorFlags.SingleTouch) != 0)
                    {
                        multiTouchFlags |= InputMonitorWrapper.MonitorFlags.SingleTouch;
                    }
                    else
                    {
                        multiTouchFlags &= ~InputMonitorWrapper.MonitorFlags.SingleTouch;
                    }

                    if ((flags & PenTouchMonitorFlags.ManipulationDisabled) != 0)
                    {
                        multiTouchFlags |= InputMonitorWrapper.MonitorFlags.ManipulationDisabled;
                    }
                    else
                    {
                        multiTouchFlags &= ~InputMonitorWrapper.MonitorFlags.ManipulationDisabled;
                    }

                    InputMonitorWrapper.MultiTouch_SetFlags(multiTouchFlags);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 滑らかプレッシャー変換テーブルを読み込みます。
        /// </summary>
        /// <param name="fileName">CSVファイル名</param>
        public void LoadPressureConvertionTable(string fileName)
        {
            try
            {
                lock (_lockObj)
                {
                    // Rows go into a local list and are installed only after the whole file has
                    // parsed, so a bad line leaves the previous table in place.
                    List<int[]> convTable = new List<int[]>();

                    using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName))
                    {
                        while (!sr.EndOfStream)
                        {
                            // Each line is split on commas and its first two fields become
                            // {threshold, output} on the 0 to 255 scale used by
                            // RawInputMonitorThread. Extra fields are ignored, and lines with
                            // fewer than two fields, blank ones included, are skipped. A
                            // non-integer field makes int.Parse throw, which surfaces as
                            // PenTouchMonitorException.
                            string[] s = sr.ReadLine().Split(',');
                            if (s.Length >= 2)
                            {
                                convTable.Add(new[] { int.Parse(s[0]), int.Parse(s[1]) });
                            }
                        }
                    }

                    // Row order is kept as in the file; because the lookup walks rows in that
                    // order, the thresholds are expected to ascend.
                    this.SetPressureConvertionTable(convTable);
                }
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {

                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// 滑らかプレッシャー変換テーブルをクリアします。
        /// </summary>
        public void ClearPressureConvertionTable()
        {
            try
            {
                // A null table empties the conversion list, after which pen pressure passes
                // through unchanged; SetPressureConvertionTable takes the locks itself.
                this.SetPressureConvertionTable(null);
            }
            catch (PenTouchMonitorException)
            {
                throw;
            }
            catch (Exception ex)
            {

                throw new PenTouchMonitorException(ex.Message, System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// PBアダプタのバージョンを取得します。
        /// </summary>
        /// <param name="productId">プロダクトID</param>
        /// <param name="version">バージョン</param>
        /// <param name="usagePage">使用ページ</param>
        /// <param name="usage">使用</param>
        /// <returns>成功／失敗</returns>
        public bool TryGetPBAdapterVersion(uint productId, out ushort version, ushort? usagePage, ushort? usage)
        {
            // Cleared first so the out value is 0 on every failure path, including a missing
            // device and any exception.
            version = 0;

            try
            {
                lock (_lockObj)
                {
                    // Looks up the HID device by the vendor ID in DeviceVendorID together with the
                    // caller's product ID and optional usage filters; null means no device
                    // matched.
                    HIDDeviceInfo info = PenTouchMonitorUtil.GetHIDDeviceInfo((uint)DeviceVendorID.Lorvolin, productId, usagePage, usage);
                    if (info == null)
                    {
                        return false;
                    }
                    else
                    {
                        // Only the low 16 bits of the HID version number are returned; for
                        // example, 0x00010203 gives 0x0203.
                        version = (ushort)(info.VersionNumber & 0xffff);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Unlike the other public methods, this one reports errors only through a false
                // result, never through PenTouchMonitorException.
                return false;
            }
        }

        #endregion メソッド

        #region IPenTouchMonitor メンバ

        /// <summary>
        /// タッチパネルの入力を無視するか否かを示す値を取得／設定します。
        /// </summary>
        public bool IgnorePenTouch { get; set; }

        #endregion IPenTouchMonitor メンバ

        #region 内部処理メソッド

        /// <summary>
        /// [MT] 滑りガラスプレッシャー変換テーブルを設定します。
        /// </summary>
        /// <param name="table">テーブル</param>
        public void SetPressureConvertionTable(IList<int[]> table)
        {
            // Takes _lockObj and then the table's own lock; RawInputMonitorThread takes only the
            // table lock, so it never sees a half-filled table. Monitor locks are reentrant, so a
            // call from LoadPressureConvertionTable, which already holds _lockObj, does not block.
            lock (_lockObj)
            {
                lock (_pressureConvTbl)
                {
                    _pressureConvTbl.Clear();

                    if (table != null)
                    {
                        foreach (var t in table)
                        {
                            // Each row is cloned, so later changes to the caller's arrays do not
                            // alter the active table.
                            _pressureConvTbl.Add((int[])t.Clone());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// [MT] Raw inputイベントを監視するスレッド
        /// </summary>
        private void RawInputMonitorThread()
        {
            // A buffer of 10 is reused for every call; RawInput_GetEvent returns how many entries
            // it filled in.
            InputMonitorWrapper.RawInputEvent[] events = new InputMonitorWrapper.RawInputEvent[10];

            while (!this._endThread)
            {
                try
                {
                    int nEventCount = InputMonitorWrapper.RawInput_GetEvent(events, (uint)10);

                    // The stop flag is also checked per event, so StopMonitoring does not have to
                    // wait for a whole batch to be handled.
                    for (int i = 0; i < nEventCount && !this._endThread; i++)
                    {
                        InputMonitorWrapper.RawInputEvent evt = events[i];

                        // Mouse-class events (by masked type) go through device filtering and pen
                        // events through vendor and product checks. Every other type falls
                        // straight through to pressure conversion and RaiseTouchEvent.
                        if ((evt.nEventType & InputMonitorWrapper.RawInputEventType.Mask) == InputMonitorWrapper.RawInputEventType.Mouse)
                        {
                            // 不明デバイスのマウス入力（ドングルマウス）の可能性
                            if (evt.SourceDevice.hDevice == IntPtr.Zero || evt.nDeviceID < 0)
                            {
                                // Input with no device handle or a negative device ID counts as an
                                // unknown mouse. It is dropped when unknown-device mouse input is
                                // not enabled, when IgnorePenTouch is set, or while a recent pen
                                // or touch timestamp plus 200 is still ahead of it. Example: pen
                                // at 10000 sets _lastTouchTime to 10200, so an unknown mouse event
                                // at 10150 is dropped and one at 10250 passes.
                                if ((this._monitorFlags & PenTouchMonitorFlags.EnableUnknownDeviceMouseInput) == 0 || this.IgnorePenTouch || _lastTouchTime > evt.dwTimestamp)
                                {
                                    continue;
                                }

                                if (evt.nEventType == InputMonitorWrapper.RawInputEventType.MouseDown)
                                {
                                    // A mouse-down waits before it is reported: 150 ms normally,
                                    // or 50 ms once an earlier mouse-down has set the delay to 0,
                                    // until the ignore timer fires and restores 150. The pause
                                    // gives pen or touch events on other threads the chance to
                                    // move _lastTouchTime forward first.
                                    if (_unknownMouseDelayTime > 0)
                                    {
                                        System.Threading.Thread.Sleep(_unknownMouseDelayTime);
                                    }
                                    else
                                    {
                                        System.Threading.Thread.Sleep(50);
                                    }
                                    POINT p;
                                    // The event's own coordinates are replaced with the cursor
                                    // position read after the wait.
                                    GetCursorPos(out p);
                                    evt.lLocationX = p.X;
                                    evt.lLocationY = p.Y;
                                }

                                // Checked again because during the wait a pen or touch event may
                                // have pushed _lastTouchTime past this event's timestamp.
                                if (_lastTouchTime > evt.dwTimestamp)
                                {
                                    continue;
                                }
                                //画面左隅にドングルマウスでタッチするといきなりATOKを起動してしまうのでドングルマウスからの最初の入力を除外
                                if (evt.nEventType == InputMonitorWrapper.RawInputEventType.MouseDown)
                                {
                                    // Only a mouse-down that passes both checks drops the delay to
                                    // 0, so later mouse-downs wait 50 ms until the timer restores
                                    // 150.
                                    _unknownMouseDelayTime = 0;
                                }
                            }

                            // 除外マウスデバイスからの入力は無視
                            ushort vendorID, productID;
                            // For a device whose HID vendor and product can be read, IDs the event
                            // left at uint.MaxValue are filled in, and the composite ID then
                            // decides the outcome. Excluded devices are dropped, and every device
                            // not in the dongle set is reported as DEFAULT_MOUSE_ID (256).
                            // Ordinary mice thus share one identity, and only dongle devices keep
                            // their own nDeviceID.
                            if (evt.SourceDevice.hDevice != IntPtr.Zero && 
                                RawInputUtil.GetHIDDeviceID(evt.SourceDevice.hDevice, out vendorID, out productID))
                            {
                                if (evt.SourceDevice.dwVendorID == uint.MaxValue || evt.SourceDevice.dwProductID == uint.MaxValue)
                                {
                                    evt.SourceDevice.dwVendorID = vendorID;
                                    evt.SourceDevice.dwProductID = productID;
                                }

                                ulong mouseId = this.CreateMouseDeviceId((uint)evt.nDeviceID, vendorID, productID);
                                lock (_mouseExcusionDeviceIds)
                                {
                                    if (_mouseExcusionDeviceIds.Contains(mouseId))
                                    {
                                        continue;
                                    }

                                    // Mouse/Wheel入力の場合のみ、ドングル自体からの入力を別のデバイス識別子に置き換える
                                    // （ドングル自体を同一ホワイトボードで複数台使用出来ないため）
                                    if (!_dongleMouseDeviceIds.Contains(mouseId))
                                    {
                                        evt.nDeviceID = DEFAULT_MOUSE_ID;
                                    }
                                }
                            }
                            // Covers devices whose HID lookup was skipped or failed: a negative ID
                            // is never passed on and becomes 256.
                            if (evt.nDeviceID < 0)
                            {
                                evt.nDeviceID = DEFAULT_MOUSE_ID;
                            }
                        }
                        else if ((evt.nEventType & InputMonitorWrapper.RawInputEventType.Mask) == InputMonitorWrapper.RawInputEventType.Pen)
                        {
                            // マルチタッチモニタ使用時は、遅延があるので痕跡が残ってしまう（追従しきれない）ので、
                            // 必ずRawInputの処理で折り返す。そのため、ここは残しておく。
                            if ((this._monitorFlags & PenTouchMonitorFlags.IgnorePenInput) != 0
                                || evt.SourceDevice.dwVendorID != (int)DeviceVendorID.Lorvolin
                                || evt.SourceDevice.dwProductID != (int)DeviceProductID.PBPen)
                            {
                                // Pen events are dropped when pen input is ignored or when the
                                // device is not the vendor's PBPen product. The multi-touch path
                                // skips this product, so each pen stroke is raised once, from
                                // here.
                                continue;
                            }

                            // An accepted pen event opens the 200 ms window that suppresses
                            // unknown-device mouse input and restarts the ignore timer.
                            this.SetIgnoreMouseEvent(evt.dwTimestamp);
                        }

                        // Wheel events bypass pressure conversion and touch dispatch; they are
                        // queued under the queue's lock for MouseWheelEventMonitorThread.
                        if (evt.nEventType == InputMonitorWrapper.RawInputEventType.MouseWheel)
                        {
                            // マウスホイールは、滑らかさを考慮して別スレッドに処理を移譲する
                            lock (_mouseWheelEventQeueu)
                            {
                                _mouseWheelEventQeueu.Enqueue(new MouseWheelEventArgs(evt));
                            }
                        }
                        else
                        {
                            // 滑らかプレッシャー変換
                            lock (_pressureConvTbl)
                            {
                                // Step lookup: rows are walked in order, and the first whose
                                // threshold exceeds pressure×255 sets the pressure to the previous
                                // row's output ÷255 (0 before the first row). Example with rows
                                // {50,40},{150,120}: 0.4 gives 102, which is not below 50, so
                                // p=40; it is below 150, so the pressure becomes 40/255 ≈ 0.157.
                                // With no exceeding threshold or an empty table, the pressure is
                                // left unchanged.
                                int p = 0;
                                foreach (var val in _pressureConvTbl)
                                {
                                    if ((evt.fPressureFactor * 255) < val[0])
                                    {
                                        evt.fPressureFactor = (float)p / 255.0f;
                                        break;
                                    }
                                    else
                                    {
                                        p = val[1];
                                    }
                                }
                            }

                            // Subscribers run on this thread, so a slow handler delays the next
                            // batch of raw input.
                            this.RaiseTouchEvent(new PenTouchEventArgs(evt));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] 滑らかマウスホイール用チューン
        /// </summary>
        private void MouseWheelEventMonitorThread()
        {
            while (!this._endThread)
            {
                // Polls about every millisecond; an empty queue skips to the next poll without
                // raising anything, and the continue leaves the lock normally.
                System.Threading.Thread.Sleep(1);

                MouseWheelEventArgs e;
                lock (_mouseWheelEventQeueu)
                {
                    if (_mouseWheelEventQeueu.Count == 0) continue;
                    e = _mouseWheelEventQeueu.Dequeue();
                }

                // Raised outside the queue lock, so the raw input thread can keep enqueuing while
                // subscribers run.
                this.RaiseMouseWheelEvent(e);

                lock (_mouseWheelEventQeueu)
                {
                    // Whatever piled up while the subscriber ran is discarded, so at most one
                    // wheel event is delivered per poll and bursts are thinned instead of replayed
                    // late.
                    this._mouseWheelEventQeueu.Clear();         // たまにモタツクので、残ったらクリアしてしまう
                }
            }
        }

        /// <summary>
        /// [MT] マルチタッチイベントを監視するスレッド
        /// </summary>
        private void MultiTouchMonitorThread()
        {
            InputMonitorWrapper.MultiTouchEvent[] events = new InputMonitorWrapper.MultiTouchEvent[10];

            while (!this._endThread)
            {
                try
                {
                    // Events are always fetched, even when touch input is ignored, so the native
                    // buffer drains; an ignored batch is simply discarded.
                    int nEventCount = InputMonitorWrapper.MultiTouch_GetEvent(events, (uint)10);

                    if ((this._monitorFlags & PenTouchMonitorFlags.IgnoreTouchInput) != 0)
                    {
                        continue;
                    }

                    for (int i = 0; i < nEventCount && !this._endThread; i++)
                    {
                        InputMonitorWrapper.MultiTouchEvent evt = events[i];

                        // Every touch event, including those not raised below, opens the 200 ms
                        // unknown-mouse window. The next call then adds the touch device's own
                        // mouse devices to the exclusion set.
                        this.SetIgnoreMouseEvent(evt.dwTickCount);

                        // マウス除外リストに追加
                        this.ExclusionMouseDevice((ushort)evt.SourceDevice.dwVendorID, (ushort)evt.SourceDevice.dwProductID);

                        // Touches from the vendor's PBPen device are not raised here because
                        // RawInputMonitorThread already reports them; their mouse devices were
                        // still excluded just above.
                        if (evt.SourceDevice.dwVendorID != (uint)DeviceVendorID.Lorvolin || evt.SourceDevice.dwProductID != (uint)DeviceProductID.PBPen)
                        {
                            // マルチタッチモニタ使用時は、遅延があるので痕跡が残ってしまう（追従しきれない）ので、
                            // 必ずRawInputの処理で折り返す。そのため、ここは残しておく。

                            this.RaiseTouchEvent(new PenTouchEventArgs(evt));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] マニピュレーションイベントを監視するスレッド
        /// </summary>
        private void ManipulateMonitorThread()
        {
            InputMonitorWrapper.ManipulationEvent[] events = new InputMonitorWrapper.ManipulationEvent[10];

            while (!this._endThread)
            {
                try
                {
                    // Manipulation events are passed on without any filtering or mouse
                    // suppression.
                    int nEventCount = InputMonitorWrapper.MultiTouch_GetManipulationEvent(events, (uint)10);

                    for (int i = 0; i < nEventCount && !this._endThread; i++)
                    {
                        InputMonitorWrapper.ManipulationEvent evt = events[i];

                        this.RaiseManipulateEvent(new ManipulateEventArgs(evt));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] ジェスチャーイベントを監視するスレッド
        /// </summary>
        private void GestureMonitorThread()
        {
            InputMonitorWrapper.GestureEvent[] events = new InputMonitorWrapper.GestureEvent[10];

            while (!this._endThread)
            {
                try
                {
                    int nEventCount = InputMonitorWrapper.Gesture_GetEvent(events, (uint)10);

                    for (int i = 0; i < nEventCount && !this._endThread; i++)
                    {
                        InputMonitorWrapper.GestureEvent evt = events[i];

                        // Gestures also open the unknown-mouse suppression window before they are
                        // raised.
                        this.SetIgnoreMouseEvent(evt.dwTimestamp);

                        this.RaiseGestureEvent(GestureEventArgs.CreateGestureEventArgs(evt));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] タッチイベントを起こします。
        /// </summary>
        /// <param name="e">イベント情報</param>
        private void RaiseTouchEvent(PenTouchEventArgs e)
        {
            // An event whose type is none of these three is dropped silently.
            switch (e.EventType)
            {
                case PenTouchEventType.TouchDown:
                    this.RaiseTouchDownEvent(e);
                    break;

                case PenTouchEventType.TouchUp:
                    this.RaiseTouchUpEvent(e);
                    break;

                case PenTouchEventType.TouchMove:
                    this.RaiseTouchMoveEvent(e);
                    break;
            }
        }

        /// <summary>
        /// [MT] TouchDownイベントを起こします。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        private void RaiseTouchDownEvent(PenTouchEventArgs e)
        {
            e.EventType = PenTouchEventType.TouchDown;
            // The handler is copied to a local, so an unsubscribe on another thread between the
            // null check and Invoke cannot cause a NullReferenceException. Subscriber exceptions
            // are swallowed so that the polling thread keeps running.
            var handler = this.TouchDown;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] TouchUpイベントを起こします。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        private void RaiseTouchUpEvent(PenTouchEventArgs e)
        {
            e.EventType = PenTouchEventType.TouchUp;
            // Same pattern as RaiseTouchDownEvent; it runs on the polling thread, not on a UI
            // thread.
            var handler = this.TouchUp;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] TouchMoveイベントを起こします。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        private void RaiseTouchMoveEvent(PenTouchEventArgs e)
        {
            e.EventType = PenTouchEventType.TouchMove;
            // Same pattern; the type is written into the arguments before subscribers see them.
            var handler = this.TouchMove;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] MouseWheelイベントを起こします。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        private void RaiseMouseWheelEvent(MouseWheelEventArgs e)
        {
            // Runs on MouseWheelEventMonitorThread, and subscriber exceptions are swallowed.
            var handler = this.MouseWheel;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] Manipulateイベントを起こします。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        private void RaiseManipulateEvent(ManipulateEventArgs e)
        {
            // Runs on ManipulateMonitorThread, and subscriber exceptions are swallowed.
            var handler = this.Manipulate;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [MT] Gestureを起こします。
        /// </summary>
        /// <param name="e">イベントパラメータ</param>
        private void RaiseGestureEvent(GestureEventArgs e)
        {
            // Subscriber exceptions are swallowed, as in the other raise methods.
            var handler = this.Gesture;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// [CP] マウス除外デバイスリストを更新します。
        /// </summary>
        private void UpdateExcusionDeviceList()
        {
            // Rebuilt from scratch on each call, both from StartMonitoring and from HookProc on
            // device-node changes. Only raw input mice (dwType 0) reporting the vendor's PBPen IDs
            // are recorded. They always go into the dongle set, and on Windows 7 or later also
            // into the exclusion set, where their mouse input is dropped entirely. On older
            // systems that input passes through and keeps its own device ID.
            lock (_mouseExcusionDeviceIds)
            {
                this._mouseExcusionDeviceIds.Clear();
                this._dongleMouseDeviceIds.Clear();
            }

            var deviceList = RawInputUtil.GetRawInputDevices(RawInputUtil.RawInputDeviceType.Mouse);
            foreach (var device in deviceList)
            {
                var info = RawInputUtil.GetRawInputDeviceInfo(device.hDevice);
                if ((uint)info.dwType == 0 && RawInputUtil.GetHIDDeviceID(device.hDevice, out var vendorId, out var productId) && 
                    vendorId == (int)DeviceVendorID.Lorvolin && productId == (int)DeviceProductID.PBPen)
                {
                    // Builds the same composite key that RawInputMonitorThread looks up, from the
                    // raw input mouse ID plus vendor and product.
                    ulong mouseId = this.CreateMouseDeviceId(info.mouse.dwId, vendorId, productId);
                    lock (_mouseExcusionDeviceIds)
                    {
                        if (!_mouseExcusionDeviceIds.Contains(mouseId))
                        {
                            if (OperatingSystemExtensions.IsWindows7orLater(Environment.OSVersion))
                            {
                                // Windows 7以降なら除外登録
                                this._mouseExcusionDeviceIds.Add(mouseId);
                            }
                            this._dongleMouseDeviceIds.Add(mouseId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// [MT] デバイスをマウス除外デバイスとして登録します。
        /// </summary>
        /// <param name="vendorId">ベンダーID</param>
        /// <param name="productId">プロダクトID</param>
        private void ExclusionMouseDevice(ushort vendorId, ushort productId)
        {
            try
            {
                // Called for every multi-touch event: enumerates all raw input mice and adds each
                // one whose HID vendor and product match the touch device, so mouse input from the
                // same hardware is dropped on the raw path. Errors are swallowed.
                var deviceList = RawInputUtil.GetRawInputDevices(RawInputUtil.RawInputDeviceType.Mouse);
                foreach (var device in deviceList)
                {
                    if (RawInputUtil.GetHIDDeviceID(device.hDevice, out var valId, out var proId))
                    {
                        if (valId == vendorId && proId == productId)
                        {
                            var info = RawInputUtil.GetRawInputDeviceInfo(device.hDevice);
                            ulong mouseId = this.CreateMouseDeviceId(info.mouse.dwId, vendorId, productId);
                            lock (_mouseExcusionDeviceIds)
                            {
                                if (!_mouseExcusionDeviceIds.Contains(mouseId))
                                {
                                    this._mouseExcusionDeviceIds.Add(mouseId);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// [MT] マウスイベントを無視する間隔（200ミリ秒）を開始します。
        /// </summary>
        private void SetIgnoreMouseEvent(long evtimestamp)
        {
            try
            {
                // The window ends at the event timestamp plus 200, in the units of the timestamp
                // RawInputMonitorThread compares against.
                _lastTouchTime = evtimestamp + 200;
                // The timer is created on first use and then reused. Its handler stops it and
                // restores the 150 ms unknown-mouse delay 200 ms after the last pen, touch or
                // gesture event.
                if (_ignoreMouseTimer == null)
                {
                    _ignoreMouseTimer = new Timer(200);
                    _ignoreMouseTimer.Elapsed += (_,__) =>
                                                 {
                                                     lock (_ignoreMouseTimer)
                                                     {
                                                         _ignoreMouseTimer.Stop();
                                                         _unknownMouseDelayTime = UNKNOWN_MOUSE_DELAYTIME;
                                                     }
                                                 };
                }

                lock (_ignoreMouseTimer)
                {
                    // Stop followed by Start restarts the countdown, so the delay is restored only
                    // after 200 ms pass with no new event.
                    _ignoreMouseTimer.Stop();
                    _ignoreMouseTimer.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// [MT] マウスデバイス識別子を作成します。
        /// </summary>
        /// <param name="mouseId">マウスID</param>
        /// <param name="venderId">ベンダーID</param>
        /// <param name="productId">プロダクトID</param>
        /// <returns>マウスデバイス識別子</returns>
        private ulong CreateMouseDeviceId(uint mouseId, ushort venderId, ushort productId)
        {
            // Packs three fields into 64 bits: the mouse ID in the upper 32, the vendor in bits 16
            // to 31 and the product in the low 16. Example: mouseId 3, vendor 0x1234 and product
            // 0x5678 give 0x0000000312345678.
            return (ulong)((((uint)venderId << 16) | productId) | ((ulong)mouseId << 32));
        }

        /// <summary>
        /// [MT] フックプロシージャ
        /// </summary>
        /// <param name="code">hook code</param>
        /// <param name="wParam">wParam</param>
        /// <param name="lParam">message</param>
        /// <returns>next hook result</returns>
        private int HookProc(Int32 code, IntPtr wParam, IntPtr lParam)
        {
            // Only HC_ACTION calls are inspected; the hooked message is read as a CWPSTRUCT from
            // lParam.
            if (code == 0 /*HC_ACTION*/)
            {
                CWPSTRUCT msg = (CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPSTRUCT));
                // A device-node change rebuilds the exclusion and dongle sets and forwards the
                // message to the native monitor, so both sides see the new device list.
                if (msg.msg == 537 /*WM_DEVICECHANGE*/ && msg.wParam.ToInt32() == 7 /*DBT_DEVNODES_CHANGED*/)
                {
                    // マウス除外デバイスリストを更新
                    this.UpdateExcusionDeviceList();

                    // デバイス情報を更新
                    InputMonitorWrapper.RawInput_NotifyDeviceChange(msg.hwnd, (uint)msg.wParam.ToInt32(), msg.lParam);
                }
            }
            // The next hook is always called whatever the message, so other hooks in the chain
            // keep receiving it.
            return this._hook.CallNextHook(code, wParam, lParam);
        }

        #endregion 内部処理メソッド
    }
}
