using System.Collections.Generic;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクトのグループ
    /// </summary>
    public interface IDrawingObjectGroup : IDrawingObject
    {
        /// <summary>
        /// グループ内の描画オブジェクト一覧
        /// </summary>
        IList<IDrawingObject> DrawingObjects { get; }
    }
}
