/*
 * Redraws the main window's drawing form when it gets a DrawingViewUpdateMessage. Any other
 * message leaves the form untouched, and InvokeAction returns false.
 */
using WpfApplicationFramework.Messaging;


namespace WhiteBoard.View.Messaging
{
	/// <summary>
	/// フォームの更新を行うアクションです。
	/// </summary>
	class DrawingViewUpdateAction : InteractionMessageAction<MainWindow>
	{
		#region コンストラクタ

		/// <summary>
		/// デフォルトのコンストラクタです。
		/// </summary>
		public DrawingViewUpdateAction()
		{
		}

		#endregion


		#region プロパティ

		#endregion


		#region ファイナライザ

		#endregion


		#region Publicメソッド

		#endregion


		#region Protectedメソッド

		/// <summary>
		/// アクションの実行を行います。
		/// </summary>
		/// <param name="message">アクションのメッセージ</param>
		protected override bool InvokeAction(InteractionMessage message)
		{
			// The as-cast gives null for a null message or one of another type.
			DrawingViewUpdateMessage updateMessage = message as DrawingViewUpdateMessage;

			if (updateMessage == null)
			{
				return false;
			}

			// AssociatedObject is the MainWindow this action is attached to.
			this.AssociatedObject.DrawingForm.Redraw();
			// Returning true reports that the message was handled.
			return true;
		}

		#endregion


		#region Privateメソッド

		#endregion


		#region イベント

		#endregion


		#region イベントハンドラ

		#endregion


		#region デリゲート

		#endregion


		#region インスタンス変数

		#endregion
	}
}
