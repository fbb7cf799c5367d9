using System;

namespace WhiteBoard.Model.Service.Input
{
	/// <summary>
	/// InputMonitorWrapper 内で例外が発生した時にスローされる例外。
	/// </summary>
	internal class InputMonitorException : System.Exception
	{
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="msg">メッセージ。</param>
		/// <param name="hr">HRESULT。</param>
		/// <param name="innerException">この例外の原因となった例外。</param>
		public InputMonitorException(String msg, Int32 hr, System.Exception innerException)
			: base(msg, innerException)
		{
			HResult = hr;
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="msg">メッセージ。</param>
		/// <param name="hr">HRESULT。</param>
		public InputMonitorException(String msg, Int32 hr)
			: this(msg, hr, null) { }

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="hr">HRESULT。</param>
		public InputMonitorException(Int32 hr)
			: this(null, hr, null) { }
	}
}
