/*
 * Shows a Windows Forms common dialog owned by a WPF window and moves it to a chosen screen
 * position before it appears. ShowDialog installs a hook on the current thread, runs the modal
 * dialog, and always removes the hook in its finally block. The hook takes the first window whose
 * WM_CREATE it sees as the dialog, and when that window gets WM_SHOWWINDOW it moves the window to
 * DisplayPosition, or to the owner's centre if none is set. The position is then shifted to fit
 * the working area of the owner's monitor. _ownerHandle, _hook and _hwnd only hold values for the
 * length of one ShowDialog call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using WhiteBoard.View.Utility;

namespace WhiteBoard.View.Dialog
{
	sealed class PositionableDialogProxy
	{
		private static class Win32API
		{
			[StructLayout(LayoutKind.Sequential)]
			public struct RECT
			{
				public int Left;
				public int Top;
				public int Right;
				public int Bottom;

				public RECT(int left, int top, int right, int bottom)
				{
					Left = left;
					Top = top;
					Right = right;
					Bottom = bottom;
				}

				/// <summary>
				/// Width and height derived from the edges; GetWindowRect fills the edges in screen
				/// pixels.
				/// </summary>
				public int Width { get { return Right - Left; } }
				public int Height { get { return Bottom - Top; } }
			}

			/// <summary>
			/// Mirrors the native CWPRETSTRUCT field order so Marshal.PtrToStructure can read the
			/// hook's lParam.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			public struct CWPRETSTRUCT
			{
				public IntPtr lResult;
				public IntPtr lParam;
				public IntPtr wParam;
				public uint message;
				public IntPtr hwnd;
			};

			public const uint WM_CREATE = 0x0001;
			public const uint WM_DESTROY = 0x0002;
			public const uint WM_ACTIVATE = 0x0006;
			public const uint WM_CLOSE = 0x0010;
			public const uint WM_SHOWWINDOW = 0x0018;
			public const uint WM_DISPLAYCHANGE = 0x007E;
			public const int  GWL_HINSTANCE = -6;

			public const int WH_CBT = 5;
			public const int WH_CALLWNDPROCRET = 12;

			public const int HCBT_ACTIVATE = 5;
			public const int HC_ACTION = 0;

			public const int SWP_NOSIZE = 0x0001;
			// Retains the current Z order (ignores the hWndInsertAfter parameter)
			public const int SWP_NOZORDER = 0x0004;
			// Does not activate the window. If this flag is not set, the window
			// is activated and moved to the top of either the topmost or non-topmost group
			// (depending on the setting of the hWndInsertAfter parameter).
			public const int SWP_NOACTIVATE = 0x0010;

			public delegate IntPtr HOOKPROC(int nCode, IntPtr wParam, IntPtr lParam);

			[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
			public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

			[DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
			public static extern IntPtr GetCurrentThreadId();

			[DllImport("user32.dll", EntryPoint = "SetWindowsHookEx")]
			public static extern IntPtr SetWindowsHookEx(int idHook, HOOKPROC lpfn, IntPtr hInstance, IntPtr threadId);

			[DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx")]
			public static extern bool UnhookWindowsHookEx(IntPtr hHook);

			[DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
			public static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);
			
			[DllImport("user32.dll", EntryPoint = "SetWindowPos")]
			public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, UInt32 uFlags);

			[DllImport("user32.dll", EntryPoint = "MoveWindow")]
			public static extern int MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

			[DllImport("user32.dll", EntryPoint = "GetWindowRect")]
			public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

			[DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
			public static extern IntPtr GetDesktopWindow();

			[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
			public static extern IntPtr SendMessage(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);
		}

		/// <summary>
		/// Adapts a WPF window to IWin32Window so the Windows Forms dialog gets the native owner
		/// handle.
		/// </summary>
		private class Wpf32Window : System.Windows.Forms.IWin32Window
		{
			public IntPtr Handle { get; private set; }
			public Wpf32Window(Window window)
			{
				this.Handle = (new WindowInteropHelper(window)).Handle;
			}
		}


		private System.Windows.Forms.CommonDialog _dialog;
		/// <summary>
		/// Keeps the delegate referenced while the native hook is installed so the garbage
		/// collector cannot reclaim it while the hook is still live.
		/// </summary>
		private Win32API.HOOKPROC _hookProc;
		private IntPtr _ownerHandle = IntPtr.Zero;
		private IntPtr _hook = IntPtr.Zero;
		/// <summary>
		/// Handle of the window taken as the dialog; zero means none has been seen yet in this
		/// call.
		/// </summary>
		private IntPtr _hwnd = IntPtr.Zero;


		public PositionableDialogProxy(System.Windows.Forms.CommonDialog dlg)
		{
			_dialog = dlg;
		}

		public Point? DisplayPosition { get; set; }
	
		public System.Windows.Forms.DialogResult ShowDialog(Window owner)
		{
			System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;

			try
			{
				// The owner handle is needed both to install the hook and later to centre the
				// dialog and find its monitor.
				_ownerHandle = new WindowInteropHelper(owner).Handle;
				SetHook();
				result = _dialog.ShowDialog(new Wpf32Window(owner));
			}
			finally
			{
				ReleaseHook();
				_ownerHandle = IntPtr.Zero;
				// Reset so the next call records a fresh dialog window instead of matching a stale
				// handle.
				_hwnd = IntPtr.Zero;
			}

			return result;
		}

		private void SetHook()
		{
			var hInstance = Win32API.GetWindowLong(_ownerHandle, Win32API.GWL_HINSTANCE);
			var threadId = Win32API.GetCurrentThreadId();

			_hookProc = HookProc;
			// WH_CALLWNDPROCRET calls HookProc after each window procedure on this thread returns,
			// so a window being created is seen once its creation has completed.
			_hook = Win32API.SetWindowsHookEx(Win32API.WH_CALLWNDPROCRET, _hookProc, hInstance, threadId);
		}

		private void ReleaseHook()
		{
			if (_hook != IntPtr.Zero)
			{
				Win32API.UnhookWindowsHookEx(_hook);
				_hook = IntPtr.Zero;
				_hookProc = null;
			}
		}

		private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			// A negative nCode must be passed straight to CallNextHookEx without processing.
			if (nCode >= 0)
			{
				Win32API.CWPRETSTRUCT cwp = (Win32API.CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32API.CWPRETSTRUCT));

				// CommonOpenFileDialogウィンドウの作成直後にウィンドウハンドルを保持
				if (cwp.message == Win32API.WM_CREATE &&
					_hwnd == IntPtr.Zero)
				{
					// Only the first WM_CREATE is recorded; windows created later in the same call
					// do not replace it.
					_hwnd = cwp.hwnd;
				}
				// CommonOpenFileDialogが表示される直前に指定位置へ移動
				else if (cwp.message == Win32API.WM_SHOWWINDOW &&
						 _hwnd == cwp.hwnd)
				{
					Point pos = CaluculateLocation();
					// Moves the window without changing its size, Z order or activation, just
					// before it becomes visible.
					Win32API.SetWindowPos(cwp.hwnd, 0, (int)pos.X, (int)pos.Y, 0, 0, Win32API.SWP_NOZORDER | Win32API.SWP_NOSIZE | Win32API.SWP_NOACTIVATE);
				}
			}

			// Always chained, so other hooks on the thread still see every message.
			return Win32API.CallNextHookEx(_hook, nCode, wParam, lParam);
		}

		private Point CaluculateLocation()
		{
			Point location = DisplayPosition??new Point(0,0);

			Win32API.RECT dlgRect = new Win32API.RECT();
			// If the window rectangle cannot be read, DisplayPosition or (0,0) is returned without
			// centring or adjustment.
			if (Win32API.GetWindowRect(_hwnd, out dlgRect) == true)
			{
				if (DisplayPosition == null)
				{
					// DisplayPositionが未設定の場合、オーナーウィンドウの中央位置を算出する
					location = GetCenterOwnerPosition(dlgRect);
				}
				// 表示位置を自動補正する
				location = AdjustDisplayPosition(new System.Drawing.Rectangle((int)location.X, (int)location.Y, dlgRect.Width, dlgRect.Height));
			}
			return location;
		}

		private Point GetCenterOwnerPosition(Win32API.RECT dlgRect)
		{
			Win32API.RECT ownerRect;

			if (Win32API.GetWindowRect(_ownerHandle, out ownerRect) == true)
			{
				// Centres on the owner; for example an owner with Left 100 and Width 1000 and a
				// dialog 400 wide gives X = 100 + (1000 - 400) / 2 = 400.
				return new Point(
					ownerRect.Left + ((ownerRect.Width - dlgRect.Width) / 2),
					ownerRect.Top + ((ownerRect.Height - dlgRect.Height) / 2)
					);
			}

			// Falls back to the dialog's current position when the owner rectangle cannot be read.
			return new Point(dlgRect.Left, dlgRect.Top);
		}

		private Point AdjustDisplayPosition(System.Drawing.Rectangle dlgRect)
		{
			System.Drawing.Rectangle workspaceBounds = GetWorkspaceBounds();
			// Overhang past the right and bottom edges; for example a working area ending at 1920
			// and a dialog at X 1700 with width 400 gives 180, so X becomes 1520.
			int moveWidth = dlgRect.Right - workspaceBounds.Right;
			int moveHeight = dlgRect.Bottom - workspaceBounds.Bottom;

			if (moveWidth > 0)
			{
				// 画面右端からはみ出す場合は左シフトする
				dlgRect.X -= moveWidth;
			}

			if (moveHeight > 0)
			{
				// 画面下端からはみ出す場合は上シフトする
				dlgRect.Y -= moveHeight;
			}

			// Applied after the right and bottom shifts, so a dialog larger than the working area
			// stays aligned to its left and top edges.
			if (dlgRect.X < workspaceBounds.Left)
			{
				// 画面左端からはみ出す場合は画面左に戻す
				dlgRect.X = workspaceBounds.Left;
			}

			if (dlgRect.Y < workspaceBounds.Top)
			{
				// 画面上端からはみ出す場合は画面上に戻す
				dlgRect.Y = workspaceBounds.Top;
			}
			return new Point(dlgRect.Left, dlgRect.Top);
		}

		private System.Drawing.Rectangle GetWorkspaceBounds()
		{
			// Uses the working area of the monitor that Screen.FromHandle picks for the owner, so
			// the dialog is kept on the owner's monitor.
			return System.Windows.Forms.Screen.FromHandle(_ownerHandle).WorkingArea;
		}
	}
}
