/*
 * Keeps an observable list of page view models in step with the model's page list: each insert,
 * remove, move, replace or clear on this collection is repeated on the shared IDrawingPage list.
 * The constructor wraps the existing pages before storing the list, so those first Adds are not
 * copied back into it. The index checks skip the mirror step rather than throw when the two lists
 * disagree.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using WhiteBoard.Model.DrawingObject;

using WpfApplicationFramework.View;


namespace WhiteBoard.View
{
	internal class DrawingPageViewModelCollection : ObservableCollection<DrawingPageViewModel>
	{
		private DrawingBoardViewModel _owner;
		private List<IDrawingPage> _pages;


		public DrawingPageViewModelCollection(DrawingBoardViewModel owner, List<IDrawingPage> pages)
		{
			_owner = owner;
			
			foreach (IDrawingPage drawPage in pages)
			{
				this.Add(new DrawingPageViewModel(owner, drawPage));
			}
			
			_pages = pages;
		}


		#region Overrides of ObservableCollection

		protected override void ClearItems()
		{
			base.ClearItems();
			
			if (_pages != null)
			{
				_pages.Clear();
			}
		}

		protected override void InsertItem(int index, DrawingPageViewModel item)
		{
			base.InsertItem(index, item);
			
			if (_pages != null)
			{
				if ((0 <= index) && (index <= _pages.Count))
				{
					_pages.Insert(index, item.DrawingPage);
				}
			}
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			
			if (_pages != null)
			{
				if ((0 <= index) && (index < _pages.Count))
				{
					_pages.RemoveAt(index);
				}
			}
		}

		protected override void MoveItem(int oldIndex, int newIndex)
		{
			base.MoveItem(oldIndex, newIndex);
			
			if (_pages != null)
			{
				// oldIndex must point at an existing page, while newIndex may equal Count, which
				// matches the range List.Insert accepts.
				if ((oldIndex != newIndex) && (0 <= oldIndex) && (oldIndex < _pages.Count) && (0 <= newIndex) && (newIndex <= _pages.Count))
				{
					IDrawingPage drawPage = _pages[oldIndex];
					_pages.RemoveAt(oldIndex);
					_pages.Insert(newIndex, drawPage);
				}
			}
		}

		protected override void SetItem(int index, DrawingPageViewModel item)
		{
			base.SetItem(index, item);

			if (_pages != null)
			{
				if ((0 <= index) && (index < _pages.Count))
				{
					_pages[index] = item.DrawingPage;
				}
			}
		}
		#endregion
	}
}
