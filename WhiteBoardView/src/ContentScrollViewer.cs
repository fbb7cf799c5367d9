/*
 * Re-raises the drag scrolling of the template's scroll bars as a direct routed ThumbScroll event
 * on this viewer. On Loaded it finds the horizontal and vertical ScrollBar and hooks each Scroll
 * event to OnThumbScroll, which raises ThumbScrollEvent with the same type and value. On Unloaded
 * it unhooks both and clears the properties, so the next Loaded searches again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WpfApplicationFramework.View.Helper;

namespace WhiteBoard.View
{
	internal class ContentScrollViewer : ScrollViewer
	{
		#region 路由事件

		/// <summary>
		/// 滚动条滑块拖拽事件
		/// </summary>
		public static readonly RoutedEvent ThumbScrollEvent =
			EventManager.RegisterRoutedEvent("ThumbScroll", RoutingStrategy.Direct, typeof(ScrollEventHandler), typeof(ContentScrollViewer));
		#endregion

		#region 公开事件

		/// <summary>
		/// 水平滚动条
		/// </summary>
		public ScrollBar HorizontalScrollBar { get; private set; }

		/// <summary>
		/// 垂直滚动条
		/// </summary>
		public ScrollBar VerticalScrollBar { get; private set; }

		/// <summary>
		/// 获取滚动条
		/// </summary>
		private void GetScrollBar()
		{
			// Only the siblings under this first bar's parent are checked, so a bar under another
			// parent stays null.
			ScrollBar scrollBar = VisualTreeHelper.FindVisualChild<ScrollBar>(this);

			if (scrollBar == null)
				return;
			DependencyObject dependencyObject = VisualTreeHelper.GetParent(scrollBar);

			if (dependencyObject == null)
				return;
			int count = VisualTreeHelper.GetChildrenCount(dependencyObject);

			for (int i = 0; i < count; i++)
			{
				DependencyObject tempDependencyObject = VisualTreeHelper.GetChild(dependencyObject, i);

				if (tempDependencyObject == null)
					continue;
				scrollBar = tempDependencyObject as ScrollBar;

				if (scrollBar == null)
					continue;

				// Any orientation other than Horizontal counts as vertical, and if two bars match,
				// the later child wins.
				if (scrollBar.Orientation == Orientation.Horizontal)
				{
					HorizontalScrollBar = scrollBar;
				}
				else
				{
					VerticalScrollBar = scrollBar;
				}
			}
		}

		/// <summary>
		/// 滚动条滑块拖拽
		/// </summary>
		public event ScrollEventHandler ThumbScroll
		{
			add { AddHandler(ThumbScrollEvent, value); }
			remove { RemoveHandler(ThumbScrollEvent, value); }
		}

		private void OnThumbScroll(object sender, ScrollEventArgs e)
		{
			// A new args object is raised because e is tied to the scroll bar's own Scroll event.
			RaiseEvent(new ScrollEventArgs(e.ScrollEventType, e.NewValue) { RoutedEvent = ThumbScrollEvent });
		}
		#endregion

		#region 构造/析构函数

		public ContentScrollViewer()
		{ 
			Loaded += (sender, e) =>
			{
				GetScrollBar();

				if (HorizontalScrollBar != null)
				{
					HorizontalScrollBar.Scroll += OnThumbScroll;
				}

				if (VerticalScrollBar != null)
				{
					VerticalScrollBar.Scroll += OnThumbScroll;
				}
			};
			Unloaded += (sender, e) =>
			{
				if (HorizontalScrollBar != null)
				{
					HorizontalScrollBar.Scroll -= OnThumbScroll;
				}

				if (VerticalScrollBar != null)
				{
					VerticalScrollBar.Scroll -= OnThumbScroll;
				}

				// Clearing both properties makes the next Loaded hook only freshly found bars.
				HorizontalScrollBar = null;
				VerticalScrollBar = null;
			};
		}
		#endregion
	}
}
