/*
 * Backs the screen-recording dialog: it checks the chosen save folder, starts, pauses, resumes and
 * stops recording through the object held in the Recorder property, and tracks elapsed time.
 * PrepareRecorderStart validates the folder, and RecorderStart then posts Recorder.Run to the
 * dispatcher. Pause and stop halt the timer; resume restarts it without clearing the time. While
 * recording, a 500 ms DispatcherTimer updates RecordingTime and stops recording with a message
 * when free space runs low, a FAT file nears its size limit or the helper reports an error event.
 * The IsRecording, IsRecorderRun and IsMinimized setters also raise change notifications on the
 * parent MainWindowViewModel.
 */
using System;
using WpfApplicationFramework.View;
using WpfApplicationFramework;
using System.Windows.Threading;
using WhiteBoard.Model.Settings;
using System.IO;
using System.Windows;
using WpfApplicationFramework.Helper;
using System.Threading;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// 録画ダイアログ
    /// </summary>
    [ViewModel("WhiteBoard.View.Dialog.ScreenRecorderDialogViewModel")]
    class ScreenRecorderDialogViewModel :
        ViewModelBase
    {
        public const string NAME = "WhiteBoard.View.Dialog.ScreenRecorderDialogViewModel";

        /// <summary>
        /// 録画できる最低空き容量(MB)
        /// </summary>
        internal const long MINIMUM_FREESPACE_MB = 50;
        /// <summary>
        /// 録画できる最低空き容量
        /// </summary>
        internal const long MINIMUM_FREESPACE = MINIMUM_FREESPACE_MB * 1024 * 1024;
        /// <summary>
        /// 録画停止する最低空き容量
        /// </summary>
        internal const long STOP_MINIMUM_FREESPACE = MINIMUM_FREESPACE_MB * 1024 * 1024;
        /// <summary>
        /// 最大録画時間(時間)
        /// </summary>
        internal const int MAXIMUM_RECTIME = 2;

        /// <summary>
        /// _prevRecTime holds ticks recorded before the latest StartTimer, and _startTimeTicks the
        /// clock when that timer started; TimeElapsed adds the two parts. Example: 5 s recorded, a
        /// pause, then 2 s after resuming gives 50,000,000 + 20,000,000 = 70,000,000 ticks.
        /// </summary>
        private long _prevRecTime = 0;

        private long _startTimeTicks = 0;

        /// <summary>
        /// Non-null only between StartTimer and StopTimer.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// Polls for the end of a thumbnail drag before a stop error is shown.
        /// </summary>
        private DispatcherTimer _showErrorTimer;

        #region IsRecorder
        /// <summary>
        /// Recorderが動作しているか
        /// </summary>
        private bool _isRecorderRun;
        /// <summary>
        /// True from a successful start until RecorderStop, including while paused; the setter also
        /// raises IsNotRecorderRun and the parent's IsRecorderRun.
        /// </summary>
        [ViewModelProperty("IsRecorderRun")]
        public bool IsRecorderRun
        {
            get { return _isRecorderRun; }
            set
            {
                if (_isRecorderRun == value)
                {
                    return;
                }
                _isRecorderRun = value;
                RaisePropertyChanged(() => IsRecorderRun);
                RaisePropertyChanged(() => IsNotRecorderRun);

                var mainvm = Parent as MainWindowViewModel;
                if (mainvm != null)
                {
                    mainvm.RaisePropertyChanged(() => mainvm.IsRecorderRun);
                }
            }
        }
        [ViewModelProperty("IsNotRecorderRun")]
        public bool IsNotRecorderRun
        {
            get { return !IsRecorderRun; }
        }

        /// <summary>
        /// True only while capturing: start and resume set it, pause and stop clear it; the setter
        /// also raises IsNotRecording and the parent's IsRecording.
        /// </summary>
        private bool _isRecording;
        /// <summary>
        /// 録画中か
        /// </summary>
        [ViewModelProperty("IsRecording")]
        public bool IsRecording
        {
            get
            {
                return _isRecording;
            }
            set
            {
                if (_isRecording == value)
                {
                    return;
                }
                _isRecording = value;
                RaisePropertyChanged(() => IsRecording);
                RaisePropertyChanged(() => IsNotRecording);

                var mainvm = Parent as MainWindowViewModel;
                if (mainvm != null)
                {
                    mainvm.RaisePropertyChanged(() => mainvm.IsRecording);
                }
            }
        }
        /// <summary>
        /// 録画中ではない(録画中状態の反転)
        /// </summary>
        [ViewModelProperty("IsNotRecording")]
        public bool IsNotRecording
        {
            get { return !IsRecording; }
        }

        /// <summary>
        /// Elapsed recording time in DateTime ticks of 100 ns, so one second is 10,000,000;
        /// RecorderStop and StartTimer(true) reset it to 0.
        /// </summary>
        private long _recordingTime;
        /// <summary>
        /// 録画中の時間
        /// </summary>
        [ViewModelProperty("RecordingTime")]
        public long RecordingTime
        {
            get { return _recordingTime; }
            set
            {
                if (_recordingTime == value)
                {
                    return;
                }
                _recordingTime = value;
                RaisePropertyChanged(() => RecordingTime);
            }
        }
        #endregion
        #region IsMinimized
        /// <summary>
        /// 最小化状態か
        /// </summary>
        private bool _isMinimized;
        /// <summary>
        /// Changes are passed on to the parent as IsRecorderMinimized.
        /// </summary>
        [ViewModelProperty("IsMinimized")]
        public bool IsMinimized
        {
            get { return _isMinimized; }
            set
            {
                if (_isMinimized != value)
                {
                    _isMinimized = value;
                    RaisePropertyChanged(() => IsMinimized);

                    var mainvm = Parent as MainWindowViewModel;
                    if (mainvm != null)
                    {
                        mainvm.RaisePropertyChanged(() => mainvm.IsRecorderMinimized);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 録画機能の実装クラス
        /// </summary>
        internal Recorder Recorder { get; set; }

        /// <summary>
        /// 録画ダイアログの位置
        /// </summary>
        internal Point Location { get; set; }

        /// <summary>
        /// 録画ダイアログのオーナー
        /// </summary>
        internal Window Owner { get; set; }

        /// <summary>
        /// ビデオの保存パス
        /// </summary>
        internal string OutputFilePath { get; set; }

        public ScreenRecorderDialogViewModel()
            : this(null)
        {
        }
        public ScreenRecorderDialogViewModel(MainWindowViewModel parent)
            : base(parent)
        {
        }

        /// <summary>
        /// 外部ツールとの接続を解放する
        /// </summary>
        internal void ReleaseRecorder()
        {
            // The null check makes repeated calls harmless; RecorderStop runs first so the timer
            // and flags are cleared before the helper is released.
            if (this.Recorder == null)
            {
                return;
            }
            this.RecorderStop();
            this.Recorder.Release();
            this.Recorder = null;
        }

        /// <summary>
        /// 指定の状態を強制する
        /// </summary>
        /// <param name="enabled"></param>
        internal void ForceEnabledIgnorePen(bool enabled)
        {
            // Also blocks keyboard shortcuts; each call with true in this class is followed by a
            // call with false once the step is done.
            var mainvm = this.Parent as MainWindowViewModel;
            if (mainvm != null)
            {
                mainvm.ForceEnabledIgnorePen(enabled);
                mainvm.IgnoreKeyboardShortCut = enabled;
            }
        }

        /// <summary>
        /// 録画開始準備
        /// </summary>
        internal bool PrepareRecorderStart(bool ignorePen = true)
        {
            // With false, RecorderStart, which has already forced the pen state and cursor, can
            // call this without the finally block restoring them early.
            if (ignorePen)
            {
                MainWindowViewModel.IsShowCursor = true;
                ForceEnabledIgnorePen(true);
            }
            try
            {
                string documentDirectoryPath = SettingModel.UserProperties.MovieRecording.DocumentDirectoryPath;
                MessageBox.DisplayPosition = Location;
                if (String.IsNullOrEmpty(documentDirectoryPath))
                {
                    MessageBox.Show(
                        Owner,
                        WhiteBoard.View.Resource.String.Message.Error.MovieRecordingNoDrive_039,
                        null,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                DriveInfo driveInfo;
                try
                {
                    // The drive is named by the path's first character, e.g. D for D:\Videos; a
                    // character that names no drive raises ArgumentException, handled like a
                    // missing drive.
                    driveInfo = new DriveInfo(documentDirectoryPath[0].ToString());
                }
                catch (ArgumentException)
                {
                    driveInfo = null;
                }
                if (driveInfo == null || !driveInfo.RootDirectory.Exists)
                {
                    MessageBox.Show(
                        Owner,
                        WhiteBoard.View.Resource.String.Message.Error.MovieRecordingNoDrive_039,
                        null,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                string checkfile;
                try
                {
                    // チェック用に作成してみて書き込み可能かチェックする
                    int n = 0;
                    if (!Directory.Exists(documentDirectoryPath))
                    {
                        Directory.CreateDirectory(documentDirectoryPath);
                    }
                    // Tries WhiteBoard_0.tmp, WhiteBoard_1.tmp and so on until a name is free, so
                    // no existing file is overwritten; the empty file is deleted right after
                    // creation.
                    do
                    {
                        checkfile = Path.Combine(documentDirectoryPath, String.Format("WhiteBoard_{0}.tmp", n++));
                    } while (File.Exists(checkfile));
                    using (FileStream fs = new FileStream(checkfile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    {
                    }
                    File.Delete(checkfile);
                }
                catch (Exception)
                {
                    // Any failure, including creating the folder, is reported as an unwritable
                    // folder.
                    MessageBox.Show(
                        Owner,
                        WhiteBoard.View.Resource.String.Message.Error.SaveFolderCannotWriteFile_044,
                        null,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // Below 52,428,800 bytes (50 MB) recording is refused; the message shows the MB
                // figure.
                if (driveInfo.AvailableFreeSpace < STOP_MINIMUM_FREESPACE)
                {
                    MessageBox.Show(
                        Owner,
                        String.Format(WhiteBoard.View.Resource.String.Message.Error.MovieRecordingNoFreeSpace_035, MINIMUM_FREESPACE_MB),
                        null,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // NTFSでなければ警告表示
                if (String.Compare(driveInfo.DriveFormat, "NTFS", true) != 0)
                {
                    // The method still returns true after this warning.
                    MessageBox.Show(
                        Owner,
                        WhiteBoard.View.Resource.String.Message.Warning.RecordingFileSystem,
                        null,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                return true;
            }
            finally
            {
                if (ignorePen)
                {
                    ForceEnabledIgnorePen(false);
                    MainWindowViewModel.IsShowCursor = MainWindowViewModel.IsPrevShowCursor;
                }
            }
        }

        /// <summary>
        /// 録画開始
        /// </summary>
        internal void RecorderStart(bool prepareCheck = true)
        {
            // The cursor is shown and the pen-ignore state forced on during the checks; the
            // finally block restores both even when a check fails.
            MainWindowViewModel.IsShowCursor = true;
            ForceEnabledIgnorePen(true);
            try
            {
                if (prepareCheck && !PrepareRecorderStart(false))
                {
                    return;
                }
                if (SettingModel.UserProperties.MovieRecording.IsCollapsedRecordMenu)
                {
                    Messenger.Raise(new ScreenRecorderWindowMessage(WpfApplicationFramework.Messaging.Message.Windows.WindowAction.Minimize));
                    // Delay pumps UI messages for about 500 ms so the minimize is processed before
                    // recording begins.
                    Delay();
                }
                // When called on the UI thread, the queued action runs after this method and its
                // finally block have returned, so the pen state and cursor are already restored
                // when Run is sent.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    int ret = this.Recorder.Run();
                    // A negative Run result restores the window and shows an error, leaving the
                    // flags and the timer untouched.
                    if (ret < 0)
                    {
                        Messenger.Raise(new ScreenRecorderWindowMessage(WpfApplicationFramework.Messaging.Message.Windows.WindowAction.Normal));
                        MessageBox.Show(
                            Owner,
                            WhiteBoard.View.Resource.String.Message.Error.MovieRecordingRunningError_036,
                            null,
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    IsRecording = true;
                    IsRecorderRun = true;
                    // true clears RecordingTime and _prevRecTime for a new recording.
                    StartTimer(true);
                    return;
                }));
            }
            finally
            {
                ForceEnabledIgnorePen(false);
                MainWindowViewModel.IsShowCursor = MainWindowViewModel.IsPrevShowCursor;
            }
        }

        /// <summary>
        /// 録画中断
        /// </summary>
        internal void RecorderSuspend()
        {
            // IsRecorderRun stays true, which marks the paused state, and StopTimer keeps the
            // elapsed time in _prevRecTime for resuming.
            this.Recorder.Pause();
            this.IsRecording = false;
            StopTimer();
        }
        /// <summary>
        /// 録画停止
        /// </summary>
        internal void RecorderStop()
        {
            // Both flags clear and the shown time goes to 0, while _prevRecTime keeps the old
            // value until StartTimer(true) clears it.
            this.Recorder.Stop();
            this.IsRecording = false;
            this.IsRecorderRun = false;
            StopTimer();
            RecordingTime = 0;
        }

        /// <summary>
        /// 録画再開
        /// </summary>
        internal void RecorderResume()
        {
            if (SettingModel.UserProperties.MovieRecording.IsCollapsedRecordMenu)
            {
                Messenger.Raise(new ScreenRecorderWindowMessage(WpfApplicationFramework.Messaging.Message.Windows.WindowAction.Minimize));
                Delay();
            }
            Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The result of PauseToStart is not checked; StartTimer(false) keeps
                    // _prevRecTime so the count continues from the pause.
                    this.Recorder.PauseToStart();
                    IsRecording = true;
                    IsRecorderRun = true;
                    StartTimer(false);
                    return;
                }));
        }

        private void StartTimer(bool reset)
        {
            // Stopping a running timer first keeps a single Tick subscription.
            if (_timer != null)
            {
                StopTimer();
            }
            if (reset)
            {
                RecordingTime = 0;
                _prevRecTime = 0;
            }
            _timer = new DispatcherTimer();
            _timer.Interval = System.TimeSpan.FromMilliseconds(500);
            _timer.Tick += TimeElapsed;
            _startTimeTicks = DateTime.Now.Ticks;
            _timer.Start();
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= TimeElapsed;
                _timer = null;
            }
            // Saving the current total lets a later StartTimer(false) continue from it.
            _prevRecTime = RecordingTime;
        }

        /// <summary>
        /// 録画中の時間/空き容量/ファイルサイズ/録画エラー監視
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeElapsed(object sender, EventArgs e)
        {
            // Every exception is swallowed, so a failing check just ends the tick without
            // stopping.
            try
            {
                long ticks = DateTime.Now.Ticks;
                //経過時間
                RecordingTime = _prevRecTime + ticks - _startTimeTicks;
                string errmessage = "";
                bool bStop = false;
                string fileFormat = "";
                // Each later check is skipped once bStop is set, so the shown message is the one
                // set by the check that stopped recording.
                if (!bStop &&
                    !String.IsNullOrEmpty(SettingModel.UserProperties.MovieRecording.DocumentDirectoryPath))
                {
                    // 利用可能な領域のチェック
                    DriveInfo driveInfo = new DriveInfo(SettingModel.UserProperties.MovieRecording.DocumentDirectoryPath[0].ToString());
                    if (driveInfo.RootDirectory.Exists && driveInfo.AvailableFreeSpace < STOP_MINIMUM_FREESPACE)
                    {
                        bStop = true;
                        errmessage = Resource.String.Message.Error.MovieRecordingStopNoFreeSpace_042;
                    }
                    fileFormat = driveInfo.DriveFormat;
                }
                // ファイルがFat32で4Gバイト超えるとエラー
                if (!bStop && String.Compare(fileFormat, "NTFS", true) != 0)
                {
                    // FileInfo.Length throws when the output file does not exist yet, which ends
                    // the tick through the outer catch.
                    FileInfo fileInfo = new FileInfo(OutputFilePath);
                    errmessage = Resource.String.Message.Error.MovieRecordingStopLimitFileSize_043;
                    if (String.Compare(fileFormat, "FAT32", true) == 0)
                    {
                        // 4096 - 50 = 4046 MiB, so recording stops above 4,242,538,496 bytes, 50
                        // MiB under the 4 GiB FAT32 file limit.
                        if (fileInfo.Length > ((4 * 1024) - 50)
                            * (long)(1024 * 1024)) //FAT32 なら 4Gバイト 制限
                        {
                            bStop = true;
                        }
                    }
                    else if (String.Compare(fileFormat, "FAT", true) == 0
                        || String.Compare(fileFormat, "FAT16", true) == 0)
                    {
                        // 1998 MiB is 2,095,054,848 bytes, just under 2 GiB.
                        if (fileInfo.Length > (1998 * (long)(1024 * 1024))) //FAT16 なら 2Gバイト 制限
                        {
                            bStop = true;
                        }
                    }
                }
                if (!bStop)
                {
                    int eEvent = 0;
                    // The helper is polled on every tick; a negative event stops recording with
                    // the running-error message.
                    Recorder.GetEvent(out eEvent);
                    if (eEvent < 0)
                    {
                        bStop = true;
                        errmessage = Resource.String.Message.Error.MovieRecordingRunningError_036;
                    }
                }
                if (bStop)
                {
                    EventHandler f = null;

                    // RecorderStop also stops the tick timer, so no further ticks run while the
                    // message is pending.
                    RecorderStop();
                    MainWindow mainWindow = Owner.Owner as MainWindow;
                    if (mainWindow.PageThumbPanel.IsItemDragging)
                    {
                        // アイテムドラッグ中は画面に表示するとドラッグが固まるので遅延
                        mainWindow.PageThumbPanel.ThumbnailListView.CancelItemDrag();
                        // Checks every 500 ms and shows the message on the first tick after the
                        // drag has ended, then stops this timer.
                        _showErrorTimer = new DispatcherTimer();
                        _showErrorTimer.Interval = TimeSpan.FromMilliseconds(500);
                        _showErrorTimer.Tick += f= (s, ev)=>
                        {
                            if (mainWindow.PageThumbPanel.IsItemDragging)
                            {
                                return;
                            }
                            _showErrorTimer.Stop();
                            _showErrorTimer = null;
                            ForceEnabledIgnorePen(true);
                            MainWindowViewModel.IsShowCursor = true;
                            MessageBox.DisplayPosition = Location;
                            MessageBox.Show(
                                mainWindow,
                                errmessage,
                                null,
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            ForceEnabledIgnorePen(false);
                            MainWindowViewModel.IsShowCursor = MainWindowViewModel.IsPrevShowCursor;
                        };
                        _showErrorTimer.Start();
                    }
                    else
                    {
                        // The pen state is forced and the cursor shown only while the modal
                        // message is open.
                        ForceEnabledIgnorePen(true);
                        MainWindowViewModel.IsShowCursor = true;
                        MessageBox.DisplayPosition = Location;
                        MessageBox.Show(
                            mainWindow,
                            errmessage,
                            null,
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        ForceEnabledIgnorePen(false);
                        MainWindowViewModel.IsShowCursor = MainWindowViewModel.IsPrevShowCursor;
                    }
                }
            }
            catch
            {
            }
        }

        private void Delay()
        {
            // Five rounds of message pumping with 100 ms sleeps, about half a second, so the
            // window keeps processing messages while waiting.
            for (int n = 0; n < 5; n++)
            {
                DispatcherHelper.DoEvents();
                Thread.Sleep(100);
            }
        }
    }
}
