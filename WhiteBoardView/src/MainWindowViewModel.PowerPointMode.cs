/*
 * Exports, prints and saves the current drawing board, and manages PowerPoint slide-show mode.
 * SavePageWithName renders board pages to bitmaps and writes them as JPEG, PNG or BMP files
 * (through SavePictureFile) or as PDF. PrintPage prints one rendered page. For PowerPoint boards,
 * ShowSelectPowerPointFile and StartPowerPointMode choose a presentation and start its slide show,
 * and RestartPowerPointMode resumes that show or restarts it. ExitPowerPointMode writes the ink
 * into the presentation through SavePowerPoint and then always shuts PowerPoint down.
 * ProjectSaveAction writes the color board to a project file; it and ExitPowerPointMode do their
 * work inside a wait dialog and store any exception to handle after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Project;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Office;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Messaging;
using WpfApplicationFramework;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Service.Application;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;


namespace WhiteBoard.View {
	partial class MainWindowViewModel : ViewModelBase {

		/// <returns>正常に保存できた場合、保存に成功したファイルパスを返す。</returns>
		private string[] SavePageWithName( string filePath, int pageIndex, FileType fileType,
						BitmapSource backImage, Rect? saveBounds = null, bool backImageStretch = true, bool useMagnification = false, System.Drawing.Bitmap shadeImage = null ) {
			// Callers must have a current board; without one this is treated as a call-order error
			// rather than an empty save.
			DrawingBoardViewModel board = CurrentBoard;
			if ( board == null )
				throw new InvalidOperationException();

			// Collects the paths that were actually written, so callers can tell a PDF save that
			// returned false (empty array) from a success.
			var result = new List<string>();

			// 1ページも描画されていない場合、保存しない
			if ( pageIndex < 0 && board.GetDrawingObjectCount() == 0 ) {
				// A negative pageIndex means "all pages"; when no page holds any drawing object
				// there is nothing to export, so no directory is created and no file is written.
				return result.ToArray();
			}

			// Creates the target folder if needed, so that the FileStream and PDF writers below
			// can open the path.
			string dir = Path.GetDirectoryName( filePath );
			if ( !Directory.Exists( dir ) ) {
				Directory.CreateDirectory( dir );
			}

			try {
				// The all-pages export supports PDF only; any other type throws ArgumentException.
				if ( pageIndex < 0 ) {
					if ( fileType == FileType.PDF ) {
						using ( var node = new SavePDFManager() ) {
							for ( int i = 0; i < board.Pages.Count; ++i ) {
								DrawingPageViewModel page = board.Pages[ i ];
								// Pages without drawing objects are skipped, so the PDF's page
								// numbers may differ from the board's page indexes: with pages 0
								// and 2 inked, the PDF has two pages.
								if ( page.DrawingObjects.Count == 0 ) continue;
								BitmapSource src = board.GetBitmap( i, CanvasBounds.Size, backImage, backImageStretch, useMagnification, shadeImage );
								int pi = node.AddNewPage( true );
								node.AddBitmapSource( pi, src );
								// Drops the reference to each rendered page and collects garbage
								// before the next render, so only one full-size bitmap is held at
								// a time.
								src = null;
								GC.Collect();
							}
							if ( node.SaveAllPage( filePath ) ) {
								result.Add( filePath );
							}
							// The pages are cleared after saving, whether or not SaveAllPage
							// succeeded; filePath is added to the result only on success.
							node.ClearPage();
						}
					}
					else {
						throw new ArgumentException( "Invalid file type." );
					}
				}
				else {
					// Renders the single page once; the raster types may crop it and PDF uses it
					// whole.
					BitmapSource img = board.GetBitmap( pageIndex, CanvasBounds.Size, backImage, backImageStretch, useMagnification, shadeImage );
					switch ( fileType ) {
					case FileType.JPEG:
					case FileType.PNG:
					case FileType.BMP:
						// saveBounds applies only to the raster formats; for PDF it is ignored.
						if ( saveBounds != null )
							img = new CroppedBitmap( img, ((Rect)saveBounds).ToInt32Rect() );
						SavePictureFile( img, filePath, fileType );
						result.Add( filePath );
						break;
					case FileType.PDF:
						using ( var node = new SavePDFManager() ) {
							int pi = node.AddNewPage( true );
							node.AddBitmapSource( pi, img );
							if ( node.SaveAllPage( filePath ) ) {
								result.Add( filePath );
							}
							node.ClearPage();
						}
						break;
					default:
						throw new ArgumentException( "Invalid file type." );
					}
				}
			}
			catch ( OutOfMemoryException ) {
				throw;
			}
			catch ( Exception ) {
				throw;
			}
			finally {
				// Runs on both success and failure, so the memory held by large bitmaps is
				// reclaimed before control returns.
				GC.Collect();
				GC.WaitForFullGCComplete();
			}

			// Records the folder for the next save dialog; this runs whenever no exception was
			// thrown, even if a PDF save reported failure.
			if ( !string.IsNullOrEmpty( filePath ) ) {
				LatestOutputDirectory = Path.GetDirectoryName( filePath );
			}

			return result.ToArray();
		}

		private void SavePictureFile( BitmapSource bitmap, string fileName, FileType fileType ) {
			// FileMode.Create replaces an existing file; FileShare.Read lets other readers open it
			// while it is being written.
			using ( var stream = new FileStream( fileName, FileMode.Create, FileAccess.Write, FileShare.Read ) ) {
				BitmapEncoder encoder;
				switch ( fileType ) {
				case FileType.JPEG:
					// Uses maximum JPEG quality with no flip or rotation, so the saved image
					// matches the rendered page.
					encoder = new JpegBitmapEncoder {
						FlipHorizontal = false,
						FlipVertical = false,
						QualityLevel = 100,
						Rotation = Rotation.Rotate0,
					};
					break;
				case FileType.PNG:
					encoder = new PngBitmapEncoder {
						Interlace = PngInterlaceOption.Off,
					};
					break;
				case FileType.BMP:
					encoder = new BmpBitmapEncoder();
					break;
				default:
					throw new ArgumentException( "Invalid file type." );
				}
				// Each file holds exactly one frame, the given bitmap.
				encoder.Frames.Add( BitmapFrame.Create( bitmap ) );
				encoder.Save( stream );
			}
		}

		private bool? PrintPage( int pageIndex, bool useDialog, BitmapSource backScreen ) {
			DrawingBoardViewModel board = CurrentBoard;
			// Returns false with no board; in all other cases the result is whatever PrintPages
			// reports.
			if ( board == null )
				return false;

			bool? ret = null;

			// Dispatcher.Invoke blocks until the delegate finishes, so ret has been assigned when
			// it is returned below.
			Dispatcher.Invoke( new Action( () => {
				using ( var node = new PrintImageManager() ) {
					// Gives the print manager both the form handle and the WPF main window handle,
					// through Win32Window.
					node.FormHandle = _mainForm.Handle;
					node.MainHandle = new Win32Window( _mainForm.MainWindow ).Handle;

					BitmapSource img = board.GetBitmap( pageIndex, CanvasBounds.Size, backScreen );
					var tmpHint = System.Windows.Forms.SystemInformation.ScreenOrientation;
					// AddNewPage gets true when the screen rotation is 0 or 180 degrees and false
					// when it is 90 or 270.
					bool isPortrait = (tmpHint == System.Windows.Forms.ScreenOrientation.Angle0 || tmpHint == System.Windows.Forms.ScreenOrientation.Angle180);
					int pi = node.AddNewPage( isPortrait );
					node.AddBitmapSource( pi, img );

					ret = node.PrintPages( useDialog, "PrintJob" );
				}
			} ) );

			return ret;
		}

		private string ShowSelectPowerPointFile( PowerPointDrawingBoardViewModel board, string fileName, DrawingMenuPosition menuPos ) {
			string filePath = null;

			// PowerPoint must initialize (return 0) before any file list or dialog is used.
			if ( board.InitializePowerPoint() != 0 ) {
				this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.NotFoundSupportPowerPoint_014 );
				return null;
			}

			// fileName selects the source: non-empty means use it as given; an empty string means
			// always show the file dialog; null means ask the PowerPoint control for its file list
			// first.
			if ( !string.IsNullOrEmpty( fileName ) ) {
				filePath = fileName;
			}
			else if ( fileName != null && fileName.Length == 0 ) {
				filePath = SelectPowerPointFile();
			}
			else {
				var list = board.PowerPointControl.GetFileList();
				if ( list == null || list.Length == 0 ) {
					filePath = SelectPowerPointFile();
				}
				else {
					// When PowerPoint reports files, the choice is handed to a selection view
					// through a message, and this call returns null; the chosen file arrives later
					// through another call.
					Messenger.Raise( new OpenPowerPointSelectionMessage( "PowerPoint" ) { BoardType = CurrentBoardType, MenuPosition = menuPos, FileList = new List<string>( list ) } );
					return null;
				}
			}

			if ( string.IsNullOrEmpty( filePath ) ) {
				return null;
			}

			// Only a value containing a path separator is checked on disk; a bare name is returned
			// without the existence check.
			if ( (filePath.IndexOf( '\\' ) != -1) || (filePath.IndexOf( '/' ) != -1) ) {
				if ( !File.Exists( filePath ) ) {
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.FileNotFound_010 );
					return null;
				}
			}

			return filePath;
		}

		private bool StartPowerPointMode( PowerPointDrawingBoardViewModel board, string fileName, DrawingMenuPosition menuPos ) {
			string filePath = null;

			// Clears the old pages before anything can fail, so a failed start leaves the board
			// empty.
			board.Pages.Clear();

			if ( board.InitializePowerPoint() != 0 ) {
				this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.NotFoundSupportPowerPoint_014 );
				return false;
			}

			// Chooses the file by the same three-way rule on fileName as ShowSelectPowerPointFile;
			// here false replaces null as the "not started" result.
			if ( !string.IsNullOrEmpty( fileName ) ) {
				filePath = fileName;
			}
			else if ( fileName != null && fileName.Length == 0 ) {
				filePath = SelectPowerPointFile();
			}
			else {
				var list = board.PowerPointControl.GetFileList();
				if ( list == null || list.Length == 0 ) {
					filePath = SelectPowerPointFile();
				}
				else {
					Messenger.Raise( new OpenPowerPointSelectionMessage( "PowerPoint" ) { BoardType = CurrentBoardType, MenuPosition = menuPos, FileList = new List<string>( list ) } );
					return false;
				}
			}

			if ( string.IsNullOrEmpty( filePath ) ) {
				return false;
			}

			if ( ( filePath.IndexOf( '\\' ) != -1 ) || ( filePath.IndexOf( '/' ) != -1 ) ) {
				if ( !File.Exists( filePath ) ) {
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.FileNotFound_010 );
					return false;
				}
			}

			int ret = 0;
			var startMode = SlideShowStartMode.Normal;
			MessageBoxResult mr;


			// Stores the presentation folder before the show starts, so it is set even when the
			// start fails.
			_initialPPTDirectory = Path.GetDirectoryName( filePath );

			do {
				try {
					// The callback receives the PowerPoint version and the file's read-only and
					// final flags. Returning Cancel stops the start, and returning 0 lets it
					// continue.
					ret = board.StartSlideShow( filePath, startMode, ( version, readOnly, final ) => {
						// Below version 14, a read-only file that is not marked final is refused
						// with an error; a final file falls through to the confirmation below.
						if ( version < 14 ) {
							if ( readOnly && !final ) {
								this.Messenger.RaiseConfirmationMessage( WhiteBoard.View.Resource.String.Message.Error.PowerPointNotWritablePresentation_031, null, MessageBoxButton.OK, MessageBoxImage.Error );
								return (int)SlideShowStartResult.Cancel;
							}
						}

						// 警告して、キャンセルするかの確認.
						if ( readOnly || final ) {
							string msg = string.Format( "{0}\n\n{1}", WhiteBoard.View.Resource.String.Message.AskReadOnlyPresentationOpen2, WhiteBoard.View.Resource.String.Message.Warning.PresentationReadOnly );
							var ret2 = this.Messenger.RaiseConfirmationMessage( msg, null, MessageBoxButton.YesNo, MessageBoxImage.Information );
							if ( ret2 != MessageBoxResult.Yes ) {
								return (int)SlideShowStartResult.Cancel;
							}
						}

						return 0;
					} );
				}
				catch ( Exception ) {
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.SlideShowStartupFailed_015 );
					return false;
				}
				// Only AlreadyStarted loops: the user picks between connecting to the running show
				// and running alone, and StartSlideShow is tried again in that mode. Every other
				// non-zero result ends the method with false.
				if ( ret != 0 ) {
					switch ( ret ) {
					case (int)SlideShowStartResult.AlreadyStarted:
						// すでに起動しているPowerPoint Show に接続しますか？
						mr = this.Messenger.RaiseConfirmationMessage( WhiteBoard.View.Resource.String.Message.Error.SlideShowAlreadyStarted_016, null, MessageBoxButton.YesNo, MessageBoxImage.Question );
						if ( mr == MessageBoxResult.Yes ) {
							startMode = SlideShowStartMode.ConnectOtherSlides;
						}
						else {
							startMode = SlideShowStartMode.OnlyMe;
						}
						break;
					case (int)SlideShowStartResult.Cancel:
						return false;

					case (int)SlideShowStartResult.NotFoundVisibleSlide:
						this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.NotFoundVisibleSlide_030 );
						return false;

					default:
						this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.SlideShowStartupFailed_015 );
						return false;
					}
				}
			} while ( ret != 0 );

			return true;
		}

		private bool RestartPowerPointMode( PowerPointDrawingBoardViewModel board ) {
			bool isEdited;
			bool isDifferentSlide;
			// A true result means the show resumed, and the user is only warned if the
			// presentation was edited meanwhile.
			if ( board.ResumeSlideShow( out isEdited, out isDifferentSlide ) ) {
				if ( isEdited ) {
					// プレゼンテーションが更新されています。
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Warning.PresentationEdited, null, MessageBoxImage.Exclamation );
				}
			}
			else {
				// A different visible slide is reported and ends the restart without tearing down
				// PowerPoint.
				if ( isDifferentSlide ) {
					// 表示スライドが別のスライドに切り替わっています。
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.PowerPointDifferentSlide, null, MessageBoxImage.Exclamation );
					return false;
				}

				// 致命的な状態遷移 [ Diabled mode -> Slide show screen state ]
				string filePath = board.FilePath;
				board.UninitializePowerPoint( true );

				var mr = this.Messenger.RaiseConfirmationMessage( WhiteBoard.View.Resource.String.Message.Error.PowerPointInvalidStateChanged_018, null, MessageBoxButton.YesNo, MessageBoxImage.Exclamation );
				if ( mr != MessageBoxResult.Yes ) {
					return false;
				}

				// The file may have been moved or deleted since the show started, so it is checked
				// before reinitializing.
				if ( !File.Exists( filePath ) ) {
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.FileNotFound_010 );
					return false;
				}

				if ( board.InitializePowerPoint() != 0 ) {
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.SlideShowStartupFailed_015 );
					return false;
				}

				// Restarts always use Normal mode, and the read-only checks are the same as in
				// StartPowerPointMode.
				int ret = board.StartSlideShow( filePath, SlideShowStartMode.Normal, ( version, readOnly, final ) => {
					if ( version < 14 ) {
						if ( readOnly && !final ) {
							this.Messenger.RaiseConfirmationMessage( WhiteBoard.View.Resource.String.Message.Error.PowerPointNotWritablePresentation_031, null, MessageBoxButton.OK, MessageBoxImage.Error );
							return (int)SlideShowStartResult.Cancel;
						}
					}

					// 警告して、キャンセルするかの確認.
					if ( readOnly || final ) {
						string msg = string.Format( "{0}\n\n{1}", WhiteBoard.View.Resource.String.Message.AskReadOnlyPresentationOpen2, WhiteBoard.View.Resource.String.Message.Warning.PresentationReadOnly );
						var ret2 = this.Messenger.RaiseConfirmationMessage( msg, null, MessageBoxButton.YesNo, MessageBoxImage.Information );
						if ( ret2 != MessageBoxResult.Yes ) {
							return (int)SlideShowStartResult.Cancel;
						}
					}

					return 0;
				} );
				// Unlike StartPowerPointMode there is no retry loop; AlreadyStarted falls to the
				// default case and is reported as a startup failure.
				switch ( ret ) {
				case 0:
					break;
				case (int)SlideShowStartResult.Cancel:
					return false;
				case (int)SlideShowStartResult.NotFoundVisibleSlide:
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.NotFoundVisibleSlide_030 );
					return false;
				default:
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.SlideShowStartupFailed_015 );
					return false;
				}
			}

			return true;
		}

		private void ExitPowerPointMode( PowerPointDrawingBoardViewModel board, bool displayMsg = true ) {
			try {
				// Each early return still runs the finally block, so PowerPoint is always
				// uninitialized and the pages cleared; with no ink, a read-only presentation or
				// displayMsg false, the ink is discarded without asking.
				if ( board.GetDrawingObjectCount() == 0 ) {
					return;
				}
				if ( board.IsReadOnlyPresentation ?? false ) {
					return;
				}
				if ( !displayMsg ) {
					return;
				}

				// "修正後のプレゼンテーションを上書き保存しますか？
				var action = new PowerPointFileSaveConfirmationMessage( "PowerPointSave" );
				bool? ret = Messenger.Raise( action );
				if ( ret != true || ( ret == null ) ) {
					return;
				}

				bool isOverWrite = action.IsOverWrite;
				// Overwriting is possible only while the source file still exists; otherwise the
				// user is sent to Save As.
				if ( !File.Exists( board.PowerPointControl.FilePath ) ) {
					isOverWrite = false;
				}

				string saveFilePath = null;
				Exception saveException = null;
				if ( !isOverWrite ) {
					// 標準の保存ファイル名を設定する
					string defaultFolderPath = Path.GetDirectoryName( board.PowerPointControl.FilePath );
					string extension = Path.GetExtension( board.PowerPointControl.FilePath );
					string fileName = Path.GetFileName( board.PowerPointControl.FilePath );
					// A source without an extension gets ".pptx" as the save dialog's filter.
					if ( string.IsNullOrEmpty( extension ) ) {
						extension = ".pptx";
					}

					try {
						saveFilePath = SelectOutputFilePath( WhiteBoard.View.Resource.String.Menu.File.SaveAs, WhiteBoard.View.Resource.String.Word.PPTFile,
							new string[] { extension }, defaultFolderPath, null, fileName );
						if ( saveFilePath == null ) {
							return;
						}
					}
					catch ( Exception ex ) {
						if ( ex is PathTooLongException ) {
							this.Messenger.RaiseInformationMessage( ex.Message );
							return;
						}
					}

					// outputpath variation check
					if ( Path.GetDirectoryName( saveFilePath ).Length > 200 ) {
						this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.FilePathTooLong_022 );
						return;
					}

					defaultFolderPath = Path.GetDirectoryName( saveFilePath );
					if ( !Directory.Exists( defaultFolderPath ) ) {
						Directory.CreateDirectory( defaultFolderPath );
					}
				}

				DrawingPageViewModel page = board.CurrentPage;

				// デフォルトの背景は黒色
				page.PriorityBackgroundColor = System.Windows.Media.Colors.Black;

				// WaitDialog
				Action<object> processing = param => {

					Stopwatch wait = Stopwatch.StartNew();
					try {
						// A null saveFilePath (overwrite chosen) makes SavePowerPoint save in
						// place and return the written path.
						saveFilePath = SavePowerPoint( board.PowerPointControl, board.Pages, saveFilePath, ( saveFilePath != null ) ? false : true );
					}
					catch ( Exception e ) {
						saveException = e;
					}
					// Keeps the wait dialog open for at least WAITDLG_DISPLAY_DURATION:
					// Elapsed.Ticks are 100 ns units and dividing by 10,000 gives milliseconds; if
					// 3,000,000 ticks remain, it sleeps 300 ms, and if the save took longer, Max
					// makes the sleep zero.
					Thread.Sleep( (int)Math.Max( 0, ( WAITDLG_DISPLAY_DURATION - wait.Elapsed.Ticks ) / 10000L ) );
					wait.Stop();
				};

				Messenger.Raise( new WpfApplicationFramework.Messaging.Message.WaitMessage { Text = WhiteBoard.View.Resource.String.Message.PleaseWait, Caption = WhiteBoard.View.Resource.String.Label.AppName, Execute = processing } );

				// The exception from the worker is only reported here; it does not reach the outer
				// catch, so the method returns normally.
				if ( saveException != null ) {
					this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.PowerPointSaveFailed_019 );
				}

				page.PriorityBackgroundColor = null;
			}
			catch ( Exception ) {
				// Any other failure shows the same message and is rethrown after the finally
				// cleanup.
				this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.PowerPointSaveFailed_019 );
				throw;
			}
			finally {
				board.UninitializePowerPoint( true );
				board.Pages.Clear();

				_mainForm.SetForeground();
			}
		}

		private bool ProjectSaveAction( string projFilePath, string saveDefaultFileName = null ) {
			try {
				long destSize = 0;
				// Estimates the space the project needs: 100 KB per page plus 512,000 bytes per
				// image. Three pages with two images give 3×102,400 + 2×512,000 = 1,331,200 bytes,
				// which are passed to the folder check.
				foreach ( var x in GetDrawingBoard( WhiteBoard.Model.DrawingObject.DrawingBoardType.Color ).Pages ) {
					destSize += 100L * 1024L; // min file size
					destSize += x.GetImageObjectCount() * 512000L;     // image 512KB max
				}


				// Without a path, the user picks one in a dialog that starts in
				// LatestOutputDirectory; cancelling returns false.
				if ( string.IsNullOrEmpty( projFilePath ) ) {
					try {
						var saveFilePath = SelectOutputFilePath( WhiteBoard.View.Resource.String.Menu.File.SaveAsProject, WhiteBoard.View.Resource.String.Word.ProjectFile,
							new string[] { ".wbpx" }, LatestOutputDirectory, null, saveDefaultFileName );
						if ( saveFilePath == null ) {
							return false;
						}

						projFilePath = saveFilePath;
					}
					catch ( Exception ex ) {
						if ( ex is PathTooLongException ) {
							this.Messenger.RaiseInformationMessage( ex.Message );
							return false;
						}
					}

					// project path variation check(プロジェクトファイル名が小さいということは無いのでチェックしない)
					if ( Path.GetDirectoryName( projFilePath ).Length > 200 ) {
						this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.FilePathTooLong_022 );
						return false;
					}

				}

				// Fails when no path was obtained, or when CheckDocumentDirectoryPath rejects the
				// folder for the estimated size.
				if ( projFilePath == null || !CheckDocumentDirectoryPath( Path.GetDirectoryName( projFilePath ), destSize ) ) {
					return false;
				}

				var model = AppService.GetModel<ApplicationModel>( "WhiteBoard.Model.ApplicationModel" );
				var board = model.GetDrawingBoard( WhiteBoard.Model.DrawingObject.DrawingBoardType.Color );

				// The project stores the primary screen size, the CUD or Standard style and the
				// color board taken from the application model.
				var project = new WhiteBoardProject2 {
					DisplayResolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size,
					Style = IsCudEnabled ? ProjectStyle.CUD : ProjectStyle.Standard,
					DrawingBoards = { board },
				};


				Exception saveException = null;
				// WaitDialog
				Action<object> processing = param => {
					Stopwatch wait = Stopwatch.StartNew();
					try {
						// ProjectFilePath and LatestOutputDirectory are updated only after Save
						// returns without throwing.
						project.Save( projFilePath );
						ProjectFilePath = projFilePath;
						LatestOutputDirectory = System.IO.Path.GetDirectoryName( projFilePath );
					}
					catch ( Exception e ) {
						saveException = e;
					}
					Thread.Sleep( (int)Math.Max( 0, ( WAITDLG_DISPLAY_DURATION - wait.Elapsed.Ticks ) / 10000L ) );
					wait.Stop();
				};

				Messenger.Raise( new WpfApplicationFramework.Messaging.Message.WaitMessage { Text = WhiteBoard.View.Resource.String.Message.PleaseWait, Caption = WhiteBoard.View.Resource.String.Label.AppName, Execute = processing } );

				// Rethrows the worker's exception outside the wait dialog, so the catch below
				// reports it and returns false.
				if ( saveException != null ) {
					throw saveException;
				}

				_mainForm.MainWindow.SetNextTouchForeground();

				return true;
			}
			catch ( Exception ) {
				this.Messenger.RaiseInformationMessage( WhiteBoard.View.Resource.String.Message.Error.ChangeSaveFolder_006 );
				return false;
			}
		}

		private string SavePowerPoint( PowerPointControl pptControl, DrawingPageViewModelCollection pages, string strPath, bool overwrite ) {
			if ( pptControl == null )
				return null;

			int ret = 0;
			// Ends the slide show before shapes are added and the file is saved.
			pptControl.ExitSlideShow();
			for ( int i = 0; i < pages.Count; ++i ) {
				DrawingPageViewModel page = pages[ i ];
				foreach ( DrawingObjectViewModel drawObj in page.DrawingObjects ) {
					// Faded objects are not written to the presentation.
					if ( drawObj.IsFade )
						continue;
					DrawingObjectGroupViewModel group = drawObj as DrawingObjectGroupViewModel;
					if ( group != null ) {
						try {
							// Holds the group's reader lock (-1 means wait without timeout) while
							// its children are read, and releases it in finally even if saving a
							// child throws.
							group.DrawingObjectsRWLock.AcquireReaderLock( -1 );
							string[] savedShapeNames = new string[ group.DrawingObjects.Count ];
							for ( int j = 0; j < group.DrawingObjects.Count; ++j ) {
								savedShapeNames[ j ] = SavePowerPoint( pptControl, group.DrawingObjects[ j ], i );
							}
							// Children are saved with the page index, but grouping needs the
							// absolute slide index, so the index is converted first.
							int slideIndex = pptControl.ToAbsoluteSlideIndex( i );
							pptControl.GroupShapes( slideIndex, savedShapeNames, group.RotationAngle );
						}
						finally {
							group.DrawingObjectsRWLock.ReleaseReaderLock();
						}
					}
					else {
						SavePowerPoint( pptControl, drawObj, i );
					}
				}
			}

			// Without a path, the out overload saves and reports the path it wrote to; with a
			// path, the file is saved there. Any non-zero code becomes a
			// PowerPointControlException.
			ret = (strPath == null) ? pptControl.SaveFile( (overwrite) ? null : strPath, out strPath ) : pptControl.SaveFile( strPath );
			if ( ret != 0 ) {
				throw new PowerPointControlException( "File save failed.", ret );
			}

			return strPath;
		}

		private string SavePowerPoint( PowerPointControl pptControl, DrawingObjectViewModel drawObj, int pageIndex ) {
			// Saves one object on the given page through the four-argument overload with null as
			// the last argument, and returns that overload's result; the group branch above
			// collects these results as shape names.
			return SavePowerPoint( pptControl, drawObj, pageIndex, null );
		}
	}
}
