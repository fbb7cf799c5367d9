/*
 * Code-behind for a sub-menu holding three save buttons, for JPEG, PNG and BMP. GetMenuButtons
 * lists those buttons. GetHitButton takes a pen or touch location in screen coordinates and
 * returns the button in stackPanel that lies under it, or null if none does.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// WindowCaptureSubMenuPanel.xaml の相互作用ロジック
	/// </summary>
	internal partial class WindowCaptureSubMenuPanel : UserControl
	{
		public WindowCaptureSubMenuPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// サブメニュー内の MenuButtonBase の配列を取得する
		/// </summary>
		/// <returns>配列</returns>
		public MenuButtonBase[] GetMenuButtons()
		{
			// A new three-element array is built on each call.
			return new MenuButtonBase[]{
				this.JpegSaveButton,
				this.PngSaveButton,
				this.BmpSaveButton,
			};
		}

		/// <summary>
		/// 現在のタッチ座標位置の Button を取得する
		/// </summary>
		/// <param name="e">PenTouchEventArgs</param>
		/// <returns>Button オブジェクト</returns>
		public MenuButtonBase GetHitButton(Model.Service.Input.PenTouchEventArgs e)
		{
			MenuButtonBase hitButton = null;
			
			// Any exception, such as PointFromScreen failing while the panel is not connected to a
			// presentation source, is swallowed and null is returned.
			try
			{
				// 現在のペンタッチ座標がsubMenuに含まれているかどうか
				Point pos = PointFromScreen(new Point(e.Location.X, (double)e.Location.Y));
				
				// Children are checked in panel order, and the first button containing the point
				// wins.
				foreach (UIElement child in this.stackPanel.Children)
				{
					// ボタン以外の要素を除外
					if (!(child is MenuButtonBase))
						continue;
					
					MenuButtonBase btn = child as MenuButtonBase;
					// The button's top-left corner is converted into this panel's coordinates, the
					// same space as pos.
					Point translate = btn.TranslatePoint(new Point(0,0),this);
					
					Rect rect = new Rect(translate.X, translate.Y, btn.ActualWidth, btn.ActualHeight);
					
					//ペンカーソルの座標がボタン上ならそのボタンを返す
					if (rect.Contains(pos))
					{
						hitButton = btn;
						break;
					}
				}
			}
			catch (Exception)
			{
			}
			// This is null when no button contains the point or when an exception occurred.
			return hitButton;
		}
		
	}
}
