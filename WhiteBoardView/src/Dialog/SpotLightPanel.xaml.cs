/*
 * Shows a spotlight: an elliptical area defined by EllipseGeometry1, a second ellipse
 * EllipseGeometry2 sized from it, and a close button, all moved and reshaped by pen touches. Pen
 * events come in through the IPenTouchEventListener methods, which look up the pen in the main
 * window's view model and pass it to OnTouchDown, OnTouchMove or OnTouchUp. A touch-down records
 * the start point, the pen, the ellipse's bounds and a drag mode, which is resize by quadrant when
 * Path2 is hit and move otherwise. Moves feed that state to TransformSpotLight, and the same pen's
 * touch-up clears it. SetBounds writes both ellipses and places the close button, and GetBounds
 * reads the bounds back from EllipseGeometry1.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Application;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View.Dialog
{
	/// <summary>
	/// SpotLightPanel.xaml の相互作用ロジック
	/// </summary>
	partial class SpotLightPanel : System.Windows.Controls.UserControl, IPenTouchEventListener
	{
		public const int MIN_RADIUS = 50;

		/// <summary>
		/// Drag state: all four are set together by the touch-down that starts a drag, and cleared
		/// together by that pen's touch-up or by the close button. _initialBounds keeps the ellipse
		/// as it was at touch-down, so each move is computed from the start of the drag rather than
		/// step by step.
		/// </summary>
		private Point? _dragStartPos;
		private PenID? _dragPenId;
		private SelectionHandleType? _dragMode;
		private Rect? _initialBounds;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpotLightPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// ビューがアンロードされた時に呼び出されます
		/// </summary>
		private void SpotLightPanel_Unloaded(object sender, RoutedEventArgs e)
		{
			MainWindow mainWindow = this.FindVisualAncestor<MainWindow>();
			if (mainWindow != null)
			{
				mainWindow.CloseSpotLightDialog();
			}
		}

		/// <summary>
		/// サイズが変更された時に呼び出されます
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SpotLightPanel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Keeps RectangleGeometry covering the whole control after every size change.
			this.RectangleGeometry.Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height);
		}

		/// <summary>
		/// 閉じるボタンが押された時に呼び出されます
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			// Resets any drag in progress and shows Path2 again, because a resize drag hides it
			// and only a touch-up would otherwise restore it.
			_dragStartPos = null;
			_dragMode = null;
			_initialBounds = null;
			_dragPenId = null;
			this.Path2.Visibility = Visibility.Visible;
			MainWindow mainWindow = this.FindVisualAncestor<MainWindow>();
			if (mainWindow != null)
			{
				mainWindow.CloseSpotLightDialog();
			}
		}

		#region IPenTouchEventListener  メンバ

		/// <summary>
		/// A sender that is not a MainWindow returns false, and any exception, including a failed
		/// cast of DataContext, is swallowed as false; otherwise the result of OnTouchDown is
		/// returned.
		/// </summary>
		bool IPenTouchEventListener.TouchDown(
			object sender,
			PenTouchEventArgs e)
		{
			try
			{
				MainWindow parentWindow = sender as MainWindow;
				if (parentWindow == null)
				{
					return false;
				}

				var viewModel = (MainWindowViewModel)parentWindow.DataContext;

				PenInfo penInfo = viewModel.Pens.GetPen(e.PenID);
				return this.OnTouchDown(penInfo, e);
			}
			catch (Exception)
			{
				return false;
			}
		}

		bool IPenTouchEventListener.TouchUp(
			object sender,
			PenTouchEventArgs e)
		{
			try
			{
				MainWindow parentWindow = sender as MainWindow;
				if (parentWindow == null)
				{
					return false;
				}

				var viewModel = (MainWindowViewModel)parentWindow.DataContext;

				PenInfo penInfo = viewModel.Pens.GetPen(e.PenID);
				return this.OnTouchUp(penInfo, e);
			}
			catch (Exception)
			{
				return false;
			}
		}

		bool IPenTouchEventListener.TouchMove(
			object sender,
			PenTouchEventArgs e)
		{
			try
			{
				MainWindow parentWindow = sender as MainWindow;
				if (parentWindow == null)
				{
					return false;
				}

				var viewModel = (MainWindowViewModel)parentWindow.DataContext;

				PenInfo penInfo = viewModel.Pens.GetPen(e.PenID);
				return this.OnTouchMove(penInfo, e);
			}
			catch (Exception)
			{
				return false;
			}
		}

		#endregion

		/// <summary>
		/// True from the touch-down that starts a drag until that pen lifts or the close button is
		/// clicked.
		/// </summary>
		public bool IsDragging
		{
			get
			{
				return this._dragStartPos.HasValue;
			}
		}

		/// <summary>
		/// タッチペンを下した時に呼び出されます
		/// </summary>
		/// <param name="penInfo"></param>
		/// <param name="e"></param>
		private bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
		{
			// Marks the close button as pressed by this pen if the touch lands on it while it is
			// enabled; OnTouchUp removes the mark.
			ButtonBase[] buttons = { 
				this.CloseButton, 
			};
			foreach (ButtonBase button in buttons)
			{
				if (button.IsEnabled)
				{
					Rect rectOnScreen = button.GetRectOnScreen();
					if (rectOnScreen.Contains(e.Location.ToWindowsPoint()))
					{
						button.AddButtonPressedPenId(e.PenID);
					}
				}
			}
			// Only the first pen starts a drag; a second pen touching during a drag leaves the
			// drag state as it is, but still closes the submenu and returns true.
			if (this._dragStartPos == null)
			{
				Point startPos = e.Location.ToWindowsPoint();
				this._dragStartPos = startPos;
				this._dragPenId = penInfo.Id;
				this._initialBounds = new Rect(
					this.EllipseGeometry1.Center.X - this.EllipseGeometry1.RadiusX,
					this.EllipseGeometry1.Center.Y - this.EllipseGeometry1.RadiusY,
					this.EllipseGeometry1.RadiusX * 2,
					this.EllipseGeometry1.RadiusY * 2);
				// A hit on Path2 starts a resize, and the quadrant of the start point relative to
				// the ellipse center picks the handle; ties go to left and top. Example: center
				// (400,300) and start (350,350) give ResizeBottomLeft.
				Path path = this.HitTest(e.GetPosition(this)) as Path;
				if (path != null && path.Name == "Path2")
				{
					this.Path2.Visibility = Visibility.Hidden;
					if (startPos.X <= this.EllipseGeometry1.Center.X)
					{
						if (startPos.Y <= this.EllipseGeometry1.Center.Y)
						{
							this._dragMode = SelectionHandleType.ResizeTopLeft;
						}
						else
						{
							this._dragMode = SelectionHandleType.ResizeBottomLeft;
						}
					}
					else
					{
						if (startPos.Y <= this.EllipseGeometry1.Center.Y)
						{
							this._dragMode = SelectionHandleType.ResizeTopRight;
						}
						else
						{
							this._dragMode = SelectionHandleType.ResizeBottomRight;
						}
					}
				}
				else
				{
					this._dragMode = SelectionHandleType.Move;
				}
			}

			MainWindow mainWindow = this.FindVisualAncestor<MainWindow>();
			if (mainWindow != null)
			{
				mainWindow.CloseSubMenu();
			}
			return true;
		}

		/// <summary>
		/// タッチペンを上げた時に呼び出されます
		/// </summary>
		/// <param name="penInfo"></param>
		/// <param name="e"></param>
		private bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
		{
			ButtonBase[] buttons = { 
				this.CloseButton, 
			};
			foreach (ButtonBase button in buttons)
			{
				button.RemoveButtonPressedPenId(e.PenID);
			}
			// Only the pen that started the drag ends it. The method always returns false, even
			// after ending a drag.
			if (this._dragPenId == penInfo.Id)
			{
				this._dragStartPos = null;
				this._dragMode = null;
				this._initialBounds = null;
				this._dragPenId = null;
				this.Path2.Visibility = Visibility.Visible;
			}

			return false;
		}

		/// <summary>
		/// タッチペンを移動した時に呼び出されます
		/// </summary>
		/// <param name="penInfo"></param>
		/// <param name="e"></param>
		private bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
		{
			// Every move clears hover highlights in the main window and in the capture, recorder
			// and education tool dialogs before this control tracks its own.
			var parentWindow = this.FindVisualAncestor<MainWindow>();
			if (parentWindow != null)
			{
				parentWindow.ClearMouseOver();

				// キャプチャダイアログのボタンハイライトをクリア
				parentWindow.CaptureDialog?.ClearButtonHilight();

				// 録画ダイアログのボタンハイライトをクリア
				parentWindow.RecorderDialog?.ClearButtonHilight();

				// 教育ツールダイアログのボタンハイライトをクリア
				var educationDialog = parentWindow.EducationToolsDialog;
				educationDialog?.ClearButtonHilight();
			}
			ButtonBase[] buttons = { 
				this.CloseButton, 
			};
			foreach (ButtonBase button in buttons)
			{
				Rect rectOnScreen = button.GetRectOnScreen();
				if (rectOnScreen.Contains(e.Location.ToWindowsPoint()) && button.IsEnabled)
				{
					button.AddMouseOverPenId(e.PenID);
				}
				else
				{
					button.RemoveMouseOverPenId(e.PenID);
				}
			}
			// _dragMode is set in the same step as _initialBounds, so it has a value whenever this
			// call is reached.
			if (this._dragPenId == penInfo.Id && this._dragStartPos != null)
			{
				if (this._initialBounds != null)
				{
					this.TransformSpotLight(this._dragStartPos.Value, e.Location.ToWindowsPoint(), this._initialBounds.Value, this._dragMode.Value);
				}
			}

			return true;
		}

		public void ClearButtonHilight()
		{
			ButtonBase[] buttons = { 
				this.CloseButton, 
			};
			foreach (ButtonBase button in buttons)
			{
				button.ClearHilight();
			}
		}

		/// <summary>
		/// スポットライトの透過範囲内かどうかを取得します
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		public bool InRange(Point pos)
		{
			// A hidden spotlight never counts as in range.
			if (!this.IsVisible)
			{
				return false;
			}
			// The close button's bounds are converted to this control's coordinates, and a point
			// on the button counts as in range.
			Rect rect = VisualTreeHelper.GetDescendantBounds(this.CloseButton);
			if (!rect.IsEmpty)
			{
				rect = this.CloseButton.TransformToAncestor(this).TransformBounds(rect);
				if (rect.Contains(pos))
				{
					return true;
				}
			}
			// Tests the point against the ellipse with a System.Drawing path; the result is true
			// only when the point lies outside the ellipse.
			using (
				System.Drawing.Drawing2D.GraphicsPath path =
					new System.Drawing.Drawing2D.GraphicsPath())
			{
				path.AddEllipse(
					(float)(this.EllipseGeometry1.Center.X - this.EllipseGeometry1.RadiusX),
					(float)(
						this.EllipseGeometry1.Center.Y -
						this.EllipseGeometry1.RadiusY),
					(float)(this.EllipseGeometry1.RadiusX * 2),
					(float)(this.EllipseGeometry1.RadiusY * 2));
				return !path.IsVisible(pos.ToDrawingPoint());
			}
		}

		/// <summary>
		/// スポットライトを変形 / 移動させます
		/// </summary>
		/// <param name="startPos"></param>
		/// <param name="curPos"></param>
		private void TransformSpotLight(
			Point startPos,
			Point curPos,
			Rect initialBounds,
			SelectionHandleType mode)
		{
			System.Drawing.Rectangle targetBounds = ApplicationModel.TargetDisplay.Bounds;
			Rect bounds = initialBounds;
			double dx = curPos.X - startPos.X;
			double dy = curPos.Y - startPos.Y;
			// A move shifts the starting bounds by the drag delta, then ReviseBoundsPosition
			// limits the new position.
			if (mode.IsMove())
			{
				bounds.X = initialBounds.X + dx;
				bounds.Y = initialBounds.Y + dy;
				this.ReviseBoundsPosition(ref bounds);
			}
			else
			{
				// Example: initial Left 100, width 200 and center 200; a start at X 290 anchors on
				// Left 100. Moving to 390 gives ratio 290/190 and width about 305 with X still
				// 100. Moving past the anchor to 50 gives ratio 50/190, width about 152.6 and X =
				// 100 + 100 - 152.6 = 47.4.
				Point center = initialBounds.Center();

				// ドラッグしたハンドルの反対側をアンカー位置とする
				Point anchorPos = new Point()
				{
					X = startPos.X >= center.X ? initialBounds.Left : initialBounds.Right,
					Y = startPos.Y >= center.Y ? initialBounds.Top : initialBounds.Bottom
				};

				// Widthの更新
				double widthRatio = Math.Abs(curPos.X - anchorPos.X) / Math.Abs(startPos.X - anchorPos.X);
				if ((curPos.X - anchorPos.X) * (startPos.X - anchorPos.X) > 0)
				{
					// アンカー位置から見て開始位置と同じ側にある場合
					bounds.Width = Math.Max(bounds.Width * widthRatio, 100);
					// The casts truncate both values, so the anchor matches the left edge even
					// when they differ only in their fractions.
					if ((int)anchorPos.X != (int)initialBounds.X)
					{
						bounds.X = initialBounds.Right - bounds.Width;
					}
				}
				else
				{
					// アンカー位置を越えて反対側に動かされた場合
					bounds.Width = bounds.Width * widthRatio + 100;
					if ((int)anchorPos.X != (int)initialBounds.X)
					{
						bounds.X = anchorPos.X - 100;
					}
					else
					{
						bounds.X = initialBounds.Left + 100 - bounds.Width;
					}
				}

				// シーン範囲外にスポットライトが出た場合は、元の位置に戻す
				if (bounds.X < (-bounds.Width / 2) || bounds.X + bounds.Width > targetBounds.Width + (bounds.Width / 2))
				{
					// This test is true when the new center lies outside 0 to the display width. X
					// and width then fall back to the ellipse's current bounds, not those from the
					// start of the drag.
					Rect rect = this.GetBounds();
					bounds.X = rect.X;
					bounds.Width = rect.Width;
				}

				// Heightの更新
				double heightRatio = Math.Abs(curPos.Y - anchorPos.Y) / Math.Abs(startPos.Y - anchorPos.Y);
				if ((curPos.Y - anchorPos.Y) * (startPos.Y - anchorPos.Y) > 0)
				{
					// アンカー位置から見て開始位置と同じ側にある場合
					bounds.Height = Math.Max(bounds.Height * heightRatio, 100);
					if ((int)anchorPos.Y != (int)initialBounds.Y)
					{
						bounds.Y = initialBounds.Bottom - bounds.Height;
					}
				}
				else
				{
					// アンカー位置を越えて反対側に動かされた場合
					bounds.Height = bounds.Height * heightRatio + 100;
					if ((int)anchorPos.Y != (int)initialBounds.Y)
					{
						bounds.Y = anchorPos.Y - 100;
					}
					else
					{
						bounds.Y = initialBounds.Top + 100 - bounds.Height;
					}
				}

				// シーン範囲外にスポットライトが出た場合は、元の位置に戻す
				if (bounds.Y < (-bounds.Height / 2) || bounds.Y + bounds.Height > targetBounds.Height + (bounds.Height / 2))
				{
					// The same fallback as for the width, applied to Y and height against the
					// display height.
					Rect rect = this.GetBounds();
					bounds.Y = rect.Y;
					bounds.Height = rect.Height;
				}
			}
			this.SetBounds(bounds);
		}

		/// <summary>
		/// Builds the bounding rectangle of EllipseGeometry1 from its center and radii.
		/// </summary>
		public Rect GetBounds()
		{
			Rect bounds = new Rect();
			Point center = this.EllipseGeometry1.Center;
			bounds.X = center.X - this.EllipseGeometry1.RadiusX;
			bounds.Y = this.EllipseGeometry1.Center.Y - this.EllipseGeometry1.RadiusY;
			bounds.Width = this.EllipseGeometry1.RadiusX * 2;
			bounds.Height = this.EllipseGeometry1.RadiusY * 2;
			return bounds;
		}

		public void SetBounds(Rect bounds)
		{
			// Width and height below 100 are raised to 100 before the ellipses are written.
			if (bounds.Width < 100)
			{
				bounds.Width = 100;
			}
			if (bounds.Height < 100)
			{
				bounds.Height = 100;
			}
			this.EllipseGeometry1.RadiusX = bounds.Width / 2;
			this.EllipseGeometry1.RadiusY = bounds.Height / 2;
			this.EllipseGeometry1.Center = bounds.Center();
			// EllipseGeometry2 is larger by half of Path2's stroke thickness minus 1; a thickness
			// of 10 adds 4 to each radius.
			double bold = this.Path2.StrokeThickness / 2 - 1;
			this.EllipseGeometry2.RadiusX = this.EllipseGeometry1.RadiusX + bold;
			this.EllipseGeometry2.RadiusY = this.EllipseGeometry1.RadiusY + bold;
			this.EllipseGeometry2.Center = this.EllipseGeometry1.Center;

			Rect targetRect = ApplicationModel.TargetDisplay.Bounds.ToRect();
			Rect closeRect = new Rect(
				bounds.Right - this.CloseButton.ActualWidth,
				bounds.Top,
				this.CloseButton.ActualWidth,
				this.CloseButton.ActualHeight);
			// Tries the close button at top-right, then bottom-right, then top-left, and stops at
			// the first spot that fits inside the display rectangle. If none fits, the loop ends
			// with the button at bottom-left, which is never tested.
			int loopCount = 0;
			for (; loopCount < 3; loopCount++)
			{
				if (targetRect.Contains(closeRect))
				{
					break;
				}
				if (loopCount == 0)
				{
					closeRect.X = bounds.Right - this.CloseButton.ActualWidth;
					closeRect.Y = bounds.Bottom - this.CloseButton.ActualHeight;
				}
				else if (loopCount == 1)
				{
					closeRect.X = bounds.X;
					closeRect.Y = bounds.Y;
				}
				else
				{
					closeRect.X = bounds.X;
					closeRect.Y = bounds.Bottom - this.CloseButton.ActualHeight;
				}
			}
			Canvas.SetLeft(this.CloseButton, closeRect.Left);
			Canvas.SetTop(this.CloseButton, closeRect.Top);
		}

		/// <summary>
		/// Limits X and Y so that X plus RadiusX stays within the display. With a display from 0 to
		/// 1920 and a radius of 100, X is limited to -100 to 1820.
		/// </summary>
		private void ReviseBoundsPosition(ref Rect bounds)
		{
			var targetBounds = ApplicationModel.TargetDisplay.Bounds;
			double left = targetBounds.Left - EllipseGeometry1.RadiusX;
			double top = targetBounds.Top - EllipseGeometry1.RadiusY;
			double right = targetBounds.Right - EllipseGeometry1.RadiusX;
			double bottom = targetBounds.Bottom - EllipseGeometry1.RadiusY;
			bounds.X = Math.Min(Math.Max(bounds.X, left), right);
			bounds.Y = Math.Min(Math.Max(bounds.Y, top), bottom);
		}

		/// <summary>
		/// When the center lies beyond a display edge, keeps the outer edge fixed and resizes the
		/// bounds so the center lands exactly on that edge.
		/// </summary>
		private void ReviseBoundsSize(ref Rect bounds)
		{
			var targetBounds = ApplicationModel.TargetDisplay.Bounds;
			Point center = bounds.Center();
			if (center.X < targetBounds.Left)
			{
				bounds.Width = (targetBounds.Left - bounds.Left) * 2;
			}
			else if (center.X > targetBounds.Right)
			{
				double width = bounds.Right - targetBounds.Right;
				bounds.X = targetBounds.Right - width;
				bounds.Width = width * 2;
			}
			if (center.Y < targetBounds.Top)
			{
				bounds.Height = (targetBounds.Top - bounds.Top) * 2;
			}
			else if (center.Y > targetBounds.Bottom)
			{
				double height = bounds.Bottom - targetBounds.Bottom;
				bounds.Y = targetBounds.Bottom - height;
				bounds.Height = height * 2;
			}
		}

		internal void ChangeWindowBounds(
			System.Drawing.Rectangle newBounds,
			System.Drawing.Rectangle oldBounds)
		{
			// Sizes below the minimum display resolution are ignored, and the spotlight keeps its
			// current geometry.
			var minimumResolution = ApplicationModel.MinimumDisplayResolution;
			if (newBounds.Width < minimumResolution.Width ||
				newBounds.Height < minimumResolution.Height)
			{
				return;
			}
			// Scales position and size by the ratio of new to old size. Example: going from
			// 1920x1080 to 1280x720 turns X 600 and width 300 into X 400 and width 200.
			double widthRatio = newBounds.Width / (double)oldBounds.Width;
			double heightRatio = newBounds.Height / (double)oldBounds.Height;
			Rect bounds = this.GetBounds();
			bounds.X *= widthRatio;
			bounds.Y *= heightRatio;
			bounds.Width *= widthRatio;
			bounds.Height *= heightRatio;
			// The center is computed once, and any axis whose center falls outside the new bounds
			// is recentered on the edge it crossed.
			Point Center = bounds.Center();
			if (Center.X < newBounds.Left)
			{
				bounds.X = newBounds.Left - bounds.Width / 2;
			}
			else if (Center.X > newBounds.Right)
			{
				bounds.X = newBounds.Right - bounds.Width / 2;
			}
			if (Center.Y < newBounds.Top)
			{
				bounds.Y = newBounds.Top - bounds.Height / 2;
			}
			else if (Center.Y > newBounds.Bottom)
			{
				bounds.Y = newBounds.Bottom - bounds.Height / 2;
			}
			// The control is moved and resized to the new display first; SetBounds then applies
			// the 100 minimum and places the close button again.
			Canvas.SetLeft(this, newBounds.Left);
			Canvas.SetTop(this, newBounds.Top);
			this.Width = newBounds.Width;
			this.Height = newBounds.Height;
			this.SetBounds(bounds);
		}
	}
}
