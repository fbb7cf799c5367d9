/*
 * Base for drawing boards that keeps a board type fixed at construction and an ordered list of
 * pages. Cloning takes two steps: Clone asks the factory for a fresh board of the same type, then
 * the virtual OnCopyObject fills it. Derived boards override OnCopyObject, call the base first so
 * the pages are cloned one by one, and then copy their own fields. Any failure during cloning
 * comes out as a DrawingObjectModelException.
 */
using System;
using System.Windows;
using System.Collections.Generic;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// ホワイトボードクラス
    /// </summary>
    internal abstract class DrawingBoard : IDrawingBoard
    {
        /// <summary>
        /// 描画ボードタイプ
        /// </summary>
        private readonly DrawingBoardType _type;

        /// <summary>
        /// 描画ページ一覧
        /// </summary>
        private readonly List<IDrawingPage> _pages;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">描画ボードタイプ</param>
        public DrawingBoard(DrawingBoardType type)
        {
            _type = type;
            _pages = new List<IDrawingPage>();
        }

        #region ■ICloneableインターフェース

        /// <summary>
        /// オブジェクトのクローン処理
        /// </summary>
        /// <returns>クローンされたオブジェクト</returns>
        object ICloneable.Clone()
        {
            try
            {
                // The factory is given this.Type so the new board's kind matches this one. The
                // derived OnCopyObject overrides cast the target to their own class.
                var cloneObj = (DrawingBoard)DrawingObjectFactory.CreateDrawingBoard(this.Type);
                this.OnCopyObject(cloneObj);
                return cloneObj;
            }
            catch (DrawingObjectModelException)
            {
                // Model exceptions are rethrown as they are so they are not wrapped twice. Every
                // other exception is wrapped below together with this method's info.
                throw;
            }
            catch (Exception e)
            {
                throw new DrawingObjectModelException(e.ToString(), System.Reflection.MethodInfo.GetCurrentMethod(), e);
            }
        }
        #endregion

        #region ■IDrawingBoardインターフェース

        /// <summary>
        /// 描画ボードタイプ
        /// </summary>
        public DrawingBoardType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// 描画ページ一覧
        /// </summary>
        public List<IDrawingPage> DrawingPages
        {
            // Returns the live list, not a copy, so callers and OnCopyObject add pages to this
            // board directly.
            get { return _pages; }
        }
        #endregion

        #region ■派生クラス用メソッド

        /// <summary>
        /// オブジェクトのコピー処理.
        /// </summary>
        /// <param name="board">コピー先オブジェクト</param>
        protected virtual void OnCopyObject(DrawingBoard board)
        {
            //ページのコピー
            foreach (var onePage in this.DrawingPages)
            {
                //ページ数分繰り返す
                board.DrawingPages.Add((IDrawingPage)onePage.Clone());
            }
        }
        #endregion
    }
}
