using System;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクトの状態(ロック状態のフラグ)
    /// </summary>
    [Flags]
    public enum DrawingObjectState : uint
    {
        None = 0x00000000,

        /// <summary>
        /// ロックされていない状態
        /// </summary>
        Normal = None,

        /// <summary>
        /// 描画が完了し、ロックされていない状態
        /// </summary>
        Complete = None,

        DisableMove = 0x00000001,
        DisableResize = 0x00000002,
        DisableRotate = 0x00000004,
        DisableErase = 0x00000008,

        /// <summary>
        /// 全ての編集を禁止(ロック)
        /// </summary>
        DisableEdit = DisableMove | DisableResize | DisableRotate | DisableErase,

        /// <summary>
        /// 移動のみ許可
        /// </summary>
        EnableMove = DisableResize | DisableRotate | DisableErase,

        /// <summary>
        /// 移動と回転のみ許可
        /// </summary>
        EnableMoveAndRotate = DisableResize | DisableErase,

        /// <summary>
        /// ロック解除
        /// </summary>
        DisableNone = None,
    }
}
