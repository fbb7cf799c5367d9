/*
 * Turns board pages, PowerPoint slides and screen captures into picture or PDF files in the
 * configured document folder. It also supplies the commands for window capture, the page thumbnail
 * list, the gesture switch and the gesture help dialog. SaveBitmap first runs
 * CheckDocumentDirectoryPath, which tests the drive, the free space and write access and shows its
 * own error messages. It then turns the System.Drawing bitmap into a WPF image and hands it to
 * SavePictureFile. SavePage renders pages through the board's GetBitmap and returns the paths it
 * wrote, taking any background bitmap; GetBackScreenImage and GetPowerPointSlide are the two
 * builders of such bitmaps here. The two gesture commands set IgnorePenTouch and
 * IgnoreKeyboardShortCut and start _delayIgnoreFalseTimer on every run.
 */
#region Directives
using WpfApplicationFramework;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Drawing;

using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Messaging;
using WhiteBoard.View.Resource;


using Message = WhiteBoard.View.Resource.String.Message;

#endregion // Directives

namespace WhiteBoard.View
{
	internal partial class MainWindowViewModel : ViewModelBase
	{
		#region ViewModelProperties

        /// <summary>
        /// Builds a new command on every get. It acts only on a Desktop board with at least three
        /// parameters: index 0 is cast to PenID and index 2 to PictureFileFormatType, and a
        /// DesktopWindowCaptureMessage carrying both is raised to the WindowCapture target.
        /// </summary>
        [ViewModelProperty("WindowCaptureModeChangeCommand")]
        public ICommand WindowCaptureModeChangeCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    delegate(CommandParameterCollection parameters)
                    {
                        if (this.CurrentBoardType ==
                            DrawingBoardType.Desktop)
                        {
                            // Execute repeats the can-execute guard, so a direct call with a short
                            // collection returns quietly instead of failing on the index casts
                            // below.
                            if (parameters == null ||
                                parameters.Count < 3)
                            {
                                return;
                            }

                            // AutoGroupingObjectDecide runs before the capture message is raised,
                            // as it does in every command of this file before the command changes
                            // mode.
                            AutoGroupingObjectDecide();
                            PenID penId = (PenID)parameters[0];  // penId
                            PictureFileFormatType fileType = (PictureFileFormatType)parameters[2];  // fileType

                            this.Messenger.Raise(
                                new DesktopWindowCaptureMessage(fileType,
                                    "WindowCapture") { PenID = penId });
                        }
                    },
                    delegate(CommandParameterCollection parameters)
                    {
                        // Can-execute is false for every other board type and for a null or short
                        // collection; for example, a two-item collection on a Desktop board
                        // disables the command.
                        if (this.CurrentBoardType ==
                            DrawingBoardType.Desktop)
                        {
                            if (parameters == null ||
                                parameters.Count < 3)
                            {
                                return false;
                            }

                            return true;
                        }

                        return false;
                    });
            }
        }

        /// <summary>
        /// Shows the thumbnail list in Normal mode, and only on a Color or PowerPoint board; every
        /// other board type returns at once.
        /// </summary>
        [ViewModelProperty("PageThumbnailListShowCommand")]
        public ICommand PageThumbnailListShowCommand
        {
            get
            {
                return new DelegateCommand(
                    delegate()
                    {
                        if (this.CurrentBoardType !=
                            DrawingBoardType.Color &&
                            this.CurrentBoardType !=
                            DrawingBoardType.PowerPoint)
                        {
                            return;
                        }

                        // WaitForAnimateCompleteEvent is called with 0, and a false result ends
                        // the command without showing anything.
                        if (_mainForm.MainWindow.WaitForAnimateCompleteEvent(
                            0) == false)
                        {
                            return;
                        }

                        AutoGroupingObjectDecide();
                        // Item dragging is allowed only on a Color board; a PowerPoint board sets
                        // AllowItemDrag to false before the view opens.
                        PageThumbnailListViewModel.AllowItemDrag =
                            (this.CurrentBoardType ==
                            DrawingBoardType.Color) ? true : false;
                        PageThumbnailListViewModel.ShowThumbnailView(
                            PageThumbnailViewType.Normal,
                            SettingModel.UserProperties.General.IsUIAnimationEnabled);
                    });
            }
        }
        /// <summary>
        /// Has the same guards as PageThumbnailListShowCommand but toggles the list: a ViewType of
        /// None is switched to Normal, and any other view type is switched to None.
        /// </summary>
        [ViewModelProperty("PageThumbnailListShowCommand2")]
        public ICommand PageThumbnailListShowCommand2
        {
            get
            {
                return new DelegateCommand(
                    delegate()
                    {
                        if (this.CurrentBoardType !=
                            DrawingBoardType.Color &&
                            this.CurrentBoardType !=
                            DrawingBoardType.PowerPoint)
                        {
                            return;
                        }

                        if (_mainForm.MainWindow.WaitForAnimateCompleteEvent(
                            0) == false)
                        {
                            return;
                        }

                        AutoGroupingObjectDecide();
                        PageThumbnailListViewModel.AllowItemDrag =
                            (this.CurrentBoardType ==
                            DrawingBoardType.Color) ? true : false; 
                        // The animation flag is read once and passed to whichever
                        // ShowThumbnailView call runs.
                        var isAnimate = SettingModel.UserProperties.General.IsUIAnimationEnabled;
                        if (PageThumbnailListViewModel.ViewType == PageThumbnailViewType.None)
                            PageThumbnailListViewModel.ShowThumbnailView(
                                PageThumbnailViewType.Normal, isAnimate);
                        else
                            PageThumbnailListViewModel.ShowThumbnailView(
                                PageThumbnailViewType.None, isAnimate);
                    });
            }
        }

        /// <summary>
        /// Switches gesture input on or off from parameters[2], with index 0 cast to PenID and
        /// index 1 to DrawingMenuPosition; can-execute requires at least three parameters.
        /// </summary>
        [ViewModelProperty("GestureEnableCommand")]
        public ICommand GestureEnableCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    delegate(CommandParameterCollection parameters)
                    {
                        try
                        {
                            // Pen, touch and keyboard shortcut input are flagged as ignored before
                            // any drawing state is forced to complete; nothing in this command
                            // sets the flags back to false.
                            IgnorePenTouch = true;
                            IgnoreKeyboardShortCut = true;

                            PenID penId = (PenID)parameters[0];  // penId
                            var menuPos = (DrawingMenuPosition)parameters[1];  // drawingMenuPos
                            bool isEnable = (bool)parameters[2];  // isEnable

                            // Open drawing and selection work is finished, scrolling and region
                            // capture are ended, and all objects are unselected before the setting
                            // changes.
                            this.Messenger.Raise(
                                new ForceCompleteDrawingObjectMessage(
                                    "DrawingObject"));

                            this.Messenger.Raise(
                                new ForceCompleteSelectionMessage(
                                    "DrawingObject"));

                            _mainForm.ForceCompleteScroll();
                            _mainForm.CancelRegionCapture();

                            AutoGroupingObjectDecide();
                            this.Messenger.Raise(new DrawingObjectAllUnselectMessage(null, "DrawingObject"));

                            // The new value is written straight into the user gesture settings.
                            SettingModel.UserProperties.Gesture.IsEnabled = isEnable;
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Runs whether or not a step above threw. Exceptions in the try are
                            // caught and dropped, so a failed cast leaves the gesture setting
                            // unchanged but still starts the timer.
                            this._delayIgnoreFalseTimer.Start();
                        }
                    },
                    delegate(CommandParameterCollection parameters)
                    {
                        if ((parameters == null) ||
                            (parameters.Count < 3))
                        {
                            return false;
                        }

                        return true;
                    });
            }
        }
        /// <summary>
        /// ジェスチャー＆タッチヘルプ
        /// </summary>
        [ViewModelProperty("GestureHelpShowCommand")]
        public ICommand GestureHelpShowCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    delegate (CommandParameterCollection parameters)
                    {
                        try
                        {

                            // The cursor is shown and the capture, recorder and education tools
                            // panels are disabled while the GestureHelp modal dialog message is
                            // raised.
                            IgnorePenTouch = true;
                            IgnoreKeyboardShortCut = true;
                            IsShowCursor = true;

                            _mainForm.MainWindow.EnableCapturePanel(false);
                            _mainForm.MainWindow.EnableRecorderPanel(false);
                            _mainForm.MainWindow.EnableEducationToolsPanel(false);
                            this.Messenger.Raise(
                                new ForceCompleteDrawingObjectMessage(
                                    "DrawingObject"));

                            this.Messenger.Raise(
                                new ForceCompleteSelectionMessage(
                                    "DrawingObject"));

                            _mainForm.MainWindow.CancelMenuTouchDown();
                            _mainForm.ForceCompleteScroll();
                            _mainForm.CancelRegionCapture();

                            AutoGroupingObjectDecide();
                            this.Messenger.Raise<bool>(
                                new ModalDialogMessage(this, "GestureHelp"));
                        }
                        finally
                        {
                            // There is no catch, so an exception still runs this block, which
                            // starts the timer, hides the cursor and re-enables all three panels,
                            // and then propagates to the caller.
                            this._delayIgnoreFalseTimer.Start();
                            IsShowCursor = false;
                            _mainForm.MainWindow.EnableCapturePanel(true);
                            _mainForm.MainWindow.EnableRecorderPanel(true);
                            _mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    },
                    delegate (CommandParameterCollection parameters)
                    {
                        // Always enabled; the parameters are not read.
                        return true;
                    });
            }
        }

		#endregion  // ViewModelProperties

        #region SavePicture


        /// <summary>
        /// 画像を保存する
        /// </summary>
        /// <param name="bitmap">キャプチャ画像</param>
        /// <param name="formatType">ファイルタイプ</param>
        public bool SaveBitmap(
            Bitmap bitmap,
            PictureFileFormatType formatType)
        {
            // The cursor flag is saved here and restored in finally, so every return path leaves
            // it as it was, including the early false from the folder check.
            bool oldIsShowCursor = IsShowCursor;
            try
            {
                IsShowCursor = true;

                //'出力先フォルダーパスを取得します
                string directoryPath = SettingModel.UserProperties.General.DocumentDirectoryPath;
                //'◆保存処理開始可否チェック
                //'　保存先の空き容量：10 MB(10 * 1024 * 1024バイト)以上の空き容量がなければ処理中止
                long needFreeSpace = 10L * 1024 * 1024;
                // needFreeSpace is 10 * 1024 * 1024 = 10,485,760 bytes. The check shows its own
                // error message, so a false result returns without raising another one.
                if (this.CheckDocumentDirectoryPath(
                    directoryPath,
                    needFreeSpace) == false)
                {
                    return false;
                }
                //'◆出力する
                FileType fileType;
                string extension;
                // Only JPEG, PNG and BMP are accepted. Any other value throws ArgumentException,
                // which the general catch below turns into the ChangeSaveFolder_006 message and a
                // false result.
                switch (formatType)
                {
                    case PictureFileFormatType.JPEG:
                        fileType = FileType.JPEG;
                        extension = ".jpg";
                        break;

                    case PictureFileFormatType.PNG:
                        fileType = FileType.PNG;
                        extension = ".png";
                        break;
                    case PictureFileFormatType.BMP:
                        fileType = FileType.BMP;
                        extension = ".bmp";
                        break;

                    default:
                        throw new ArgumentException("Invalid file type.");
                }

                // CreateUniqueFilePath gets the folder, the extension and the current time to
                // build the output path.
                string fileName = CreateUniqueFilePath(
                    directoryPath,
                    extension,
                    DateTime.Now);


                // The bitmap is written into memory in BMP form and rewound to position 0 so
                // BitmapImage reads it from the start; without the Seek the stream would sit at
                // its end.
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                    ms.Seek(0, SeekOrigin.Begin);

                    // BitmapImageのソース設定
                    BitmapImage bitmapSource = new BitmapImage();
                    bitmapSource.BeginInit();
                    bitmapSource.StreamSource = ms;
                    bitmapSource.EndInit();

                    // SavePictureFile is called inside the using block, so the memory stream is
                    // still open while it works with the BitmapImage built on it.
                    this.SavePictureFile(bitmapSource, fileName, fileType);
                }

                // The file-save dialog message gets the full path only after SavePictureFile
                // returns; an exception from SavePictureFile skips it and lands in a catch.
                this.Messenger.Raise(
                    new FileSaveMsgDialogMessage(
                        fileName,
                        "FileSave"));

                _mainForm.MainWindow.SetNextTouchForeground();

                return true;
            }
            catch (OutOfMemoryException)
            {
                // Memory exhaustion gets the general FileSaveFailed message, while every other
                // exception is reported as a folder access problem with ChangeSaveFolder_006.
                this.Messenger.RaiseInformationMessage(
                    Message.Error.FileSaveFailed,
                    null,
                    MessageBoxImage.Error);
                return false;
            }
            catch (Exception)
            {
                //'保存先フォルダーにアクセスできない場合
                this.Messenger.RaiseInformationMessage(
                    Message.Error.ChangeSaveFolder_006,
                    null,
                    MessageBoxImage.Error);
                return false;
            }
            finally
            {
                IsShowCursor = oldIsShowCursor;
            }
        }
        /// <summary>
        /// Returns true only when the drive root of directoryPath exists, the free space reaches
        /// needFreeSpace when a value is given, and a probe file can be created and deleted in the
        /// folder. Each failure raises exactly one error message and returns false; a null
        /// needFreeSpace skips the space test.
        /// </summary>
        private bool CheckDocumentDirectoryPath(string directoryPath, long? needFreeSpace)
        {
            try
            {
                //'◆ドキュメントフォルダーのパスチェック
                string root = Path.GetPathRoot(directoryPath);
                if (Directory.Exists(root) == true)
                {
                    if (needFreeSpace != null)
                    {
                        //'有効な空き容量をチェックします
                        ulong free = 0;
                        ulong total = 0;
                        ulong totalFree = 0;
                        // The out value stored in free is compared with the required size; for
                        // example, 8,000,000 free bytes against the 10,485,760 that SaveBitmap
                        // requires fails and raises NotEnoughFreeSpace_007.
                        PInvokeUtil.GetDiskFreeSpaceEx(root, out free, out total, out totalFree);

                        //'空き容量に余裕がない場合
                        if (free < (ulong)needFreeSpace.Value)
                        {
                            this.Messenger.RaiseInformationMessage(
                                Message.Error.NotEnoughFreeSpace_007,
                                null,
                                MessageBoxImage.Error);
                            return false;
                        }
                    }

                    //'◆書込み許可チェック
                    try
                    {
                        //'ファイル作成権限チェック
                        int countMax = 0;
                        // A missing folder is created here, so a folder that cannot be created
                        // fails the write test below.
                        if (Directory.Exists(directoryPath) == false)
                        {
                            Directory.CreateDirectory(directoryPath);
                        }
                        string checkFile;
                        // The loop picks the first probe name that does not exist yet: if
                        // WhiteBoard_0.tmp and WhiteBoard_1.tmp exist, WhiteBoard_2.tmp is used
                        // and countMax ends at 3.
                        do
                        {
                            checkFile = Path.Combine(
                                directoryPath,
                                string.Format("WhiteBoard_{0}.tmp", countMax++));
                        }
                        while (File.Exists(checkFile) == true);

                        // Creating the file with FileMode.Create and ReadWrite access is the
                        // permission test itself; the using block closes the stream before the
                        // file is deleted.
                        using (FileStream fs = new FileStream(
                            checkFile,
                            FileMode.Create,
                            FileAccess.ReadWrite,
                            FileShare.Read))
                        {
                            //'何もしません
                        }
                        File.Delete(checkFile);

                    }
                    catch (Exception)
                    {
                        //'保存先フォルダーにアクセスできない場合
                        this.Messenger.RaiseInformationMessage(
                            Message.Error.ChangeSaveFolder_006,
                            null,
                            MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    //'保存フォルダーが見つかりません。保存及び印刷設定から設定しなおしてください。(エラーコード:008)
                    this.Messenger.RaiseInformationMessage(
                        Message.Error.SaveFolderNotFound_008,
                        null,
                        MessageBoxImage.Error);
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // Exceptions raised outside the inner write test end here and report
                // FileSaveFailed instead of the folder access message.
                this.Messenger.RaiseInformationMessage(
                    Message.Error.FileSaveFailed,
                    null,
                    MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Builds a background bitmap for the current board. A Color board yields a screen capture
        /// only when at least one of its pages has a transparent background, and a PowerPoint board
        /// yields a black bitmap of the canvas size. Every other case returns null, including a
        /// null board and a Color board with no transparent page.
        /// </summary>
        private BitmapSource GetBackScreenImage()
        {
            if (this.CurrentBoardType ==
                DrawingBoardType.Color)
            {
                if (this.CurrentBoard != null)
                {
                    bool transparentPageExist = false;
                    foreach (DrawingPageViewModel page in this.CurrentBoard.Pages)
                    {
                        if (page.IsBackgroundTransparent == true)
                        {
                            transparentPageExist = true;
                            break;
                        }
                    }
                    if (transparentPageExist)
                    {
                        double? captureTop = null;
                        double? recorderDlg = null;
                        double? eduToolDlg = null;

                        // Each dialog whose Top is 0 or more has its highlight cleared, its Top
                        // saved and its Top set to -3000. A saved value that stays null later
                        // means that dialog was not moved and is left alone.
                        if (this._mainForm.MainWindow.CaptureDialog != null &&
                            this._mainForm.MainWindow.CaptureDialog.Top >= 0)
                        {
                            this._mainForm.MainWindow.CaptureDialog.ClearButtonHilight();
                            captureTop = this._mainForm.MainWindow.CaptureDialog.Top;
                            this._mainForm.MainWindow.CaptureDialog.Top = -3000;
                        }
                        if (this._mainForm.MainWindow.RecorderDialog != null &&
                            this._mainForm.MainWindow.RecorderDialog.Top >= 0)
                        {
                            this._mainForm.MainWindow.RecorderDialog.ClearButtonHilight();
                            recorderDlg = this._mainForm.MainWindow.RecorderDialog.Top;
                            this._mainForm.MainWindow.RecorderDialog.Top = -3000;
                        }
                        if (this._mainForm.MainWindow.EducationToolsDialog != null &&
                            this._mainForm.MainWindow.EducationToolsDialog.Top >= 0)
                        {
                            this._mainForm.MainWindow.EducationToolsDialog.ClearButtonHilight();
                            eduToolDlg = this._mainForm.MainWindow.EducationToolsDialog.Top;
                            this._mainForm.MainWindow.EducationToolsDialog.Top = -3000;
                        }
                        // The magnifier is hidden whenever it exists, and the finally block below
                        // sets it visible whenever it exists, whatever its earlier state was.
                        if (this._mainForm.MainWindow.MagnifierDialog != null)
                        {
                            this._mainForm.MainWindow.MagnifierDialog.IsVisible = false;
                        }

                        BitmapSource backScreen = null;
                        // Dispatcher.Invoke runs the delegate synchronously on the dispatcher
                        // thread, so backScreen is already set when it is returned below.
                        this.Dispatcher.Invoke(
                            (Action)delegate()
                            {
                                try
                                {

                                    if (_mainForm != null)
                                    {
                                        _mainForm.MainWindow.ClearMouseOver();
                                        // The main form is hidden and the thread blocked for one
                                        // second before GetScreenCapture, then shown again. The
                                        // finally block also shows it and restores the saved
                                        // dialog positions, so an exception from the capture is
                                        // swallowed, leaves the form visible and returns null.
                                        _mainForm.Visible = false;
                                        Thread.Sleep(1000);
                                        backScreen = PageImageManager.GetScreenCapture();

                                        _mainForm.Visible = true;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                finally
                                {
                                    if (_mainForm != null)
                                    {
                                        _mainForm.Visible = true;
                                    }
                                    if (captureTop != null)
                                    {
                                        this._mainForm.MainWindow.CaptureDialog.Top = captureTop.Value;
                                    }
                                    if (recorderDlg != null)
                                    {
                                        this._mainForm.MainWindow.RecorderDialog.Top = recorderDlg.Value;
                                    }
                                    if (eduToolDlg != null)
                                    {
                                        this._mainForm.MainWindow.EducationToolsDialog.Top = eduToolDlg.Value;
                                    }
                                    if (this._mainForm.MainWindow.MagnifierDialog != null)
                                    {
                                        this._mainForm.MainWindow.MagnifierDialog.IsVisible = true;
                                    }
                                }
                            });
                        return backScreen;
                    }
                }
            }
            else if (this.CurrentBoardType ==
                DrawingBoardType.PowerPoint)
            {
                BitmapSource backScreen = null;
                this.Dispatcher.Invoke(
                    (Action)delegate()
                    {
                        try
                        {
                            // Only the exact PowerPointDrawingBoardViewModel type matches, not a
                            // subclass; any other board type, or any exception, leaves backScreen
                            // null.
                            if (this.CurrentBoard.GetType() ==
                                typeof(PowerPointDrawingBoardViewModel))
                            {
                                DrawingVisual drawingVisual = new DrawingVisual();
                                using (var dc = drawingVisual.RenderOpen())
                                {
                                    dc.DrawRectangle(
                                        System.Windows.Media.Brushes.Black,
                                        null,
                                        new Rect(this.CanvasBounds.Size));
                                }
                                // The pixel size truncates the canvas size at 96 dpi in Pbgra32,
                                // so a canvas of 1280.6 x 720.4 gives a 1280 x 720 bitmap filled
                                // black.
                                var renderBitmap = new RenderTargetBitmap(
                                    (int)this.CanvasBounds.Size.Width,
                                    (int)this.CanvasBounds.Size.Height,
                                    96, 96, PixelFormats.Pbgra32);
                                renderBitmap.Render(drawingVisual);

                                backScreen = renderBitmap;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });
                return backScreen;
            }
            return null;
        }

        /// <summary>
        /// Renders slide pageIndex of a PowerPoint board into a canvas-sized bitmap. The slide is
        /// scaled to fit with its aspect ratio kept, centred along the axis that has room to spare,
        /// and the uncovered strips stay transparent. Returns null for other board types or when
        /// GetSlideImage returns null.
        /// </summary>
        private BitmapSource GetPowerPointSlide(int pageIndex)
        {
            if (this.CurrentBoardType ==
                DrawingBoardType.PowerPoint)
            {
                BitmapSource backScreen = null;
                this.Dispatcher.Invoke(
                    (Action)delegate()
                    {
                        if (this.CurrentBoard.GetType() ==
                            typeof(PowerPointDrawingBoardViewModel))
                        {
                            PowerPointDrawingBoardViewModel vm = this.CurrentBoard as PowerPointDrawingBoardViewModel;
                            BitmapSource orgImg = vm.GetSlideImage(pageIndex);
                            if (orgImg != null)
                            {
                                DrawingVisual drawingVisual = new DrawingVisual();
                                using (var dc = drawingVisual.RenderOpen())
                                {
                                    double ratioX = this.CanvasBounds.Size.Width / orgImg.PixelWidth;
                                    double ratioY = this.CanvasBounds.Size.Height / orgImg.PixelHeight;

                                    int drawWidth = 0, drawHeight = 0;
                                    int drawX = 0, drawY = 0;
                                    // The smaller ratio wins so the whole slide fits. For a 1920 x
                                    // 1080 canvas and a 1280 x 960 slide, ratioX is 1.5 and ratioY
                                    // is 1.125, so the else branch draws 1440 x 1080 at drawX
                                    // (1920 - 1440) / 2 = 240 and drawY 0.
                                    if (ratioX < ratioY)
                                    {
                                        drawWidth = (int)(orgImg.PixelWidth * ratioX);
                                        drawHeight = (int)(orgImg.PixelHeight * ratioX);
                                        drawY = ((int)this.CanvasBounds.Size.Height - drawHeight) / 2;
                                    }
                                    else
                                    {
                                        drawWidth = (int)(orgImg.PixelWidth * ratioY);
                                        drawHeight = (int)(orgImg.PixelHeight * ratioY);
                                        drawX = ((int)this.CanvasBounds.Size.Width - drawWidth) / 2;
                                    }
                                    dc.DrawImage(orgImg, new Rect(drawX, drawY, drawWidth, drawHeight));

                                }
                                var renderBitmap = new RenderTargetBitmap(
                                    (int)this.CanvasBounds.Size.Width,
                                    (int)this.CanvasBounds.Size.Height,
                                    96, 96, PixelFormats.Pbgra32);
                                renderBitmap.Render(drawingVisual);

                                backScreen = renderBitmap;
                            }
                        }
                    });
                return backScreen;
            }
            return null;
        }

		/// <summary>
		/// Saves without cropping by passing a null saveBounds on to the full overload.
		/// </summary>
		private string[] SavePage(
            int pageIndex, FileType fileType, BitmapSource backImage, bool backImageStretch = true, bool useMagnification = false, Bitmap shadeImage = null)
        {
            return this.SavePage(
                pageIndex,
                fileType,
                backImage,
                null,
                backImageStretch,
                useMagnification,
                shadeImage);
        }

        /// <summary>
        /// Writes one page, or every page when pageIndex is negative, to the document folder and
        /// returns the paths written. Images come from the board's GetBitmap at the canvas size
        /// with the given background, stretch, magnification and shade options. saveBounds crops
        /// JPEG, PNG and BMP output but is not applied to PDF.
        /// </summary>
        private string[] SavePage(
            int pageIndex,
            FileType fileType,
            BitmapSource backImage,
            Rect? saveBounds,
            bool backImageStretch = true,
            bool useMagnification = false,
            Bitmap shadeImage = null)
        {
            // A missing board throws InvalidOperationException before anything is written.
            DrawingBoardViewModel board = this.CurrentBoard;
            if (board == null)
            {
                throw new InvalidOperationException();
            }

            List<string> filePathList = new List<string>();
            // A negative index on a board without drawing objects returns an empty array and does
            // not touch the folder.
            if ((pageIndex < 0) &&
                (board.GetDrawingObjectCount() == 0))
            {
                return filePathList.ToArray();
            }

            string directoryPath =
                SettingModel.UserProperties.General.DocumentDirectoryPath;
            if (Directory.Exists(directoryPath) == false)
            {
                Directory.CreateDirectory(directoryPath);
            }

            // FileType adds PDF to the three picture types. An unknown value throws here, before
            // the try, so the collection in finally does not run for it.
            string extension = string.Empty;
            switch (fileType)
            {
                case FileType.JPEG:
                    extension = ".jpg";
                    break;

                case FileType.PNG:
                    extension = ".png";
                    break;

                case FileType.BMP:
                    extension = ".bmp";
                    break;

                case FileType.PDF:
                    extension = ".pdf";
                    break;

                default:
                    throw new ArgumentException("Invalid file type.");
            }

            try
            {
                // Negative pageIndex: every file shares one timestamp passed to
                // CreateUniqueFilePath. For picture types, each page with drawing objects gets its
                // own file, so pages holding 3, 0 and 5 objects give two files. A null image is
                // neither saved nor listed.
                if (pageIndex < 0)
                {
                    DateTime now = DateTime.Now;
                    if (fileType == FileType.JPEG ||
                        fileType == FileType.PNG ||
                        fileType == FileType.BMP)
                    {
                        for (int index = 0; index < board.Pages.Count; index++)
                        {
                            DrawingPageViewModel page = board.Pages[index];
                            if (page.DrawingObjects.Count != 0)
                            {
                                string imageFilePath = CreateUniqueFilePath(directoryPath, extension, now);
                                BitmapSource image = board.GetBitmap(
                                    index,
                                    this.CanvasBounds.Size,
                                    backImage,
                                    backImageStretch,
                                    useMagnification,
                                    shadeImage);
                                if (image != null)
                                {
                                    if (saveBounds != null)
                                    {
                                        image = new CroppedBitmap(image, saveBounds.Value.ToInt32Rect());
                                    }
                                    this.SavePictureFile(
                                        image, imageFilePath, fileType);
                                    filePathList.Add(imageFilePath);
                                }
                            }
                        }
                    }
                    else if (fileType == FileType.PDF)
                    {
                        // PDF output gathers every non-empty page into one SavePDFManager and one
                        // file path. The path is returned only if SaveAllPage reports true, and
                        // ClearPage runs before the manager is disposed.
                        using (SavePDFManager save_pdf = new SavePDFManager())
                        {
                            string imageFilePath = CreateUniqueFilePath(directoryPath, extension, now);
                            for (int index = 0; index < board.Pages.Count; index++)
                            {
                                DrawingPageViewModel page = board.Pages[index];
                                if (page.DrawingObjects.Count != 0)
                                {
                                    BitmapSource image = board.GetBitmap(
                                        index,
                                        this.CanvasBounds.Size,
                                        backImage,
                                        backImageStretch,
                                        useMagnification,
                                        shadeImage);

                                    int pageId = save_pdf.AddNewPage(true);
                                    save_pdf.AddBitmapSource(pageId, image);

                                    // After each page is added, the reference is dropped and a
                                    // full collection forced, so each rendered page can be
                                    // collected before the next one is rendered.
                                    image = null;
                                    GC.Collect();
                                }
                            }

                            // savePDF
                            if (save_pdf.SaveAllPage(imageFilePath))
                            {
                                filePathList.Add(imageFilePath);
                            }

                            save_pdf.ClearPage();
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Invalid file type.");
                    }
                }
                else
                {
                    // A single page calls CreateUniqueFilePath without a timestamp and follows the
                    // same picture or PDF branches, writing a one-page PDF in the PDF case.
                    string imageFilePath = CreateUniqueFilePath(directoryPath, extension);
                    BitmapSource image = board.GetBitmap(
                        pageIndex,
                        this.CanvasBounds.Size,
                        backImage,
                        backImageStretch,
                        useMagnification,
                        shadeImage);
                    if (fileType == FileType.JPEG ||
                        fileType == FileType.PNG ||
                        fileType == FileType.BMP)
                    {
                        if (saveBounds != null)
                        {
                            image = new CroppedBitmap(image, saveBounds.Value.ToInt32Rect());
                        }
                        this.SavePictureFile(
                            image, imageFilePath, fileType);
                        filePathList.Add(imageFilePath);
                    }
                    else if (fileType == FileType.PDF)
                    {
                        using (SavePDFManager save_pdf = new SavePDFManager())
                        {
                            int pageId = save_pdf.AddNewPage(true);
                            save_pdf.AddBitmapSource(pageId, image);

                            // savePDF
                            if (save_pdf.SaveAllPage(imageFilePath))
                            {
                                filePathList.Add(imageFilePath);
                            }

                            save_pdf.ClearPage();
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Invalid file type.");
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs both on success and when an exception is rethrown, calling GC.Collect and
                // then GC.WaitForFullGCComplete before the list is returned or the exception
                // leaves.
                GC.Collect();
                GC.WaitForFullGCComplete();
            }

            return filePathList.ToArray();
        }

        #endregion  SavePicture
	}
}
