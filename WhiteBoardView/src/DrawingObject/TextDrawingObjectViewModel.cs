/*
 * Wraps a text drawing object so the whiteboard view can bind to, measure, lay out and outline its
 * text. The bindable properties read and write straight through to the model object, and raise a
 * change notification only when the value actually differs. Extra layout state (the resize flag,
 * the draw offset and the second original bounds) is kept in the object's property bag, so it
 * travels with the model. Static helpers measure text with GDI+ on a device context that the
 * caller supplies. CalculateBounds sizes a box and works out the glyph draw offset, LayoutText
 * wraps text into a box by calling CalculateBounds many times, and OnGetGraphicsPath later applies
 * the stored offset when it outlines the text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;

using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;

using WpfApplicationFramework;
using WpfApplicationFramework.View;

using FontStyle = System.Drawing.FontStyle;
using Point = System.Windows.Point;
using Size = System.Windows.Size;


namespace WhiteBoard.View.DrawingObject
{
	internal class TextDrawingObjectViewModel : DrawingObjectViewModel
	{
		#region Constants

		/// <summary>
		/// Keys into the drawing object's property bag. These values live there rather than in
		/// fields, so they stay with the model object.
		/// </summary>
		private const string PROPID_ISRESIZED			= "TextDrawingObjectProperty.IsResized";
		private const string PROPID_TEXTDRAWOFFSET		= "TextDrawingObjectProperty.TextDrawOffset";
		private const string PROPID_ORIGINALBOUNDS2		= "TextDrawingObjectProperty.OriginalBounds2";

		#endregion


		#region DependencyProperty

		#region Text

		/// <summary>
		/// 表示及び編集する文字列
		/// </summary>
		[ViewModelProperty("Text")]
		public string Text
		{
			get { return TextDrawingObject.Text; }
			
			set
			{
				// An assignment of an equal value is ignored, so bindings get no redundant change
				// notification.
				if (TextDrawingObject.Text != value)
				{
					TextDrawingObject.Text = value;
					RaisePropertyChanged(() => this.Text);
				}
			}
		}

		#endregion


		#region Color

		/// <summary>
		/// 文字列の描画色
		/// </summary>
		[ViewModelProperty("Color")]
		public System.Windows.Media.Color Color
		{
			get { return TextDrawingObject.Color; }
			
			set
			{
				if (TextDrawingObject.Color != value)
				{
					TextDrawingObject.Color = value;

					RaisePropertyChanged(() => this.Color);
				}
			}
		}

		#endregion


		#region FontFamilyName

		/// <summary>
		/// フォントファミリ名
		/// </summary>
		[ViewModelProperty("FontFamilyName")]
		public string FontFamilyName
		{
			get
			{
				string fontFamilyName = TextDrawingObject.FontFamilyName;
				// An unset family name is filled lazily from the Windows Forms default font, named
				// in the app's language. The mask keeps the low 10 bits of the locale ID, which
				// are the primary-language part of a Windows LCID. The getter writes the result
				// back, so later reads return it directly.
				if (string.IsNullOrEmpty(fontFamilyName)) 
				{
					// 保存された環境設定が非対応の場合は入力フォームで使われているフォントを設定する
					int localeID = SettingModel.AppProperties.General.AppLocaleID;
					fontFamilyName = System.Windows.Forms.Control.DefaultFont.FontFamily.GetName(localeID & 0x3FF);
					TextDrawingObject.FontFamilyName = fontFamilyName;
				}
				return fontFamilyName;
			}
			
			set
			{
				if (TextDrawingObject.FontFamilyName != value)
				{
					string fontFamilyName = value;
					// Setting null or empty stores the same locale-based default instead, so this
					// setter never leaves an empty name in the model.
					if (string.IsNullOrEmpty(fontFamilyName)) 
					{
						// 保存された環境設定が非対応の場合は入力フォームで使われているフォントを設定する
						int localeID = SettingModel.AppProperties.General.AppLocaleID;
						fontFamilyName = System.Windows.Forms.Control.DefaultFont.FontFamily.GetName(localeID & 0x3FF);
					}
					TextDrawingObject.FontFamilyName = fontFamilyName;
					
					RaisePropertyChanged(() => this.FontFamilyName);
				}
			}
		}

		#endregion


		#region FontSize

		/// <summary>
		/// フォントの大きさ
		/// </summary>
		[ViewModelProperty("FontSize")]
		public double FontSize
		{
			get { return TextDrawingObject.FontSize; }
			
			set
			{
				if (TextDrawingObject.FontSize != value)
				{
					TextDrawingObject.FontSize = value;
					RaisePropertyChanged(() => this.FontSize);
				}
			}
		}

		#endregion


		#region FontStyle

		/// <summary>
		/// フォントスタイル
		/// </summary>
		[ViewModelProperty("FontStyle")]
		public FontStyle FontStyle
		{
			get { return TextDrawingObject.FontStyle; }
			
			set
			{
				if (TextDrawingObject.FontStyle != value)
				{
					TextDrawingObject.FontStyle = value;
					RaisePropertyChanged(() => this.FontStyle);
				}
			}
		}
		
		#endregion


		#region IsHighlighter

		/// <summary>
		/// ハイライト表示文字かどうかを示す値
		/// </summary>
		[ViewModelProperty("IsHighlighter")]
		public bool IsHighlighter
		{
			get { return TextDrawingObject.IsHighlighter; }
			
			set
			{
				if (TextDrawingObject.IsHighlighter != value)
				{
					TextDrawingObject.IsHighlighter = value;
					RaisePropertyChanged(() => this.IsHighlighter);
				}
			}
		}

		#endregion


		#region TextDrawObj

		/// <summary>
		/// Typed view of the base DrawingObject. The cast throws if the base holds a different kind
		/// of object.
		/// </summary>
		public ITextDrawingObject TextDrawingObject
		{
			get { return (ITextDrawingObject)DrawingObject; }
		}
		#endregion


		#region IsUnroated

		public bool IsUnroated { get; set; }

		#endregion


		#region IsResized

		public bool IsResized
		{
			get
			{
				bool isResized;
				// When the key is absent, whatever TryGetValue left in the out variable is stored
				// under it, so the first read creates the entry.
				if (!DrawingObject.Properties.TryGetValue(PROPID_ISRESIZED, out isResized))
				{
					DrawingObject.Properties.Add(new DrawingObjectProperty(PROPID_ISRESIZED, isResized));
				}
				return isResized;
			}
			
			set
			{
				// Updates the existing entry in place or adds a new one, so this setter never adds
				// a second entry for the key.
				DrawingObjectProperty prop = new DrawingObjectProperty(PROPID_ISRESIZED, value);

				if (DrawingObject.Properties.Contains(prop.ID))
				{
					DrawingObject.Properties[prop.ID].Value = prop.Value;
				}
				else
				{
					DrawingObject.Properties.Add(prop);
				}
			}
		}

		#endregion


		/// <summary>
		/// Shift applied to the text outline so that glyphs reaching left of or above the measured
		/// box are drawn inside it. It is set by CalculateBounds(hdc, location) and read by
		/// OnGetGraphicsPath, which scales it with the bounds.
		/// </summary>
		internal Vector TextDrawOffset
		{
			get
			{
				Vector offset;
				if (!DrawingObject.Properties.TryGetValue(PROPID_TEXTDRAWOFFSET, out offset))
				{
					DrawingObject.Properties.Add(new DrawingObjectProperty(PROPID_TEXTDRAWOFFSET, offset));
				}
				return offset;
			}
			
			set
			{
				DrawingObjectProperty prop = new DrawingObjectProperty(PROPID_TEXTDRAWOFFSET, value);

				if (DrawingObject.Properties.Contains(prop.ID))
				{
					DrawingObject.Properties[prop.ID].Value = prop.Value;
				}
				else
				{
					DrawingObject.Properties.Add(prop);
				}
			}
		}

		/// <summary>
		/// Unlike the other bag values, an absent key reads as null and is not created, and
		/// assigning null removes the key.
		/// </summary>
		internal Rect? OriginalBounds2
		{
			get
			{
				Rect bounds;
				if (!DrawingObject.Properties.TryGetValue(PROPID_ORIGINALBOUNDS2, out bounds))
				{
					return null;
				}
				return bounds;
			}
			
			set
			{
				DrawingObjectProperty prop = new DrawingObjectProperty(PROPID_ORIGINALBOUNDS2, value);

				if (!value.HasValue)
				{
					DrawingObject.Properties.Remove(prop.ID);
				}
				else if (DrawingObject.Properties.Contains(prop.ID))
				{
					DrawingObject.Properties[prop.ID].Value = prop.Value;
				}
				else
				{
					DrawingObject.Properties.Add(prop);
				}
			}
		}

		#endregion


		#region Initialization & Termination

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TextDrawingObjectViewModel() : this(DrawingObjectFactory.CreateTextDrawingObject())
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TextDrawingObjectViewModel(ITextDrawingObject drawObj) : base(drawObj)
		{
		}

		#endregion


		#region Methods

		/// <summary>
		/// Builds the text outline at the current or given bounds. The font size follows the
		/// vertical stretch of the bounds against OriginalBounds: for example, FontSize 12 with
		/// bounds 100 high over an original 50 gives scaleY 2 and a 24-pixel em size. The stored
		/// draw offset is scaled by the same per-axis factors.
		/// </summary>
		protected internal override void OnGetGraphicsPath(	System.Drawing.Drawing2D.GraphicsPath graphPath,
															Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds,
															float outlineMargin, float outlineMargin2)
		{
			if (bounds == null)
			{
				bounds = Bounds;
			}
			
			double scaleX = bounds.Value.Width / OriginalBounds.Width;
			double scaleY = bounds.Value.Height / OriginalBounds.Height;
			
			float emSize = (float)(FontSize * scaleY);
			using (FontFamily drawFontFamily = new FontFamily(FontFamilyName))
			using (Font drawFont = new Font(drawFontFamily, emSize, FontStyle, GraphicsUnit.Pixel))
			{
				// The outline starts at the bounds' top-left in page coordinates; all further
				// positioning comes from the matrix below.
				graphPath.AddString(Text,
									drawFontFamily,
									(int)FontStyle,
									emSize,
									(PointF)bounds.Value.Location.ToDrawingPointF(),
									StringFormat.GenericTypographic);
				
				// Matrix operations prepend by default, so points are rotated about the rotation
				// center first. They are then scaled by magnification, moved by -offset and
				// finally moved by the scaled draw offset.
				using (Matrix matrix = new Matrix())
				{
					Vector offset2 = TextDrawOffset;
					matrix.Translate((float)(offset2.X * scaleX), (float)(offset2.Y * scaleY));
					
					if (offset != null)
					{
						matrix.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);
					}
					
					matrix.Scale((float)magnification, (float)magnification);
					
					// With no explicit rotation center the bounds' center is used, and an angle
					// argument overrides RotationAngle.
					Point rotateCenter = RotationCenter ?? bounds.Value.Center();
					matrix.Translate((float)rotateCenter.X, (float)rotateCenter.Y);
					matrix.Rotate((float)(angle ?? RotationAngle));
					matrix.Translate(-(float)rotateCenter.X, -(float)rotateCenter.Y);
					
					graphPath.Transform(matrix);
				}
			}
		}
		#endregion


		#region "Selection Bounds"

		/// <summary>
		/// Handles are placed around Bounds. The context-menu handle is a 40x40 square,
		/// top-aligned, whose left edge sits 20 right of the right edge (right - 10 + 30). Resize
		/// handles are 20x20 squares centered on each corner, and the rotate handle is 30x30,
		/// centered horizontally with its top 60 above the bounds.
		/// </summary>
		protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
		{
			Rect bounds = Bounds;

			List<SelectionHandleInfo> handlesList = new List<SelectionHandleInfo>();
			
			// コンテキストメニューハンドル
			double x = bounds.TopRight.X - 10.0 + 30.0;
			double y = bounds.TopRight.Y;
			handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu)
									{ Bounds = new Rect(x, y, 40.0, 40.0) });
			
			// Resize and rotate handles appear only when the extension checks allow them; the
			// context-menu handle is added in every case.
			if (this.IsResizeEnabled())
			{
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft)
									{ Bounds = new Rect(bounds.TopLeft.X - 10.0, bounds.TopLeft.Y - 10.0, 20.0, 20.0) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight)
									{ Bounds = new Rect(bounds.TopRight.X - 10.0, bounds.TopRight.Y - 10.0, 20.0, 20.0) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft)
									{ Bounds = new Rect(bounds.BottomLeft.X - 10.0, bounds.BottomLeft.Y - 10.0, 20.0, 20.0) });
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight)
									{ Bounds = new Rect(bounds.BottomRight.X - 10.0, bounds.BottomRight.Y - 10.0, 20.0, 20.0) });
			}
			
			if (this.IsRotateEnabled())
			{
				handlesList.Add(new SelectionHandleInfo(SelectionHandleType.Rotate)
									{ Bounds = new Rect(bounds.Left + (bounds.Width / 2) - 15.0, bounds.Top - 60.0, 30.0, 30.0)});
			}
			
			handles = handlesList.ToArray();
			
			return bounds;
		}
		#endregion


		#region "Methods"

		/// <summary>
		/// テキストボックス用の領域を計算する
		/// </summary>
		/// <param name="hdc"> デバイスコンテキストハンドル </param>
		/// <param name="location"> テキストボックスの左上座標</param>
		/// <returns> 文字列を表示するのに丁度良いサイズの領域 </returns>
		public Rect CalculateBounds(IntPtr hdc, Point location)
		{
			Vector drawOffset;
			// Does the same measurement as the static overload, but saves the resulting draw
			// offset into the property bag for OnGetGraphicsPath.
			Rect bounds = CalculateBounds(hdc, Text, FontFamilyName, FontSize, FontStyle, location, out drawOffset);
			TextDrawOffset = drawOffset;
			return bounds;
		}

		/// <summary>
		/// テキストボックス用の領域を計算する
		/// </summary>
		/// <param name="hdc"> デバイスコンテキストハンドル </param>
		/// <param name="location"> テキストボックスの左上座標</param>
		/// <param name="drawOffset"> 描画の際のオフセット位置を受け取る変数</param>
		/// <returns> 文字列を表示するのに丁度良いサイズの領域 </returns>
		public Rect CalculateBounds(IntPtr hdc, Point location, out Vector drawOffset)
		{
			// Leaves TextDrawOffset unchanged; the caller receives the offset instead.
			return CalculateBounds(hdc, Text, FontFamilyName, FontSize, FontStyle, location, out drawOffset);
		}

		/// <summary>
		/// 指定されたサイズに収められる文字サイズを算出する
		/// </summary>
		/// <param name="hdc"> デバイスコンテキストハンドル </param>
		/// <param name="size"> サイズ </param>
		public float CalculateFontSize(IntPtr hdc, System.Drawing.SizeF size)
		{
			using (Graphics g = Graphics.FromHdc(hdc))
			using (FontFamily drawFontFamily = new FontFamily(FontFamilyName))
			using (Font drawFont = new Font(drawFontFamily, size.Height, FontStyle, GraphicsUnit.Pixel))
			{
				SizeF measuredSize = g.MeasureString(Text, drawFont);
				// The text is measured with an em height equal to the target height. If it fits
				// the width, that height is returned. Otherwise the height is scaled by the width
				// ratio: height 40, width 200 and a measured width of 400 give 40 × 200 / 400 =
				// 20.
				if (measuredSize.Width < size.Width)
				{
					return drawFont.Size;
				}
				else
				{
					return (size.Height * size.Width) / measuredSize.Width;
				}
			}
		}

		/// <summary>
		/// 指定された領域に文字列が収まるように文字列を整形する
		/// </summary>
		/// <param name="hdc"> デバイスコンテキストハンドル </param>
		/// <param name="layoutBounds"> 文字列の表示領域</param>
		/// <returns> 文字列を表示するのに必要な領域 </returns>
		public Rect LayoutText(IntPtr hdc, Rect layoutBounds)
		{
			// The static layout rewrites the string through ref. Assigning it back goes through
			// the Text setter, so a changed string raises a notification.
			string t = Text;
			Rect bounds = LayoutText(hdc, ref t, FontFamilyName, FontSize, FontStyle, layoutBounds);
			Text = t;
			return bounds;
		}

		/// <summary>
		/// Returns a rectangle around the unrotated text outline, transformed like the drawing.
		/// Because of prepend order it is rotated about its own bounds center first, then about the
		/// group center when a group is given, then scaled and shifted by -offset. The returned
		/// path is new, and the caller is responsible for disposing it.
		/// </summary>
		public GraphicsPath GetSelectionGraphicsPath(DrawingObjectGroupViewModel group, Point? offset, double magnification)
		{
			GraphicsPath path = new GraphicsPath();
			
			using (GraphicsPath tempPath = new GraphicsPath())
			using (Matrix matrix = new Matrix())
			{
				// Angle 0, magnification 1 and no offset give the outline at Bounds without
				// rotation, so only its axis-aligned extent is taken.
				OnGetGraphicsPath(tempPath, null, null, 0.0, null, 1.0, null, 0.0f, 0.0f);
				
				path.AddRectangle(tempPath.GetBounds());

				if (offset != null)
				{
					matrix.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);
				}

				matrix.Scale((float)magnification, (float)magnification);
				
				if (group != null)
				{
					Point groupCenter = group.Bounds.Center();
					matrix.Translate((float)groupCenter.X, (float)groupCenter.Y);
					matrix.Rotate((float)group.RotationAngle);
					matrix.Translate(-(float)groupCenter.X, -(float)groupCenter.Y);
				}
				
				Point center = Bounds.Center();
				matrix.Translate((float)center.X, (float)center.Y);
				matrix.Rotate((float)RotationAngle);
				matrix.Translate(-(float)center.X, -(float)center.Y);

				path.Transform(matrix);
			}
			
			return path;
		}

		/// <summary>
		/// Reads the user's default font for recognized text. When it is unset, the method falls
		/// back to the locale-based Windows Forms default and saves that into the user settings, so
		/// later calls find it.
		/// </summary>
		public static string GetDefaultFontFamilyName()
		{
			string fontFamilyName = SettingModel.UserProperties.CharRecognition.DefaultFontFamilyName;
			if (string.IsNullOrEmpty(fontFamilyName))
			{
				// 保存された環境設定が非対応の場合は入力フォームで使われているフォントを設定する
				Font font = System.Windows.Forms.Control.DefaultFont;
				int localeID = SettingModel.AppProperties.General.AppLocaleID;
				fontFamilyName = font.FontFamily.GetName(localeID & 0x3FF);
				SettingModel.UserProperties.CharRecognition.DefaultFontFamilyName = fontFamilyName;
			}
			return fontFamilyName;
		}

		/// <summary>
		/// Measures at the origin and returns only the size; the draw offset is discarded.
		/// </summary>
		public static Size CalculateSize(IntPtr hdc, string text, string fontFamilyName, double fontSize, FontStyle fontStyle)
		{
			Vector drawOffset;
			return CalculateBounds(hdc, text, fontFamilyName, fontSize, fontStyle, new Point(0.0, 0.0), out drawOffset).Size;
		}

		/// <summary>
		/// テキストボックス用の領域を計算する
		/// </summary>
		/// <param name="hdc"> デバイスコンテキストハンドル </param>
		/// <param name="text"> 表示する文字列 </param>
		/// <param name="fontFamilyName"> フォントファミリー名 </param>
		/// <param name="fontSize"> フォントサイズ </param>
		/// <param name="fontStyle"> フォントスタイル </param>
		/// <param name="location"> テキストボックスの左上座標</param>
		/// <param name="drawOffset"> 描画の際のオフセット位置を受け取る変数</param>
		/// <returns> 文字列を表示するのに丁度良いサイズの領域 </returns>
		public static Rect CalculateBounds(IntPtr hdc, string text, string fontFamilyName, double fontSize, FontStyle fontStyle, Point location, out Vector drawOffset)
		{
			// The box starts as the typographic measured size plus 10 in height, then grows to
			// cover the real glyph outline. Example: at (0,0), a measurement of 100x20 gives a
			// 100x30 box. If the outline spans x from -2 to 103, the offset X becomes 2 and the
			// width becomes 103.
			drawOffset = new Vector(0.0, 0.0);
			
			using (Graphics g = Graphics.FromHdc(hdc))
			using (FontFamily drawFontFamily = new FontFamily(fontFamilyName))
			using (Font drawFont = new Font(drawFontFamily, (float)fontSize, fontStyle, GraphicsUnit.Pixel))
			using (GraphicsPath strokePath = new GraphicsPath())
			{
				// Pixel units match the pixel-sized font, so the measurement and the path share
				// one scale.
				g.PageUnit = GraphicsUnit.Pixel;
				// A width of int.MaxValue means no wrapping, so each line is measured at its full
				// length.
				SizeF drawStringSize = g.MeasureString(text, drawFont, int.MaxValue, StringFormat.GenericTypographic);
				
				Rect stringBounds = new Rect(location.X, location.Y, drawStringSize.Width, drawStringSize.Height);
				stringBounds.Height += 10.0; // 内部的な余白分を加算
				
				strokePath.AddString(text,
									drawFontFamily,
									(int)fontStyle,
									(float)fontSize,
									location.ToDrawingPointF(),
									StringFormat.GenericTypographic);

				Rect   pathBounds = strokePath.GetBounds().ToRect();
				
				// Outline overhang on the left is recorded as a positive X shift rather than
				// widening the box.
				if (pathBounds.Left < stringBounds.Left)
				{
					drawOffset.X = (stringBounds.Left - pathBounds.Left);
				}
				
				// Only glyphs that rise above the top shift the text down, by the overhang plus
				// the same 10 that was added to the height.
				if (pathBounds.Top < stringBounds.Top)
				{
					drawOffset.Y = (stringBounds.Top - pathBounds.Top);
					drawOffset.Y += 10.0; // 内部的な余白分を加算
				}
				
				// Overhang to the right or below grows the box so that it covers the whole
				// outline.
				if (pathBounds.Right > stringBounds.Right)
				{
					stringBounds.Width += (pathBounds.Right - stringBounds.Right);
				}
				
				if (pathBounds.Bottom > stringBounds.Bottom)
				{
					stringBounds.Height += (pathBounds.Bottom - stringBounds.Bottom);
				}
				
				return stringBounds;
			}
		}

		/// <summary>
		/// 指定された領域に文字列が収まるように文字列を整形する
		/// </summary>
		/// <param name="hdc"> デバイスコンテキストハンドル </param>
		/// <param name="text"> 表示する文字列 </param>
		/// <param name="fontFamilyName"> フォントファミリー名 </param>
		/// <param name="fontSize"> フォントサイズ </param>
		/// <param name="fontStyle"> フォントスタイル </param>
		/// <param name="layoutBounds"> 文字列の表示領域</param>
		/// <returns> 文字列を表示するのに必要な領域 </returns>
		public static Rect LayoutText(IntPtr hdc, ref string text, string fontFamilyName, double fontSize, FontStyle fontStyle, Rect layoutBounds)
		{
			// Wraps text to fit layoutBounds one source line at a time. Each non-empty line is
			// appended to the text kept so far; if that alone is too tall, layout stops. Otherwise
			// the inner loop re-wraps the whole accumulated text, and each pass takes the
			// characters GDI+ fits within the width as a new CRLF line. It stops when the
			// remainder is empty or the next line would be too tall.
			Rect textBounds = new Rect(layoutBounds.X, layoutBounds.Y, 0.0, 0.0);
			int charactersFitted, linesFiled;
			Vector drawOffset;
			
			using (Graphics g = Graphics.FromHdc(hdc))
			using (FontFamily drawFontFamily = new FontFamily(fontFamilyName))
			using (Font drawFont = new Font(drawFontFamily, (float)fontSize, fontStyle, GraphicsUnit.Pixel))
			{
				// 改行ごとに文字列を再配置
				string[] lines = text.Split(new char[] { '\r', '\n' });
				string newText = string.Empty;
				string fittedText = string.Empty;
				bool isOverflowed = false;
				foreach (string srcLine in lines)
				{
					// Splitting on '\r' and '\n' separately leaves an empty entry between each CR
					// and LF; these entries and any blank lines are dropped.
					if (srcLine.Length == 0)
					{
						continue;
					}

					string tryText;
					tryText = newText;
					if (tryText.Length > 0)
					{
						tryText += "\r\n";
					}
					tryText += srcLine;
				
					// The candidate is measured at the box's top-left. Only its height is checked
					// here, because width is handled by the wrapping below.
					Rect tryBounds = CalculateBounds(hdc, tryText, fontFamilyName, fontSize, fontStyle, textBounds.Location, out drawOffset);
					if (tryBounds.Height > layoutBounds.Height)
					{
						break;
					}
					
					newText = tryText;
					fittedText = string.Empty;
				
					do
					{
						tryBounds = CalculateBounds(hdc, newText, fontFamilyName, fontSize, fontStyle, textBounds.Location, out drawOffset);
						if (tryBounds.Height > layoutBounds.Height)
						{
							// An overflow also ends the outer loop, so any later source lines are
							// not laid out.
							isOverflowed = true;
							break;
						}
					
						tryText = fittedText;
						if (tryText.Length > 0)
						{
							tryText += "\r\n";
						}
				
						SizeF constraints = new SizeF((float)layoutBounds.Width, (float)tryBounds.Height);
						// charactersFitted counts the characters that fit within the width at the
						// measured height; those characters become the next wrapped line.
						g.MeasureString(newText, drawFont, constraints, StringFormat.GenericTypographic, out charactersFitted, out linesFiled);
						tryText += newText.Substring(0, charactersFitted);
				
						tryBounds = CalculateBounds(hdc, tryText, fontFamilyName, fontSize, fontStyle, textBounds.Location, out drawOffset);
						if (tryBounds.Height > layoutBounds.Height)
						{
							// When the added line would not fit, the pass stops, and only the
							// lines fitted so far are kept for this source line.
							break;
						}
					
						fittedText = tryText;
						newText = newText.Substring(charactersFitted);

					} while (newText.Length > 0);
					
					if (isOverflowed)
					{
						break;
					}
					
					newText = fittedText;
				}

				// 行区切りごとに文字列の幅、高さを算出し保持する
				textBounds = CalculateBounds(hdc, newText, fontFamilyName, fontSize, fontStyle, textBounds.Location, out drawOffset);
				// The caller's string is replaced even when nothing fits, in which case it becomes
				// empty.
				text = newText;
			}

			return textBounds;
		}

		#endregion
	}
}
