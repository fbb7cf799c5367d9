/*
 * View model for a group of drawing objects: it wraps the model group's children in a
 * DrawingObjectViewModelCollection and builds the group's selection handles and outline path from
 * them. OnGetGraphicsPath combines each child's untransformed path while holding the bounds lock
 * and a reader lock on DrawingObjectsRWLock. It then rotates, scales and offsets the combined path
 * as a whole. Per-type outline margins come from two dictionaries, and IsCharRecognizable reports
 * whether every child is a stroke.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows;
using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WhiteBoard.Model.Utility;

namespace WhiteBoard.View.DrawingObject
{
    internal class DrawingObjectGroupViewModel : DrawingObjectViewModel
    {
        #region Members

        private readonly DrawingObjectViewModelCollection _drawingObjects;
        
        #endregion

        #region Constructor

        /// <summary>
        /// The parameterless form gets a new group model from DrawingObjectFactory.
        /// </summary>
        public DrawingObjectGroupViewModel() : this(WhiteBoard.Model.DrawingObject.DrawingObjectFactory.CreateDrawingObjectGroup()) { }

        public DrawingObjectGroupViewModel(WhiteBoard.Model.DrawingObject.IDrawingObjectGroup drawObj) : base(drawObj)
        {
            // Children are wrapped with this group as the collection owner. The margin
            // dictionaries start empty, so until entries are added every child falls back to a
            // margin of 0.
            this._drawingObjects = new DrawingObjectViewModelCollection(this, drawObj.DrawingObjects);
            this.OutlineMarginDictionary = new Dictionary<DrawingObjectType, float>();
            this.OutlineMargin2Dictionary = new Dictionary<DrawingObjectType, float>();
            this.DrawingObjectsRWLock = new ReaderWriterLock();
        }

        #endregion

        #region Methods

        protected override Rect OnGetSelectionBounds(out SelectionHandleInfo[] handles)
        {
            Rect bounds = this.Bounds;
            var handleInfoList = new List<SelectionHandleInfo>();
            // The context-menu handle is a 40x40 square whose left edge sits 20 units right of the
            // top-right corner (TopRight.X - 20 + 40).
            handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ShowContextMenu)
                {Bounds = new Rect(bounds.TopRight.X - 20 + 40, bounds.TopRight.Y, 40, 40)});
            
            if (this.IsResizeEnabled())
            {
                bool isContainText = false;
                // A single Text child is enough to drop the four edge-midpoint handles, leaving
                // only corner resizing.
                foreach (var drawingObject in this.DrawingObjects)
                {
                    if (drawingObject.Type == DrawingObjectType.Text)
                    {
                        isContainText = true;
                        break;
                    }
                }

                // Each corner handle is 20x20 and centered on its corner; for example, a TopLeft
                // at (100, 50) gives a handle at (90, 40).
                handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopLeft)
                    {Bounds = new Rect(bounds.TopLeft.X - 10, bounds.TopLeft.Y - 10, 20, 20)});
                handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopRight)
                    {Bounds = new Rect(bounds.TopRight.X - 10, bounds.TopRight.Y - 10, 20, 20)});
                handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomLeft)
                    {Bounds = new Rect(bounds.BottomLeft.X - 10, bounds.BottomLeft.Y - 10, 20, 20)});
                handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomRight)
                    {Bounds = new Rect(bounds.BottomRight.X - 10, bounds.BottomRight.Y - 10, 20, 20)});
                if (!isContainText)
                {
                    handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterLeft)
                        {Bounds = new Rect(bounds.Left - 10, bounds.Top + bounds.Height/2 - 10, 20, 20)});
                    handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeCenterRight)
                        {Bounds = new Rect(bounds.Right - 10, bounds.Top + bounds.Height/2 - 10, 20, 20)});
                    handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeTopCenter)
                        {Bounds = new Rect(bounds.Left + bounds.Width/2 - 10, bounds.Top - 10, 20, 20)});
                    handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.ResizeBottomCenter)
                        {Bounds = new Rect(bounds.Left + bounds.Width/2 - 10, bounds.Bottom - 10, 20, 20)});
                }
            }
            if (this.IsRotateEnabled())
            {
                // The 30x30 rotate handle is centered horizontally and starts 60 units above the
                // top edge, clear of the top-center resize handle.
                handleInfoList.Add(new SelectionHandleInfo(SelectionHandleType.Rotate)
                    {Bounds = new Rect(bounds.Left + bounds.Width/2 - 15, bounds.Top - 60, 30, 30)});
            }
            handles = handleInfoList.ToArray();

            return bounds;
        }

        protected internal override void OnGetGraphicsPath(GraphicsPath graphPath, Vector? trans, Size? scale, double? angle, Point? offset, double magnification, Rect? bounds, float outlineMargin, float outlineMargin2)
        {
            // An explicit bounds argument wins over this.Bounds for the rotation center, and it is
            // also passed unchanged to each child.
            Rect rect = bounds ?? this.Bounds;

            try
            {
                // The bounds lock comes first, then the reader lock, and finally releases them in
                // reverse order. Timeout.Infinite waits for as long as a writer holds
                // DrawingObjectsRWLock.
                this.LockBounds();
                this.DrawingObjectsRWLock.AcquireReaderLock(Timeout.Infinite);

                // Winding fill keeps overlapping child outlines filled as one area.
                graphPath.FillMode = FillMode.Winding;
                foreach (var drawingObject in this.DrawingObjects)
                {
                    var margin = outlineMargin;
                    var margin2 = outlineMargin2;
                    // A caller margin of 0 means use the per-type entry, or 0 when the type has
                    // none; any nonzero margin applies to every child as given.
                    if (outlineMargin == 0)
                    {
                        if (!this.OutlineMarginDictionary.TryGetValue(drawingObject.Type, out margin))
                        {
                            margin = 0f;
                        }
                    }
                    if (outlineMargin2 == 0)
                    {
                        if (!this.OutlineMargin2Dictionary.TryGetValue(drawingObject.Type, out margin2))
                        {
                            margin2 = 0f;
                        }
                    }
                    using (var path = new GraphicsPath())
                    {
                        // Children are traced with no translation, scale, rotation or offset and a
                        // magnification of 1, so the group transform below is applied only once.
                        // Empty child paths are skipped.
                        drawingObject.OnGetGraphicsPath(path, null, null, null, null, 1, bounds, margin, margin2);
                        if (path.PointCount > 0)
                        {
                            // With connect set to true, AddPath joins each child's first figure to
                            // the last figure already in the path.
                            graphPath.AddPath(path, true);
                        }
                    }
                }
            }
            finally
            {
                this.DrawingObjectsRWLock.ReleaseReaderLock();
                this.UnlockBounds();
            }

            // GDI+ Matrix calls prepend by default, so points are rotated about the center first,
            // then scaled by magnification, and the offset is subtracted last without being
            // scaled.
            using (var matrix = new Matrix())
            {
                if (offset.HasValue)
                {
                    matrix.Translate((float)-offset.Value.X, (float)-offset.Value.Y);
                }
                matrix.Scale((float)magnification, (float)magnification);
                // RotationCenter takes precedence over the rect center.
                var center = this.RotationCenter ?? rect.Center();
                matrix.Translate((float)center.X, (float)center.Y);
                matrix.Rotate((float)(angle ?? this.RotationAngle));
                matrix.Translate(-(float)center.X, -(float)center.Y);
                graphPath.Transform(matrix);
            }
        }

        #endregion

        #region Property

        [ViewModelProperty("DrawingObjects")]
        public DrawingObjectViewModelCollection DrawingObjects
        {
            get { return this._drawingObjects; }
        }

        public IDrawingObjectGroup DrawingObjectGroup
        {
            get { return (IDrawingObjectGroup)this.DrawingObject; }
        }

        internal IDictionary<DrawingObjectType, float> OutlineMarginDictionary { get; private set; }

        internal IDictionary<DrawingObjectType, float> OutlineMargin2Dictionary { get; private set; }

        internal ReaderWriterLock DrawingObjectsRWLock { get; private set; }
        
        public System.Drawing.Point? CharRecognizeButtonOffset { get; set; }

        #endregion

        /// <summary>
        /// True only when every child is a Stroke; an empty group also returns true.
        /// </summary>
        public bool IsCharRecognizable()
        {
            foreach (var drawingObject in this._drawingObjects)
            {
                if (drawingObject.Type != DrawingObjectType.Stroke)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
