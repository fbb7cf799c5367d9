using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace WhiteBoard.Model.Service.Input
{
	/// <summary>
	/// InputMonitor.dll のラッパー。
	/// </summary>
	internal static class InputMonitorWrapper
	{
		#region RawInput APIs

		#region Definitions

		/// <summary>
		/// InputMonitor_GetHIDDeviceInfo() が返す情報。
		/// </summary>
		public struct DeviceInfo
		{
			/// <summary>
			/// デバイスへのハンドル。
			/// </summary>
			public IntPtr hDevice;

			/// <summary>
			/// デバイスのベンダーID。
			/// </summary>
			public uint dwVendorID;

			/// <summary>
			/// デバイスのプロダクトID。
			/// </summary>
			public uint dwProductID;

			/// <summary>
			/// デバイスのバージョン番号。
			/// </summary>
			public uint dwVersion;
		}

		/// <summary>
		/// 矩形領域。
		/// </summary>
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// HIDデバイスの情報。
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RID_DEVICE_INFO_HID
		{
			/// <summary>
			/// デバイスのベンダーID。
			/// </summary>
			public UInt32 dwVendorId;

			/// <summary>
			/// デバイスのプロダクトID。
			/// </summary>
			public UInt32 dwProductId;

			/// <summary>
			/// デバイスのバージョン番号。
			/// </summary>
			public UInt32 dwVersionNumber;

			/// <summary>
			/// 使用ページ番号（上位フィールド）
			/// </summary>
			public UInt16 usUsagePage;

			/// <summary>
			/// 使用ページ番号（下位フィールド）
			/// </summary>
			public UInt16 usUsage;
		}

		/// <summary>
		/// ペンの状態フラグ。
		/// </summary>
		[Flags]
		public enum PenFlags : uint
		{
			/// <summary>電池残量が弱い</summary>
			BatteryWeak = 0x1,

			/// <summary>リモートペン</summary>
			Remote = 0x2,

			/// <summary>背面の赤外線通信あり</summary>
			BackIR = 0x4,
		}

		/// <summary>
		/// ペンの世代。
		/// </summary>
		public enum PenGeneration : int
		{
			PB1 = 0,
			PB2 = 1,
		}

		/// <summary>
		/// ペンのスイッチのフラグ。
		/// </summary>
		[Flags]
		public enum PenSwitchFlags : uint
		{
			TipSwitch = 0x00000001,
			Switch1 = 0x00000002,
			Switch2 = 0x00000004,
			Switch3 = 0x00000008,
			Switch4 = 0x00000010,
			Switch5 = 0x00000020,
			Switch6 = 0x00000040,
			Switch7 = 0x00000080,
			Switch8 = 0x00000100,
		}

		/// <summary>
		/// ペンの種別。
		/// </summary>
		public enum PenType : int
		{
			None = 0,
			Mouse = 1,
			Eraser = 2,
			ColorBlack = 3,
			ColorRed = 4,
			ColorBlue = 5,
			ColorYellow = 7,
		}

		/// <summary>
		/// RawInputEvent に設定されるイベント種別。
		/// </summary>
		public enum RawInputEventType
		{
			Mask = 0xff00,  // マスク
			Mouse = 0x100,  // マウスイベント
			Pen = 0x200,  // ペンイベント

			/// <summary>上記以外</summary>
			None = 0,

			// マウスイベント
			MouseDown = Mouse | 0x01,   // マウスボタン押す
			MouseUp = Mouse | 0x02,  // マウスボタン離す
			MouseMove = Mouse | 0x03,   // マウス移動
			MouseWheel = Mouse | 0x04,   // マウスホイール移動

			// ペンイベント
			PenDown = Pen | 0x01,   // ペンを押す
			PenUp = Pen | 0x02,  // ペンを離す
			PenMove = Pen | 0x03,   // ペン移動
		}

		/// <summary>
		/// InputMonitor_GetEvent() で受け取るイベント。
		/// </summary>
		public struct RawInputEvent
		{
			/// <summary>
			/// イベント種別。
			/// </summary>
			public RawInputEventType nEventType;

			/// <summary>
			/// event から読み取ったデバイスID。
			/// </summary>
			public int nDeviceID;

			/// <summary>
			/// (x, y) の座標。
			/// </summary>
			public int lLocationX;
			public int lLocationY;

			/// <summary>
			/// ペン先のスイッチ。
			/// (Switch1 以降も含む)
			/// </summary>
			public uint dwSwitch;

			/// <summary>
			/// 筆圧係数 [0.0 - 1.0]。
			/// </summary>
			public float fPressureFactor;

			/// <summary>
			/// ペンの種別。
			/// ペン以外、または、取得できない時は -1。
			/// </summary>
			public int nPenType;

			/// <summary>
			/// ペンの電池残量が弱いか。
			/// Wacom製デバイスの場合のみ取得できる。
			/// -1:取得できない、0:残量は十分、1:残量が弱い。
			/// </summary>
			public int nBatteryWeak;

			/// <summary>
			/// リモートペンかを判定する。
			/// ペン以外、または、取得できない時は -1。
			/// Wacom製デバイスの場合のみ取得できる。
			/// </summary>
			public int nRemotePen;

			/// <summary>
			/// ペンの背面が赤外線センサと通信したかを判定する。
			/// ペン以外、または、取得できない時は -1。
			/// Wacom製デバイスの場合のみ取得できる。
			/// -1:取得できない、0:通信なし、1:通信あり
			/// </summary>
			public int nBackIR;

			/// <summary>
			/// ペンの世代。
			/// ペン以外、または、取得できない時は -1。
			/// Wacom製デバイスの場合のみ取得できる。
			/// -1:取得できない、0:PB1、1:PB2
			/// </summary>
			public int nPenGeneration;

			/// <summary>
			/// ペンの加速度センサの値で判定されたパネルのサイズ。
			/// ペン以外、または、取得できない時は -1。
			/// Wacom製デバイスの場合のみ取得できる。
			/// -1:取得できない、0:UXGADS13(1600x1200)、1:WidesizeSDRA1(1600x1000)、2:WidesizeSDRA2(1620x1000)
			/// 3:Full(1920x1080)、4:WXGAIPS(1280x800)、5:XGAIPS(1024x768)
			/// </summary>
			public int nPanelSize;

			/// <summary>
			/// 複数解像度参照モードを判定する。
			/// ペン以外、または、取得できない時は -1。
			/// -1:取得できない、0:複数解像度参照モードOFF、1:複数解像度参照モードON
			/// </summary>
			public int nMultiDisplay;

			/// <summary>
			/// WM_MOUSEWHEEL で通知されたホイール回転量。
			/// マウス以外、または、取得できない時は -1。
			/// </summary>
			public int nMouseWheelDelta;

			/// <summary>
			/// イベントのタイムスタンプ。
			/// </summary>
			public uint dwTimestamp;

			/// <summary>
			/// デバイス情報。
			/// </summary>
			/// <remarks>
			/// マウス、ペンの場合
			/// dwVendorID, dwProductID は0が設定される。
			/// dwVersion は 1 が設定される。
			/// </remarks>
			public DeviceInfo SourceDevice;
		}

		#endregion

		#region Methods

		/// <summary>
		/// デバイスの情報を取得する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "InputMonitor_GetHIDDeviceInfo")
		]
		public static extern Int32 InputMonitor_GetHIDDeviceInfo(
			[In] UInt32 dwVendorId,          // ベンダーID
			[In] UInt32 dwProductId,         // プロダクトID
			[In] Int32 nUsagePage,         // _D_EVICE_CAPS_USAGE_PAGEの値（Vista以降）
			[In] Int32 nUsage,               // _D_EVICE_CAPS_USAGEの値（Vista以降）
			[Out] out IntPtr pDevHandle,    // デバイスのハンドル
			[In, Out] IntPtr pDevInfo);       // デバイスの情報格納のポインタ

		/// <summary>
		/// デバイスが存在するかを調べる。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "InputMonitor_IsExistHIDDevice")
		]
		public static extern Int32 InputMonitor_IsExistHIDDevice(
			[In] UInt32 dwVendorId,          // ベンダーID
			[In] UInt32 dwProductId,         // プロダクトID
			[In] Int32 nUsagePage,         // _DEVICE_CAPS_USAGE_PAGEの値（Vista以降）
			[In] Int32 nUsage);               // _DEVICE_CAPS_USAGEの値（Vista以降）

		/// <summary>
		/// RawInput API を使用する前に一回呼び出す。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "RawInput_Initialize")
		]
		public static extern Int32 RawInput_Initialize();

		/// <summary>
		/// RawInput API の使用を終了する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "RawInput_Uninitialize")
		]
		public static extern Int32 RawInput_Uninitialize();

		/// <summary>
		/// 画面領域の取得。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "RawInput_GetScreenInfo")
		]
		public static extern Int32 RawInput_GetScreenInfo(
			[Out] out RECT pBounds,
			[Out] out Int32 nOrientation);

		/// <summary>
		/// 画面領域の設定。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "RawInput_SetScreenInfo")
		]
		public static extern Int32 RawInput_SetScreenInfo(
			[In] ref RECT pBounds,
			[In] Int32 nOrientation);

		/// <summary>
		/// イベントの記録を開始する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "RawInput_StartMonitoring")
		]
		public static extern Int32 RawInput_StartMonitoring();

		/// <summary>
		/// イベントの記録を終了する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "RawInput_StopMonitoring")
		]
		public static extern Int32 RawInput_StopMonitoring();

		/// <summary>
		/// 記録されたイベントを取得する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "RawInput_GetEvent")]
		// pBuffer を、pBuffer[uBufSize] として扱う。
		public static extern unsafe Int32 RawInput_GetEvent(
			[Out] RawInputEvent* pBuffer,
			[In] Int32 uBufSize,
			[Out] out Int32 puCount,
			[In] UInt32 dwTimeOut);  // msec, 無限=-1, 取得しない=0

		/// <summary>
		/// WM_DEVICECHANGE の再確認を促す。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "RawInput_NotifyDeviceChange")]
		public static extern Int32 RawInput_NotifyDeviceChange(
			[In] IntPtr hWnd,
			[In] UInt32 nEventType,  // WM_DEVICECHANGE
			[In] IntPtr dwData);     // DBT_CONFIGCHANGED

		#endregion

		#endregion

		#region MultiTouch APIs

		#region Definitions

		/// <summary>
		/// MultiTouchモニタの動作フラグ
		/// </summary>
		[Flags]
		public enum MonitorFlags : int
		{
			None = 0x0,

			/// <summary>シングルタッチ動作に切り替える</summary>
			SingleTouch = 0x1,
	
			/// <summary>Manipulation 処理を無効にする（旧システム API に切り替える）</summary>
			ManipulationDisabled = 0x2,
		}

		/// <summary>
		/// マルチタッチの種別。
		/// </summary>
		public enum MultiTouchEventType
		{
			/// <summary>不明</summary>
			None,

			/// <summary>ダウン</summary>
			Down, 

			/// <summary>アップ</summary>
			Up,

			/// <summary>移動</summary>
			Move,
		}

		/// <summary>
		/// MultiTouchイベントのパラメータ。
		/// </summary>
		public struct MultiTouchEvent
		{
			/// <summary>
			/// イベントの種別。
			/// </summary>
			public MultiTouchEventType nEventType;

			/// <summary>
			/// イベントを発生させるデバイスの識別番号。
			/// </summary>
			public Int32 nContactID;

			/// <summary>
			/// デバイス原点の座標系のx座標(px)。
			/// </summary>
			public Int32 lLocationX;

			/// <summary>
			/// デバイス原点の座標系のy座標(px)。
			/// </summary>
			public Int32 lLocationY;

			/// <summary>
			/// 接触面の長さ(px)。
			/// </summary>
			public Int32 lContactWidth;

			/// <summary>
			/// 接触面の幅(px)。
			/// </summary>
			public Int32 lContactHeight;

			/// <summary>
			/// イベントのタイムスタンプ(ms)。
			/// </summary>
			public UInt32 dwTimestamp;

			/// <summary>
			/// 入力デバイス情報。
			/// </summary>
			public DeviceInfo SourceDevice;

			/// <summary>
			/// 入力デバイス毎のカウンタ（値はデバイスで設定された物をそのまま渡す）。
			/// </summary>
			public UInt32 dwTickCount;
		}        

		/// <summary>
		/// Manipulation モデルのイベント種別
		/// </summary>
		public enum ManipulationEventType
		{
			/// <summary>操作のタイミング外のメッセージ</summary>
			None,

			/// <summary>1操作の単位の開始を通知する</summary>
			Start,
	
			/// <summary>1操作の単位の終了を通知する</summary>
			Complete,

			/// <summary>不正な操作を操作の単位の終了を通知する</summary>
			Abort,
	
			/// <summary>拡大縮小、回転、平行移動した事を通知する</summary>
			Delta,

			/// <summary>開始していた全ての操作が慣性で移動中である事を通知する</summary>
			Inertia,
		}

		/// <summary>
		/// ManipulationDisabledが設定されていない時に発生する操作の情報。
		/// </summary>
		public struct ManipulationEvent
		{
			/// <summary>
			/// 発生したイベントの種別。
			/// </summary>
			public ManipulationEventType nEventType;

			/// <summary>
			/// 操作が始まったウインドウのハンドル。
			/// </summary>
			public IntPtr hWnd;

			/// <summary>
			/// 操作を囲む矩形のOrigin.X。
			/// 操作を囲む矩形が画面からはみ出る場合がある事に注意する。
			/// 座標はデバイスの座標から変換されている事に注意する。
			/// </summary>
			public float fX;

			/// <summary>
			/// 操作を囲む矩形のOrigin.Y。
			/// 操作を囲む矩形が画面からはみ出る場合がある事に注意する。
			/// 座標はデバイスの座標から変換されている事に注意する。
			/// </summary>
			public float fY;

			/// <summary>
			/// 平行移動の量。X。
			/// </summary>
			public float fTranslationDeltaX;

			/// <summary>
			/// 平行移動の量。Y。
			/// </summary>
			public float fTranslationDeltaY;

			/// <summary>
			/// 拡大縮小。回転中心の移動も含む。
			/// </summary>
			public float fScaleDelta;

			/// <summary>
			/// 回転中心の移動。
			/// Zoomによって接点間の距離が変化した時に使用可能。
			/// bufferがNULLであり、flagにMANIPULATIONDISABLEDが設定されていない時は0。
			/// </summary>
			public float fExpansionDelta;
			
			/// <summary>
			/// 回転量。degree。
			/// </summary>
			public float fRotationDelta;
			
			/// <summary>
			/// 操作開始からの平行移動量の総計。Ｘ方向。
			/// </summary>			
			public float fCumulativeTranslationX;
			
			/// <summary>
			/// 操作開始からの平行移動量の総計。Ｙ方向。
			/// </summary>	
			public float fCumulativeTranslationY;
			
			/// <summary>
			/// 操作開始からの拡大縮小量の総計。
			/// bufferがNULLであり、flagにMANIPULATIONDISABLEDが設定されていない時は1。
			/// </summary>	
			public float fCumulativeScale;
			
			/// <summary>
			/// 操作開始からの回転中心の移動量の総計。
			/// Zoomによって接点間の距離が変化した時に使用可能。
			/// bufferがNULLであり、flagにMANIPULATIONDISABLEDが設定されていない時は0。
			/// </summary>	
			public float fCumulativeExpansion;

			/// <summary>
			/// 操作開始からの回転量の総計。degree。
			/// </summary>			
			public float fCumulativeRotation;

			/// <summary>
			/// イベントのタイムスタンプ(ms)。
			/// </summary>
			public UInt32 dwTimestamp;
		}

		#endregion

		#region Methods

		/// <summary>
		/// MultiTouch API を使用する前に一回呼び出す。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_Initialize")
		]
		public static extern Int32 MultiTouch_Initialize();

		/// <summary>
		/// MultiTouch API の使用を終了する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_Uninitialize")
		]
		public static extern Int32 MultiTouch_Uninitialize();

		/// <summary>
		/// MultiTouchデバイスの通知を受信するWindowを登録する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_RegisterWindow")
		]
		public static extern Int32 MultiTouch_RegisterWindow(
			[In] IntPtr hwnd,
			// ManipulationAPIを使用する場合にはTrue。Falseの場合はシングルタッチ操作。
			[In] bool bManipulation);

		/// <summary>
		/// MultiTouch 通知の登録を解除する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_UnregisterWindow")
		]
		public static extern Int32 MultiTouch_UnregisterWindow(
			[In] IntPtr hwnd);

		/// <summary>
		/// MultiTouch 動作フラグを取得する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_GetFlags")
		]
		public static extern Int32 MultiTouch_GetFlags(
			[Out] out MonitorFlags pdwFlags);

		/// <summary>
		/// MultiTouch 動作フラグを設定する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_SetFlags")
		]
		public static extern Int32 MultiTouch_SetFlags(
			[In] MonitorFlags dwFlags);

		/// <summary>
		/// イベントの記録を開始する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_StartMonitoring")
		]
		public static extern Int32 MultiTouch_StartMonitoring();

		/// <summary>
		/// イベントの記録を終了する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_StopMonitoring")
		]
		public static extern Int32 MultiTouch_StopMonitoring();

		/// <summary>
		/// MultiTouchイベント操作情報を取得する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_GetEvent")]
		// pBuffer を、pBuffer[uBufSize] として扱う。
		public static extern unsafe Int32 MultiTouch_GetEvent(
			[Out] MultiTouchEvent* pBuffer,
			[In] Int32 uBufSize,
			[Out] out Int32 puCount,
			// 無限待ち（INFINITE）の指定を、どの環境からでも正しく指定するために符号付きINT型ではなく
			// 符号無しINT型に変更しています。
			[In] UInt32 dwTimeOut);

		/// <summary>
		/// ManipulationDisabledが設定されていない時に記録された操作情報を取得する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "MultiTouch_GetManipulationEvent")]
		public static extern unsafe Int32 MultiTouch_GetManipulationEvent(
			[Out] ManipulationEvent* pBuffer,
			[In] Int32 uBufSize,
			[Out] out Int32 puCount,
			[In] UInt32 dwTimeOut);

		#endregion

		#endregion

		#region Gesture APIs

		#region Definitions

		/// <summary>
		/// 入力したジェスチャ情報を格納する構造体の種別。
		/// </summary>
		public enum GestureEventType
		{
			None,
			Begin,
			End,
			Zoom,
			Pan,
			Rotate,
			TwoFingerTap,
			PressAndTap
		}

		/// <summary>
		/// 入力したジェスチャ情報のフラグ。
		/// </summary>
		[Flags]
		public enum GestureStateFlags : UInt32
		{
			/// <summary>
			/// 操作が開始されたことを通知する。
			/// </summary>
			Begin = 0x1,

			/// <summary>
			/// 操作によって、制止画面が慣性による移動中である事を通知する。
			/// </summary>
			Inertia = 0x2,

			/// <summary>
			/// 操作が終了する。
			/// </summary>
			End = 0x4,
		};

		/// <summary>
		/// ジェスチャ情報。
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 28)]
		public struct GestureEvent
		{
			/// <summary>
			/// ジェスチャタイプ。
			/// </summary>
			[FieldOffset(0)]
			public GestureEventType nEventType;

			/// <summary>
			/// ジェスチャ状態。
			/// </summary>
			[FieldOffset(4)]
			public GestureStateFlags dwState;

			/// <summary>
			/// タイムスタンプ。
			/// </summary>
			[FieldOffset(8)]
			public UInt32 dwTimestamp;

			/// <summary>
			/// ズームのパラメータ。EventTypeが Zoom 時に有効。
			/// </summary>
			[FieldOffset(12)]
			public ZoomParam Zoom;

			/// <summary>
			/// パンのパラメータ。EventTypeが Pan 時に有効。
			/// </summary>
			[FieldOffset(12)]
			public PanParam Pan;

			/// <summary>
			/// ローテートのパラメータ。EventTypeが Rotate 時に有効。
			/// </summary>
			[FieldOffset(12)]
			public RotateParam Rotate;

			/// <summary>
			/// 2本指で叩くパラメータ。EventTypeが TwoFingerTap 時に有効。
			/// </summary>
			[FieldOffset(12)]
			public TwoFingerTapParam TwoFingerTap;

			/// <summary>
			/// 押し込んだまま2点目をタップした時の操作情報。EventTypeが PressAndTap 時に有効。
			/// </summary>
			[FieldOffset(12)]
			public PressAndTapParam PressAndTap;

			public struct ZoomParam
			{
				public Int32 lCenterX;
				public Int32 lCenterY;
				public Double dZoomFactor;
			}

			public struct PanParam
			{
				public Int32 lLocationX;
				public Int32 lLocationY;
				public Int32 lDistance;
				public Int32 lInertiaVectorX;
				public Int32 lInertiaVectorY;
			}

			public struct RotateParam
			{
				public Int32 lCenterX;
				public Int32 lCenterY;
				public Double dAngle;
			}

			public struct TwoFingerTapParam
			{
				public Int32 lCenterX;
				public Int32 lCenterY;
				public Int32 lDistance;
			}

			public struct PressAndTapParam
			{
				public Int32 lLocationX;
				public Int32 lLocationY;
				public Int32 lDistance;
				public Int32 lDiff;
			}
		};

		/// <summary>
		/// タッチジェスチャの種類の組み合わせ
		/// </summary>
		[Flags]
		public enum GestureType : uint
		{
			None = 0x0,
			Zoom = 0x00000001,
			Pan = 0x00000002,
			Rotate = 0x00000004,
			TwoFingerTap = 0x00000008,
			PressAndTap = 0x00000010,

			All = Zoom | Pan | Rotate | TwoFingerTap | PressAndTap,

			Pan_SingleFingerHorizontally= 0x00010000,
			Pan_SingleFingerVertically= 0x00020000,
			Pan_Gutter = 0x00040000,
			Pan_Inertia = 0x00080000
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gesture API を使用する前に一回呼び出す。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "Gesture_Initialize")
		]
		public static extern Int32 Gesture_Initialize();

		/// <summary>
		/// Gesture API の使用を終了する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "Gesture_Uninitialize")
		]
		public static extern Int32 Gesture_Uninitialize();

		/// <summary>
		/// Gestureデバイスの通知を受信するWindowを登録する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "Gesture_RegisterWindow")
		]
		public static extern Int32 Gesture_RegisterWindow(
			// 登録を開始するウインドウのハンドル
			[In] IntPtr hwnd,
			// 受信するイベント。
			// GestureType を 32bit の符号なし整数に変換して渡す。
			[In] UInt32 dwGestureTypes
		);

		/// <summary>
		/// Gesture 通知の登録を解除する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "Gesture_UnregisterWindow")
		]
		public static extern Int32 Gesture_UnregisterWindow(
			[In] IntPtr hwnd);

		/// <summary>
		/// イベントの記録を開始する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "Gesture_StartMonitoring")
		]
		public static extern Int32 Gesture_StartMonitoring();

		/// <summary>
		/// イベントの記録を終了する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "Gesture_StopMonitoring")
		]
		public static extern Int32 Gesture_StopMonitoring();

		/// <summary>
		/// Gestureイベントを取得する。
		/// </summary>
		[DllImport("InputMonitor.dll",
			SetLastError = false,
			CallingConvention = CallingConvention.StdCall,
			CharSet = CharSet.Unicode,
			ExactSpelling = true,
			PreserveSig = true,
			EntryPoint = "Gesture_GetEvent")]
		public static extern unsafe Int32 Gesture_GetEvent(
			[Out] GestureEvent* pBuffer,
			[In] Int32 uBufSize,
			[Out] out Int32 puCount,
			[In] UInt32 dwTimeOut);
		#endregion

		#endregion

		#region シンプルなラッパー関数

		/// <summary>
		/// このクラスで使用する全てのAPIを初期化する。
		/// </summary>
		/// <exception cref="InputMonitorException">
		/// 初期化に失敗。
		/// </exception>
		public static void Initialize()
		{
			try
			{
				int hr = RawInput_Initialize();
				if (hr < 0)
					throw new InputMonitorException("RawInput_Initialize() failed.", hr);

				hr = MultiTouch_Initialize();
				if (hr < 0)
					throw new InputMonitorException("MultiTouch_Initialize() failed.", hr);

				hr = Gesture_Initialize();
				if (hr < 0)
					throw new InputMonitorException("Gesture_Initialize() failed.", hr);
			}
			catch (Exception)
			{
				// 初期化の一部に失敗していた場合がありえるので、リソースを解放して再度スローする。
				Uninitialize();
				throw;
			}
		}

		/// <summary>
		/// このクラスで初期化の終了処理をする。
		/// </summary>
		public static void Uninitialize()
		{
			InputMonitorWrapper.RawInput_Uninitialize();  // 初期化されていなくてもエラーが返るだけで問題ない。
			InputMonitorWrapper.MultiTouch_Uninitialize();
			InputMonitorWrapper.Gesture_Uninitialize();
		}

		#region Raw Input

		/// <summary>
		/// 画面領域を取得する。
		/// </summary>
		/// <param name="bounds">デスクトップ座標系における画面領域。</param>
		/// <param name="orientation">描画領域を決める画面の向き。</param>
		/// <exception cref="InputMonitorException">
		/// 画面領域を取得できない。
		/// </exception>
		public static void RawInput_GetScreenInfo(out Rectangle bounds, out ScreenOrientation orientation)
		{
			RECT _bounds;
			Int32 _orientation;
			Int32 hr = RawInput_GetScreenInfo(out _bounds, out _orientation);
			if (hr < 0)
			{
				throw new InputMonitorException("RawInput_GetScreenInfo() failed.", hr);
			}

			bounds = new Rectangle(_bounds.left, _bounds.top, _bounds.right - _bounds.left, _bounds.bottom - _bounds.top);
			orientation = (ScreenOrientation)_orientation;
		}

		/// <summary>
		/// 画面領域を設定する。
		/// </summary>
		/// <param name="bounds">デスクトップ座標系における画面領域。</param>
		/// <param name="orientation">描画領域を決める画面の向き。</param>
		/// <exception cref="InputMonitorException">
		/// 画面領域を設定できない。
		/// </exception>
		public static void RawInput_SetScreenInfo(Rectangle bounds, ScreenOrientation orientation)
		{
			RECT _bounds = new RECT() { left = bounds.Left, top = bounds.Top, right = bounds.Right, bottom = bounds.Bottom };
			Int32 hr = RawInput_SetScreenInfo(ref _bounds, (Int32)orientation);
			if (hr < 0)
			{
				throw new InputMonitorException("RawInput_SetScreenInfo() failed.", hr);
			}
		}

		/// <summary>
		/// 記録されたイベントを取得する。
		/// </summary>
		/// <param name="events">取得したイベントのデータを格納する配列。</param>
		/// <param name="timeOut">
		/// Timeout値は以下のように設定することが出来る。
		///   p =  0, 指定した情報バッファに符合する入力がない場合、すぐに返ります
		///         (データが返らない場合は、戻り値に0が返ります)。
		///   p = -1, 情報バッファに符合するデータがある場合または、エラーが発生した場合だけ返ります。
		///   p = その他, 情報バッファに符合するデータがある場合、エラーが発生した場合、指定したミリ秒経過のどれかで返ります。
		/// </param>
		/// <returns>戻り値は、eventsに記録されている有効な入力情報の数量。</returns>
		/// <exception cref="InputMonitorException">
		/// イベントを取得できない。
		/// </exception>
		public static unsafe Int32 RawInput_GetEvent(RawInputEvent[] events, uint timeOut)
		{
			Int32 count;
			fixed (RawInputEvent* pEvents = events)
			{
				Int32 hr = RawInput_GetEvent(pEvents, events.Length, out count, timeOut);
				if (hr < 0)
				{
					throw new InputMonitorException("RawInput_GetEvent() failed.", hr);
				}
			}
			return count;
		}

		#endregion

		#region MultiTouch

		/// <summary>
		/// 記録されたイベントを取得する。
		/// </summary>
		/// <param name="events">取得したイベントのデータを格納する配列。</param>
		/// <param name="timeOut">
		/// Timeout値は以下のように設定することが出来る。
		///   p =  0, 指定した情報バッファに符合する入力がない場合、すぐに返ります
		///         (データが返らない場合は、戻り値に0が返ります)。
		///   p = -1, 情報バッファに符合するデータがある場合または、エラーが発生した場合だけ返ります。
		///   p = その他, 情報バッファに符合するデータがある場合、エラーが発生した場合、指定したミリ秒経過のどれかで返ります。
		/// </param>
		/// <returns>戻り値は、eventsに記録されている有効な入力情報の数量。</returns>
		/// <exception cref="InputMonitorException">
		/// イベントを取得できない。
		/// </exception>
		public static unsafe Int32 MultiTouch_GetEvent(MultiTouchEvent[] events, uint timeOut)
		{
			Int32 count;
			fixed (MultiTouchEvent* pEvents = events)
			{
				Int32 len = (pEvents != null) ? events.Length : 0;
				Int32 hr = InputMonitorWrapper.MultiTouch_GetEvent(pEvents, len, out count, timeOut);
				if (hr < 0)
				{
					throw new InputMonitorException("MultiTouch_GetInputEvent() failed.", hr);
				}
			}
			return count;
		}

		/// <summary>
		/// ManipulationDisabledが設定されていない時に記録された操作情報を取得する。
		/// </summary>
		/// <param name="events">操作情報を受け取る配列。</param>
		/// <param name="timeOut">
		/// Timeout値は以下のように設定することが出来る。
		///   p =  0, 指定した情報バッファに符合する入力がない場合、すぐに返ります
		///         (データが返らない場合は、戻り値に0が返ります)。
		///   p = -1, 情報バッファに符合するデータがある場合または、エラーが発生した場合だけ返ります。
		///   p = その他, 情報バッファに符合するデータがある場合、エラーが発生した場合、指定したミリ秒経過のどれかで返ります。
		/// </param>
		/// <returns>戻り値は、eventsに記録されている有効な入力情報の数量</returns>
		/// <exception cref="InputMonitorException">
		/// イベントを取得できない。
		/// </exception>
		public static unsafe Int32 MultiTouch_GetManipulationEvent(ManipulationEvent[] events, uint timeOut)
		{
			Int32 count;
			fixed (ManipulationEvent* pEvents = events)
			{
				Int32 hr = MultiTouch_GetManipulationEvent(pEvents, events.Length, out count, timeOut);
				if (hr < 0)
				{
					throw new InputMonitorException("MultiTouch_GetManipulationEvent() failed.", hr);
				}
			}
			return count;
		}

		#endregion

		#region Gesture

		/// <summary>
		/// 記録されたイベントを取得する。
		/// </summary>
		/// <param name="events">取得したイベントのデータを格納する配列。</param>
		/// <param name="timeOut">
		/// Timeout値は以下のように設定することが出来る。
		///   p =  0, 指定した情報バッファに符合する入力がない場合、すぐに返ります
		///         (データが返らない場合は、戻り値に0が返ります)。
		///   p = -1, 情報バッファに符合するデータがある場合または、エラーが発生した場合だけ返ります。
		///   p = その他, 情報バッファに符合するデータがある場合、エラーが発生した場合、指定したミリ秒経過のどれかで返ります。
		/// </param>
		/// <returns>戻り値は、eventsに記録されている有効な入力情報の数量。</returns>
		/// <exception cref="InputMonitorException">
		/// イベントを取得できない。
		/// </exception>
		public static unsafe Int32 Gesture_GetEvent(GestureEvent[] events, uint timeOut)
		{
			Int32 count;
			fixed (GestureEvent* pEvents = events)
			{
				Int32 hr = Gesture_GetEvent(pEvents, events.Length, out count, timeOut);
				if (hr < 0)
				{
					throw new InputMonitorException("Gesture_GetEvent() failed.", hr);
				}
			}
			return count;
		}

		#endregion

		#endregion
	}
}
