/*
 * When triggered, reads the system DPI scale and, if either axis differs from 1.0, gives the
 * attached element an inverse LayoutTransform so the system scaling cancels out. Example: a scale
 * of 1.5 gives a factor of about 0.667.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View.Messaging
{
    /// <summary>
    /// DPIスケールに合わせてコントロールの表示倍率を補正するアクション
    /// </summary>
    internal class AdjustDPIAction : TriggerAction<FrameworkElement>
    {
        public AdjustDPIAction()
        { 

        }

        /// <inheritdoc/>
        protected override void Invoke(object parameter)
        {
            // 必要なコントロールのDPI取得
            double dpiHLogPerHPhys, dpiVLogPerVPhys;
            DPIUtil.GetDPIScale(out dpiHLogPerHPhys, out dpiVLogPerVPhys);

            // 受け取ったウインドウサイズを補正して設定しなおす
            if (dpiHLogPerHPhys != 1.0f || dpiVLogPerVPhys != 1.0f)
            {
                // This replaces any existing LayoutTransform. At a scale of 1.0 nothing is set, so
                // an earlier transform is left in place.
                this.AssociatedObject.LayoutTransform = new ScaleTransform(1.0 / dpiHLogPerHPhys, 1.0 / dpiVLogPerVPhys);
            }
        }
    }
}
