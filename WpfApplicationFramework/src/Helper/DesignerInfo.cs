/*
 * Reports whether code runs inside a designer. It is true when LicenseManager is in design-time
 * mode or when the current process name, upper-cased, is DEVENV.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace WpfApplicationFramework.Helper
{
	public static class DesignerInfo
	{
		public static bool IsDesignMode
		{
			get
			{
				if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
				{
					return true;
				}

				if( System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToUpper().Equals( "DEVENV" ) )
				{
					return true;
				}

				return false;
			}
		}
	}
}
