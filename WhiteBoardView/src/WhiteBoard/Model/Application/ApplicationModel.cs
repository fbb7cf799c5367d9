/*
 * Holds the application's drawing boards, one per board type, and exposes static paths, limits and
 * display settings that the rest of the program reads. The constructor fills the board dictionary
 * and starts a background thread that gathers the usable installed fonts. InstalledFonts waits for
 * that thread before returning its result, so the first read can block. Disposal stops the thread.
 * The static members only build paths or values from the environment, settings and the entry
 * assembly. None of them creates files or folders.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.Model;
using WpfApplicationFramework.View.Utility;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Windows.Threading;

namespace WhiteBoard.Model.Application
{
    [Model(NAME, AutoRegister = true)]
    class ApplicationModel : ModelBase
    {
        public const string NAME = "WhiteBoard.Model.ApplicationModel";

        #region フィールド

        /// <summary>
        /// Keyed by each board's own Type. InitializeDrawingBoard adds one board per type, and
        /// ReplaceDrawingBoard only overwrites keys that already exist, so the key set never
        /// changes after construction.
        /// </summary>
        readonly Dictionary<DrawingBoardType, IDrawingBoard> _boardDict;

        FontReader _fontReader;

        #endregion

        #region コンストラクタ

        public ApplicationModel()
        {
            // The flag is static, so creating any new instance clears a value that an earlier
            // instance or other code had set.
            IsRestart = false;

            _boardDict = new Dictionary<DrawingBoardType, IDrawingBoard>();

            InitializeDrawingBoard();

            // The font scan starts only after the boards are set up, and it runs on its own thread
            // while construction returns.
            _fontReader = new FontReader();
            _fontReader.Start();
        }

        protected override void OnDisposeManagedResource()
        {
            // End joins the scan thread, so disposal waits for the current font family check to
            // finish before the thread stops.
            _fontReader.End();

            base.OnDisposeManagedResource();
        }

        #endregion

        #region プロパティ

        public List<IDrawingBoard> DrawingBoards
        {
            get
            {
                // Returns a new list on each call, so callers can change it without affecting the
                // dictionary. The order follows the dictionary's enumeration.
                return new List<IDrawingBoard>(this._boardDict.Values);
            }
        }

        public IList<System.Drawing.FontFamily> InstalledFonts
        {
            get
            {
                return _fontReader.InstalledFonts;
            }
        }

        #endregion

        #region メソッド

        public IDrawingBoard GetDrawingBoard(DrawingBoardType type)
        {
            IDrawingBoard board;

            // An unknown type gives null rather than an exception.
            if (!_boardDict.TryGetValue(type, out board))
            {
                return null;
            }

            return board;
        }

        public bool ReplaceDrawingBoard(IDrawingBoard board)
        {
            // Only swaps a board for a type that is already registered. New types are refused with
            // false. A null board throws when its Type is read.
            if (!_boardDict.ContainsKey(board.Type))
            {
                return false;
            }

            _boardDict[board.Type] = board;

            return true;
        }

        void InitializeDrawingBoard()
        {
            // Clearing first keeps repeated calls from making Add throw on duplicate keys.
            _boardDict.Clear();

            var colorBoard = new ColorDrawingBoard();
            // Only the color board is given a starting page. The desktop and PowerPoint boards
            // start with whatever their constructors provide.
            colorBoard.DrawingPages.Add(DrawingObjectFactory.CreateDrawingPage());
            // Add throws if two boards report the same Type, so each board class must return a
            // distinct value.
            _boardDict.Add(colorBoard.Type, colorBoard);

            var desktopBoard = new DesktopDrawingBoard();
            _boardDict.Add(desktopBoard.Type, desktopBoard);

            var powerPointBoard = new PowerPointDrawingBoard();
            _boardDict.Add(powerPointBoard.Type, powerPointBoard);
        }

        #endregion

        #region 静的プロパティ

        public static string AppVersionString
        {
            get
            {
                try
                {
                    var assembly = Assembly.GetEntryAssembly();
                    var version = assembly.GetName().Version;

                    return string.Format("{0}.{1}.{2}",
                                         version.Major, version.Minor, version.Build);
                }
                catch (Exception)
                {
                    // Any failure gives null, including a null entry assembly when the process was
                    // not started from a managed executable.
                    return null;
                }
            }
        }

        public static string AppDataDirectoryPath
        {
            get
            {
                // Uses the per-user local application data folder, unlike
                // ProgramDataDirectoryPath, which uses the machine-wide folder with the same
                // subfolder name from settings.
                string folderPath = Environment.GetFolderPath(
                                        Environment.SpecialFolder.LocalApplicationData
                                    );
                return System.IO.Path.Combine(folderPath,
                                              SettingModel.AppProperties
                                                  .General
                                                  .AppDataDirectoryName
                                             );
            }
        }

        public static string ProgramDataDirectoryPath
        {
            get
            {
                string folderPath = Environment.GetFolderPath(
                                        Environment.SpecialFolder.CommonApplicationData
                                    );

                return System.IO.Path.Combine(folderPath,
                                              SettingModel.AppProperties
                                                  .General
                                                  .AppDataDirectoryName
                                             );
            }
        }

        public static string ResourceDirectoryPath
        {
            get
            {
                // Resolves relative to the folder that holds the entry assembly, not the current
                // working directory.
                string folderPath = Path.GetDirectoryName(
                                        Assembly.GetEntryAssembly().Location
                                    );

                return Path.Combine(folderPath, "Resource");
            }
        }

        public static string TemplateImageDirectoryPath
        {
            get
            {
                string folderPath = Path.GetDirectoryName(
                                        Assembly.GetEntryAssembly().Location
                                    );

                // Joins two folder levels in one string, using a Windows backslash separator.
                return Path.Combine(folderPath, @"Resource\Template");
            }
        }

        /// <summary>
        /// Windows shell call that writes the path for a folder identifier into the supplied
        /// buffer.
        /// </summary>
        [DllImport("shell32.dll")]
        static extern bool SHGetSpecialFolderPath(
                               IntPtr hwndOwner,
                               [Out] StringBuilder lpszPath,
                               int nFolder, bool fCreate);

        const int CSIDL_DESKTOP = 0x0000;
        const int CSIDL_FAVORITES = 0x0006;
        const int CSIDL_FONTS = 0x0014;
        const int CSIDL_PERSONAL = 0x0005;
        const int CSIDL_PROGRAM_FILES = 0x0026;
        const int CSIDL_PROGRAMS = 0x0002;
        const int CSIDL_STARTUP = 0x0007;
        const int CSIDL_WINDOWS = 0x0024;
        const int CSIDL_NETHOOD = 0x0013;
        const int CSIDL_CONTROLS = 0x0003;
        const int CSIDL_DRIVES = 0x0011;
        const int CSIDL_RECENT = 0x0008;
        const int CSIDL_SENDTO = 0x0009;
        const int CSIDL_APPDATA = 0x001A;
        const int CSIDL_TEMPLATES = 0x0015;
        const int CSIDL_COMMON_STARTMENU = 0x0016;
        const int CSIDL_COMMON_PROGRAMS = 0X0017;
        const int CSIDL_COMMON_STARTUP = 0x0018;
        const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;
        const int CSIDL_COMMON_APPDATA = 0x0023;
        const int CSIDL_COMMON_TEMPLATES = 0x002D;
        const int CSIDL_COMMON_DOCUMENTS = 0x002E;
        const int CSIDL_COMMON_MUSIC = 0x0035;
        const int CSIDL_COMMON_PICTURES = 0x0036;
        const int CSIDL_COMMON_VIDEO = 0x0037;
        const int CSIDL_COMMON_FAVORITES = 0x001F;
        const int CSIDL_COMMON_ADMINTOOLS = 0x002F;
        const int CSIDL_ADMINTOOLS = 0x0030;
        const int CSIDL_MYMUSIC = 0x000D;
        const int CSIDL_MYVIDEO = 0x000E;
        const int CSIDL_LOCAL_APPDATA = 0x001C;
        const int CSIDL_SYSTEM = 0x0025;
        const int CSIDL_PROGRAM_FILES_COMMON = 0x002B;
        const int CSIDL_PROFILE = 0x0028;
        const int CSIDL_MYPICTURES = 0x0027;
        const int CSIDL_INTERNET = 0x0001;

        public static string DefaultDocumentDirectoryPath
        {
            get
            {
                // Shared Documents folder for all users, not the current user's own Documents.
                return GetSpecialFolderPath(CSIDL_COMMON_DOCUMENTS);
            }
        }

        public static string DefaultPictureDirectoryPath
        {
            get
            {
                // Shared Pictures folder for all users.
                return GetSpecialFolderPath(CSIDL_COMMON_PICTURES);
            }
        }

        static string GetSpecialFolderPath(int folderCSIDL)
        {
            // The buffer capacity of 255 characters is the space the shell call can write into.
            StringBuilder sb = new StringBuilder(255);
            // The call's return value is not checked, and fCreate false means a missing folder is
            // not created. The returned string is whatever the call left in the buffer.
            SHGetSpecialFolderPath(IntPtr.Zero, sb, folderCSIDL, false);
            return sb.ToString();
        }

        [DllImport("WhiteBoard.Version.dll")]
        static extern APPVERSION GetAppVersion();

        /// <summary>
        /// Four 16-bit fields in declaration order, returned by value from the native version call.
        /// </summary>
        public struct APPVERSION
        {
            public UInt16 major;
            public UInt16 minor;
            public UInt16 build;
            public UInt16 revision;
        };

        public static string ProjectTemporaryDirectoryPath
        {
            get
            {
                // This property and the ones below all sit under AppDataDirectoryPath, so changing
                // the settings' directory name moves them all.
                string folderPath = Path.Combine(
                                        AppDataDirectoryPath,
                                        "ProjectTemp"
                                    );
                return folderPath;
            }
        }

        public static string GraphTemporaryDirectoryPath
        {
            get
            {
                string folderPath = Path.Combine(
                                        AppDataDirectoryPath,
                                        "GraphTemp"
                                    );
                return folderPath;
            }
        }

        public static string DesktopCaptureFilePath
        {
            get
            {
                string filePath = Path.Combine(
                                      AppDataDirectoryPath,
                                      "DesktopCapture.bmp"
                                    );
                return filePath;
            }
        }

        public static string AutoSaveProjectFilePath
        {
            get
            {
                // AutoSaveRestartProjectFilePath below is a separate file, so a normal auto-save
                // does not overwrite a save made for a restart.
                string filePath = Path.Combine(
                                      AppDataDirectoryPath,
                                      "AutoSave.wbpx"
                                    );
                return filePath;
            }
        }

        public static string AutoSaveRestartProjectFilePath
        {
            get
            {
                string filePath = Path.Combine(
                                      AppDataDirectoryPath,
                                      "AutoSaveRestart.wbpx"
                                    );
                return filePath;
            }
        }

        public static System.Drawing.Size MinimumDisplayResolution
        {
            get
            {
                // Orientation is read fresh on each access, so the answer follows the screen's
                // current rotation.
                var orientation = System.Windows.Forms.SystemInformation.ScreenOrientation;

                if (orientation == System.Windows.Forms.ScreenOrientation.Angle90 ||
                    orientation == System.Windows.Forms.ScreenOrientation.Angle270)
                {
                    // A rotated (portrait) screen swaps width and height: 720 by 1024 instead of
                    // 1024 by 720.
                    return new System.Drawing.Size(720, 1024);
                }

                return new System.Drawing.Size(1024, 720);
            }
        }

        public static System.Drawing.Size MaximumImageSize
        {
            get
            {
                // Fixed square limit of 8000 by 8000, the same on every access.
                return new System.Drawing.Size(8000, 8000);
            }
        }

        public static string TargetDisplayDeviceName
        {
            get;
            set;
        }

        public static DisplayUtil.Display TargetDisplay
        {
            get
            {
                // The display is looked up again on every read from the current device name, so
                // changing TargetDisplayDeviceName takes effect at once.
                return DisplayUtil.GetDisplay(TargetDisplayDeviceName);
            }
        }

        public static bool IsRestart
        {
            get;
            set;
        }

        #endregion

        #region FontReaderクラス

        /// <summary>
        /// 表示可能なフォントリストを作成するクラス
        /// </summary>
        class FontReader
        {
            #region フィールド

            /// <summary>
            /// Stays null until the scan thread publishes a finished list under _lock.
            /// </summary>
            List<System.Drawing.FontFamily> _fontFamilies;
            Thread _thread;
            /// <summary>
            /// Volatile so the scan thread sees a stop request from End without taking the lock.
            /// </summary>
            volatile bool _endThread;

            readonly object _lock = new object();

            #endregion

            #region プロパティ

            /// <summary>
            /// 表示可能なフォントリストを取得する。
            /// このプロパティは、スレッドセーフ。<br/>
            /// </summary>
            public IList<System.Drawing.FontFamily> InstalledFonts
            {
                get
                {
                    IList<System.Drawing.FontFamily> list;

                    // The field is copied to a local so that a concurrent End setting it to null
                    // cannot cause a null dereference between the check and Join.
                    var thread = _thread;
                    if (thread != null)
                    {
                        // Blocks until the scan is done. _thread is never cleared when the scan
                        // ends on its own, so later reads join an already finished thread and
                        // return at once.
                        thread.Join();
                    }

                    lock (_lock)
                    {
                        // A read-only wrapper around the published list. Before any list is
                        // published, an empty collection is returned instead of null.
                        list = new System.Collections.ObjectModel.ReadOnlyCollection<System.Drawing.FontFamily>(_fontFamilies ?? new List<System.Drawing.FontFamily>());
                    }

                    return list;
                }
            }

            #endregion

            #region メソッド

            public void Start()
            {
                // Stops any scan that is still running before starting a new one, so at most one
                // scan thread exists per reader.
                End();

                // Reset before the new thread starts, so no reader can see the previous scan's
                // list once this scan begins.
                _fontFamilies = null;
                _endThread = false;

                _thread = new Thread(ThreadProc);
                _thread.Start();
            }

            public void End()
            {
                if (_thread != null)
                {
                    // Sets the stop flag before joining, so the scan loop exits at its next font
                    // family instead of running to the end.
                    _endThread = true;
                    _thread.Join();
                    _thread = null;
                }
            }

            void ThreadProc()
            {
                List<System.Drawing.FontFamily> list = new List<System.Drawing.FontFamily>();

                // The collection is disposed when the loop ends, including when it ends early.
                using (var installedFont = new System.Drawing.Text.InstalledFontCollection())
                {
                    foreach (var fontFamily in installedFont.Families)
                    {
                        if (_endThread)
                        {
                            // Breaking out still reaches the publish step below, so a stopped scan
                            // publishes the families it had accepted up to that point.
                            break;
                        }

                        // Regular, Bold, Italic, Underline が使用できるフォントのリストを作成する。
                        if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Regular) &&
                            fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Bold) &&
                            fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Italic) &&
                            fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Underline))
                        {
                            // Only families that support all four styles are kept, so the font
                            // picker can apply bold, italic and underline to any listed font.
                            list.Add(fontFamily);
                        }
                    }
                }

                lock (_lock)
                {
                    // The list is published whole under the lock. Readers get either null or the
                    // complete list from this scan, never one that is still being built.
                    _fontFamilies = list;
                }
            }

            #endregion
        }

        #endregion
    }
}
