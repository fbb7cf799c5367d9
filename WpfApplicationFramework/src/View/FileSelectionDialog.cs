/*
 * Base of the native Win32 open and save common dialogs (OpenFileSelectionDialog and
 * SaveFileSelectionDialog). ShowDialog runs the derived RunDialog with the owner window's handle;
 * CreateOpenFileName builds the dialog structure from the common options, with a file buffer
 * (lpstrFile) that RunDialog frees.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace WpfApplicationFramework.View
{
    public abstract class FileSelectionDialog
    {
        /// <summary>Length in characters of the file buffer handed to the dialog.</summary>
        protected const int FileBufferLength = 520;

        protected FileSelectionDialog()
        {
            Reset();
        }

        public string FileName { get; protected set; }

        public string[] FileNames { get; protected set; }

        public string Title { get; set; }

        public string Filter { get; set; }

        public bool AddExtension { get; set; }

        public bool CheckPathExists { get; set; }

        public string DefaultExtension { get; set; }

        public int FilterIndex { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>
        /// Puts every option back to its default.
        /// </summary>
        public virtual void Reset()
        {
            FileName = string.Empty;
            FileNames = new string[0];
            Title = string.Empty;
            Filter = string.Empty;
            AddExtension = true;
            CheckPathExists = true;
            DefaultExtension = string.Empty;
            FilterIndex = 1;
            InitialDirectory = string.Empty;
        }

        /// <summary>
        /// Shows the dialog owned by the given window; true when the user chose a file.
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            var hwndOwner = owner != null ? new WindowInteropHelper(owner).Handle : IntPtr.Zero;
            return RunDialog(hwndOwner);
        }

        protected abstract bool RunDialog(IntPtr hwndOwner);

        protected Win32API.OPENFILENAME CreateOpenFileName(IntPtr hwndOwner)
        {
            var dlg = new Win32API.OPENFILENAME();
            dlg.lStructSize = Marshal.SizeOf(typeof(Win32API.OPENFILENAME));
            dlg.hwndOwner = hwndOwner;
            dlg.lpstrFilter = ToNativeFilter(Filter);
            dlg.nFilterIndex = FilterIndex;
            dlg.nMaxFile = FileBufferLength;
            dlg.lpstrFile = Marshal.AllocHGlobal(FileBufferLength * 2);
            var initial = new char[FileBufferLength];
            if (!string.IsNullOrEmpty(FileName) && FileName.Length < FileBufferLength)
            {
                FileName.CopyTo(0, initial, 0, FileName.Length);
            }
            Marshal.Copy(initial, 0, dlg.lpstrFile, initial.Length);
            dlg.lpstrInitialDir = string.IsNullOrEmpty(InitialDirectory) ? null : InitialDirectory;
            dlg.lpstrTitle = string.IsNullOrEmpty(Title) ? null : Title;
            dlg.lpstrDefExt = AddExtension && !string.IsNullOrEmpty(DefaultExtension) ? DefaultExtension.TrimStart('.') : null;
            dlg.Flags = (int)Win32API.CommDlgFlags.OFN_EXPLORER;
            if (CheckPathExists)
            {
                dlg.Flags |= (int)Win32API.CommDlgFlags.OFN_PATHMUSTEXIST;
            }
            return dlg;
        }

        // "Text (*.txt)|*.txt|All|*.*" becomes the null-separated, double-null-ended native form.
        static string ToNativeFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }
            var sb = new StringBuilder(filter.Replace('|', '\0'));
            sb.Append('\0').Append('\0');
            return sb.ToString();
        }

        protected internal static class Win32API
        {
            [Flags]
            public enum CommDlgFlags
            {
                OFN_READONLY = 0x00000001,
                OFN_OVERWRITEPROMPT = 0x00000002,
                OFN_HIDEREADONLY = 0x00000004,
                OFN_NOVALIDATE = 0x00000100,
                OFN_ALLOWMULTISELECT = 0x00000200,
                OFN_PATHMUSTEXIST = 0x00000800,
                OFN_CREATEPROMPT = 0x00002000,
                OFN_EXPLORER = 0x00080000,
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public class OPENFILENAME
            {
                public int lStructSize;
                public IntPtr hwndOwner;
                public IntPtr hInstance;
                public string lpstrFilter;
                public string lpstrCustomFilter;
                public int nMaxCustFilter;
                public int nFilterIndex;
                public IntPtr lpstrFile;
                public int nMaxFile;
                public string lpstrFileTitle;
                public int nMaxFileTitle;
                public string lpstrInitialDir;
                public string lpstrTitle;
                public int Flags;
                public short nFileOffset;
                public short nFileExtension;
                public string lpstrDefExt;
                public IntPtr lCustData;
                public IntPtr lpfnHook;
                public string lpTemplateName;
                public IntPtr pvReserved;
                public int dwReserved;
                public int FlagsEx;
            }

            [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool GetOpenFileName([In, Out] OPENFILENAME ofn);

            [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool GetSaveFileName([In, Out] OPENFILENAME ofn);
        }
    }
}
