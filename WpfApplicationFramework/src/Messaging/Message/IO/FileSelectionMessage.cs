/*
 * Abstract base for messages that ask for files to be chosen and carry the chosen paths back as a
 * string array response. The dialog options are dependency properties: text options default to
 * empty strings, AddExtension and CheckPathExists default to true, CheckFileExists to false, and
 * FilterIndex to 1. SelectedFiles reads and writes the inherited Response. CopyProperties lets a
 * subclass move these options onto a new instance.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace WpfApplicationFramework.Messaging.Message.IO
{
	public abstract class FileSelectionMessage : ResponsiveInteractionMessage<string[]>
	{
		/// <summary>
		/// Text options default to String.Empty rather than null.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FileSelectionMessage), new UIPropertyMetadata(String.Empty));
		public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(FileSelectionMessage), new UIPropertyMetadata(String.Empty));
		public static readonly DependencyProperty AddExtensionProperty = DependencyProperty.Register("AddExtension", typeof(bool), typeof(FileSelectionMessage), new UIPropertyMetadata(true));
		public static readonly DependencyProperty CheckFileExistsProperty = DependencyProperty.Register("CheckFileExists", typeof(bool), typeof(FileSelectionMessage), new UIPropertyMetadata(false));
		public static readonly DependencyProperty CheckPathExistsProperty = DependencyProperty.Register("CheckPathExists", typeof(bool), typeof(FileSelectionMessage), new UIPropertyMetadata(true));
		public static readonly DependencyProperty DefaultExtensionProperty = DependencyProperty.Register("DefaultExtension", typeof(string), typeof(FileSelectionMessage), new UIPropertyMetadata(System.String.Empty));
		/// <summary>
		/// Defaults to 1; nothing here checks it against the number of entries in Filter.
		/// </summary>
		public static readonly DependencyProperty FilterIndexProperty = DependencyProperty.Register("FilterIndex", typeof(int), typeof(FileSelectionMessage), new UIPropertyMetadata(1));
		public static readonly DependencyProperty InitialDirectoryProperty = DependencyProperty.Register("InitialDirectory", typeof(string), typeof(FileSelectionMessage), new UIPropertyMetadata(string.Empty));

		public FileSelectionMessage() { }

		public FileSelectionMessage(string messageKey)
			: base(messageKey)
		{}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public string Filter
		{
			get { return (string)GetValue(FilterProperty); }
			set { SetValue(FilterProperty, value); }
		}

		public bool AddExtension
		{
			get { return (bool)GetValue(AddExtensionProperty); }
			set { SetValue(AddExtensionProperty, value); }
		}

		public bool CheckFileExists
		{
			get { return (bool)GetValue(CheckFileExistsProperty); }
			set { SetValue(CheckFileExistsProperty, value); }
		}

		public bool CheckPathExists
		{
			get { return (bool)GetValue(CheckPathExistsProperty); }
			set { SetValue(CheckPathExistsProperty, value); }
		}

		public string DefaultExtension
		{
			get { return (string)GetValue(DefaultExtensionProperty); }
			set { SetValue(DefaultExtensionProperty, value); }
		}

		public int FilterIndex
		{
			get { return (int)GetValue(FilterIndexProperty); }
			set { SetValue(FilterIndexProperty, value); }
		}

		public string InitialDirectory
		{
			get { return (string)GetValue(InitialDirectoryProperty); }
			set { SetValue(InitialDirectoryProperty, value); }
		}

		/// <summary>
		/// Response property のエイリアス
		/// </summary>
		public string[] SelectedFiles
		{
			get { return this.Response; }
			set { this.Response = value; }
		}

		/// <summary>
		/// Writes only the eight options declared in this class onto msg. Response and MessageKey
		/// are not copied, and a subclass must set its own options separately.
		/// </summary>
		protected void CopyProperties(FileSelectionMessage msg)
		{
			msg.Title = this.Title;
			msg.Filter = this.Filter;
			msg.AddExtension = this.AddExtension;
			msg.CheckFileExists = this.CheckFileExists;
			msg.CheckPathExists = this.CheckPathExists;
			msg.DefaultExtension = this.DefaultExtension;
			msg.FilterIndex = this.FilterIndex;
			msg.InitialDirectory = this.InitialDirectory;
		}
	}
}
