/*
 * Lays page thumbnails out in a uniform grid and scrolls them itself, acting as the IScrollInfo of
 * its ScrollViewer. Each arrange pass runs UpdateScrollInfo to refresh the extent and viewport. It
 * then widens the per-item margin so whole cells fill the available width and height, and places
 * each child by index through CalculateItemPosition. Scrolling never re-arranges children: the two
 * offset dependency properties are clamped by coercion and drive a TranslateTransform on the
 * panel. With SmoothScroll on, offset requests run a storyboard on private animation properties
 * that copy into the real offsets, and _scrollDirection records the running direction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WpfApplicationFramework;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    internal class PageThumbnailListItemsPanel : Canvas, System.Windows.Controls.Primitives.IScrollInfo
    {
        #region Enums / Classes

        /// <summary>
        /// Direction of the smooth-scroll animation in progress; None when no animation is running.
        /// </summary>
        protected enum ScrollDirection { None, Left, Right, Up, Down }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Horizontal fills rows left to right and scrolls vertically; Vertical fills columns top
        /// to bottom and scrolls horizontally, as enforced by CanHorizontallyScroll and
        /// CanVerticallyScroll.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PageThumbnailListItemsPanel), new UIPropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));
        public static readonly DependencyProperty SmoothScrollProperty = DependencyProperty.Register("SmoothScroll", typeof(bool), typeof(PageThumbnailListItemsPanel), new UIPropertyMetadata(false));
        /// <summary>
        /// Size of one thumbnail without its margins.
        /// </summary>
        public static readonly DependencyProperty ItemSizeProperty = DependencyProperty.Register("ItemSize", typeof(Size), typeof(PageThumbnailListItemsPanel), new UIPropertyMetadata(new Size(0, 0)));
        /// <summary>
        /// Rewritten on every arrange with the leftover space split evenly around each item, so
        /// this default holds only until the first arrange.
        /// </summary>
        public static readonly DependencyProperty ItemMarginProperty = DependencyProperty.Register("ItemMargin", typeof(Thickness), typeof(PageThumbnailListItemsPanel), new UIPropertyMetadata(new Thickness(10)));

        /// <summary>
        /// Both offsets are coerced into 0 to extent minus viewport, and their change callbacks
        /// move the content.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollOffsetProperty = DependencyProperty.Register("HorizontalScrollOffset", typeof(double), typeof(PageThumbnailListItemsPanel), new UIPropertyMetadata(0.0, OnHorizontalScrollOffsetPropertyChanged, CoerceHorizontalScrollOffsetPropertyValue));
        public static readonly DependencyProperty VerticalScrollOffsetProperty = DependencyProperty.Register("VerticalScrollOffset", typeof(double), typeof(PageThumbnailListItemsPanel), new UIPropertyMetadata(0.0, OnVerticalScrollOffsetPropertyChanged, CoerceVerticalScrollOffsetPropertyValue));
        /// <summary>
        /// Storyboard targets; their callbacks copy each animated value into the public offsets, so
        /// coercion and the transform update still apply during animation.
        /// </summary>
        private static readonly DependencyProperty AnimationHorizontalScrollOffsetProperty = DependencyProperty.Register("AnimationHorizontalScrollOffset", typeof(double), typeof(PageThumbnailListItemsPanel), new UIPropertyMetadata(0.0, OnAnimationHorizontalScrollOffsetPropertyChanged));
        private static readonly DependencyProperty AnimationVerticalScrollOffsetProperty = DependencyProperty.Register("AnimationVerticalScrollOffset", typeof(double), typeof(PageThumbnailListItemsPanel), new UIPropertyMetadata(0.0, OnAnimationVerticalScrollOffsetPropertyChanged));

        #endregion

        #region Property declaration

        /// <summary>
        /// Set while the scroll bar thumb is dragged; offset requests then skip animation so the
        /// content follows the thumb directly.
        /// </summary>
        private bool _thumbDragging = false;

        protected ScrollViewer _scrollOwner;
        protected bool _horzScrollable;
        protected bool _vertScrollable;
        /// <summary>
        /// Refreshed by UpdateScrollInfo on each arrange; every offset clamp is bounded by extent
        /// minus viewport.
        /// </summary>
        protected Size _extent;
        protected Size _prevExtent;
        protected Size _viewport;
        protected Size _prevViewport;
        /// <summary>
        /// Applied as the panel's RenderTransform; its X and Y hold the negated scroll offsets.
        /// </summary>
        protected TranslateTransform _transform;

        protected ScrollDirection _scrollDirection;
        /// <summary>
        /// Built once in CreateScrollStoryboard and reused for every smooth scroll on that axis.
        /// </summary>
        protected Storyboard _scrollStoryboardHorz;
        protected Storyboard _scrollStoryboardVert;
        protected DoubleAnimation _scrollAnimationHorz;
        protected DoubleAnimation _scrollAnimationVert;

        #endregion

        #region Constructor

        public PageThumbnailListItemsPanel()
        {
            _extent = new Size(0, 0);
            _prevExtent = new Size(double.NaN, double.NaN);
            _viewport = new Size(0, 0);
            _prevViewport = new Size(double.NaN, double.NaN);
            _transform = new TranslateTransform();

            // Thumb events come from the nearest ContentScrollViewer ancestor, which exists only
            // once the panel is in the visual tree; Unloaded detaches the same handler.
            this.Loaded += (sender, e) =>
            {
                var scrollViewer = this.FindVisualAncestor<ContentScrollViewer>();
                if (scrollViewer != null)
                {
                    scrollViewer.ThumbScroll += OnThumbScroll;
                }
            };

            this.Unloaded += (sender, e) =>
            {
                var scrollViewer = this.FindVisualAncestor<ContentScrollViewer>();
                if (scrollViewer != null)
                {
                    scrollViewer.ThumbScroll -= OnThumbScroll;
                }
            };

            // Scrolling shifts the whole rendered panel rather than re-arranging children at new
            // positions.
            this.RenderTransform = _transform = new TranslateTransform();
            CreateScrollStoryboard();
        }

        #endregion

        #region Override

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Extent and viewport are refreshed first, so the offsets are re-coerced before any
            // child is placed.
            UpdateScrollInfo(arrangeSize);

            if (this.InternalChildren.Count > 0)
            {
                Size itemSize = this.ItemSize;
                // Example: arrange size 500x300 and ItemSize 120x90 give floor(500/120) = 4
                // columns and floor(300/90) = 3 rows. The cell is 125x100, so the margins become
                // 2.5 left and right and 5 top and bottom.
                int horzItemCount = CalculateHorizontalItemCount(arrangeSize, itemSize);
                int vertItemCount = CalculateVerticalItemCount(arrangeSize, itemSize);
                itemSize = new Size(arrangeSize.Width / horzItemCount, arrangeSize.Height / vertItemCount);
                double itemMarginHorz = (itemSize.Width - this.ItemSize.Width) / 2;
                double itemMarginVert = (itemSize.Height - this.ItemSize.Height) / 2;
                // Storing the margin makes GetItemSize, CalculateExtent, CalculateItemPosition and
                // MakeVisible use the widened cell.
                this.ItemMargin = new Thickness(itemMarginHorz, itemMarginVert, itemMarginHorz, itemMarginVert);

                for (int i = 0; i < this.InternalChildren.Count; i++)
                {
                    var item = this.InternalChildren[i];
                    // Children get their unscrolled positions and the bare ItemSize; the margin
                    // only shifts where each one starts.
                    var rect = new Rect(this.CalculateItemPosition(i, _extent, _viewport), this.ItemSize);
                    // Children with a zero desired width or height are left unarranged.
                    if (item.DesiredSize.Width != 0 && item.DesiredSize.Height != 0)
                    {
                        item.Arrange(rect);
                    }
                }
            }

            return arrangeSize;
        }

        #endregion

        #region Private event handler

        protected void OnThumbScroll(object sender, ScrollEventArgs e)
        {
            // ThumbTrack marks the drag as active and EndScroll ends it; other scroll event types
            // leave the flag unchanged.
            if (e.ScrollEventType == ScrollEventType.ThumbTrack)
            {
                _thumbDragging = true;
            }
            else if (e.ScrollEventType == ScrollEventType.EndScroll)
            {
                _thumbDragging = false;
            }
        }

        #endregion

        #region DependencyProperty property

        public Orientation Orientation
        {
            get { return (Orientation)this.GetValue(PageThumbnailListItemsPanel.OrientationProperty); }
            set { this.SetValue(PageThumbnailListItemsPanel.OrientationProperty, value); }
        }

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as PageThumbnailListItemsPanel;
            var orientation = (Orientation)e.NewValue;

            // Scroll bar settings need the owning ScrollViewer, so without an owner this callback
            // changes nothing.
            if (panel._scrollOwner != null)
            {
                if (orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    panel._scrollOwner.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    panel._scrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                else
                {
                    panel._scrollOwner.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    panel._scrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }

                // With CanContentScroll true, the ScrollViewer routes scrolling through this
                // panel's IScrollInfo members instead of scrolling the panel itself.
                panel._scrollOwner.CanContentScroll = true;
            }
        }

        public bool SmoothScroll
        {
            get { return (bool)this.GetValue(PageThumbnailListItemsPanel.SmoothScrollProperty); }
            set { this.SetValue(PageThumbnailListItemsPanel.SmoothScrollProperty, value); }
        }

        public Size ItemSize
        {
            get { return (Size)this.GetValue(PageThumbnailListItemsPanel.ItemSizeProperty); }
            set { this.SetValue(PageThumbnailListItemsPanel.ItemSizeProperty, value); }
        }

        public Thickness ItemMargin
        {
            get { return (Thickness)this.GetValue(PageThumbnailListItemsPanel.ItemMarginProperty); }
            set { this.SetValue(PageThumbnailListItemsPanel.ItemMarginProperty, value); }
        }

        #endregion

        #region Method

        public bool IsScrolling
        {
            // True from the moment a smooth scroll starts until its storyboard completes or a
            // request collapses to no movement.
            get { return (_scrollDirection != ScrollDirection.None); }
        }

        public bool IsScrollThumbDragging
        {
            get { return (_thumbDragging); }
        }

        public int GetItemCount()
        {
            // Expects the panel to be the items host of an ItemsControl.
            var itemsControl = ItemsControl.GetItemsOwner(this);

            if (itemsControl.HasItems == false)
            {
                return 0;
            }

            return itemsControl.Items.Count;
        }

        public Size GetItemSize()
        {
            var size = this.ItemSize;
            // Full cell size: ItemSize plus the current margins on both sides. It is the step for
            // line and wheel scrolling and the cell used for the extent.
            return new Size(size.Width + this.ItemMargin.Left + this.ItemMargin.Right, this.ItemSize.Height + this.ItemMargin.Top + this.ItemMargin.Bottom);
        }

        public int CalculateHorizontalItemCount(Size availableSize, Size itemSize)
        {
            // On an infinite width the count stays int.MaxValue. Otherwise it is the number of
            // whole items that fit, at least 1; example: width 500 and item width 120 give
            // floor(4.17) = 4.
            var horzItemCount = Math.Max(this.GetItemCount(), int.MaxValue);
            if (double.IsInfinity(availableSize.Width) == false)
            {
                horzItemCount = Math.Min((int)Math.Floor(availableSize.Width / itemSize.Width), horzItemCount);
                horzItemCount = Math.Max(1, horzItemCount);
            }
            return horzItemCount;
        }

        public int CalculateVerticalItemCount(Size availableSize, Size itemSize)
        {
            // Same rule on the height; example: height 300 and item height 90 give 3, and a height
            // below one item still gives 1.
            var vertItemCount = Math.Max(this.GetItemCount(), int.MaxValue);
            if (double.IsInfinity(availableSize.Height) == false)
            {
                vertItemCount = Math.Min((int)Math.Floor(availableSize.Height / itemSize.Height), vertItemCount);
                vertItemCount = Math.Max(1, vertItemCount);
            }
            return vertItemCount;
        }

        public int GetHorizontalItemCount()
        {
            return this.CalculateHorizontalItemCount(new Size(this.ActualWidth, this.ActualHeight), this.ItemSize);
        }

        public int GetVerticalItemCount(Size availableSize, Size itemSize)
        {
            return this.CalculateVerticalItemCount(new Size(this.ActualWidth, this.ActualHeight), this.ItemSize);
        }

        /// <summary>
        /// The extent covers the whole grid of margin-inclusive cells but is never smaller than the
        /// available size, so extent minus viewport is never negative.
        /// </summary>
        private Size CalculateExtent(Size availableSize)
        {
            var itemSize = this.GetItemSize();
            var itemCount = this.GetItemCount();
            if (this.Orientation == Orientation.Horizontal)
            {
                // Counts columns that fit the width and rows as the ceiling of items over columns.
                // Example: available 500x300, cell 125x100 and 14 items give 4 columns and 4 rows,
                // so the extent is 500x400, a vertical scroll range of 100.
                var vertItemCount = this.CalculateHorizontalItemCount(availableSize, itemSize);
                return new Size(
                    Math.Max(availableSize.Width, itemSize.Width * vertItemCount), 
                    Math.Max(availableSize.Height, itemSize.Height * Math.Ceiling((double)itemCount / vertItemCount))
                    );
            }
            else
            {
                // Mirrors the horizontal case: rows that fit the height, and as many columns as
                // the items need.
                var horzItemCount = this.CalculateVerticalItemCount(availableSize, itemSize);
                return new Size(
                    Math.Max(availableSize.Width, itemSize.Width * Math.Ceiling((double)itemCount / horzItemCount)),
                    Math.Max(availableSize.Height, itemSize.Height * horzItemCount)
                    );
            }
        }

        /// <summary>
        /// Returns the top-left of an item's unscrolled position from its index. Items fill rows in
        /// order for Horizontal and columns in order for Vertical.
        /// </summary>
        private Point CalculateItemPosition(int itemIndex, Size extent, Size viewport)
        {
            int vertItemIndex;
            int horzItemIndex;
            var size = this.ItemSize;
            var thickness = this.ItemMargin;
            var offset = new Point(0.0, 0.0);
            var offsetThickness = new Thickness();

            if (this.Orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                // Example: extent width 500, ItemSize 120x90, margins 2.5 and 5. That gives 4
                // columns, so index 6 is row 1, column 2.
                var horzItemCount = this.CalculateHorizontalItemCount(extent, size);
                vertItemIndex = itemIndex / horzItemCount;
                horzItemIndex = itemIndex % horzItemCount;
                // The column step is the larger of an equal viewport share and the item width; the
                // item is centred in it but never closer than the left margin. For the example:
                // max(125, 120) = 125, offset.X = max(2.5, 2.5) = 2.5, and the row step is 90 + 10
                // = 100, giving (252.5, 105).
                var itemWidth = Math.Max(Math.Floor(viewport.Width / horzItemCount), size.Width);
                offset.X = Math.Max((itemWidth - size.Width) / 2, thickness.Left);
                offset.Y = thickness.Top;

                size.Width = itemWidth;
                size.Height += thickness.Top + thickness.Bottom;
            }
            else
            {
                var vertItemCount = this.CalculateVerticalItemCount(extent, size);
                vertItemIndex = itemIndex % vertItemCount;
                horzItemIndex = itemIndex / vertItemCount;
                // Vertical orientation: the row step is the larger of an equal viewport share and
                // the item height, with the item centred vertically but never above the top
                // margin.
                var itemHeight = Math.Max(Math.Floor(viewport.Height / vertItemCount), size.Height);
                offset.Y = Math.Max((itemHeight - size.Height) / 2, thickness.Top);
                offset.X = thickness.Left;

                size.Width += thickness.Left + thickness.Right;
                size.Height = itemHeight;
            }

            // offsetThickness is a default Thickness, so it adds zero to both coordinates.
            return new Point(horzItemIndex * size.Width + offsetThickness.Left + offset.X, (vertItemIndex * size.Height + offsetThickness.Top + offset.Y));
        }

        #endregion

        #region IScrollInfo

        /// <summary>
        /// Assigned by the hosting ScrollViewer; the orientation and offset callbacks and the
        /// animations read it.
        /// </summary>
        public ScrollViewer ScrollOwner
        {
            get { return _scrollOwner; }
            set { _scrollOwner = value; }
        }

        /// <summary>
        /// Always false for Horizontal orientation, and the setter ignores writes there, so only
        /// the layout's scrolling axis can move; CanVerticallyScroll mirrors this.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get { return (this.Orientation == Orientation.Horizontal) ? false : _horzScrollable; }
            set { if (this.Orientation != Orientation.Horizontal) { _horzScrollable = value; } }
        }

        public bool CanVerticallyScroll
        {
            get { return (this.Orientation == Orientation.Vertical) ? false : _vertScrollable; }
            set { if (this.Orientation != Orientation.Vertical) { _vertScrollable = value; } }
        }

        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        public double ExtentHeight
        {
            get { return _extent.Height; }
        }

        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        public double HorizontalOffset
        {
            get { return this.HorizontalScrollOffset; }
        }

        public double VerticalOffset
        {
            get { return this.VerticalScrollOffset; }
        }

        public void LineUp()
        {
            // One line moves by one full cell, margins included.
            this.SetVerticalOffset(this.VerticalOffset - this.GetItemSize().Height);
        }

        public void LineDown()
        {
            this.SetVerticalOffset(this.VerticalOffset + this.GetItemSize().Height);
        }

        public void LineLeft()
        {
            this.SetHorizontalOffset(this.HorizontalOffset - this.GetItemSize().Width);
        }

        public void LineRight()
        {
            this.SetHorizontalOffset(this.HorizontalOffset + this.GetItemSize().Width);
        }

        public void PageUp()
        {
            // One page moves by exactly one viewport height.
            this.SetVerticalOffset(this.VerticalOffset - _viewport.Height);
        }

        public void PageDown()
        {
            this.SetVerticalOffset(this.VerticalOffset + _viewport.Height);
        }

        public void PageLeft()
        {
            this.SetHorizontalOffset(this.HorizontalOffset - _viewport.Width);
        }

        public void PageRight()
        {
            this.SetHorizontalOffset(this.HorizontalOffset + _viewport.Width);
        }

        public void MouseWheelUp()
        {
            // A wheel notch moves three cells but never more than one viewport.
            this.SetVerticalOffset(this.VerticalOffset - Math.Min(this.GetItemSize().Height * 3, _viewport.Height));
        }

        public void MouseWheelDown()
        {
            this.SetVerticalOffset(this.VerticalOffset + Math.Min(this.GetItemSize().Height * 3, _viewport.Height));
        }

        public void MouseWheelLeft()
        {
            this.SetHorizontalOffset(this.HorizontalOffset - Math.Min(this.GetItemSize().Width * 3, _viewport.Width));
        }

        public void MouseWheelRight()
        {
            this.SetHorizontalOffset(this.HorizontalOffset + Math.Min(this.GetItemSize().Width * 3, _viewport.Width));
        }

        /// <summary>
        /// Requests on the disabled axis are ignored.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            if (this.CanHorizontallyScroll)
            {
                // Example: extent width 500, viewport width 300 and a request of 350 give 200; a
                // negative request gives 0.
                offset = Math.Max(0, Math.Min(offset, _extent.Width - _viewport.Width));

                // Animates only with SmoothScroll on and the thumb not being dragged; otherwise
                // the offset jumps straight to the target.
                if (this.SmoothScroll && (_thumbDragging == false))
                {
                    this.AnimateHorizontalOffset(offset);
                }
                else
                {
                    this.HorizontalScrollOffset = offset;
                }
            }
        }

        public void SetVerticalOffset(double offset)
        {
            if (this.CanVerticallyScroll)
            {
                offset = Math.Max(0, Math.Min(offset, _extent.Height - _viewport.Height));

                if (this.SmoothScroll && (_thumbDragging == false))
                {
                    this.AnimateVerticalOffset(offset);
                }
                else
                {
                    this.VerticalScrollOffset = offset;
                }
            }
        }

        /// <summary>
        /// Scrolls just far enough to bring the rectangle of a descendant into view and returns
        /// that rectangle in the panel's content coordinates.
        /// </summary>
        public virtual Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // TransformToAncestor brings the rectangle into the panel's unscrolled coordinates,
            // which are then compared with the scroll offsets.
            rectangle = visual.TransformToAncestor(this).TransformBounds(rectangle);

            // Items are grown by the margins so the whole cell, not just the thumbnail, comes into
            // view.
            if (visual is PageThumbnailListItemsControl.Item)
            {
                rectangle.X -= this.ItemMargin.Left;
                rectangle.Y -= this.ItemMargin.Top;
                rectangle.Width += (ItemMargin.Left + ItemMargin.Right);
                rectangle.Height += (ItemMargin.Top + ItemMargin.Bottom);
            }

            // While a smooth scroll runs, no offset change is requested.
            if (_scrollDirection == ScrollDirection.None)
            {
                var offset = new Vector(this.HorizontalScrollOffset, this.VerticalScrollOffset);

                // Each axis moves to whichever edge lies outside; the else means a rectangle
                // larger than the viewport aligns its left or top edge.
                if (rectangle.Left < offset.X)
                {
                    this.SetHorizontalOffset(this.HorizontalOffset - (offset.X - rectangle.Left));
                }
                else if (rectangle.Right > (_viewport.Width + offset.X))
                {
                    this.SetHorizontalOffset(this.HorizontalOffset + (rectangle.Right - (_viewport.Width + offset.X)));
                }

                if (rectangle.Top < offset.Y)
                {
                    this.SetVerticalOffset(this.VerticalOffset - (offset.Y - rectangle.Top));
                }
                else if (rectangle.Bottom > (_viewport.Height + offset.Y))
                {
                    this.SetVerticalOffset(this.VerticalOffset + (rectangle.Bottom - (_viewport.Height + offset.Y)));
                }
            }

            // The returned rectangle is the transformed one, widened by margins for items.
            return rectangle;
        }

        #endregion

        #region Protected property

        public double HorizontalScrollOffset
        {
            get { return (double)this.GetValue(PageThumbnailListItemsPanel.HorizontalScrollOffsetProperty); }
            set { this.SetValue(PageThumbnailListItemsPanel.HorizontalScrollOffsetProperty, value); }
        }

        private static void OnHorizontalScrollOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as PageThumbnailListItemsPanel;
            var offset = (double)e.NewValue;

            // Tells the ScrollViewer to refresh its scroll bars from HorizontalOffset before the
            // content is shifted.
            if (panel._scrollOwner != null)
            {
                panel._scrollOwner.InvalidateScrollInfo();
            }

            // Negating the offset moves the content left as the offset grows.
            panel._transform.X = -offset;

            panel.InvalidateMeasure();
        }

        private static object CoerceHorizontalScrollOffsetPropertyValue(DependencyObject d, object baseValue)
        {
            var panel = d as PageThumbnailListItemsPanel;
            var offset = (double)baseValue;

            // Clamps to the extent and viewport from the last UpdateScrollInfo, which re-runs this
            // coercion whenever either changes.
            offset = Math.Max(0, Math.Min(offset, panel._extent.Width - panel._viewport.Width));

            return offset;
        }

        public double VerticalScrollOffset
        {
            get { return (double)this.GetValue(PageThumbnailListItemsPanel.VerticalScrollOffsetProperty); }
            set { this.SetValue(PageThumbnailListItemsPanel.VerticalScrollOffsetProperty, value); }
        }

        private static void OnVerticalScrollOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as PageThumbnailListItemsPanel;
            var offset = (double)e.NewValue;

            if (panel._scrollOwner != null)
            {
                panel._scrollOwner.InvalidateScrollInfo();
            }

            // Negating the offset moves the content up as the offset grows.
            panel._transform.Y = -offset;

            panel.InvalidateMeasure();
        }

        private static object CoerceVerticalScrollOffsetPropertyValue(DependencyObject d, object baseValue)
        {
            var panel = d as PageThumbnailListItemsPanel;
            var offset = (double)baseValue;

            // Same clamp on the vertical axis; with extent equal to viewport the only allowed
            // offset is 0.
            offset = Math.Max(0, Math.Min(offset, panel._extent.Height - panel._viewport.Height));

            return offset;
        }

        /// <summary>
        /// Private animation target, so the storyboard never holds the public offset property
        /// itself.
        /// </summary>
        protected double AnimationHorizontalScrollOffset
        {
            get { return (double)this.GetValue(PageThumbnailListItemsPanel.AnimationHorizontalScrollOffsetProperty); }
            set { this.SetValue(PageThumbnailListItemsPanel.AnimationHorizontalScrollOffsetProperty, value); }
        }

        private static void OnAnimationHorizontalScrollOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as PageThumbnailListItemsPanel;
            // Assigning here passes through coercion, so each animated value lands inside the
            // scroll range.
            panel.HorizontalScrollOffset = (double)e.NewValue;
        }

        protected double AnimationVerticalScrollOffset
        {
            get { return (double)this.GetValue(PageThumbnailListItemsPanel.AnimationVerticalScrollOffsetProperty); }
            set { this.SetValue(PageThumbnailListItemsPanel.AnimationVerticalScrollOffsetProperty, value); }
        }

        private static void OnAnimationVerticalScrollOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as PageThumbnailListItemsPanel;
            panel.VerticalScrollOffset = (double)e.NewValue;
        }

        /// <summary>
        /// Starts or retargets the horizontal smooth scroll toward an already clamped offset and
        /// records its direction.
        /// </summary>
        private void AnimateHorizontalOffset(double offset)
        {
            // Starts from the owner's current offset, which may lie part-way through an earlier
            // animation; requires ScrollOwner to be set.
            double beginValue = _scrollOwner.HorizontalOffset;
            double endValue = offset;
            double delta;
            // A request opposite to a running scroll collapses to the current position. No new
            // animation starts and the direction drops to None below, so a later request can start
            // one in the new direction.
            if (Math.Sign(endValue - beginValue) < 0)
            {
                if (_scrollDirection == ScrollDirection.Right)
                {
                    endValue = beginValue;
                }
                _scrollDirection = ScrollDirection.Left;
            }
            else if (Math.Sign(endValue - beginValue) > 0)
            {
                if (_scrollDirection == ScrollDirection.Left)
                {
                    endValue = beginValue;
                }
                _scrollDirection = ScrollDirection.Right;
            }

            // Re-clamped because endValue may now be the owner's current offset rather than the
            // requested one.
            endValue = Math.Max(0, Math.Min(endValue, _extent.Width - _viewport.Width));
            delta = endValue - beginValue;

            // if the amount to be scrolled is greater than 1000, limit the amount to be displayed
            if (Math.Abs(delta) > 1000)
            {
                // Example: scrolling from 0 to 3000 moves the start to 2000, so the offset jumps
                // there and only the last 1000 units animate.
                beginValue = endValue - ((delta >= 0) ? 1000 : -1000);
            }

            if (beginValue != endValue)
            {
                // Pausing, changing From and To and calling Begin again restarts the storyboard
                // from the new start value.
                _scrollStoryboardHorz.Pause();
                _scrollAnimationHorz.From = beginValue;
                _scrollAnimationHorz.To = endValue;
                _scrollStoryboardHorz.Begin();
            }
            else
            {
                // No movement is needed, so no storyboard starts and IsScrolling turns false.
                _scrollDirection = ScrollDirection.None;
            }
        }

        /// <summary>
        /// Mirrors AnimateHorizontalOffset on the vertical axis, with Up and Down as the directions
        /// and the same 1000-unit cap.
        /// </summary>
        private void AnimateVerticalOffset(double offset)
        {
            double beginValue = _scrollOwner.VerticalOffset;
            double endValue = offset;
            double delta;
            if (Math.Sign(endValue - beginValue) < 0)
            {
                if (_scrollDirection == ScrollDirection.Down)
                {
                    endValue = beginValue;
                }
                _scrollDirection = ScrollDirection.Up;
            }
            else if (Math.Sign(endValue - beginValue) > 0)
            {
                if (_scrollDirection == ScrollDirection.Up)
                {
                    endValue = beginValue;
                }
                _scrollDirection = ScrollDirection.Down;
            }

            endValue = Math.Max(0, Math.Min(endValue, _extent.Height - _viewport.Height));
            delta = endValue - beginValue;

            // if the amount to be scrolled is greater than 1000, limit the amount to be displayed
            if (Math.Abs(delta) > 1000)
            {
                beginValue = endValue - ((delta >= 0) ? 1000 : -1000);
            }

            if (beginValue != endValue)
            {
                _scrollStoryboardVert.Pause();
                _scrollAnimationVert.From = beginValue;
                _scrollAnimationVert.To = endValue;
                _scrollStoryboardVert.Begin();
            }
            else
            {
                _scrollDirection = ScrollDirection.None;
            }
        }

        /// <summary>
        /// Builds the two half-second storyboards that target this panel's private animation
        /// properties.
        /// </summary>
        private void CreateScrollStoryboard()
        {
            _scrollStoryboardHorz = new Storyboard();
            _scrollStoryboardVert = new Storyboard();
            _scrollAnimationHorz = new DoubleAnimation();
            _scrollAnimationVert = new DoubleAnimation();

            _scrollAnimationHorz.Duration = TimeSpan.FromSeconds(0.5);
            _scrollAnimationVert.Duration = TimeSpan.FromSeconds(0.5);

            _scrollAnimationHorz.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(PropertySupport.ExtractPropertyName(() => this.AnimationHorizontalScrollOffset)));
            _scrollAnimationVert.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(PropertySupport.ExtractPropertyName(() => this.AnimationVerticalScrollOffset)));

            Storyboard.SetTarget(_scrollAnimationHorz, this);
            Storyboard.SetTarget(_scrollAnimationVert, this);

            _scrollStoryboardHorz.Children.Add(_scrollAnimationHorz);
            _scrollStoryboardVert.Children.Add(_scrollAnimationVert);

            // Completion clears _scrollDirection, which ends IsScrolling and lets MakeVisible
            // scroll again.
            _scrollStoryboardHorz.Completed += (s, e) =>
            {
                _scrollDirection = ScrollDirection.None;
            };

            _scrollStoryboardVert.Completed += (s, e) =>
            {
                _scrollDirection = ScrollDirection.None;
            };
        }

        #endregion

        #region Private method

        /// <summary>
        /// Makes the arrange size the viewport and recomputes the extent. Only if either changed
        /// are both offsets re-coerced into the new range and the ScrollViewer told to refresh.
        /// Example: if the extent height drops from 400 to 300 with a 300 viewport, a vertical
        /// offset of 100 is coerced to 0.
        /// </summary>
        private void UpdateScrollInfo(Size availableSize)
        {
            Size newExtent = CalculateExtent(availableSize);
            bool invalidateScrollInfo = false;

            if (newExtent != _extent)
            {
                _extent = newExtent;
                invalidateScrollInfo = true;
            }

            if (availableSize != _viewport)
            {
                _viewport = availableSize;
                invalidateScrollInfo = true;
            }

            if (invalidateScrollInfo == true)
            {
                this.CoerceValue(HorizontalScrollOffsetProperty);
                this.CoerceValue(VerticalScrollOffsetProperty);

                if (_scrollOwner != null)
                {
                    _scrollOwner.InvalidateScrollInfo();
                }
            }
        }

        #endregion
    }
}
