/*
 * Holds the properties of one model, keyed by name, with every dictionary access made under a lock
 * on the dictionary itself. The internal Add, Remove and Clear methods build and change the set,
 * while public callers can only look up, test and enumerate. Add with a PropertyInfo wraps it in a
 * ModelProperty tied to Owner. The two-key indexer reaches one level down when a property's value
 * is itself a ModelPropertyCollection. Enumeration hands out a snapshot list, so callers can
 * iterate outside the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace WpfApplicationFramework.Model
{
    /// <summary>
    /// モデルのプロパティのコレクションを保持するオブジェクトです。
    /// </summary>
    public sealed class ModelPropertyCollection : IEnumerable<ModelProperty>
    {
        #region 欄

        /// <summary>
        /// Keys are the ModelProperty names. The dictionary is also the lock object for every
        /// member of this class.
        /// </summary>
        private readonly Dictionary<string, ModelProperty> _props =
            new Dictionary<string, ModelProperty>();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 所属するモデルを指定して、新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="owner">所属するモデルです。</param>
        internal ModelPropertyCollection(IModel owner)
        {
            // Owner is fixed here and never changed, so every ModelProperty built by the
            // PropertyInfo overloads of Add shares this model.
            this.Owner = owner;
        }

        #endregion

        #region プロパティ群

        /// <summary>
        /// 所属しているモデルを取得します。
        /// </summary>
        public IModel Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// 格納している要素数を取得します。
        /// </summary>
        public int Count
        {
            get
            {
                lock (_props)
                {
                    return _props.Count;
                }
            }
        }

        /// <summary>
        /// 要素を取得します。
        /// </summary>
        /// <param name="name">取得する要素の名前です。</param>
        /// <returns>指定した要素です。要素がない場合は null。</returns>
        public ModelProperty this[string name]
        {
            get
            {
                ModelProperty prop;
                lock (_props)
                {
                    // If the name is missing, TryGetValue leaves prop at its default of null,
                    // which is the documented result of the indexer.
                    _props.TryGetValue(name, out prop);
                    return prop;
                }
            }
        }

        /// <summary>
        /// 子要素を取得します。
        /// </summary>
        /// <param name="name">取得する要素の名前です。</param>
        /// <param name="subName">取得する子要素の名前です。</param>
        /// <returns>指定した要素です。要素がない場合は null。</returns>
        public ModelProperty this[string name, string subName]
        {
            get
            {
                ModelProperty prop;
                lock (_props)
                {
                    prop = null;
                    // The second key is only looked up when the first property's value is a nested
                    // ModelPropertyCollection, for example a name of "Address" and a subName of
                    // "City".
                    if (_props.TryGetValue(name, out prop))
                    {
                        var collection = prop.Value as ModelPropertyCollection;
                        // This resets prop so that, if the value is not a collection, the caller
                        // gets null rather than the parent property.
                        prop = null;
                        if (collection != null)
                        {
                            // This reads the child collection's dictionary directly, so a missing
                            // subName also yields null.
                            collection._props.TryGetValue(subName, out prop);
                        }
                    }
                    return prop;
                }
            }
        }

        #endregion

        #region メソッド群

        /// <summary>
        /// 新しいモデルのプロパティを追加します。
        /// </summary>
        /// <param name="prop">モデルのプロパティです。</param>
        internal void Add(ModelProperty prop)
        {
            lock (_props)
            {
                // Dictionary.Add throws when the name is already present or is null. Duplicate
                // names are rejected, not replaced.
                _props.Add(prop.Name, prop);
            }
        }

        /// <summary>
        /// 指定したプロパティ情報を使って、
        /// プロパティ名を元に新しいモデルのプロパティを追加します。
        /// </summary>
        /// <param name="propInfo">プロパティ情報です。</param>
        internal void Add(PropertyInfo propInfo)
        {
            // Monitor locks are re-entrant, so the nested Add can take the same lock this thread
            // already holds.
            lock (_props)
            {
                this.Add(new ModelProperty(this.Owner, propInfo));
            }
        }

        /// <summary>
        /// 指定したプロパティ情報を使って、
        /// 指定した名前で新しいモデルのプロパティを追加します。
        /// </summary>
        /// <param name="propInfo">プロパティ情報です。</param>
        /// <param name="name">追加するプロパティの名前です。</param>
        internal void Add(PropertyInfo propInfo, string name)
        {
            lock (_props)
            {
                this.Add(new ModelProperty(this.Owner, propInfo, name));
            }
        }

        /// <summary>
        /// すべてのモデルのプロパティを削除します。
        /// </summary>
        internal void Clear()
        {
            lock (_props)
            {
                _props.Clear();
            }
        }

        /// <summary>
        /// 指定した名前のモデルのプロパティがあるか調べます。
        /// </summary>
        /// <param name="name">調べるプロパティの名前です。</param>
        /// <returns>
        /// 指定した名前のプロパティがある場合は true、
        /// ない場合は false。
        /// </returns>
        public bool Contains(string name)
        {
            lock (_props)
            {
                return _props.ContainsKey(name);
            }
        }

        /// <summary>
        /// 指定した名前のモデルのプロパティを削除します。
        /// </summary>
        /// <param name="name">削除するプロパティの名前です。</param>
        /// <returns>
        /// プロパティが削除された場合は true、
        /// それ以外は false。
        /// </returns>
        internal bool Remove(string name)
        {
            lock (_props)
            {
                return _props.Remove(name);
            }
        }

        /// <summary>
        /// 指定した名前のモデルのプロパティを取得します。
        /// </summary>
        /// <param name="name">プロパティの名前です。</param>
        /// <param name="prop">名前に対応したプロパティを返します。</param>
        /// <returns>
        /// プロパティが取得された場合は true、
        /// それ以外は false。
        /// </returns>
        public bool TryGet(string name, out ModelProperty prop)
        {
            lock (_props)
            {
                // On a miss, prop is set to null and false is returned.
                return _props.TryGetValue(name, out prop);
            }
        }

        #endregion

        #region 明示的なインターフェイスの実装

        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (_props)
            {
                // The non-generic enumerator reuses the generic one, so both return the same
                // snapshot.
                return ((IEnumerable<ModelProperty>)this).GetEnumerator();
            }
        }

        IEnumerator<ModelProperty> IEnumerable<ModelProperty>.GetEnumerator()
        {
            lock (_props)
            {
                // Values are copied into a new list while the lock is held. Later Add or Remove
                // calls do not affect an enumeration that is already running.
                var list = new List<ModelProperty>(_props.Count);
                foreach (var pair in _props)
                {
                    list.Add(pair.Value);
                }
                return list.GetEnumerator();
            }
        }

        #endregion
    }
}
