/*
 * Supplies the main window view model's drawing-related commands: switching a pen's tool, colour,
 * thickness, line pattern and tip shapes, adding a drawing object, importing one image file onto
 * the current page, and switching back to the colour whiteboard. Each property getter builds a new
 * DelegateCommand with an execute delegate and a can-execute delegate that checks the argument.
 * The tool, pen-style and tip-style commands read the pen ID from index 0 of a
 * CommandParameterCollection. They then finalize pending grouped drawings with
 * AutoGroupingObjectDecide, change the PenInfo returned by Pens.GetPen, and pass the same
 * parameters to TouchCommandRecursiveCall. Image import and the board-mode switch both complete
 * drawing, selection, scroll and region capture first. Both also disable the capture, recorder and
 * education-tools panels while they work and re-enable them in a finally block.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.View.EditHistory;
using WhiteBoard.View.Messaging;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Service;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View;
using System.Collections.Generic;
using WpfApplicationFramework.Messaging.Message.IO;
using System.IO;
using System.Windows.Threading;

namespace WhiteBoard.View
{
	using Point = System.Windows.Point;
	using Rect = System.Windows.Rect;
	using Size = System.Windows.Size;

	internal partial class MainWindowViewModel : ViewModelBase
	{
		#region コマンド
		#region DrawingToolChangeCommand

		/// <summary>
		/// 描画ツールを変更します。
		/// </summary>
		[ViewModelProperty("DrawingToolChangeCommand")]
		public ICommand DrawingToolChangeCommand
		{
			// Every read of this property builds a new DelegateCommand, so the instance passed to
			// TouchCommandRecursiveCall below is a fresh one, not the one being executed.
			get
			{
				return
					new DelegateCommand<CommandParameterCollection>(
						parameters =>
						{
							// Positions are 0 pen ID, 1 menu position and 2 tool, then optionally
							// 3 shape type, 4 fixed-aspect flag, 5 nullable highlighter override,
							// 6 highlighter flag and 7 force flag; fewer than three entries does
							// nothing.
							if (parameters == null || parameters.Count < 3)
							{
								return;
							}

							var id = (PenID)parameters[0];
							var menuPosition = (DrawingMenuPosition)parameters[1];
							var drawingTool = (DrawingTool)parameters[2];
							// Missing trailing entries fall back to defaults: Line shape, no fixed
							// aspect, null override, no highlighter and no force. For example (id,
							// position, Marker) yields shapeType Line and force false.
							var shapeType = parameters.Count >= 4 ? (ShapeType)parameters[3] : ShapeType.Line;
							var isFixedAspectRatio = parameters.Count >= 5 ? (bool)parameters[4] : false;
							var invokeTouchInvoker = 6 <= parameters.Count ? (bool?)parameters[5] : null;
							var isHighlighter = parameters.Count >= 7 ? (bool)parameters[6] : false;
							var force = parameters.Count >= 8 ? (bool)parameters[7] : false;

							// 未確定の描画物を確定する
							AutoGroupingObjectDecide();

							// カラーモード以外ではスクロールツールに変更しない
							if ((drawingTool == DrawingTool.Scroll) && (this.CurrentBoardType != DrawingBoardType.Color))
							{
								// The Scroll rejection outside Color mode comes after
								// AutoGroupingObjectDecide, so pending objects are still finalized
								// even though the tool stays unchanged.
								return;
							}

							// 描画情報を結びつける
							PenInfo penInfo = this.Pens.GetPen(id);

							// 現在選択中の描画オブジェクトを未選択にする（編集中であれば選択確定する）
							if (penInfo.Tool == DrawingTool.Select || (penInfo.Id.IsTouch && SettingModel.UserProperties.Gesture.IsEnabled))
							{
								// penInfo.Tool is tested before SetDrawingTool runs, so the pen's
								// previous tool decides this. A touch pen also triggers the
								// unselect whenever gestures are enabled, whatever its tool.
								this.Messenger.Raise(new DrawingObjectAllUnselectMessage(penInfo.Id));
							}

							// 前回の描画ツールを記憶する
							if (drawingTool == DrawingTool.RegionCapture)
							{
								// Only the first switch into RegionCapture stores a clone, so
								// selecting it again keeps the pre-capture pen. Any other tool
								// removes the entry, so at most one saved pen exists per pen ID.
								if (!_prevPenInfo.ContainsKey(penInfo.Id))
								{
									// 範囲キャプチャ描画ツールに選択された際は前回の描画ツールを記憶する。
									_prevPenInfo.Add(penInfo.Id, penInfo.Clone());
								}
							}
							else
							{
								// 範囲キャプチャ描画ツール以外に変更された際は前回の描画ツールを削除する。
								if (_prevPenInfo.ContainsKey(penInfo.Id)) _prevPenInfo.Remove(penInfo.Id);
							}

							// 描画ツールをセットする
							penInfo.SetDrawingTool(drawingTool, shapeType, isHighlighter);
                            // Built after SetDrawingTool, so it reflects the new tool, shape and
                            // highlighter flag; the tip and style changes below are made
                            // afterwards on penInfo.DrawingAttribute.
                            ActiveDrawingTool = new DrawingToolInfo(penInfo);

							// HighLighterの場合
							if (drawingTool == DrawingTool.Marker || drawingTool == DrawingTool.HLMarker)
							{
								// Marker and HLMarker attributes are cast to
								// StrokeDrawingAttribute. force applies a fixed preset
								// (sharp-triangle start, circle end, dash-dot-dot). Otherwise both
								// tips become None and the style Solid, so earlier tip choices are
								// discarded on every such tool change.
								if (force)
								{
									// 履歴線
									((StrokeDrawingAttribute)penInfo.DrawingAttribute).StartTipStyle = TipStyle.SharpTriangle;
									((StrokeDrawingAttribute)penInfo.DrawingAttribute).EndTipStyle = TipStyle.Circle;
									((StrokeDrawingAttribute)penInfo.DrawingAttribute).Style = PenStyle.DashDotDot;
								}
								else
								{
									((StrokeDrawingAttribute)penInfo.DrawingAttribute).StartTipStyle = TipStyle.None;
									((StrokeDrawingAttribute)penInfo.DrawingAttribute).EndTipStyle = TipStyle.None;
									((StrokeDrawingAttribute)penInfo.DrawingAttribute).Style = PenStyle.Solid;
								}
							}
							else
							{
								// 直線の場合
								if (drawingTool == DrawingTool.Shape && penInfo.ShapeType == ShapeType.Line)
								{
									// Only a Shape tool whose resulting ShapeType is Line is
									// handled here. force gives no start tip, a diamond end and a
									// dotted style; otherwise both tips are None and the style
									// Solid. Other shapes keep their attributes.
									if (force)
									{
										// 継続線
										((LineDrawingAttribute)penInfo.DrawingAttribute).StartTipStyle = TipStyle.None;
										((LineDrawingAttribute)penInfo.DrawingAttribute).EndTipStyle = TipStyle.Diamond;
										((LineDrawingAttribute)penInfo.DrawingAttribute).Style = PenStyle.Dot;
									}
									else
									{
										((LineDrawingAttribute)penInfo.DrawingAttribute).StartTipStyle = TipStyle.None;
										((LineDrawingAttribute)penInfo.DrawingAttribute).EndTipStyle = TipStyle.None;
										((LineDrawingAttribute)penInfo.DrawingAttribute).Style = PenStyle.Solid;
									}
								}
							}

							{
								var isHighlighter2 = invokeTouchInvoker;
								// Only a non-null true override writes IsHighlighter, and it
								// writes true; null or false leaves the value SetDrawingTool
								// chose.
								if (isHighlighter2.GetValueOrDefault() && isHighlighter2.HasValue)
								{
									penInfo.DrawingAttribute.IsHighlighter = invokeTouchInvoker.Value;
								}
							}

							// 縦横比の固定
							if (drawingTool == DrawingTool.Shape)
							{
								// For Line the flag becomes FixedAngle 15, or 0 when unset.
								// Rectangle, Ellipse, Triangle and RightTriangle store the flag
								// directly, and any other shape type ignores it.
								if (penInfo.ShapeType == ShapeType.Line)
								{
									((LineDrawingAttribute)penInfo.DrawingAttribute).FixedAngle = (isFixedAspectRatio ? 15 : 0);
								}
								else if (penInfo.ShapeType == ShapeType.Rectangle)
								{
									((RectangleDrawingAttribute)penInfo.DrawingAttribute).IsFixedAspectRatio = isFixedAspectRatio;
								}
								else if (penInfo.ShapeType == ShapeType.Ellipse)
								{
									((EllipseDrawingAttribute)penInfo.DrawingAttribute).IsFixedAspectRatio = isFixedAspectRatio;
								}
								else if (penInfo.ShapeType == ShapeType.Triangle)
								{
									((TriangleDrawingAttribute)penInfo.DrawingAttribute).IsFixedAspectRatio = isFixedAspectRatio;
								}
								else if (penInfo.ShapeType == ShapeType.RightTriangle)
								{
									((RightTriangleDrawingAttribute)penInfo.DrawingAttribute).IsFixedAspectRatio = isFixedAspectRatio;
								}
							}

							// 親メニューも選択させる
							TouchCommandRecursiveCall(id, this.DrawingToolChangeCommand, parameters);
						},
						parameters =>
						{
							// rootメニュー
							if (parameters == null)
							{
								// A null collection counts as the root menu and is always
								// executable, whereas the execute delegate simply returns for
								// null.
								return true;
							}

							if (parameters.Count < 3)
							{
								return false;
							}

							// Shape needs a shape type at index 3, and Line, Rectangle or Ellipse
							// also need the fixed-aspect flag at index 4. For example (id, pos,
							// Shape, Ellipse) is rejected but (id, pos, Shape, Triangle) is
							// accepted.
							if ((DrawingTool)parameters[2] == DrawingTool.Shape)
							{
								if (parameters.Count < 4)
								{
									return false;
								}

								var shapeType = (ShapeType)parameters[3];
								if (shapeType == ShapeType.Line || shapeType == ShapeType.Rectangle || shapeType == ShapeType.Ellipse)
								{
									if (parameters.Count < 5)
									{
										return false;
									}
								}
							}

							return true;
						});
			}
		}

		#endregion

		#region ColorChangeCommand

		/// <summary>
		/// 描画色を変更します。
		/// </summary>
		[ViewModelProperty("ColorChangeCommand")]
		public ICommand ColorChangeCommand
		{
			get
			{
				// Execution hands the raw collection straight to ChangeColor.
				return
					new DelegateCommand<CommandParameterCollection>(
						parameters => this.ChangeColor(parameters),
						parameters =>
                        {
                            // Null passes this check, so a null collection is reported executable
                            // and left for ChangeColor to deal with; a non-null one needs at least
                            // three entries.
                            if (parameters != null && parameters.Count < 3)
                            {
                                return false;
                            }

                            return true;
                        });
			}
		}

        #endregion

		#region ThicknessChangeCommand

		/// <summary>
		/// 直線の太さを変更します。
		/// </summary>
		[ViewModelProperty("ThicknessChangeCommand")]
		public ICommand ThicknessChangeCommand
		{
			get
			{
				// Execution hands the raw collection straight to OnThicknessChange.
				return
					new DelegateCommand<CommandParameterCollection>(
						parameters => this.OnThicknessChange(parameters),
                        parameters =>
                        {
                            // Same pattern as the colour check, but a non-null collection needs at
                            // least six entries.
                            if (parameters != null && parameters.Count < 6)
                            {
                                return false;
                            }

                            return true;
                        });
			}
		}

		#endregion
		
		#region PenStyleChangeCommand

		/// <summary>
		/// 罫線パターンを変更します。
		/// </summary>
		[ViewModelProperty("PenStyleChangeCommand")]
		public ICommand PenStyleChangeCommand
		{
			get
			{
				return
					new DelegateCommand<CommandParameterCollection>(
						parameters =>
						{
							// Needs the pen ID at index 0 and the PenStyle at index 1;
							// AutoGroupingObjectDecide runs only once this check passes.
							if (parameters == null || parameters.Count < 2)
							{
								return;
							}

							// 未確定の描画物を確定する
							AutoGroupingObjectDecide();

							var id = (PenID)parameters[0];
							var penStyle = (PenStyle)parameters[1];

							// 描画情報を結びつける
							PenInfo penInfo = this.Pens.GetPen(id);

							// 線の引き方
							if (penInfo.DrawingAttribute != null)
							{
								// The style goes onto whatever attribute object the pen currently
								// holds, so it applies to the active tool. A pen without an
								// attribute only gets the recursive call.
								penInfo.DrawingAttribute.Style = penStyle;
							}

							// 親メニューも選択させる
							TouchCommandRecursiveCall(id, this.PenStyleChangeCommand, parameters);
						},
						parameters =>
						{
							// Here null is not executable, unlike the colour, thickness and
							// tip-style checks.
							if (parameters == null || parameters.Count < 2)
							{
								return false;
							}

							return true;
                        }
				);
			}
		}

		#endregion

		#region TipStyleChangeCommand

		/// <summary>
		/// 端の形を変更します。
		/// </summary>
		[ViewModelProperty("TipStyleChangeCommand")]
		public ICommand TipStyleChangeCommand
		{
			get
			{
				return
					new DelegateCommand<CommandParameterCollection>(
						parameters =>
						{
							// Expects the pen ID, start tip and end tip at indexes 0 to 2.
							if (parameters == null || parameters.Count < 3)
							{
								return;
							}

							var id = (PenID)parameters[0];
							var startTipStyle = (TipStyle)parameters[1];
							var endTipStyle = (TipStyle)parameters[2];

							// 未確定の描画物を確定する
							AutoGroupingObjectDecide();

							// 描画情報を結びつける
							PenInfo penInfo = this.Pens.GetPen(id);

							// 線の端の形
							if (penInfo.Tool == DrawingTool.Marker || penInfo.Tool == DrawingTool.HLMarker)
							{
								// Tips are applied only for Marker/HLMarker (stroke attribute) or
								// a Line shape (line attribute). Any other tool keeps its
								// attribute, but the recursive call still runs.
								var attr = (StrokeDrawingAttribute)penInfo.DrawingAttribute;
								attr.StartTipStyle = startTipStyle;
								attr.EndTipStyle = endTipStyle;
							}
							else if (penInfo.Tool == DrawingTool.Shape && penInfo.ShapeType == ShapeType.Line)
							{
								var attr = (LineDrawingAttribute)penInfo.DrawingAttribute;
								attr.StartTipStyle = startTipStyle;
								attr.EndTipStyle = endTipStyle;
							}

							// 親メニューも選択させる
							TouchCommandRecursiveCall(id, this.TipStyleChangeCommand, parameters);
						},
						parameters =>
						{
							// Null is reported executable; the execute delegate then returns
							// without doing anything.
							if (parameters != null && parameters.Count < 3)
							{
								return false;
							}

							return true;
                        }
				);
			}
		}

		#endregion

		#region AddDrawingObjectCommand

		/// <summary>
		/// ホワイトボード上に描画オブジェクトを追加します。
		/// </summary>
		[ViewModelProperty("AddDrawingObjectCommand")]
		public ICommand AddDrawingObjectCommand
		{
			get
			{
				return
					new DelegateCommand<IDrawingObject>(
						drawObj =>
						{
							if (drawObj == null)
							{
								return;
							}

							// After adding to the board, InvalidateRequerySuggested makes WPF
							// re-query CanExecute, so command states that depend on board contents
							// refresh.
							this.CurrentBoard.AddDrawingObject(drawObj);
							System.Windows.Input.CommandManager.InvalidateRequerySuggested();
						},
						drawObj =>
						{
							if (drawObj == null)
							{
								// A null object disables the command, matching the guard in
								// execute.
								return false;
							}

							return true;
                        }
					);
			}
		}

		#endregion

		#region ImageImportCommand

        /// <summary>
        /// カメラから画像を取ってくる
        /// </summary>
        [ViewModelProperty("ImageImportCommand")]
        public ICommand ImageImportCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // Requires a board with a current page and Color mode; otherwise it
                        // returns before the try, so no flags or panels change.
                        if (this.CurrentBoard == null || this.CurrentBoard.CurrentPage == null) return;

                        // もしカラーモードでなかったら何もしない
                        if (this.CurrentBoardType != DrawingBoardType.Color) return;

                        try
                        {
                            // マウスカーソル表示、最前面固定
                            this.IgnorePenTouch = true;
                            // Pen touch and keyboard shortcuts stay blocked for the whole import.
                            // They are not cleared in this method; finally only starts
                            // _delayIgnoreFalseTimer.
                            this.IgnoreKeyboardShortCut = true;
                            IsShowCursor = true;

                            // These panels are re-enabled in finally, which also runs on every
                            // early return below.
                            this._mainForm.MainWindow.EnableCapturePanel(false);
                            this._mainForm.MainWindow.EnableRecorderPanel(false);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(false);

                            // 描画情報をすべて確定する
                            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage(MessageKeyDefine.DrawingObject));
                            // Drawing and selection are completed, menu touch is cancelled, scroll
                            // is snapped and region capture ended before the file dialog, so the
                            // page is settled when the image is added.
                            this.Messenger.Raise(new ForceCompleteSelectionMessage(MessageKeyDefine.DrawingObject));
                            this._mainForm.MainWindow.CancelMenuTouchDown();

                            // スクロールモードの場合は検証終了を呼び出すことで表示位置をスナップする
                            this._mainForm.ForceCompleteScroll();

                            // 範囲キャプチャ中だったら、範囲キャプチャを終了する
                            this._mainForm.CancelRegionCapture();

                            // 未確定の描画物を確定する
                            AutoGroupingObjectDecide();

                            // インポートダイアログを表示するので、Tabを起動する
                            if (SettingModel.UserProperties.General.ShowTabletPCInputPanel)
                            {
                                TabTipsManager.StartTabTips();
                            }

                            // 初期画像ディレクトリのチェック
                            if (!Directory.Exists(_initialImageDirectory))
                            {
                                // A remembered directory that no longer exists falls back to the
                                // default picture folder, so a removed folder is not offered.
                                _initialImageDirectory = ApplicationModel.DefaultPictureDirectoryPath;
                            }

                            // The filter lists jpg, jpeg, png and bmp under one localized label.
                            // CheckPathExists is false, and file existence is checked explicitly
                            // below.
                            string[] selectedFiles = this.Messenger.Raise<string[]>(
                                new OpenFileSelectionMessage()
                                {
                                    Title = Resource.String.Menu.ToolTip.ImageImport,
                                    Filter = String.Format("{0}(*.jpg,*.jpeg,*.png,*.bmp)|*.jpg;*.jpeg;*.png;*.bmp", Resource.String.Label.ImageFileFilter),
                                    AddExtension = true,
                                    CheckPathExists = false,
                                    DefaultExtension = ".jpg",
                                    FilterIndex = 0,
                                    InitialDirectory = _initialImageDirectory
                                });

                            // Cancel (null) or anything other than exactly one file ends the
                            // import; finally still restores the panels.
                            if (selectedFiles == null || selectedFiles.Length != 1) return;

                            // ディレクトリ名が長すぎないかどうか
                            if (Path.GetDirectoryName(selectedFiles[0]).Length > 200)
                            {
                                // メッセージボックスを出してエラー表示
                                this.Messenger.RaiseInformationMessage(Resource.String.Message.Error.FilePathTooLong_022, null, MessageBoxImage.Error);

                                return;
                            }

                            // 選択したファイルが存在しない場合
                            if (!File.Exists(selectedFiles[0]))
                            {
                                // メッセージボックスを出してエラー表示
                                this.Messenger.RaiseInformationMessage(Resource.String.Message.Error.FileNotFound_010, null, MessageBoxImage.Error);

                                return;
                            }

                            // 次回の初期ディレクトリを記憶する
                            _initialImageDirectory = Path.GetDirectoryName(selectedFiles[0]);

                            // These locals are written inside importTask and read after
                            // Messenger.Raise returns, so the code depends on the wait message
                            // having run the task by then.
                            ImageDrawingObjectViewModel drawObjVM = null;
                            Exception importException = null;
                            long loadedImageDataSize = 0;

                            // 画像を読み込み
                            Action<object> importTask = state =>
                            {
                                // The preview is created at the canvas size from the file, then
                                // LoadImage loads the full image into the same view model.
                                ImageDrawingObjectViewModel newDrawObjVM = null;
                                FileInfo fileInfo = new FileInfo(selectedFiles[0]);

                                try
                                {
                                    // 画像のプレビューを生成する
                                    newDrawObjVM = ImageDrawingObjectViewModel.CreateImagePreview(this, new Rect(0, 0, CanvasBounds.Size.Width, CanvasBounds.Size.Height), fileInfo.ToImageSource(true, ColorFormats.RGB));

                                    // 画像を読み込む
                                    newDrawObjVM.LoadImage(fileInfo);

                                    // 画像データサイズを算出する
                                    loadedImageDataSize = fileInfo.Length;
                                    if (newDrawObjVM.PreviewImageSize.Width != newDrawObjVM.OriginalImageSize.Width || newDrawObjVM.PreviewImageSize.Height != newDrawObjVM.OriginalImageSize.Height)
                                    {
                                        // When the preview size differs from the original, the
                                        // file length is divided by the preview-to-original
                                        // pixel-area ratio. Example: a 1,000,000-byte file with a
                                        // 4000x3000 original and a 2000x1500 preview gives ratio
                                        // 0.25 and a counted size of 4,000,000.
                                        loadedImageDataSize = (long)((double)loadedImageDataSize / (newDrawObjVM.PreviewImageSize.Width * newDrawObjVM.PreviewImageSize.Height / newDrawObjVM.OriginalImageSize.Width / newDrawObjVM.OriginalImageSize.Height));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception, including OutOfMemoryException, is stored
                                    // rather than thrown, so the message box is chosen after Raise
                                    // returns.
                                    importException = ex;
                                }

                                // Assigned after the catch, so on failure drawObjVM is either null
                                // or a preview whose load threw.
                                drawObjVM = newDrawObjVM;
                            };

                            InteractionMessage message = new WaitMessage()
                            {
                                Text = Resource.String.Message.PleaseWait,
                                Caption = Resource.String.Label.AppName,
                                Execute = importTask
                            };

                            this.Messenger.Raise(message);

                            // エラーメッセージの表示
                            if (importException != null)
                            {
                                // Out-of-memory gets its own message, and every other load failure
                                // shares the generic one; either way the import stops here.
                                if (importException is OutOfMemoryException)
                                {
                                    this.Messenger.RaiseInformationMessage(Resource.String.Message.Error.FileLoadFailed_OutOfMemory_025, null, MessageBoxImage.Error);
                                }
                                else
                                {
                                    this.Messenger.RaiseInformationMessage(Resource.String.Message.Error.FileLoadFailed_009, null, MessageBoxImage.Error);
                                }

                                return;
                            }

                            // 画像の解像度がホワイトボードの最大解像度を越えているかどうかを判定する
                            if (drawObjVM.OriginalImageSize.Width > ApplicationModel.MaximumImageSize.Width ||
                                drawObjVM.OriginalImageSize.Height > ApplicationModel.MaximumImageSize.Height)
                            {
                                // 画像の解像度エラーメッセージの表示
                                this.Messenger.RaiseInformationMessage(Resource.String.Message.Error.PictureResolutionTooLarge_021, null, MessageBoxImage.Error);

                                // 画像の割り当てを解除する
                                drawObjVM.UnloadImage();

                                return;
                            }

                            // The board checks the derived size against its image limit; on
                            // refusal the image is released and LoadedImageDataSize is not
                            // increased.
                            if (!this.CurrentBoard.CheckLoadedImageDataSize(loadedImageDataSize))
                            {
                                // 画像保持上限を超えるのでエラーメッセージの表示
                                this.Messenger.RaiseInformationMessage(Resource.String.Message.Error.ImageLoadCapacityOver_046, null, MessageBoxImage.Error);

                                // 画像の割り当てを解除する
                                drawObjVM.UnloadImage();

                                return;
                            }

                            // The running total grows only after both checks pass, and it grows by
                            // the derived full-resolution size rather than the raw file length.
                            this.CurrentBoard.LoadedImageDataSize += loadedImageDataSize;

                            // 中央に寄せる
                            drawObjVM.CenteringImage(this.CanvasBounds.Size);
                            // CenteringImage positions the image within the canvas, BoundsRevision
                            // then adjusts those bounds, and OriginalBounds records the adjusted
                            // result.
                            drawObjVM.Bounds = this._mainForm.MainWindow.BoundsRevision(drawObjVM.Bounds);
                            drawObjVM.OriginalBounds = drawObjVM.Bounds;

                            // 画像描画データを追加する
                            DrawingPageViewModel page = this.CurrentBoard.CurrentPage;

                            // A group holding one AddDrawingObjectEditHistoryEntry is registered
                            // after the object is added, so the whole import is one history step.
                            EditHistoryGroup editHistoryGroup = new EditHistoryGroup();

                            page.AddDrawingObject(drawObjVM, false);

                            editHistoryGroup.Add(new AddDrawingObjectEditHistoryEntry(drawObjVM));

                            page.AddEditHistory(editHistoryGroup);
                        }
                        catch (Exception)
                        {
                            // Any other exception in the sequence shows the generic load error.
                            this.Messenger.RaiseInformationMessage(Resource.String.Message.Error.FileLoadFailed_009, null, MessageBoxImage.Error);
                        }
                        finally
                        {
                            // Runs on every exit path, including the early returns: starts
                            // _delayIgnoreFalseTimer, hides the cursor and re-enables the three
                            // panels.
                            this._delayIgnoreFalseTimer.Start();
                            IsShowCursor = false;

                            this._mainForm.MainWindow.EnableCapturePanel(true);
                            this._mainForm.MainWindow.EnableRecorderPanel(true);
                            this._mainForm.MainWindow.EnableEducationToolsPanel(true);
                        }
                    },
                    () =>
                    {
                        // Unlike execute, this check ignores the board type, so the command is
                        // enabled outside Color mode but does nothing there.
                        if (this.CurrentBoard == null || this.CurrentBoard.CurrentPage == null) return false;

                        return true;
                    });
            }
        }

		#endregion

		#region WhiteBoardModeChangeCommand

		/// <summary>
		/// ホワイトボードモードに変更します。
		/// </summary>
		[ViewModelProperty("WhiteBoardModeChangeCommand")]
		public ICommand WhiteBoardModeChangeCommand
		{
			get
			{
				return new DelegateCommand(
					() =>
					{
						// In Color mode there is nothing to do. If WaitForAnimateCompleteEvent
						// returns false, the method also returns before any flag or panel is
						// touched.
						if (this.CurrentBoardType == DrawingBoardType.Color) return;

						// アニメーション中にボタンを押させない
						if (!this._mainForm.MainWindow.WaitForAnimateCompleteEvent()) return;

						// 遷移を禁止する
						this.IgnorePenTouch = true;
						// Input stays blocked until after the switch; finally only starts
						// _delayIgnoreFalseTimer and does not clear these flags directly.
						this.IgnoreKeyboardShortCut = true;

						// 範囲キャプチャ、録画バーの各ボタンをグレーアウトさせる
						this._mainForm.MainWindow.EnableCapturePanel(false);
						this._mainForm.MainWindow.EnableRecorderPanel(false);
						this._mainForm.MainWindow.EnableEducationToolsPanel(false);

						// ページ遷移中を表す値
						this.NextBoardType = DrawingBoardType.Color;
						// NextBoardType is set to Color just before this try and reset to None in
						// finally, so it marks the transition only while it is in progress.
						try
						{
							// 描画情報をすべて確定する
							this.Messenger.Raise(new ForceCompleteDrawingObjectMessage(MessageKeyDefine.DrawingObject));
							this.Messenger.Raise(new ForceCompleteSelectionMessage(MessageKeyDefine.DrawingObject));
							this._mainForm.MainWindow.CancelMenuTouchDown();

							// スクロールモードの場合は検証終了を呼び出すことで表示位置をスナップする
							this._mainForm.ForceCompleteScroll();

							// 範囲キャプチャ中だったら、範囲キャプチャを終了する
							this._mainForm.CancelRegionCapture();

							// 未確定の描画物を確定する
							AutoGroupingObjectDecide();

							// 描画物をすべて非選択状態にする
							Messenger.Raise(new DrawingObjectAllUnselectMessage());

							//サブメニューをすべて閉じる
							Messenger.Raise(new SubMenuCloseAllMessage());

							// サムネイル関連情報の保存
							CurrentBoard.SelectedPageThumbnailIndex = this.PageThumbnailListViewModel.SelectedPageIndex;
							// Thumbnail selection and scroll offset are saved on the board being
							// left, before CurrentBoardType changes.
							CurrentBoard.PageThumbnailViewScrollOffset = this.PageThumbnailListViewModel.ScrollOffset;

							// 現在表示しているボードがパワーポイントモードの場合
							if (this.CurrentBoardType == DrawingBoardType.PowerPoint)
							{
								// パワーポイントを一時停止
								var PPtBoard = this.CurrentBoard as PowerPointDrawingBoardViewModel;
								// The PowerPoint board's slide show is suspended before switching
								// away.
								PPtBoard.SuspenSlideShow();
							}

							// 現在表示しているボードがデスクトップモードのとき
							if (this.CurrentBoardType == DrawingBoardType.Desktop)
							{
								// Each saved Top stays null unless its dialog existed and was on
								// screen (Top >= 0), so finally restores only the dialogs that
								// were moved to -3000.
								double? captureDialogTop = null;
								double? recorderDialogTop = null;
								double? educationToolsDialogTop = null;

								try
								{
									// 各ダイアログを画面外に退避する
									if (this._mainForm.MainWindow.CaptureDialog != null && this._mainForm.MainWindow.CaptureDialog.Top >= 0)
									{
										this._mainForm.MainWindow.CaptureDialog.ClearButtonHilight();
										captureDialogTop = this._mainForm.MainWindow.CaptureDialog.Top;
										this._mainForm.MainWindow.CaptureDialog.Top = -3000;
									}

									if (this._mainForm.MainWindow.RecorderDialog != null && this._mainForm.MainWindow.RecorderDialog.Top >= 0)
									{
										this._mainForm.MainWindow.RecorderDialog.ClearButtonHilight();
										recorderDialogTop = this._mainForm.MainWindow.RecorderDialog.Top;
										this._mainForm.MainWindow.RecorderDialog.Top = -3000;
									}

									if (this._mainForm.MainWindow.EducationToolsDialog != null && this._mainForm.MainWindow.EducationToolsDialog.Top >= 0)
									{
										this._mainForm.MainWindow.EducationToolsDialog.ClearButtonHilight();
										educationToolsDialogTop = this._mainForm.MainWindow.EducationToolsDialog.Top;
										this._mainForm.MainWindow.EducationToolsDialog.Top = -3000;
									}

									if (this._mainForm.MainWindow.MagnifierDialog != null)
									{
										// The magnifier is hidden for the capture and shown again
										// in finally if it exists.
										this._mainForm.MainWindow.MagnifierDialog.IsVisible = false;
									}

									this._mainForm.MainWindow.Visibility = Visibility.Hidden;
									// The window is hidden first, then DoEvents is called, then
									// the capture file is created, so the hide is processed by the
									// dispatcher before capturing.
									DispatcherHelper.DoEvents();

									//デスクトップキャプチャを作成
									DrawingForm.CreateDesktopCaptureFile();
								}
								catch (Exception)
								{
								}
								finally
								{
									// 各ダイアログの表示位置を戻す
									if (captureDialogTop.HasValue)
									{
										// These restores run in finally even when the capture
										// throws. The empty catch swallows that exception, so the
										// switch to Color continues.
										this._mainForm.MainWindow.CaptureDialog.Top = captureDialogTop.Value;
									}

									if (recorderDialogTop.HasValue)
									{
										this._mainForm.MainWindow.RecorderDialog.Top = recorderDialogTop.Value;
									}

									if (educationToolsDialogTop.HasValue)
									{
										this._mainForm.MainWindow.EducationToolsDialog.Top = educationToolsDialogTop.Value;
									}

									if (this._mainForm.MainWindow.MagnifierDialog != null)
									{
										this._mainForm.MainWindow.MagnifierDialog.IsVisible = true;
									}

									// The main window is made visible again whatever happened
									// during the capture.
									this._mainForm.MainWindow.Visibility = Visibility.Visible;
								}
							}

							// Menu open states are written to CurrentBoard before the type
							// changes; TransitionPage is then called with CurrentBoard's own
							// current page index after the change.
							this.CurrentBoard.IsLeftMenuOpen = this.IsLeftMenuOpen;
							this.CurrentBoard.IsRightMenuOpen = this.IsRightMenuOpen;
							this.CurrentBoardType = DrawingBoardType.Color;
							this.CurrentBoard.TransitionPage(this.CurrentBoard.CurrentPageIndex);

							// サムネイル表示の変更
							this.PageThumbnailListViewModel.AllowItemDrag = true;
							this.PageThumbnailListViewModel.StopUpdateThumbnail();
							// Thumbnails allow dragging again, background updating is stopped, and
							// the view is shown in the board's stored thumbnail view type.
							this.PageThumbnailListViewModel.ShowThumbnailView(this.CurrentBoard.PageThumbnailViewType, false);

							// サムネイル情報を戻す
							this.PageThumbnailListViewModel.SelectedPageIndex = CurrentBoard.SelectedPageThumbnailIndex;
							// Selection and scroll are restored from CurrentBoard as read after
							// the type change.
							this.PageThumbnailListViewModel.ScrollOffset = CurrentBoard.PageThumbnailViewScrollOffset;

							//ペン関連付けの透過維持
							this._mainForm.SetForeground();

							// Menu visibility is updated for the new board type, then the
							// page-transition, zoom and edit-history button states are refreshed
							// by message.
							MenuVisibleManager.Instance.ChangeBoardType(false);

							Messenger.Raise(new MenuButtonStateUpdateMessage(MessageKeyDefine.PageTransition));
							Messenger.Raise(new MenuButtonStateUpdateMessage(MessageKeyDefine.Zoom));
							Messenger.Raise(new MenuButtonStateUpdateMessage(MessageKeyDefine.EditHistory));

							// マグニファイヤ画像更新
							UpdateMagnifierDialog();
						}
						finally
						{
							// Always runs: starts _delayIgnoreFalseTimer, clears NextBoardType and
							// re-enables the three panels.
							this._delayIgnoreFalseTimer.Start();
							this.NextBoardType = DrawingBoardType.None;

							// キャプチャ、録画バーの各ボタンを表示させる
							this._mainForm.MainWindow.EnableCapturePanel(true);
							this._mainForm.MainWindow.EnableRecorderPanel(true);
							this._mainForm.MainWindow.EnableEducationToolsPanel(true);
						}
					},
					() =>
					{
						// Always executable; all guards are inside the execute delegate.
						return true;
					});
			}
		}

		#endregion
		#endregion
	}
}
