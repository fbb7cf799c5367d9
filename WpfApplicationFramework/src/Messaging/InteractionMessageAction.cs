/*
 * Base for trigger actions that take an InteractionMessage either from the
 * DirectInteractionMessage property, which can be set as XAML content, or from the trigger
 * parameter. The message is passed to the derived InvokeAction, whose result becomes the message's
 * Handled flag.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using WpfApplicationFramework.Messaging;

namespace WpfApplicationFramework.Messaging
{
	[ContentProperty("DirectInteractionMessage")]
	public abstract class InteractionMessageAction<T> : TriggerAction<T>
		where T : DependencyObject
	{
		#region "DirectInteractionMessage"プロパティ

		/// <summary>
		/// "DirectInteractionMessage"プロパティを取得または設定します。
		/// </summary>
		public DirectInteractionMessage DirectInteractionMessage
		{
			get { return (DirectInteractionMessage)GetValue(DirectInteractionMessageProperty); }
			set { SetValue(DirectInteractionMessageProperty, value); }
		}
		/// <summary>
		/// "DirectInteractionMessage"の依存関係プロパティを取得します。
		/// </summary>
		public static readonly DependencyProperty DirectInteractionMessageProperty =
			DependencyProperty.Register("DirectInteractionMessage", typeof(DirectInteractionMessage), typeof(InteractionMessageAction<T>), new UIPropertyMetadata(null));

		#endregion

		// Methods
		public InteractionMessageAction()
		{
		}

		/// <summary>
		/// Return true to mark the message handled; a message already marked handled is not passed
		/// here again.
		/// </summary>
		protected abstract bool InvokeAction(InteractionMessage message);

		protected sealed override void Invoke(object parameter)
		{
			// DirectInteractionMessage プロパティ対応
			if (this.DirectInteractionMessage != null)
			{
				// When DirectInteractionMessage is set, the trigger parameter is ignored entirely.
				InteractionMessage message = this.DirectInteractionMessage.Message;
				if (message != null && !message.Handled)
				{
					message.Handled = this.InvokeAction(message);
					// The callback receives the message after Handled is updated, and runs
					// whenever CanExecute allows it, even if InvokeAction returned false.
					if (this.DirectInteractionMessage.CallbackCommand != null && this.DirectInteractionMessage.CallbackCommand.CanExecute(message))
						this.DirectInteractionMessage.CallbackCommand.Execute(message);
				}
			}
			else
			{
				InteractionMessage message = parameter as InteractionMessage;
				if (message != null && !message.Handled)
					message.Handled = this.InvokeAction(message);
			}
		}
	}
}
