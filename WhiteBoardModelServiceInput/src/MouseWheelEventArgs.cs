/*
 * One mouse wheel turn from the raw input monitor: the wheel delta and the HID vendor and product
 * of the device that sent it.
 */
using System;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// マウスホイールイベントの情報
    /// </summary>
    public class MouseWheelEventArgs : EventArgs
    {
        /// <summary>
        /// Raw input の MouseWheel イベントから初期化します。
        /// </summary>
        internal MouseWheelEventArgs(InputMonitorWrapper.RawInputEvent ev)
        {
            this.Delta = ev.nMouseWheelDelta;
            this.SourceDevice = new HidDeviceID((ushort)ev.SourceDevice.dwVendorID, (ushort)ev.SourceDevice.dwProductID);
        }

        /// <summary>
        /// ホイール回転量 (WM_MOUSEWHEEL)
        /// </summary>
        public int Delta { get; private set; }

        /// <summary>
        /// 入力デバイス
        /// </summary>
        public HidDeviceID SourceDevice { get; private set; }
    }
}
