using System.Collections;
using System.Collections.Generic;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクトの拡張プロパティ一覧(IDで一意、追加順を保持)
    /// </summary>
    public class DrawingObjectPropertyCollection : IEnumerable<DrawingObjectProperty>
    {
        private readonly List<DrawingObjectProperty> _items = new List<DrawingObjectProperty>();

        /// <summary>
        /// 指定したIDのプロパティ。無い場合はnull。
        /// </summary>
        /// <param name="id">プロパティID</param>
        public DrawingObjectProperty this[string id]
        {
            get
            {
                int index = IndexOf(id);
                return index < 0 ? null : _items[index];
            }
        }

        /// <summary>
        /// プロパティを追加する。同じIDのプロパティがあれば置き換える。
        /// </summary>
        /// <param name="prop">追加するプロパティ</param>
        public void Add(DrawingObjectProperty prop)
        {
            int index = IndexOf(prop.ID);
            if (index < 0)
            {
                _items.Add(prop);
            }
            else
            {
                _items[index] = prop;
            }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Remove(string id)
        {
            int index = IndexOf(id);
            if (index < 0)
            {
                return false;
            }
            _items.RemoveAt(index);
            return true;
        }

        public bool Contains(string id)
        {
            return IndexOf(id) >= 0;
        }

        /// <summary>
        /// 指定したIDのプロパティの値を、指定した型で取得する。
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="id">プロパティID</param>
        /// <param name="value">取得した値</param>
        /// <returns>プロパティがあり、値がその型の場合はtrue</returns>
        public bool TryGetValue<T>(string id, out T value)
        {
            var prop = this[id];
            if (prop != null && prop.Value is T)
            {
                value = (T)prop.Value;
                return true;
            }
            value = default(T);
            return false;
        }

        public IEnumerator<DrawingObjectProperty> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int IndexOf(string id)
        {
            return _items.FindIndex(item => item.ID == id);
        }
    }
}
