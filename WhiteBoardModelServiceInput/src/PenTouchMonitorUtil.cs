/*
 * Asks the native InputMonitor layer whether a HID device with given vendor and product IDs is
 * present, and reads its handle and HID details. The HidDeviceID overloads only widen the IDs to
 * uint and forward. IsExistHidDevice is the single presence test, and the Is...Connected methods
 * run it over lists of known IDs, returning on the first match. Nothing is cached, so every check
 * queries the native layer again.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// PenTouchMonitorを扱うユーティリティクラス
    /// </summary>
    public static class PenTouchMonitorUtil
    {
        /// <summary>
        /// 指定されたHIDデバイスの情報を取得する
        /// </summary>
        /// <param name="deviceId">HIDデバイスのデバイスID</param>
        /// <param name="usagePage">Usage Page情報</param>
        /// <param name="usage">Usage情報</param>
        public static HIDDeviceInfo GetHIDDeviceInfo(HidDeviceID deviceId, ushort? usagePage = null, ushort? usage = null)
        {
            // Casting the IDs to uint lets the HidDeviceID overloads share one code path with the
            // raw-number ones.
            return GetHIDDeviceInfo((uint)deviceId.VendorID, (uint)deviceId.ProductID, usagePage, usage);
        }

        /// <summary>
        /// 指定されたHIDデバイスの情報を取得する
        /// </summary>
        /// <param name="vendorId">VendorID</param>
        /// <param name="productId">ProductID</param>
        /// <param name="usagePage">Usage Page情報</param>
        /// <param name="usage">Usage情報</param>
        public static HIDDeviceInfo GetHIDDeviceInfo(uint vendorId, uint productId, ushort? usagePage = null, ushort? usage = null)
        {
            IntPtr handle = IntPtr.Zero;
            IntPtr hidInfo = IntPtr.Zero;
            int hr;

            try
            {
                // The buffer is sized to the wrapper's RID_DEVICE_INFO_HID so the native call can
                // write the record into it. It is freed in finally whether the call succeeds,
                // fails or throws.
                hidInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(InputMonitorWrapper.RID_DEVICE_INFO_HID)));
                // A null usage page or usage becomes -1, which no ushort can equal, so it is never
                // mistaken for a real value.
                hr = InputMonitorWrapper.InputMonitor_GetHIDDeviceInfo(vendorId, productId, usagePage ?? -1, usage ?? -1, out handle, hidInfo);
                if (hr != 0)
                {
                    // Any nonzero result means no device information, so null is returned and the
                    // buffer is never read.
                    return null;
                }
                var structHIDInfo = (InputMonitorWrapper.RID_DEVICE_INFO_HID)Marshal.PtrToStructure(hidInfo, typeof(InputMonitorWrapper.RID_DEVICE_INFO_HID));
                // Handle comes from the out parameter. The other values come from the record the
                // native call wrote.
                return new HIDDeviceInfo()
                {
                    Handle = handle,
                    VendorID = structHIDInfo.dwVendorId,
                    ProductID = structHIDInfo.dwProductId,
                    VersionNumber = structHIDInfo.dwVersionNumber,
                    UsagePage = structHIDInfo.usUsagePage,
                    Usage = structHIDInfo.usUsage,
                };
            }
            catch (Exception)
            {
                // Marshalling errors also give null, so callers only need to test the result for
                // null.
                return null;
            }
            finally
            {
                Marshal.FreeHGlobal(hidInfo);
            }
        }

        /// <summary>
        /// 指定されたHIDデバイスが存在しているか判定する
        /// </summary>
        /// <param name="deviceId">HIDデバイスのデバイスID</param>
        /// <param name="usagePage">Usage Page情報</param>
        /// <param name="usage">Usage情報</param>
        public static bool IsExistHidDevice(HidDeviceID deviceId, ushort? usagePage = null, ushort? usage = null)
        {
            return IsExistHidDevice((uint)deviceId.VendorID, (uint)deviceId.ProductID, usagePage, usage);
        }

        /// <summary>
        /// 指定されたHIDデバイスが存在しているか判定する
        /// </summary>
        /// <param name="venderId">VendorID</param>
        /// <param name="productId">ProductID</param>
        /// <param name="usagePage">Usage Page情報</param>
        /// <param name="usage">Usage情報</param>
        public static bool IsExistHidDevice(uint venderId, uint productId, ushort? usagePage = null, ushort? usage = null)
        {
            // Only a result of zero counts as present. Any other value, including a failure, gives
            // false.
            int hr = InputMonitorWrapper.InputMonitor_IsExistHIDDevice(venderId, productId, usagePage ?? -1, usage ?? -1);

            return hr == 0;
        }

        /// <summary>
        /// PB/MBアダプタデバイスが接続されているか判定する
        /// </summary>
        /// <returns>判定結果 (true:接続  false:切断)</returns>
        public static bool IsPBPenAdapterDeviceConnected()
        {
            // Matches on vendor and product ID only, with any usage page and usage. An empty list
            // gives false.
            foreach (var deviceId in HidDeviceID.PBPenAdapters)
            {
                if (IsExistHidDevice(deviceId.VendorID, deviceId.ProductID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// タッチフレームデバイスが接続されているか判定する
        /// </summary>
        /// <returns>判定結果 (true:接続  false:切断)</returns>
        public static bool IsTouchFrameDeviceConnected()
        {
            foreach (var deviceId in HidDeviceID.TouchFrames)
            {
                if (IsExistHidDevice(deviceId.VendorID, deviceId.ProductID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// LFBデバイスが接続されているか判定する
        /// </summary>
        /// <returns>判定結果 (true:接続  false:切断)</returns>
        public static bool IsLFBDeviceConnected()
        {
            foreach (var deviceId in HidDeviceID.LFBs)
            {
                if (IsExistHidDevice(deviceId.VendorID, deviceId.ProductID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// CUDデバイスが接続されているか判定する
        /// </summary>
        /// <returns>判定結果 (true:接続  false:切断)</returns>
        public static bool IsCUDDeviceConnected()
        {
            // These three pairs are written here in decimal, and the list is built again on every
            // call.
            var cudDevices = new List<HidDeviceID> 
            {
                new HidDeviceID((ushort)8969, (ushort)4097),
                new HidDeviceID((ushort)8183, (ushort)19),
                new HidDeviceID((ushort)12265, (ushort)515),
            };

            foreach (var deviceId in cudDevices)
            {
                if (IsExistHidDevice(deviceId.VendorID, deviceId.ProductID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// プロジェクターデバイスが接続されているか判定する
        /// </summary>
        /// <returns>判定結果 (true:接続  false:切断)</returns>
        public static bool IsProjectorDeviceConnected()
        {
            // Uses the same first-match search as the other checks, over HidDeviceID.Projectors.
            foreach (var deviceId in HidDeviceID.Projectors)
            {
                if (IsExistHidDevice(deviceId.VendorID, deviceId.ProductID))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
