/*
 * Wraps the Win32 Raw Input calls in user32.dll to list the machine's raw input devices and read
 * details about one of them. GetRawInputDevices uses the usual two-call pattern: it asks for the
 * count first, then fills an array, and the typed overload filters that array. For a handle from
 * that list, GetRawInputDeviceInfo reads the fixed-size RID_DEVICE_INFO record, and GetHIDDeviceID
 * parses the vendor and product IDs out of the device interface name. Unmanaged memory is
 * allocated per call and freed in finally, so no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// Rawinput関連のデバイス情報を取得するユーティリティクラス
    /// </summary>
    static internal class RawInputUtil
    {
        /// <summary>
        /// Raw inputのデバイスタイプ
        /// </summary>
        public enum RawInputDeviceType : uint
        {
            /// <summary>
            /// The values 0, 1 and 2 come from implicit numbering and must stay in this order,
            /// because the API writes these numbers straight into RAWINPUTDEVICELIST.Type and
            /// RID_DEVICE_INFO.dwType.
            /// </summary>
            Mouse = 0,
            Keyboard,
            HID,
        }

        /// <summary>
        /// Raw inputデバイスの情報
        /// </summary>
        public struct RAWINPUTDEVICELIST
        {
            public IntPtr hDevice;

            public RawInputDeviceType Type;
        }

        /// <summary>
        /// Raw inputデバイスのinterface名形式
        /// このフォーマットは、XP以降で使用される。
        /// </summary>
        public const uint RIDI_DEVICENAME = 0x20000007;

        /// <summary>
        /// デバイス情報
        /// </summary>
        public const uint RIDI_DEVICEINFO = 0x2000000b;

        /// <summary>
        /// HID用の事前に解析されたデータ
        /// </summary>
        public const uint RIDI_PREPARSEDDATA = 0x20000005;

        /// <summary>
        /// Raw inputデバイスの情報を取得する
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetRawInputDeviceList(
            [In, Out] RAWINPUTDEVICELIST[] rawInputDeviceList, ref uint numDevices, uint size);

        /// <summary>
        /// Raw inputデバイスの情報を取得する
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetRawInputDeviceList(IntPtr rawInputDeviceList, ref uint numDevices, uint size);

        /// <summary>
        /// 指定されたデバイスの情報を取得する
        /// </summary>
        [DllImport("User32.dll")]
        public static extern uint GetRawInputDeviceInfo(IntPtr hDevice, uint uiCommand, IntPtr pData, ref uint pcbSize);

        /// <summary>
        /// Raw inputデバイス一覧を取得する
        /// </summary>
        /// <returns>Raw inputデバイス一覧</returns>
        public static RAWINPUTDEVICELIST[] GetRawInputDevices()
        {
            // Both calls pass the same per-entry size. The first call passes a null buffer and
            // only writes the device count into deviceCount.
            var deviceListSize = (uint)Marshal.SizeOf(typeof(RAWINPUTDEVICELIST));
            uint deviceCount = 0;

            // デバイス数を取得
            GetRawInputDeviceList(IntPtr.Zero, ref deviceCount, deviceListSize);

            // デバイス情報取得用バッファ領域の確保
            var deviceList = new RAWINPUTDEVICELIST[deviceCount];

            // デバイス情報を取得する
            if (deviceCount > 0)
            {
                // The array length is fixed by the count from the first call. With no devices this
                // call is skipped and an empty array is returned.
                GetRawInputDeviceList(deviceList, ref deviceCount, deviceListSize);
            }

            return deviceList;
        }

        /// <summary>
        /// 指定されたタイプのRaw inputデバイス一覧を取得する
        /// </summary>
        /// <returns>Raw inputデバイス一覧</returns>
        public static RAWINPUTDEVICELIST[] GetRawInputDevices(RawInputDeviceType type)
        {
            // Keeps the API's order. The result is an empty array, never null, when no device has
            // the requested type.
            var devices = GetRawInputDevices();

            var filteredDevices = new List<RAWINPUTDEVICELIST>();
            foreach (var item in devices)
            {
                if (item.Type == type)
                {
                    filteredDevices.Add(item);
                }
            }

            return filteredDevices.ToArray();
        }

        /// <summary>
        /// Raw inputデバイスの指定された情報を取得する
        /// </summary>
        /// <param name="hDevice">Raw inputデバイスハンドル</param>
        /// <returns>指定された情報</returns>
        public static RID_DEVICE_INFO GetRawInputDeviceInfo(IntPtr hDevice)
        {
            var info = new RID_DEVICE_INFO();
            uint infoSize = (uint)Marshal.SizeOf(typeof(RID_DEVICE_INFO));

            // The API reads dwSize to check the buffer, so it is set before the struct is copied
            // into unmanaged memory. If the call writes nothing, the struct read back is this
            // copy, with only dwSize filled.
            info.dwSize = (int)infoSize;

            var pData = Marshal.AllocHGlobal((int)infoSize);

            try
            {
                Marshal.StructureToPtr(info, pData, false);
                GetRawInputDeviceInfo(hDevice, RawInputUtil.RIDI_DEVICEINFO, pData, ref infoSize);

                info = (RID_DEVICE_INFO)Marshal.PtrToStructure(pData, typeof(RID_DEVICE_INFO));
                return info;
            }
            finally
            {
                Marshal.FreeHGlobal(pData);
            }
        }

        /// <summary>
        /// HIDデバイスのVID/PIDを取得する
        /// </summary>
        /// <param name="hDevice">RawinputデバイスのハンドラID</param>
        /// <param name="venderId">取得したVID</param>
        /// <param name="productId">取得したPID</param>
        /// <returns>取得結果</returns>
        public static bool GetHIDDeviceID(IntPtr hDevice, out UInt16 venderId, out UInt16 productId)
        {
            venderId = 0;
            productId = 0;

            // RawinputデバイスのInterface名のサイズを取得するため一度呼び出して
            // バッファに格納するサイズを取得する
            uint bufferSize = 0;
            // With a null buffer, this first call only reports the name length in bufferSize.
            GetRawInputDeviceInfo(hDevice, RIDI_DEVICENAME, IntPtr.Zero, ref bufferSize);

            // Interface名を格納するためのバッファを確保
            // XPでは最終文字が半分切れることがあるので、バッファのサイズに余裕を持たせる
            IntPtr pData = Marshal.AllocHGlobal((int)bufferSize * 2 + 16);

            try
            {
                // The buffer holds twice the reported size plus 16 bytes. For example, a reported
                // size of 60 gives 136 bytes.
                GetRawInputDeviceInfo(hDevice, RIDI_DEVICENAME, pData, ref bufferSize);

                // Interface名を取得する
                var deviceName = Marshal.PtrToStringAnsi(pData);
                // 文字列を分解し、それぞれが条件を満たしているかチェックする
                var splits = deviceName.Split(new char[] { '#', '&' });

                // "\\?\HID"ではない
                if (!splits[0].ToUpper().Equals(@"\\?\HID"))
                {
                    // The name is split on '#' and '&', so \\?\HID#VID_1234&PID_5678&MI_00#...
                    // gives \\?\HID, VID_1234, PID_5678 and the rest. Only the first three parts
                    // are checked, and ToUpper makes the comparisons case-insensitive.
                    return false;
                }

                // VID_で始まらない
                if (!splits[1].Substring(0, 4).ToUpper().Equals("VID_"))
                {
                    return false;
                }

                // PID_で始まらない
                if (!splits[2].Substring(0, 4).ToUpper().Equals("PID_"))
                {
                    return false;
                }

                // VID、PIDに変換
                venderId = Convert.ToUInt16(splits[1].Substring(4, 4), 16);
                // The four characters after each prefix are parsed as hexadecimal, so VID_1234 and
                // PID_5678 give 0x1234 (4660) and 0x5678 (22136).
                productId = Convert.ToUInt16(splits[2].Substring(4, 4), 16);

                return true;
            }
            catch (Exception)
            {
                // A name with fewer than three parts, a part shorter than its prefix, or digits
                // that are not hexadecimal throws above. The method then returns false instead of
                // passing the exception on.
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(pData);
            }
        }

        #region DeviceInfo

        /// <summary>
        /// Explicit offsets make mouse, keyboard and hid share the bytes after dwType, like a C
        /// union, so read only the member that dwType names.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct RID_DEVICE_INFO
        {
            [FieldOffset(0)]
            public int dwSize;
            [FieldOffset(4)]
            public RawInputDeviceType dwType;
            [FieldOffset(8)]
            public RID_DEVICE_INFO_MOUSE mouse;
            [FieldOffset(8)]
            public RID_DEVICE_INFO_KEYBOARD keyboard;
            [FieldOffset(8)]
            public RID_DEVICE_INFO_HID hid;
        }

        public struct RID_DEVICE_INFO_MOUSE
        {
            public UInt32 dwId;
            public UInt32 dwNumberOfButtons;
            public UInt32 dwSampleRate;
        }

        public struct RID_DEVICE_INFO_KEYBOARD
        {
            public UInt32 dwType;
            public UInt32 dwSubType;
            public UInt32 dwKeyboardMode;
            public UInt32 dwNumberOfFunctionKeys;
            public UInt32 dwNumberOfIndicators;
            public UInt32 dwNumberOfKeysTotal;
        }

        public struct RID_DEVICE_INFO_HID
        {
            public UInt32 dwVendorID;
            public UInt32 dwProductID;
            public UInt32 dwVersionNumber;
            public UInt16 usUsagePage;
            public UInt16 usUsage;
        }
        #endregion
    }
}
