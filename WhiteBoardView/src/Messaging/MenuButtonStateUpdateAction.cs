/*
 * A message action attached to one menu button that sets the button's IsEnabled from the main
 * window's current board and page. It exits without changes unless the message is a
 * MenuButtonStateUpdateMessage and the DataContext, board and page are all present. The message
 * key then picks the rule. Page-transition buttons follow the page index, zoom-related buttons
 * follow the magnification, and undo/redo follow the page's edit history. The button is identified
 * by its Name, and false is returned on every path.
 */
using System;
using System.Windows;
using WpfApplicationFramework.Messaging;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.Messaging
{
	/// <summary>
	/// メニューボタンの状態を更新するアクションクラス
	/// </summary>
	internal class MenuButtonStateUpdateAction : InteractionMessageAction<FrameworkElement>
	{
		//============================================================
		//  メソッド
		//============================================================
		#region メソッド
		/// <summary>
		/// アクションを実行する
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <returns>常に false</returns>
		protected override bool InvokeAction(InteractionMessage message)
		{
			// Other message types are ignored.
			var msg = message as MenuButtonStateUpdateMessage;
			if (msg == null)
				return false;

			var mainViewModel = this.AssociatedObject.DataContext as MainWindowViewModel;
			if (mainViewModel == null)
				return false;

			DrawingBoardViewModel board = mainViewModel.CurrentBoard;
			if (board == null)
				return false;

			DrawingPageViewModel page = board.CurrentPage;
			if (page == null)
				return false;

			// Keys and button names are matched as exact, case-sensitive strings. Unknown keys or
			// names leave IsEnabled unchanged.
			if (msg.MessageKey == "PageTransition")
			{
				// ページ送り
				switch (this.AssociatedObject.Name)
				{
					// On PowerPoint boards both page buttons stay enabled. Otherwise, example:
					// index 2 with MaxPageCount 3 gives 3 < 3, which is false, so Next is disabled
					// on the last page.
					case "PageNextButton":
						if (board.Type == DrawingBoardType.PowerPoint)
							this.AssociatedObject.IsEnabled = true;
						else
							this.AssociatedObject.IsEnabled = board.CurrentPageIndex + 1 < board.MaxPageCount;
						break;
					case "PageBackButton":
						if (board.Type == DrawingBoardType.PowerPoint)
							this.AssociatedObject.IsEnabled = true;
						else
							this.AssociatedObject.IsEnabled = board.CurrentPageIndex > 0;
						break;
				}
			}
			else if (msg.MessageKey == "Zoom")
			{
				// 拡大縮小
				if (board.Type == DrawingBoardType.Color)
				{
					switch (this.AssociatedObject.Name)
					{
						case "ZoomInButton":
							// Zoom in is allowed only below 3×. At exactly 3 it is disabled.
							this.AssociatedObject.IsEnabled = page.Magnification < 3;
							break;
						case "ZoomOutButton":
						case "ScrollHandButton":
							// Zoom out and the scroll hand share one rule: they are enabled only
							// while the magnification is above 1.
							this.AssociatedObject.IsEnabled = page.Magnification > 1;
							break;
					}
				}
				else if (board.Type == DrawingBoardType.PowerPoint)
				{
					// On PowerPoint boards every button that receives Zoom is disabled, whatever
					// its name. Other board types leave it unchanged.
					this.AssociatedObject.IsEnabled = false;
				}
			}
			else if (msg.MessageKey == "EditHistory")
			{
				// 元に戻す・やり直し
				switch (this.AssociatedObject.Name)
				{
					case "UndoButton":
						this.AssociatedObject.IsEnabled = page.CanUndo;
						break;
					case "RedoButton":
						this.AssociatedObject.IsEnabled = page.CanRedo;
						break;
				}
			}
			// The return value is false whether or not a state was updated.
			return false;
		}
		#endregion
	}
}
