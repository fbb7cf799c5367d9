/*
 * Builds the main window's output commands: saving text, printing, sending a PDF by mail, and
 * opening the capture, recorder, education-tools and magnifier dialogs. The save, print and mail
 * commands share one pattern. They suppress pen and keyboard input, show the cursor and disable
 * the capture, recorder and education-tools panels. They then force-complete any drawing or
 * selection still in progress, run the work inside a WaitMessage whose Execute pads its run time
 * up to WAITDLG_DISPLAY_DURATION, and restore the panels in finally. Execute reports back through
 * captured locals that are read after Raise returns to choose one error message, while the dialog
 * commands only validate parameters and hand off to the main window.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View;

using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.Messaging;
using WhiteBoard.View.Resource.String;

namespace WhiteBoard.View
{
    /// <summary>
    /// メイン画面のViewModelクラス
    /// </summary>
    internal partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Saves the text objects of the current page only. Each read of this property builds a new
        /// DelegateCommand, and no CanExecute is supplied here.
        /// </summary>
        [ViewModelProperty("TextSaveCommand")]
        public ICommand TextSaveCommand
        {
            get
            {
                // IgnorePenTouch and IgnoreKeyboardShortCut are set here but never cleared in this
                // command; finally starts _delayIgnoreFalseTimer instead, so input stays
                // suppressed until that timer runs.
                return new DelegateCommand(() =>
                    {
                        // 文字検索での文字保存処理
                        IgnorePenTouch = true;
                        IgnoreKeyboardShortCut = true;

                        // These UI changes sit before the try, but finally undoes each of them, so
                        // every exit path restores the cursor and the panels, including the early
                        // returns below.
                        MainWindowViewModel.IsShowCursor = true;
                        _mainForm.MainWindow.EnableCapturePanel(false);
                        _mainForm.MainWindow.EnableRecorderPanel(false);
                        _mainForm.MainWindow.EnableEducationToolsPanel(false);

                        try
                        {
                            // Marks a modal dialog as showing for the manipulation controller
                            // during the whole save; finally clears it on every exit path.
                            _mainForm.ManipulationController.IsShowModalDialog = true;

                            // DrawingObject内で入力途中のオブジェクトを確定
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            // Selection completion and unselect come after the drawing object is
                            // forced complete, so a text object still being typed is finalized
                            // before the selection is cleared.
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));

                            _mainForm.MainWindow.CancelMenuTouchDown();
                            _mainForm.ForceCompleteScroll();
                            // Auto-grouping is settled before the page is inspected, so the text
                            // count and SaveText work on the final set of objects.
                            this.AutoGroupingObjectDecide(null);

                            // 文字保存を行うページ番号を記録
                            var page = this.CurrentBoard;
                            // The index is captured once, before the wait dialog starts, so the
                            // save targets this page even if the current page changes while
                            // Execute runs.
                            int pageIndex = page.CurrentPageIndex;

                            // 文字図形が描かれているページか確認
                            if (page.Pages[pageIndex].GetDrawingObjectCount(DrawingObjectType.Text) == 0)
                            {
                                // The early return still passes through finally, which re-enables
                                // the panels and starts the delay timer.
                                this.Messenger.RaiseInformationMessage(
                                    "★テキストが描画されているページがないため、処理を続行することができません。",
                                    null,
                                    MessageBoxImage.Hand);
                                return;
                            }

                            // 10L forces long arithmetic: 10 × 1024 × 1024 = 10,485,760 bytes, a
                            // flat 10 MiB estimate for one page of text.
                            var requiredSpace = 10L * 1024 * 1024;

                            // When the document folder fails the check for the required free
                            // space, the command returns without saving; any message comes from
                            // CheckDocumentDirectoryPath itself.
                            if (!this.CheckDocumentDirectoryPath(
                                    SettingModel.UserProperties.General.DocumentDirectoryPath,
                                    requiredSpace))
                            {
                                return;
                            }

                            // The Execute lambda writes these captured locals, and the code below
                            // reads them only after Raise returns. At most one of them ends up set
                            // on a given run, because an exception leaves filePath at null.
                            string filePath = null;         // 保存に成功したファイルのパス
                            Exception saveException = null; // 保存失敗時に捨てられた例外

                            // The parameter is ignored. Every exception from SaveText is captured
                            // instead of escaping, so the outer catch never sees save failures and
                            // the typed handling below chooses the message.
                            Action<object> waitDialogExecute = param =>
                            {
                                var sw = Stopwatch.StartNew();

                                try
                                {
                                    // テキスト保存
                                    filePath = this.SaveText(pageIndex);
                                }
                                catch (Exception ex)
                                {
                                    saveException = ex;
                                }

                                // Pads Execute so the wait dialog stays up for at least
                                // WAITDLG_DISPLAY_DURATION. Both values are ticks (100 ns), and
                                // dividing by 10,000 converts them to milliseconds. For example,
                                // if the minimum were 20,000,000 ticks and the save took
                                // 5,000,000, the sleep would be 1,500 ms. A save that runs longer
                                // gives a negative difference, which Math.Max clamps to 0.
                                Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - sw.Elapsed.Ticks) / 10000)));
                                sw.Stop();
                            };

                            // Execute runs under the wait dialog. filePath and saveException hold
                            // its outcome once this call returns.
                            this.Messenger.Raise(
                                new WaitMessage
                                {
                                    Text = Message.PleaseWait,
                                    Caption = Label.AppName,
                                    Execute = waitDialogExecute,
                                });

                            // OutOfMemoryException gets the generic save-failure message, while
                            // any other exception from SaveText gets ChangeSaveFolder_006. A null
                            // filePath with no exception shows nothing at all.
                            if (saveException != null)
                            {
                                if(saveException is OutOfMemoryException)
                                {
                                    // メモリ容量不足の場合はファイル保存失敗のメッセージ
                                    this.Messenger.RaiseInformationMessage(
                                        Message.Error.FileSaveFailed,
                                        null,
                                        MessageBoxImage.Hand);
                                }
                                else
                                {
                                    // 保存先ディレクトリが無い等の場合は、強制的に個人フォルダーに保存先を戻す
                                    this.Messenger.RaiseInformationMessage(
                                        Message.Error.ChangeSaveFolder_006,
                                        null,
                                        MessageBoxImage.Hand);
                                }
                            }
                            else if (filePath != null)
                            {
                                // 保存したファイルを表示する
                                this.Messenger.Raise(
                                    new FileSaveMsgDialogMessage(filePath, "FileSave"));
                                // Called only after a successful save and the file dialog. The
                                // failure paths and the early returns skip it.
                                _mainForm.MainWindow.SetNextTouchForeground();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Covers exceptions thrown outside Execute, such as from the
                            // messenger, the force-complete steps or the folder check, since save
                            // exceptions were already captured above.
                            this.Messenger.RaiseInformationMessage(
                                Message.Error.FileSaveFailed,
                                null,
                                MessageBoxImage.Hand);
                        }
                        finally
                        {
                            // Runs on every exit, including the early returns for no text or no
                            // space. It reverses the setup made before the try.
                            MainWindowViewModel.IsShowCursor = false;

                            // タッチダウンイベントを抑止状態にして、ほかのイベントを消化できるように
                            _delayIgnoreFalseTimer.Start();

                            // Cleared only after the timer starts, and the panels are re-enabled
                            // last.
                            _mainForm.ManipulationController.IsShowModalDialog = false;
                            _mainForm.MainWindow.EnableCapturePanel(true);
                            _mainForm.MainWindow.EnableRecorderPanel(true);
                            _mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    });
            }
        }

        /// <summary>
        /// Saves the text of every page on the board. It differs from TextSaveCommand only in the
        /// board-wide text check, the per-page space estimate and passing -1 to SaveText.
        /// </summary>
        [ViewModelProperty("TextSaveAllCommand")]
        public ICommand TextSaveAllCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // 板書文字保存
                        IgnorePenTouch = true;
                        IgnoreKeyboardShortCut = true;

                        MainWindowViewModel.IsShowCursor = true;
                        _mainForm.MainWindow.EnableCapturePanel(false);
                        _mainForm.MainWindow.EnableRecorderPanel(false);
                        _mainForm.MainWindow.EnableEducationToolsPanel(false);

                        try
                        {
                            _mainForm.ManipulationController.IsShowModalDialog = true;

                            // DrawingObject内で入力途中のオブジェクトを確定
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));

                            _mainForm.MainWindow.CancelMenuTouchDown();
                            _mainForm.ForceCompleteScroll();
                            this.AutoGroupingObjectDecide(null);

                            // No page index is captured, because SaveText(-1) below covers the
                            // whole board.
                            var page = this.CurrentBoard;

                            // テキストが描画されているページか確認
                            if (page.GetDrawingObjectCount(DrawingObjectType.Text) == 0)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    "★テキストが描画されているページがないため、処理を続行することができません。",
                                    null,
                                    MessageBoxImage.Hand);
                                return;
                            }

                            // The estimate scales with the number of drawn pages. For example, 3
                            // pages give 10,485,760 × 3 = 31,457,280 bytes, and the leading 10L
                            // keeps the product in long so a large page count cannot overflow int.
                            var requiredSpace = 10L * 1024 * 1024 * page.GetDrawingPageCount();

                            if (!this.CheckDocumentDirectoryPath(
                                    SettingModel.UserProperties.General.DocumentDirectoryPath,
                                    requiredSpace))
                            {
                                return;
                            }

                            string filePath = null;         // 保存に成功したファイルのパス
                            Exception saveException = null; // 保存失敗時に捨てられた例外

                            Action<object> waitDialogExecute = param =>
                            {
                                var sw = Stopwatch.StartNew();

                                // -1 selects all pages, matching the board-wide checks above;
                                // TextSaveCommand passes the current page index instead.
                                try
                                {
                                    // 文字テキスト保存
                                    filePath = this.SaveText(-1);
                                }
                                catch (Exception ex)
                                {
                                    saveException = ex;
                                }

                                Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - sw.Elapsed.Ticks) / 10000)));
                                sw.Stop();
                            };

                            this.Messenger.Raise(
                                new WaitMessage
                                {
                                    Text = Message.PleaseWait,
                                    Caption = Label.AppName,
                                    Execute = waitDialogExecute,
                                });

                            // The same mapping as TextSaveCommand: OutOfMemoryException gives
                            // FileSaveFailed, other exceptions give ChangeSaveFolder_006, and a
                            // null path with no exception shows nothing.
                            if(saveException != null)
                            {
                                if(saveException is OutOfMemoryException)
                                {
                                    // メモリ容量不足の場合はファイル保存失敗のメッセージ
                                    this.Messenger.RaiseInformationMessage(
                                        Message.Error.FileSaveFailed,
                                        null,
                                        MessageBoxImage.Hand);
                                }
                                else
                                {
                                    // 保存先ディレクトリが無い等の場合は、強制的に個人フォルダーに保存先を戻す
                                    this.Messenger.RaiseInformationMessage(
                                        Message.Error.ChangeSaveFolder_006,
                                        null,
                                        MessageBoxImage.Hand);
                                }
                            }
                            else if (filePath != null)
                            {
                                // 文字テキスト表示
                                this.Messenger.Raise(
                                    new FileSaveMsgDialogMessage(filePath, "FileSave"));
                                _mainForm.MainWindow.SetNextTouchForeground();
                            }
                        }
                        catch (Exception ex)
                        {
                            this.Messenger.RaiseInformationMessage(
                                Message.Error.FileSaveFailed,
                                null,
                                MessageBoxImage.Hand);
                        }
                        finally
                        {
                            MainWindowViewModel.IsShowCursor = false;

                            // タッチダウンイベントを抑止状態にして、ほかのイベントを消化できるように
                            _delayIgnoreFalseTimer.Start();

                            _mainForm.ManipulationController.IsShowModalDialog = false;
                            _mainForm.MainWindow.EnableCapturePanel(true);
                            _mainForm.MainWindow.EnableRecorderPanel(true);
                            _mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    });
            }
        }

        /// <summary>
        /// Prints the current page, passing false as PrintPage's second argument where
        /// PrintCustomCommand passes true. The CanExecute delegate always returns true.
        /// </summary>
        [ViewModelProperty("PrintDefaultCommand")]
        public ICommand PrintDefaultCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        IgnorePenTouch = true;
                        IgnoreKeyboardShortCut = true;

                        MainWindowViewModel.IsShowCursor = true;
                        _mainForm.MainWindow.EnableCapturePanel(false);
                        _mainForm.MainWindow.EnableRecorderPanel(false);
                        _mainForm.MainWindow.EnableEducationToolsPanel(false);

                        try
                        {
                            // 板書データを印刷する処理
                            _mainForm.ManipulationController.IsShowModalDialog = true;

                            // DrawingObject内で入力途中のオブジェクトを確定
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));

                            _mainForm.MainWindow.CancelMenuTouchDown();
                            _mainForm.ForceCompleteScroll();
                            // Unlike the text-save commands, print also cancels any region capture
                            // in progress before the page is printed.
                            _mainForm.CancelRegionCapture();
                            this.AutoGroupingObjectDecide(null);

                            // Captured after all in-progress input is finalized, then handed to
                            // PrintPage.
                            var backScreen = this.GetBackScreenImage();

                            // Starts as false so that an exception from PrintPage is reported the
                            // same way as a false result.
                            bool? result = false;
                            try
                            {
                                // PrintPage runs on this thread before the wait dialog opens, not
                                // inside Execute.
                                result = this.PrintPage(this.CurrentBoard.CurrentPageIndex, false, backScreen);
                            }
                            catch (Exception)
                            {
                                result = false;
                            }

                            // Execute does no work here and only sleeps. Because elapsed time is
                            // near zero, the dialog stays up for close to the whole
                            // WAITDLG_DISPLAY_DURATION after printing returns.
                            Action<object> waitDialogExecute = param =>
                            {
                                var sw = Stopwatch.StartNew();

                                Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - sw.Elapsed.Ticks) / 10000)));
                                sw.Stop();
                            };

                            // 印刷ダイアログ表示待ち時間(10秒)の待機ダイアログ
                            this.Messenger.Raise(
                                new WaitMessage
                                {
                                    Text = Message.PleaseWait,
                                    Caption = Label.AppName,
                                    Execute = waitDialogExecute,
                                });

                            // Only false shows the error. true means success, and null is treated
                            // as a silent outcome with no message.
                            if (result != true && result != null)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    Message.Error.PrintFailed_013,
                                    null,
                                    MessageBoxImage.Hand);
                            }
                        }
                        catch (Exception ex)
                        {
                            // 印刷処理上エラー
                            this.Messenger.RaiseInformationMessage(
                                Message.Error.PrintFailed_013,
                                null,
                                MessageBoxImage.Hand);
                        }
                        finally
                        {
                            // Same restore sequence as the save commands. It runs after the error
                            // message, if any, has been raised.
                            MainWindowViewModel.IsShowCursor = false;

                            // タッチダウンイベントを抑止状態にして、ほかのイベントを消化できるように
                            _delayIgnoreFalseTimer.Start();

                            _mainForm.ManipulationController.IsShowModalDialog = false;
                            _mainForm.MainWindow.EnableCapturePanel(true);
                            _mainForm.MainWindow.EnableRecorderPanel(true);
                            _mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    },
                    () =>
                    {
                        // 印刷可能条件を記述
                        return true;
                    });
            }
        }

        #region XPS印刷プレビュー：PrintCustomCommand

        /// <summary>
        /// Prints the current page with PrintPage's second argument set to true. While the print
        /// dialog may be open, a timer keeps it above the main window and keeps the magnifier above
        /// it. The thumbnail list and the screen-shade dialog are also disabled for the duration.
        /// </summary>
        [ViewModelProperty("PrintCustomCommand")]
        public ICommand PrintCustomCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        IgnorePenTouch = true;
                        IgnoreKeyboardShortCut = true;

                        MainWindowViewModel.IsShowCursor = true;
                        _mainForm.MainWindow.EnableCapturePanel(false);
                        _mainForm.MainWindow.EnableRecorderPanel(false);
                        _mainForm.MainWindow.EnableEducationToolsPanel(false);

                        // 修学(高校版改良)
                        this.PageThumbnailListViewModel.IsEnabled = false;
                        // Casting to object makes this a plain reference comparison with null,
                        // bypassing any == operator overload on the dialog's type.
                        if ((object)_mainForm.MainWindow.ScreenShadeDialog != null)
                        {
                            _mainForm.MainWindow.ScreenShadeDialog.IsEnabled = false;
                        }

                        try
                        {
                            // 板書データを印刷する処理
                            _mainForm.ManipulationController.IsShowModalDialog = true;

                            // DrawingObject内で入力途中のオブジェクトを確定
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));

                            _mainForm.MainWindow.CancelMenuTouchDown();
                            _mainForm.ForceCompleteScroll();
                            _mainForm.CancelRegionCapture();
                            this.AutoGroupingObjectDecide(null);

                            var backScreen = this.GetBackScreenImage();

                            // 印刷ダイアログのZオーダーを調整するタイマー
                            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Background, this.Dispatcher);
                            // The timer runs on this view model's Dispatcher at Background
                            // priority and fires every 500 ms. It is started just before PrintPage
                            // and stopped in the inner finally, so adjustments happen only while
                            // PrintPage is running.
                            timer.Interval = TimeSpan.FromMilliseconds(500);
                            timer.Tick += delegate(object sender, EventArgs e)
                            {
                                IntPtr hwndPrintDialog;
                                // A return value of 0 is treated as the print dialog being found.
                                // Only then is hwndPrintDialog used to fix the Z order.
                                int ret = PInvokeUtil.FindPrintDialog(out hwndPrintDialog);
                                if (ret == 0)
                                {
                                    IntPtr hwndMainWindow = _mainForm.MainWindow.GetWindowHandle();

                                    // 印刷ダイアログより前面に本アプリのウィンドウがあるか確認する
                                    IntPtr hwndCur = hwndPrintDialog;
                                    // GW_HWNDPREV returns the window above in Z order, so this
                                    // walks upward from the print dialog. If the main window is
                                    // found anywhere above it, the print dialog is made topmost.
                                    // Reaching the top, where the handle is zero, ends the walk
                                    // without a change.
                                    while (hwndCur != IntPtr.Zero)
                                    {
                                        hwndCur = PInvokeUtil.GetWindow(
                                            hwndCur, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV);
                                        // SWP_NOMOVE and SWP_NOSIZE make SetWindowPos ignore the
                                        // zero position and size, and SWP_NOACTIVATE leaves focus
                                        // where it is. Only the Z order changes.
                                        if (hwndCur != IntPtr.Zero && hwndCur == hwndMainWindow)
                                        {
                                            // 印刷ダイアログのZオーダーをTopMostに設定する
                                            PInvokeUtil.SetWindowPos(
                                                hwndPrintDialog,
                                                PInvokeUtil.HWND_TOPMOST,
                                                0,
                                                0,
                                                0,
                                                0,
                                                PInvokeUtil.SWP_NOACTIVATE | PInvokeUtil.SWP_NOMOVE | PInvokeUtil.SWP_NOSIZE);
                                            break;
                                        }
                                    }
                                }

                                // 拡大鏡ダイアログが印刷ダイアログの背面にある場合は最前面に戻す
                                if (_mainForm.MainWindow.MagnifierDialog != null)
                                {
                                    // The same upward walk starts from the magnifier. If the print
                                    // dialog lies above it, the magnifier is made topmost too, so
                                    // it ends up over the print dialog. This check runs on every
                                    // tick, whatever FindPrintDialog returned.
                                    IntPtr hMagDialog = _mainForm.MainWindow.MagnifierDialog.WindowHandle;
                                    IntPtr hwndCur = hMagDialog;
                                    while (hwndCur != IntPtr.Zero)
                                    {
                                        hwndCur = PInvokeUtil.GetWindow(
                                            hwndCur, PInvokeUtil.GetWindow_Cmd.GW_HWNDPREV);
                                        if (hwndCur != IntPtr.Zero && hwndCur == hwndPrintDialog)
                                        {
                                            // 拡大鏡ダイアログのZオーダーをTopMostに設定する
                                            PInvokeUtil.SetWindowPos(
                                                hMagDialog,
                                                PInvokeUtil.HWND_TOPMOST,
                                                0,
                                                0,
                                                0,
                                                0,
                                                PInvokeUtil.SWP_NOACTIVATE | PInvokeUtil.SWP_NOMOVE | PInvokeUtil.SWP_NOSIZE);
                                            break;
                                        }
                                    }
                                }
                            };

                            // Starts as null, unlike PrintDefaultCommand. If PrintPage returns
                            // null, the command leaves early through the return below.
                            bool? result = null;
                            try
                            {
                                // IsOpenPrintDialog and the magnifier's IsZOrderSettingDisabled
                                // stay set only while PrintPage runs. The inner finally clears
                                // both even when printing throws.
                                this.IsOpenPrintDialog = true;
                                if (_mainForm.MainWindow.MagnifierDialog != null)
                                {
                                    _mainForm.MainWindow.MagnifierDialog.IsZOrderSettingDisabled = true;
                                }

                                timer.Start();

                                result = this.PrintPage(this.CurrentBoard.CurrentPageIndex, true, backScreen);
                                // Returning here skips the wait dialog and the error message, but
                                // the outer finally still restores the cursor, the panels, the
                                // thumbnail list and the screen-shade dialog.
                                if (result == null)
                                {
                                    return;
                                }
                            }
                            catch (Exception)
                            {
                                // An exception from printing becomes false, so it is reported
                                // through PrintFailed_013 below instead of reaching the outer
                                // catch.
                                result = false;
                            }
                            finally
                            {
                                // Stopping the timer first ensures no Z-order adjustment runs
                                // after the print dialog has closed.
                                timer.Stop();
                                this.IsOpenPrintDialog = false;
                                if (_mainForm.MainWindow.MagnifierDialog != null)
                                {
                                    _mainForm.MainWindow.MagnifierDialog.IsZOrderSettingDisabled = false;
                                }
                            }

                            // As in PrintDefaultCommand, Execute only waits out
                            // WAITDLG_DISPLAY_DURATION after printing has already finished.
                            Action<object> waitDialogExecute = param =>
                            {
                                var sw = Stopwatch.StartNew();

                                Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - sw.Elapsed.Ticks) / 10000)));
                                sw.Stop();
                            };

                            // 印刷ダイアログ表示待ち時間(10秒)の待機ダイアログ
                            this.Messenger.Raise(
                                new WaitMessage
                                {
                                    Text = Message.PleaseWait,
                                    Caption = Label.AppName,
                                    Execute = waitDialogExecute,
                                });

                            // Reached only for true or false, since null returned earlier. Only
                            // false shows the error.
                            if (result != true && result != null)
                            {
                                this.Messenger.RaiseInformationMessage(
                                    Message.Error.PrintFailed_013,
                                    null,
                                    MessageBoxImage.Hand);
                            }
                        }
                        catch (Exception ex)
                        {
                            // 印刷処理上エラー
                            this.Messenger.RaiseInformationMessage(
                                Message.Error.PrintFailed_013,
                                null,
                                MessageBoxImage.Hand);
                        }
                        finally
                        {
                            MainWindowViewModel.IsShowCursor = false;

                            // タッチダウンイベントを抑止状態にして、ほかのイベントを消化できるように
                            _delayIgnoreFalseTimer.Start();

                            _mainForm.ManipulationController.IsShowModalDialog = false;
                            _mainForm.MainWindow.EnableCapturePanel(true);
                            _mainForm.MainWindow.EnableRecorderPanel(true);
                            _mainForm.MainWindow.EnableEducationToolsPanel(true);

                            // 修学(高校版改良)
                            this.PageThumbnailListViewModel.IsEnabled = true;
                            // Restored in the outer finally, so the early return on a null result
                            // also re-enables the thumbnail list and the screen-shade dialog.
                            if ((object)_mainForm.MainWindow.ScreenShadeDialog != null)
                            {
                                _mainForm.MainWindow.ScreenShadeDialog.IsEnabled = true;
                            }
                        }
                    },
                    () =>
                    {
                        // 印刷可能条件を記述
                        return true;
                    });
            }
        }

        #endregion

        /// <summary>
        /// Saves every drawn page as a PDF, then opens the mail program with the first file. The
        /// outcome is encoded in result: 0 means success, -1 means not attempted, -2 means the mail
        /// process check failed, -5 means out of memory, and 1 means any other exception.
        /// </summary>
        [ViewModelProperty("MailSendCommand")]
        public ICommand MailSendCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        IgnorePenTouch = true;
                        IgnoreKeyboardShortCut = true;

                        MainWindowViewModel.IsShowCursor = true;
                        _mainForm.MainWindow.EnableCapturePanel(false);
                        _mainForm.MainWindow.EnableRecorderPanel(false);
                        _mainForm.MainWindow.EnableEducationToolsPanel(false);

                        try
                        {
                            _mainForm.ManipulationController.IsShowModalDialog = true;

                            // DrawingObject内で入力途中のオブジェクトを確定
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
                            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
                            this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));

                            _mainForm.MainWindow.CancelMenuTouchDown();
                            _mainForm.ForceCompleteScroll();
                            _mainForm.CancelRegionCapture();
                            this.AutoGroupingObjectDecide(null);

                            // The estimate matches TextSaveAllCommand: 10 MiB per drawn page,
                            // computed in long.
                            var requiredSpace = 10L * 1024 * 1024 * this.CurrentBoard.GetDrawingPageCount();

                            if (!this.CheckDocumentDirectoryPath(
                                    SettingModel.UserProperties.General.DocumentDirectoryPath,
                                    requiredSpace))
                            {
                                return;
                            }

                            // Captured on this thread, before the wait dialog starts, so Execute
                            // only reads it.
                            var backScreen = this.GetBackScreenImage();

                            // Stays null when SavePage throws, because both catch clauses reset
                            // it. The error mapping below tells a thrown failure apart from an
                            // empty result by null versus Length == 0.
                            string[] files = null;  // 保存に成功したファイルの配列
                            int result = -1;        // スレッド外で生成する MailManagerクラスの処理結果を格納。初期値は成功(0)以外を設定

                            Action<object> waitDialogExecute = param =>
                            {
                                var sw = Stopwatch.StartNew();

                                try
                                {
                                    // メール添付用にPDFファイルを保存
                                    files = this.SavePage(-1, FileType.PDF, backScreen, true, false, null);
                                    // With no files, the mail step is skipped and result stays -1.
                                    // The mapping below then uses files to choose between a
                                    // save-folder message and a no-drawing message.
                                    if ((null != files) && (files.Length > 0))
                                    {
                                        // 待機ダイアログはダイアログ専用スレッドが動いているので、
                                        // MailManagerクラスで生成するスレッドのオーナーは本メソッドが動いているスレッドとする。
                                        this.Dispatcher.Invoke(
                                            new Action(
                                                () =>
                                                {
                                                    using (var mailManager = new MailManager())
                                                    {
                                                        // A nonzero CheckMailProcess result skips
                                                        // OpenMailProcess and records -2, which maps to
                                                        // NotFoundMailer_011 below.
                                                        if ((0 == MailManager.CheckMailProcess()))
                                                        {
                                                            // Only the first file is attached. Any nonzero
                                                            // return from OpenMailProcess leaves result nonzero
                                                            // and leads to MailCreationFailed_048 below.
                                                            result = MailManager.OpenMailProcess(files[0]);
                                                            // メーラーの起動に成功したらタブレット入力パネルを起動する
                                                            if ((0 == result) && (true == SettingModel.UserProperties.General.ShowTabletPCInputPanel))
                                                            {
                                                                // Runs only when the mailer started (result 0) and
                                                                // the ShowTabletPCInputPanel setting is on.
                                                                TabTipsManager.StartTabTips();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Dispatcher.Invoke is synchronous, so result is
                                                            // already set when Execute moves on to the padding
                                                            // sleep.
                                                            result = -2;
                                                        }
                                                    }
                                                }));
                                    }
                                }
                                catch (OutOfMemoryException)
                                {
                                    // Clearing files sends the mapping below into its null branch,
                                    // where -5 selects FileSaveFailed.
                                    result = -5;
                                    files = null;
                                }
                                catch (Exception ex)
                                {
                                    // A positive code with null files maps to
                                    // MailCreationFailed_048 below.
                                    result = 1;
                                    files = null;
                                }

                                // The same minimum-display padding as the other commands; it runs
                                // after both a success and a captured failure.
                                Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - sw.Elapsed.Ticks) / 10000)));
                                sw.Stop();
                            };

                            // The offset is passed to the wait dialog's placement; only this
                            // command sets one. In WPF coordinates a negative Y moves it upward.
                            this.Messenger.Raise(
                                new WaitMessage
                                {
                                    Text = Message.PleaseWait,
                                    Caption = Label.AppName,
                                    Execute = waitDialogExecute,
                                    PositionOffset = new Vector(0, -165)
                                });

                            // A result of 0 shows no message. The mail program is already open,
                            // and finally only restores the UI.
                            if (result != 0)
                            {
                                // Null files means SavePage returned null or an exception was
                                // caught. result then tells which: -5 is out of memory, -2 is no
                                // mailer, positive is another exception, and the remaining -1 is a
                                // null return from SavePage.
                                if (null == files)
                                {
                                    if (-5 == result)
                                    {
                                        // ページ数増加により OutOfMemoryException 例外が発生した
                                        this.Messenger.RaiseInformationMessage(
                                            Message.Error.FileSaveFailed,
                                            null,
                                            MessageBoxImage.Hand);
                                    }
                                    else if (-2 == result)
                                    {
                                        // メール起動ツールが存在しない
                                        this.Messenger.RaiseInformationMessage(
                                            Message.Error.NotFoundMailer_011,
                                            null,
                                            MessageBoxImage.Hand);
                                    }
                                    else if (0 < result)
                                    {
                                        // メール起動ツールの起動に失敗
                                        this.Messenger.RaiseInformationMessage(
                                            Message.Error.MailCreationFailed_048,
                                            null,
                                            MessageBoxImage.Hand);
                                    }
                                    else
                                    {
                                        // ファイル保存失敗
                                        this.Messenger.RaiseInformationMessage(
                                            Message.Error.ChangeSaveFolder_006,
                                            null,
                                            MessageBoxImage.Hand);
                                    }
                                }
                                else if (0 == files.Length)
                                {
                                    // An empty array with result -1 means no page had anything to
                                    // export, so this is reported as a warning (Exclamation)
                                    // rather than an error.
                                    this.Messenger.RaiseInformationMessage(
                                        Message.Error.NotFoundDrawingObject_005,
                                        null,
                                        MessageBoxImage.Exclamation);
                                }
                                else if (-2 == result)
                                {
                                    // メール起動ツールが存在しない
                                    this.Messenger.RaiseInformationMessage(
                                        Message.Error.NotFoundMailer_011,
                                        null,
                                        MessageBoxImage.Hand);
                                }
                                else
                                {
                                    // メール起動ツールの起動に失敗
                                    this.Messenger.RaiseInformationMessage(
                                        Message.Error.MailCreationFailed_048,
                                        null,
                                        MessageBoxImage.Hand);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Unlike the save commands, an exception outside Execute maps to
                            // ChangeSaveFolder_006 here instead of FileSaveFailed.
                            this.Messenger.RaiseInformationMessage(
                                Message.Error.ChangeSaveFolder_006,
                                null,
                                MessageBoxImage.Hand);
                        }
                        finally
                        {
                            // Called on every exit, including the early return on insufficient
                            // space. The text-save commands call it only after a successful save.
                            _mainForm.MainWindow.SetNextTouchForeground();
                            MainWindowViewModel.IsShowCursor = false;

                            // タッチダウンイベントを抑止状態にして、ほかのイベントを消化できるように
                            _delayIgnoreFalseTimer.Start();

                            _mainForm.ManipulationController.IsShowModalDialog = false;
                            _mainForm.MainWindow.EnableCapturePanel(true);
                            _mainForm.MainWindow.EnableRecorderPanel(true);
                            _mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    },
                    () =>
                    {
                        // メール送信可能条件を記述
                        return true;
                    });
            }
        }

        /// <summary>
        /// Opens the capture dialog. The parameter collection must hold at least two items, and an
        /// optional third item selects the capture sink type.
        /// </summary>
        [ViewModelProperty("ScreenCaptureCommand")]
        public ICommand ScreenCaptureCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // Fewer than two parameters only writes a debug line and returns, with no
                        // auto-grouping and no dialog.
                        if (parameters == null || parameters.Count < 2)
                        {
                            // 渡されたパラメータの数がおかしい
                            Debug.WriteLine("MainWindowViewModel.ScreenCaptureCommand: Error AppPiece.");
                            return;
                        }

                        AutoGroupingObjectDecide(null);

                        ScreenCaptureSinkType? sinkType = null;
                        // With exactly two parameters, sinkType stays null and null is passed to
                        // OpenCaptureDialog. With three, the third item must be a boxed
                        // ScreenCaptureSinkType, or the unboxing cast throws InvalidCastException.
                        if (parameters.Count >= 3)
                        {
                            sinkType = (ScreenCaptureSinkType)parameters[2];
                        }

                        _mainForm.MainWindow.OpenCaptureDialog(sinkType, this.CurrentBoardType);
                    });
            }
        }

        /// <summary>
        /// Opens the recorder dialog, positioned from the pen and menu position passed in the first
        /// two parameters.
        /// </summary>
        [ViewModelProperty("ScreenRecordCommand")]
        public ICommand ScreenRecordCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        if (parameters == null || parameters.Count < 2)
                        {
                            // 渡されたパラメータの数がおかしい
                            Debug.WriteLine("MainWindowViewModel.ScreenRecordCommand: Error AppPiece.");
                            return;
                        }

                        AutoGroupingObjectDecide(null);

                        // Both casts are unboxing conversions, so item 0 must be a PenID and item
                        // 1 a DrawingMenuPosition, or InvalidCastException is thrown.
                        var penID = (PenID)parameters[0];
                        var menuPosition = (DrawingMenuPosition)parameters[1];
                        _mainForm.MainWindow.ShowRecorderDialog(penID, menuPosition);
                    });
            }
        }

        /// <summary>
        /// Opens the education-tools dialog for the current board type once at least two parameters
        /// are supplied.
        /// </summary>
        [ViewModelProperty("EducationToolsCommand")]
        public ICommand EducationToolsCommand
        {
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        // The same two-item gate as the capture and recorder commands. On failure,
                        // a debug line is written and nothing else happens.
                        if (parameters == null || parameters.Count < 2)
                        {
                            // 渡されたパラメータの数がおかしい
                            Debug.WriteLine("MainWindowViewModel.EducationToolsCommand: Error AppPiece.");
                            return;
                        }

                        AutoGroupingObjectDecide(null);
                        _mainForm.MainWindow.OpenEducationToolsDialog(this.CurrentBoardType);
                    });
            }
        }


        // 拡大鏡
        [ViewModelProperty("MagnifierCommand")]
        public ICommand MagnifierCommand
        {
            // The execute and CanExecute delegates share the same one-item check, so the command
            // reports itself unavailable whenever the execute body would return early.
            get
            {
                return new DelegateCommand<CommandParameterCollection>(
                    (parameters) =>
                    {
                        if (parameters == null || parameters.Count < 1)
                        {
                            return;
                        }

                        // The first parameter must be a boxed Rect, which is passed on as the
                        // parent area when the magnifier dialog opens.
                        Rect parentRect = (Rect)parameters[0];

                        AutoGroupingObjectDecide(null);
                        _mainForm.MainWindow.OpenMagnifierDialog(this.CurrentBoardType, parentRect);
                    },
                    (parameters) =>
                    {
                        // A null or empty collection disables the command; any collection with at
                        // least one item enables it.
                        if (parameters == null || parameters.Count < 1)
                        {
                            return false;
                        }
                        return true;
                    });
            }
        }
    }
}
