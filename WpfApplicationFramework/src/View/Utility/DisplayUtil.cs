/*
 * Describes the displays: the device name, bounds and orientation of the primary display or of the
 * display with a given device name (the primary one when no display has that name).
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WpfApplicationFramework.View.Utility
{
	public static class DisplayUtil
	{
		public sealed class Display
		{
			internal Display(Screen screen)
			{
				DeviceName = screen.DeviceName;
				Bounds = screen.Bounds;
				Orientation = GetOrientation(screen.DeviceName);
			}

			public string DeviceName { get; private set; }

			public Rectangle Bounds { get; private set; }

			public ScreenOrientation Orientation { get; private set; }
		}

		public static Display GetPrimaryDisplay()
		{
			return new Display(Screen.PrimaryScreen);
		}

		public static Display GetDisplay(string deviceName)
		{
			foreach (var screen in Screen.AllScreens)
			{
				if (string.Equals(screen.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase))
				{
					return new Display(screen);
				}
			}
			return GetPrimaryDisplay();
		}

		static ScreenOrientation GetOrientation(string deviceName)
		{
			var mode = new DEVMODE();
			mode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
			try
			{
				if (EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref mode))
				{
					return (ScreenOrientation)mode.dmDisplayOrientation;
				}
			}
			catch (DllNotFoundException)
			{
			}
			catch (EntryPointNotFoundException)
			{
			}
			return ScreenOrientation.Angle0;
		}

		const int ENUM_CURRENT_SETTINGS = -1;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct DEVMODE
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmDeviceName;
			public short dmSpecVersion;
			public short dmDriverVersion;
			public short dmSize;
			public short dmDriverExtra;
			public int dmFields;
			public int dmPositionX;
			public int dmPositionY;
			public int dmDisplayOrientation;
			public int dmDisplayFixedOutput;
			public short dmColor;
			public short dmDuplex;
			public short dmYResolution;
			public short dmTTOption;
			public short dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmFormName;
			public short dmLogPixels;
			public int dmBitsPerPel;
			public int dmPelsWidth;
			public int dmPelsHeight;
			public int dmDisplayFlags;
			public int dmDisplayFrequency;
			public int dmICMMethod;
			public int dmICMIntent;
			public int dmMediaType;
			public int dmDitherType;
			public int dmReserved1;
			public int dmReserved2;
			public int dmPanningWidth;
			public int dmPanningHeight;
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
	}
}
