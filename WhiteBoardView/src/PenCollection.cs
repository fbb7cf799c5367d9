/*
 * A registry of pens keyed by PenID that is filled on demand. GetPen returns the stored pen, or
 * creates and adds one on its first lookup. A new touch pen is a clone of a template entry that is
 * stored under the template ID and added on the first touch, so that template is itself an item in
 * the collection. The overloads that take event arguments also copy the event's location onto the
 * pen. The remaining methods scan the pens for ones that are drawing or return a copy of all pens.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View
{
    /// <summary>
    /// PeninfoのKeyedCollectionクラスです。
    /// </summary>
    class PenCollection : KeyedCollection<PenID, PenInfo>
    {
        #region Constructor

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public PenCollection()
        {
        }

        #endregion

        #region Protected Method

        /// <summary>
        /// Peninfoからキーを取り出すメソッドです。
        /// </summary>
        /// <param name="item">PenInfo</param>
        /// <returns>PenID</returns>
        protected override PenID GetKeyForItem(PenInfo item)
        {
            // The key is read when an item is added. Id is assigned to a cloned pen before Add, so
            // the clone is stored under the new touch ID.
            return item.Id;
        }

        #endregion

        #region Public Method

        /// <summary>
        /// PenTouchEventArgsからペンを取り出します。
        /// </summary>
        /// <param name="e">イベント引数</param>
        /// <returns>PenInfo</returns>
        public PenInfo GetPen(WhiteBoard.Model.Service.Input.PenTouchEventArgs e)
        {
            bool newCreate;
            // Discards the created flag.
            return GetPen(e, out newCreate);
        }

        /// <summary>
        /// PenTouchEventArgsからペンを取り出します。
        /// </summary>
        /// <param name="e">イベント引数</param>
        /// <param name="newCreate">true:生成された false:生成されていない</param>
        /// <returns>PenInfo</returns>
        public PenInfo GetPen(WhiteBoard.Model.Service.Input.PenTouchEventArgs e, out bool newCreate)
        {
            // The location is updated for existing pens and for newly created ones alike.
            var pen = GetPen(e.PenID, out newCreate);
            if (pen != null)
            {
                //位置を更新
                pen.Location = e.Location;
            }
            return pen;
        }

        /// <summary>
        /// PenIDからペンを取り出します。
        /// </summary>
        /// <param name="id">ペンID</param>
        /// <returns>Peninfo</returns>
        public PenInfo GetPen(PenID id)
        {
            bool newCreate;
            // Discards the created flag.
            return GetPen(id, out newCreate);
        }

        /// <summary>
        /// PenIDからペンを取り出します。
        /// </summary>
        /// <param name="id">ペンID</param>
        /// <param name="newCreate">true:生成された false:生成されていない</param>
        /// <returns>Peninfo</returns>
        public PenInfo GetPen(PenID id, out bool newCreate)
        {
            newCreate = false;
            PenInfo info;
            // KeyedCollection creates its lookup dictionary only when the first item is added, so
            // it is null while the collection is empty, and every ID then counts as unknown.
            if (Dictionary == null || !Dictionary.TryGetValue(id, out info))
            {
                if (id.IsTouch)
                {
                    //タッチはコピーして使用する
                    var tempId = PenInfo.GetTouchTemplatePenID();
                    // Because the template is added only once, it then appears in enumeration,
                    // GetPens and GetDrawingPen alongside real pens.
                    if (!Contains(tempId))
                    {
                        Add(new PenInfo(tempId));
                    }
                    //タッチ共通インスタンスをクローン
                    info = base[tempId].Clone();
                    info.Id = id;
                }
                else
                {
                    info = new PenInfo(id);
                }
                Add(info);
                // Set to true only when a pen has been added by this call.
                newCreate = true;
            }

            return info;
        }

        public List<PenInfo> GetDrawingPen()
        {
            // Returns a new list, so the caller can change the collection while walking the
            // result.
            var ret = new List<PenInfo>();
            foreach(var pen in this)
            {
                if (pen.IsDrawing)
                {
                    ret.Add(pen);
                }
            }

            return ret;
        }

        /// <summary>
        /// Stops at the first drawing pen, and returns false for an empty collection.
        /// </summary>
        public bool IsExistDrawingPen()
        {
            foreach(var pen in this)
            {
                if (pen.IsDrawing)
                {
                    return true;
                }
            }
            return false;
        }

        public List<PenInfo> GetPens()
        {
            // A snapshot copy, so later adds to the collection do not change the returned list.
            return new List<PenInfo>(this);
        }

        #endregion
    }
}
