/*
 * Handles commands for the main window view model: changing a pen's thickness, resetting the color
 * board to an empty project, loading a project file, and mirroring the thumbnail list's view type
 * onto the current board. Reset and load follow the same sequence. They block pen, keyboard and
 * side-panel input, force-complete any drawing, selection, scroll or region capture in progress,
 * ungroup auto-grouped objects, stop thumbnail updates and offer to save. Then they rebuild the
 * boards and raise property changes so the bindings refresh. Their finally blocks undo the
 * blocking and start _delayIgnoreFalseTimer. A mismatch between the CUD setting and the project
 * leads to a message and AppExitCommand with true.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Project;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Messaging;
using WhiteBoard.View.Resource.String;
using WpfApplicationFramework;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.Messaging.Message.IO;
using WpfApplicationFramework.Service.Application;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
	partial class MainWindowViewModel : ViewModelBase
	{
		#region Static fields

		/// <summary>
		/// Static, so every instance of this view model shares the cursor-visibility state; both
		/// start as shown.
		/// </summary>
		private static bool _isPrevShowCursor = true;
		private static bool _isShowCursor = true;

		#endregion Static fields

		#region Export file

		/// <summary>
		/// Unknown is the first member, so it is the default value (0) of an unset FileType.
		/// </summary>
		private enum FileType
		{
			Unknown,
			JPEG,
			PNG,
			BMP,
			PDF,
		}

		#endregion Export file

		#region Methods

		#region ThicknessChange

		/// <summary>
		/// Expects at least six parameters in a fixed order: pen id, menu position, thickness,
		/// second thickness, eraser thickness and an eraser flag. A null or shorter collection
		/// makes this a no-op. An invalid cast from a wrong type in any slot would throw.
		/// </summary>
		private void OnThicknessChange(CommandParameterCollection parameters)
		{
			if (parameters == null || parameters.Count < 6)
				return;

			PenID penId = (PenID)parameters[0];
			DrawingMenuPosition ignoreMenuPosition = (DrawingMenuPosition)parameters[1];
			double oldThickness = (double)parameters[2];
			double oldThickness2 = (double)parameters[3];
			double erasorThickness = (double)parameters[4];
			bool isEraserThickness = (bool)parameters[5];

		    // Text-insert pens carry no thickness, so the command stops here before any ungrouping
		    // or state change.
		    PenInfo pen = this.Pens.GetPen(penId);
		    if (pen.Tool == DrawingTool.TextInsert)
		        return;

            // 太さを更新する前に前のペン・消しゴムが持つグループされた図形のグループ化を解除
            AutoGroupingObjectDecide();

			// An eraser-thickness change only sets EraserThickness2 and leaves the current tool as
			// it is, so the marker switch below is skipped.
			if (isEraserThickness)
			    pen.EraserThickness2 = erasorThickness;
			else
			{
				// Select, scroll and region capture have no stroke width to change. The pen is
				// first switched to Marker through DrawingToolChangeCommand, and the checks below
				// re-read pen.Tool after that command has run.
				if (pen.Tool == DrawingTool.Select || pen.Tool == DrawingTool.Scroll || pen.Tool == DrawingTool.RegionCapture)	// 選択モード/スクロールモードの場合はマーカーモードに移行する
				{
					CommandParameterCollection drawingToolParameters = new CommandParameterCollection();
					drawingToolParameters.Add(penId);
					drawingToolParameters.Add(DrawingMenuPosition.None);
					drawingToolParameters.Add(DrawingTool.Marker);
					this.DrawingToolChangeCommand.Execute(drawingToolParameters);
				}

				if (pen.Tool == DrawingTool.Eraser)
					pen.EraserThickness = erasorThickness;
				else if (pen.Tool == DrawingTool.Marker || pen.Tool == DrawingTool.HLMarker)
					((StrokeDrawingAttribute)pen.DrawingAttribute).Thickness2 = oldThickness2;
				else if (pen.Tool == DrawingTool.Shape)
				{
					// The cast follows ShapeType, so only line, rectangle, ellipse and triangle
					// get a second thickness. Other shape types keep theirs.
					if (pen.ShapeType == ShapeType.Line)
						((LineDrawingAttribute)pen.DrawingAttribute).Thickness2 = oldThickness2;
					else if (pen.ShapeType == ShapeType.Rectangle)
						((RectangleDrawingAttribute)pen.DrawingAttribute).Thickness2 = oldThickness2;
					else if (pen.ShapeType == ShapeType.Ellipse)
						((EllipseDrawingAttribute)pen.DrawingAttribute).Thickness2 = oldThickness2;
					else if (pen.ShapeType == ShapeType.Triangle)
						((TriangleDrawingAttribute)pen.DrawingAttribute).Thickness2 = oldThickness2;
				}

				// The main thickness is applied to every non-eraser-flag case, including the
				// eraser tool, whenever the pen has a drawing attribute.
				if(pen.DrawingAttribute != null)
					pen.DrawingAttribute.Thickness = oldThickness;
			}
			// A fresh DrawingToolInfo is built from the pen, and the property change is raised so
			// bound menus show the new values.
			this.ActiveDrawingTool = new DrawingToolInfo(pen);

			this.RaisePropertyChanged(() => this.ActiveDrawingTool);
			
			// With gestures enabled, a thickness change on a touch pen also deselects every object
			// selected by that pen.
			if (pen.Id.IsTouch && SettingModel.UserProperties.Gesture.IsEnabled)
			    this.Messenger.Raise(new DrawingObjectAllUnselectMessage(pen.Id));

			this.TouchCommandRecursiveCall(penId, this.ThicknessChangeCommand, parameters);
		}

		#endregion ThicknessChange

		#region DrawingToolReset

		/// <summary>
		/// Only acts on the color board. It replaces the project with a single empty page and keeps
		/// the window's layout.
		/// </summary>
		private void OnDrawingToolReset()
		{
			if (this.CurrentBoardType != DrawingBoardType.Color)
				return;

			// These two flags are not cleared in this method; the finally block starts
			// _delayIgnoreFalseTimer instead of resetting them.
			this.IgnorePenTouch = true;
			this.IgnoreKeyboardShortCut = true;
			IsShowCursor = true;
			this._mainForm.MainWindow.EnableCapturePanel(false);
			this._mainForm.MainWindow.EnableRecorderPanel(false);
			this._mainForm.MainWindow.EnableEducationToolsPanel(false);

			try
			{
				// Set for the whole operation and cleared in finally, which also runs on each
				// early return below.
				this._mainForm.ManipulationController.IsShowModalDialog = true;

				// Finishes every in-progress interaction before the pages are discarded, so
				// nothing half-drawn remains afterwards.
				this.Messenger.Raise(new ForceCompleteDrawingObjectMessage());
				this.Messenger.Raise(new ForceCompleteSelectionMessage());
				this._mainForm.MainWindow.CancelMenuTouchDown();
				this._mainForm.ForceCompleteScroll();
				this._mainForm.CancelRegionCapture();

				this.AutoGroupingObjectDecide();

				this.PageThumbnailListViewModel.StopUpdateThumbnail();

                // The running CUD mode differs from the saved setting. The user is told to
                // restart, the app exits, and the reset is abandoned.
                if (this.IsCudEnabled != SettingModel.UserProperties.General.IsCudEnabled)
                {
                    this.Messenger.RaiseConfirmationMessage(this.IsCudEnabled ? Message.AskAppRestartToReturnCudDisabled : Message.AskAppRestartToReturnCudEnabled, default(string), MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                    this.AppExitCommand.Execute(new CommandParameterCollection(new[] { true }));
                    return;
                }

				// A board of another type under the Color key ends the reset silently, though
				// finally still restores the UI.
				ColorDrawingBoardViewModel colorDrawingBoardVM = this._boards[DrawingBoardType.Color] as ColorDrawingBoardViewModel;
				if (colorDrawingBoardVM == null)
					return;
				
				// 保存するかどうかの確認
				if (colorDrawingBoardVM.GetDrawingObjectCount() > 0)
				{
					// No is the default. Yes saves to the current path, and a failed save cancels
					// the reset. Cancel also stops it, while No discards the drawing.
					MessageBoxResult returnValue = this.Messenger.RaiseConfirmationMessage(Message.AskSave,default(string), MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.No);
					if (returnValue == MessageBoxResult.Yes)
					{
						if (!this.ProjectSaveAction(this.ProjectFilePath))
							return;
					}
					else if (returnValue == MessageBoxResult.Cancel)
						return;
				}

				WhiteBoardProject2 project = new WhiteBoardProject2
				                             {
				                                 TemporaryDirectoryPath = ApplicationModel.ProjectTemporaryDirectoryPath
				                             };

			    ApplicationModel applicationModel = this.AppService.GetModel<ApplicationModel>("WhiteBoard.Model.ApplicationModel");
				
				// 画像データを全て破棄
				foreach (DrawingPageViewModel pageVM in colorDrawingBoardVM.Pages)
				    pageVM.UnloadAllImages();

				// 現在表示しているページの破棄処理
				this.CurrentBoard.CurrentPage.ClearDrawingObject(false);

				// 再描画
				this.Messenger.Raise(new DrawingViewUpdateMessage());

				// コレクションクリア -> ページ追加
				colorDrawingBoardVM.Pages.Clear();
				// The page list was just cleared, so page 0 is requested on an empty board. The
				// loaded image size goes back to 0 because every image was unloaded above.
				colorDrawingBoardVM.TransitionPage(0, true);
				colorDrawingBoardVM.LoadedImageDataSize = 0;

				// Clearing the path detaches the board from the file it was last saved to or
				// loaded from.
				this.ProjectFilePath = null;

				// バインディングの更新
				this.RaisePropertyChanged(() => this.Boards);
				this.RaisePropertyChanged(() => this.CurrentBoardType);
				this.RaisePropertyChanged(() => this.CurrentBoard);

				// Collects right after images and pages were dropped so their memory is reclaimed
				// before the UI refreshes.
				GC.Collect();
				GC.WaitForPendingFinalizers();

				//画面更新の依頼
				this.Messenger.Raise(new MenuButtonStateUpdateMessage("PageTransition"));
				this.Messenger.Raise(new MenuButtonStateUpdateMessage("Zoom"));
				this.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));

				// Thumbnails are rebuilt only in the Normal view type.
				if (this.PageThumbnailListViewModel.ViewType == PageThumbnailViewType.Normal)
					this.PageThumbnailListViewModel.UpdateThumbnails(true);
			}
			catch (Exception ex)
			{
				// Any failure is shown with the exception's own text, and the finally block still
				// re-enables the UI.
				this.Messenger.RaiseInformationMessage(ex.Message, default(string), MessageBoxImage.Error);
			}
			finally
			{
				GC.Collect();
				GC.WaitForPendingFinalizers();
				IsShowCursor = false;
				this._mainForm.ManipulationController.IsShowModalDialog = false;
				this._delayIgnoreFalseTimer.Start();
				this._mainForm.MainWindow.EnableCapturePanel(true);
				this._mainForm.MainWindow.EnableRecorderPanel(true);
				this._mainForm.MainWindow.EnableEducationToolsPanel(true);
			}
		}

		#endregion DrawingToolReset

		#region ProjectLoad

		/// <summary>
		/// The optional third parameter is a project path. When it is absent or empty, a file
		/// dialog asks for one. The collection itself must not be null because Count is read first.
		/// </summary>
		private void OnProjectLoad(CommandParameterCollection parameters)
		{
			string projFilePath = (parameters.Count >= 3 ? (string)parameters[2] : null);

			// Loading is allowed from the color and desktop boards only.
			if (this.CurrentBoardType != DrawingBoardType.Color && this.CurrentBoardType != DrawingBoardType.Desktop)
				return;

			this.IgnorePenTouch = true;
			this.IgnoreKeyboardShortCut = true;
			IsShowCursor = true;
			this._mainForm.MainWindow.EnableCapturePanel(false);
			this._mainForm.MainWindow.EnableRecorderPanel(false);
			this._mainForm.MainWindow.EnableEducationToolsPanel(false);

			try
			{
				this._mainForm.ManipulationController.IsShowModalDialog = true;

				this.Messenger.Raise(new ForceCompleteDrawingObjectMessage());
				this.Messenger.Raise(new ForceCompleteSelectionMessage());
				this._mainForm.MainWindow.CancelMenuTouchDown();
				this._mainForm.ForceCompleteScroll();
				this._mainForm.CancelRegionCapture();

				this.AutoGroupingObjectDecide();

				this.PageThumbnailListViewModel.StopUpdateThumbnail();

				// ボードViewModelの取得
				ColorDrawingBoardViewModel colorDrawingBoardVM = this._boards[DrawingBoardType.Color] as ColorDrawingBoardViewModel;

				// 保存するかどうかの確認
				if (colorDrawingBoardVM.GetDrawingObjectCount() > 0)
				{
					// Unlike reset, there is no Cancel here: No continues the load and discards
					// the drawing, and only a failed save on Yes aborts it.
					MessageBoxResult returnValue = this.Messenger.RaiseConfirmationMessage(Message.AskSave, default(string), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
					if (returnValue == MessageBoxResult.Yes)
					{
						if (!this.ProjectSaveAction(this.ProjectFilePath))
							return;
					}
				}

				// プロジェクトファイルを開く
				if (String.IsNullOrEmpty(projFilePath))
				{
					// Starts the on-screen keyboard before the dialog when the user setting asks
					// for it.
					if (SettingModel.UserProperties.General.ShowTabletPCInputPanel)
						TabTipsManager.StartTabTips();

					var result = this.Messenger.Raise<string[]>(
                        new OpenFileSelectionMessage
                        {
                            Title = Resource.String.Menu.File.LoadProject,
                            Filter = string.Format("{0}(*{1},*{2})|*{1};*{2}", Word.ProjectFile, ".wbp", ".wbpx"),
                            AddExtension = true,
                            CheckFileExists = false,	// →falseにしないと自動拡張子補完がされない
                            CheckPathExists = false,	// →falseにしないとフォルダ選択で勝手に閉じない
                            DefaultExtension = ".wbpx",	// 拡張子の指定
                            FilterIndex = 0,
                            InitialDirectory = SettingModel.UserProperties.General.DocumentDirectoryPath
                        });
					// Anything other than exactly one chosen file ends the load.
					if (result == null || result.Length != 1)
						return;

					// Folders whose path is longer than 200 characters are rejected with an error
					// before any page is cleared.
					if (Path.GetDirectoryName(result[0]).Length > 200)
					{
						this.Messenger.RaiseInformationMessage(Message.Error.FilePathTooLong_022, default(string), MessageBoxImage.Error);
						return;
					}

					projFilePath = result[0];
				}

				// 存在チェック
				if (!File.Exists(projFilePath))
				{
					this.Messenger.RaiseInformationMessage(Message.Error.FileNotFound_010, default(string), MessageBoxImage.Error);
					return;
				}

				// 各種値の更新
				WhiteBoardProject2 project = new WhiteBoardProject2();
				project.TemporaryDirectoryPath = ApplicationModel.ProjectTemporaryDirectoryPath;

				// The load runs inside the wait dialog's work delegate. Its exception is captured
				// here and rethrown after the dialog closes, so the outer catch blocks still see
				// it.
				Exception loadException = null;

				Action<object> work = param =>
				                      {
				                          Stopwatch waitStopWatch = Stopwatch.StartNew();

                                          try
                                          {
                                              project.Load(projFilePath);
                                          }
                                          catch(Exception ex)
                                          {
                                              loadException = ex;
                                          }
										  
										  // Keeps the wait dialog up for at least
										  // WAITDLG_DISPLAY_DURATION ticks (10,000 ticks per
										  // millisecond). With a 10,000,000-tick duration and a
										  // 3,000,000-tick load it sleeps 700 ms. A slower load
										  // makes Math.Max give 0.
										  System.Threading.Thread.Sleep(Math.Max(0, (int)((WAITDLG_DISPLAY_DURATION - waitStopWatch.Elapsed.Ticks) / 10000L)));
                                          waitStopWatch.Stop();
				                      };

				// 画像データを全て破棄し、現在表示しているページの破棄処理
				System.Collections.Generic.List<DrawingPageViewModel> clearedPages = new System.Collections.Generic.List<DrawingPageViewModel>();
				// Pages that had objects are remembered, because a failed load rolls back only
				// those pages with Undo(true).
				foreach (DrawingPageViewModel pageVM in colorDrawingBoardVM.Pages)
				{
					pageVM.UnloadAllImages();
					if (pageVM.DrawingObjects.Count > 0)
						clearedPages.Add(pageVM);
					pageVM.ClearDrawingObject(true);
				}
				if (CurrentBoard.CurrentPage != null)
					this.Messenger.Raise(new DrawingViewUpdateMessage());

				GC.Collect();
				GC.WaitForPendingFinalizers();

				// Centers the wait dialog on the main window when it is visible, and on the screen
				// otherwise.
				this.Messenger.Raise(new WaitMessage() { Text = Message.PleaseWait, Caption = Label.AppName, Execute = work, StartupLocation = (this.MainWindow != null && this.MainWindow.IsVisible ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen) });

				// Restores the cleared pages and refreshes history and view. It then rethrows so
				// the matching catch below picks the error message.
				if (loadException != null)
				{
					foreach (DrawingPageViewModel pageVM in clearedPages)
						pageVM.Undo(true);
					this.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
					this.Messenger.Raise(new DrawingViewUpdateMessage());
					throw loadException;
				}

				// CUD表示設定とCUDプロジェクトファイルの不整合
				Boolean isLoadCudProject = (project.Style == ProjectStyle.CUD);
				// A project whose CUD style differs from the running mode is stored in Temporary
				// settings with that style, then the app exits instead of loading it here.
				if (this.IsCudEnabled != isLoadCudProject)
				{
					this.Messenger.RaiseConfirmationMessage(isLoadCudProject ? Message.AskLoadCudProject : Message.AskLoadStandardProject, default(string), MessageBoxButton.OK, MessageBoxImage.Asterisk);
					SettingModel.UserProperties.Temporary.ProjectFilePath = projFilePath;
					SettingModel.UserProperties.Temporary.IsCudEnabled = isLoadCudProject;
					this.AppExitCommand.Execute(new CommandParameterCollection(new[] { true }));
					return;
				}

				this.IsCudEnabled = (project.Style == ProjectStyle.CUD);

				ApplicationModel appModel = this.AppService.GetModel<ApplicationModel>("WhiteBoard.Model.ApplicationModel");
				// Each loaded board replaces the model's board of the same type and gets a new
				// view model. Menu positions, tabs and thumbnail view state are copied from the
				// previous view model so the layout stays where the user left it.
				foreach (IDrawingBoard board in project.DrawingBoards)
				{
					appModel.ReplaceDrawingBoard(board);

					DrawingBoardViewModel boardVM = DrawingBoardViewModel.CreateDrawingBoardViewModel(this, board);
					
					DrawingBoardViewModel prevBoardVM;
					if (this._boards.TryGetValue(board.Type, out prevBoardVM))
					{
						boardVM.IsLeftMenuOpen = prevBoardVM.IsLeftMenuOpen;
						boardVM.IsRightMenuOpen = prevBoardVM.IsRightMenuOpen;
						boardVM.LeftMenuPosition = prevBoardVM.LeftMenuPosition;
						boardVM.RightMenuPosition = prevBoardVM.RightMenuPosition;
						boardVM.LeftMenuTabPosition = prevBoardVM.LeftMenuTabPosition;
						boardVM.RightMenuTabPosition = prevBoardVM.RightMenuTabPosition;
						boardVM.PageThumbnailViewType = prevBoardVM.PageThumbnailViewType;
						boardVM.SelectedPageThumbnailIndex = prevBoardVM.SelectedPageThumbnailIndex;
						boardVM.PageThumbnailViewScrollOffset = prevBoardVM.PageThumbnailViewScrollOffset;
						boardVM.BackgroundMenuTopPosition = prevBoardVM.BackgroundMenuTopPosition;
						boardVM.BackgroundMenuLeftPosition = prevBoardVM.BackgroundMenuLeftPosition;
					}
					// Remove then Add replaces the entry under the board type whether or not one
					// existed.
					this._boards.Remove(board.Type);
					this._boards.Add(board.Type, boardVM);
				}

				this.ProjectFilePath = projFilePath;

				this.RaisePropertyChanged(() => this.Boards);
				this.RaisePropertyChanged(() => this.CurrentBoardType);
				this.RaisePropertyChanged(() => this.CurrentBoard);

				// A zero width or height means no resolution is stored. Otherwise, drawings are
				// rescaled only when the stored size differs from the primary screen.
				if (project.DisplayResolution.Width > 0 && project.DisplayResolution.Height > 0 &&
				    project.DisplayResolution != System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size)
				{
					this.ChangeDisplaySize(project.DisplayResolution, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size);
				}

                GC.Collect();
                GC.WaitForFullGCComplete();

				//画面更新の依頼
				this.Messenger.Raise(new MenuButtonStateUpdateMessage("PageTransition"));
				this.Messenger.Raise(new MenuButtonStateUpdateMessage("Zoom"));
				this.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));

				if (this.PageThumbnailListViewModel.ViewType == PageThumbnailViewType.Normal)
					this.PageThumbnailListViewModel.UpdateThumbnails(true);
			}
			catch (WhiteBoardProjectException ex)
			{
				// The out-of-memory check comes first, so a newer-version exception wrapping an
				// OutOfMemoryException still shows the memory message.
				if (ex.InnerException is OutOfMemoryException)
					this.Messenger.RaiseInformationMessage(Message.Error.FileLoadFailed_OutOfMemory_025, default(string), MessageBoxImage.Error);
				else if (ex is WhiteBoardProjectNewerVersionException)
					this.Messenger.RaiseInformationMessage(Message.Error.ProjectFileNewerVersion_041, default(string), MessageBoxImage.Error);
				else
					this.Messenger.RaiseInformationMessage(Message.Error.FileLoadFailed_009, default(string), MessageBoxImage.Error);
			}
			catch (Exception ex)
			{
				// Other failures get the generic load message without the exception text, unlike
				// the reset handler.
				this.Messenger.RaiseInformationMessage(Message.Error.FileLoadFailed_009, default(string), MessageBoxImage.Error);
			}
			finally
			{
				// Runs on every exit path, including the early returns and the CUD exit, and
				// restores modal state, cursor and panels.
				GC.Collect();
				GC.WaitForFullGCComplete();
				this._mainForm.ManipulationController.IsShowModalDialog = false;
				IsShowCursor = false;
				this._delayIgnoreFalseTimer.Start();
				this._mainForm.MainWindow.EnableCapturePanel(true);
				this._mainForm.MainWindow.EnableRecorderPanel(true);
				this._mainForm.MainWindow.EnableEducationToolsPanel(true);
			}
		}

		#endregion ProjectLoad

		#region PageThumbnailListViewModel

		/// <summary>
		/// Only ViewType changes are copied, into whichever board is current, and that value is
		/// carried over to the new view model when a project is loaded.
		/// </summary>
		private void OnPageThumbnailListViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PageThumbnailListViewModel vm = sender as PageThumbnailListViewModel;
			if (vm != null && e.IsEqual(() => vm.ViewType))
				this.CurrentBoard.PageThumbnailViewType = vm.ViewType;
		}

		#endregion PageThumbnailListViewModel

		#endregion Methods
	}
}
