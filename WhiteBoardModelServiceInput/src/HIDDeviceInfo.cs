/*
 * Holds the native handle and HID identity values that PenTouchMonitorUtil.GetHIDDeviceInfo copies
 * out. Every property is settable and starts at zero.
 */
using System;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// HIDデバイス情報クラス
    /// </summary>
    public class HIDDeviceInfo
    {
        public HIDDeviceInfo( )
        {

        }

        public IntPtr Handle { get; set; }
        public UInt32 VendorID { get; set; }
        public UInt32 ProductID { get; set; }
        public UInt32 VersionNumber { get; set; }
        public UInt16 UsagePage { get; set; }
        public UInt16 Usage { get; set; }
    }
}
