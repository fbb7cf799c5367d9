using System.Collections.Generic;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクトのグループ
    /// </summary>
    internal class DrawingObjectGroup : DrawingObject, IDrawingObjectGroup
    {
        private readonly List<IDrawingObject> _drawingObjects;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DrawingObjectGroup()
            : base(DrawingObjectType.Group)
        {
            _drawingObjects = new List<IDrawingObject>();
        }

        /// <summary>
        /// オブジェクトのコピー処理(グループ内のオブジェクトも複製する)
        /// </summary>
        /// <param name="content">コピー先オブジェクト</param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);

            var group = (DrawingObjectGroup)content;
            group.DrawingObjects.Clear();
            foreach (var drawObj in this.DrawingObjects)
            {
                group.DrawingObjects.Add((IDrawingObject)drawObj.Clone());
            }
        }

        #region ■IDrawingObjectGroupインターフェース

        public IList<IDrawingObject> DrawingObjects
        {
            get { return _drawingObjects; }
        }

        #endregion
    }
}
