/*
 * View model for a shape drawn as a triangle inside its bounds, whose selection frame is measured
 * from an ellipse around the same bounds. OnGetGraphicsPath fills a GDI+ path with the triangle
 * and then maps it through rotation, magnification and offset. OnGetSelectionBounds widens the
 * ellipse by the stroke thickness and places the context-menu, resize and rotate handles around
 * the result. FillColor and CornerRadius pass through to the model object, seen here as
 * ITriangleDrawingObject, and raise change notifications only when the value differs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Linq.Expressions;
using DRAWING = System.Drawing;
using WIN = System.Windows;

using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.DrawingObject
{
  internal class OvalCalloutDrawingObjectViewModel : ShapeDrawingObjectViewModel
  {
    public OvalCalloutDrawingObjectViewModel()
      : base(DrawingObjectFactory.CreateShapeDrawingObject(ShapeType.OvalCallout))
    {
    }
    public OvalCalloutDrawingObjectViewModel(IOvalCalloutDrawingObject drawObj)
      : base(drawObj)
    {
    }

    #region Drawing操作

    protected internal override void OnGetGraphicsPath(
      System.Drawing.Drawing2D.GraphicsPath graphPath,
      Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds,
      float outlineMargin, float outlineMargin2)
    {
      if (!bounds.HasValue)
      {
        bounds = Bounds;
      }
      System.Drawing.Point[] pts = new System.Drawing.Point[3];

      //さんかく
      {
        // Vertices are top-left, top-right and bottom-center, truncated to int. For example,
        // X=10.7, Y=20, W=101, H=40 gives (10,20), (111,20) and (60,60), since 101 / 2 is 50 in
        // integer division.
        pts[0].X = (int)bounds.Value.X;
        pts[0].Y = (int)bounds.Value.Y;
        pts[1].X = (int)bounds.Value.X + (int)bounds.Value.Width;
        pts[1].Y = (int)bounds.Value.Y;
        pts[2].X = (int)bounds.Value.X + (int)bounds.Value.Width / 2;
        pts[2].Y = (int)bounds.Value.Y + (int)bounds.Value.Height;

        graphPath.AddPolygon(pts);
      }

      // Matrix calls prepend by default, so points are transformed in reverse call order: shifted
      // by -center, rotated, shifted back, scaled by magnification, then moved by -offset.
      // Rotation therefore happens about the center in unscaled coordinates.
      using (var matrix = new System.Drawing.Drawing2D.Matrix())
      {
        if (offset != null)
        {
          matrix.Translate((float)-offset.Value.X, (float)-offset.Value.Y);
        }
        matrix.Scale((float)magnification, (float)magnification);
        // RotationCenter, when set, overrides the center of bounds as the pivot.
        var center = this.RotationCenter ?? bounds.Value.Center();
        matrix.Translate((float)center.X, (float)center.Y);
        // An explicit angle overrides RotationAngle; Matrix.Rotate takes degrees.
        matrix.Rotate((float)(angle ?? this.RotationAngle));
        matrix.Translate(-(float)center.X, -(float)center.Y);
        graphPath.Transform(matrix);
      }
    }

    #endregion

    #region SelectionHandles

    protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
    {
      Rect bounds;
      using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
      {
        path.AddEllipse(this.Bounds.ToRectangle());

        using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black, (float)Thickness))
        {
          // Widening by a pen of the stroke thickness makes the reported bounds include the
          // outline, not just the ellipse's geometric rectangle.
          path.Widen(pen);
        }
        bounds = path.GetBounds().ToRect();
      }

      // The context-menu handle is always added first, as a 40x40 box whose left edge is
      // TopRight.X - 10 + 30. That places it 20 to the right of the bounds, level with their top.
      List<SelectionHandleInfo> list = new List<SelectionHandleInfo>();

      //右上
      list.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu) { Bounds = new Rect(bounds.TopRight.X - 10.0 + 30.0, bounds.TopRight.Y, 40, 40) });

      // Each resize handle is a 20x20 square centered on a corner or edge midpoint by the -10
      // offsets; all eight are added only when resizing is enabled.
      if (this.IsResizeEnabled())
      {
        //左上
        list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft) { Bounds = new Rect(bounds.TopLeft.X - 10.0, bounds.TopLeft.Y - 10.0, 20, 20) });
        //右上
        list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight) { Bounds = new Rect(bounds.TopRight.X - 10.0, bounds.TopRight.Y - 10.0, 20, 20) });
        //左下
        list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft) { Bounds = new Rect(bounds.BottomLeft.X - 10.0, bounds.BottomLeft.Y - 10.0, 20, 20) });
        //右下
        list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight) { Bounds = new Rect(bounds.BottomRight.X - 10.0, bounds.BottomRight.Y - 10.0, 20, 20) });
        //中央左
        list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft) { Bounds = new Rect(bounds.Left - 10.0, bounds.Top + bounds.Height / 2.0 - 10.0, 20, 20) });
        //中央右
        list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight) { Bounds = new Rect(bounds.Right - 10.0, bounds.Top + bounds.Height / 2.0 - 10.0, 20, 20) });
        //上中央
        list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter) { Bounds = new Rect(bounds.Left + bounds.Width / 2.0 - 10.0, bounds.Top - 10.0, 20, 20) });
        //下中央
        list.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter) { Bounds = new Rect(bounds.Left + bounds.Width / 2.0 - 10.0, bounds.Bottom - 10.0, 20, 20) });
      }
      if (this.IsRotateEnabled())
      {
        // The rotate handle is a 30x30 box centered horizontally and starting 60 above the top.
        // For bounds (100,100,200,50) it is (185,40,30,30).
        list.Add(new SelectionHandleInfo(SelectionHandleType.Rotate) { Bounds = new Rect(bounds.Left + bounds.Width / 2.0 - 15, bounds.Top - 60, 30, 30) });
      }

      handles = list.ToArray();
      return bounds;
    }

    #endregion

    #region DrawingObjectViewModelのパラメータ

    protected override System.Windows.Media.Geometry CreateGeometry()
    {
      return new System.Windows.Media.PathGeometry();
    }

    [ViewModelProperty("FillColor")]
    public System.Windows.Media.Color FillColor
    {
      get { return this.PathDrawingObject.FillColor; }
      set
      {
        if (this.PathDrawingObject.FillColor != value)
        {
          this.PathDrawingObject.FillColor = value;
          base.RaisePropertyChanged(() => FillColor);
        }
      }
    }

    [ViewModelProperty("CornerRadius")]
    public double CornerRadius
    {
      get { return this.PathDrawingObject.CornerRadius; }
      set
      {
        if (this.PathDrawingObject.CornerRadius != value)
        {
          this.PathDrawingObject.CornerRadius = value;
          base.RaisePropertyChanged(() => CornerRadius);
        }
      }
    }

    #endregion

    #region プロパティ

    public ITriangleDrawingObject PathDrawingObject
    {
      get { return (ITriangleDrawingObject)this.DrawingObject; }
    }

    #endregion

  }
}
