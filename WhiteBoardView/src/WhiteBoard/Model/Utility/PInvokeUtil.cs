using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;

namespace WhiteBoard.Model.Utility
{
    /// <summary>
    /// Win32 APIの宣言(構造体、定数、user32/gdi32 等のインポート)と、それを使う補助メソッド
    /// </summary>
    public static class PInvokeUtil
    {
        #region 構造体

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(Size size)
            {
                left = 0;
                top = 0;
                right = size.Width;
                bottom = size.Height;
            }

            public int X
            {
                get { return left; }
                set { right += value - left; left = value; }
            }

            public int Y
            {
                get { return top; }
                set { bottom += value - top; top = value; }
            }

            public int Width
            {
                get { return right - left; }
                set { right = left + value; }
            }

            public int Height
            {
                get { return bottom - top; }
                set { bottom = top + value; }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int mouseData;
            public uint dwFlags;
            public uint time;
            public UIntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBDINPUT
        {
            public ushort wVk;
            public ushort wScan;
            public uint dwFlags;
            public uint time;
            public UIntPtr dwExtraInfo;
        }

        /// <summary>
        /// SendInput の入力。mi と ki は共用体として同じ位置に置く
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct INPUT
        {
            [FieldOffset(0)]
            public int type;
            [FieldOffset(8)]
            public MOUSEINPUT mi;
            [FieldOffset(8)]
            public KEYBDINPUT ki;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAPINFOHEADER
        {
            public uint biSize;
            public int biWidth;
            public int biHeight;
            public ushort biPlanes;
            public ushort biBitCount;
            public uint biCompression;
            public uint biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public uint biClrUsed;
            public uint biClrImportant;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAPINFO
        {
            public BITMAPINFOHEADER bmiHeader;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public uint[] bmiColors;

            /// <summary>
            /// ヘッダのサイズとカラーテーブルを設定する
            /// </summary>
            public void Init()
            {
                bmiHeader.biSize = (uint)Marshal.SizeOf(typeof(BITMAPINFOHEADER));
                bmiColors = new uint[1];
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        #endregion

        #region 列挙型

        public enum GetWindow_Cmd : uint
        {
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
        }

        [Flags]
        public enum SWP : uint
        {
            NOSIZE = 0x0001,
            NOMOVE = 0x0002,
            NOACTIVATE = 0x0010,
            SWP_NOSIZE = NOSIZE,
            SWP_NOMOVE = NOMOVE,
            SWP_NOACTIVATE = NOACTIVATE,
        }

        public enum Sizing
        {
            WMSZ_LEFT = 1,
            WMSZ_RIGHT = 2,
            WMSZ_TOP = 3,
            WMSZ_TOPLEFT = 4,
            WMSZ_TOPRIGHT = 5,
            WMSZ_BOTTOM = 6,
            WMSZ_BOTTOMLEFT = 7,
            WMSZ_BOTTOMRIGHT = 8,
        }

        public enum SystemMetric
        {
            SM_CXFRAME = 32,
            SM_CYFRAME = 33,
        }

        public enum SpecialFolderCSIDL
        {
            CSIDL_COMMON_DOCUMENTS = 0x002e,
        }

        public enum WindowsMessage
        {
            WM_MOVING = 0x0216,
            WM_NCHITTEST = 0x0084,
            WM_SIZING = 0x0214,
            WM_SYSKEYDOWN = 0x0104,
        }

        [Flags]
        public enum ExtendedWindowStyles : uint
        {
            WS_EX_TRANSPARENT = 0x00000020,
            WS_EX_LAYERED = 0x00080000,
        }

        [Flags]
        public enum WINDOW_EX_STYLE : uint
        {
            WS_EX_TRANSPARENT = 0x00000020,
            WS_EX_LAYERED = 0x00080000,
        }

        [Flags]
        public enum TernaryRasterOperations : uint
        {
            SRCCOPY = 0x00CC0020,
            CAPTUREBLT = 0x40000000,
        }

        public enum BinaryRasterOperations
        {
            R2_NOT = 6,
            R2_XORPEN = 7,
        }

        public enum BackGroundMode
        {
            TRANSPARENT = 1,
        }

        public enum PenStyle
        {
            PS_SOLID = 0,
        }

        #endregion

        #region 定数

        public const byte AC_SRC_OVER = 0x00;
        public const byte AC_SRC_ALPHA = 0x01;
        public const int GWL_EXSTYLE = -20;
        public static readonly IntPtr HWND_TOP = IntPtr.Zero;
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        public const int INPUT_MOUSE = 0;
        public const int INPUT_KEYBOARD = 1;
        public const uint KEYEVENTF_KEYUP = 0x0002;
        public const uint MOUSEEVENTF_WHEEL = 0x0800;
        public const uint MF_BYCOMMAND = 0x00000000;
        public const uint MF_ENABLED = 0x00000000;
        public const uint MF_GRAYED = 0x00000001;
        public const uint SC_SIZE = 0xF000;
        public const uint SC_MINIMIZE = 0xF020;
        public const uint SC_MAXIMIZE = 0xF030;
        public const uint SC_CLOSE = 0xF060;
        public const uint SC_KEYMENU = 0xF100;
        public const uint SC_RESTORE = 0xF120;
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOREDRAW = 0x0008;
        public const uint SWP_NOACTIVATE = 0x0010;
        public const uint SWP_NOOWNERZORDER = 0x0200;
        public const uint SWP_ASYNCWINDOWPOS = 0x4000;
        public const int ULW_ALPHA = 0x00000002;
        public const int VK_F4 = 0x73;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_THEMECHANGED = 0x031A;
        public const int WS_EX_LAYERED = 0x00080000;
        public const int WS_EX_NOACTIVATE = 0x08000000;

        #endregion

        #region user32

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, GetWindow_Cmd uCmd);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        public static extern bool DeleteMenu(IntPtr hMenu, uint uPosition, uint uFlags);

        [DllImport("user32.dll")]
        public static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll")]
        public static extern int GetMenuItemCount(IntPtr hMenu);

        [DllImport("user32.dll")]
        public static extern bool GetMenuItemRect(IntPtr hWnd, IntPtr hMenu, uint uItem, out RECT lprcItem);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(HandleRef hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(HandleRef hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool ClientToScreen(IntPtr hWnd, out POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(POINT point);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

        [DllImport("user32.dll")]
        public static extern bool AttachThreadInput(int idAttach, int idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(HandleRef hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr DefWindowProc(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint SendInput(int nInputs, ref INPUT pInputs, int cbSize);

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, uint uMapType);

        [DllImport("user32.dll")]
        public static extern bool RegisterTouchWindow(IntPtr hWnd, uint ulFlags);

        [DllImport("user32.dll")]
        public static extern bool UnregisterTouchWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pptSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric smIndex);

        [DllImport("user32.dll")]
        public static extern bool InflateRect(ref RECT lprc, int dx, int dy);

        [DllImport("user32.dll")]
        public static extern bool OffsetRect(ref RECT lprc, int dx, int dy);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        #endregion

        #region gdi32, msimg32

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO pbmi, uint iUsage, out IntPtr ppvBits, IntPtr hSection, uint dwOffset);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, TernaryRasterOperations dwRop);

        [DllImport("gdi32.dll")]
        public static extern bool StretchBlt(IntPtr hdcDest, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest, IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, TernaryRasterOperations dwRop);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreatePen(PenStyle fnPenStyle, int nWidth, uint crColor);

        [DllImport("gdi32.dll")]
        public static extern bool MoveToEx(IntPtr hdc, int X, int Y, IntPtr lpPoint);

        [DllImport("gdi32.dll")]
        public static extern bool LineTo(IntPtr hdc, int nXEnd, int nYEnd);

        [DllImport("gdi32.dll")]
        public static extern int SetROP2(IntPtr hdc, int fnDrawMode);

        [DllImport("gdi32.dll")]
        public static extern int GetROP2(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern int SetBkMode(IntPtr hdc, int iBkMode);

        [DllImport("gdi32.dll")]
        public static extern int GetBkMode(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern uint SetBkColor(IntPtr hdc, int crColor);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        public static extern bool ExtTextOut(IntPtr hdc, int X, int Y, int fuOptions, ref RECT lprc, string lpString, int cbCount, int[] lpDx);

        [DllImport("msimg32.dll")]
        public static extern bool TransparentBlt(IntPtr hdcDest, int xoriginDest, int yoriginDest, int wDest, int hDest, IntPtr hdcSrc, int xoriginSrc, int yoriginSrc, int wSrc, int hSrc, uint crTransparent);

        #endregion

        #region dwmapi, uxtheme, kernel32, shell32

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        /// <summary>
        /// デスクトップコンポジション(Aero)が有効かどうかを返す
        /// </summary>
        public static bool DwmIsCompositionEnabled()
        {
            bool enabled;
            return DwmIsCompositionEnabled(out enabled) == 0 && enabled;
        }

        [DllImport("uxtheme.dll")]
        public static extern bool IsThemeActive();

        [DllImport("kernel32.dll")]
        public static extern uint GetTickCount();

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, SpecialFolderCSIDL nFolder, IntPtr hToken, int dwFlags, StringBuilder pszPath);

        #endregion

        #region WhiteBoard.Native.dll

        /// <summary>
        /// 指定のスクリーン座標にあるウィンドウを返す。bChild が true なら最も深い子ウィンドウ、false ならトップレベルウィンドウ
        /// </summary>
        [DllImport("WhiteBoard.Native.dll")]
        public static extern IntPtr FindWindowAtPoint(int x, int y, bool bChild);

        #endregion

        #region 補助メソッド

        /// <summary>
        /// ウィンドウの画面上の範囲をキャプチャしてビットマップファイルに保存する
        /// </summary>
        /// <param name="filePath">保存先のファイルパス</param>
        /// <param name="hwnd">対象のウィンドウ(デスクトップならスクリーン全体)</param>
        /// <param name="reserved">予約(IntPtr.Zero)</param>
        /// <returns>0:成功 / 負の値:失敗(HRESULT)</returns>
        public static int SaveWindowImage(string filePath, IntPtr hwnd, IntPtr reserved)
        {
            try
            {
                RECT rect;
                if (!GetWindowRect(new HandleRef(null, hwnd), out rect))
                {
                    return Marshal.GetHRForLastWin32Error();
                }
                using (var bitmap = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppRgb))
                {
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        g.CopyFromScreen(rect.left, rect.top, 0, 0, bitmap.Size, CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);
                    }
                    bitmap.Save(filePath, ImageFormat.Bmp);
                }
                return 0;
            }
            catch (Exception e)
            {
                int hr = Marshal.GetHRForException(e);
                return hr < 0 ? hr : -1;
            }
        }

        /// <summary>
        /// 本プロセスが表示している印刷ダイアログ(ダイアログクラス "#32770" の可視のトップレベルウィンドウ)を探す
        /// </summary>
        /// <param name="hwnd">見つかったダイアログのウィンドウハンドル</param>
        /// <returns>0:見つかった / -1:見つからない</returns>
        public static int FindPrintDialog(out IntPtr hwnd)
        {
            IntPtr found = IntPtr.Zero;
            int processId = Process.GetCurrentProcess().Id;
            EnumWindows((hWnd, lParam) =>
            {
                int windowProcessId;
                GetWindowThreadProcessId(hWnd, out windowProcessId);
                if (windowProcessId != processId || !IsWindowVisible(hWnd))
                {
                    return true;
                }
                var className = new StringBuilder(256);
                GetClassName(hWnd, className, className.Capacity);
                if (className.ToString() != "#32770")
                {
                    return true;
                }
                found = hWnd;
                return false;
            }, IntPtr.Zero);
            hwnd = found;
            return found != IntPtr.Zero ? 0 : -1;
        }

        /// <summary>
        /// プライマリモニタの範囲を返す
        /// </summary>
        public static Rectangle GetPrimaryMonitorBounds()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds;
        }

        /// <summary>
        /// プライマリモニタの作業領域(タスクバーを除く範囲)を返す
        /// </summary>
        public static Rectangle GetPrimaryMonitorWorkArea()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
        }

        #endregion
    }

    /// <summary>
    /// メニュー操作で使う定数
    /// </summary>
    public static class PInvokeConstantValues
    {
        public const uint MF_ENABLED = PInvokeUtil.MF_ENABLED;
        public const uint MF_GRAYED = PInvokeUtil.MF_GRAYED;
        public const uint SC_CLOSE = PInvokeUtil.SC_CLOSE;
    }
}
