/*
 * Wraps an ellipse drawing object for the view and exposes its fill color. It builds three shapes
 * from the same Bounds. OnGetGraphicsPath makes the outer region: the ellipse is widened by the
 * draw pen plus both margins, then mapped through offset, magnification and rotation.
 * OnGetSelectionBounds widens the ellipse with a plain pen of the object's Thickness, so the
 * selection frame and its handle boxes sit around the outer edge of the stroke. CreateGeometry
 * returns a WPF EllipseGeometry, which the base class caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WpfApplicationFramework.View;
using WpfApplicationFramework;
using Color = System.Windows.Media.Color;
using System.Drawing.Drawing2D;
using System.Drawing;
using Bitmap = System.Drawing.Bitmap;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Windows;
using Pen = System.Drawing.Pen;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Matrix = System.Drawing.Drawing2D.Matrix;

namespace WhiteBoard.View.DrawingObject
{
	/// <summary>
	/// 塗りつぶし楕円描画オブジェクトのビューモデルクラス
	/// </summary>
	internal class EllipseDrawingObjectViewModel : ShapeDrawingObjectViewModel
	{
		//============================================================
		//  プロパティ
		//============================================================
		#region プロパティ
		/// <summary>
		/// 塗りつぶしの色を取得または設定する
		/// </summary>
		[ViewModelProperty("FillColor")]
		public Color FillColor
		{
			get
			{
				return this.EllipseDrawingObject.FillColor;
			}
			set
			{
				// The model is written, and notification raised, only when the color changes.
				if (this.EllipseDrawingObject.FillColor != value)
				{
					this.EllipseDrawingObject.FillColor = value;
					RaisePropertyChanged(() => this.FillColor);
				}
			}
		}

		/// <summary>
		/// IEllipseDrawingObject オブジェクトを取得する
		/// </summary>
		public IEllipseDrawingObject EllipseDrawingObject
		{
			get
			{
				// This is an explicit cast, so a wrapped object that is not an
				// IEllipseDrawingObject throws InvalidCastException here.
				return (IEllipseDrawingObject)this.DrawingObject;
			}
		}
		#endregion


		//============================================================
		//  コンストラクタ
		//============================================================
		#region コンストラクタ
		/// <summary>
		/// 塗りつぶし楕円描画オブジェクトのビューモデルの新しいインスタンスを初期化する
		/// </summary>
		public EllipseDrawingObjectViewModel()
			: base( DrawingObjectFactory.CreateShapeDrawingObject(ShapeType.Ellipse) )
		{}

		/// <summary>
		/// 塗りつぶし楕円描画オブジェクトのビューモデルの新しいインスタンスを初期化する
		/// </summary>
		/// <param name="drawObj">塗りつぶし楕円描画オブジェクト</param>
		public EllipseDrawingObjectViewModel(IEllipseDrawingObject drawObj)
			: base( drawObj )
		{}
		#endregion
		
		#region メソッド
		/// <summary>
		/// 外縁領域を取得したときに呼び出されます
		/// </summary>
		/// <param name="graphPath">外縁領域GraphicsPath</param>
		protected internal override void OnGetGraphicsPath(GraphicsPath graphPath, Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds, float outlineMargin, float outlineMargin2)
		{
			// With no bounds given, the object's own Bounds are used. The same value is later used
			// to find the default rotation center.
			if (bounds == null)
				bounds = this.Bounds;
			
			graphPath.AddEllipse(bounds.Value.ToRectangle());
			using (Pen graphPen = DrawingObjectDrawer.CreateDrawPen(this))
			{
				// Widen grows the path by half the pen width on each side, which is why each
				// margin is doubled. Example: pen 4, outlineMargin 2, outlineMargin2 3 gives 4 + 4
				// + 6 = 14, so the region reaches 7 beyond the outline's centerline.
				graphPen.Width += outlineMargin * 2;

				graphPen.Width += outlineMargin2 * 2;
				// If Widen runs out of memory, the exception is swallowed and the transform below
				// still runs on whatever the path holds.
				try
				{
					graphPath.Widen(graphPen);
				}
				catch (OutOfMemoryException)
				{
					// Widenでパスが非常に大きくなる場合があると
					// OutOfMemory例外が発生する場合がある
					// ex.
					// パスの位置：{X=-338426.15 Y=157788.09}
					// パスのサイズ：{Width=686849 Height=629610}
				}
			}

			// Matrix calls default to prepend order, so points are transformed in reverse call
			// order. They are first rotated about the center, then scaled by magnification, then
			// shifted by the negated offset.
			using (Matrix matrix = new Matrix())
			{
				if (offset != null)
					matrix.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);

				matrix.Scale((float)magnification, (float)magnification);

				// 回転
				Point center = this.RotationCenter ?? bounds.Value.Center();
				// An explicit RotationCenter wins. Otherwise the center of the bounds in use is
				// taken, including bounds passed in by the caller.
				matrix.Translate((float)center.X, (float)center.Y);
				// The angle is chosen in this order: the angle argument, then RotationAngle2, then
				// RotationAngle.
				matrix.Rotate((float)(angle ?? this.RotationAngle2 ?? this.RotationAngle));
				matrix.Translate(-(float)center.X, -(float)center.Y);

				graphPath.Transform(matrix);
			}
		}

		/// <summary>
		/// 外縁領域を取得したときに呼び出されます
		/// </summary>
		/// <param name="handles">選択枠ハンドルの配列</param>
		/// <returns>外縁領域の境界</returns>
		protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
		{
			Rect rect;
			using (GraphicsPath graphPath = new GraphicsPath())
			using (Pen graphPen = new Pen(System.Drawing.Color.Black, (float)this.Thickness))
			{
				graphPath.AddEllipse(this.Bounds.ToRectangle());
				// Widening with a pen of width Thickness pushes the bounds out by about
				// Thickness/2 on every side. Example: Bounds (0,0,100,50) with Thickness 10 gives
				// roughly (-5,-5,110,60).
				graphPath.Widen(graphPen);
				rect = graphPath.GetBounds().ToRect();
			}
			
			// The context-menu handle is 40×40. Its left edge is 20 to the right of the frame's
			// top-right corner, and its top is level with the frame.
			var list = new List<SelectionHandleInfo>();
			// 表示設定メニュー
			list.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu) { Bounds = new Rect( rect.TopRight.X - 10 + 30, 
																										rect.TopRight.Y, 40, 40 ) });

			if (this.IsResizeEnabled())
			{
				// Each corner handle is a 20×20 box centered on its corner, hence the -10 offsets.
				list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft) { Bounds = new Rect(rect.TopLeft.X - 10, rect.TopLeft.Y - 10, 20, 20) });
				list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight) { Bounds = new Rect(rect.TopRight.X - 10, rect.TopRight.Y - 10, 20, 20) });
				list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft) { Bounds = new Rect(rect.BottomLeft.X - 10, rect.BottomLeft.Y - 10, 20, 20) });
				list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight) { Bounds = new Rect(rect.BottomRight.X - 10, rect.BottomRight.Y - 10, 20, 20) });

				// The edge handles are centered on the midpoints of the four sides.
				list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft) { Bounds = new Rect(rect.Left - 10, rect.Top + rect.Height / 2 - 10, 20, 20) });
				list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight) { Bounds = new Rect(rect.Right - 10, rect.Top + rect.Height / 2 - 10, 20, 20) });
				list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter) { Bounds = new Rect(rect.Left + rect.Width / 2 - 10, rect.Top - 10, 20, 20) });
				list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter) { Bounds = new Rect(rect.Left + rect.Width / 2 - 10, rect.Bottom - 10, 20, 20) });
			}
			if (this.IsRotateEnabled())
			{
				// The rotation handle is 30×30, centered horizontally, with its top 60 above the
				// frame. Its center therefore sits 45 above the top edge.
				list.Add(new SelectionHandleInfo(SelectionHandleType.Rotate) { Bounds = new Rect(rect.Left + rect.Width / 2 - 15, rect.Top - 60, 30, 30) });
			}

			// Handles are added in a fixed order: context menu first, then the eight resize
			// handles if resizing is enabled, then rotate if rotation is enabled.
			handles = list.ToArray();
			
			return rect;
		}

		/// <summary>
		/// ジオメトリを作成する
		/// </summary>
		/// <returns></returns>
		protected override Geometry CreateGeometry()
		{
			// The radii are half of Bounds. Example: Bounds (10,20,100,50) gives radii 50 and 25
			// and a center of (60,45).
			double horizontalRadius = Bounds.Width / 2;
			double verticalRadius = Bounds.Height / 2;
			Point center = new Point(Bounds.X + horizontalRadius, Bounds.Y + verticalRadius);

			return new EllipseGeometry(center, horizontalRadius, verticalRadius);
		}
		#endregion
	}
}
