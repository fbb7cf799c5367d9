/*
 * Defines an exception type for failures while controlling presentation software. It adds no state
 * or behavior of its own: every constructor passes its arguments unchanged to the
 * OfficeControlException constructor with the same parameter list, so handlers that catch
 * OfficeControlException also catch this type.
 */
using System;
using System.Reflection;

namespace WhiteBoard.Model.Service.Office {
	public class PowerPointControlException : OfficeControlException {
		public PowerPointControlException ( ) {
		}

		public PowerPointControlException ( String message )
			: base ( message ) {
		}

		public PowerPointControlException ( String message,
											Exception innerException )
			: base ( message, innerException ) {
		}

		/// <summary>
		/// The hr code is forwarded as given without any range check, so zero or negative values
		/// reach the base constructor as is.
		/// </summary>
		public PowerPointControlException ( String message,
											Int32 hr )
			: base ( message, hr ) {
		}

		public PowerPointControlException ( String message,
											Int32 hr,
											Exception innerException )
			: base ( message, hr, innerException ) {
		}

		public PowerPointControlException ( String message,
											MethodBase methodBase )
			: base ( message, methodBase ) {
		}

		public PowerPointControlException ( String message,
											MethodBase methodBase,
											Exception innerException )
			: base ( message, methodBase, innerException ) {
		}

		public PowerPointControlException ( String message,
											Int32 hr,
											MethodBase methodBase )
			: base ( message, hr, methodBase ) {
		}
		/// <summary>
		/// This overload combines every optional detail: code, failing method and inner cause.
		/// </summary>
		public PowerPointControlException ( String message,
											Int32 hr,
											MethodBase methodBase,
											Exception innerException )
			: base ( message, hr, methodBase, innerException ) {
		}
	}
}
