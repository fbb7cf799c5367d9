/*
 * Stand-in for the few Windows calls on the input service's path off Windows: user32.dll's raw
 * input device queries and cursor position (WhiteBoardModelServiceInput's RawInputUtil.cs and PenTouchMonitor.cs), and the
 * call-window hook the monitor installs through the framework's Win32HookHelper (user32 hook
 * functions, kernel32 GetCurrentThreadId). The .dll.config files beside those two assemblies map
 * just these calls to this library. No raw input device is attached: the device list is empty and
 * a device handle has no name or info. The cursor is where the last mouse event fed to the
 * InputMonitor stand-in put it. There is no Windows message loop, so an installed hook is only a
 * handle that is never called.
 */
#include <stdint.h>
#include <stddef.h>
#include <unistd.h>
#include <sys/syscall.h>

#define RIDI_DEVICENAME 0x20000007u

typedef struct { int32_t x, y; } POINT;

void InputMonitorStub_GetCursor(int32_t *x, int32_t *y);

uint32_t GetRawInputDeviceList(void *pRawInputDeviceList, uint32_t *puiNumDevices, uint32_t cbSize)
{
	if (puiNumDevices == NULL)
		return (uint32_t)-1;
	*puiNumDevices = 0;
	return 0;
}

uint32_t GetRawInputDeviceInfo(void *hDevice, uint32_t uiCommand, void *pData, uint32_t *pcbSize)
{
	/* Unknown handle: nothing is returned, and a name buffer is left as an empty string. */
	if (uiCommand == RIDI_DEVICENAME && pData != NULL)
		*(char *)pData = '\0';
	return (uint32_t)-1;
}

int32_t GetCursorPos(POINT *lpPoint)
{
	if (lpPoint == NULL)
		return 0;
	InputMonitorStub_GetCursor(&lpPoint->x, &lpPoint->y);
	return 1;
}

void *SetWindowsHookEx(int32_t idHook, void *lpfn, void *hMod, uint32_t dwThreadId)
{
	static char hooks[16];
	static unsigned next;
	if (lpfn == NULL)
		return NULL;
	return &hooks[__atomic_fetch_add(&next, 1, __ATOMIC_RELAXED) % sizeof(hooks)];
}

int32_t UnhookWindowsHookEx(void *hhk)
{
	return hhk != NULL;
}

intptr_t CallNextHookEx(void *hhk, int32_t nCode, intptr_t wParam, intptr_t lParam)
{
	return 0;
}

uint32_t GetCurrentThreadId(void)
{
	return (uint32_t)syscall(SYS_gettid);
}
