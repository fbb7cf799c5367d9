/*
 * Shows the native Win32 open and save common dialogs through FileSelectionDialog. Each RunDialog
 * gets a dialog structure from CreateOpenFileName, adds flags from its own properties, and calls
 * GetOpenFileName or GetSaveFileName. It copies the result into FileName and FileNames and always
 * frees the unmanaged lpstrFile buffer in a finally block. The open dialog also parses the buffer
 * returned for a multiple selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.IO;

namespace WpfApplicationFramework.View
{
    public class OpenFileSelectionDialog : FileSelectionDialog
    {
        public OpenFileSelectionDialog()
        {
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            var dlg = CreateOpenFileName(hwndOwner);

            // OFN_NOVALIDATE is always set on the open dialog.
            dlg.Flags |= (int)Win32API.CommDlgFlags.OFN_NOVALIDATE;
            if (MultiSelect)
            {
                // The Explorer style makes a multiple selection come back as null-separated
                // strings, the layout GetFileList parses.
                dlg.Flags |= (int)Win32API.CommDlgFlags.OFN_EXPLORER;
                dlg.Flags |= (int)Win32API.CommDlgFlags.OFN_ALLOWMULTISELECT;
            }
            if (ReadOnlyChecked)
            {
                // Serves as both input and output: set here to pre-check the box, then read back
                // after the dialog returns.
                dlg.Flags |= (int)Win32API.CommDlgFlags.OFN_READONLY;
            }
            if (!ShowReadOnly)
            {
                dlg.Flags |= (int)Win32API.CommDlgFlags.OFN_HIDEREADONLY;
            }

            try
            {
                if (Win32API.GetOpenFileName(dlg))
                {
                    if (MultiSelect)
                    {
                        FileNames = GetFileList(dlg.lpstrFile);
                        FileName = FileNames.Length > 0 ? FileNames[0] : null;
                    }
                    else
                    {
                        FileName = Marshal.PtrToStringUni(dlg.lpstrFile);
                        FileNames = new string[] { FileName };
                    }

                    // The dialog writes its final flags back into the structure, so this picks up
                    // whether the user checked read-only.
                    ReadOnlyChecked = ((dlg.Flags & (int)Win32API.CommDlgFlags.OFN_READONLY) != 0);
                    return true;
                }
                // False when the user cancels or the call fails; FileName and FileNames are left
                // unchanged.
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(dlg.lpstrFile);
            }
        }

        public override void Reset()
        {
            base.Reset();

            MultiSelect = false;
            ReadOnlyChecked = false;
            ShowReadOnly = false;
        }

        public bool MultiSelect
        {
            get;
            set;
        }

        public bool ReadOnlyChecked
        {
            get;
            set;
        }

        public bool ShowReadOnly
        {
            get;
            set;
        }

        /// <summary>
        /// Parses the first 520 characters as a directory followed by file names, each ending in a
        /// null, with a double null at the end. Example: "C:\dir\0a.txt\0b.txt\0\0" yields
        /// C:\dir\a.txt and C:\dir\b.txt.
        /// </summary>
        private string[] GetFileList(IntPtr ptr)
        {
            char[] data = new char[520];
            Marshal.Copy(ptr, data, 0, data.Length);
            var result = new List<string>();

            string path = null;
            var nStart = 0;
            var nCount = 0;

            // Stopping one short of the end keeps the data[i + 1] lookahead in range.
            for (int i = 0; i < data.Length - 1; i++)
            {
                if (data[i] == '\0')
                {
                    if (path == null)
                    {
                        path = new string(data, nStart, nCount);
                    }
                    else
                    {
                        result.Add(Path.Combine(path, new string(data, nStart, nCount)));
                    }
                    nStart = i + 1;
                    nCount = 0;

                    // A second consecutive null marks the end of the list.
                    if (data[i + 1] == '\0')
                    {
                        break;
                    }
                }
                else
                {
                    nCount++;
                }
            }

            // Example: "C:\dir\a.txt\0\0" sets path and then ends, so the full path becomes the
            // only entry.
            if (result.Count == 0 && !string.IsNullOrEmpty(path))
            {
                // a single selection returns the full path only
                result.Add(path);
            }

            return result.ToArray();
        }
    }

    public class SaveFileSelectionDialog : FileSelectionDialog
    {
        public SaveFileSelectionDialog()
        {
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            var dlg = CreateOpenFileName(hwndOwner);

            if (CreatePrompt)
            {
                dlg.Flags |= (int)Win32API.CommDlgFlags.OFN_CREATEPROMPT;
            }
            if (OverwritePrompt)
            {
                dlg.Flags |= (int)Win32API.CommDlgFlags.OFN_OVERWRITEPROMPT;
            }

            try
            {
                if (Win32API.GetSaveFileName(dlg))
                {
                    FileName = Marshal.PtrToStringUni(dlg.lpstrFile);
                    FileNames = new string[] { FileName };
                    return true;
                }
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(dlg.lpstrFile);
            }
        }

        public override void Reset()
        {
            base.Reset();
            CreatePrompt = false;
            // The save dialog's defaults ask before overwriting an existing file.
            OverwritePrompt = true;
        }

        public bool CreatePrompt
        {
            get;
            set;
        }

        public bool OverwritePrompt
        {
            get;
            set;
        }
    }
}
