/*
 * Asks the view to let the user choose a folder; the chosen path comes back as the response
 * (null when the user cancels).
 */
using System;
using System.Windows;

namespace WpfApplicationFramework.Messaging.Message.IO
{
	public class FolderSelectionMessage : ResponsiveInteractionMessage<string>
	{
		public static readonly DependencyProperty RootFolderProperty = DependencyProperty.Register("RootFolder", typeof(Environment.SpecialFolder), typeof(FolderSelectionMessage), new UIPropertyMetadata(Environment.SpecialFolder.Desktop));
		public static readonly DependencyProperty InitSelectedPathProperty = DependencyProperty.Register("InitSelectedPath", typeof(string), typeof(FolderSelectionMessage), new UIPropertyMetadata(string.Empty));
		public static readonly DependencyProperty ShowNewFolderButtonProperty = DependencyProperty.Register("ShowNewFolderButton", typeof(bool), typeof(FolderSelectionMessage), new UIPropertyMetadata(true));

		public FolderSelectionMessage() { }

		public FolderSelectionMessage(string messageKey)
			: base(messageKey)
		{}

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new FolderSelectionMessage(this.MessageKey)
			{
				RootFolder = this.RootFolder,
				InitSelectedPath = this.InitSelectedPath,
				ShowNewFolderButton = this.ShowNewFolderButton,
			};
		}

		public Environment.SpecialFolder RootFolder
		{
			get { return (Environment.SpecialFolder)GetValue(RootFolderProperty); }
			set { SetValue(RootFolderProperty, value); }
		}

		public string InitSelectedPath
		{
			get { return (string)GetValue(InitSelectedPathProperty); }
			set { SetValue(InitSelectedPathProperty, value); }
		}

		public bool ShowNewFolderButton
		{
			get { return (bool)GetValue(ShowNewFolderButtonProperty); }
			set { SetValue(ShowNewFolderButtonProperty, value); }
		}
	}
}
