/*
 * Save-file form of the file selection message. It adds the options to ask before creating a new
 * file (false by default) and before overwriting an existing one (true by default).
 */
using System.Windows;

namespace WpfApplicationFramework.Messaging.Message.IO
{
	public class SaveFileSelectionMessage : FileSelectionMessage
	{
		public static readonly DependencyProperty CreatePromptProperty = DependencyProperty.Register("CreatePrompt", typeof(bool), typeof(SaveFileSelectionMessage), new UIPropertyMetadata(false));
		public static readonly DependencyProperty OverwritePromptProperty = DependencyProperty.Register("OverwritePrompt", typeof(bool), typeof(SaveFileSelectionMessage), new UIPropertyMetadata(true));

		public SaveFileSelectionMessage() { }

		public SaveFileSelectionMessage(string messageKey)
			: base(messageKey)
		{}

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			var msg = new SaveFileSelectionMessage(this.MessageKey)
			{
				CreatePrompt = this.CreatePrompt,
				OverwritePrompt = this.OverwritePrompt,
			};
			this.CopyProperties(msg);
			return msg;
		}

		public bool CreatePrompt
		{
			get { return (bool)GetValue(CreatePromptProperty); }
			set { SetValue(CreatePromptProperty, value); }
		}

		public bool OverwritePrompt
		{
			get { return (bool)GetValue(OverwritePromptProperty); }
			set { SetValue(OverwritePromptProperty, value); }
		}
	}
}
