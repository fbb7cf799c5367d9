using System.Windows;
using WpfApplicationFramework.Messaging;


namespace WhiteBoard.View.Messaging
{
	/// <summary>
	/// フォームの更新を行うためのメッセージです。
	/// </summary>
	class DrawingViewUpdateMessage : InteractionMessage
	{
		#region コンストラクタ

		/// <summary>
		/// デフォルトのコンストラクタです。
		/// </summary>
		public DrawingViewUpdateMessage()
			: this(null)
		{
		}

		/// <summary>
		/// メッセージのキーを指定したコンストラクタです。
		/// </summary>
		/// <param name="messageKey">メッセージキー</param>
		public DrawingViewUpdateMessage(string messageKey)
			: base(messageKey)
		{
		}

		#endregion


		#region オーバーライドしたメソッド

		/// <summary>
		/// 派生クラスで実装された場合は、
		/// Message のスレッド間でここに値がコピーされます。
		/// </summary>
		/// <returns>値がコピーされた Message</returns>
		protected override Freezable CreateInstanceCore()
		{
			return new DrawingViewUpdateMessage(MessageKey);
		}

		#endregion
	}
}
