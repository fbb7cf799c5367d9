/*
 * Runs its actions with each message its Messenger raises. The view binds Messenger to its view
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
			if (this.AssociatedObject != null && e.Message != null)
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
