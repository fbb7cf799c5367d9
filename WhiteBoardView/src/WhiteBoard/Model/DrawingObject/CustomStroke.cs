using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 線種と端点の形状を持つストローク
    /// </summary>
    public class CustomStroke : Stroke
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="stylusPoints">ストロークの点列</param>
        public CustomStroke(StylusPointCollection stylusPoints)
            : base(stylusPoints)
        {
            this.DashStyle = DashStyles.Solid;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="stylusPoints">ストロークの点列</param>
        /// <param name="drawingAttributes">描画属性</param>
        public CustomStroke(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes)
            : base(stylusPoints, drawingAttributes)
        {
            this.DashStyle = DashStyles.Solid;
        }

        /// <summary>
        /// 線種
        /// </summary>
        public DashStyle DashStyle { get; set; }

        /// <summary>
        /// 始点の形状
        /// </summary>
        public TipStyle StartTipStyle { get; set; }

        /// <summary>
        /// 終点の形状
        /// </summary>
        public TipStyle EndTipStyle { get; set; }
    }
}
