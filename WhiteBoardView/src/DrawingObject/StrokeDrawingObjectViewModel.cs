/*
 * Wraps a stroke drawing object for the view. It exposes the object's pen settings as
 * change-notifying properties and builds a widened GDI+ outline of its strokes. It also lays out
 * selection handles and hit-tests the strokes against an eraser path. For pressure-sensitive
 * drawing, it splits incoming stylus points into runs of equal pressure that are stored in
 * DrawingStroke objects. Two fields, _drawPoints and _prePressFact, hold the unfinished run
 * between calls to CreateDrawStrokeForPenPress, so InitDrawStrokeForPenPress has to reset them
 * before a new stroke is fed in. StrokesRWLock guards reads of Strokes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework;

namespace WhiteBoard.View.DrawingObject
{
	/// <summary>
	/// The view model for a freehand stroke object. Its pen attributes live in the model and are
	/// read through StrokeDrawingObject.
	/// </summary>
	class StrokeDrawingObjectViewModel : DrawingObjectViewModel
	{
		/// <summary>
		/// Volatile, so a value written by one thread is seen by reads on other threads without
		/// taking a lock.
		/// </summary>
		volatile bool _isRendered;

		public StrokeDrawingObjectViewModel()
			: this(DrawingObjectFactory.CreateStrokeDrawingObject())
		{

		}

		public StrokeDrawingObjectViewModel(Stroke stroke)
			: this(DrawingObjectFactory.CreateStrokeDrawingObject(stroke))
		{
			
		}

		public StrokeDrawingObjectViewModel(StrokeCollection strokes)
			: this(DrawingObjectFactory.CreateStrokeDrawingObject(strokes))
		{

		}

		/// <summary>
		/// Holds the run of points at the current pressure that has not yet been handed to a
		/// DrawingStroke. After each flush it is seeded with the last flushed point, so the next
		/// run starts where the previous one ended.
		/// </summary>
		DrawPoints _drawPoints = new DrawPoints();
		/// <summary>
		/// NaN means no point has been seen since the last reset, so the first point simply adopts
		/// its own pressure.
		/// </summary>
		float _prePressFact = float.NaN;
	   
		/// <summary>
		/// The other constructors create a model object through the factory and chain to this one.
		/// </summary>
		public StrokeDrawingObjectViewModel(IStrokeDrawingObject drawObj)
			: base(drawObj)
		{
			this.StrokesRWLock = new ReaderWriterLock();
			this.DrawingStrokes = new DrawingStrokeCollection(drawObj.Strokes);
			this.DrawingStrokesRWLock = new ReaderWriterLock();

			// Rebuilds the pressure runs for strokes that already exist. This pairs Strokes and
			// DrawingStrokes by position, which works because DrawingStrokes was just built from
			// the same collection in the same order. The Init call clears the carried run so it
			// cannot leak from one stroke into the next.
			if (this.UsePenPressure == true)
			{
				int index = 0;
				foreach (Stroke stroke in this.Strokes)
				{
					DrawingStroke drawingStroke = this.DrawingStrokes[index++];
					this.InitDrawStrokeForPenPress(drawingStroke);
					this.CreateDrawStrokeForPenPress(drawingStroke, stroke.StylusPoints);
				}
			}
		}
		/// <summary>
		/// Adds one figure per stroke in stored coordinates, widens the path by the pen, then moves
		/// it into place with a single matrix. When trans or scale is not given, it is derived from
		/// bounds against OriginalBounds. For example, a bounds width of 200 over an original width
		/// of 100 gives scaleX 2.
		/// </summary>
		protected internal override void OnGetGraphicsPath(System.Drawing.Drawing2D.GraphicsPath graphPath, Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds, float outlineMargin, float outlineMargin2)
		{
			if (!bounds.HasValue)
			{
				bounds = this.Bounds;
			}
			
			float translateX = (float)(trans.HasValue ? trans.Value.X : bounds.Value.X - OriginalBounds.X);
			float translateY = (float)(trans.HasValue ? trans.Value.Y : bounds.Value.Y - OriginalBounds.Y);
			float scaleX = (float)(scale.HasValue ? scale.Value.Width : bounds.Value.Width / OriginalBounds.Width);
			float scaleY = (float)(scale.HasValue ? scale.Value.Height : bounds.Value.Height / OriginalBounds.Height);

			

			try
			{
				
				StrokesRWLock.AcquireReaderLock(Timeout.Infinite);
				if (this.Strokes.Count == 0)
				{
				   return;
				}
				foreach (var stroke in this.Strokes)
				{
					graphPath.StartFigure();
					var points = new List<System.Drawing.Point>();
					// Consecutive duplicate stylus points are skipped. The comparison uses the
					// double values, while the stored point is truncated to int.
					double fx = -1;
					double fy = -1;
					for (int i = 0; i < stroke.StylusPoints.Count; i++)
					{
						if (fx == stroke.StylusPoints[i].X && fy == stroke.StylusPoints[i].Y)
						{
							continue;
						}
						points.Add(new System.Drawing.Point((int)stroke.StylusPoints[i].X, (int)stroke.StylusPoints[i].Y));
						fx = stroke.StylusPoints[i].X;
						fy = stroke.StylusPoints[i].Y;
					}
					// The array has at least two slots so that a stroke with a single point can
					// still be drawn.
					var points2 = new System.Drawing.Point[Math.Max(points.Count, 2)];
					if (points.Count == 1)
					{
						points2[0] = points[0];
						points2[1] = points[0]; // 表示できないので、もう一つ増やす
					}
					else
					{
						for (int i = 0; i < points.Count; i++)
						{
							points2[i] = points[i];
						}
					}
					// Three or more points become a smoothed curve through all of them. Otherwise
					// a straight line is drawn, and two equal points are pushed one pixel apart
					// diagonally so the widened line has some length.
					if (points2.Length >= 3)
					{
						graphPath.AddCurve(points2);
					}
					else
					{
						if (points2.Length == 1 || points2[0] == points2[1])
						{
							points2[1] = new System.Drawing.Point(points2[0].X + 1, points2[0].Y + 1); // 表示できないので、点をずらす
						}
						graphPath.AddLines(points2);
					}
				}
			}
			finally
			{
				StrokesRWLock.ReleaseReaderLock();
			}


			using (var pen = DrawingObjectDrawer.CreateStrokeDrawPen(this))
			{
				pen.Width += outlineMargin * 2;
				// outlineMargin2 is divided by the larger scale factor so it ends up as a fixed
				// width after the matrix scales the path. For example, a margin of 5 at scale 2
				// adds 5 here, which becomes 10 after scaling, or 5 on each side.
				pen.Width += outlineMargin2 * 2 / Math.Max(scaleX, scaleY);
				try
				{
					// Widen replaces the centreline with its filled outline, so the result is an
					// area. If memory runs out, the exception is swallowed and the path is left as
					// it was.
					graphPath.Widen(pen);
				}
				catch (OutOfMemoryException) // ストロークの線幅が大きすぎると、負荷が掛かり、メモリ不足になる場合がある
				{
				}
			}
			// GDI+ Matrix calls prepend by default, so points pass through these steps bottom to
			// top. First they are scaled about (bounds.X - translateX, bounds.Y - translateY),
			// which is OriginalBounds' corner when trans is absent. Then they are rotated about
			// the rotation centre shifted back into stored coordinates. After that come the
			// translation, the magnification, and finally the offset.
			using (Matrix _matrix = new Matrix())
			{
				if (offset.HasValue)
				{
					_matrix.Translate((float)-offset.Value.X, (float)-offset.Value.Y);
				}
				_matrix.Scale((float)magnification, (float)magnification);
				_matrix.Translate(translateX, translateY);
				var rotationCenter = this.RotationCenter ?? bounds.Value.Center();
				_matrix.Translate((float)(rotationCenter.X - translateX), (float)(rotationCenter.Y - translateY));
				// The angle argument wins, then RotationAngle2, then RotationAngle.
				_matrix.Rotate((float)(angle ?? RotationAngle2 ?? RotationAngle));
				_matrix.Translate(-(float)(rotationCenter.X - translateX), -(float)(rotationCenter.Y - translateY));
				_matrix.Translate((float)(bounds.Value.X - translateX), (float)(bounds.Value.Y - translateY));
				_matrix.Scale(scaleX, scaleY);
				_matrix.Translate(-(float)(bounds.Value.X - translateX), -(float)(bounds.Value.Y - translateY));
				graphPath.Transform(_matrix);
			}
		}

		/// <summary>
		/// Handle rectangles are in the same coordinates as Bounds. Corner and edge-midpoint resize
		/// handles are 20 by 20 and centred on their point. The 40 by 40 context menu handle starts
		/// 20 units to the right of the top-right corner.
		/// </summary>
		protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
		{
			var bounds = this.Bounds;
			var handlesList = new List<SelectionHandleInfo>();
			
			handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu) { Bounds = new Rect(bounds.TopRight.X - 10 + 30, bounds.TopRight.Y, 40, 40) });

			if (this.IsResizeEnabled())
			{
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft) { Bounds = new Rect(bounds.TopLeft.X - 10, bounds.TopLeft.Y - 10, 20, 20) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight) { Bounds = new Rect(bounds.TopRight.X - 10, bounds.TopRight.Y - 10, 20, 20) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft) { Bounds = new Rect(bounds.BottomLeft.X - 10, bounds.BottomLeft.Y - 10, 20, 20) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight) { Bounds = new Rect(bounds.BottomRight.X - 10, bounds.BottomRight.Y - 10, 20, 20) });

				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft) { Bounds = new Rect(bounds.Left - 10, bounds.Top + bounds.Height / 2 - 10, 20, 20) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight) { Bounds = new Rect(bounds.Right - 10, bounds.Top + bounds.Height / 2 - 10, 20, 20) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter) { Bounds = new Rect(bounds.Left + bounds.Width / 2 - 10, bounds.Top - 10, 20, 20) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter) { Bounds = new Rect(bounds.Left + bounds.Width / 2 - 10, bounds.Bottom - 10, 20, 20) });
			}

			if (this.IsRotateEnabled())
			{
				// The rotate handle is 30 by 30, centred horizontally, and sits 60 to 30 units
				// above the top edge.
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.Rotate) { Bounds = new Rect(bounds.Left + bounds.Width / 2 - 15, bounds.Top - 60, 30, 30) });
			}

			handles = handlesList.ToArray();
			return bounds;
		}

		/// <summary>
		/// Each of these setters writes to the model only when the value changes and raises change
		/// notification only in that case, so setting the same value again sends no notification.
		/// </summary>
		[WpfApplicationFramework.View.ViewModelProperty("Color")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return this.StrokeDrawingObject.Color;
			}
			set
			{
				if (this.StrokeDrawingObject.Color != value)
				{
					this.StrokeDrawingObject.Color = value;
					this.RaisePropertyChanged(() => this.Color);
				}
			}
		}

		[WpfApplicationFramework.View.ViewModelProperty("Thickness")]
		public double Thickness
		{
			get
			{
				return this.StrokeDrawingObject.Thickness;
			}
			set
			{
				if (this.StrokeDrawingObject.Thickness != value)
				{
					this.StrokeDrawingObject.Thickness = value;
					this.RaisePropertyChanged(() => this.Thickness);
				}
			}
		}

		[WpfApplicationFramework.View.ViewModelProperty("Style")]
		public PenStyle Style
		{
			get
			{
				return this.StrokeDrawingObject.Style;
			}
			set
			{
				if (this.StrokeDrawingObject.Style != value)
				{
					this.StrokeDrawingObject.Style = value;
					this.RaisePropertyChanged(() => this.Style);
				}
			}
		}

		[WpfApplicationFramework.View.ViewModelProperty("IsHighlighter")]
		public bool IsHighlighter
		{
			get
			{
				return this.StrokeDrawingObject.IsHighlighter;
			}
			set
			{
				if (this.StrokeDrawingObject.IsHighlighter != value)
				{
					this.StrokeDrawingObject.IsHighlighter = value;
					this.RaisePropertyChanged(() => this.IsHighlighter);
				}
			}
		}

		[WpfApplicationFramework.View.ViewModelProperty("StartTipStyle")]
		public TipStyle StartTipStyle
		{
			get
			{
				return this.StrokeDrawingObject.StartTipStyle;
			}
			set
			{
				if (this.StrokeDrawingObject.StartTipStyle != value)
				{
					this.StrokeDrawingObject.StartTipStyle = value;
					this.RaisePropertyChanged(() => this.StartTipStyle);
				}
			}
		}

		[WpfApplicationFramework.View.ViewModelProperty("EndTipStyle")]
		public TipStyle EndTipStyle
		{
			get
			{
				return this.StrokeDrawingObject.EndTipStyle;
			}
			set
			{
				if (this.StrokeDrawingObject.EndTipStyle != value)
				{
					this.StrokeDrawingObject.EndTipStyle = value;
					this.RaisePropertyChanged(() => this.EndTipStyle);
				}
			}
		}

		[WpfApplicationFramework.View.ViewModelProperty("IsSmoothing")]
		public bool IsSmoothing
		{
			get
			{
				return this.StrokeDrawingObject.IsSmoothing;
			}
			set
			{
				if (this.StrokeDrawingObject.IsSmoothing != value)
				{
					this.StrokeDrawingObject.IsSmoothing = value;
					this.RaisePropertyChanged(() => this.IsSmoothing);
				}
			}
		}

		/// <summary>
		/// Changing this does not rebuild the existing pressure runs. Only the constructor does
		/// that here.
		/// </summary>
		[WpfApplicationFramework.View.ViewModelProperty("UsePenPressure")]
		public bool UsePenPressure
		{
			get
			{
				return this.StrokeDrawingObject.UsePenPressure;
			}
			set
			{
				if (this.StrokeDrawingObject.UsePenPressure != value)
				{
					this.StrokeDrawingObject.UsePenPressure = value;
					this.RaisePropertyChanged(() => this.UsePenPressure);
				}
			}
		}

		[WpfApplicationFramework.View.ViewModelProperty("StartTime")]
		public int StartTime
		{
			get
			{
				return this.StrokeDrawingObject.StartTime;
			}
			set
			{
				if (this.StrokeDrawingObject.StartTime != value)
				{
					this.StrokeDrawingObject.StartTime = value;
					this.RaisePropertyChanged(() => this.StartTime);
				}
			}
		}
		
		[WpfApplicationFramework.View.ViewModelProperty("EndTime")]
		public int EndTime
		{
			get
			{
				return this.StrokeDrawingObject.EndTime;
			}
			set
			{
				if (this.StrokeDrawingObject.EndTime != value)
				{
					this.StrokeDrawingObject.EndTime = value;
					this.RaisePropertyChanged(() => this.EndTime);
				}
			}
		}

		/// <summary>
		/// The cast holds because the constructor passes an IStrokeDrawingObject to the base.
		/// </summary>
		public IStrokeDrawingObject StrokeDrawingObject
		{
			get
			{
				return (IStrokeDrawingObject)this.DrawingObject;
			}
		}

		public StrokeCollection Strokes
		{
			get
			{
				return this.StrokeDrawingObject.Strokes;
			}
		}

		/// <summary>
		/// OnGetGraphicsPath and IntersectsWith hold its reader lock while enumerating or cloning
		/// Strokes.
		/// </summary>
		internal ReaderWriterLock StrokesRWLock { get; private set; }

		public DrawingStrokeCollection DrawingStrokes { get; private set; }
		internal ReaderWriterLock DrawingStrokesRWLock { get; private set; }

		public PenID DrawerPen { get; set; }

		public bool IsAutoGrouping { get; set; }

		internal bool IsRendered
		{
			get
			{
				return _isRendered;
			}
			set
			{
				_isRendered = value;
			}
		}

		internal StrokeDrawingObjectViewModel OriginalObject { get; set; }

		/// <summary>
		/// Returns true when erasing along points, with a rectangle the size of bounds, would cut
		/// or remove any stroke. The strokes are first mapped into the same space as points. WPF
		/// Matrix calls append, so the steps apply in the order written: move, scale at the Bounds
		/// top-left, rotate about the Bounds centre, rotate with the owner group, magnify, then
		/// offset.
		/// </summary>
		public bool IntersectsWith(IEnumerable<Point> points, Rect bounds, Point? offset, double? magnification, System.Drawing.Graphics g = null)
		{
			var m = new System.Windows.Media.Matrix();

			double translateX, translateY, scaleX, scaleY;
			Point fromPoint;
			Point offsetFromCenter;

			translateX = this.Bounds.X - this.OriginalBounds.X;
			translateY = this.Bounds.Y - this.OriginalBounds.Y;
			scaleX = this.Bounds.Width / this.OriginalBounds.Width;
			scaleY = this.Bounds.Height / this.OriginalBounds.Height;
			fromPoint = this.Bounds.Center();

			m.SetIdentity();
			m.Translate(translateX, translateY);
			m.ScaleAt(scaleX, scaleY, this.Bounds.X, this.Bounds.Y);
			m.RotateAt(this.RotationAngle2 ?? this.RotationAngle, fromPoint.X, fromPoint.Y);

			if (this.OwnerGroup != null)
			{
				offsetFromCenter = this.OwnerGroup.Bounds.Center();
				m.RotateAt(this.OwnerGroup.RotationAngle, offsetFromCenter.X, offsetFromCenter.Y);
			}

			if (magnification.HasValue)
			{
				m.Scale(magnification.Value, magnification.Value);
			}

			if (offset.HasValue)
			{
				m.Translate(-offset.Value.X, -offset.Value.Y);
			}

			StrokeCollection cloneStroke;
			try
			{
				// Cloning under the reader lock lets the transform and hit test run on a private
				// copy without holding the lock.
				this.StrokesRWLock.AcquireReaderLock(Timeout.Infinite);
				cloneStroke = this.Strokes.Clone();
			}
			finally
			{
				this.StrokesRWLock.ReleaseReaderLock();
			}
			cloneStroke.Transform(m, true);

			// When a Graphics is given, it draws the raw stroke bounds in red, the transformed
			// bounds in blue and the eraser rectangle in green.
			if (g != null)
			{
				using (var pen = new System.Drawing.Pen(System.Drawing.Color.Red, 2))
				{
					g.DrawRectangle(pen, Strokes.GetBounds().ToRectangle());
				}
				using (var pen = new System.Drawing.Pen(System.Drawing.Color.Blue, 2))
				{
					g.DrawRectangle(pen, cloneStroke.GetBounds().ToRectangle());
				}
				using (var pen = new System.Drawing.Pen(System.Drawing.Color.Green, 2))
				{
					g.DrawRectangle(pen, bounds.ToRectangle());
				}
			}

			// Only the width and height of bounds shape the eraser. Its positions come from
			// points.
			var stylusShape = new RectangleStylusShape(bounds.Width, bounds.Height);
			foreach (var stroke in cloneStroke)
			{
				var hittestResult = stroke.GetEraseResult(points, stylusShape);
				// A result of exactly one piece with every point kept means the stroke was
				// untouched. Zero pieces (fully erased) or a split both count as a hit.
				if (hittestResult.Count != 1 || hittestResult[0].StylusPoints.Count != stroke.StylusPoints.Count)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Feeds points into the first drawing stroke. This throws if DrawingStrokes is empty.
		/// </summary>
		public void CreateDrawStrokeForPenPress(StylusPointCollection points)
		{
			this.CreateDrawStrokeForPenPress(this.DrawingStrokes[0], points);
		}
		/// <summary>
		/// Splits points into runs of equal pressure. For example, with A and B at 0.5 and C at
		/// 0.7, [A,B] is flushed at 0.5, the buffer becomes [B] plus C, and [B,C] is flushed at 0.7
		/// at the end. The buffer is then left holding C, so the next call continues from it. The
		/// carried state means calls for one stroke must not be interleaved with calls for another.
		/// </summary>
		public void CreateDrawStrokeForPenPress(DrawingStroke drawingstroke, StylusPointCollection points)
		{
			if (points.Count == 0)
			{
				return;
			}
			StylusPoint? penPoint = null;
			foreach (StylusPoint point in points)
			{
				float nowPressFact = point.PressureFactor;
				if (Single.IsNaN(this._prePressFact))
				{
					this._prePressFact = nowPressFact;
				}
				if (nowPressFact != this._prePressFact)
				{
					// A buffer holding only the carried-over point (added with AddPrePoint) is not
					// flushed on its own.
					if (this._drawPoints.IsHavingPoint)
					{
						if (this._drawPoints.Count == 1)
						{
							// 1つだけだと表示できない。
							System.Drawing.Point? lastPoint = this._drawPoints.GetLastPoint();
							this._drawPoints.AddPoint(new System.Drawing.Point(lastPoint.Value.X + 1, lastPoint.Value.Y));
						}
						System.Drawing.Point? prePrePoint = this._drawPoints.GetLastPoint();

						// If the stroke's last run has this same pressure, these points are
						// appended to it instead of starting a new run.
						drawingstroke.AddPenPressurePoints(this._prePressFact, this._drawPoints.Points);
						this._drawPoints.Clear();
						if (prePrePoint.HasValue)
						{
							this._drawPoints.AddPrePoint(new System.Drawing.Point(prePrePoint.Value.X, prePrePoint.Value.Y));
						}
					}
				}
				this._drawPoints.AddPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
				this._prePressFact = nowPressFact;
				penPoint = point;
			}

			if (this._drawPoints.IsHavingPoint)
			{
				if (this._drawPoints.Count == 1)
				{
					// 1つだけだと表示できない。
					System.Drawing.Point? lastPoint = this._drawPoints.GetLastPoint();
					this._drawPoints.AddPoint(new System.Drawing.Point(lastPoint.Value.X + 1, lastPoint.Value.Y));
				}
				System.Drawing.Point? prePrePoint = this._drawPoints.GetLastPoint();
				float pressFact = this._prePressFact;
				if (penPoint.HasValue == true && penPoint.HasValue && penPoint.Value.PressureFactor != pressFact)
				{
					pressFact = penPoint.Value.PressureFactor;
				}
				drawingstroke.AddPenPressurePoints(pressFact, this._drawPoints.Points);
				this._drawPoints.Clear();
				this._prePressFact = pressFact;
				if (penPoint.HasValue)
				{
					this._drawPoints.AddPrePoint(new System.Drawing.Point(prePrePoint.Value.X, prePrePoint.Value.Y));
				}
			}
		}
		/// <summary>
		/// Call this before feeding a new stroke. It clears the carried run and pressure and
		/// empties the stroke's stored runs.
		/// </summary>
		public void InitDrawStrokeForPenPress(DrawingStroke drawingstroke)
		{
			this._prePressFact = float.NaN;
			this._drawPoints.Clear();
			drawingstroke.ClearPenPressurePoints();
		}
		/// <summary>
		/// Undoes one step at the end of the pressure runs and returns false when there is nothing
		/// to remove. A run with more than two points loses its last point. If it is the only run,
		/// it loses a point. Otherwise the whole last run is dropped. The carry state is then
		/// reseeded from the new last point so further input joins on there.
		/// </summary>
		public bool RemoveLastPenPressurePoint(DrawingStroke drawingstroke)
		{
			int length = drawingstroke.PenPressurePoints.Count;
			if (length < 1)
			{
				return false;
			}
			DrawingPenPressurePoints lastPenPointObj = drawingstroke.PenPressurePoints[length - 1];
			if (lastPenPointObj.DrawingPointCollection.Count < 1)
			{
				return false;
			}
			int pressCount = lastPenPointObj.DrawingPointCollection.Count;
			if (pressCount == 0)
			{
				return false;
			}
			if (pressCount > 2)
			{
				lastPenPointObj.DrawingPointCollection.RemoveAt(pressCount - 1);
			}
			else if (length == 1)
			{
				// These lock statements use the collection objects themselves as monitors.
				lock (lastPenPointObj.DrawingPointCollection)
				{
					lastPenPointObj.DrawingPointCollection.RemoveAt(pressCount - 1);
				}
			}
			else
			{
				lock (drawingstroke.PenPressurePoints)
				{
					drawingstroke.PenPressurePoints.Remove(lastPenPointObj);
				}
			}
			StylusPoint? lastPoint = drawingstroke.GetLastPenPressurePoint();
			if (lastPoint.HasValue)
			{
				this._drawPoints.Clear();
				this._drawPoints.AddPrePoint(new System.Drawing.Point((int)lastPoint.Value.X, (int)lastPoint.Value.Y));
				this._prePressFact = lastPoint.Value.PressureFactor;
			}
			return true;
		}
		public void DispDrawStrokeForPenPress(string msg)
		{
			foreach (DrawingPenPressurePoints drPoints in this.DrawingStrokes[0].PenPressurePoints)
			{
				foreach (System.Drawing.Point drpoint in drPoints.DrawingPointCollection)
				{
				}
			}
		}

		/// <summary>
		/// The point buffer for the current run. IsHavingPoint becomes true only through AddPoint,
		/// so a buffer seeded by AddPrePoint alone still counts as empty.
		/// </summary>
		private class DrawPoints
		{
			private bool _isHavingPoint;

			public System.Collections.Generic.List<System.Drawing.Point> Points
			{
				get
				{
					return this._points;
				}
			}

			public bool IsHavingPoint
			{
				get
				{
					return this._isHavingPoint;
				}
			}

			public int Count
			{
				get
				{
					return this._points.Count;
				}
			}

			public bool AddPrePoint(System.Drawing.Point point)
			{
				try
				{
					this._points.Add(point);
					return true;
				}
				catch (System.Exception)
				{
					return false;
				}
			}
			public bool AddPoint(System.Drawing.Point point)
			{
				try
				{
					this._points.Add(point);
					this._isHavingPoint = true;
					return true;
				}
				catch (System.Exception)
				{
					return false;
				}
			}
			/// <summary>
			/// Returns null on an empty list, because the out-of-range index is caught.
			/// </summary>
			public System.Drawing.Point? GetLastPoint()
			{
				try
				{
					return this._points[this.Count - 1];
				}
				catch (System.Exception)
				{
					return null;
				}
			}

			public bool Clear()
			{
				try
				{
					this._points.Clear();
					this._isHavingPoint = false;

					return true;
				}
				catch (System.Exception)
				{
					return false;
				}
			}

			private System.Collections.Generic.List<System.Drawing.Point> _points = new System.Collections.Generic.List<System.Drawing.Point>();

		}
	}
	/// <summary>
	/// Both constructors copy their input. Built from DrawingStrokes, it copies the points and
	/// pressure runs. Built from WPF strokes, it takes each stroke's stylus points and starts with
	/// no runs.
	/// </summary>
	class DrawingStrokeCollection : System.Collections.ObjectModel.Collection<DrawingStroke>
	{
		public DrawingStrokeCollection()
		{

		}

		public DrawingStrokeCollection(IEnumerable<DrawingStroke> strokes)
		{
			foreach (var stroke in strokes)
			{
				this.Add(new DrawingStroke(stroke.DrawingPoints, stroke.PenPressurePoints));
			}
		}

		public DrawingStrokeCollection(IEnumerable<Stroke> strokes)
		{
			foreach (var stroke in strokes)
			{
				this.Add(new DrawingStroke(stroke.StylusPoints));
			}
		}
	}

	/// <summary>
	/// DrawingPoints holds the whole stroke path. PenPressurePoints holds the ordered runs that
	/// each share one pressure factor.
	/// </summary>
	class DrawingStroke
	{
		public DrawingStroke()
		{
			this.DrawingPoints = new DrawingPointCollection();
			this.PenPressurePoints = new System.Collections.ObjectModel.Collection<DrawingPenPressurePoints>();
		}
		public DrawingStroke(DrawingPointCollection points)
		{
			this.DrawingPoints = new DrawingPointCollection((IEnumerable<System.Drawing.Point>)points);
			this.PenPressurePoints = new System.Collections.ObjectModel.Collection<DrawingPenPressurePoints>();
		}
		/// <summary>
		/// Runs are re-added through AddPenPressurePoints, so neighbouring runs with equal pressure
		/// in the source merge into one.
		/// </summary>
		public DrawingStroke(DrawingPointCollection points, System.Collections.ObjectModel.Collection<DrawingPenPressurePoints> penPressPoints)
		{
			this.DrawingPoints = new DrawingPointCollection((IEnumerable<System.Drawing.Point>)points);
			this.PenPressurePoints = new System.Collections.ObjectModel.Collection<DrawingPenPressurePoints>();
			foreach (DrawingPenPressurePoints drPointsObj in penPressPoints)
			{
				this.AddPenPressurePoints(drPointsObj.PressureFactor, drPointsObj.DrawingPointCollection.ToArray());
			}
		}
		public DrawingStroke(StylusPointCollection points)
		{
			this.DrawingPoints = new DrawingPointCollection((IEnumerable<StylusPoint>)points);
			this.PenPressurePoints = new System.Collections.ObjectModel.Collection<DrawingPenPressurePoints>();
		}


		public DrawingPointCollection DrawingPoints { get; private set; }
		public System.Collections.ObjectModel.Collection<DrawingPenPressurePoints> PenPressurePoints { get; private set; }
		/// <summary>
		/// Appends to the last run when its pressure equals press, and otherwise starts a new run.
		/// For example, with a last run at 0.5, points at 0.5 are appended, while points at 0.6
		/// open a new run.
		/// </summary>
		public void AddPenPressurePoints(float press, IEnumerable<System.Drawing.Point> points)
		{
			int length = this.PenPressurePoints.Count;
			DrawingPenPressurePoints drawingPenPressurePoints = null;
			if (length > 0)
			{
				drawingPenPressurePoints = this.PenPressurePoints[length - 1];
			}
			if (drawingPenPressurePoints != null && drawingPenPressurePoints.PressureFactor == press)
			{
				foreach (System.Drawing.Point p in points)
				{
					drawingPenPressurePoints.Add(p);
				}
			}
			else
			{
				drawingPenPressurePoints = new DrawingPenPressurePoints(press);
				foreach (System.Drawing.Point p in points)
				{
					drawingPenPressurePoints.Add(p);
				}
				this.PenPressurePoints.Add(drawingPenPressurePoints);
			}
		}
		public void ClearPenPressurePoints()
		{
			this.PenPressurePoints.Clear();
		}
		/// <summary>
		/// Returns the final point of the last run with that run's pressure, or null when there are
		/// no runs or the last run is empty.
		/// </summary>
		public StylusPoint? GetLastPenPressurePoint()
		{
			int length = this.PenPressurePoints.Count;
			if (length < 1)
			{
				return null;
			}
			DrawingPenPressurePoints lastPenPointObj = this.PenPressurePoints[length - 1];
			if (lastPenPointObj.DrawingPointCollection.Count < 1)
			{
				return null;
			}
			int lastIndex = lastPenPointObj.DrawingPointCollection.Count - 1;
			System.Drawing.Point lastPoint = lastPenPointObj.DrawingPointCollection[lastIndex];
			return new StylusPoint((double)lastPoint.X, (double)lastPoint.Y, lastPenPointObj.PressureFactor);
		}
		/// <summary>
		/// When the last run has more than two points, returns its second-to-last point. Otherwise
		/// returns the final point of the previous run, but tagged with the last run's pressure.
		/// Returns null when there is only one run with two or fewer points.
		/// </summary>
		public StylusPoint? GetPreLastPenPressurePoint()
		{
			int length = this.PenPressurePoints.Count;
			if (length < 1)
			{
				return null;
			}
			DrawingPenPressurePoints lastPenPointObj = this.PenPressurePoints[length - 1];
			if (lastPenPointObj.DrawingPointCollection.Count < 1)
			{
				return null;
			}
			if (lastPenPointObj.DrawingPointCollection.Count > 2)
			{
				int lastIndex = lastPenPointObj.DrawingPointCollection.Count - 1;
				System.Drawing.Point preLastPoint = lastPenPointObj.DrawingPointCollection[lastIndex - 1];
				return new StylusPoint((double)preLastPoint.X, (double)preLastPoint.Y, lastPenPointObj.PressureFactor);
			}
			if (this.PenPressurePoints.Count < 2)
			{
				return null;
			}
			DrawingPenPressurePoints prePenPointObj = this.PenPressurePoints[length - 2];
			System.Drawing.Point prePoint = prePenPointObj.DrawingPointCollection[prePenPointObj.DrawingPointCollection.Count - 1];
			return new StylusPoint((double)prePoint.X, (double)prePoint.Y, lastPenPointObj.PressureFactor);
		}
	}

	/// <summary>
	/// The constructors convert WPF points and stylus points to drawing points through
	/// ToDrawingPoint.
	/// </summary>
	class DrawingPointCollection : System.Collections.ObjectModel.Collection<System.Drawing.Point>
	{
		public DrawingPointCollection()
		{

		}

		public DrawingPointCollection(IEnumerable<System.Drawing.Point> points)
		{
			foreach (var point in points)
			{
				this.Add(point);
			}
		}
		public DrawingPointCollection(IEnumerable<Point> points)
		{
			foreach (var point in points)
			{
				this.Add(point.ToDrawingPoint());
			}
		}
		public DrawingPointCollection(IEnumerable<StylusPoint> stylusPoints)
		{
			foreach (var stylusPoint in stylusPoints)
			{
				this.Add(stylusPoint.ToDrawingPoint());
			}
		}

		/// <summary>
		/// Returns a separate array, so later changes to the collection do not affect it.
		/// </summary>
		public System.Drawing.Point[] ToArray()
		{
			var array = new System.Drawing.Point[this.Count];
			this.CopyTo(array, 0);
			return array;
		}
	}
}
