using System;
using System.Windows;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクト
    /// </summary>
    public interface IDrawingObject : ICloneable
    {
        /// <summary>
        /// 描画オブジェクトタイプ
        /// </summary>
        DrawingObjectType Type { get; }

        /// <summary>
        /// 状態(ロック)
        /// </summary>
        DrawingObjectState State { get; set; }

        /// <summary>
        /// 現在の外接矩形
        /// </summary>
        Rect Bounds { get; set; }

        /// <summary>
        /// 作成時の外接矩形
        /// </summary>
        Rect OriginalBounds { get; set; }

        /// <summary>
        /// 回転角度
        /// </summary>
        double RotaionAngle { get; set; }

        /// <summary>
        /// 拡張プロパティ
        /// </summary>
        DrawingObjectPropertyCollection Properties { get; }

        /// <summary>
        /// フェード中(保存対象外)
        /// </summary>
        bool IsFade { get; set; }

        /// <summary>
        /// 作成したペンのID
        /// </summary>
        PenID? PenID { get; set; }
    }
}
