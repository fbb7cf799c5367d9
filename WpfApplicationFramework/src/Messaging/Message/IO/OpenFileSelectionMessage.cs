/*
 * Open-file form of the file selection message. It adds options for multi-select and for showing
 * and checking the read-only box, all false by default. CreateInstanceCore builds a copy with the
 * same MessageKey and every option from both classes, but without the selected files.
 */
using System.Windows;
using Microsoft.Win32;

namespace WpfApplicationFramework.Messaging.Message.IO
{
	public class OpenFileSelectionMessage : FileSelectionMessage
	{
		/// <summary>
		/// With MultiSelect false the response is still a string array, not a single string.
		/// </summary>
		public static readonly DependencyProperty MultiSelectProperty = DependencyProperty.Register("MultiSelect", typeof(bool), typeof(OpenFileSelectionMessage), new UIPropertyMetadata(false));
		public static readonly DependencyProperty ReadOnlyCheckedProperty = DependencyProperty.Register("ReadOnlyChecked", typeof(bool), typeof(OpenFileSelectionMessage), new UIPropertyMetadata(false));
		public static readonly DependencyProperty ShowReadOnlyProperty = DependencyProperty.Register("ShowReadOnly", typeof(bool), typeof(OpenFileSelectionMessage), new UIPropertyMetadata(false));

		public OpenFileSelectionMessage() { }

		public OpenFileSelectionMessage(string messageKey)
			: base(messageKey)
		{}

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// Sets the base options inline rather than calling CopyProperties, so a new option
			// added to the base class must also be listed here to reach copies made by this
			// method.
			var msg = new OpenFileSelectionMessage(this.MessageKey)
			{
				Title = this.Title,
				Filter = this.Filter,
				AddExtension = this.AddExtension,
				CheckFileExists = this.CheckFileExists,
				CheckPathExists = this.CheckPathExists,
				DefaultExtension = this.DefaultExtension,
				FilterIndex = this.FilterIndex,
				InitialDirectory = this.InitialDirectory,
				MultiSelect = this.MultiSelect,
				ReadOnlyChecked = this.ReadOnlyChecked,
				ShowReadOnly = this.ShowReadOnly
			};
			return msg;
		}

		public bool MultiSelect
		{
			get { return (bool)GetValue(MultiSelectProperty); }
			set { SetValue(MultiSelectProperty, value); }
		}

		public bool ReadOnlyChecked
		{
			get { return (bool)GetValue(ReadOnlyCheckedProperty); }
			set { SetValue(ReadOnlyCheckedProperty, value); }
		}

		public bool ShowReadOnly
		{
			get { return (bool)GetValue(ShowReadOnlyProperty); }
			set { SetValue(ShowReadOnlyProperty, value); }
		}
	}
}
