using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using WhiteBoard.Model.Utility;

namespace WhiteBoard.Model.Service
{
    /// <summary>
    /// タブレット入力パネル(TabTip.exe)とスクリーンキーボード(osk.exe)の表示を管理する
    /// </summary>
    public static class TabTipsManager
    {
        /// <summary>
        /// タブレット入力パネルのウィンドウクラス名
        /// </summary>
        private const string TabTipWindowClassName = "IPTip_Main_Window";

        /// <summary>
        /// スクリーンキーボードのウィンドウクラス名
        /// </summary>
        private const string OskWindowClassName = "OSKMainClass";

        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// タブレット入力パネルを起動(表示)する
        /// </summary>
        public static void StartTabTips()
        {
            try
            {
                string path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                    @"microsoft shared\ink\TabTip.exe");
                if (File.Exists(path))
                {
                    Process.Start(path);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 表示中のタブレット入力パネルを閉じる
        /// </summary>
        /// <returns>表示されていたパネルを閉じたらtrue</returns>
        public static bool HideTabTips()
        {
            IntPtr hwnd = PInvokeUtil.FindWindow(TabTipWindowClassName, null);
            if (hwnd == IntPtr.Zero || !IsWindowVisible(hwnd))
            {
                return false;
            }
            return PInvokeUtil.PostMessage(new HandleRef(null, hwnd), PInvokeUtil.WM_SYSCOMMAND, (IntPtr)PInvokeUtil.SC_CLOSE, IntPtr.Zero);
        }

        /// <summary>
        /// 最小化されているスクリーンキーボードを元のサイズに戻す
        /// </summary>
        public static void RestoreOSK()
        {
            IntPtr hwnd = PInvokeUtil.FindWindow(OskWindowClassName, null);
            if (hwnd != IntPtr.Zero && IsIconic(hwnd))
            {
                ShowWindow(hwnd, SW_RESTORE);
            }
        }
    }
}
