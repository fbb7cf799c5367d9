/*
 * Shows a modal save-file dialog in answer to a SaveFileSelectionMessage and writes the chosen
 * path back into that message. Before the dialog opens it installs the base class's static window
 * hook, using the owner window's handle, so the dialog can be moved to DisplayPosition. The hook
 * is removed in a finally block once the dialog returns or throws.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using WpfApplicationFramework.Messaging.Message.IO;

namespace WpfApplicationFramework.Messaging.Actions.IO
{
    /// <summary>
    /// Represents an interaction-message action that actualizes the save-file-selection dialog.
    /// </summary>
    public class SaveFileSelectionDialogAction : SelectionDialogAction
    {
        /// <summary>
        /// Initializes the <see cref="SaveFileSelectionDialogAction"/> class.
        /// </summary>
        public SaveFileSelectionDialogAction()
        { }

        /// <summary>
        /// Invokes an action and handles the <see cref="InteractionMessage"/> request.
        /// </summary>
        /// <param name="message">A message sent by being handled <see cref="InteractionMessageAction"/>.</param>
        /// <returns>True if the <paramref name="message"/> was correctly handled, otherwise false.</returns>
        protected override bool InvokeAction(InteractionMessage message)
        {
            SaveFileSelectionMessage m = message as SaveFileSelectionMessage;
            // Any other message type is left for other actions, and no hook is installed.
            if (m == null)
                return false;
            
            var window = Window.GetWindow(this.AssociatedObject);
            var window32 = new View.Helper.Win32Window(window);

            // The owner window's instance handle and the current thread id scope the hook. Any
            // hook left over from an earlier dialog is released first.
            SelectionDialogAction.SetHook(window32.Handle);
            
            Helper.DispatcherHelper.DoEvents();
            
            bool handled = true;
            // Invoke is synchronous, so handled is final by the time the method returns.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var dialog = new View.SaveFileSelectionDialog()
                        {
                            Title = m.Title,
                            Filter = m.Filter,
                            AddExtension = m.AddExtension,
                            CheckPathExists = m.CheckPathExists,
                            DefaultExtension = m.DefaultExtension,
                            FilterIndex = m.FilterIndex,
                            InitialDirectory = m.InitialDirectory,
                            CreatePrompt = m.CreatePrompt,
                            OverwritePrompt = m.OverwritePrompt,
                        };

                        var dr = dialog.ShowDialog(window);

                        // If the user cancels, SelectedFiles is left untouched and the call still
                        // counts as handled.
                        if (dr == true)
                        {
                            m.SelectedFiles = new[] { dialog.FileName };
                        }
                    }
                    catch
                    {
                        // A failure while building or showing the dialog is reported as unhandled
                        // rather than rethrown.
                        handled = false;
                    }
                    finally
                    {
                        // This runs on every path, so the static hook never outlives this dialog.
                        SelectionDialogAction.ReleaseHook();
                    }
                }));

            return handled;
        }
    }
}
