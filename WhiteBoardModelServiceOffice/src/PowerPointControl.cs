using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingColor = System.Drawing.Color;
using DrawingFontStyle = System.Drawing.FontStyle;

namespace WhiteBoard.Model.Service.Office {
	/// <summary>
	/// Text and font of a text object written into a slide.
	/// </summary>
	public class TextDrawingAttribute {
		public string Text { get; set; }
		public DrawingColor Color { get; set; }
		public string FontFamilyName { get; set; }
		public double FontSize { get; set; }
		public DrawingFontStyle FontStyle { get; set; }
	}

	/// <summary>
	/// Runs a presentation's slide show in PowerPoint over COM and writes ink and shapes back into its slides.
	/// Slide indices are 0-based and absolute (hidden slides counted) unless a name says relative.
	/// </summary>
	public class PowerPointControl : IDisposable {
		/// <summary>Asked before the show starts; a non-zero result cancels the start and is returned.</summary>
		public delegate int PresentationOpenCallbackDelegate(decimal version, bool readOnly, bool final);

		private Application _app;
		private Presentation _presentation;
		private SlideShowWindow _window;
		private bool _openedByControl;
		private PPTStatus _status = PPTStatus.None;

		public PPTStatus Status {
			get {
				if (_status == PPTStatus.Running && _window != null) {
					try {
						if (_window.View.CurrentShowPosition > GetSlideCount())
							return PPTStatus.STATUS_LAST_BLACK_DISPLAYED;
					} catch (COMException) {}
				}
				return _status;
			}
		}

		public string FilePath { get; private set; }

		public bool? IsReadOnlyPresentation { get; private set; }

		public int Initialize() {
			if (_app != null)
				return (int)PPTError.Success;
			try {
				_app = (Application)Activator.CreateInstance(Type.GetTypeFromProgID("PowerPoint.Application", true));
				_status = PPTStatus.Idle;
				return (int)PPTError.Success;
			} catch (Exception) {
				_app = null;
				return (int)PPTError.NotInterface;
			}
		}

		public void Uninitialize(bool closePresentation) {
			ExitSlideShow();
			try {
				if (closePresentation && _openedByControl && _presentation != null)
					((_Presentation)_presentation).Close();
				if (_app != null && _app.Presentations.Count == 0)
					_app.Quit();
			} catch (COMException) {}
			Release();
			_status = PPTStatus.None;
		}

		/// <summary>The full names of the presentations open in PowerPoint.</summary>
		public string[] GetFileList() {
			if (_app == null)
				return null;
			var list = new List<string>();
			var presentations = _app.Presentations;
			for (int i = 1; i <= presentations.Count; i++)
				list.Add(((_Presentation)presentations[i]).FullName);
			return list.ToArray();
		}

		public int StartSlideShow(string path, SlideShowStartMode mode, PresentationOpenCallbackDelegate callback) {
			if (_app == null)
				return (int)PPTError.NotInterface;

			var presentation = FindPresentation(path);
			bool opened = false;
			if (presentation == null) {
				try {
					presentation = _app.Presentations.Open(path, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
					opened = true;
				} catch (COMException) {
					return (int)PPTError.CannotOpen;
				}
			}
			var pres = (_Presentation)presentation;

			SlideShowWindow running = GetRunningShow(pres);
			if (running != null && mode == SlideShowStartMode.Normal)
				return (int)SlideShowStartResult.AlreadyStarted;

			bool readOnly = pres.ReadOnly == MsoTriState.msoTrue;
			bool final = presentation.IsFinal() ?? false;
			if (callback != null) {
				int res = callback(_app.GetVersion(), readOnly, final);
				if (res != 0) {
					if (opened)
						pres.Close();
					return res;
				}
			}

			if (CountVisibleSlides(pres) == 0) {
				if (opened)
					pres.Close();
				return (int)SlideShowStartResult.NotFoundVisibleSlide;
			}

			try {
				if (running != null && mode == SlideShowStartMode.ConnectOtherSlides) {
					_window = running;
				} else {
					if (running != null)
						running.View.Exit();
					_window = RunSlideShow(pres);
				}
			} catch (COMException) {
				return (int)PPTError.StartSlideShow;
			}

			_presentation = presentation;
			_openedByControl = opened;
			FilePath = pres.FullName;
			IsReadOnlyPresentation = readOnly || final;
			_status = PPTStatus.Running;
			return (int)PPTError.Success;
		}

		public int SuspendSlideShow() {
			if (_window == null)
				return (int)PPTError.CannotResume;
			_status = PPTStatus.Suspended;
			return (int)PPTError.Success;
		}

		/// <summary>Brings the show back; <see cref="PPTError.DifferentSlide"/> when its presentation was closed or replaced meanwhile.</summary>
		public int ResumeSlideShow() {
			if (_presentation == null)
				return (int)PPTError.CannotResume;
			var pres = (_Presentation)_presentation;
			try {
				if (!string.Equals(pres.FullName, FilePath, StringComparison.OrdinalIgnoreCase))
					return (int)PPTError.DifferentSlide;
				_window = GetRunningShow(pres) ?? RunSlideShow(pres);
				_window.Activate();
			} catch (COMException) {
				return (int)PPTError.DifferentSlide;
			}
			_status = PPTStatus.Running;
			return (int)PPTError.Success;
		}

		public void ExitSlideShow() {
			if (_window != null) {
				try {
					_window.View.Exit();
				} catch (COMException) {}
				_window = null;
			}
			if (_app != null)
				_status = PPTStatus.Idle;
		}

		public void RedrawSlideShow() {
			if (_window == null)
				return;
			try {
				_window.View.GotoSlide(_window.View.CurrentShowPosition, MsoTriState.msoFalse);
			} catch (COMException) {}
		}

		public IntPtr GetSlideShowWindow() {
			return _window == null ? IntPtr.Zero : new IntPtr(_window.HWND);
		}

		public int GetSlideCount() {
			return _presentation == null ? 0 : ((_Presentation)_presentation).Slides.Count;
		}

		public int GetVisibleSlideCount() {
			return _presentation == null ? 0 : CountVisibleSlides((_Presentation)_presentation);
		}

		public int GetCurrentSlideIndex() {
			return _window.View.CurrentShowPosition - 1;
		}

		public int FirstView() {
			_window.View.First();
			return GetCurrentSlideIndex();
		}

		public int LastView() {
			_window.View.Last();
			return GetCurrentSlideIndex();
		}

		public int NextView() {
			_window.View.Next();
			return GetCurrentSlideIndex();
		}

		public int PrevView() {
			_window.View.Previous();
			return GetCurrentSlideIndex();
		}

		public bool IsFirstView() {
			if (_window == null)
				return true;
			return GetCurrentSlideIndex() <= ToAbsoluteSlideIndex(0) && _window.View.GetClickIndex() == 0;
		}

		public bool IsLastView() {
			if (_window == null)
				return true;
			return GetCurrentSlideIndex() >= ToAbsoluteSlideIndex(GetVisibleSlideCount() - 1)
				&& _window.View.GetClickIndex() >= _window.View.GetClickCount();
		}

		public void GotoSlide(int index) {
			_window.View.GotoSlide(index + 1, MsoTriState.msoTrue);
		}

		/// <summary>The absolute index of the relativeIndex-th slide that is not hidden.</summary>
		public int ToAbsoluteSlideIndex(int relativeIndex) {
			var slides = ((_Presentation)_presentation).Slides;
			int visible = -1;
			for (int i = 1; i <= slides.Count; i++) {
				if (!IsHidden(slides[i]) && ++visible == relativeIndex)
					return i - 1;
			}
			return relativeIndex;
		}

		/// <summary>The number of slides before absoluteIndex that are not hidden.</summary>
		public int ToRelativeSlideIndex(int absoluteIndex) {
			var slides = ((_Presentation)_presentation).Slides;
			int visible = 0;
			for (int i = 1; i <= slides.Count && i <= absoluteIndex; i++) {
				if (!IsHidden(slides[i]))
					visible++;
			}
			return visible;
		}

		public int GetSlideImage(int index, out BitmapSource image) {
			image = null;
			string file = ExportSlide(index);
			if (file == null)
				return (int)PPTError.Unknown;
			try {
				var bitmap = new BitmapImage();
				bitmap.BeginInit();
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.UriSource = new Uri(file);
				bitmap.EndInit();
				bitmap.Freeze();
				image = bitmap;
				return (int)PPTError.Success;
			} finally {
				File.Delete(file);
			}
		}

		public int GetSlideImage(int index, out DrawingBitmap image) {
			image = null;
			string file = ExportSlide(index);
			if (file == null)
				return (int)PPTError.Unknown;
			try {
				using (var loaded = new DrawingBitmap(file))
					image = new DrawingBitmap(loaded);
				return (int)PPTError.Success;
			} finally {
				File.Delete(file);
			}
		}

		public void AddStrokes(int slideIndex, StrokeCollection strokes, Vector offset, Size scale, double angle, Rect canvas, out string name,
				PPtTipStyle startStyle = PPtTipStyle.None, PPtTipStyle endStyle = PPtTipStyle.None, PPtPenStyle penStyle = PPtPenStyle.Solid) {
			name = null;
			if (strokes == null || strokes.Count == 0)
				return;
			var map = new SlideMapping(this, canvas);
			var origin = strokes.GetBounds().Location;
			var shapes = GetSlide(slideIndex).Shapes;
			var names = new List<string>();
			Shape shape = null;
			foreach (var stroke in strokes) {
				var points = stroke.StylusPoints;
				Point first = Transform(points[0].ToPoint(), origin, offset, scale);
				var builder = shapes.BuildFreeform(MsoEditingType.msoEditingAuto, map.X(first.X), map.Y(first.Y));
				for (int i = 1; i < points.Count; i++) {
					Point p = Transform(points[i].ToPoint(), origin, offset, scale);
					builder.AddNodes(MsoSegmentType.msoSegmentLine, MsoEditingType.msoEditingAuto, map.X(p.X), map.Y(p.Y));
				}
				shape = builder.ConvertToShape();
				shape.Fill.Visible = MsoTriState.msoFalse;
				SetLine(shape.Line, stroke.DrawingAttributes, map, startStyle, endStyle, penStyle);
				names.Add(shape.Name);
			}
			if (names.Count > 1) {
				name = GroupShapes(slideIndex, names.ToArray(), angle);
			} else {
				shape.Rotation = (float)angle;
				name = shape.Name;
			}
		}

		public void AddLine(int slideIndex, Point start, Point end, DrawingAttributes attribute, Rect canvas, out string name,
				PPtTipStyle startStyle, PPtTipStyle endStyle, PPtPenStyle penStyle) {
			var map = new SlideMapping(this, canvas);
			var shape = GetSlide(slideIndex).Shapes.AddLine(map.X(start.X), map.Y(start.Y), map.X(end.X), map.Y(end.Y));
			SetLine(shape.Line, attribute, map, startStyle, endStyle, penStyle);
			name = shape.Name;
		}

		public void AddRectangle(int slideIndex, Rect bounds, DrawingAttributes attribute, double angle, Rect canvas, out string name) {
			name = AddAutoShape(slideIndex, MsoAutoShapeType.msoShapeRectangle, bounds, attribute, angle, canvas);
		}

		public void AddEllipse(int slideIndex, Rect bounds, DrawingAttributes attribute, double angle, Rect canvas, out string name) {
			name = AddAutoShape(slideIndex, MsoAutoShapeType.msoShapeOval, bounds, attribute, angle, canvas);
		}

		public void AddShape(int slideIndex, Rect bounds, PPTShapeType type, DrawingAttributes attribute, double angle, Rect canvas, out string name) {
			name = AddAutoShape(slideIndex, ToAutoShapeType(type), bounds, attribute, angle, canvas);
		}

		public void AddText(int slideIndex, Rect bounds, TextDrawingAttribute attribute, double angle, Rect canvas, out string name) {
			var map = new SlideMapping(this, canvas);
			var shape = GetSlide(slideIndex).Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal,
				map.X(bounds.Left), map.Y(bounds.Top), map.Length(bounds.Width), map.Length(bounds.Height));
			var frame = shape.TextFrame;
			frame.AutoSize = PpAutoSize.ppAutoSizeNone;
			frame.WordWrap = MsoTriState.msoTrue;
			var range = frame.TextRange;
			range.Text = attribute.Text;
			var font = range.Font;
			if (!string.IsNullOrEmpty(attribute.FontFamilyName))
				font.Name = attribute.FontFamilyName;
			font.Size = map.Length(attribute.FontSize);
			font.Color.RGB = ToRGB(attribute.Color.R, attribute.Color.G, attribute.Color.B);
			font.Bold = ToTriState((attribute.FontStyle & DrawingFontStyle.Bold) != 0);
			font.Italic = ToTriState((attribute.FontStyle & DrawingFontStyle.Italic) != 0);
			font.Underline = ToTriState((attribute.FontStyle & DrawingFontStyle.Underline) != 0);
			shape.Rotation = (float)angle;
			name = shape.Name;
		}

		/// <summary>Groups the named shapes of a slide; returns the group's name (null when fewer than two shapes are named).</summary>
		public string GroupShapes(int slideIndex, string[] names, double angle) {
			var list = new List<string>();
			foreach (var name in names) {
				if (name != null)
					list.Add(name);
			}
			if (list.Count < 2)
				return null;
			var group = GetSlide(slideIndex).Shapes.Range(list.ToArray()).Group();
			group.Rotation = (float)angle;
			return group.Name;
		}

		public int SaveFile(string path) {
			string savedPath;
			return SaveFile(path, out savedPath);
		}

		/// <summary>Saves the presentation in place (path null) or as path.</summary>
		public int SaveFile(string path, out string savedPath) {
			savedPath = null;
			if (_presentation == null)
				return (int)PPTError.NotInterface;
			var pres = (_Presentation)_presentation;
			try {
				if (path == null)
					pres.Save();
				else
					pres.SaveAs(path);
				savedPath = pres.FullName;
				FilePath = savedPath;
				return (int)PPTError.Success;
			} catch (COMException e) {
				return e.ErrorCode;
			}
		}

		public void Dispose() {
			Release();
			GC.SuppressFinalize(this);
		}

		private void Release() {
			if (_window != null)
				Marshal.ReleaseComObject(_window);
			if (_presentation != null)
				Marshal.ReleaseComObject(_presentation);
			if (_app != null)
				Marshal.ReleaseComObject(_app);
			_window = null;
			_presentation = null;
			_app = null;
			_openedByControl = false;
		}

		private Presentation FindPresentation(string path) {
			var presentations = _app.Presentations;
			for (int i = 1; i <= presentations.Count; i++) {
				var pres = (_Presentation)presentations[i];
				if (string.Equals(pres.FullName, path, StringComparison.OrdinalIgnoreCase) || string.Equals(pres.Name, path, StringComparison.OrdinalIgnoreCase))
					return presentations[i];
			}
			return null;
		}

		private static SlideShowWindow GetRunningShow(_Presentation pres) {
			try {
				return pres.SlideShowWindow;
			} catch (COMException) {
				return null;
			}
		}

		private static SlideShowWindow RunSlideShow(_Presentation pres) {
			var settings = pres.SlideShowSettings;
			settings.ShowType = PpSlideShowType.ppShowTypeSpeaker;
			settings.RangeType = PpSlideShowRangeType.ppShowAll;
			settings.AdvanceMode = PpSlideShowAdvanceMode.ppSlideShowManualAdvance;
			settings.LoopUntilStopped = MsoTriState.msoFalse;
			return settings.Run();
		}

		private static int CountVisibleSlides(_Presentation pres) {
			var slides = pres.Slides;
			int count = 0;
			for (int i = 1; i <= slides.Count; i++) {
				if (!IsHidden(slides[i]))
					count++;
			}
			return count;
		}

		private static bool IsHidden(Slide slide) {
			return ((_Slide)slide).SlideShowTransition.Hidden == MsoTriState.msoTrue;
		}

		private _Slide GetSlide(int index) {
			return ((_Presentation)_presentation).Slides[index + 1];
		}

		private string ExportSlide(int index) {
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			try {
				var setup = ((_Presentation)_presentation).PageSetup;
				GetSlide(index).Export(file, "PNG", (int)(setup.SlideWidth * 96 / 72), (int)(setup.SlideHeight * 96 / 72));
				return file;
			} catch (Exception) {
				return null;
			}
		}

		private string AddAutoShape(int slideIndex, MsoAutoShapeType type, Rect bounds, DrawingAttributes attribute, double angle, Rect canvas) {
			var map = new SlideMapping(this, canvas);
			var shape = GetSlide(slideIndex).Shapes.AddShape(type, map.X(bounds.Left), map.Y(bounds.Top), map.Length(bounds.Width), map.Length(bounds.Height));
			shape.Fill.Visible = MsoTriState.msoFalse;
			SetLine(shape.Line, attribute, map, PPtTipStyle.None, PPtTipStyle.None, PPtPenStyle.Solid);
			shape.Rotation = (float)angle;
			return shape.Name;
		}

		private static void SetLine(LineFormat line, DrawingAttributes attribute, SlideMapping map, PPtTipStyle startStyle, PPtTipStyle endStyle, PPtPenStyle penStyle) {
			line.Visible = MsoTriState.msoTrue;
			line.ForeColor.RGB = ToRGB(attribute.Color.R, attribute.Color.G, attribute.Color.B);
			line.Weight = map.Length(attribute.Width);
			line.Transparency = attribute.IsHighlighter ? 0.5f : 0f;
			line.DashStyle = ToDashStyle(penStyle);
			line.BeginArrowheadStyle = ToArrowheadStyle(startStyle);
			line.EndArrowheadStyle = ToArrowheadStyle(endStyle);
		}

		private static Point Transform(Point p, Point origin, Vector offset, Size scale) {
			return new Point(origin.X + (p.X - origin.X) * scale.Width + offset.X, origin.Y + (p.Y - origin.Y) * scale.Height + offset.Y);
		}

		private static int ToRGB(byte r, byte g, byte b) {
			return r | (g << 8) | (b << 16);
		}

		private static MsoTriState ToTriState(bool value) {
			return value ? MsoTriState.msoTrue : MsoTriState.msoFalse;
		}

		private static MsoLineDashStyle ToDashStyle(PPtPenStyle style) {
			switch (style) {
				case PPtPenStyle.Dot: return MsoLineDashStyle.msoLineRoundDot;
				case PPtPenStyle.Dash: return MsoLineDashStyle.msoLineDash;
				case PPtPenStyle.DashDot: return MsoLineDashStyle.msoLineDashDot;
				case PPtPenStyle.DashDotDot: return MsoLineDashStyle.msoLineDashDotDot;
				default: return MsoLineDashStyle.msoLineSolid;
			}
		}

		private static MsoArrowheadStyle ToArrowheadStyle(PPtTipStyle style) {
			switch (style) {
				case PPtTipStyle.Circle: return MsoArrowheadStyle.msoArrowheadOval;
				case PPtTipStyle.Diamond: return MsoArrowheadStyle.msoArrowheadDiamond;
				case PPtTipStyle.Triangle: return MsoArrowheadStyle.msoArrowheadTriangle;
				case PPtTipStyle.SharpTriangle: return MsoArrowheadStyle.msoArrowheadStealth;
				default: return MsoArrowheadStyle.msoArrowheadNone;
			}
		}

		private static MsoAutoShapeType ToAutoShapeType(PPTShapeType type) {
			switch (type) {
				case PPTShapeType.OvalCallout: return MsoAutoShapeType.msoShapeOvalCallout;
				case PPTShapeType.RectangularCallout: return MsoAutoShapeType.msoShapeRectangularCallout;
				case PPTShapeType.RightTriangle: return MsoAutoShapeType.msoShapeRightTriangle;
				case PPTShapeType.Hexagon: return MsoAutoShapeType.msoShapeHexagon;
				case PPTShapeType.RoundedRectangle: return MsoAutoShapeType.msoShapeRoundedRectangle;
				case PPTShapeType.Diamond: return MsoAutoShapeType.msoShapeDiamond;
				case PPTShapeType.Octagon: return MsoAutoShapeType.msoShapeOctagon;
				case PPTShapeType.Parallelogram: return MsoAutoShapeType.msoShapeParallelogram;
				case PPTShapeType.Trapezoid: return MsoAutoShapeType.msoShapeTrapezoid;
				case PPTShapeType.UpArrow: return MsoAutoShapeType.msoShapeUpArrow;
				case PPTShapeType.UpDownArrow: return MsoAutoShapeType.msoShapeUpDownArrow;
				case PPTShapeType.Star5point: return MsoAutoShapeType.msoShape5pointStar;
				case PPTShapeType.Can: return MsoAutoShapeType.msoShapeCan;
				case PPTShapeType.Cube: return MsoAutoShapeType.msoShapeCube;
				case PPTShapeType.Star16point: return MsoAutoShapeType.msoShape16pointStar;
				case PPTShapeType.DoubleBracket: return MsoAutoShapeType.msoShapeDoubleBracket;
				case PPTShapeType.DoubleBrace: return MsoAutoShapeType.msoShapeDoubleBrace;
				default: return MsoAutoShapeType.msoShapeIsoscelesTriangle;
			}
		}

		/// <summary>
		/// Maps page coordinates (pixels) to slide points: the slide is shown fitted and centred in the canvas.
		/// </summary>
		private struct SlideMapping {
			private readonly double _scale;
			private readonly double _left;
			private readonly double _top;

			public SlideMapping(PowerPointControl control, Rect canvas) {
				var setup = ((_Presentation)control._presentation).PageSetup;
				double width = setup.SlideWidth, height = setup.SlideHeight;
				_scale = Math.Min(canvas.Width / width, canvas.Height / height);
				_left = (canvas.Width - width * _scale) / 2;
				_top = (canvas.Height - height * _scale) / 2;
			}

			public float X(double x) {
				return (float)((x - _left) / _scale);
			}

			public float Y(double y) {
				return (float)((y - _top) / _scale);
			}

			public float Length(double length) {
				return (float)(length / _scale);
			}
		}
	}
}
