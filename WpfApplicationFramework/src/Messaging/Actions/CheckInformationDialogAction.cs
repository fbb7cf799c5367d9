using System.Windows;
using System.Windows;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View;

namespace WpfApplicationFramework.Messaging.Actions
{
    /// <summary>
    /// A action that show a confirmation message in message thread.
    /// <see cref="WpfApplicationFramework.Messaging.InteractionMessageAction"/>
    /// </summary>
	public class CheckInformationDialogAction : InteractionMessageAction<FrameworkElement>
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="CheckInformationDialogAction"/> class.
		/// </summary>
		public CheckInformationDialogAction()
		{
		}
		#region Private Methods

		/// <summary>
		/// If the provided message is the acceptable type, this method execute the action.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns>
		/// If the provided message is the acceptable type and the action was executed, the method returns true.
		/// Otherwise, returns false.
		/// </returns>
        protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as InformationMessage;
            if (msg == null)
                return false;

            var wnd = new CheckMessageBox()
            {
                Text = msg.Text,
                Caption = msg.Caption,
                Button = MessageBoxButton.OK,
                Image = msg.Image,
                IsCheckBoxVisible = msg.CheckBoxText != null,
                CheckBoxText = msg.CheckBoxText,
            };

            wnd.Show(Window.GetWindow(this.AssociatedObject));

            if (msg.CheckBoxText != null)
                msg.IsChecked = wnd.IsChecked;
            return true;
        }
        #endregion
    }
}
