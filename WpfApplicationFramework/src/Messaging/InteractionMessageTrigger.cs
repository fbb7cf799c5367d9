/*
 * Runs its actions with each message its Messenger raises under its MessageKey (every message when
 * no key is set). The view binds Messenger to its view
 * model's Messenger (ViewWindowBase does so for its default trigger); the trigger follows the
 * messenger's Raised event weakly, so a messenger does not keep the view alive.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using WpfApplicationFramework.Event;

namespace WpfApplicationFramework.Messaging
{
	public class InteractionMessageTrigger : TriggerBase<DependencyObject>
	{
		/// <summary>
		/// "Messenger"の依存関係プロパティを取得します。
		/// </summary>
		public static readonly DependencyProperty MessengerProperty =
			DependencyProperty.Register("Messenger", typeof(InteractionMessenger), typeof(InteractionMessageTrigger),
										new PropertyMetadata(null, OnMessengerPropertyChanged));

		/// <summary>
		/// "MessageKey"の依存関係プロパティを取得します。
		/// </summary>
		public static readonly DependencyProperty MessageKeyProperty =
			DependencyProperty.Register("MessageKey", typeof(string), typeof(InteractionMessageTrigger), new PropertyMetadata(null));

		readonly InteractionMessageRaisedEventListener _listener;

		public InteractionMessageTrigger()
		{
			_listener = new InteractionMessageRaisedEventListener(this.Messenger_Raised);
		}

		/// <summary>
		/// 監視するメッセンジャーを取得または設定します。
		/// </summary>
		public InteractionMessenger Messenger
		{
			get { return (InteractionMessenger)GetValue(MessengerProperty); }
			set { SetValue(MessengerProperty, value); }
		}

		/// <summary>
		/// 受け取るメッセージのキーを取得または設定します。null のときはすべてのメッセージを受け取ります。
		/// </summary>
		public string MessageKey
		{
			get { return (string)GetValue(MessageKeyProperty); }
			set { SetValue(MessageKeyProperty, value); }
		}

		static void OnMessengerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var trigger = (InteractionMessageTrigger)d;
			var oldMessenger = e.OldValue as InteractionMessenger;
			var newMessenger = e.NewValue as InteractionMessenger;
			if (oldMessenger != null)
			{
				InteractionMessageRaisedEventManager.RemoveListener(oldMessenger, trigger._listener);
			}
			if (newMessenger != null)
			{
				InteractionMessageRaisedEventManager.AddListener(newMessenger, trigger._listener);
			}
		}

		void Messenger_Raised(object sender, InteractionMessageRaisedEventArgs e)
		{
			if (this.AssociatedObject != null && e.Message != null
				&& (this.MessageKey == null || this.MessageKey == e.Message.MessageKey))
			{
				this.InvokeActions(e.Message);
			}
		}

		protected override Freezable CreateInstanceCore()
		{
			return new InteractionMessageTrigger();
		}
	}
}
