/*
 * Shows the gesture help dialog modally when a ModalDialogMessage arrives. The dialog is owned by
 * the window containing the associated element and bound to the message's view model. Pending
 * dispatcher work is flushed first, then the dialog runs synchronously through the dispatcher, and
 * any exception it throws is caught and dropped. Dialog_Loaded may move the dialog near a stored
 * click position, kept inside CanvasBounds.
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
    internal class GestureHelpDialogAction : InteractionMessageAction<FrameworkElement>
    {
        public GestureHelpDialogAction()
        {
        }

        protected override bool InvokeAction(InteractionMessage message)
        {
            // Other message types return false and are left for other handlers.
            ModalDialogMessage msg = message as ModalDialogMessage;
            if (msg == null)
            {
                return false;
            }

            DispatcherHelper.DoEvents();

            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    GestureHelpDialog dialog = new GestureHelpDialog();
                    dialog.Owner = Window.GetWindow(this.AssociatedObject);
                    dialog.DataContext = msg.ViewModel;
                    dialog.Loaded += new RoutedEventHandler(this.Dialog_Loaded);
                    dialog.ShowDialog();
                    dialog.Loaded -= new RoutedEventHandler(this.Dialog_Loaded);
                }
                catch
                {
                }
            }));

            return true;
        }

        public Rect CanvasBounds
        {
            get { return (Rect)GetValue(CanvasBoundsProperty); }
            set { SetValue(CanvasBoundsProperty, value); }
        }

        /// <summary>
        /// Defaults to a NaN rectangle, so the clamping in Dialog_Loaded yields NaN until the
        /// property is bound.
        /// </summary>
        public static readonly DependencyProperty CanvasBoundsProperty =
            DependencyProperty.Register("CanvasBounds", typeof(Rect), typeof(GestureHelpDialogAction), new UIPropertyMetadata(new Rect(double.NaN, double.NaN, double.NaN, double.NaN)));

        /// <summary>
        /// Positions the dialog only when the sender is an AppVersionDialog with a DisplayPosition.
        /// Click point and canvas size are divided by the DPI scale to get device-independent
        /// units; at scale 1.5, a click at (900, 600) becomes (600, 400).
        /// </summary>
        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            var dialog = sender as AppVersionDialog;
            if (dialog == null)
            {
                return;
            }

            if (AppVersionDialog.DisplayPosition != null)
            {
                var dp = AppVersionDialog.DisplayPosition.Value;    // 左クリック位置
                var cb = this.CanvasBounds.Size;                    // 全画面サイズ
                double scaleX, scaleY;
                DPIUtil.GetDPIScale(out scaleX, out scaleY);

                // 浮動小数点の演算誤差があるため、乗算する
                double revX = 1 / scaleX;
                double revY = 1 / scaleY;
                dp.X *= revX;
                dp.Y *= revY;
                cb.Width *= revX;
                cb.Height *= revY;

                // The dialog goes 100 left of and 200 above the click, clamped at 0 and kept 20
                // from the right or bottom edge, and that upper limit wins when the two conflict.
                // A click at X 600 on a 1280-wide canvas with a 400-wide dialog gives Left =
                // min(500, 860) = 500.
                dialog.Left = Math.Min(Math.Max(dp.X - 100, 0), cb.Width - 20 - dialog.ActualWidth);
                dialog.Top = Math.Min(Math.Max(dp.Y - 200, 0), cb.Height - 20 - dialog.ActualHeight);
            }
        }
    }
}
