/*
 * Turns Tablet PC pen and touch feedback on or off for one window through the Win32 window
 * property named MicrosoftTabletPenServiceProperty. Disabling stores a bit mask of disable flags
 * as the value of that property; enabling removes the property. The name is first added to the
 * global atom table. If any step fails, the method returns false.
 */
using System;
using System.Runtime.InteropServices;

namespace WpfApplicationFramework.View.Utility
{
	public static class MultiTouchUtil
	{
		/// <summary>
		/// ペン・タッチのフィードバックの有効／無効を切り替える
		/// </summary>
		/// <param name="hwnd">対象ウィンドウのハンドル</param>
		/// <param name="enable">trueならフィードバックを有効にする</param>
		/// <returns>成功した場合、true</returns>
		public static bool EnableToggleTouchEffect(System.IntPtr hwnd, bool enable)
		{
			// A zero atom means the string could not be added, so the window is left unchanged.
			var atom = Win32API.GlobalAddAtom("MicrosoftTabletPenServiceProperty");
			if (atom == 0)
			{
				return false;
			}

			if (enable)
			{
				//タッチのフィードバックを表示する
				var result = Win32API.RemoveProp(hwnd, "MicrosoftTabletPenServiceProperty");
				// RemoveProp returns the value it removed, so the result is also zero when the
				// property was never set. Enabling a window whose feedback was never disabled
				// therefore reports false.
				if (result == IntPtr.Zero)
				{
					return false;
				}
			}
			else
			{
				//タッチのフィードバックを消す
				const uint TOUCH = Win32API.TABLET_DISABLE_FLICKS
					| Win32API.TABLET_DISABLE_PRESSANDHOLD
					| Win32API.TABLET_DISABLE_PENTAPFEEDBACK
					| Win32API.TABLET_DISABLE_PENBARRELFEEDBACK;
				// The mask travels as the handle value itself, widened through long into an
				// IntPtr, so no memory is allocated or owned.
				var result = Win32API.SetProp(hwnd, "MicrosoftTabletPenServiceProperty", (System.IntPtr)(long)TOUCH);
				if (result == false)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Win32 declarations. SetLastError is set, so Marshal.GetLastWin32Error could give the
		/// cause of a failure, but the caller only returns false.
		/// </summary>
		private class Win32API
		{
			/// <summary>
			/// Of these flags, only four are combined in EnableToggleTouchEffect.
			/// </summary>
			public const uint TABLET_DISABLE_PRESSANDHOLD = 0x00000001;
			public const uint TABLET_DISABLE_PENTAPFEEDBACK = 0x00000008;
			public const uint TABLET_DISABLE_PENBARRELFEEDBACK = 0x00000010;
			public const uint TABLET_DISABLE_TOUCHUIFORCEON = 0x00000100;
			public const uint TABLET_DISABLE_TOUCHUIFORCEOFF = 0x00000200;
			public const uint TABLET_DISABLE_TOUCHSWITCH = 0x00008000;
			public const uint TABLET_DISABLE_FLICKS = 0x00010000;
			public const uint TABLET_ENABLE_FLICKSONCONTEXT = 0x00020000;
			public const uint TABLET_ENABLE_FLICKLEARNINGMODE = 0x00040000;
			public const uint TABLET_DISABLE_SMOOTHSCROLLING = 0x00080000;
			public const uint TABLET_DISABLE_FLICKFALLBACKKEYS = 0x00100000;
			public const uint TABLET_ENABLE_MULTITOUCHDATA = 0x01000000;

			/// <summary>
			/// グローバル アトム テーブルに文字列を追加し、そのアトムを返します。
			/// </summary>
			/// <param name="lpString">追加する文字列</param>
			/// <returns>
			/// 追加した文字列のアトム。関数が失敗した場合は 0 が返されます。
			/// </returns>
			[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
			public extern static UInt16 GlobalAddAtom(System.String lpString);

			/// <summary>
			/// 指定されたウィンドウのプロパティのリストに項目を追加、または既存の項目を変更します。
			/// </summary>
			/// <param name="hWnd">対象ウィンドウのハンドル</param>
			/// <param name="lpString">項目を識別する文字列</param>
			/// <param name="hData">文字列に関連付けるデータのハンドル</param>
			/// <returns>
			/// 関数が成功した場合、true が返されます。
			/// </returns>
			[DllImport("user32.dll", SetLastError = true)]
			public extern static Boolean SetProp(IntPtr hWnd, String lpString, IntPtr hData);

			/// <summary>
			/// 指定されたウィンドウのプロパティのリストから項目を削除し、その項目に関連付けられていたデータのハンドルを返します。
			/// </summary>
			/// <param name="hWnd">ウィンドウのハンドル</param>
			/// <param name="lpString">削除する項目を識別する文字列</param>
			/// <returns>
			/// 削除した項目のデータのハンドル。項目が見つからない場合は IntPtr.Zero が返されます。
			/// </returns>
			[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
			public extern static IntPtr RemoveProp(IntPtr hWnd, String lpString);
		}
	}
}
