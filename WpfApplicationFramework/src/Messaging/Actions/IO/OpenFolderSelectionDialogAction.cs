/*
 * Handles folder selection messages with the folder browser dialog owned by the window that hosts
 * the associated element, and hands the chosen path back as the message's Response.
 */
using System.Windows;
using WpfApplicationFramework.Messaging.Message.IO;
using Forms = System.Windows.Forms;

namespace WpfApplicationFramework.Messaging.Actions.IO
{
    public class OpenFolderSelectionDialogAction : InteractionMessageAction<FrameworkElement>
    {
        public OpenFolderSelectionDialogAction()
        { }

        protected override bool InvokeAction(InteractionMessage message)
        {
            FolderSelectionMessage m = message as FolderSelectionMessage;
            if (m == null)
                return false;

            var window = Window.GetWindow(this.AssociatedObject);
            using (var dialog = new Forms.FolderBrowserDialog()
                {
                    RootFolder = m.RootFolder,
                    SelectedPath = m.InitSelectedPath,
                    ShowNewFolderButton = m.ShowNewFolderButton,
                })
            {
                var owner = window != null ? new View.Helper.Win32Window(window) : null;
                if (dialog.ShowDialog(owner) == Forms.DialogResult.OK)
                {
                    m.Response = dialog.SelectedPath;
                }
            }
            return true;
        }
    }
}
