/*
 * Shows the framework's message boxes: a WPF message box owned by the given window, with
 * DefaultCaption standing in for a missing caption.
 */
using System.Windows;

namespace WpfApplicationFramework.View
{
	public static class MessageBox
	{
		/// <summary>The caption of a message box shown without one.</summary>
		public static string DefaultCaption { get; set; }

		public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			return Show(owner, text, caption, button, image, MessageBoxResult.None);
		}

		public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult)
		{
			caption = caption ?? DefaultCaption ?? string.Empty;
			if (owner == null)
			{
				return System.Windows.MessageBox.Show(text, caption, button, image, defaultResult);
			}
			return System.Windows.MessageBox.Show(owner, text, caption, button, image, defaultResult);
		}
	}
}
