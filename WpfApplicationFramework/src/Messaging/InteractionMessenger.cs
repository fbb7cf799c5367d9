namespace WpfApplicationFramework.Messaging {
	using System;
	using System.Windows.Threading;

	/// <summary>
	/// 双方向通信を可能にするコンポーネントであるInteractionMessengerを提供します。
	/// </summary>
	public class InteractionMessenger {
		#region フィールドとプロパティ

		/// <summary>
		/// <see cref="Dispatcher"/> オブジェクトを取得します。
		/// </summary>
		public Dispatcher Dispatcher {
			get {
				return this._dispatcher;
			}
		}

		private readonly Dispatcher _dispatcher;

		#endregion

		#region コンストラクタ

		/// <summary> 
		/// <see cref="InteractionMessenger"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public InteractionMessenger() {
		}

		/// <summary> 
		/// <see cref="InteractionMessenger"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public InteractionMessenger(Dispatcher dispatcher) {
			this._dispatcher = dispatcher;
		}

		#endregion //コンストラクタ

		#region メソッド

		/// <summary>
		/// <see cref="InteractionMessage"/> オブジェクトを対象となるUIに送ります。
		/// </summary>
		/// <param name="message"></param>
		/// <exception cref="ArgumentNullException"/>
		public void Raise(InteractionMessage message) {
			if (message == null) {
				var e = new ArgumentNullException("message", "Argument is null.");
				throw new FrameworkException(e.Message, System.Reflection.MethodBase.GetCurrentMethod(), e);
			}

			var raised = this.Raised;
			if (raised != null) {
				if (!message.IsFrozen) {
					message.Freeze();
				}

				var args = new InteractionMessageRaisedEventArgs(message);

				try {
					if (this._dispatcher != null) {
						if (this._dispatcher.CheckAccess()) {
							raised(this, args);
						} else {
							this._dispatcher.Invoke(new Action(() => {
								raised(this, args);
							}), new object[0]);
						}
					} else {
						raised(this, args);
					}
				}
				catch (Exception ex) {
					System.Diagnostics.Trace.WriteLine(ex.Message, ex.StackTrace);
					throw;
				}
			}
		}

		/// <summary>
		/// <see cref="ResponsiveInteractionMessage"/> オブジェクトを対象となるUIに送り、
		/// 応答を取得します。
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public object[] Raise(ResponsiveInteractionMessage message) {
			this.Raise((InteractionMessage)message);
			return message.Responses;
		}

		/// <summary>
		/// <see cref="ResponsiveInteractionMessage{T}"/> オブジェクトを対象となるUIに送り、
		/// 応答を取得します。
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public T Raise<T>(ResponsiveInteractionMessage<T> message) {
			this.Raise((InteractionMessage)message);
			return message.Response;
		}

		/// <summary>
		/// 情報メッセージ (<see cref="Message.InformationMessage"/>) を送ります。
		/// </summary>
		public void RaiseInformationMessage(string text) {
			this.RaiseInformationMessage(text, null, System.Windows.MessageBoxImage.Asterisk);
		}

		/// <summary>
		/// 情報メッセージ (<see cref="Message.InformationMessage"/>) を送ります。
		/// </summary>
		public void RaiseInformationMessage(string text, string caption, System.Windows.MessageBoxImage image) {
			this.Raise(new Message.InformationMessage(text, caption, image));
		}

		/// <summary>
		/// 確認メッセージ (<see cref="Message.ConfirmationMessage"/>) を送り、選ばれた結果を返します。
		/// </summary>
		public System.Windows.MessageBoxResult RaiseConfirmationMessage(string text, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage image) {
			return this.RaiseConfirmationMessage(text, caption, button, image, System.Windows.MessageBoxResult.None);
		}

		/// <summary>
		/// 確認メッセージ (<see cref="Message.ConfirmationMessage"/>) を送り、選ばれた結果を返します。
		/// </summary>
		public System.Windows.MessageBoxResult RaiseConfirmationMessage(string text, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage image, System.Windows.MessageBoxResult defaultResult) {
			return this.Raise(new Message.ConfirmationMessage(text, caption, button, image, defaultResult));
		}

		/// <summary>
		/// ウィンドウを閉じるメッセージ (<see cref="Message.Windows.WindowCloseMessage"/>) を送ります。
		/// </summary>
		public void RaiseWindowCloseMessage(bool? dialogResult) {
			this.Raise(new Message.Windows.WindowCloseMessage(dialogResult));
		}

		#endregion //メソッド

		#region 通知プロパティ

		/// <summary>
		/// <see cref="InteractionMessage"/> オブジェクトの送信後に発生します。
		/// このイベントを直接発生させてはいけません。
		/// </summary>
		public event EventHandler<InteractionMessageRaisedEventArgs> Raised;

		#endregion
	}

	/// <summary>
	/// <see cref="InteractionMessenger.Raised"/> イベントに伴って発生するイベントデータを定義します。
	/// </summary>
	public class InteractionMessageRaisedEventArgs : EventArgs {

		/// <summary>
		/// <see cref="InteractionMessageRaisedEventArgs"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message"></param>
		public InteractionMessageRaisedEventArgs(InteractionMessage message) {
			this.Message = message;
		}

		/// <summary>
		/// 送信された <see cref="InteractionMessage"/> オブジェクトを取得、または設定します。
		/// </summary>
		public InteractionMessage Message { get; set; }
	}
}
