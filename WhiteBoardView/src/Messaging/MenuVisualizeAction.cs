/*
 * Slides a DrawingMenuPanel in or out along Canvas.Left when a MenuVisualizeMessage arrives. A
 * panel on the left moves between CanvasBounds.Left minus its width and CanvasBounds.Left; any
 * other position moves between CanvasBounds.Right and CanvasBounds.Right minus its width. The move
 * either animates over 150 ms or jumps, and IsOpen takes the requested state when it ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Menu;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
    /// <summary>
    /// 描画メニューをスライドさせて表示・非表示を切り替えるアクション
    /// </summary>
    internal class MenuVisualizeAction : InteractionMessageAction<DrawingMenuPanel>
    {
        protected override bool InvokeAction(InteractionMessage message)
        {
            var msg = message as MenuVisualizeMessage;
            if (msg == null) return false;

            // When the panel is already in the requested state, the method returns true without
            // moving it.
            if (msg.Visualize)
            {
                if (this.AssociatedObject.IsOpen) return true;
            }
            else if (!this.AssociatedObject.IsOpen)
            {
                return true;
            }

            double from = 0;
            double to = 0;

            if (this.AssociatedObject.MenuPosition == DrawingMenuPosition.Left)
            {
                if (msg.Visualize)
                {
                    to = this.AssociatedObject.CanvasBounds.Left;
                    from = to - this.AssociatedObject.ActualWidth;
                }
                else
                {
                    from = this.AssociatedObject.CanvasBounds.Left;
                    to = from - this.AssociatedObject.ActualWidth;
                }
            }
            else if (msg.Visualize)
            {
                // Opening on the right slides inward from the right edge: Right 1920 and width 100
                // give 1920 to 1820; closing runs the reverse.
                from = this.AssociatedObject.CanvasBounds.Right;
                to = from - this.AssociatedObject.ActualWidth;
            }
            else
            {
                to = this.AssociatedObject.CanvasBounds.Right;
                from = to - this.AssociatedObject.ActualWidth;
            }

            if (msg.IsAnimation)
            {
                var animation = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(150)));
                // IsOpen changes only on completion, so during the 150 ms the early state checks
                // still see the old value; the animation's default HoldEnd keeps Left at the final
                // value.
                animation.Completed += (sender, e) =>
                {
                    this.AssociatedObject.IsOpen = msg.Visualize;
                };
                this.AssociatedObject.BeginAnimation(Canvas.LeftProperty, animation);
            }
            else
            {
                // Any running animation is cleared first, because an active animation would
                // override the local value set next.
                this.AssociatedObject.BeginAnimation(Canvas.LeftProperty, null);
                Canvas.SetLeft(this.AssociatedObject, to);
                this.AssociatedObject.IsOpen = msg.Visualize;
            }

            // False follows an actual move; true only comes from the no-move checks, and a message
            // of another type also gives false.
            return false;
        }
    }
}
