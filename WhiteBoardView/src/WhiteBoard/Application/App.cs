/*
 * Runs the whole life of the process. Main filters the command line and calls StartupProcess, and
 * it starts the Windows Forms message loop on DrawingForm only when that call returns true.
 * CleanupProcess always runs afterwards from the finally block, even when start-up was refused.
 * StartupProcess depends on its order: the service search paths come first, then
 * InitializeSettingModel fills and loads the static SettingModel, then ApplicationModel and the
 * resource dictionary read those settings, and only then do the mutex, EULA, OS, resolution,
 * device and driver checks run. The two mutex fields are shared state that StartupProcess creates
 * and CleanupProcess closes. HandleException ends the process with exit code 1 on failure.
 */
namespace WhiteBoard.Application    {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Forms;
    using WhiteBoard.Model.Application;
    using WhiteBoard.Model.Service;
    using WhiteBoard.Model.Service.Input;
    using WhiteBoard.Model.Settings;
    using WhiteBoard.Properties;
    using WhiteBoard.View;
    using WhiteBoard.View.Dialog;
    using WhiteBoard.View.Resource.String;
    using WpfApplicationFramework;
    using WpfApplicationFramework.Model.Settings;
    using WpfApplicationFramework.Service;
    using WpfApplicationFramework.Service.Application;
    using WpfApplicationFramework.View;
    using WpfApplicationFramework.View.Markup;
    using WpfApplicationFramework.View.Utility;
    using DialogResult = System.Windows.Forms.DialogResult;
    using MessageBox = System.Windows.Forms.MessageBox;
    using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
    using Clipboard = System.Windows.Clipboard;
    using DataFormats = System.Windows.DataFormats;
    using Point = System.Windows.Point;
    using Size = System.Drawing.Size;
    using WhiteBoard.View.Resource;


    /// <summary>
    /// Static entry class that holds the process-wide mutexes between StartupProcess and
    /// CleanupProcess.
    /// </summary>
    internal static class App
    {
        /// <summary>
        /// Named mutex for this application. Owning it is what limits the app to one running
        /// instance.
        /// </summary>
        private static Mutex _mutex;
        /// <summary>
        /// Mutexes of other applications, opened by name. If another process already owns any of
        /// them, start-up is refused.
        /// </summary>
        private static Mutex[] _mutexPSN;


        #region Methods

        /// <summary>
        /// Native helper that picks which driver check executable to run. A zero result selects the
        /// _x64 build and any other value selects the _x86 build.
        /// </summary>
        [DllImport("WhiteBoard.Native.dll", EntryPoint = "IsWow64")]
        private static extern Int32 IsWow64();

        /// <summary>
        /// Windows Forms and the WPF dialogs need a single-threaded apartment, so the entry thread
        /// is marked STA.
        /// </summary>
        [STAThread]
        private static void Main(String[] args)
        {
            // Registered before anything else, so an exception on any thread, not only one caught
            // by the try below, ends in HandleException.
            AppDomain.CurrentDomain.UnhandledException += delegate(Object sender, UnhandledExceptionEventArgs ex)
            {
                HandleException(ex.ExceptionObject as Exception);
            };

            try
            {
                var isShowEULA = true;
                var arguments = new List<String>();
                // "-hideeula" is matched case-insensitively and never forwarded. Of the other
                // arguments only the first two are kept. For example, "-HideEULA /d /t x" gives
                // isShowEULA false and arguments ["/d", "/t"], so "x" is dropped.
                foreach (var arg in args)
                {
                    if (arg.ToLower() == "-hideeula")
                    {
                        isShowEULA = false;
                    }
                    else if (arguments.Count < 2)
                    {
                        arguments.Add(arg);
                    }
                }

                // A false result means start-up was refused or cancelled. Returning here still
                // runs the finally block, so settings are saved and temporary files removed even
                // then, unless another instance already owns the application mutex.
                if (StartupProcess(isShowEULA, arguments.ToArray()) == false)
                {
                    return;
                }

                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                // Blocks until the main form closes. CleanupProcess then runs from the finally
                // block.
                System.Windows.Forms.Application.Run(new WhiteBoard.View.DrawingForm());
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            finally
            {
                // Runs on every exit from Main, including a refused start-up and a caught
                // exception.
                CleanupProcess();
            }
        }

        /// <summary>
        /// Returns true only when every blocking check passes. The device and Windows 7 checks only
        /// warn and never return false. The args array is the filtered list from Main, so it holds
        /// at most two entries.
        /// </summary>
        private static Boolean StartupProcess(Boolean isShowEULA, String[] args)
        {
            // The mutexes are created without ownership. They are only acquired later by WaitOne,
            // after settings and resources are initialized, so the refusal message boxes can use
            // the localized strings.
            _mutex = new Mutex(false, "WhiteBoard_46C9423A-2748-4797-8F4C-2389C8FB263A");
            _mutexPSN = new Mutex[]
            {
                new Mutex(false, "PBDrawingToolMutex"),
                new Mutex(false, "TrayToolMutext"),
                new Mutex(false, "EliteBookMM")
            };

            #region Initialize ServiceProvider

            // Search path Initialization
            ServiceProvider.Default.SearchPaths.Clear();
            // Services are found only in the directory of the entry executable, among files that
            // match the search pattern set next.
            ServiceProvider.Default.SearchPaths.Add(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));

            // Search Pattern Initialization
            ServiceProvider.Default.SearchPattern = "WhiteBoard.*.dll";

            #endregion

            // Initialize Application Service
            var applicationService = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));

            // Set ID of the device which to need Upside-Down processing to HidDeviceID

            HidDeviceID.SetPBPenAdapterDeviceIDs(WhiteBoard.Properties.Settings.Default.PBPenAdapterDeviceIDs);
            // All four device ID lists are filled from application settings before any
            // PenTouchMonitorUtil check runs, the touch-frame check in InitializeSettingModel first.
            HidDeviceID.SetTouchFrameDeviceIDs(WhiteBoard.Properties.Settings.Default.TouchFrameDeviceIDs);
            HidDeviceID.SetLFBDeviceIDs(WhiteBoard.Properties.Settings.Default.LFBDeviceIDs);
            HidDeviceID.SetProjectorDeviceIDs(WhiteBoard.Properties.Settings.Default.ProjectorDeviceIDs);

            #region Initialize SettingModel

            // Get AppSettingModel instance
            var settingModel = new SettingModel();

            // Initialize SettingModel
            InitializeSettingModel(settingModel, args);

            #endregion

            // Initialize ApplicationModel for Access to static member
            new ApplicationModel();

            // Initilaize Application Service Resource
            applicationService.ResourceDictionary.Source = ApplicationModel.ResourceDirectoryPath;
            // The resource dictionary and the three markup extensions below share this namespace
            // root and differ only in the ".String", ".Image" and ".Xaml" suffixes.
            applicationService.ResourceDictionary.Namespace = "WhiteBoard.View.Resource";
            // This reads the static SettingModel, so it only works because InitializeSettingModel
            // has already stored AppLocaleID.
            applicationService.ResourceDictionary.LocaleID = SettingModel.AppProperties.General.AppLocaleID;
            // A stored locale of 0 is turned into null rather than passed to the dictionary as a
            // locale.
            if (applicationService.ResourceDictionary.LocaleID == 0)
            {
                applicationService.ResourceDictionary.LocaleID = null;
            }

            // Initilaize StringResourceExtension
            StringResourceExtension.Namespace = applicationService.ResourceDictionary.Namespace + ".String";

            // Initilaize ImageResourceExtension
            ImageResourceExtension.Namespace = applicationService.ResourceDictionary.Namespace + ".Image";

            // Initilaize XamlResourceExtension

            XamlResourceExtension.Namespace = applicationService.ResourceDictionary.Namespace + ".Xaml";
            // The string marked here is given to StringResourceExtension as its DefaultValue.
            StringResourceExtension.DefaultValue = "****";
            StringResourceExtension.IsIgnoreValue = false;

            // Set ImageResourceCache.MaxCount
            foreach (var inner in applicationService.ResourceDictionary.InnerDictionaries)
            {
                // Only inner dictionaries that implement IImageResourceDictionary have a cache.
                // The others are skipped.
                var imageResourceDictionary = inner as IImageResourceDictionary;
                if (imageResourceDictionary != null)
                {
                    // The limit of 100 is applied to each image dictionary's cache separately.
                    imageResourceDictionary.Cache.MaxCount = 100;
                }
            }

            // Set Default MessageBox Caption
            WpfApplicationFramework.View.MessageBox.DefaultCaption = WhiteBoard.View.Resource.String.Label.AppName;
            // Both MessageBox wrappers get the same caption, so dialogs from the framework and
            // from the app look alike.
            WhiteBoard.View.MessageBox.DefaultCaption = WhiteBoard.View.Resource.String.Label.AppName;

            // Check multiple start
            if (_mutex.WaitOne(0, false) == false)
            {
                // Another instance already owns the application mutex. Start-up ends without a
                // message.
                _mutex.Close();
                _mutex = null;
                return false;
            }

            // Check PSN app is runing
            foreach (var mutex in _mutexPSN)
            {
                if (mutex.WaitOne(0, false) == false)
                {
                    // One already-owned mutex is enough to refuse start-up, and the remaining
                    // mutexes in the array are not tried.
                    MessageBox.Show(
                        WhiteBoard.View.Resource.String.Message.Error.PSNAppRunning_002,
                        WhiteBoard.View.Resource.String.Label.AppName, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Hand
                    );
                    return false;
                }
            }

            // Get Primary device name
            var primaryDisplay = DisplayUtil.GetPrimaryDisplay();
            // The primary display's device name is stored on the static ApplicationModel.
            ApplicationModel.TargetDisplayDeviceName = primaryDisplay.DeviceName;

            // Display EULA if necessary
            if (SettingModel.UserProperties.Miscellaneous.ShowEULA)
            {
                // Passing -hideeula skips the dialog, but ShowEULA is still cleared below, so the
                // agreement is not shown on later runs either.
                if (isShowEULA)
                {
                    // Nullable, because ShowDialog returns bool? and the value stays null if the
                    // thread ends without setting it.
                    bool? dialogResult = null;
                    // The WPF dialog runs on its own STA thread. Join makes the call synchronous,
                    // and the closure carries the result back.
                    var thread = new Thread(() => {
                        var dialog = new EULADialog();
                        dialogResult = dialog.ShowDialog();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    thread.Join();

                    // Both false and null count as not accepted, so closing the dialog without
                    // accepting also ends start-up.
                    if ((dialogResult == false) || (dialogResult == null))
                    {
                        return false;
                    }
                }

                SettingModel.UserProperties.Miscellaneous.ShowEULA = false;
            }

            // Check OS version
            var os = System.Environment.OSVersion;
            // Accepts only NT-family versions above 5.0. For example, 4.x fails on Major < 5, and
            // 5.0 fails because Major <= 5 and Minor <= 0. 5.1 and every version with major 6 or
            // higher pass.
            if ((os.Platform != PlatformID.Win32NT) || (os.Version.Major < 5) || ((os.Version.Major <= 5) && (os.Version.Minor <= 0)))
            {
                MessageBox.Show(
                    WhiteBoard.View.Resource.String.Message.Error.NotSupportedOS_003,
                    WhiteBoard.View.Resource.String.Label.AppName, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Hand
                );
                return false;
            }

            // Check resolution
            var size = Screen.PrimaryScreen.Bounds.Size;
            // Both dimensions are compared on their own. A screen that is wide enough but one
            // pixel short in height is still refused.
            var minimumResolution = ApplicationModel.MinimumDisplayResolution;
            if ((size.Width < minimumResolution.Width) || (size.Height < minimumResolution.Height))
            {
                MessageBox.Show(
                    WhiteBoard.View.Resource.String.Message.Error.NotSupportedResolution_004,
                    WhiteBoard.View.Resource.String.Label.AppName, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Hand
                );
                return false;
            }

            // Check PB pen adapter, touch frame, LFB and projector
            if(PenTouchMonitorUtil.IsPBPenAdapterDeviceConnected() == false &&
               PenTouchMonitorUtil.IsTouchFrameDeviceConnected() == false &&
               PenTouchMonitorUtil.IsLFBDeviceConnected() == false &&
               PenTouchMonitorUtil.IsProjectorDeviceConnected() == false)
            {
                // Only a warning: start-up continues without any supported input device connected.
                MessageBox.Show(
                    WhiteBoard.View.Resource.String.Message.Warning.NotFoundSupportedDevice,
                    WhiteBoard.View.Resource.String.Label.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
            }

            // Check OS:Window7 ad projector is connected
            if (System.Environment.OSVersion.IsWindows7() && PenTouchMonitorUtil.IsProjectorDeviceConnected())
            {
                // Information only. Start-up continues.
                MessageBox.Show(
                    WhiteBoard.View.Resource.String.Message.Warning.ProjectorConnected,
                    WhiteBoard.View.Resource.String.Label.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
            }

            // Any failure to find, start or wait for the checker is swallowed. Start-up then
            // continues without adding the IsPSNDriverInstalled setting.
            try
            {
                // The checker is expected next to the entry executable, named with an _x64 or _x86
                // suffix chosen by IsWow64.
                var path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                path = Path.Combine(path, "WhiteBoard.DriverCheck");
                // A zero result from the native call is taken as a 64-bit OS here.
                var is64BitOs = IsWow64() == 0;
                if (is64BitOs)
                {
                    path += "_x64.exe";
                }
                else
                {
                    path += "_x86.exe";
                }

                // Start-up blocks until the checker exits, because its exit code is the only
                // result read from it.
                var drvCheckProcess = System.Diagnostics.Process.Start(path);
                drvCheckProcess.WaitForExit();

                // PSN app check
                if (drvCheckProcess.ExitCode > 0)
                {
                    // Shown for any positive exit code, so per the code table below both 1 and 2
                    // raise this warning.
                    MessageBox.Show(
                        WhiteBoard.View.Resource.String.Message.Warning.PSNAppInstalled,
                        WhiteBoard.View.Resource.String.Label.AppName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                }

                // PSN driver error code(0:no install, 1:ok, 2:not correct version)
                var settingPropertyKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.IsPSNDriverInstalled);
                // Stored as true for any positive exit code and false for 0.
                settingModel.AppSettingsProperties.Add(settingPropertyKey, drvCheckProcess.ExitCode > 0);
                drvCheckProcess.Dispose();
            }
            catch (Exception)
            {
            }
            // Check bgdColor is already set
            if (!SettingModel.UserProperties.General.MasterBackgroundColor.HasValue)
            {
                // Both values are written only inside the dialog thread and read after Join, so
                // they are captured locals rather than fields.
                Color? color = null;
                int tempNum = 0;
                ThreadStart starter = delegate 
                {
                    var dialog = new BgdColorSelectDialog(null);
                    dialog.ShowSystemMenu = false;
                    dialog.IsCudEnabled = SettingModel.UserProperties.Current.IsCudEnabled;
                    var dialogResult = dialog.ShowDialog();
                    // color and tempNum are only set when the dialog returns true. A cancelled or
                    // closed dialog leaves color null.
                    if ((dialogResult == true) && (dialogResult != null))
                    {
                        color = dialog.SelectedColor;
                        tempNum = dialog.SelectedTemplateNumber;
                    }
                };

                // The colour choice is mandatory. Each cancel starts a new STA thread with a fresh
                // dialog, and the loop ends only once a colour has been chosen.
                do
                {
                    var thread = new Thread(starter);
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    thread.Join();
                }
                while (!color.HasValue);

                // Both values are saved together, so the template number always matches the chosen
                // colour.
                SettingModel.UserProperties.General.MasterBackgroundColor = color;
                SettingModel.UserProperties.General.MasterBackgroundTemplateNumber = tempNum;
            }

            // Tab auto hide enabled
            if (PenTouchMonitorUtil.IsTouchFrameDeviceConnected() || PenTouchMonitorUtil.IsLFBDeviceConnected() || PenTouchMonitorUtil.IsProjectorDeviceConnected())
            {
                // Menu tab auto-hide is forced off when a touch frame, LFB or projector is
                // connected. Otherwise the stored setting is left as it is.
                SettingModel.UserProperties.General.IsMenuTabAutoHideEnabled = false;
            }

            // Every blocking check has passed, so Main goes on to run the main form.
            return true;
        }

        /// <summary>
        /// Each step has its own try block, so one failing deletion does not stop the later steps,
        /// the settings save or the disposal.
        /// </summary>
        private static void CleanupProcess()
        {
            // An instance refused by the single-instance check leaves the shared files and
            // settings to the running instance.
            if (_mutex == null)
            {
                foreach (var mutex in _mutexPSN)
                {
                    mutex.Close();
                }
                _mutexPSN = null;
                return;
            }

            #region Garbage collect

            // Collects first and waits for pending finalizers, so objects that are already
            // unreachable are finalized before the temporary files are deleted.
            GC.Collect();
            GC.WaitForFullGCComplete();
            GC.WaitForPendingFinalizers();

            #endregion

            // calling destructor of each instance 
            var applicationService = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
            // The project temporary folder is deleted recursively, along with everything in it.
            try
            {
                // Delete temporary project folder
                var path = ApplicationModel.ProjectTemporaryDirectoryPath;
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception)
            {
            }

            // The graph temporary folder is also deleted recursively.
            try
            {
                // Delete temporary graph folder
                var path = ApplicationModel.GraphTemporaryDirectoryPath;
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception)
            {
            }

            // Only the single desktop capture file is removed.
            try
            {
                // Delete temporary Desktop Capture file
                var path = ApplicationModel.DesktopCaptureFilePath;
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }

            // The auto-save project file is removed on every shutdown.
            try
            {
                // Delete temporary Auto Save Project file
                var path = ApplicationModel.AutoSaveProjectFilePath;
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }

            // The magnifier ini file is removed here. Its path comes from MagnifierDialog.
            try
            {
                // Delete Magnifier ini file
                var path = MagnifierDialog.MagnifierIniFilePath;
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // The setting model is looked up by its full type name. Saving is skipped when it
                // is not registered.
                var settingModel = applicationService.GetModel<SettingModel>("WhiteBoard.Model.Settings.SettingModel");
                if (settingModel != null)
                {
                    settingModel.Save();
                }
            }
            catch (Exception)
            {
            }

            // View models are disposed before models. One try block covers both loops, so an
            // exception from a view model skips the disposal of every model.
            try
            {
                // View Models
                var viewModels = new List<IViewModel>(applicationService.ViewModels);
                foreach (var viewModel in viewModels)
                {
                    var d = viewModel as IDisposable;
                    if (d != null)
                    {
                        d.Dispose();
                    }
                }

                {
                    // Models
                    var models = new List<WpfApplicationFramework.Model.IModel>(applicationService.Models);
                    foreach (var model in models)
                    {
                        var d = model as IDisposable;
                        if (d != null)
                        {
                            d.Dispose();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // The mutexes are closed before any restart, so the new instance can acquire them.
            if (_mutex != null)
            {
                _mutex.Close();
                _mutex = null;
            }
            // Each named mutex in the array is closed, and the field is then cleared.
            foreach (var mutex in _mutexPSN)
            {
                mutex.Close();
            }
            _mutexPSN = null;

            // The flag is cleared before Application.Restart is called.
            if (ApplicationModel.IsRestart)
            {
                ApplicationModel.IsRestart = false;
                System.Windows.Forms.Application.Restart();
            }
        }

        /// <summary>
        /// Uses the LocaleID application setting, or falls back to the current UI culture's LCID
        /// when that setting is 0.
        /// </summary>
        private static Int32 GetLocaleId()
        {
            var localeId = Settings.Default.LocaleID;
            if (localeId == 0)
            {
                // ApplicationのCurrentCultureを使用
                localeId = System.Globalization.CultureInfo.CurrentUICulture.LCID;
            }
            return localeId;
        }

        /// <summary>
        /// Fills the application settings from defaults and command-line switches, loads or seeds
        /// the user settings, adjusts a few values and saves everything. This runs before anything
        /// reads SettingModel.
        /// </summary>
        private static void InitializeSettingModel(SettingModel model, String[] args)
        {
            var applicationDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Load AppSettings
            {
                // Every entry uses the same pattern: the key comes from a property lambda, and the
                // value comes from Properties.Settings.Default or from the command line.
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.AppLocaleID);
                model.AppSettingsProperties.Add(settingKey, GetLocaleId());
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.MaxPenCount);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.MaxPenCount);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.MaxPageCount);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.MaxPageCount);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.MaxEditHistoryCount);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.MaxEditHistoryCount);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Pen.SmoothingCoefficient);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.SmoothingCoefficient);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Pen.SmoothingRateForAcuteAngle);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.SmoothingRateForAcuteAngle);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Pen.SmoothingRateForZoom);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.SmoothingRateForZoom);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Pen.PenPressureLevel);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.PenPressureLevel);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Pen.PenPressureThicknessCoefficient);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.PenPressureThicknessCoefficient);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Pen.SmoothingEnabledRateForZoom);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.SmoothingEnabledRateForZoom);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Pen.IsDirectPressure);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.IsDirectPressure);
            }

            {
                // 筆圧反映係数
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Pen.PressureFactorCoefficient);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.PressureFactorCoefficient);
            }

            // 背景色の透明化
            var isBackColorTransparent = Array.Exists(args, arg => arg.Equals("/t"));
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.IsBackColorTransparent);
                model.AppSettingsProperties.Add(settingKey, isBackColorTransparent);
            }

            // 起動直後のモード
            var isDesktopMode = Array.Exists(args, arg => arg.Equals("/d"));
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.StartupMode);
                model.AppSettingsProperties.Add(settingKey, isDesktopMode ? (AppStartupMode?)AppStartupMode.Desktop : null);
            }

            // ストローク自動グループ化開始時間
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.AutoStrokeGroupingTimeout);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.AutoStrokeGroupingTimeout);
            }
            // ストローク自動グループ化距離
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.AutoStrokeGroupingDistance);
                model.AppSettingsProperties.Add(settingKey, Settings.Default.AutoStrokeGroupingDistance);
            }

            // ストローク自動認識機能(言語リスト)
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.CharRecognition.LanguageList);
                var localeIdList = new List<Int32>();
                // Keeps only the candidate locale IDs for which a custom recognizer GUID is found.
                // The analyzer is disposed once the probe is done.
                using (var analyzer = new System.Windows.Ink.InkAnalyzer())
                {
                    var customRecognizerGuidDictionary = HandwritingRecognizer.CreateCustomRecognizerGuidDictionary();
                    var localeIdCandidates = new[] { 1041, 1033, 1031,
                        1036, 1034, 1040,
                        1049, 2052 };
                    foreach (var localeIdCandidate in localeIdCandidates)
                    {
                        var guid = HandwritingRecognizer.GetCustomRecognizerGuid(analyzer, customRecognizerGuidDictionary, localeIdCandidate);
                        if (guid != null)
                        {
                            localeIdList.Add(localeIdCandidate);
                        }
                    }
                }
                model.AppSettingsProperties.Add(settingKey, localeIdList.ToArray(), true);
            }

            // ストローク自動認識機能(文字変換時のフォントがInkPicture上での高さ[pixel]リスト)
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.CharRecognition.FontSizeList);
                var fontSizeList = new List<Int32>();
                // Splitting on both comma and space leaves empty entries after ", ". Those
                // entries, and any other non-numbers, fail to parse and are skipped. For example,
                // "12, 24,x" becomes [12, 24].
                var fontSizes = Settings.Default.FontSizeList.Split(new[] { ',', ' ' });
                foreach (var fontSize in fontSizes)
                {
                    try
                    {
                        fontSizeList.Add(Int32.Parse(fontSize));
                    }
                    catch(Exception)
                    {
                    }
                }
                model.AppSettingsProperties.Add(settingKey, fontSizeList.ToArray(), true);
            }

            // 操作を行わなくなった場合のカーソルタイマー非表示時間
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.CursorHideTimeout);
                model.AppSettingsProperties.Add(settingKey, WhiteBoard.Properties.Settings.Default.CursorHideTimeout);
            }

            // 操作を行わなくなった場合のタブタイマー非表示時間
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.MenuTabHideTimeout);
                model.AppSettingsProperties.Add(settingKey, WhiteBoard.Properties.Settings.Default.MenuTabHideTimeout);
            }

            // タブ非表示時のタブ表示部分の幅
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.General.MenuTabShowWidth);
                model.AppSettingsProperties.Add(settingKey, WhiteBoard.Properties.Settings.Default.MenuTabShowWidth);
            }

            // Movie recording min free space
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.MovieRecording.MinFreeSpace);
                model.AppSettingsProperties.Add(settingKey, WhiteBoard.Properties.Settings.Default.MovieRecordingMinFreeSpace);
            }

            // Fade
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Fade.FadeDelayTime);
                model.AppSettingsProperties.Add(settingKey, WhiteBoard.Properties.Settings.Default.FadeDelayTime);
            }
            {
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.AppProperties.Fade.ReducingAlphaValueRange);
                model.AppSettingsProperties.Add(settingKey, WhiteBoard.Properties.Settings.Default.ReducingAlphaValueRange);
            }
            
            // Load UserSettings
            model.UserSettingFileName = SettingModel.UserConfigFileName;
            var applicationPath = Assembly.GetEntryAssembly().Location;
            // Goes two directory levels up from the entry executable. An executable at X\Y\app.exe
            // gives X, and the stored path becomes X\WhiteBoard.exe.
            var applicationDirectory = Path.GetDirectoryName(Path.GetDirectoryName(applicationPath));
            var binaryFilePathName = string.Format(@"{0}\WhiteBoard.exe", applicationDirectory);
            // An existing user config is loaded. On first run only the two document directory
            // settings are seeded, both with the same default path.
            if (File.Exists(model.UserSettingFileName))
            {
                model.Load(model.UserSettingFileName);
            }
            else
            {
                var documentDirectoryPath = ApplicationModel.DefaultDocumentDirectoryPath;
                var settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.UserProperties.General.DocumentDirectoryPath);
                model.UserSettingsProperties.Add(settingKey, documentDirectoryPath, true);
                settingKey = SettingsPropertyHelper.GetPropertyID(() => SettingModel.UserProperties.MovieRecording.DocumentDirectoryPath);
                model.UserSettingsProperties.Add(settingKey, documentDirectoryPath, true);
            }
            // Written after loading, so this value replaces whatever the user config held.
            SettingModel.UserProperties.Miscellaneous.ApplicationPath = binaryFilePathName;

            // A missing or invalid font size of zero or less is replaced by the configured initial
            // size.
            if (SettingModel.UserProperties.CharRecognition.DefaultFontSize <= 0)
            {
                SettingModel.UserProperties.CharRecognition.DefaultFontSize = WhiteBoard.Properties.Settings.Default.InitialFontSize;
            }

            SettingModel.CheckTalnobexTouchFrame();

            // ジェスチャー機能ON
            SettingModel.UserProperties.Gesture.IsEnabled = true;

            // IsCudEnabled is cleared whenever no temporary project path is recorded.
            if(String.IsNullOrEmpty(SettingModel.UserProperties.Temporary.ProjectFilePath))
                SettingModel.UserProperties.Temporary.IsCudEnabled = null;

            // Saves at once, so a first-run config file, with the defaults and the values forced
            // above, exists before start-up continues.
            model.Save();
        }

        /// <summary>
        /// A null exception, for example from a thrown non-Exception object, is ignored. Any other
        /// exception is written to Trace and ends the process with exit code 1.
        /// </summary>
        private static void HandleException(Exception e)
        {
            if (e != null)
            {
                var message = String.Format("An unhandled exception occurred, and the application is terminating.\n\n{0}", e.Message);
                Trace.WriteLine(message);
                Environment.Exit(1);
            }
        }

        #endregion
    }
}
