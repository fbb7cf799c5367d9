/*
 * Builds the main window view model's file commands: redo, project create, load, save and save-as,
 * export of the current page or all pages to PDF, and export of a page or region as a picture. The
 * save and export commands all follow one pattern. They block pen, keyboard and side panels, mark
 * a modal dialog on the manipulation controller, and settle drawing and selection state through
 * messenger messages. They then do the work, and a finally block re-enables the panels, clears the
 * modal flag and starts _delayIgnoreFalseTimer. The PDF and picture exports pick a target path,
 * check its directory length and free space, run the write inside a WaitMessage, and then show an
 * error or store LatestOutputDirectory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using System.Threading;
using System.Windows;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.View.Messaging;

namespace WhiteBoard.View
{
    internal partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Each read of this property returns a new DelegateCommand, and the other command getters
        /// here do the same. A binding that reads it twice gets two separate instances, and none of
        /// them keeps state of its own.
        /// </summary>
        [ViewModelProperty("RedoCommand")]
        public ICommand RedoCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    // AutoGroupingObjectDecide runs before the guards below, so it happens even
                    // when there is no board, no page or nothing to redo.
                    AutoGroupingObjectDecide();
                    if (this.CurrentBoard == null || this.CurrentBoard.CurrentPage == null)
                    {
                        return;
                    }
                    // The can-execute delegate only tests for a board and a page, so the command
                    // stays enabled when the history is empty. This check turns such a call into a
                    // no-op.
                    if (!this.CurrentBoard.CurrentPage.CanRedo)
                    {
                        return;
                    }
                    // The selection is completed and cleared, and any region capture is cancelled,
                    // before the history moves. This way no selection or capture stays open across
                    // the change in page content.
                    this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                    this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
                    _mainForm.CancelRegionCapture();
                    // The redo runs while holding _mainForm.RenderLock, so any code that locks the
                    // same object cannot run while the page history is being applied.
                    lock (_mainForm.RenderLock)
                    {
                        this.CurrentBoard.CurrentPage.Redo(true);
                    }
                    // After the lock is released, the edit-history menu buttons are refreshed and
                    // then the drawing view is asked to update.
                    this.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
                    this.Messenger.Raise(new DrawingViewUpdateMessage());
                },parameters =>
                {
                    // Enables the command whenever a board with a current page exists; CanRedo is
                    // checked only when the command executes.
                    if (this.CurrentBoard == null || this.CurrentBoard.CurrentPage == null)
                    {
                        return false;
                    }
                    return true;
                });
            }
        }

        [ViewModelProperty("ProjectCreateCommand")]
        public ICommand ProjectCreateCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Creating a project here only resets the drawing tool through
                    // OnDrawingToolReset; the command does nothing else.
                    this.OnDrawingToolReset();
                });
            }
        }

        

        [ViewModelProperty("ProjectLoadCommand")]
        public ICommand ProjectLoadCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    // Passes the command parameters straight to OnProjectLoad without any check,
                    // so a null or short collection is left to that method.
                    this.OnProjectLoad(parameters);
                });
            }
        }

        

        [ViewModelProperty("ProjectSaveCommand")]
        public ICommand ProjectSaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Project saving is allowed only on a board of type Color. Any other type
                    // returns before any state is touched, so nothing needs to be undone.
                    if (this.CurrentBoardType != DrawingBoardType.Color)
                    {
                        return;
                    }
                    // Pen input and keyboard shortcuts are blocked and the cursor is shown for the
                    // whole save. This method never sets the two ignore flags back to false; the
                    // finally block only starts _delayIgnoreFalseTimer.
                    this.IgnorePenTouch = true;
                    this.IgnoreKeyboardShortCut = true;
                    IsShowCursor = true;
                    _mainForm.MainWindow.EnableCapturePanel(false);
                    _mainForm.MainWindow.EnableRecorderPanel(false);
                    _mainForm.MainWindow.EnableEducationToolsPanel(false);
                    // Thumbnail updating is suspended just before the try, so once suspension has
                    // happened the finally block always calls the matching
                    // ResumeThumbnailUpdating.
                    this.PageThumbnailListViewModel.SuspendThumbnailUpdating();
                    try
                    {
                        _mainForm.ManipulationController.IsShowModalDialog = true;

                        // Drawing in progress is completed first, then the selection is completed
                        // and cleared, then menu touch, scrolling and region capture are ended and
                        // auto-grouping is decided. All of this happens before ProjectSaveAction
                        // is called.
                        this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        AutoGroupingObjectDecide();
                        // Saves to the current ProjectFilePath; the save-as command passes null
                        // here and only the file name instead.
                        this.ProjectSaveAction(ProjectFilePath);
                        // A full garbage collection is forced only after ProjectSaveAction returns
                        // normally. There is no catch, so if the save throws, these lines are
                        // skipped and the exception leaves the command once the finally block has
                        // run.
                        GC.Collect();
                        GC.WaitForFullGCComplete();
                    }
                    finally
                    {
                        // Undoes the setup whether the save succeeded or threw. Thumbnails resume
                        // first and the side panels are re-enabled last.
                        this.PageThumbnailListViewModel.ResumeThumbnailUpdating();
                        IsShowCursor = false;
                        _delayIgnoreFalseTimer.Start();
                        _mainForm.ManipulationController.IsShowModalDialog = false;
                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                });
            }
        }

        [ViewModelProperty("ProjectSaveAsCommand")]
        public ICommand ProjectSaveAsCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Same guard, setup and teardown as ProjectSaveCommand; only the arguments
                    // passed to ProjectSaveAction differ.
                    if (this.CurrentBoardType != DrawingBoardType.Color)
                    {
                        return;
                    }
                    this.IgnorePenTouch = true;
                    this.IgnoreKeyboardShortCut = true;
                    IsShowCursor = true;
                    _mainForm.MainWindow.EnableCapturePanel(false);
                    _mainForm.MainWindow.EnableRecorderPanel(false);
                    _mainForm.MainWindow.EnableEducationToolsPanel(false);
                    this.PageThumbnailListViewModel.SuspendThumbnailUpdating();
                    try
                    {
                        _mainForm.ManipulationController.IsShowModalDialog = true;

                        this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        AutoGroupingObjectDecide();
                        // Passes null as the path plus only the file name of ProjectFilePath; for
                        // \docs\board.dat only board.dat is handed on, without its directory.
                        this.ProjectSaveAction(null, Path.GetFileName(ProjectFilePath));
                        GC.Collect();
                        GC.WaitForFullGCComplete();
                    }
                    finally
                    {
                        this.PageThumbnailListViewModel.ResumeThumbnailUpdating();
                        IsShowCursor = false;
                        _delayIgnoreFalseTimer.Start();
                        _mainForm.ManipulationController.IsShowModalDialog = false;
                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                });
            }
        }

        

        [ViewModelProperty("PDFSaveCommand")]
        public ICommand PDFSaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Unlike the project saves, this runs on any board type and does not suspend
                    // thumbnail updating, so the finally block has nothing to resume.
                    this.IgnorePenTouch = true;
                    this.IgnoreKeyboardShortCut = true;
                    IsShowCursor = true;
                    _mainForm.MainWindow.EnableCapturePanel(false);
                    _mainForm.MainWindow.EnableRecorderPanel(false);
                    _mainForm.MainWindow.EnableEducationToolsPanel(false);
                    try
                    {
                        _mainForm.ManipulationController.IsShowModalDialog = true;

                        this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        AutoGroupingObjectDecide();

                        String[] files = null;
                        // The back-screen image is taken before the path dialog opens and is later
                        // passed into the save call inside the wait message.
                        var backImage = this.GetBackScreenImage();

                        string filePath = null;
                        try
                        {
                            // Title, filter and the single .pdf extension come from resources. The
                            // dialog starts in LatestOutputDirectory, which only a successful
                            // export updates.
                            var title = WhiteBoard.View.Resource.String.Menu.File.SavePDF_CurrentPage;
                            var filter = WhiteBoard.View.Resource.String.Word.PDFFile;
                            var fileExt = new string[] { ".pdf" };
                            var initialDir = this.LatestOutputDirectory;
                            filePath = SelectOutputFilePath(title, filter, fileExt, initialDir);

                            if (filePath == null)
                            {
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A PathTooLongException shows its own text and ends the command. Any
                            // other exception is swallowed, leaving filePath null; the length
                            // check below then throws on the null directory, and the outer catch
                            // shows ChangeSaveFolder_006.
                            if (ex is PathTooLongException)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    ex.Message,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                                return;
                            }
                        }

                        // Rejects a directory longer than 200 characters before anything is
                        // written; the length of the file name itself is not counted.
                        if (Path.GetDirectoryName(filePath).Length > 200)
                        {
                            this.Messenger.RaiseInformationMessage(
                                WhiteBoard.View.Resource.String.Message.Error.FilePathTooLong_022,
                                null,
                                System.Windows.MessageBoxImage.Error);
                            return;
                        }
                        //1ページ10MBを目安に容量確認。
                        long documentSize = 10L * 1024L * 1024L;
                        // The one page needs 10 * 1024 * 1024 = 10,485,760 bytes. If
                        // CheckDocumentDirectoryPath returns false, the command ends here without
                        // raising a message of its own.
                        if (!CheckDocumentDirectoryPath(Path.GetDirectoryName(filePath), documentSize))
                        {
                            return;
                        }
                        // err and files are locals captured by the Execute delegate and read right
                        // after Raise returns, so the checks below depend on Execute having
                        // finished by then. err becomes -1 only for OutOfMemoryException.
                        int err = 0;
                        // The wait message shows PleaseWait under the application name while
                        // Execute performs the write.
                        this.Messenger.Raise(new WaitMessage()
                        {
                            Text = WhiteBoard.View.Resource.String.Message.PleaseWait,
                            Caption = WhiteBoard.View.Resource.String.Label.AppName,
                            Execute = ((param) =>
                            {
                                var wk = new Stopwatch();
                                wk.Start();
                                try
                                {
                                    // Saves the current page index as PDF to the chosen path. The
                                    // first entry of the returned array supplies the directory
                                    // remembered below.
                                    files = this.SavePageWithName(filePath, this.CurrentBoard.CurrentPageIndex, FileType.PDF, backImage, null, true, false, null);
                                }
                                catch (OutOfMemoryException)
                                {
                                    // Out-of-memory is kept apart from other failures so the user
                                    // sees FileSaveFailed instead of the change-folder message.
                                    files = null;
                                    err = -1;
                                }
                                catch (Exception)
                                {
                                    files = null;
                                }
                                // Keeps the wait dialog up for at least WAITDLG_DISPLAY_DURATION
                                // ticks. The remaining ticks are turned into milliseconds and
                                // clamped at zero, so a remainder of 5,000,000 ticks sleeps 500
                                // ms, and a save that took longer does not sleep at all.
                                Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - wk.Elapsed.Ticks) / TimeSpan.TicksPerMillisecond)));
                                wk.Stop();
                            })
                        });
                        // A null result means the save threw: out-of-memory gives FileSaveFailed,
                        // and any other exception gives ChangeSaveFolder_006.
                        if (files == null)
                        {
                            if (err == -1)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.FileSaveFailed,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                            }
                            else
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.ChangeSaveFolder_006,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                            }
                        }
                        else if (files.Length > 0)
                        {
                            // Only a non-empty result updates LatestOutputDirectory, where the
                            // next export dialog opens; an empty array is reported as a failed
                            // save.
                            this.LatestOutputDirectory = Path.GetDirectoryName(files[0]);
                        }
                        else
                        {
                            this.Messenger.RaiseInformationMessage(
                                WhiteBoard.View.Resource.String.Message.Error.FileSaveFailed,
                                null,
                                System.Windows.MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception not handled above, including one from the space check or
                        // the wait message, ends up as the ChangeSaveFolder_006 message.
                        this.Messenger.RaiseInformationMessage(
                            WhiteBoard.View.Resource.String.Message.Error.ChangeSaveFolder_006,
                            null,
                            System.Windows.MessageBoxImage.Error);
                    }
                    finally
                    {
                        IsShowCursor = false;
                        _delayIgnoreFalseTimer.Start();
                        _mainForm.ManipulationController.IsShowModalDialog = false;

                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                });
            }
        }
        
        [ViewModelProperty("PDFSaveAllCommand")]
        public ICommand PDFSaveAllCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Same setup, path dialog, checks and result mapping as PDFSaveCommand, except
                    // for the points noted below.
                    this.IgnorePenTouch = true;
                    this.IgnoreKeyboardShortCut = true;
                    IsShowCursor = true;
                    _mainForm.MainWindow.EnableCapturePanel(false);
                    _mainForm.MainWindow.EnableRecorderPanel(false);
                    _mainForm.MainWindow.EnableEducationToolsPanel(false);
                    try
                    {
                        _mainForm.ManipulationController.IsShowModalDialog = true;

                        this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        _mainForm.CancelRegionCapture();
                        AutoGroupingObjectDecide();

                        String[] files = null;
                        var backImage = this.GetBackScreenImage();

                        string filePath = null;
                        try
                        {
                            // The dialog also receives the current time as defaultFileTime; the
                            // value from new DateTime() is replaced on the next line.
                            DateTime defaultFileTime = new DateTime();
                            defaultFileTime = DateTime.Now;
                            filePath = SelectOutputFilePath(
                                    WhiteBoard.View.Resource.String.Menu.File.SavePDF_AllPage,
                                    WhiteBoard.View.Resource.String.Word.PDFFile,
                                    new string[] { ".pdf" },
                                    this.LatestOutputDirectory,
                                    defaultFileTime);

                            if (filePath == null)
                            {
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (ex is PathTooLongException)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    ex.Message,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                                return;
                            }
                        }
                        if (Path.GetDirectoryName(filePath).Length > 200)
                        {
                            this.Messenger.RaiseInformationMessage(
                                WhiteBoard.View.Resource.String.Message.Error.FilePathTooLong_022,
                                null,
                                System.Windows.MessageBoxImage.Error);
                            return;
                        }
                        //1ページ10MBを目安に容量確認。
                        long documentSize = 10L * 1024L * 1024L * this.CurrentBoard.GetDrawingPageCount();
                        // The space needed scales with the page count at 10,485,760 bytes per
                        // page, so three pages need 31,457,280 bytes. The long literals keep the
                        // product from overflowing int.
                        if (!CheckDocumentDirectoryPath(Path.GetDirectoryName(filePath), documentSize))
                        {
                            return;
                        }
                        int err = 0;
                        this.Messenger.Raise(new WaitMessage()
                        {
                            Text = WhiteBoard.View.Resource.String.Message.PleaseWait,
                            Caption = WhiteBoard.View.Resource.String.Label.AppName,
                            Execute = ((param) =>
                            {
                                var wk = new Stopwatch();
                                wk.Start();
                                try
                                {
                                    // Passes -1 where the single-page command passes
                                    // CurrentPageIndex. This wait message also asks for an STA
                                    // thread, which the single-page command does not set.
                                    files = this.SavePageWithName(filePath, -1, FileType.PDF, backImage, null, true, false, null);
                                }
                                catch (OutOfMemoryException)
                                {
                                    files = null;
                                    err = -1;
                                }
                                catch (Exception)
                                {
                                    files = null;
                                }
                                Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - wk.Elapsed.Ticks) / TimeSpan.TicksPerMillisecond)));
                                wk.Stop();
                            }),
                            ThreadApartmentState = System.Threading.ApartmentState.STA
                        });
                        if (files == null)
                        {
                            if (err == -1)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.FileSaveFailed,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                            }
                            else
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.ChangeSaveFolder_006,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                            }

                        }
                        else if (files.Length == 0)
                        {
                            // An empty result becomes a warning when the board holds no drawing
                            // objects at all, and a failed-save error otherwise; with no current
                            // board the error is shown.
                            if (this.CurrentBoard != null && this.CurrentBoard.GetDrawingObjectCount() == 0)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.NotFoundDrawingObject_005,
                                    null,
                                    System.Windows.MessageBoxImage.Warning);
                            }
                            else
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.FileSaveFailed,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                            }

                        }
                        else
                        {
                            this.LatestOutputDirectory = Path.GetDirectoryName(files[0]);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Messenger.RaiseInformationMessage(
                            WhiteBoard.View.Resource.String.Message.Error.ChangeSaveFolder_006,
                            null,
                            System.Windows.MessageBoxImage.Error);
                    }
                    finally
                    {
                        IsShowCursor = false;
                        _delayIgnoreFalseTimer.Start();
                        _mainForm.ManipulationController.IsShowModalDialog = false;

                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                });
            }
        }

        [ViewModelProperty("PictureSaveCommand")]
        public ICommand PictureSaveCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(parameters =>
                {
                    // At least three parameters are required: index 0 is cast to PenID and index 2
                    // to PictureFileFormatType. The can-execute delegate applies the same minimum.
                    if (parameters == null || parameters.Count < 3)
                    {
                        return;
                    }
                    PenID id = (PenID)parameters[0];
                    
                    PictureFileFormatType fileFormat = (PictureFileFormatType)parameters[2];
                    Rect? saveBounds = null;
                    bool showDialog = true;
                    bool useMagnification = true;
                    Action doAfter = null;
                    bool bkImageStretch = true;
                    bool fileSaveType = false;
                    System.Drawing.Bitmap shadeImage = null;

                    // Indexes 3 to 9 are optional and are read only when the collection is long
                    // enough; otherwise the defaults above hold. They map as 3 saveBounds (null or
                    // a Rect), 4 showDialog, 5 useMagnification, 6 doAfter, 7 bkImageStretch, 8
                    // shadeImage and 9 fileSaveType. A count of 5 sets only saveBounds and
                    // showDialog. These casts run before the try, so a wrong type throws out of
                    // the command.
                    if (parameters != null && parameters.Count >= 4)
                    {
                        saveBounds = (Rect?)parameters[3];
                    }
                    if (parameters != null && parameters.Count >= 5)
                    {
                        showDialog = (bool)parameters[4];
                    }
                    if (parameters != null && parameters.Count >= 6)
                    {
                        useMagnification = (bool)parameters[5];
                    }
                    if (parameters != null && parameters.Count >= 7)
                    {
                        doAfter = (Action)parameters[6];
                    }
                    if (parameters != null && parameters.Count >= 8)
                    {
                        bkImageStretch = (bool)parameters[7];
                    }
                    if (parameters != null && parameters.Count >= 9)
                    {
                        shadeImage = (System.Drawing.Bitmap)parameters[8];
                    }
                    if (parameters != null && parameters.Count >= 10)
                    {
                        fileSaveType = (bool)parameters[9];
                    }
                    
                    // The setup matches the PDF commands, except that region capture is cancelled
                    // conditionally below rather than every time.
                    this.IgnorePenTouch = true;
                    this.IgnoreKeyboardShortCut = true;
                    IsShowCursor = true;
                    _mainForm.MainWindow.EnableCapturePanel(false);
                    _mainForm.MainWindow.EnableRecorderPanel(false);
                    _mainForm.MainWindow.EnableEducationToolsPanel(false);
                    try
                    {
                        this._mainForm.ManipulationController.IsShowModalDialog = true;

                        this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                        this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                        this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
                        _mainForm.MainWindow.CancelMenuTouchDown();
                        _mainForm.ForceCompleteScroll();
                        AutoGroupingObjectDecide();

                        // Region capture is cancelled only for a whole-page save; when saveBounds
                        // is given, the capture is left in place.
                        if (!saveBounds.HasValue)
                        {
                            _mainForm.CancelRegionCapture();
                        }

                        if (saveBounds.HasValue)
                        {
                            // A region save asks for confirmation only when showDialog is true.
                            // Any answer but Yes returns, which still runs the finally block but
                            // skips doAfter and the pen restore further down.
                            if (showDialog)
                            {
                                var result = this.Messenger.RaiseConfirmationMessage(
                                    WhiteBoard.View.Resource.String.Message.AskRegionPictureSave,
                                    null,
                                    System.Windows.MessageBoxButton.YesNo,
                                    System.Windows.MessageBoxImage.Question);

                                if (result != System.Windows.MessageBoxResult.Yes)
                                {
                                    return;
                                }
                            }
                        }

                        String[] files = null;
                        var backImage = this.GetBackScreenImage();

                        string filePath = null;
                        // When fileSaveType is false, the user picks a path in a dialog whose
                        // title, filter and extensions follow the format. When it is true,
                        // filePath stays null and neither the dialog nor the length check runs.
                        if (!fileSaveType)
                        {
                            List<string> filter_FilePath = new List<string>();
                            String filterFormat = String.Empty;
                            String titleFormat = String.Empty;
                            // JPEG offers both .jpg and .jpeg. A format outside the three cases
                            // leaves the title, filter and extension list empty.
                            switch (fileFormat)
                            {
                                case PictureFileFormatType.JPEG:
                                    titleFormat = WhiteBoard.View.Resource.String.Menu.File.SaveImageFormat_JPEG;
                                    filterFormat = WhiteBoard.View.Resource.String.Word.JPEGFile;
                                    filter_FilePath.Add(".jpg");
                                    filter_FilePath.Add(".jpeg");
                                    break;
                                case PictureFileFormatType.PNG:
                                    filterFormat = WhiteBoard.View.Resource.String.Word.PNGFile;
                                    titleFormat = WhiteBoard.View.Resource.String.Menu.File.SaveImage;
                                    filter_FilePath.Add(".png");
                                    break;
                                case PictureFileFormatType.BMP:
                                    filterFormat = WhiteBoard.View.Resource.String.Word.BMPFile;
                                    titleFormat = WhiteBoard.View.Resource.String.Menu.File.SaveImageFormat_BMP;
                                    filter_FilePath.Add(".bmp");
                                    break;
                            }

                            try
                            {
                                filePath = SelectOutputFilePath(
                                titleFormat,
                                filterFormat,
                                filter_FilePath.ToArray(),
                                this.LatestOutputDirectory);

                                if (filePath == null)
                                {
                                    return;
                                }
                            }
                            catch (Exception ex)
                            { 
                                // As in the PDF commands, a PathTooLongException ends the command
                                // with its own message. Other exceptions are swallowed, so the
                                // length check below fails on the null path and the outer catch
                                // reports it.
                                if(ex is PathTooLongException)
                                {
                                    this.Messenger.RaiseInformationMessage(
                                        ex.Message,
                                        null,
                                        System.Windows.MessageBoxImage.Error);
                                    return;
                                }
                            }

                            if (Path.GetDirectoryName(filePath).Length > 200)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.FilePathTooLong_022,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                                return;
                            }
                        }
                        //一枚10MBを目安に容量確認。
                        long documentSize = 10L * 1024L * 1024L;
                        // The same 10,485,760 bytes are required. Without a chosen path, the check
                        // uses the DocumentDirectoryPath from SettingModel's general user
                        // properties instead.
                        if (!CheckDocumentDirectoryPath(filePath != null ? Path.GetDirectoryName(filePath) : SettingModel.UserProperties.General.DocumentDirectoryPath, documentSize))
                        {
                            return;
                        }
                        int err = 0;
                        this.Messenger.Raise(new WaitMessage()
                        {
                            Text = WhiteBoard.View.Resource.String.Message.PleaseWait,
                            Caption = WhiteBoard.View.Resource.String.Label.AppName,
                            Execute = ((param) =>
                            {
                                var wk = new Stopwatch();
                                wk.Start();
                                try
                                {
                                    FileType ft;
                                    // Maps the picture format to the save file type; any value
                                    // outside the three formats falls back to JPEG.
                                    switch (fileFormat)
                                    {
                                        case PictureFileFormatType.JPEG:
                                            ft = FileType.JPEG;
                                            break;
                                        case PictureFileFormatType.PNG:
                                            ft = FileType.PNG;
                                            break;
                                        case PictureFileFormatType.BMP:
                                            ft = FileType.BMP;
                                            break;
                                        default:
                                            ft = FileType.JPEG;
                                            break;
                                    }
                                    // A null or empty path calls SavePage, which takes no file
                                    // name, while a chosen path goes to SavePageWithName. Unlike
                                    // the PDF commands, saveBounds, bkImageStretch,
                                    // useMagnification and shadeImage are all passed through here.
                                    if(string.IsNullOrEmpty(filePath))
                                        files = this.SavePage(this.CurrentBoard.CurrentPageIndex, ft, backImage, saveBounds, bkImageStretch, useMagnification, shadeImage);
                                    else
                                        files = this.SavePageWithName(filePath, this.CurrentBoard.CurrentPageIndex, ft, backImage, saveBounds, bkImageStretch, useMagnification, shadeImage);
                                }
                                catch (OutOfMemoryException e1)
                                {
                                    err = -1;
                                    files = null;
                                }
                                catch (Exception e1)
                                {
                                    files = null;
                                }
                                Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - wk.Elapsed.Ticks) / TimeSpan.TicksPerMillisecond)));
                                wk.Stop();
                            })
                        });
                        // doAfter runs once the wait message returns, whether the save succeeded
                        // or failed. It does not run if the command returned earlier or an
                        // exception jumped to the outer catch.
                        if (doAfter != null)
                        {
                            doAfter.Invoke();
                        }
                        if (files == null)
                        {
                            if (err == -1)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.FileSaveFailed,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                            }
                            else
                            {
                                this.Messenger.RaiseInformationMessage(
                                    WhiteBoard.View.Resource.String.Message.Error.ChangeSaveFolder_006,
                                    null,
                                    System.Windows.MessageBoxImage.Error);
                            }

                        }
                        else if(!fileSaveType)
                        {
                            // For a dialog save, the directory of the first returned file becomes
                            // LatestOutputDirectory for the next export dialog.
                            this.LatestOutputDirectory = Path.GetDirectoryName(files[0]);
                        }
                        else
                        {
                            // For a save without a dialog, the first file's path is shown through
                            // FileSaveMsgDialogMessage, and then SetNextTouchForeground is called
                            // on the main window.
                            this.Messenger.Raise(new FileSaveMsgDialogMessage(files[0],"FileSave"));
                            _mainForm.MainWindow.SetNextTouchForeground();
                        }
                        // After a region save, pens stored in _prevPenInfo are put back. Each one
                        // is removed from Pens by Id and re-added, so the stored entry replaces
                        // the current one, and the store is emptied so the same entries are not
                        // applied twice. Whole-page saves leave _prevPenInfo untouched.
                        if (this._prevPenInfo.Count > 0 && saveBounds.HasValue)
                        {
                            foreach (var penInfo in this._prevPenInfo.Values)
                            {
                                this.Pens.Remove(penInfo.Id);
                                this.Pens.Add(penInfo);
                            }
                            this._prevPenInfo.Clear();
                        }
                        
                    }
                    catch (System.Exception ex)
                    {

                        // Catches anything not handled above and shows the same
                        // ChangeSaveFolder_006 message as the PDF commands.
                        this.Messenger.RaiseInformationMessage(
                            WhiteBoard.View.Resource.String.Message.Error.ChangeSaveFolder_006,
                            null,
                            System.Windows.MessageBoxImage.Error);
                    }
                    finally
                    {
                        // The teardown mirrors the PDF commands. It also runs when the
                        // confirmation is declined or no path is returned, so the panels and the
                        // modal flag are always restored.
                        IsShowCursor = false;
                        _delayIgnoreFalseTimer.Start();
                        this._mainForm.ManipulationController.IsShowModalDialog = false;

                        _mainForm.MainWindow.EnableCapturePanel(true);
                        _mainForm.MainWindow.EnableRecorderPanel(true);
                        _mainForm.MainWindow.EnableEducationToolsPanel(true);
                    }
                }, parameters =>
                {
                    // Keeps the command disabled until at least three parameters are supplied, the
                    // same minimum the execute delegate checks before casting.
                    if (parameters == null || parameters.Count < 3)
                    {
                        return false;
                    }
                    return true;
                });
            }
        }
    }
}
