using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View
{
    /// <summary>
    /// 最後に操作されたペンの描画ツールの写しです (MainWindowViewModel.ActiveDrawingTool)。
    /// </summary>
    internal class DrawingToolInfo
    {
        public DrawingToolInfo(PenInfo pen)
        {
            this.PenID = pen.Id;
            this.Tool = pen.Tool;
            this.ShapeType = pen.ShapeType;
            this.DrawingAttribute = pen.DrawingAttribute != null ? pen.DrawingAttribute.Clone() : null;
        }

        public PenID PenID { get; private set; }

        public DrawingTool Tool { get; private set; }

        public ShapeType ShapeType { get; private set; }

        public DrawingAttribute DrawingAttribute { get; private set; }
    }
}
