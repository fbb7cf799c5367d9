/*
 * WhiteBoard.Native.dll: the program's own native helpers, imported with DllImport by App
 * (IsWow64), MainWindow and PInvokeUtil (FindWindowAtPoint), CursorDrawingForm
 * (IsRunningScreenSaver, CancelScreenSaver) and AppVersionDialog (GetPenAdapterVersion).
 * Built for Windows x64 with MinGW-w64 by native.targets.
 */
#include <windows.h>
#include <setupapi.h>
#include <hidsdi.h>

#define EXPORT __declspec(dllexport)

/* USB vendor and product IDs of the pen adapters (HidDeviceID.PBPenAdapter and PBPenAdapter2). */
#define PEN_ADAPTER_VID 0x04DA
static const USHORT PenAdapterPids[] = { 0x390B, 0x3912 };

/*
 * 0 when Windows is 64-bit (App then runs WhiteBoard.DriverCheck_x64.exe), 1 on 32-bit Windows.
 */
EXPORT int WINAPI IsWow64(void)
{
    BOOL wow64 = FALSE;
    if (sizeof(void *) == 8)
        return 0;
    IsWow64Process(GetCurrentProcess(), &wow64);
    return wow64 ? 0 : 1;
}

/*
 * The window at screen point (x, y): the deepest child window when bChild is TRUE, otherwise
 * its top-level window. NULL when there is none.
 */
EXPORT HWND WINAPI FindWindowAtPoint(int x, int y, BOOL bChild)
{
    POINT pt;
    HWND hwnd;
    pt.x = x;
    pt.y = y;
    hwnd = WindowFromPoint(pt);
    if (hwnd != NULL && !bChild)
        hwnd = GetAncestor(hwnd, GA_ROOT);
    return hwnd;
}

/*
 * 1 while the screen saver runs, 0 otherwise.
 */
EXPORT int WINAPI IsRunningScreenSaver(void)
{
    BOOL running = FALSE;
    SystemParametersInfoW(SPI_GETSCREENSAVERRUNNING, 0, &running, 0);
    return running ? 1 : 0;
}

/*
 * Keeps the screen saver from starting: pen and touch input read from the device does not count
 * as user input, so a mouse move of zero pixels is sent, which restarts the idle time.
 * 0 on success, 1 on failure.
 */
EXPORT int WINAPI CancelScreenSaver(void)
{
    INPUT input;
    ZeroMemory(&input, sizeof(input));
    input.type = INPUT_MOUSE;
    input.mi.dwFlags = MOUSEEVENTF_MOVE;
    return SendInput(1, &input, sizeof(input)) == 1 ? 0 : 1;
}

/*
 * Asks the connected pen adapter for its firmware version: the device release number (bcdDevice)
 * of the first HID device with a pen adapter's vendor and product ID, major version in the high
 * byte. 0 on success, -1 when no pen adapter is connected.
 */
EXPORT int WINAPI GetPenAdapterVersion(USHORT *version)
{
    GUID hidGuid;
    HDEVINFO devs;
    SP_DEVICE_INTERFACE_DATA ifData;
    DWORD index;
    int result = -1;

    HidD_GetHidGuid(&hidGuid);
    devs = SetupDiGetClassDevsW(&hidGuid, NULL, NULL, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
    if (devs == INVALID_HANDLE_VALUE)
        return -1;

    ifData.cbSize = sizeof(ifData);
    for (index = 0; result != 0 && SetupDiEnumDeviceInterfaces(devs, NULL, &hidGuid, index, &ifData); index++)
    {
        DWORD size = 0;
        PSP_DEVICE_INTERFACE_DETAIL_DATA_W detail;
        HANDLE device;
        HIDD_ATTRIBUTES attributes;
        size_t i;

        SetupDiGetDeviceInterfaceDetailW(devs, &ifData, NULL, 0, &size, NULL);
        detail = (PSP_DEVICE_INTERFACE_DETAIL_DATA_W)HeapAlloc(GetProcessHeap(), 0, size);
        if (detail == NULL)
            break;
        detail->cbSize = sizeof(SP_DEVICE_INTERFACE_DETAIL_DATA_W);
        if (SetupDiGetDeviceInterfaceDetailW(devs, &ifData, detail, size, NULL, NULL))
        {
            /* No access rights are needed to read the attributes. */
            device = CreateFileW(detail->DevicePath, 0, FILE_SHARE_READ | FILE_SHARE_WRITE, NULL, OPEN_EXISTING, 0, NULL);
            if (device != INVALID_HANDLE_VALUE)
            {
                attributes.Size = sizeof(attributes);
                if (HidD_GetAttributes(device, &attributes) && attributes.VendorID == PEN_ADAPTER_VID)
                {
                    for (i = 0; i < sizeof(PenAdapterPids) / sizeof(PenAdapterPids[0]); i++)
                    {
                        if (attributes.ProductID == PenAdapterPids[i])
                        {
                            *version = attributes.VersionNumber;
                            result = 0;
                        }
                    }
                }
                CloseHandle(device);
            }
        }
        HeapFree(GetProcessHeap(), 0, detail);
    }
    SetupDiDestroyDeviceInfoList(devs);
    return result;
}
