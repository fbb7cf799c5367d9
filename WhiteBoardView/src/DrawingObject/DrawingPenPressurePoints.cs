using System.Collections.Generic;

namespace WhiteBoard.View.DrawingObject
{
    /// <summary>
    /// 同じ筆圧で続けて描かれた点の並びです (筆圧付きストロークの描画に使います)。
    /// </summary>
    class DrawingPenPressurePoints
    {
        public DrawingPenPressurePoints(float pressureFactor)
        {
            this.PressureFactor = pressureFactor;
            this.DrawingPointCollection = new List<System.Drawing.Point>();
        }

        public float PressureFactor { get; private set; }

        public List<System.Drawing.Point> DrawingPointCollection { get; private set; }

        public void Add(System.Drawing.Point point)
        {
            this.DrawingPointCollection.Add(point);
        }
    }
}
