/*
 * Holds the per-pen selection state and the touch manipulation controller for the drawing form,
 * plus form-level helpers for auto-save recovery, palm-eraser checks, rendering objects to a GDI+
 * Graphics and modal error messages. OnManipulate on ManipulationControl drops events when
 * gestures are disabled or when they come from another window, then passes Started, Delta and
 * Completed events on. The completion handler reads CurrentManipulationType to finish the active
 * manipulation through the form's StartSelection/EndSelection. It then clears the pen, the
 * selected list and the flags, in that order. Drawing goes from DrawObjects to DrawObject, which
 * expands groups, and then to InternalDrawObject, which builds the transform, draws and resets it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

using WpfApplicationFramework;
using WpfApplicationFramework.View;

using WhiteBoard.Model.Application;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.Properties;
using WhiteBoard.View.Dialog;
using WhiteBoard.View.DrawingObject;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Bitmap = System.Drawing.Bitmap;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

#endregion

namespace WhiteBoard.View
{
	#region DrawingForm class

	internal partial class DrawingForm : DrawingFormBase
	{
		//--------------------------------------------------------------------------------
		// Wrapper class : SelectionInfo
		//--------------------------------------------------------------------------------

		public class SelectionInfo
		{
			/// <summary>
			/// Per-pen selection record: the transform list starts empty, and the other properties
			/// keep their defaults (null, zero or false) until callers set them.
			/// </summary>
			public SelectionInfo(PenID penId)
			{
				PenID = penId;
				TransformDrawingObjects = new List<DrawingObjectViewModel>();
			}

			public PenID PenID { get; private set; }
			public List<DrawingObjectViewModel> TransformDrawingObjects { get; private set; }
			public DrawingObjectViewModel TouchDownDrawingObject { get; set; }
			public SelectionHandleInfo TouchDownSelectionHandle { get; set; }
			public Point DragStartPosition { get; set; }
			public Point? DragEndPosition { get; set; }
			public Point? PrevDragEndPosition { get; set; }
			public RectangleF TransformDrawingObjectsBounds { get; set; }
			public bool IsGesture { get; set; }
			public bool IsObjectBoundsHitTest { get; set; }
			public double ObjectSelectionMargin { get; set; }
		}

		//--------------------------------------------------------------------------------
		// Wrapper class : ManipulationControl
		//--------------------------------------------------------------------------------

		public partial class ManipulationControl
		{
			/// <summary>
			/// Reference resolution for the palm-eraser area; a 3840x2160 display gives factors of
			/// 2.0 in UpdatePalmEraserSizeFactor.
			/// </summary>
			internal const int BASE_RESOLUTION_WIDTH = 1920;
			internal const int BASE_RESOLUTION_HEIGHT = 1080;

			private readonly DrawingForm _drawForm;
			private PenInfo _penInfo;

			private List<DrawingObjectViewModel> _selectedObjs = new List<DrawingObjectViewModel>();
			private int _startTime;
			private PointF _startPos;

			private PointF _prevLocation;

			private float _startCanvasScale;
			private float _prevCanvasScale;
			private PointF _canvasZoomLocation;
			private PointF? _scrollEdgePos;

			private SizeF _objZoomInitScale;
			private DrawingObjectViewModel _manipulateTargetObject;

			/// <summary>
			/// Thresholds are read once in the constructor and are readonly, so later settings
			/// changes do not reach an existing controller.
			/// </summary>
			private readonly float _translationThreshold;
			private readonly float _scaleUpThreshold;
			private readonly float _scaleDownThreshold;
			private readonly float _rotationThreshold;

			private float _translationFactor;
			private DrawingObjectViewModel _orgTouchDownDrawingObject;

			/// <summary>
			/// Only reads settings; it does not subscribe to any input, so events reach it only
			/// through DrawingForm.OnManipulate.
			/// </summary>
			public ManipulationControl(DrawingForm drawForm)
			{
				_drawForm = drawForm;

				_translationThreshold = Settings.Default.ManipulateTranslationThreshold;
				_scaleUpThreshold = Settings.Default.ManipulateScaleUpThreshold;
				_scaleDownThreshold = Settings.Default.ManipulateScaleDownThreshold;
				_rotationThreshold = Settings.Default.ManipulateRotationThreshold;

				// These flags are copied values, so a later change in SettingModel takes effect
				// only if the properties are assigned again.
				IsManipulationEnabled = SettingModel.UserProperties.Gesture.IsEnabled;
				IsPanManipulationEnabled = SettingModel.UserProperties.Gesture.IsPanEnabled;
				IsZoomManipulationEnabled = SettingModel.UserProperties.Gesture.IsZoomEnabled;
				IsRotateManipulationEnabled = SettingModel.UserProperties.Gesture.IsRotateEnabled;

				UpdateTranslationFactor(0);
			}

			public ManipulationType CurrentManipulationType { get; private set; }
			public bool IsManipulationStarted { get; private set; }
			public bool IsManipulationEnabled { get; set; }
			public bool IsPanManipulationEnabled { get; set; }
			public bool IsZoomManipulationEnabled { get; set; }
			public bool IsRotateManipulationEnabled { get; set; }
			public List<DrawingObjectViewModel> SelectedObjects { get { return _selectedObjs; } }
			public bool IsNeedUndo { get; set; }
			public PenID TextInsertPenID { get; set; }
			public Point TextInsertLocation { get; set; }
			public Point? ViewportLocation { get; set; }
			public bool IsSkipStartTextInsertion { get; set; }
			public bool IsShowModalDialog { get; set; }

			/// <summary>
			/// Events of any other type fall through all three checks and are ignored.
			/// </summary>
			public void OnManipulate(ManipulateEventArgs e)
			{
				if (!IsManipulationEnabled) {
					return;
				}

				// Manipulation events for other window handles are ignored, so only gestures on
				// this form change its state.
				if (e.WindowHandle != _drawForm.Handle) {
					return;
				}

				if (e.EventType == ManipulationEventType.Started) {
					OnManipulateStart(e);
					return;
				}
				if (e.EventType == ManipulationEventType.Delta) {
					OnManipulateDelta(e);
					return;
				}
				if (e.EventType == ManipulationEventType.Completed) {
					OnManipulateCompleted(e);
					return;
				}
			}

			/// <summary>
			/// A start is refused while a manipulation type is already active, while the text
			/// property dialog is open, or while IsShowModalDialog is set; in those cases
			/// IsManipulationStarted stays unchanged.
			/// </summary>
			private void OnManipulateStart(ManipulateEventArgs e)
			{
				if (CurrentManipulationType != ManipulationType.None) {
					return;
				}
				if (_drawForm._mainWindow.TextPropertyDialog != null) {
					return;
				}
				if (IsShowModalDialog) {
					return;
				}

				// The timestamp is narrowed to int here. The start point also seeds _prevLocation,
				// so the first delta measures from where the touch began.
				_startTime = (int)e.Timestamp;
				_startPos = e.Location;

				_prevLocation = _startPos;

				IsManipulationStarted = true;
				IsNeedUndo = false;
				ViewportLocation = null;
			}

			/// <summary>
			/// Finishes the manipulation named by CurrentManipulationType, then clears pen state
			/// and _selectedObjs. The text-insertion check runs before the type is reset to None,
			/// so it sees the type of the manipulation that just ended.
			/// </summary>
			private void OnManipulateCompleted(ManipulateEventArgs e)
			{
				// 全体ズーム終了処理
				if (CurrentManipulationType == ManipulationType.CanvasZooming) {
					EndCanvasZooming(e);
				}
				// 全体スクロール終了処理
				else if (CurrentManipulationType == ManipulationType.CanvasScrolling) {
					EndCanvasScrolling(e);
				}
				// ジェスチャによるページング処理
				else if (CurrentManipulationType == ManipulationType.PageTransition) {
					EndPageTransition(e);
				}
				// オブジェクト選択処理
				else if (CurrentManipulationType == ManipulationType.ObjectSelection) {
					// selInfo may be null; it is used only for its selection margin, which falls
					// back to 0.
					SelectionInfo selInfo = _drawForm.GetSelectionInfo(_penInfo.Id);

					_drawForm.EndSelection(_penInfo, _startPos.ToDrawingPoint(), e.Timestamp, -1);

					// [指] UpDown した座標が DownDrawing オブジェクト上の場合、Down したオブジェクトを選択
					if (_orgTouchDownDrawingObject != null) {
						// The selection is treated as cancelled unless some non-image selected
						// object's bounds contain the touch-down point.
						bool isSelectionCanceled = true;

						foreach (var obj in _selectedObjs) {
							if (obj.Type != DrawingObjectType.Image) {
								if (obj.HitTestBounds(_startPos.ToWindowsPoint(), _drawForm.Viewport.Location.ToWindowsPoint(), _drawForm._drawScale)) {
									obj.IsSelected = true;
									isSelectionCanceled = false;
									break;
								}
							}
						}

						// 画像オブジェクトのビューポート原点上の選択補正
						if (_selectedObjs[0].Type == DrawingObjectType.Image) {
							double margin = (selInfo != null) ? selInfo.ObjectSelectionMargin : 0;

							if (!_orgTouchDownDrawingObject.HitTest(_startPos.ToWindowsPoint(), _drawForm.Viewport.Location.ToWindowsPoint(), _drawForm._drawScale, margin)) {
								isSelectionCanceled = false;
							}
						}

						// On cancel, the touched-down object becomes the only touch selection in
						// place of what the gesture had selected.
						if (isSelectionCanceled) {
							_drawForm.UnselectTouchSelection();

							foreach (var obj in _selectedObjs) {
								// Objects owned by a non-touch pen are skipped, so a finger tap
								// does not clear a pen's selection; unowned objects are cleared.
								if (obj.OwnerId.HasValue && !obj.OwnerId.Value.IsTouch) {
									continue;
								}
								obj.IsSelected = false;
							}

							_orgTouchDownDrawingObject.IsSelected = true;
						}

						// Redraws after the IsSelected flags change, so the selection handles
						// match the new state.
						_drawForm.Redraw();
					}

					// シングルタップ補正
					else {
						// 描画オブジェクト上をタップした際の補正
						bool isBaseCase = true;

						foreach (var obj in _selectedObjs) {
							if (obj.Type != DrawingObjectType.Image) {
								if (obj.HitTestBounds(_startPos.ToWindowsPoint(), _drawForm.Viewport.Location.ToWindowsPoint(), _drawForm._drawScale)) {
									isBaseCase = false;
									break;
								}
							}
						}

						// 描画オブジェクトが範囲内になければ、下にある透過オブジェクト（画像）を対象とした処理を実施
						if (isBaseCase) {
							_drawForm.UnselectTouchSelection();

							foreach (var obj in _selectedObjs) {
								if (obj.OwnerId.HasValue && !obj.OwnerId.Value.IsTouch) {
									continue;
								}
								obj.IsSelected = false;
							}

							// With object-bounds hit testing off, the start/end selection pair
							// below selects by a plain hit test at the tap point, which can pick
							// an image lying under the tap.
							_penInfo.IsObjectBoundsHitTest = false;

							_drawForm.StartSelection(_penInfo, _startPos.ToDrawingPoint(), e.Timestamp, null);
							// The end timestamp is one greater than the start, so the tap's end
							// never precedes its start.
							_drawForm.EndSelection(_penInfo, _startPos.ToDrawingPoint(), e.Timestamp + 1, 1);
						}
					}
				}
				else if ((CurrentManipulationType == ManipulationType.ObjectTranslation) || (CurrentManipulationType == ManipulationType.ObjectResizing) || (CurrentManipulationType == ManipulationType.ObjectRotation)) {
					// Translation, resize and rotation end at the completion location, unlike
					// object selection, which ends at the start point.
					_drawForm.EndSelection(_penInfo, e.Location.ToDrawingPoint(), e.Timestamp, -1);
				}

				// _penInfo can be null here, for instance when no manipulation type took hold; the
				// gesture flags are cleared before the reference is dropped.
				if (_penInfo != null) {
					_penInfo.IsGesture = false;
					_penInfo.IsObjectBoundsHitTest = false;
					_penInfo.ObjectSelectionMargin = 0;
				}

				_penInfo = null;
				_selectedObjs.Clear();

				if (CurrentManipulationType == ManipulationType.None) {
					// Text insertion starts only after a tap that began no manipulation, and only
					// when a pen ID was recorded and skipping was not requested. The skip flag is
					// cleared after every completion.
					if ((TextInsertPenID.IsEmpty == false) && (IsSkipStartTextInsertion == false)) {
						_drawForm.StartTextInsertion(TextInsertPenID, TextInsertLocation);
					}
				}
				IsSkipStartTextInsertion = false;

				CurrentManipulationType = ManipulationType.None;

				IsManipulationStarted = false;
			}
		}

		#region Methods
		//------------------------------------------------------------
		// ローカル保存された自動保存プロジェクトの再読込み処理
		//------------------------------------------------------------

		private void LoadAutoSaveProjectFile(string autoSaveProjFile)
		{
			// A null or empty path, or a file that does not exist, returns before any input is
			// disabled.
			if (String.IsNullOrEmpty(autoSaveProjFile)) {
				return;
			}

			if (File.Exists(autoSaveProjFile) == false) {
				return;
			}

			MainWindowViewModel vm = (MainWindowViewModel)_mainWindow.DataContext;

			try {
				// Pen, touch, shortcuts and tool panels stay disabled while the questions are
				// shown; the finally block always restores them, even when an exception is
				// swallowed by the outer catch.
				vm.IgnorePenTouch = true;
				vm.IgnoreKeyboardShortCut = true;
				MainWindowViewModel.IsShowCursor = true;
				_mainWindow.EnableCapturePanel(false);
				_mainWindow.EnableRecorderPanel(false);
				_mainWindow.EnableEducationToolsPanel(false);

				DialogResult res = System.Windows.Forms.MessageBox.Show(Resource.String.Message.AskAutoSaveLoading, Resource.String.Label.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (res == DialogResult.Yes) {
					Action autoSaveLoadingDelegate = delegate
					{
						// After loading, a restart moves the file to the restart path and stores
						// that path in settings. Otherwise the file is deleted, ignoring errors,
						// and ProjectFilePath is cleared so the loaded project is not tied to the
						// auto-save file.
						vm.ProjectLoadCommand.Execute(new CommandParameterCollection() { new PenID(), DrawingMenuPosition.None, autoSaveProjFile });
						if (ApplicationModel.IsRestart) {
							File.Move(autoSaveProjFile, ApplicationModel.AutoSaveRestartProjectFilePath);
							SettingModel.UserProperties.Temporary.ProjectFilePath = ApplicationModel.AutoSaveRestartProjectFilePath;
						}
						else {
							try {
								File.Delete(autoSaveProjFile);
							}
							catch (Exception) {
							}
							vm.ProjectFilePath = null;
						}
					};

					// BeginInvoke queues the load instead of running it inline, so the load is not
					// covered by this method's try block or its input lockout.
					BeginInvoke(autoSaveLoadingDelegate);
				}
				else {
					bool collectAutoSaveProjFile = true;

					// Declining the reload leads to a second question, which offers to keep a copy
					// before the auto-save file is removed.
					res = System.Windows.Forms.MessageBox.Show(Resource.String.Message.AskAutoSaveProjectSave, Resource.String.Label.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (res == DialogResult.Yes) {
						try {
							string docDir = SettingModel.UserProperties.General.DocumentDirectoryPath;
							// The copy goes to a unique .wbpx path in the user's document
							// directory, so an existing project is not overwritten.
							string newProjFile = MainWindowViewModel.CreateUniqueFilePath(docDir, ".wbpx");

							File.Copy(autoSaveProjFile, newProjFile);

							System.Windows.Forms.MessageBox.Show(Resource.String.Message.FileSaved, Resource.String.Label.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						catch (Exception) {
							System.Windows.Forms.MessageBox.Show(Resource.String.Message.Error.FileSaveFailed, Resource.String.Label.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
							// A failed copy keeps the auto-save file on disk, so the data is not
							// lost when the save could not be made.
							collectAutoSaveProjFile = false;
						}
					}

					if (collectAutoSaveProjFile == true) {
						try {
							File.Delete(autoSaveProjFile);
						}
						catch (Exception) {
						}
					}
				}
			}
			catch (Exception) {
			}
			finally {
				_mainWindow.EnableCapturePanel(true);
				_mainWindow.EnableRecorderPanel(true);
				_mainWindow.EnableEducationToolsPanel(true);
				vm.IgnorePenTouch = false;
				vm.IgnoreKeyboardShortCut = false;
				MainWindowViewModel.IsShowCursor = false;

			}
		}

		#endregion

		#region Event handler

		/// <summary>
		/// Only forwards the event; all filtering happens in the gesture controller.
		/// </summary>
		internal void OnGesture(object sender, GestureEventArgs e)
		{
			_gestureCtrl.OnGesture(e);
		}

		/// <summary>
		/// Window filtering and event-type dispatch happen in ManipulationControl.OnManipulate.
		/// </summary>
		internal void OnManipulate(object sender, ManipulateEventArgs e)
		{
			_manipCtrl.OnManipulate(e);
		}
		#endregion

		/// <summary>
		/// Without an argument, the target display size is used. For example, 2560x1440 gives
		/// factors of about 1.333 on both axes; the float cast avoids integer division.
		/// </summary>
		public void UpdatePalmEraserSizeFactor(Size? screenSize = null)
		{
			if (screenSize == null) {
				screenSize = ApplicationModel.TargetDisplay.Bounds.Size;
			}

			_palmEraserSizeFactorX = (float)screenSize.Value.Width / ManipulationControl.BASE_RESOLUTION_WIDTH;
			_palmEraserSizeFactorY = (float)screenSize.Value.Height / ManipulationControl.BASE_RESOLUTION_HEIGHT;
		}

		/// <summary>
		/// Builds one exclusion rectangle for each touch pen in erase mode, sized from settings
		/// times the palm factors and centred on the pen. With a width setting of 200, a factor of
		/// 2 and a pen at X=1000, the rectangle covers X 800 to 1200. Any exception yields false.
		/// </summary>
		internal bool ContainPalmEraserInvalidRegion(Point location)
		{
			try {
				// 無効エリアリストの作成
				List<RectangleF> rects = new List<RectangleF>();
				foreach (PenInfo spenInfo in Pens) {
					if (spenInfo.Id.IsTouch && spenInfo.IsTouchEraseMode) {
						RectangleF rect = new RectangleF(0, 0, Settings.Default.PalmEraserInvalidateAreaWidth, Settings.Default.PalmEraserInvalidateAreaHeight);
						rect.Width *= _palmEraserSizeFactorX;
						rect.Height *= _palmEraserSizeFactorY;

						rect.X = spenInfo.Location.X - rect.Width / 2;
						rect.Y = spenInfo.Location.Y - rect.Height / 2;

						rects.Add(rect);
					}
				}

				foreach (RectangleF rect in rects) {
					// 無効エリアの中心に含まれているか
					if (rect.Contains(location)) {
						return true;
					}
				}
			}
			catch (Exception) {
			}

			return false;
		}

		/// <summary>
		/// Returns true when the check is disabled or on Windows 7. Otherwise it returns true only
		/// when both vendor and product IDs match a listed device, so an empty list yields false.
		/// </summary>
		private bool IsSupportPalmEraser(PenTouchEventArgs e)
		{
			// パームイレーサ機能が無効状態の場合は判定なし
			bool isEnabled = Settings.Default.IsEnableCheckPalmEraser;
			if (!isEnabled) {
				return true;
			}

			// Windows 7 の場合は判定なし（Windows 7 だと StylusInfo が取得できない）
			if (OperatingSystemExtensions.IsWindows7(Environment.OSVersion)) {
				return true;
			}

			// VendorID / ProductID を元にサポートしているか判定
			List<HidDeviceID> ids = SettingDialogViewModel.GetPalmEraserSupportedDevice();
			foreach (HidDeviceID id in ids) {
				if ((e.ProductId == id.ProductID) && (e.VendorId == id.VendorID)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Images are drawn in a first pass, so every other object is painted over them. objs is
		/// enumerated twice, so it must yield the same items each time.
		/// </summary>
		public static void DrawObjects(Graphics g, IEnumerable<DrawingObjectViewModel> objs, Point? offset, double? magnification)
		{
			// Draw ImageDrawingObject
			foreach (DrawingObjectViewModel obj in objs) {
				ImageDrawingObjectViewModel imgObj = obj as ImageDrawingObjectViewModel;
				if (imgObj != null) {
					bool loaded = false;

					// An unloaded image is loaded at its original size only for this draw and is
					// unloaded afterwards, so its image stays unloaded after the call.
					if (imgObj.Image == null) {
						imgObj.LoadImage(null, new System.Windows.Size(imgObj.OriginalBounds.Width, imgObj.OriginalBounds.Height));
						loaded = true;
					}

					DrawObject(g, obj, offset, magnification);

					if (loaded) {
						imgObj.UnloadImage();
					}
				}
			}

			// Draw Other DrawingObject
			foreach (DrawingObjectViewModel obj in objs) {
				if (!(obj is ImageDrawingObjectViewModel)) {
					DrawObject(g, obj, offset, magnification);
				}
			}
		}

		/// <summary>
		/// Returns the image data size of group children that were loaded here; a non-group object,
		/// or a group whose images were already loaded, returns 0.
		/// </summary>
		public static long DrawObject(Graphics g, DrawingObjectViewModel obj, Point? offset, double? magnification)
		{
			long imageDataSize = 0;

			DrawingObjectGroupViewModel groupObj = obj as DrawingObjectGroupViewModel;
			if (groupObj != null) {
				List<DrawingObjectViewModel> childObjs;
				try {
					// Lock
					groupObj.DrawingObjectsRWLock.AcquireReaderLock(Timeout.Infinite);

					// The child list is copied under the reader lock and drawn after the lock is
					// released, so drawing never holds the group lock.
					childObjs = new List<DrawingObjectViewModel>(groupObj.DrawingObjects);

				}
				finally {
					// Unlock
					groupObj.DrawingObjectsRWLock.ReleaseReaderLock();
				}

				// Child Draw ImageDrawingObject
				foreach (DrawingObjectViewModel childObj in childObjs) {
					if (childObj.Type == DrawingObjectType.Image) {
						ImageDrawingObjectViewModel imgObj = (ImageDrawingObjectViewModel)childObj;

						// LockImage guards only the null check and the load, which use
						// OriginalBounds2 when present and OriginalBounds otherwise; these child
						// images are not unloaded afterwards.
						imgObj.LockImage();

						try {
							if (imgObj.Image == null) {
								Rect rect = imgObj.OriginalBounds2 ?? imgObj.OriginalBounds;
								imgObj.LoadImage(null, rect.Size);
								imageDataSize += imgObj.ImageDataSize;
							}
						}
						finally {
							imgObj.UnlockImage();
						}

						InternalDrawObject(g, childObj, groupObj, offset, magnification);
					}
				}

				// Child Draw Other DrawingObject
				foreach (DrawingObjectViewModel childObj in childObjs) {
					if (childObj.Type != DrawingObjectType.Image) {
						InternalDrawObject(g, childObj, groupObj, offset, magnification);
					}
				}
			}
			else {
				InternalDrawObject(g, obj, null, offset, magnification);
			}

			return imageDataSize;
		}


		/// <summary>
		/// Applies magnification (default 1.0) and then the offset, so the offset is in unscaled
		/// units. An ungrouped line shape gets only these two and none of the per-object transforms
		/// below.
		/// </summary>
		private static void InternalDrawObject(Graphics g, DrawingObjectViewModel obj, DrawingObjectGroupViewModel groupObj, Point? offset, double? magnification)
		{
			float scale = (float)(magnification ?? 1.0);

			bool isDraw = true;
			if ((groupObj == null) && (obj.Type == DrawingObjectType.Shape) && (((ShapeDrawingObjectViewModel)obj).ShapeType == ShapeType.Line)) {
				isDraw = false;
			}

			if (obj.Type == DrawingObjectType.Image) {
				((ImageDrawingObjectViewModel)obj).DrawScale = scale;
			}

			g.ScaleTransform(scale, scale);
			if (offset != null) {
				g.TranslateTransform(offset.Value.X, offset.Value.Y);
			}

			if (isDraw) {
				bool isTranslate = true;
				bool isRotate = true;
				bool isResize = true;

				bool forceIntTranslate = false;
				// The translation is Bounds minus OriginalBounds; Bounds.X 150 with
				// OriginalBounds.X 100 gives transX 50. Images, text and shapes zero it and skip
				// resizing.
				float transX = (float)(obj.Bounds.X - obj.OriginalBounds.X);
				float transY = (float)(obj.Bounds.Y - obj.OriginalBounds.Y);

				// A width of 200 against an original of 100 gives scaleW 2. No check for a zero
				// original width exists, so the value depends on float division.
				float scaleW = (float)(obj.Bounds.Width / obj.OriginalBounds.Width);
				float scaleH = (float)(obj.Bounds.Height / obj.OriginalBounds.Height);

				if ((obj.Type == DrawingObjectType.Image) || (obj.Type == DrawingObjectType.Text)) {
					forceIntTranslate = true;

					isResize = false;

					if (obj.Type == DrawingObjectType.Text) {
						TextDrawingObjectViewModel textObj = obj as TextDrawingObjectViewModel;
						if (textObj != null) {
							// Text marked IsUnroated skips both group rotation and its own
							// rotation.
							if (textObj.IsUnroated) {
								isRotate = false;
							}
						}
					}
				}
				else if (obj.Type == DrawingObjectType.Shape) {
					forceIntTranslate = true;

					isResize = false;
				}

				if (forceIntTranslate) {
					transX = 0;
					transY = 0;
				}

				if (isTranslate) {
					g.TranslateTransform(transX, transY);
				}
				if (isRotate) {
					if (groupObj != null) {
						// Group rotation is applied first, about the group's rotation centre or
						// its bounds centre. Subtracting trans compensates for the translation
						// already applied.
						System.Windows.Point rotateCenter = groupObj.RotationCenter ?? groupObj.Bounds.Center();
						g.TranslateTransform((float)(rotateCenter.X - transX), (float)(rotateCenter.Y - transY));
						g.RotateTransform((float)(groupObj.RotationAngle + groupObj.RotationAngleDifference));
						g.TranslateTransform(-(float)(rotateCenter.X - transX), -(float)(rotateCenter.Y - transY));
					}

					System.Windows.Point center = obj.RotationCenter ?? obj.Bounds.Center();
					// RotationAngle2, when set, overrides RotationAngle, and
					// RotationAngleDifference is added to it.
					double angle = obj.RotationAngle2 ?? obj.RotationAngle;

					g.TranslateTransform((float)(center.X - transX), (float)(center.Y - transY));
					g.RotateTransform((float)(angle + obj.RotationAngleDifference));
					g.TranslateTransform(-(float)(center.X - transX), -(float)(center.Y - transY));
				}

				if (isResize) {
					// Bounds.X minus transX equals OriginalBounds.X, so the scale pivots on the
					// original top-left corner.
					g.TranslateTransform((float)(obj.Bounds.X - transX), (float)(obj.Bounds.Y - transY));
					g.ScaleTransform((float)scaleW, (float)scaleH);
					g.TranslateTransform(-(float)(obj.Bounds.X - transX), -(float)(obj.Bounds.Y - transY));
				}
			}

			// Up to five attempts are made; an image waits 100 ms before retrying, while other
			// types retry at once. After five failures the loop ends silently.
			for (int retry = 0; retry < 5; retry++) {
				try {
					DrawingObjectDrawer.DrawObject(g, obj);
				}
				catch (Exception e) {
					// ResetTransform() の前に例外が発生すると以後のオブジェクト描画位置が異常になるため、直前のオブジェクト追加で例外発生した場合は再試行する
					Trace.WriteLine(e);

					if (obj.Type == DrawingObjectType.Image) {
						Trace.WriteLine("DrawObject again.");
						Thread.Sleep(100);
						continue;
					}
					continue;
				}
				break;
			}

			// Always reached after the retry loop; it clears every transform on g, including any
			// transform the caller had set before.
			g.ResetTransform();
		}

		//------------------------------------------------------------
		// 描画状態のスクリーンショットの作成
		// （デスクトップキャプチャ編集時のサムネイル並び順調整用）
		//------------------------------------------------------------

		public static bool CreateDesktopCaptureFile()
		{
			// 出力ファイル名
			string filePath = ApplicationModel.DesktopCaptureFilePath;

			// デスクトップのウィンドウハンドル
			IntPtr desktopWnd = PInvokeUtil.GetDesktopWindow();

			// 全体（キャンバスの範囲ではなく、ビューポートの範囲）を保存する
			return PInvokeUtil.SaveWindowImage(filePath, desktopWnd, IntPtr.Zero) == 0;
		}

		// メッセージダイアログヘルパ表示
		void ShowErrorMessageBoxDrawingForm(string text)
		{
			// The disabling steps run before the try block. ObjectForceComplete runs before the
			// WPF message box, which has no caption and is owned by the main window, so the form
			// is blocked until it closes.
			MainWindowViewModel vm = _mainWindow.DataContext as MainWindowViewModel;

			vm.IgnorePenTouch = true;
			vm.IgnoreKeyboardShortCut = true;
			MainWindowViewModel.IsShowCursor = true;
			_mainWindow.EnableCapturePanel(false);
			_mainWindow.EnableRecorderPanel(false);
			_mainWindow.EnableEducationToolsPanel(false);

			try {
				vm.ObjectForceComplete(false);	// 入力オブジェクトが存在する場合は、強制的に終了させる
				MessageBox.Show(_mainWindow, text, null, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally {
				_mainWindow.EnableCapturePanel(true);
				_mainWindow.EnableRecorderPanel(true);
				_mainWindow.EnableEducationToolsPanel(true);
				MainWindowViewModel.IsShowCursor = false;
				vm.IgnorePenTouch = false;
				vm.IgnoreKeyboardShortCut = false;
			}
		}

	}
	#endregion
}
