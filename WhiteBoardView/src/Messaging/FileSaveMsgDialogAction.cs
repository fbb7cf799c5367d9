/*
 * Shows a FileSaveMsgDialog in response to a FileSaveMsgDialogMessage. The dialog is owned by the
 * window that hosts the associated element and receives the message's file path. It is shown
 * modally inside Dispatcher.Invoke, so InvokeAction returns only after the dialog closes; any
 * other message type returns false and shows nothing. While loading, the dialog moves to a stored
 * display position that is scaled by the DPI factors and kept inside the primary screen.
 */
using System.Windows;
using WhiteBoard.View.Dialog;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View.Messaging
{
	class FileSaveMsgDialogAction : InteractionMessageAction<FrameworkElement>
	{
		#region 構築
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FileSaveMsgDialogAction()
		{
		}
		#endregion


		protected override bool InvokeAction(InteractionMessage message)
		{
			var msg = message as FileSaveMsgDialogMessage;
			if (msg == null) {
				return false;
			}

			DispatcherHelper.DoEvents();

			this.Dispatcher.Invoke(new System.Action(() =>
			{
				try {
					FileSaveMsgDialog dialog = new FileSaveMsgDialog() {
						Owner = Window.GetWindow(this.AssociatedObject),
						FilePath = msg.FilePath
					};
					dialog.Loaded += new RoutedEventHandler(Dialog_Loaded);
					dialog.ShowDialog();
					// The Loaded handler is detached once ShowDialog returns, so it doesn't stay
					// attached to the closed dialog.
					dialog.Loaded -= new RoutedEventHandler(Dialog_Loaded);
				} catch {
				}
			}));
			return true;
		}

		private void Dialog_Loaded(object sender, RoutedEventArgs e)
		{
			FileSaveMsgDialog wnd = sender as FileSaveMsgDialog;
			if (wnd == null) {
				return;
			}

			if (FileSaveMsgDialog.DisplayPosition != null) {
				Point targetPos = (Point)FileSaveMsgDialog.DisplayPosition;
				Size areaSize = new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
				double dpix, dpiy;
				DPIUtil.GetDPIScale(out dpix, out dpiy);
				// With a DPI scale of 1.5, a stored position of (1500, 300) becomes (1000, 200)
				// and a 1920×1080 screen becomes 1280×720. A 400-wide window is then limited to
				// Left ≤ 1280 − 20 − 400 = 860, so Left is 860; negative coordinates are raised to
				// 0.
				double mulx = 1 / dpix;
				double muly = 1 / dpiy;
				targetPos.X *= mulx;
				targetPos.Y *= muly;
				areaSize.Width *= mulx;
				areaSize.Height *= muly;

				wnd.Left = System.Math.Min(System.Math.Max(targetPos.X, 0), areaSize.Width - 20 - wnd.ActualWidth);
				wnd.Top = System.Math.Min(System.Math.Max(targetPos.Y, 0), areaSize.Height - 20 - wnd.ActualHeight);
			}
			wnd.InvalidateVisual();
		}


		#region 依存 プロパティ

		#region CanvasBounds プロパティ

		/// <summary>
		/// 描画キャンバスの表示境界
		/// </summary>
		public Rect CanvasBounds
		{
			get { return (Rect)GetValue(CanvasBoundsProperty); }
			set { SetValue(CanvasBoundsProperty, value); }
		}
		/// <summary>
		/// <see cref="CanvasBounds"/> の依存関係プロパティを表します。
		/// </summary>
		public static readonly DependencyProperty CanvasBoundsProperty
			= DependencyProperty.Register("CanvasBounds", typeof(System.Windows.Rect), typeof(FileSaveMsgDialogAction),
				new UIPropertyMetadata(new Rect(double.NaN, double.NaN, double.NaN, double.NaN)));
		#endregion
		#endregion
	}
}
