/*
 * Handles SaveFileSelectionMessage by showing a save-file dialog owned by the window that contains
 * the associated element. The message's options are copied onto the dialog, and the chosen path is
 * written back into the message's SelectedFiles. The placement hook is installed before the dialog
 * opens, so the dialog can appear at DisplayPosition, and it is released in a finally block.
 */
namespace WpfApplicationFramework.Messaging.Actions.IO
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using WpfApplicationFramework.Helper;
    using WpfApplicationFramework.Messaging.Message.IO;
    using WpfApplicationFramework.View;
    using WpfApplicationFramework.View.Helper;

    public class SaveFileSelectionDialogAction : SelectionDialogAction
    {
        #region Constructor

        public SaveFileSelectionDialogAction()
        {
        }
        #endregion

        #region Protected Method

        protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as SaveFileSelectionMessage;
            // Any other message type is declined with false, and no dialog is shown.
            if (msg == null)
                return false;

            var win = Window.GetWindow(this.AssociatedObject);
            var win32 = new Win32Window(win);

            SetHook(win32.Handle);

            DispatcherHelper.DoEvents();

            // The hook sees only windows of the thread that installed it, so the dialog is
            // expected to be created on this same dispatcher thread.
            this.Dispatcher.Invoke(
                new Action(
                    delegate
                    {
                        try
                        {
                            var dialog = new WpfApplicationFramework.View.SaveFileSelectionDialog()
                            {
                                Title = msg.Title,
                                Filter = msg.Filter,
                                AddExtension = msg.AddExtension,
                                CheckPathExists = msg.CheckPathExists,
                                DefaultExtension = msg.DefaultExtension,
                                FilterIndex = msg.FilterIndex,
                                InitialDirectory = msg.InitialDirectory,
                                CreatePrompt = msg.CreatePrompt,
                                OverwritePrompt = msg.OverwritePrompt
                            };
                            // SelectedFiles is set only when the user confirms; cancelling, or any
                            // exception swallowed below, leaves the message unchanged.
                            if (dialog.ShowDialog(win) == true)
                                msg.SelectedFiles = new string[] { dialog.FileName };
                        }
                        catch
                        {
                        }
                        finally
                        {
                            ReleaseHook();
                        }
                    }));

            // Returns true whenever the message type matched, whatever the dialog's outcome.
            return true;
        }

        #endregion
    }
}
