using System.Windows;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
	/// <summary>
	/// 重なってるオブジェクトの選択完了通知
	/// </summary>
	class ForceCompleteSelectionMessage : InteractionMessage
	{
		#region 構築

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ForceCompleteSelectionMessage()
			: this(null, null)
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="messageKey">メッセージキー</param>
		public ForceCompleteSelectionMessage(string messageKey)
			: this(null, messageKey)
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="penId">ペン ID</param>
		public ForceCompleteSelectionMessage(PenID? penId)
			: this(penId, null)
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="penId">ペン ID</param>
		/// <param name="messageKey">メッセージキー</param>
		public ForceCompleteSelectionMessage(PenID? penId, string messageKey)
			: base(messageKey)
		{
			this.PenID = penId;
		}

		/// <summary>
		/// 派生クラスでオーバーライドされたとき、スレッドがフリーズしないクローンのインスタンスを作成します。
		/// </summary>
		/// <remarks>
		/// このメソッドは、<see cref="System.Windows.Freezable"/> からの継承時に宣言してい
		/// ないプロパティの値をコピーしません。これには以下のプロパティの値が含まれます:
		/// - コンテキストからアタッチされているプロパティ。
		/// - 既にフリーズされているとき ComputeCurrentValue の結果として計算されたプロパティ。
		/// </remarks>
		/// <returns>
		/// スレッドがフリーズしないクローン。
		/// </returns>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new ForceCompleteSelectionMessage(this.PenID, base.MessageKey);
		}
		#endregion


		#region 依存 プロパティ

		#region PenID プロパティ

		/// <summary>
		/// ペン ID
		/// </summary>
		public PenID? PenID
		{
			get { return (PenID?)GetValue(PenIDProperty); }
			set { SetValue(PenIDProperty, value); }
		}
		/// <summary>
		/// <see cref="PenID"/> の依存関係プロパティを表します。
		/// </summary>
		public static readonly DependencyProperty PenIDProperty
			= DependencyProperty.Register("PenID", typeof(PenID?), typeof(ForceCompleteSelectionMessage),
				new UIPropertyMetadata(null));
		#endregion
		#endregion
	}
}
