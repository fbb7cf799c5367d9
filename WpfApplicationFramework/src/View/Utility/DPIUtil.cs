/*
 * Reads the display DPI: the system DPI (GetDPI), its ratio to 96 (GetDPIScale), and the DPI of the
 * primary monitor (GetMonitorDPI; the system DPI where per-monitor DPI is not available).
 */
using System;
using System.Runtime.InteropServices;

namespace WpfApplicationFramework.View.Utility
{
	public static class DPIUtil
	{
		const double DefaultDPI = 96.0;

		public static void GetDPI(out int dpiX, out int dpiY)
		{
			IntPtr hdc = GetDC(IntPtr.Zero);
			try
			{
				dpiX = GetDeviceCaps(hdc, LOGPIXELSX);
				dpiY = GetDeviceCaps(hdc, LOGPIXELSY);
			}
			finally
			{
				ReleaseDC(IntPtr.Zero, hdc);
			}
		}

		public static void GetDPIScale(out double scaleX, out double scaleY)
		{
			int dpiX, dpiY;
			GetDPI(out dpiX, out dpiY);
			scaleX = dpiX / DefaultDPI;
			scaleY = dpiY / DefaultDPI;
		}

		public static void GetMonitorDPI(ref int dpiX, ref int dpiY)
		{
			try
			{
				IntPtr monitor = MonitorFromPoint(new POINT(), MONITOR_DEFAULTTOPRIMARY);
				uint x, y;
				if (GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI, out x, out y) == 0)
				{
					dpiX = (int)x;
					dpiY = (int)y;
					return;
				}
			}
			catch (DllNotFoundException)
			{
			}
			catch (EntryPointNotFoundException)
			{
			}
			GetDPI(out dpiX, out dpiY);
		}

		const int LOGPIXELSX = 88;
		const int LOGPIXELSY = 90;
		const uint MONITOR_DEFAULTTOPRIMARY = 1;
		const int MDT_EFFECTIVE_DPI = 0;

		[StructLayout(LayoutKind.Sequential)]
		struct POINT
		{
			public int X;
			public int Y;
		}

		[DllImport("user32.dll")]
		static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("gdi32.dll")]
		static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		[DllImport("user32.dll")]
		static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);

		[DllImport("shcore.dll")]
		static extern int GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);
	}
}
