/*
 * Extensions over the PowerPoint interop types turn the application's version string into a
 * decimal and use it to gate reads and writes of a presentation's Final flag, with interop
 * failures swallowed. IsFinal and SetFinal both call IsOffice2003Later, which calls GetVersion.
 * Two exception types carry PowerPoint errors up through the service layer's ServiceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Microsoft.Office.Interop.PowerPoint;
using WpfApplicationFramework;
using WpfApplicationFramework.Service;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Task = System.Threading.Tasks.Task;

namespace WhiteBoard.Model.Service.Office {
	internal static class PowerPointExtensions {
		public static decimal GetVersion(this Application app) {
			var separatedVersion = ((_Application) app).Version;
			var partOne = "0";
			var partTwo = "0";
			// Scans from the end for the last non-digit. For "14.0" that is the '.', giving
			// partTwo "0" and partOne "14", so the result is 14 + 0/10 = 14.0. With no non-digit,
			// both parts stay "0" and the result is 0.
			for (var i = separatedVersion.Length - 1; i >= 0; i--)
				if (!Char.IsDigit(separatedVersion[i])) {
					partTwo = separatedVersion.Substring(i + 1, separatedVersion.Length - (i + 1));
					partOne = separatedVersion.Substring(0, i);
					break;
				}
			var temp = new List<char>();
			foreach (var tempChar in partOne.Where(Char.IsDigit))
				temp.Add(tempChar);
			partOne = new string(temp.ToArray());
			return new decimal(Convert.ToDouble(partOne) + (Convert.ToDouble(partTwo) / 10));
		}

		public static bool? IsOffice2003Later(this Application app) {
			try {
				// The comparison is strict, so a parsed version of exactly 11 gives false.
				return GetVersion(app) > 11;
			} catch (Exception) { /* Fallback to normality */
			}
			// Null means the version could not be read or parsed, as distinct from false.
			return null;
		}

		public static bool? IsFinal(this Presentation presentation) {
			try {
				// An unknown version counts as false here, so only the OS check can still allow
				// reading Final.
				var chk = IsOffice2003Later(((_Presentation) presentation).Application) ?? false;
				if (Environment.OSVersion.IsWindows7orEarlier() || chk) return ((_Presentation) presentation).Final;
				// When neither check passes, this reports false without touching the interop Final
				// property; null is returned only when an exception occurs.
				return false;
			} catch (Exception) { /* Fallback to normality */
			}
			return null;
		}

		public static void SetFinal(this Presentation presentation, bool value) {
			try {
				var chk = IsOffice2003Later(((_Presentation) presentation).Application) ?? false;
				// Uses the same gate as IsFinal; when it fails, or the call throws, the value is
				// silently not applied.
				if (Environment.OSVersion.IsWindows7orEarlier() || chk) ((_Presentation) presentation).Final = value;
			} catch (Exception) {}
		}
	}

	/// <summary>
	/// Pass-through constructors matching those of ServiceException.
	/// </summary>
	public class OfficeControlException : ServiceException {
		public OfficeControlException() {}
		public OfficeControlException(string message) : base(message) {}
		public OfficeControlException(string message, Exception innerException) : base(message, innerException) {}
		public OfficeControlException(string message, int hr) : base(message, hr) {}
		public OfficeControlException(string message, int hr, Exception innerException) : base(message, hr, innerException) {}
		public OfficeControlException(string message, System.Reflection.MethodBase methodBase) : base(message, methodBase) {}
		public OfficeControlException(string message, System.Reflection.MethodBase methodBase, Exception innerException) : base(message, methodBase, innerException) {}
		public OfficeControlException(string message, int hr, System.Reflection.MethodBase methodBase) : base(message, hr, methodBase) {}
		public OfficeControlException(string message, int hr, System.Reflection.MethodBase methodBase, Exception innerException) : base(message, hr, methodBase, innerException) {}
	}

	public class PowerPointControlException : OfficeControlException {
		public PowerPointControlException() {}
		public PowerPointControlException(string message) : base(message) {}
		public PowerPointControlException(string message, Exception innerException) : base(message, innerException) {}
		public PowerPointControlException(string message, int hr) : base(message, hr) {}
		public PowerPointControlException(string message, int hr, Exception innerException) : base(message, hr, innerException) {}
		public PowerPointControlException(string message, System.Reflection.MethodBase methodBase) : base(message, methodBase) {}
		public PowerPointControlException(string message, System.Reflection.MethodBase methodBase, Exception innerException) : base(message, methodBase, innerException) {}
		public PowerPointControlException(string message, int hr, System.Reflection.MethodBase methodBase) : base(message, hr, methodBase) {}
		public PowerPointControlException(string message, int hr, System.Reflection.MethodBase methodBase, Exception innerException) : base(message, hr, methodBase, innerException) {}
	}

	public static class PowerPointControlExceptionExtensions {
		/// <summary>
		/// Calls to this method are compiled only when DEBUG is defined.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void WriteLine(this PowerPointControlException e) {
			Exception innerException = e;
			// Follows InnerException links until the end of the chain.
			while (innerException != null)
				innerException = innerException.InnerException;
		}
	}
}
