/*
 * Handles open-file selection messages with the native open dialog owned by the window that hosts
 * the associated element, and hands the chosen files back as the message's SelectedFiles.
 */
using System;
using System.Windows;
using WpfApplicationFramework.Messaging.Message.IO;

namespace WpfApplicationFramework.Messaging.Actions.IO
{
    public class OpenFileSelectionDialogAction : SelectionDialogAction
    {
        public OpenFileSelectionDialogAction()
        { }

        protected override bool InvokeAction(InteractionMessage message)
        {
            OpenFileSelectionMessage m = message as OpenFileSelectionMessage;
            if (m == null)
                return false;

            var window = Window.GetWindow(this.AssociatedObject);
            var window32 = new View.Helper.Win32Window(window);
            SelectionDialogAction.SetHook(window32.Handle);
            Helper.DispatcherHelper.DoEvents();
            this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var dialog = new View.OpenFileSelectionDialog()
                        {
                            Title = m.Title,
                            Filter = m.Filter,
                            AddExtension = m.AddExtension,
                            CheckPathExists = m.CheckPathExists,
                            DefaultExtension = m.DefaultExtension,
                            FilterIndex = m.FilterIndex,
                            InitialDirectory = m.InitialDirectory,
                            MultiSelect = m.MultiSelect,
                            ReadOnlyChecked = m.ReadOnlyChecked,
                            ShowReadOnly = m.ShowReadOnly,
                        };
                        var dr = dialog.ShowDialog(window);
                        if (dr == true)
                        {
                            m.SelectedFiles = dialog.FileNames;
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        SelectionDialogAction.ReleaseHook();
                    }
                }));
            return true;
        }
    }
}
