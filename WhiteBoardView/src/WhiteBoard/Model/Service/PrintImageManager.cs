/*
 * Prints the stored page images through WPF. PrintPages copies its arguments into fields and runs
 * _PrintPages on a new STA thread. It keeps calling DoEvents until that thread ends, then returns
 * the result field the thread left: null when the dialog is cancelled, false on failure, true
 * otherwise. _PrintPages either shows a PrintDialog or uses the local default printer, builds a
 * FixedDocument from each page's JPEG files with CreateDocuments, and sends it to the queue. While
 * a dialog may be on screen, a one-second timer enumerates windows and raises visible, titled
 * windows owned by this process or by a splwow64 process, other than FormHandle and MainHandle, to
 * topmost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.IO;
using System.Printing;

using WhiteBoard.Model.Utility;

namespace WhiteBoard.Model.Service
{
    /// <summary>
    /// プリント用ページ画像の管理クラスの定義
    /// <summary>
    class PrintImageManager : PageImageManager
    {
        /// <summary>
        /// Created in the constructor. _PrintPages starts it around the dialog and XPS printing,
        /// and the tick stops it once it has raised a window.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dlgChkTimer;

        /// <summary>
        /// EnumWindows calls the delegate for each top-level window until the delegate returns 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "EnumWindows")]
        private static extern int EnumWindows(EnumWindowsDelegate lpEnumFunc, int lParam);
        // 列挙コールバック関数の定義
        private delegate int EnumWindowsDelegate(IntPtr hWnd, int lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        private static extern int IsWindowVisible(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowText", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// Gives the ID of the process that created the window; it is used below to pick out print
        /// windows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        /// <summary>
        /// プリント処理ダイアログ表示時のHWND取得
        /// （プロパティダイアログ）
        /// <summary>
        internal IntPtr FormHandle { get; set; }
        /// <summary>
        /// プリント処理ダイアログ表示時のHWND取得
        /// （親ウィンドウ：MainWindow）
        /// <summary>
        internal IntPtr MainHandle { get; set; }

        /// <summary>
        /// Timer時処理
        /// <summary>
        private void dlgChkTimer_Tick(object sender, EventArgs e)
        {
            // ウィンドウ一覧を列挙する
            EnumWindows(delegate(IntPtr hWnd, int lParam)
            {
                // ウィンドウのキャプションを取得する
                System.Text.StringBuilder windowTitle = new System.Text.StringBuilder(4132);
                // 不可視のウィンドウやキャプションのないウィンドウは無視する
                if (IsWindowVisible(hWnd) != 0 && GetWindowText(hWnd, windowTitle, windowTitle.Capacity) != 0)
                {
                    // ウィンドウのキャプション表示
                    windowTitle.ToString();

                    bool bSystemProcess = false;
                    int updid = -1;
                    GetWindowThreadProcessId(hWnd, out updid);

                    // ウインドウのプロセス名を取得
                    System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                    // Processes named splwow64 are queried for each visible titled window, and a
                    // window belonging to any of them also counts as a print window.
                    System.Diagnostics.Process[] splWow64Procs = System.Diagnostics.Process.GetProcessesByName("splwow64");

                    if (updid == currentProcess.Id )
                    {
                        // プリントのウィンドウの場合
                        bSystemProcess = true;
                    }
                    else if (splWow64Procs != null && splWow64Procs.Length > 0)
                    {
                        // プロセス名を比較する
                        foreach (System.Diagnostics.Process item in splWow64Procs)
                        {
                            if (updid == item.Id)
                            {
                                // プリントのウィンドウの場合
                                bSystemProcess = true;
                                break;
                            }
                        }
                    }


                    // Windows set in FormHandle and MainHandle are excluded. Any other match is
                    // made topmost and the timer is stopped, but the enumeration goes on, so
                    // further matches in the same pass are raised too.
                    if (bSystemProcess == true && (IntPtr)FormHandle != hWnd && (IntPtr)MainHandle != hWnd )
                    {
                        // SWP_NOMOVE and SWP_NOSIZE make the zero position and size ignored, so
                        // only the z-order changes.
                        PInvokeUtil.SetWindowPos( hWnd, PInvokeUtil.HWND_TOPMOST, 0/*X1*/, 0/*Y1*/, 0/*X2*/, 0/*Y2*/, PInvokeUtil.SWP_NOMOVE | PInvokeUtil.SWP_NOSIZE);
                        dlgChkTimer.Stop();
                    }

                }
                // Returning nonzero lets EnumWindows continue with the next window.
                return (1);
            }, 0);
        }


        /// <summary>
        /// Result handed from the print thread to PrintPages: null for a cancelled dialog, false
        /// for failure, true for success.
        /// </summary>
        private System.Nullable<bool> _threadResult = null;
        /// <summary>
        /// Job name handed to the print thread. It becomes both the document name and the print job
        /// name.
        /// </summary>
        private string _threadJobName = "";

        public PrintImageManager()
        {
            // タイマー生成
            this.dlgChkTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
            this.dlgChkTimer.Tick += new EventHandler(dlgChkTimer_Tick);
            // Once started, it ticks every second at Normal priority. A DispatcherTimer delivers
            // ticks through the dispatcher of the thread that constructs it.
            this.dlgChkTimer.Interval = TimeSpan.FromMilliseconds(1000.0);
        }

        /// <summary>
        /// ページ画像に印刷用BitmapSourceを追加する
        /// <summary>
        /// <param name="pageIndex">ページインデックス</param>
        /// <param name="src">BitmapSource</param>
        public override bool AddBitmapSource(Int32 pageIndex, BitmapSource src)
        {

            // _pageImageList comes from the base class; without it nothing can be added.
            if (_pageImageList == null)
            {
                return (false);
            }

            bool result = true;

            try
            {
                // An out-of-range index or any exception from the JPEG conversion is caught and
                // reported as false.
                result = _pageImageList[pageIndex].AddBitmapSourceToJpeg(src);
            }
            catch (Exception)
            {
                result = false;
            }

            return (result);
        }

        // PrintDialog専用、Threadで印刷処理
        public bool? PrintPages(bool useDialog, string jobName)
        {
            // パラメータセット（スレッドで値を返せないのでThreaddメソッドはvoidにして↑のローカル変数に戻り値を入れておく）
            _threadUseDialog = useDialog;
            // Overwritten on every call; _PrintPages copies them into locals first thing.
            _threadJobName = jobName;

            Thread thread = new Thread(_PrintPages);
            // WPF print dialogs and visuals such as FixedPage need a single-threaded apartment
            // thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Join(0) only polls. DoEvents runs between polls until the print thread finishes.
            while (!thread.Join(0))
            {
                WpfApplicationFramework.Helper.NativeMethodsHelper.DoEvents();
            }

            // Read after the thread has ended, so it holds the value set by this run.
            return _threadResult;
        }
        // Thread実行部分メソッド
        bool _threadUseDialog = false;
        /// <summary>
        /// Every exit sets _threadResult. Early returns set null or false; otherwise the final
        /// assignment stores true, or the false set by the catch.
        /// </summary>
        void _PrintPages()
        {
            bool result = true;
            bool useDialog = _threadUseDialog;
            string jobName = _threadJobName;
            LocalPrintServer localPrinterServer = null;
            PrintQueueCollection printQueues = null;
            PrintQueue printQueue = null;

            try
            {
                if (useDialog)
                {
                    // 印刷ダイアログによる印刷

                    System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();
                    // No page range can be chosen, so every page in the document is printed.
                    printDlg.UserPageRangeEnabled = false;

                    // Started before ShowDialog, which blocks this thread until the user closes
                    // the dialog.
                    dlgChkTimer.Start();
                    
                    System.Nullable<bool> dialogResult = printDlg.ShowDialog();

                    // A null or false result counts as cancel: the timer stops and the result is
                    // null rather than false.
                    if (!(dialogResult.GetValueOrDefault()) || dialogResult.HasValue == false)
                    {
                        dlgChkTimer.Stop();
                        this._threadResult = null;
                        return;
                    }
                    else
                    {
                        dlgChkTimer.Stop();
                    }

                    // Falls back to the queue's default ticket when there is no user ticket; with
                    // neither, printing fails.
                    PrintTicket printTicket = printDlg.PrintQueue.UserPrintTicket;

                    if (printTicket == null)
                    {
                        printTicket = printDlg.PrintQueue.DefaultPrintTicket;
                    }
                    if (printTicket == null)
                    {
                        this._threadResult = false;
                        return;
                    }

                    PrintCapabilities printCapabilities = printDlg.PrintQueue.GetPrintCapabilities();
                    if (printCapabilities == null)
                    {
                        this._threadResult = false;
                        return;
                    }

                    double originWidth = 0;
                    double originHeight = 0;
                    // Origins default to 0, so without an imageable area the image fills the whole
                    // page.
                    if (printCapabilities.PageImageableArea != null)
                    {
                        originWidth = printCapabilities.PageImageableArea.OriginWidth;
                        originHeight = printCapabilities.PageImageableArea.OriginHeight;
                    }

                    // Page size comes from the dialog's printable area. The false argument means
                    // landscape pages are not rotated.
                    System.Windows.Documents.FixedDocument doc = this.CreateDocuments(printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight, originWidth, originHeight, false);

                    if (doc != null)
                    {
                        doc.Name = jobName;

                        DocumentPaginator paginator = doc.DocumentPaginator;

                        // Case-insensitive match on the queue name. For this queue the timer also
                        // runs during PrintDocument and is stopped after it returns.
                        if (printDlg.PrintQueue != null &&
                            !string.IsNullOrEmpty(printDlg.PrintQueue.FullName) &&
                            string.Compare(printDlg.PrintQueue.FullName, "Microsoft XPS Document Writer", true) == 0)
                        {
                            // XPSの場合には、プリントダイアログ表示も遅延して動作するようでこれを抑止する
                            dlgChkTimer.Start();

                            printDlg.PrintDocument(paginator, jobName);

                            dlgChkTimer.Stop();
                        }
                        else
                        {
                            printDlg.PrintDocument(paginator, jobName);
                        }
                        
                    }
                }
                else
                {
                    // 代表プリンターによる印刷

                    localPrinterServer = new LocalPrintServer();
                    // An empty queue list fails before the default queue is consulted.
                    printQueues = localPrinterServer.GetPrintQueues();
                    if (printQueues.Count() == 0)
                    {
                        this._threadResult = false;
                        return;
                    }

                    printQueue = localPrinterServer.DefaultPrintQueue;
                    if (printQueue == null)
                    {
                        this._threadResult = false;
                        return;
                    }

                    PrintTicket printTicket = printQueue.UserPrintTicket;
                    if (printTicket == null)
                    {
                        printTicket = printQueue.DefaultPrintTicket;
                    }
                    if (printTicket == null)
                    {
                        this._threadResult = false;
                        return;
                    }

                    PrintCapabilities printCapabilities = printQueue.GetPrintCapabilities();
                    if (printCapabilities == null)
                    {
                        this._threadResult = false;
                        return;
                    }

                    double originWidth = 0;
                    double originHeight = 0;
                    // Fallback page size of 21 x 29.7 cm in 1/96 inch units: 21 * 96 / 2.54 ≈
                    // 793.7 and 29.7 * 96 / 2.54 ≈ 1122.5.
                    double canvasWidth = 21.0 * 96 / 2.54;
                    double canvasHeight = 29.7 * 96 / 2.54;

                    // The ticket's media size replaces the fallback only when both dimensions are
                    // present and positive.
                    if (printTicket.PageMediaSize.Width != null && printTicket.PageMediaSize.Width > 0 &&
                         printTicket.PageMediaSize.Height != null && printTicket.PageMediaSize.Height > 0)
                    {
                        canvasWidth = (double)printTicket.PageMediaSize.Width;
                        canvasHeight = (double)printTicket.PageMediaSize.Height;
                    }

                    if (printCapabilities.PageImageableArea != null)
                    {
                        originWidth = printCapabilities.PageImageableArea.OriginWidth;
                        originHeight = printCapabilities.PageImageableArea.OriginHeight;
                    }


                    System.Windows.Documents.FixedDocument doc = this.CreateDocuments(canvasWidth, canvasHeight, originWidth, originHeight, false);

                    if (doc != null)
                    {
                        doc.Name = jobName;

                        DocumentPaginator paginator = doc.DocumentPaginator;

                        // A PrintDialog is created only to send the document to the default queue
                        // with its ticket; it is never shown.
                        PrintDialog printDlg = new PrintDialog();
                        printDlg.PrintQueue = printQueue;
                        printDlg.PrintTicket = printTicket;

                        if (!string.IsNullOrEmpty(printDlg.PrintQueue.FullName) &&
                            string.Compare(printDlg.PrintQueue.FullName, "Microsoft XPS Document Writer", true) == 0)
                        {
                            // XPSの場合には、プリントダイアログ表示も遅延して動作するようでこれを抑止する
                            dlgChkTimer.Start();

                            printDlg.PrintDocument(paginator, jobName);

                            dlgChkTimer.Stop();
                        }
                        else
                        {
                            printDlg.PrintDocument(paginator, jobName);
                        }

                    }
                }
            }
            catch (Exception)
            {
                // Stops the timer in case the exception came while it was running, and marks the
                // run as failed.
                dlgChkTimer.Stop();
                result = false;
            }
            finally
            {
                // Disposes the print server objects, which only the default-printer branch
                // creates.
                if (printQueue != null) printQueue.Dispose();
                if (printQueues != null) printQueues.Dispose();
                if (localPrinterServer != null) localPrinterServer.Dispose();
            }

            this._threadResult = result;
        }


        /// <summary>
        /// ページ画像のデータから印刷ドキュメントを作成する
        /// <summary>
        private FixedDocument CreateDocuments(double extentWidth, double extentHeight, double originWidth, double originHeight, bool chkLandscape)
        {
            FixedDocument doc = new FixedDocument();

            // Any exception, such as a missing JPEG file, propagates to the caller; _PrintPages
            // catches it and reports false.
            try
            {

                // Every page gets the same size, the extent passed in.
                doc.DocumentPaginator.PageSize = new Size(extentWidth, extentHeight);

                // One FixedPage per page image entry, in list order.
                foreach (PageImageInfo pageImageInfo in _pageImageList)
                {

                    PageContent page = new PageContent();
                    FixedPage fixedPage = new FixedPage();

                    page.Width = extentWidth;
                    page.Height = extentHeight;
                    fixedPage.Width = extentWidth;
                    fixedPage.Height = extentHeight;

                    // All JPEGs of one page are placed at the same origin and size, so later ones
                    // are drawn over earlier ones.
                    foreach (string jpegFile in pageImageInfo.JpegFileList)
                    {
                        BitmapImage image = new BitmapImage();

                        using (FileStream source = new FileStream(jpegFile, FileMode.Open, FileAccess.Read))
                        {
                            image.BeginInit();
                            // OnLoad reads the whole image during EndInit, so the file stream can
                            // be closed when the using block ends.
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.StreamSource = source;
                            image.EndInit();
                        }

                        TransformedBitmap transformBmp = new TransformedBitmap();
                        transformBmp.BeginInit();

                        transformBmp.Source = image;

                        bool isLandscape = pageImageInfo.IsLandscape;
                        // Rotates by 90 degrees only for a landscape page when chkLandscape is
                        // set; both callers pass false.
                        if (isLandscape && chkLandscape)
                        {
                            transformBmp.Transform = new RotateTransform(90);
                        }
                        transformBmp.EndInit();

                        System.Windows.Controls.Image image2 = new System.Windows.Controls.Image();
                        // The image box is the extent minus the origin margin on both sides: a
                        // width of 816 with an origin of 24 gives 768. Uniform stretch keeps the
                        // aspect ratio inside that box.
                        image2.Width = (extentWidth - originWidth * 2);
                        image2.Height = (extentHeight - originHeight * 2);
                        image2.Stretch = Stretch.Uniform;
                        image2.Visibility = System.Windows.Visibility.Visible;
                        image2.Source = transformBmp;

                        FixedPage.SetTop(image2, originHeight);
                        FixedPage.SetLeft(image2, originWidth);

                        fixedPage.Children.Add(image2);
                        fixedPage.UpdateLayout();
                    }
                    ((System.Windows.Markup.IAddChild)page).AddChild(fixedPage);
                    doc.Pages.Add(page);
                }
            }
            catch (Exception)
            {
                doc = null;
                throw;
            }

            return (doc);
        }

        /// <summary>
        /// プリントキューから任意項目を取得
        /// <summary>
        private object GetPrintQueueDinamicProperty(PrintQueue que, string propname)
        {
            object od = null;
            object PropertiesCollection = que.PropertiesCollection;

            // Linear search by property name. Returns the first match's Value, or null when
            // nothing matches.
            foreach (System.Collections.DictionaryEntry item in que.PropertiesCollection)
            {
                System.Printing.IndexedProperties.PrintProperty prop = (System.Printing.IndexedProperties.PrintProperty)item.Value;
                if (prop.Name == propname)
                {
                    od = prop.Value;
                    break;
                }
            }

            return od;
            
        }
    }
}
