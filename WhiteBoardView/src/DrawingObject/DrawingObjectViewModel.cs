/*
 * Wraps an IDrawingObject model as a WPF view model and does its geometry work with System.Drawing
 * paths. State, bounds, rotation and fade are forwarded to the model and raise change
 * notifications only when the value differs. Selection, pen ownership and transform deltas are
 * kept on this instance. Three extra values are stored in the model's Properties collection under
 * fixed keys. The geometry covers point and rectangle hit tests, overlap tests, selection handle
 * lookup and bounding-box unions, using paths from OnGetGraphicsPath and handle layouts from
 * OnGetSelectionBounds. A static factory picks the concrete view model from the model's Type and
 * ShapeType.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Drawing;
using System.Drawing.Drawing2D;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Linq;
using WpfApplicationFramework.View;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework;

namespace WhiteBoard.View.DrawingObject
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal abstract partial class DrawingObjectViewModel : ViewModelBase
    {
        /// <summary>
        /// Keys under which PositionOffset, SizeOffset and RotationAngle2 are kept in the model's
        /// Properties collection, so these values travel with the model rather than with this view
        /// model.
        /// </summary>
        private const string PROPID_POINTOFFSET = "DrawingObjectProperty.PointOffset";
        private const string PROPID_SIZEOFFSET = "DrawingObjectProperty.SizeOffset";
        private const string PROPID_ROTATIONANGLE2 = "DrawingObjectProperty.RotationAngle2";
        public const int HANDLESIZE_RESIZE = 20;
        public const int HANDLESIZE_ROTATE = 30;
        public const int HANDLESIZE_CONTEXTMENU = 40;

        /// <summary>
        /// The wrapped model; most properties read and write it directly, so changes made to the
        /// same model through another reference are seen here.
        /// </summary>
        private IDrawingObject _drawObj;
        /// <summary>
        /// Cache for IsAspectRatioFixedResize: null until the first read, then fixed for the life
        /// of this instance.
        /// </summary>
        private bool? _isAspectRatioFixedResize;
        private bool _isSelected;
        /// <summary>
        /// Kept within 0..255 by the AlphaValueForFade setter.
        /// </summary>
        private int _alphaValueForFade;

        /// <summary>
        /// Creates the view model with no parent view model.
        /// </summary>
        public DrawingObjectViewModel(IDrawingObject drawObj)
            : this(null, drawObj)
        {
        }

        public DrawingObjectViewModel(IViewModel parent, IDrawingObject drawObj)
            : base(parent)
        {
            _drawObj = drawObj;
        }

        /// <summary>
        /// 状態を取得／設定します。
        /// </summary>
        [ViewModelProperty("State")]
        public DrawingObjectState State
        {
            get => DrawingObject.State;
            set
            {
                // Writes through to the model and notifies only on an actual change, so assigning
                // the current state again raises no PropertyChanged; the other forwarding
                // properties below follow the same pattern.
                if (DrawingObject.State != value)
                {
                    DrawingObject.State = value;
                    RaisePropertyChanged(() => State);
                }
            }
        }

        /// <summary>
        /// 回転前の位置を取得／設定します。
        /// </summary>
        [ViewModelProperty("OriginalBounds")]
        public Rect OriginalBounds
        {
            get => DrawingObject.OriginalBounds;
            set
            {
                if (DrawingObject.OriginalBounds != value)
                {
                    DrawingObject.OriginalBounds = value;
                    RaisePropertyChanged(() => OriginalBounds);
                }
            }
        }

        /// <summary>
        /// 位置を取得／設定します。
        /// </summary>
        private object _lockBounds = new object();
        /// <summary>
        /// Reads and writes of the model's Bounds take the _lockBounds monitor, the same one
        /// LockBounds and UnlockBounds use, so while another thread holds LockBounds this accessor
        /// blocks until UnlockBounds.
        /// </summary>
        [ViewModelProperty("Bounds")]
        public Rect Bounds
        {
            get
            {
                Rect ret;
                lock (_lockBounds)
                {
                    ret = DrawingObject.Bounds;
                }
                return ret;
            }
            set
            {
                // The comparison runs outside the lock; only the assignment is locked, and
                // PropertyChanged is raised after the lock is released.
                if (DrawingObject.Bounds != value)
                {
                    lock (_lockBounds)
                    {
                        DrawingObject.Bounds = value;
                    }
                    RaisePropertyChanged(() => Bounds);
                }
            }
        }

        /// <summary>
        /// 回転角度を取得／設定します。
        /// </summary>
        [ViewModelProperty("RotationAngle")]
        public double RotationAngle
        {
            get => DrawingObject.RotaionAngle;
            set
            {
                if (DrawingObject.RotaionAngle != value)
                {
                    DrawingObject.RotaionAngle = value;
                    RaisePropertyChanged(() => RotationAngle);
                }
            }
        }

        /// <summary>
        /// 描画オブジェクトが選択されているかどうかを示す値を取得／設定します。
        /// </summary>
        [ViewModelProperty("IsSelected")]
        public bool IsSelected
        {
            // Selection is view-only state held by this instance and is not written to the model.
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        /// <summary>
        /// 描画オブジェクトを半透明にするかどうかを示す値を取得／設定します。
        /// </summary>
        [ViewModelProperty("IsFade")]
        public bool IsFade
        {
            get => DrawingObject.IsFade;
            set
            {
                if (DrawingObject.IsFade != value)
                {
                    DrawingObject.IsFade = value;
                    RaisePropertyChanged(() => IsFade);
                }
            }
        }

        /// <summary>
        /// フェード時のアルファ値を取得／設定します。
        /// </summary>
        [ViewModelProperty("AlphaValueForFade")]
        public int AlphaValueForFade
        {
            get => _alphaValueForFade;
            set
            {
                if (_alphaValueForFade != value)
                {
                    // Clamped to 0..255, e.g. 300 stores 255 and -5 stores 0; the change check
                    // compares the raw value, so setting 300 while 255 is stored still raises a
                    // notification.
                    _alphaValueForFade = Math.Max(Math.Min(value, 255), 0);
                    RaisePropertyChanged(() => AlphaValueForFade);
                }
            }
        }

        /// <summary>
        /// 描画オブジェクトを取得／設定します。
        /// </summary>
        public IDrawingObject DrawingObject => _drawObj;

        /// <summary>
        /// 描画オブジェクトの種類を取得します。
        /// </summary>
        public DrawingObjectType Type => _drawObj.Type;

        /// <summary>
        /// 描画操作を行っているペンのIDを取得／設定します。
        /// </summary>
        public PenID? OwnerId { get; set; }

        /// <summary>
        /// 描画オブジェクトがインキング操作中かどうかを示す値を取得／設定します。
        /// </summary>
        public bool IsTransforming { get; set; }

        /// <summary>
        /// 描画オブジェクトがインキング操作を開始した時の位置を取得／設定します。
        /// </summary>
        public Rect? InitialBounds { get; set; }

        /// <summary>
        /// 描画オブジェクト操作による移動量を取得／設定します。
        /// </summary>
        public Vector? PositionDifference { get; set; }

        /// <summary>
        /// 描画オブジェクト操作によるサイズの移動量を取得／設定します。
        /// </summary>
        public Vector? SizeDifference { get; set; }

        /// <summary>
        /// 描画オブジェクト操作による回転角度の移動量を取得／設定します。
        /// </summary>
        public double RotationAngleDifference { get; set; }

        /// <summary>
        /// 描画オブジェクト操作の回転の中心座標を取得／設定します。
        /// </summary>
        public Point? RotationCenter { get; set; }

        /// <summary>
        /// 描画オブジェクトを消しているペンのIDを取得／設定します。
        /// </summary>
        public PenID? ErasingId { get; set; }

        /// <summary>
        /// 描画オブジェクトが属しているグループを取得／設定します。
        /// </summary>
        public DrawingObjectGroupViewModel OwnerGroup { get; set; }

        /// <summary>
        /// Get returns null when TryGetValue finds no Point under the key. Set with null removes
        /// the entry, an existing entry has its Value replaced, and otherwise a new
        /// DrawingObjectProperty is added.
        /// </summary>
        internal Point? PositionOffset
        {
            get => DrawingObject.Properties.TryGetValue(PROPID_POINTOFFSET, out Point pt) ? pt : (Point?)null;
            set
            {
                // Built even when value is null; on that path only its ID is used, for the Remove
                // call.
                var prop = new DrawingObjectProperty(PROPID_POINTOFFSET, value);
                if (value == null)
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

        /// <summary>
        /// Same storage scheme as PositionOffset, holding a Point under PROPID_SIZEOFFSET.
        /// </summary>
        internal Point? SizeOffset
        {
            get => DrawingObject.Properties.TryGetValue(PROPID_SIZEOFFSET, out Point pt) ? pt : (Point?)null;
            set
            {
                var prop = new DrawingObjectProperty(PROPID_SIZEOFFSET, value);
                if (value == null)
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

        /// <summary>
        /// Same storage scheme as PositionOffset, holding a double under PROPID_ROTATIONANGLE2.
        /// </summary>
        internal double? RotationAngle2
        {
            get => DrawingObject.Properties.TryGetValue(PROPID_ROTATIONANGLE2, out double val) ? val : (double?)null;
            set
            {
                var prop = new DrawingObjectProperty(PROPID_ROTATIONANGLE2, value);
                if (value == null)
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

        internal double? InitialRotationAngle2 { get; set; }

        internal System.Drawing.Point? ContextMenuButtonOffset { get; set; }

        internal Rectangle? ContextMenuButtonBounds { get; set; }

        /// <summary>
        /// Worked out on the first read and cached. The result is true for a text object, or for a
        /// group whose direct children include a Text object, and false otherwise. Children inside
        /// a nested group are not inspected, and later changes to a group's members do not update
        /// the cached value.
        /// </summary>
        internal bool IsAspectRatioFixedResize
        {
            get
            {
                if (_isAspectRatioFixedResize == null)
                {
                    _isAspectRatioFixedResize = false;
                    if (Type == DrawingObjectType.Text)
                    {
                        // テキストのサイズ変更はアスペクト比固定モードで動作する
                        _isAspectRatioFixedResize = true;
                    }
                    else if (Type == DrawingObjectType.Group)
                    {
                        // Relies on an object of Type Group being a DrawingObjectGroupViewModel,
                        // which is what CreateDrawingObjectViewModel returns for that type.
                        foreach (DrawingObjectViewModel drawObj in ((DrawingObjectGroupViewModel)this).DrawingObjects)
                        {
                            // グループにテキストが含まれていればサイズ変更はアスペクト比固定モードで動作する
                            if (drawObj.Type == DrawingObjectType.Text)
                            {
                                _isAspectRatioFixedResize = true;
                                break;
                            }
                        }
                    }
                }
                return _isAspectRatioFixedResize.Value;
            }
        }

        internal int DrawEndTime { get; set; }
        internal float ManipulationScaleX { get; set; }
        internal float ManipulationScaleY { get; set; }
        internal float ManipulationRotationAngle { get; set; }

        /// <summary>
        /// Point hit test with no offset and magnification 1.
        /// </summary>
        public bool HitTest(Point pos, double margin)
        {
            return HitTest(pos, null, 1d, margin);
        }

        // 当たり判定(壁・ペンの当たり判定も取る)
        public bool HitTest(Point pos, Point? offset, double magnification, double margin, Graphics g = null)
        {
            // A scratch group copies the original's OriginalBounds, Bounds, rotation and rotation
            // center, then holds one child at a time so that child's path gets the group's
            // transform. The first child hit returns true, and the original group's DrawingObjects
            // list is left untouched.
            if (this is DrawingObjectGroupViewModel group)
            {
                DrawingObjectGroupViewModel orgGroup = group;
                group = new DrawingObjectGroupViewModel()
                {
                    OriginalBounds = orgGroup.OriginalBounds,
                    Bounds = orgGroup.Bounds,
                    RotationAngle = orgGroup.RotationAngle,
                    RotationCenter = orgGroup.RotationCenter
                };
                foreach (DrawingObjectViewModel drawObj in orgGroup.DrawingObjects)
                {
                    // Text children are tested against their selection path relative to the
                    // scratch group, not against an outline widened by pen margins.
                    if (drawObj.Type == DrawingObjectType.Text)
                    {
                        using (GraphicsPath graphPath =
                            ((TextDrawingObjectViewModel)drawObj).GetSelectionGraphicsPath(group, offset, magnification))
                        {
                            // When a Graphics is supplied, the tested path is drawn in red for
                            // inspection; this never changes the result.
                            if (g != null)
                            {
                                using (var pen = new Pen(Color.Red, 2f))
                                {
                                    g.DrawPath(pen, graphPath);
                                }
                            }
                            if (graphPath.IsVisible(pos.ToDrawingPoint()))
                            {
                                // テキストは個別にHitTestする
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Margins are cached per child Type on the scratch group, so within one
                        // call the first child of a given type sets the outline margin later
                        // children of that type use.
                        if (!group.OutlineMarginDictionary.ContainsKey(drawObj.Type))
                        {
                            group.OutlineMarginDictionary.Add(drawObj.Type, GetHitTestOutlineMargin(drawObj, magnification));
                        }
                        if (!group.OutlineMargin2Dictionary.ContainsKey(drawObj.Type))
                        {
                            group.OutlineMargin2Dictionary.Add(drawObj.Type, (float)margin);
                        }
                        // Clearing before adding leaves exactly one child in the scratch group, so
                        // GetGraphicsPath returns that child's outline alone.
                        group.DrawingObjects.Clear();
                        group.DrawingObjects.Add(drawObj);
                        using (GraphicsPath graphPath = group.GetGraphicsPath(offset, magnification))
                        {
                            if (g != null)
                            {
                                using (var pen = new Pen(Color.Red, 2f))
                                {
                                    g.DrawPath(pen, graphPath);
                                }
                            }
                            if (graphPath.IsVisible(pos.ToDrawingPoint()))
                            {
                                // 個別にHitTestする
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            else
            {
                // A lone text object is tested against its selection path with no parent group.
                if (Type == DrawingObjectType.Text)
                {
                    using (GraphicsPath graphPath =
                        ((TextDrawingObjectViewModel)this).GetSelectionGraphicsPath(null, offset, magnification))
                    {
                        if (g != null)
                        {
                            using (var pen = new Pen(Color.Red, 2f))
                            {
                                g.DrawPath(pen, graphPath);
                            }
                        }
                        return graphPath.IsVisible(pos.ToDrawingPoint());
                    }
                }
                else
                {
                    // Other types pass the minimum-width margin and the caller's margin to
                    // GetGraphicsPath as outlineMargin and outlineMargin2.
                    float outlineMargin = GetHitTestOutlineMargin(this, magnification);
                    var outlineMargin2 = (float)margin;
                    using (GraphicsPath graphPath = GetGraphicsPath(offset, magnification, outlineMargin, outlineMargin2))
                    {
                        if (g != null)
                        {
                            using (var pen = new Pen(Color.Red, 2f))
                            {
                                g.DrawPath(pen, graphPath);
                            }
                        }
                        return graphPath.IsVisible(pos.ToDrawingPoint());
                    }
                }
            }
        }

        /// <summary>
        /// For strokes, shapes and text, returns the margin that raises half the on-screen pen
        /// width to at least 10, converted back to unscaled units; other types get 0. Example: pen
        /// width 4 at magnification 2 gives penWidth 4, so (10 - 4) / 2 = 3; pen width 30 at
        /// magnification 1 gives 15, so 0.
        /// </summary>
        private float GetHitTestOutlineMargin(DrawingObjectViewModel drawObj, double magnification)
        {
            var outlineMargin = 0f;
            if (drawObj.Type == DrawingObjectType.Stroke || drawObj.Type == DrawingObjectType.Shape||
                drawObj.Type == DrawingObjectType.Text)
            {
                using (Pen pen = DrawingObjectDrawer.CreateDrawPen(drawObj))
                {
                    float penWidth = pen.Width * (float)magnification / 2f;
                    outlineMargin = (Math.Max(penWidth, 10) - penWidth) / (float)magnification;
                }
            }
            return outlineMargin;
        }

        // 当たり判定（壁の場合のみ）
        public bool HitTest(Rect bounds)
        {
            // Containment test with no offset and magnification 1.
            return HitTest(bounds, null, 1d);
        }

        // 当たり判定（壁の場合のみ）
        public bool HitTest(Rect bounds, Point? offset, double magnification)
        {
            // True only when the object's path bounds lie entirely inside bounds. Types other than
            // Image and Group are first widened by their pen, so the stroke's thickness counts.
            // The result is false when CreateDrawPen returns null.
            Rect grahpBounds;
            using (GraphicsPath graphPath = GetGraphicsPath(offset, magnification))
            {
                if (Type == DrawingObjectType.Image)
                {
                    grahpBounds = graphPath.GetBounds().ToRect();
                }
                else if (Type == DrawingObjectType.Group)
                {
                    grahpBounds = graphPath.GetBounds().ToRect();
                }
                else
                {
                    Pen pen = DrawingObjectDrawer.CreateDrawPen(this);
                    if (pen == null) return false;
                    // The pen width is scaled so the widened outline matches the magnified path.
                    pen.Width *= (float)magnification;
                    graphPath.Widen(pen);
                    pen.Dispose();
                    grahpBounds = graphPath.GetBounds().ToRect();
                }
            }
            return bounds.Contains(grahpBounds);
        }

        public bool HitTestBounds(Point pos, Point? offset, double magnification, Graphics g = null)
        {
            // Tests the rotated Bounds rectangle itself, with no pen margins and no handles.
            Rect rect = Bounds;
            using (var graphPath = new GraphicsPath())
            {
                graphPath.AddRectangle(rect.ToRectangleF());

                // System.Drawing Matrix calls prepend by default, so points are rotated about the
                // unscaled center first, then scaled, then shifted by -offset. Example: angle 0,
                // magnification 2, offset (10,10) maps (x,y) to (2x-10, 2y-10).
                using (var m = new System.Drawing.Drawing2D.Matrix())
                {
                    if (offset != null)
                    {
                        m.Translate(-(float)offset.Value.X, -(float)offset.Value.Y);
                    }
                    m.Scale((float)magnification, (float)magnification);
                    Point center = rect.Center();
                    m.Translate((float)center.X, (float)center.Y);
                    m.Rotate((float)(RotationAngle));
                    m.Translate(-(float)center.X, -(float)center.Y);

                    graphPath.Transform(m);
                }
                if (g != null)
                {
                    using (var pen = new Pen(Color.Red, 2f))
                    {
                        g.DrawPath(pen, graphPath);
                    }
                }
                return graphPath.IsVisible(pos.ToDrawingPointF());
            }
        }

        // 重なり判定
        public bool IntersectsWith(Rect bounds)
        {
            // Overlap test in unscaled coordinates; the path is disposed once the check returns.
            using (GraphicsPath graphPath = GetGraphicsPath())
            {
                return IntersectsWith(graphPath, bounds, null, 1d);
            }
        }

        // 重なり判定
        public bool IntersectsWith(Rect bounds, Point? offset, double? magnification)
        {
            // A null magnification means 1, both for building the path and in the overload below.
            using (GraphicsPath graphPath = GetGraphicsPath(offset, magnification ?? 1d))
            {
                return IntersectsWith(graphPath, bounds, offset, magnification);
            }
        }

        /// <summary>
        /// True when any part of the object lies inside bounds. Images test the path's region
        /// directly. Groups check each direct child through the overload that builds that child's
        /// own path. Other types widen a copy of the path by the scaled pen width, so a thin stroke
        /// crossing the rectangle still counts.
        /// </summary>
        public bool IntersectsWith(GraphicsPath path, Rect bounds, Point? offset, double? magnification)
        {
            if (Type == DrawingObjectType.Image)
            {
                using (Region region = new Region(path))
                {
                    return region.IsVisible(bounds.ToRectangleF());
                }
            }
            else if (Type == DrawingObjectType.Group)
            {
                foreach (DrawingObjectViewModel drawObj in ((DrawingObjectGroupViewModel)this).DrawingObjects)
                {
                    using (GraphicsPath drawObjPath = drawObj.GetGraphicsPath(offset, magnification ?? 1d))
                    {
                        if (drawObj.IntersectsWith(bounds, offset, magnification))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            else
            {
                // Widening a clone leaves the caller's path unchanged.
                using (GraphicsPath graphPath = (GraphicsPath)path.Clone())
                {
                    using (Pen pen = DrawingObjectDrawer.CreateDrawPen(this))
                    {
                        pen.Width *= (float)(magnification ?? 1d);
                        graphPath.Widen(pen);
                        using (var region = new Region(graphPath))
                        {
                            return region.IsVisible(bounds.ToRectangleF());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 操作ハンドルを含めた描画オブジェクトの位置を取得します。
        /// </summary>
        /// <returns>操作ハンドルを含めた描画オブジェクトの位置。</returns>
        public Rect GetSelectionBounds()
        {
            // Same bounds with the handle list discarded.
            return OnGetSelectionBounds(out SelectionHandleInfo[] _);
        }

        /// <summary>
        /// 操作ハンドルを含めた描画オブジェクトの位置を取得します。
        /// </summary>
        /// <param name="handles">操作ハンドルのリスト</param>
        /// <returns>操作ハンドルを含めた描画オブジェクトの位置。</returns>
        public Rect GetSelectionBounds(out SelectionHandleInfo[] handles)
        {
            return OnGetSelectionBounds(out handles);
        }

        /// <summary>
        /// 指定した座標にある操作ハンドルを取得します。
        /// </summary>
        /// <param name="pos">座標。</param>
        /// <param name="offset">座標のオフセット</param>
        /// <param name="magnification">座標のスケール</param>
        /// <param name="selectionHandle">見つかった操作ハンドルを格納する変数。</param>
        /// <param name="isMultiSelected">複数選択されているかどうかを示す値。</param>
        /// <param name="g">デバッグ用のグラフィック。</param>
        /// <returns>一つ以上の操作ハンドルが見つかったかどうかを返す。</returns>
        public bool GetSelectionHandle(
            Point pos, Point? offset, double? magnification, bool isMultiSelected, out SelectionHandleInfo selectionHandle,
            Graphics g = null)
        {
            selectionHandle = new SelectionHandleInfo();
            // These bounds include the handles laid out by OnGetSelectionBounds, and they are the
            // base rectangle for both the move test and the handle rotation center.
            Rect bounds = GetSelectionBounds(out SelectionHandleInfo[] handles);

            // オブジェクトの移動
            if (this.IsMoveEnabled())
            {
                // A line is moved only when the point is on the drawn line, using the outline test
                // with no extra margin, rather than anywhere inside its rotated selection
                // rectangle.
                if (Type == DrawingObjectType.Shape && ((ShapeDrawingObjectViewModel)this).ShapeType == ShapeType.Line)
                {
                    if (HitTest(pos, offset, (float)(magnification ?? 1), 0))
                    {
                        selectionHandle = new SelectionHandleInfo(SelectionHandleType.Move, bounds);
                    }
                }
                else
                {

                    // Other objects can be moved from any point inside the selection bounds
                    // rotated by RotationAngle about their own center; a null offset becomes
                    // (0,0).
                    if (HitTest(pos.ToDrawingPoint(), bounds.ToRectangle(), offset.GetValueOrDefault().ToDrawingPointF(), (float)(magnification ?? 1), (float)RotationAngle, null, g))
                    {
                        selectionHandle = new SelectionHandleInfo(SelectionHandleType.Move, bounds);
                    }
                }
            }
            // Handles are checked only for a single selection. A handle hit replaces a Move
            // result, and the first match in array order wins.
            if (!isMultiSelected)
            {
                // Every handle is rotated about the center of the whole selection bounds, not its
                // own center, so handles follow the object's rotation.
                var center = new PointF((float)(bounds.X + bounds.Width / 2), (float)(bounds.Y + bounds.Height / 2));
                foreach (SelectionHandleInfo h in handles)
                {
                    Rect hitTestBounds = h.Bounds;
                    if (h.Type == SelectionHandleType.ShowContextMenu)
                    {
                        // The context-menu button's hit area is shifted by ContextMenuButtonOffset
                        // when one is set.
                        if (ContextMenuButtonOffset.HasValue)
                        {
                            hitTestBounds.Offset(ContextMenuButtonOffset.Value.X, ContextMenuButtonOffset.Value.Y);
                        }
                    }

                    if (HitTest(pos.ToDrawingPoint(), hitTestBounds.ToRectangle(), offset.GetValueOrDefault().ToDrawingPointF(), (float)(magnification ?? 1), (float)RotationAngle, center, g))
                    {
                        selectionHandle = h;
                        break;
                    }
                }
            }
            // True when either a move area or a handle was hit.
            return selectionHandle.Type != SelectionHandleType.None;
        }

        // グラフィックパス取得メソッド(アウトラインマージン追加版)追加
        public GraphicsPath GetGraphicsPath(float outlineMargin = 0, float outlineMargin2 = 0)
        {
            // No transform, no offset and magnification 1, with the given outline margins.
            return GetGraphicsPath(null, null, null, null, 1d, null, outlineMargin, outlineMargin2);
        }

        public GraphicsPath GetGraphicsPath(
            Point? offset, double magnification, float outlineMargin = 0, float outlineMargin2 = 0)
        {
            return GetGraphicsPath(null, null, null, offset, magnification, null, outlineMargin, outlineMargin2);
        }

        public GraphicsPath GetGraphicsPath(
            Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds = null,
            float outlineMargin = 0, float outlineMargin2 = 0)
        {
            // The caller owns the returned path and must dispose it; every caller in this class
            // does so with a using block.
            var graphPath = new GraphicsPath();
            OnGetGraphicsPath(graphPath, trans, scale, angle, offset, magnification, bounds, outlineMargin, outlineMargin2);
            return graphPath;
        }

        /// <summary>
        /// 指定した座標にオブジェクトがあるかどうかを判定します。
        /// </summary>
        /// <param name="pos">座標。</param>
        /// <param name="bounds">オブジェクトの位置。</param>
        /// <param name="translate">移動量</param>
        /// <param name="scale">拡縮量</param>
        /// <param name="angle">回転角度</param>
        /// <param name="center">回転中心</param>
        /// <param name="g">デバッグ用のグラフィック。</param>
        /// <returns>指定した座標にあるかどうか。</returns>
        protected bool HitTest(
            System.Drawing.Point pos, Rectangle bounds, PointF translate, float scale, float angle, PointF? center, Graphics g = null)

        {
            // Without an explicit center the rectangle rotates about its own center.
            if (!center.HasValue)
            {
                center = bounds.Center();
            }
            // Prepended operations apply rotation, then scale, then the -translate shift. Example:
            // bounds (0,0,10,10), translate (5,5), scale 2, angle 0 gives the area (-5,-5) to
            // (15,15), so pos (0,0) hits.
            using (var m = new System.Drawing.Drawing2D.Matrix())
            {
                m.Translate(-translate.X, -translate.Y);
                m.Scale(scale, scale);
                m.RotateAt(angle, center.Value);
                using (var graphPath = new GraphicsPath())
                {
                    graphPath.AddRectangle(bounds);
                    graphPath.Transform(m);
                    if (g != null)
                    {
                        using (var pen = new Pen(Color.Red, 2f))
                        {
                            g.DrawPath(pen, graphPath);
                        }
                    }
                    return graphPath.IsVisible(pos.X, pos.Y);
                }
            }
        }

        /// <summary>
        /// Monitor.Enter is reentrant on the same thread, so the Bounds accessors still work for
        /// the caller while it holds the lock. Each LockBounds must be matched by UnlockBounds on
        /// the same thread, or Monitor.Exit throws SynchronizationLockException.
        /// </summary>
        public void LockBounds()
        {
            Monitor.Enter(_lockBounds);
        }

        public void UnlockBounds()
        {
            Monitor.Exit(_lockBounds);
        }

        /// <summary>
        /// 描画オブジェクトビューモデルを生成します。
        /// </summary>
        /// <param name="drawObj">描画オブジェクト。</param>
        /// <returns>描画オブジェクトビューモデル。</returns>
        public static DrawingObjectViewModel CreateDrawingObjectViewModel(IDrawingObject drawObj)
        {
            // Returns null for an unlisted Type or ShapeType; the Shape case breaks to that
            // return. Each cast throws InvalidCastException if the model does not implement the
            // interface matching its reported type.
            switch (drawObj.Type)
            {
                case DrawingObjectType.Stroke:
                    return new StrokeDrawingObjectViewModel((IStrokeDrawingObject)drawObj);
                case DrawingObjectType.Shape:
                    var shapeDrawObj = (IShapeDrawingObject)drawObj;
                    switch (shapeDrawObj.ShapeType)
                    {
                        case ShapeType.Line:
                            return new LineDrawingObjectViewModel((ILineDrawingObject)shapeDrawObj);
                        case ShapeType.Rectangle:
                            return new RectangleDrawingObjectViewModel((IRectangleDrawingObject)shapeDrawObj);
                        case ShapeType.Ellipse:
                            return new EllipseDrawingObjectViewModel((IEllipseDrawingObject)shapeDrawObj);
                        case ShapeType.Triangle:
                            return new TriangleDrawingObjectViewModel((ITriangleDrawingObject)shapeDrawObj);
                        case ShapeType.OvalCallout:
                            return new OvalCalloutDrawingObjectViewModel((IOvalCalloutDrawingObject)shapeDrawObj);
                        case ShapeType.RightTriangle:
                            return new RightTriangleDrawingObjectViewModel((IRightTriangleDrawingObject)shapeDrawObj);
                    }
                    break;
                case DrawingObjectType.Text:
                    return new TextDrawingObjectViewModel((ITextDrawingObject)drawObj);
                case DrawingObjectType.Image:
                    return new ImageDrawingObjectViewModel((IImageDrawingObject)drawObj);
                case DrawingObjectType.Group:
                    return new DrawingObjectGroupViewModel((IDrawingObjectGroup)drawObj);
            }
            return null;
        }

        /// <summary>
        /// 描画オブジェクトリストの外接矩形を取得します。
        /// </summary>
        /// <param name="drawObjs">描画オブジェクトリスト。</param>
        /// <returns>描画オブジェクトリストの外接矩形。</returns>
        public static RectangleF GetDrawingObjectBounds(IEnumerable<DrawingObjectViewModel> drawObjs)
        {
            // Union at scale 1.
            return GetDrawingObjectBounds(drawObjs, 1d);
        }

        /// <summary>
        /// 描画オブジェクトリストの外接矩形を取得します。
        /// </summary>
        /// <param name="drawObjs">描画オブジェクトリスト。</param>
        /// <param name="scale">拡大率。</param>
        /// <returns>描画オブジェクトリストの外接矩形。</returns>
        public static RectangleF GetDrawingObjectBounds(IEnumerable<DrawingObjectViewModel> drawObjs, double scale)
        {
            // Starts empty, so an empty sequence returns RectangleF.Empty. Text objects contribute
            // their Bounds rectangle scaled and rotated about its center; other objects contribute
            // their path with no offset and zero margins.
            var bounds = RectangleF.Empty;
            foreach (DrawingObjectViewModel drawObj in drawObjs)
            {
                if (drawObj.Type == DrawingObjectType.Text)
                {
                    using (var tmp = new GraphicsPath())
                    {
                        using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                        {
                            RectangleF b = drawObj.Bounds.ToRectangleF();
                            m.Scale((float)scale, (float)scale);
                            m.RotateAt((float)drawObj.RotationAngle, b.Center());
                            tmp.AddRectangle(b);
                            tmp.Transform(m);
                            // The first rectangle replaces the empty start rather than being
                            // unioned with it, which would stretch the result to the origin.
                            if (bounds.IsEmpty)
                            {
                                bounds = tmp.GetBounds();
                            }
                            else
                            {
                                bounds = RectangleF.Union(bounds, tmp.GetBounds());
                            }
                        }
                    }
                }
                else
                {
                    using (GraphicsPath graphPath = drawObj.GetGraphicsPath(null, scale, 0, 0))
                    {
                        if (bounds.IsEmpty)
                        {
                            bounds = graphPath.GetBounds();
                        }
                        else
                        {
                            bounds = RectangleF.Union(bounds, graphPath.GetBounds());
                        }
                    }
                }
            }
            return bounds;
        }

        /// <summary>
        /// 描画オブジェクトの外接矩形を取得します。
        /// </summary>
        /// <param name="drawObj">描画オブジェクト。</param>
        /// <param name="bounds">外接矩形。</param>
        /// <returns>合計外接矩形。</returns>
        public static RectangleF GetDrawingObjectBound(DrawingObjectViewModel drawObj, RectangleF bounds)
        {
            // Single-object union at scale 1.
            return GetDrawingObjectBound(drawObj, bounds, 1d);
        }

        /// <summary>
        /// 描画オブジェクトの外接矩形を取得します。
        /// </summary>
        /// <param name="drawObj">描画オブジェクト。</param>
        /// <param name="bounds">外接矩形。</param>
        /// <param name="scale">拡大率。</param>
        /// <returns>合計外接矩形。</returns>
        public static RectangleF GetDrawingObjectBound(
            DrawingObjectViewModel drawObj, RectangleF bounds, double scale)
        {
            // Adds one object's rotated and scaled extent to the caller's running bounds. An
            // extent with zero width or height is ignored. Example: bounds (10,10,5,5) plus an
            // object at (0,0,4,4) at scale 1 gives (0,0,15,15).
            if (drawObj.Type == DrawingObjectType.Text)
            {
                using (var tmp = new GraphicsPath())
                {
                    using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                    {
                        RectangleF b = drawObj.Bounds.ToRectangleF();
                        m.Scale((float)scale, (float)scale);
                        m.RotateAt((float)drawObj.RotationAngle, b.Center());
                        tmp.AddRectangle(b);
                        tmp.Transform(m);
                        RectangleF graphPathBound = tmp.GetBounds();
                        if (graphPathBound.Width > 0 && graphPathBound.Height > 0)
                        {
                            if (bounds.IsEmpty)
                            {
                                bounds = graphPathBound;
                            }
                            else
                            {
                                bounds = RectangleF.Union(bounds, graphPathBound);
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-text objects use their path with no offset and zero margins, then get the
                // same empty and zero-size handling as text.
                using (GraphicsPath graphPath = drawObj.GetGraphicsPath(null, scale, 0, 0))
                {
                    RectangleF graphPathBound = graphPath.GetBounds();
                    if (graphPathBound.Width > 0 && graphPathBound.Height > 0)
                    {
                        if (bounds.IsEmpty)
                        {
                            bounds = graphPathBound;
                        }
                        else
                        {
                            bounds = RectangleF.Union(bounds, graphPathBound);
                        }
                    }
                }
            }
            return bounds;
        }
    }
}
