namespace WpfApplicationFramework.Event {
	using System;
	using System.Windows;

	/// <summary>
	/// <see cref="System.Windows.WeakEventManager"/> クラスを継承する、
	/// ジェネリックにした EventNotificator&lt;T&gt;.Raised イベント用のイベントマネージャーを定義します。
	/// </summary>
	public class EventNotificationRaisedEventManager<T> : WeakEventManager where T : EventArgs {
		#region フィールドとプロパティ

		/// <summary>
		/// 現在のスレッドでの <see cref="EventNotificationRaisedEventManager&lt;T&gt;"/> オブジェクトのインスタンスを取得します。
		/// </summary>
		public static EventNotificationRaisedEventManager<T> CurrentManager {
			get {
				var managerType = typeof(EventNotificationRaisedEventManager<T>);
				var manager = GetCurrentManager(managerType) as EventNotificationRaisedEventManager<T>;
				if (manager == null) {
					manager = new EventNotificationRaisedEventManager<T>();
					SetCurrentManager(managerType, manager);
				}
				return manager;
			}
		}

		#endregion

		#region コンストラクタ

		public EventNotificationRaisedEventManager() {
		}

		#endregion

		#region メソッド

		/// <summary>
		/// リスナーとデリゲートの関連付けを初期化します。
		/// </summary>
		/// <param name="source"></param>
		protected override void StartListening(object source) {
			var obj = source as EventNotificator<T>;
			if (obj != null) {
				obj.Raised += this.EventNotificator_Raised;
			}
		}

		/// <summary>
		/// リスナーとデリゲートの関連付けを解除します。
		/// </summary>
		/// <param name="source"></param>
		protected override void StopListening(object source) {
			var obj = source as EventNotificator<T>;
			if (obj != null) {
				obj.Raised -= this.EventNotificator_Raised;
			}
		}

		/// <summary>
		/// イベントハンドラ内で、リスナーに配信するイベントマネージャのメソッドを呼び出し、イベントを配信します。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EventNotificator_Raised(object sender, T e) {
			this.DeliverEvent(sender, e);
		}

		#endregion

		#region 静的メソッド

		/// <summary>
		/// 指定の <see cref="EventNotificator&lt;T&gt;.Raised"/> イベントに、
		/// 指定の <see cref="IWeakEventListener"/> リスナーを追加します。
		/// </summary>
		/// <param name="source"></param>
		/// <param name="listener"></param>
		public static void AddListener(EventNotificator<T> source, IWeakEventListener listener) {
			CurrentManager.ProtectedAddListener(source, listener);
		}

		/// <summary>
		/// 指定の <see cref="EventNotificator&lt;T&gt;.Raised"/> イベントから、
		/// 指定の <see cref="IWeakEventListener"/> リスナーを削除します。
		/// </summary>
		/// <param name="source"></param>
		/// <param name="listener"></param>
		public static void RemoveListener(EventNotificator<T> source, IWeakEventListener listener) {
			CurrentManager.ProtectedRemoveListener(source, listener);
		}

		#endregion
	}
}
