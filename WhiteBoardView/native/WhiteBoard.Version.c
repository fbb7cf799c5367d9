/*
 * WhiteBoard.Version.dll: GetAppVersion, imported by ApplicationModel, returns the file version
 * of the running program (the version resource of the process's executable).
 * Built for Windows x64 with MinGW-w64 by native.targets.
 */
#include <windows.h>

typedef struct APPVERSION
{
    WORD major;
    WORD minor;
    WORD build;
    WORD revision;
} APPVERSION;

/*
 * All fields are 0 when the executable has no version resource.
 */
__declspec(dllexport) APPVERSION WINAPI GetAppVersion(void)
{
    APPVERSION version = { 0, 0, 0, 0 };
    WCHAR path[MAX_PATH];
    DWORD handle = 0;
    DWORD size;
    void *data;
    VS_FIXEDFILEINFO *info;
    UINT length;

    if (GetModuleFileNameW(NULL, path, MAX_PATH) == 0)
        return version;
    size = GetFileVersionInfoSizeW(path, &handle);
    if (size == 0)
        return version;
    data = HeapAlloc(GetProcessHeap(), 0, size);
    if (data == NULL)
        return version;
    if (GetFileVersionInfoW(path, 0, size, data)
        && VerQueryValueW(data, L"\\", (void **)&info, &length) && length >= sizeof(VS_FIXEDFILEINFO))
    {
        version.major = HIWORD(info->dwFileVersionMS);
        version.minor = LOWORD(info->dwFileVersionMS);
        version.build = HIWORD(info->dwFileVersionLS);
        version.revision = LOWORD(info->dwFileVersionLS);
    }
    HeapFree(GetProcessHeap(), 0, data);
    return version;
}
