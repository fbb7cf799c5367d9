/*
 * Converts native raw-input (mouse and pen) and multitouch event structs into one event-args
 * shape. Each constructor maps the native event kind onto TouchDown, TouchUp or TouchMove and
 * builds a PenID from the device kind and number. It copies location and timestamp, and turns
 * native -1 "unavailable" values into null on the nullable properties. All switch booleans are
 * views over the single Switch bit word. The eraser and object-select properties read those bits
 * according to IsRemotePen and PenGeneration, so those values must be set before the derived
 * properties mean anything.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

namespace WhiteBoard.Model.Service.Input
{
	/// <summary>
	/// ペン・端面入力とタッチ入力の情報 EventArgs 派生クラス。
	/// </summary>
	public class PenTouchEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// パラメータ無しのコンストラクタ。
		/// </summary>
		public PenTouchEventArgs()
		{
		}

		/// <summary>
		/// InputMonitorCS 内部で使用するコンストラクタ。
		/// ペン入力、及び、端面入力で使用する。
		/// </summary>
		/// <param name="ev">RawEvent. RawInputAPI から通知されたイベント。</param>
		internal PenTouchEventArgs(InputMonitorWrapper.RawInputEvent ev)
		{
			// Masking with 0xff00 keeps only the category byte, e.g. MouseMove 0x103 & 0xff00 =
			// 0x100 = Mouse. An event in neither category (None) leaves EventType at its default
			// and PenID unset.
			if ((ev.nEventType & InputMonitorWrapper.RawInputEventType.Mask) == InputMonitorWrapper.RawInputEventType.Mouse)
			{
				// MouseWheel (0x104) matches no case, so EventType keeps its default value even
				// though PenID is still assigned below.
				switch (ev.nEventType)
				{
					case InputMonitorWrapper.RawInputEventType.MouseDown:
						EventType = PenTouchEventType.TouchDown;
						break;
					case InputMonitorWrapper.RawInputEventType.MouseUp:
						EventType = PenTouchEventType.TouchUp;
						break;
					case InputMonitorWrapper.RawInputEventType.MouseMove:
						EventType = PenTouchEventType.TouchMove;
						break;
				}
				// The device number is tagged with the Mouse kind, so the same number coming from
				// a pen or touch contact yields a PenID of a different kind.
				PenID = new PenID(PenIDType.Mouse, ev.nDeviceID);
			}
			else if ((ev.nEventType & InputMonitorWrapper.RawInputEventType.Mask) == InputMonitorWrapper.RawInputEventType.Pen)
			{
				switch (ev.nEventType)
				{
					case InputMonitorWrapper.RawInputEventType.PenDown:
						EventType = PenTouchEventType.TouchDown;
						break;
					case InputMonitorWrapper.RawInputEventType.PenUp:
						EventType = PenTouchEventType.TouchUp;
						break;
					case InputMonitorWrapper.RawInputEventType.PenMove:
						EventType = PenTouchEventType.TouchMove;
						break;
				}
				PenID = new PenID(PenIDType.Pen, ev.nDeviceID);
			}

			// 座標
			this.Location = new System.Drawing.Point((Int32)ev.lLocationX, (Int32)ev.lLocationY);

			// スイッチの状態
			this.TipSwitch = ((ev.dwSwitch & 0x00000001) != 0);
			// Each setter sets or clears one bit of Switch, so this block rebuilds Switch from the
			// low nine bits of dwSwitch; higher bits are dropped. Example: dwSwitch 0x81 sets
			// TipSwitch and Switch7, giving Switch = 0x81.
			this.Switch1 = ((ev.dwSwitch & 0x00000002) != 0);
			this.Switch2 = ((ev.dwSwitch & 0x00000004) != 0);
			this.Switch3 = ((ev.dwSwitch & 0x00000008) != 0);
			this.Switch4 = ((ev.dwSwitch & 0x00000010) != 0);
			this.Switch5 = ((ev.dwSwitch & 0x00000020) != 0);
			this.Switch6 = ((ev.dwSwitch & 0x00000040) != 0);
			this.Switch7 = ((ev.dwSwitch & 0x00000080) != 0);
			this.Switch8 = ((ev.dwSwitch & 0x00000100) != 0);

			// イベントのタイムスタンプ(msec)
			this.Timestamp = (Int32)ev.dwTimestamp;

			// ペンの筆圧係数
			this.PressureFactor = ev.fPressureFactor;

			// ペンの種別他
			if (ev.nPenType >= 0)
			{
				// Any negative native value skips the assignment and leaves the property null. A
				// nonnegative value is cast straight onto the enum's numeric values.
				this.PenType = (PenType)ev.nPenType;
			}
			if (ev.nBatteryWeak >= 0)
			{
				// Zero maps to false and any positive value to true.
				this.IsBatteryWeak = ev.nBatteryWeak != 0 ? true : false;
			}
			if (ev.nRemotePen >= 0)
			{
				this.IsRemotePen = ev.nRemotePen != 0 ? true : false;
			}
			if (ev.nBackIR >= 0)
			{
				this.IsBackIR = ev.nBackIR != 0 ? true : false;
			}
			if (ev.nPenGeneration >= 0)
			{
				// This value decides whether Switch1 is reported as ObjectSelectSwitch.
				this.PenGeneration = (PenGeneration)ev.nPenGeneration;
			}
			if (ev.nPanelSize >= 0)
			{
				this.PanelSize = (Int32)ev.nPanelSize;
			}
			if (ev.nMultiDisplay >= 0)
			{
				this.MultiDisplay = (Int32)ev.nMultiDisplay;
			}
		}

		/// <summary>
		/// InputMonitorCS 内部で使用するコンストラクタ。
		/// タッチ入力で使用する。
		/// </summary>
		/// <param name="ev">アンマネージ側から通知されたイベント。</param>
		internal PenTouchEventArgs(InputMonitorWrapper.MultiTouchEvent ev)
		{
			// イベントの種類
			if (ev.nEventType == InputMonitorWrapper.MultiTouchEventType.Down)
			{
				// Touch has no switch word, so TipSwitch is set only for Down and Move. Up leaves
				// it false, which makes PressureFactor 0.0 below. None leaves both EventType and
				// TipSwitch at their defaults.
				EventType = PenTouchEventType.TouchDown;
				TipSwitch = true;
			}
			else if (ev.nEventType == InputMonitorWrapper.MultiTouchEventType.Up)
			{
				EventType = PenTouchEventType.TouchUp;
			}
			else if (ev.nEventType == InputMonitorWrapper.MultiTouchEventType.Move)
			{
				EventType = PenTouchEventType.TouchMove;
				TipSwitch = true;
			}
			// The contact number keeps separate fingers apart within the Touch kind.
			PenID = new PenID(PenIDType.Touch, ev.nContactID);

			// デバイス原点の座標系のx座標(px 単位)
			Location = new System.Drawing.Point((Int32)ev.lLocationX, (Int32)ev.lLocationY);

			// イベントのタイムスタンプ(msec)
			Timestamp = (Int32)ev.dwTimestamp;

			// ペンの筆圧係数：タッチには筆圧がないので、接触中は 1.0、それ以外は 0.0 とする。
			PressureFactor = TipSwitch ? 1.0F : 0.0F;

			// 接触面のサイズ
			if ((ev.lContactWidth >= 0) && (ev.lContactHeight >= 0))
			{
				// The size is kept only when both dimensions are nonnegative; otherwise
				// ContactSize stays null.
				ContactSize = new System.Drawing.Size((Int32)ev.lContactWidth, (Int32)ev.lContactHeight);
			}

			// デバイス情報
			ProductId = ev.SourceDevice.dwProductID;
			// Only this constructor copies device information. Args built from raw input therefore
			// keep 0 in all three fields.
			VendorId = ev.SourceDevice.dwVendorID;
			DeviceVersion = ev.SourceDevice.dwVersion;
		}
		#endregion

		#region Properties

		/// <summary>
		/// イベントの種別。
		/// </summary>
		public PenTouchEventType EventType { get; set; }

		/// <summary>
		/// PenID.type = Mouse,Pen,Touch.
		/// PenID.value = 端末ごとのシステム予約ID.
		/// </summary>
		public PenID PenID { get; set; }

		/// <summary>
		/// デバイスの座標系が保持するX,Y座標.
		/// </summary>
		public System.Drawing.Point Location { get; set; }

		/// <summary>
		/// [0 - 1] マウスやタッチの場合の値は 0 or 1.
		/// </summary>
		public float PressureFactor { get; set; }

		/// <summary>
		/// スイッチの状態。
		/// ビット0がペン先スイッチ、ビット1-8がサイドスイッチ1-8に相当します。
		/// ビットON:On、ビットOFF:Off。
		/// </summary>
		public UInt32 Switch { get; internal set; }

		/// <summary>
		/// ペン先接触スイッチ。
		/// </summary>
		public bool TipSwitch
		{
			// Each switch property uses the bit position equal to its switch number, with 0 for
			// the tip. Reads and writes always go through Switch and never through a separate
			// field.
			get { return this.GetSwitchFlag(0); }
			set { this.SetSwitchFlag(0, value); }
		}

		/// <summary>
		/// サイドスイッチ1。
		/// </summary>
		public bool Switch1
		{
			get { return this.GetSwitchFlag(1); }
			set { this.SetSwitchFlag(1, value); }
		}

		/// <summary>
		/// サイドスイッチ2。
		/// </summary>
		public bool Switch2
		{
			get { return this.GetSwitchFlag(2); }
			set { this.SetSwitchFlag(2, value); }
		}

		/// <summary>
		/// サイドスイッチ3。
		/// </summary>
		public bool Switch3
		{
			get { return this.GetSwitchFlag(3); }
			set { this.SetSwitchFlag(3, value); }
		}

		/// <summary>
		/// サイドスイッチ4。
		/// </summary>
		public bool Switch4
		{
			get { return this.GetSwitchFlag(4); }
			set { this.SetSwitchFlag(4, value); }
		}

		/// <summary>
		/// サイドスイッチ5。
		/// </summary>
		public bool Switch5
		{
			get { return this.GetSwitchFlag(5); }
			set { this.SetSwitchFlag(5, value); }
		}

		/// <summary>
		/// サイドスイッチ6。
		/// </summary>
		public bool Switch6
		{
			get { return this.GetSwitchFlag(6); }
			set { this.SetSwitchFlag(6, value); }
		}

		/// <summary>
		/// サイドスイッチ7。
		/// </summary>
		public bool Switch7
		{
			get { return this.GetSwitchFlag(7); }
			set { this.SetSwitchFlag(7, value); }
		}

		/// <summary>
		/// サイドスイッチ8。
		/// </summary>
		public bool Switch8
		{
			get { return this.GetSwitchFlag(8); }
			set { this.SetSwitchFlag(8, value); }
		}

		/// <summary>
		/// オブジェクト移動スイッチであるかを判定する。
		/// </summary>
		public bool ObjectSelectSwitch
		{
			get
			{
				// Only a PB2 pen reports Switch1 as the object-select switch. A PB1 pen or an
				// unknown generation returns false whatever Switch1 holds.
				if (this.PenGeneration != null)
				{
					if (this.PenGeneration.Value == Input.PenGeneration.PB2)
					{
						return this.Switch1;
					}
				}
				return false;
			}
			// The setter silently ignores the value unless PenGeneration is already PB2, so
			// PenGeneration must be assigned first.
			internal set
			{
				if (this.PenGeneration != null)
				{
					if (this.PenGeneration.Value == Input.PenGeneration.PB2)
					{
						this.Switch1 = value;
					}
				}
			}
		}

		/// <summary>
		/// 消しゴムスイッチであるかを判定する。
		/// (通常消しゴム、リモート消しゴムを含む)
		/// </summary>
		public bool EraserSwitch
		{
			// At most one of the two sources can be true, because each requires the opposite
			// IsRemotePen value.
			get { return this.NormalEraserSwitch | this.RemoteEraserSwitch; }
		}

		/// <summary>
		/// 通常の消しゴムスイッチであるかを判定する。
		/// </summary>
		public bool NormalEraserSwitch
		{
			get
			{
				// A null IsRemotePen makes both eraser properties false. A non-remote pen uses
				// Switch8 and a remote pen uses Switch6.
				if (this.IsRemotePen != null)
				{
					if (this.IsRemotePen.Value == false)
					{
						return this.Switch8;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// リモート消しゴムスイッチであるかを判定する。
		/// </summary>
		public bool RemoteEraserSwitch
		{
			get
			{
				if (this.IsRemotePen != null)
				{
					if (this.IsRemotePen.Value == true)
					{
						return this.Switch6;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// イベントのタイムスタンプ(ms)。
		/// </summary>
		public Int32 Timestamp { get; set; }


		/// <summary>
		/// ペンの種別。ペン以外、もしくは取得できない場合は null。
		/// Wacom製デバイスの場合のみ取得できる。
		/// </summary>
		public PenType? PenType { get; set; }

		/// <summary>
		/// 電池残量が弱いか。ペン以外、もしくは取得できない場合は null。
		/// Wacom製デバイスの場合のみ取得できる。
		/// </summary>
		public bool? IsBatteryWeak { get; set; }

		/// <summary>
		/// ペンの世代。ペン以外、もしくは取得できない場合は null。
		/// Wacom製デバイスの場合のみ取得できる。
		/// </summary>
		public PenGeneration? PenGeneration { get; set; }

		/// <summary>
		/// ペンの背面が赤外線センサと通信したか。ペン以外、もしくは取得できない場合は null。
		/// Wacom製デバイスの場合のみ取得できる。
		/// </summary>
		public bool? IsBackIR { get; set; }

		/// <summary>
		/// リモートペンか。ペン以外、もしくは取得できない場合は null。
		/// Wacom製デバイスの場合のみ取得できる。
		/// </summary>
		public bool? IsRemotePen { get; set; }

		/// <summary>
		/// パネルのサイズ。
		/// 0:UXGA(1600x1200)、1:WideUXGA1(1600x1000)、2:WideUXGA2(1620x1000)、
		/// 3:FullHd(1920x1080)、4:WXGA(1280x800)、5:XGA(1024x768)
		/// ペン以外、もしくは取得できない場合は null。
		/// Wacom製デバイスの場合のみ取得できる。
		/// </summary>
		public Int32? PanelSize { get; set; }

		/// <summary>
		/// 複数解像度参照モードであるか。
		/// ペン以外、もしくは取得できない場合は null。
		/// Wacom製デバイスの場合のみ取得できる。
		/// </summary>
		public int? MultiDisplay { get; set; }

		/// <summary>
		/// 接触面のサイズ。
		/// 取得できない場合は null。
		/// </summary>
		public System.Drawing.Size? ContactSize { get; set; }

		/// <summary>
		/// デバイスの情報。
		/// Pen, Mouse の場合 ProductId, VendorId は 0、DeviceVersion は 1.
		/// </summary>
		public UInt32 ProductId { get; set; }
		public UInt32 VendorId { get; set; }
		public UInt32 DeviceVersion { get; set; }

		#endregion

		#region Other Method

		/// <summary>
		/// イベントが発生した座標をパネル座標系に変換する。
		/// </summary>
		/// <param name="visual">
		/// 座標を変換するコントロール (パネル領域を取得するため)。
		/// </param>
		public System.Windows.Point GetPosition(Visual visual)
		{
			// Location is in screen pixels, and PointFromScreen maps it into the visual's own
			// coordinates. WPF throws if the visual is not connected to a presentation source.
			return visual.PointFromScreen(new System.Windows.Point(this.Location.X, this.Location.Y));
		}

		#endregion

		#region Private Method

		private bool GetSwitchFlag(int bitPos)
		{
			// bitPos ranges from 0 to 8 as used here, e.g. bitPos 3 gives mask 0x8.
			uint mask = 1U << bitPos;
			return (this.Switch & mask) != 0;
		}

		private void SetSwitchFlag(int bitPos, bool on)
		{
			uint mask = 1U << bitPos;
			if (on)
			{
				this.Switch |= mask;
			}
			else
			{
				// Clearing with the inverted mask touches only the chosen bit, e.g. Switch 0x0F
				// with bitPos 1 becomes 0x0D.
				this.Switch &= ~mask;
			}
		}

		#endregion
	}
}
