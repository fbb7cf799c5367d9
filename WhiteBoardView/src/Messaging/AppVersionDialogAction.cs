/*
 * Shows the application version dialog as a modal window when a ModalDialogMessage arrives. The
 * dialog is owned by the window containing the associated element and uses the message's view
 * model as its DataContext. When the dialog loads, it is positioned from the static
 * AppVersionDialog.DisplayPosition, converted by the DPI scale and clamped inside CanvasBounds.
 * Any exception while showing the dialog is swallowed, and the message is still reported as
 * handled.
 */
using System;
using System.Windows;

using WhiteBoard.View.Dialog;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View.Messaging
{
    class AppVersionDialogAction : InteractionMessageAction<FrameworkElement>
    {
		/// <summary>
		/// Defaults to a rect of NaN values until a binding supplies the canvas area used to clamp
		/// the dialog position.
		/// </summary>
		public static readonly DependencyProperty CanvasBoundsProperty = DependencyProperty.Register("CanvasBounds", typeof(Rect), typeof(AppVersionDialogAction), new UIPropertyMetadata(new Rect(Double.NaN, Double.NaN, Double.NaN, Double.NaN)));

		public Rect CanvasBounds
		{
			get { return (Rect)this.GetValue(CanvasBoundsProperty); }
			set { this.SetValue(CanvasBoundsProperty, value); }
		}

		protected override bool InvokeAction(InteractionMessage message)
        {
            ModalDialogMessage msg = message as ModalDialogMessage;
            // Any other message type returns false and is left unhandled.
            if (msg == null)
                return false;

            DispatcherHelper.DoEvents();

            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    AppVersionDialog dialog = new AppVersionDialog()
                    {
                        Owner = Window.GetWindow(this.AssociatedObject),
                        DataContext = msg.ViewModel,
                    };
                    {
                        // ShowDialog blocks until the dialog closes, so the Loaded handler is
                        // attached only for this one dialog.
                        dialog.Loaded += Dialog_Loaded;
                        dialog.ShowDialog();
                        dialog.Loaded -= Dialog_Loaded;
                    }
                }
                catch
                {
                }
            }));

            return true;
        }

        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            AppVersionDialog dialog = sender as AppVersionDialog;
            if (dialog == null)
                return;

            // Without a stored position, the dialog keeps its default placement.
            if (AppVersionDialog.DisplayPosition != null)
            {
                Point pos = AppVersionDialog.DisplayPosition.Value;
                var bounds = this.CanvasBounds.Size;

                //スケール取得
                Double hScale, vScale;
                DPIUtil.GetDPIScale(out hScale, out vScale);
                // Example: at 125% scaling, a stored X of 500 becomes 400.
                var inv_hScale = (1 / hScale);
                var inv_vScale = (1 / vScale);
                pos.X = pos.X * inv_hScale;
                pos.Y = pos.Y * inv_vScale;
                bounds = new Size(bounds.Width * inv_hScale, bounds.Height * inv_vScale);

                // Continuing the example, Left = max(400 - 100, 0) = 300, capped at the canvas
                // width minus 20 minus the dialog width; the cap is applied last, so it wins when
                // the canvas is too small.
                dialog.Left = Math.Min(Math.Max((pos.X - 100), 0), (bounds.Width - 20) - dialog.ActualWidth);
                dialog.Top = Math.Min(Math.Max((pos.Y - 200), 0), (bounds.Height - 20) - dialog.ActualHeight);
            }
        }
	}
}
