using System;
using System.Collections.Generic;
using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View
{
    /// <summary>
    /// 描画オブジェクトイベントの引数。
    /// </summary>
    internal class DrawingCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 描画オブジェクトビューモデルと再描画の必要性からなるインスタンスを初期化します。
        /// </summary>
        /// <param name="drawObj">
        /// 描画オブジェクトビューモデル。
        /// </param>
        /// <param name="isWaitRedraw">
        /// 再描画の必要性。
        /// </param>
        public DrawingCompletedEventArgs(DrawingObjectViewModel drawObj, bool isWaitRedraw = false)
            : this( new[]{ drawObj }, isWaitRedraw )
        {
        }
        
        /// <summary>
        /// 描画オブジェクトビューモデルのコレクションと再描画の必要性からなるインスタンスを初期化します。
        /// </summary>
        /// <param name="drawObjs">
        /// 描画オブジェクトビューモデルのコレクション。
        /// </param>
        /// <param name="isWaitRedraw">
        /// 再描画の必要性。
        /// </param>
        public DrawingCompletedEventArgs(IEnumerable<DrawingObjectViewModel> drawObjs, bool isWaitRedraw = false)
        {
            this.DrawingObjects = new List<DrawingObjectViewModel>( drawObjs );
            this.IsWaitRedraw = isWaitRedraw;
        }

        /// <summary>
        /// 描画オブジェクトビューモデルのコレクションを取得します。
        /// </summary>
        public IList< DrawingObjectViewModel > DrawingObjects
        {
            get;
            private set;
        }

        /// <summary>
        /// 再描画の必要性を取得します。
        /// </summary>
        /// <value>
        /// false 描画オブジェクトビューモデルはすでに再描画されています。
        /// true  描画オブジェクトビューモデルは再描画されていません。
        /// </value>
        public bool IsWaitRedraw
        {
            get;
            private set;
        }
    }
}
