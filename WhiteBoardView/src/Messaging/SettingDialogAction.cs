/*
 * Shows the settings dialog modally in response to a ModalDialogMessage and keeps it within view.
 * On the dispatcher, InvokeAction creates the dialog, owned by the associated element's window and
 * using the message's view model as its data context. It stores the dialog result in the message
 * and detaches the size handler once the dialog closes. While the dialog is open, each size
 * change, when SettingDialog.DisplayPosition is set, does two things. If the dialog's pixel size
 * exceeds the primary screen, it shrinks the dialog through DialogScale and a height or width cap.
 * It then clamps the stored position into CanvasBounds, falling back to centering on the primary
 * screen. Exceptions on both paths are swallowed.
 */
using System;
using System.Windows;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View.Utility;
using WhiteBoard.View.Dialog;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;

namespace WhiteBoard.View.Messaging
{
	/// <summary>
	/// 設定ダイアログを表示するアクションクラス
	/// </summary>
	internal class SettingDialogAction : InteractionMessageAction<FrameworkElement>
	{
		//============================================================
		//  依存関係プロパティ
		//============================================================
		#region 依存関係プロパティ
		/// <summary>
		/// キャンバスの境界を取得または設定する
		/// </summary>
		public Rect CanvasBounds
		{
			// The default is a NaN rect. If it is never set, canvasSize below is NaN and the
			// Math.Min clamps yield NaN.
			get { return (Rect)GetValue(CanvasBoundsProperty); }
			set { SetValue(CanvasBoundsProperty, value); }
		}

		/// <summary>
		/// CanvasBounds 依存関係プロパティ
		/// </summary>
		public static readonly DependencyProperty CanvasBoundsProperty =
			DependencyProperty.Register("CanvasBounds", typeof(Rect), typeof(SettingDialogAction),
				new UIPropertyMetadata(new Rect(double.NaN, double.NaN, double.NaN, double.NaN)));
		#endregion


		//============================================================
		//  メソッド
		//============================================================
		#region メソッド
		/// <summary>
		/// アクションを実行する
		/// </summary>
		/// <param name="message">メッセージ</param>
		/// <returns>処理したかどうか</returns>
		protected override bool InvokeAction(InteractionMessage message)
		{
			// Other message types are ignored and reported as unhandled.
			var msg = message as ModalDialogMessage;
			if (msg == null)
				return false;

			DispatcherHelper.DoEvents();
			// Dispatcher.Invoke runs synchronously, so msg.Response is already set when true is
			// returned.
			this.Dispatcher.Invoke(new Action(() =>
			{
				try
				{
					var dialog = new SettingDialog()
					{
						Owner = Window.GetWindow(this.AssociatedObject),
						DataContext = msg.ViewModel
					};
					dialog.SizeChanged += Dialog_SizeChanged;
					// ShowDialog returns a nullable bool; null is treated as false.
					msg.Response = dialog.ShowDialog() ?? false;
					dialog.SizeChanged -= Dialog_SizeChanged;
				}
				catch
				{
				}
			}));
			// True is returned even when creating or showing the dialog threw.
			return true;
		}

		/// <summary>
		/// ダイアログのサイズが変更されたときに呼び出されます
		/// </summary>
		/// <param name="sender">イベントの送信元</param>
		/// <param name="e">SizeChangedEventArgs</param>
		private void Dialog_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			var dialog = sender as SettingDialog;
			if (dialog == null)
				return;

			// Nothing is resized or moved unless a display position has been stored.
			if (SettingDialog.DisplayPosition != null)
			{
				try
				{
					Rectangle screenBounds = Screen.PrimaryScreen.Bounds;
					int margin = 20;
					double dpiScaleX, dpiScaleY;
					// The DPI scale converts device-independent units to screen pixels, the units
					// of screenBounds.
					DPIUtil.GetDPIScale(out dpiScaleX, out dpiScaleY);

					// 画面に収まらない場合は縮小する
					Size actualSize = new Size(e.NewSize.Width * dpiScaleX, e.NewSize.Height * dpiScaleY);
					// Example: scale 1.5 with an 800-unit-tall dialog gives 1200 px, which exceeds
					// a 1080 px screen. DialogScale becomes 0.7 and the height becomes (1080 - 40)
					// / 1.5 ≈ 693.3 units.
					if (actualSize.Height > screenBounds.Height)
					{
						// At a scale of 1 or below, DialogScale is left as it is, but the height
						// cap below still applies.
						if (1 < dpiScaleY && dpiScaleY <= 1.25)
							dialog.DialogScale = 0.8;
						else if (1.25 < dpiScaleY && dpiScaleY <= 1.5)
							dialog.DialogScale = 0.7;
						else if (dpiScaleY > 1.5)
							dialog.DialogScale = 0.6;
						dialog.Height = (screenBounds.Height - 40) / dpiScaleY;
					}
					else if (actualSize.Width > screenBounds.Width)
					{
						// The width is checked only when the height already fits. It reserves 20
						// px instead of 40.
						if (1 < dpiScaleX && dpiScaleX <= 1.25)
							dialog.DialogScale = 0.8;
						else if (1.25 < dpiScaleX && dpiScaleX <= 1.5)
							dialog.DialogScale = 0.7;
						else if (dpiScaleX > 1.5)
							dialog.DialogScale = 0.6;
						dialog.Width = (screenBounds.Width - 20) / dpiScaleX;
					}

					// 表示位置をキャンバス内に収める
					Point position = SettingDialog.DisplayPosition.Value;
					Size canvasSize = this.CanvasBounds.Size;
					// DisplayPosition and CanvasBounds are treated as pixels and divided by the
					// DPI scale, so they share dialog.Left/Top units.
					double scaleX = 1 / dpiScaleX;
					double scaleY = 1 / dpiScaleY;
					position.X *= scaleX;
					position.Y *= scaleY;
					canvasSize.Width *= scaleX;
					canvasSize.Height *= scaleY;

					// Example: a canvas 1920 px wide at scale 1.5 is 1280 units. A dialog 500 wide
					// with margin 20 can have Left of at most 760, so a position of 1500 px (1000
					// units) becomes 760.
					dialog.Left = Math.Min(Math.Max(position.X, 0), canvasSize.Width - margin - dialog.ActualWidth);
					dialog.Top = Math.Min(Math.Max(position.Y, 0), canvasSize.Height - margin - dialog.ActualHeight);

					// 収まらない場合は画面中央に表示する
					if (dialog.Left < 0)
						dialog.Left = (screenBounds.Width / dpiScaleX - dialog.ActualWidth) / 2;
					// As with Left, a negative Top means the dialog does not fit inside the canvas
					// minus the margin. It is then centered on the primary screen instead.
					if (dialog.Top < 0)
						dialog.Top = (screenBounds.Height / dpiScaleY - dialog.ActualHeight) / 2;
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion
	}
}
