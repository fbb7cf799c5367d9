using System;
using System.Collections;
using System.Windows;
using System.Windows.Markup;

namespace WpfApplicationFramework.View.Animation
{
	/// <summary>
	/// 指定したキー フレーム コレクションを表す基本クラスを提供します。
	/// </summary>
	/// <remarks>
	/// このコレクションは、<code><![CDATA[IList]]></code> の実装ですが、<see cref="T:System.Collections.Generic.List&lt;T&gt;"/> へのキャストは禁止です。
	/// 必ず <code><![CDATA[IList]]></code> としてキャストして使用してください。
	/// </remarks>
	public abstract class KeyFrameCollection<T> : Freezable, IList
	{
		private System.Collections.Generic.List<T> _keyFrames = new System.Collections.Generic.List<T>();

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		protected KeyFrameCollection()
		{
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> の要素の末尾に、指定された項目を追加します。
		/// </summary>
		/// <param name="value">コレクションに追加するオブジェクト。</param>
		/// <returns>新しい要素のコレクション内のインデックス。</returns>
		int IList.Add(object value)
		{
			return this.Add((T)value);
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> からすべての要素を削除します。
		/// </summary>
		public void Clear()
		{
			_keyFrames.Clear();
		}

		/// <summary>
		/// 要素が <see cref="KeyFrameCollection&lt;T&gt;"/> にあるかどうかを判断します。
		/// </summary>
		/// <param name="value"><see cref="KeyFrameCollection&lt;T&gt;"/> に検索されるオブジェクト。</param>
		/// <returns>
		/// 要素が<see cref="KeyFrameCollection&lt;T&gt;"/> にある場合は <c>true</c>、それ以外の場合は <c>false</c>。
		/// </returns>
		bool IList.Contains(object value)
		{
			return _keyFrames.Contains((T)value);
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> 内の特定の要素のインデックスを検索します。
		/// </summary>
		/// <param name="value"><see cref="KeyFrameCollection&lt;T&gt;"/> 内で検索されるオブジェクト。</param>
		/// <returns><see cref="KeyFrameCollection&lt;T&gt;"/> の場合は、特定の要素へのインデックス。それ以外の場合は -1。</returns>
		int IList.IndexOf(object value)
		{
			return _keyFrames.IndexOf((T)value);
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> のインデックス位置に指定された要素を挿入します。
		/// </summary>
		/// <param name="index"><paramref name="value"/> を挿入するインデックス位置。詳細については Remarks を参照してください。</param>
		/// <param name="value">挿入するオブジェクト。</param>
		void IList.Insert(int index, object value)
		{
			_keyFrames.Insert(index, (T)value);
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> が固定サイズであるかどうかを示す値を取得します。
		/// </summary>
		/// <returns><see cref="KeyFrameCollection&lt;T&gt;"/> が固定サイズの場合は <c>true</c>、それ以外の場合は 
		/// <c>false</c>。</returns>
		public bool IsFixedSize
		{
			get { return ((IList)_keyFrames).IsFixedSize; }
		}

		/// <summary>
		/// <see cref="T:System.Collections.IList"/> が読み取り専用であるかどうかを示す値を取得します。
		/// </summary>
		/// <returns><see cref="T:System.Collections.IList"/> が読み取り専用の場合は true。それ以外の場合は false。</returns>
		public bool IsReadOnly
		{
			get { return ((IList)_keyFrames).IsReadOnly; }
		}

		/// <summary>
		/// 指定されたオブジェクトの最初のインスタンスを <see cref="KeyFrameCollection&lt;T&gt;"/> から削除します。
		/// </summary>
		/// <param name="value"><see cref="KeyFrameCollection&lt;T&gt;"/> から削除するオブジェクト。</param>
		void IList.Remove(object value)
		{
			_keyFrames.Remove((T)value);
		}

		/// <summary>
		/// 指定したインデックス位置にある要素を<see cref="KeyFrameCollection&lt;T&gt;"/> から削除します。
		/// </summary>
		/// <param name="index">削除する要素の、0 から始まるインデックス。</param>
		public void RemoveAt(int index)
		{
			_keyFrames.RemoveAt(index);
		}

		/// <summary>
		/// 指定したインデックス位置にある要素を取得または設定します。
		/// </summary>
		/// <param name="index">要素のゼロから始まるインデックス番号。</param>
		object IList.this[int index]
		{
			get { return _keyFrames[index]; }
			set { _keyFrames[index] = (T)value; }
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> を 1 次元の配列にコピー
		/// します。コピー処理のユーザーが指定した配列インデックスから開始されます。
		/// </summary>
		/// <param name="array">
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> から要素がコピーされる、1 次元の<see cref="T:System.Array"/>
		/// です。
		///  <see cref="T:System.Array"/> には、ゼロの 0 持つ
		/// 必要があります。
		/// </param>
		/// <param name="index">コピーが開始される、<paramref name="array"/> 内の、ゼロから始まるインデックス位置。</param>
		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)_keyFrames).CopyTo(array, index);
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> に存在する要素数を取得します。
		/// </summary>
		/// <returns> <see cref="KeyFrameCollection&lt;T&gt;"/> 内の要素の数。</returns>
		public int Count
		{
			get { return _keyFrames.Count; }
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> へのアクセスが同期されている (スレッド セーフであるかどうかを示す値を取得します。
		/// </summary>
		/// <returns><see cref="KeyFrameCollection&lt;T&gt;"/> へのアクセスが同期されている (スレッド セーフである) 場合は、<c>true</c>、それ以外の場合は 
		/// <c>false</c>。</returns>
		public bool IsSynchronized
		{
			get { return ((ICollection)_keyFrames).IsSynchronized; }
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> へのアクセスを同期するためのオブジェクトを取得します。
		/// </summary>
		/// <returns><see cref="KeyFrameCollection&lt;T&gt;"/> へのアクセスを同期するためのオブジェクト。</returns>
		public object SyncRoot
		{
			get { return ((ICollection)_keyFrames).SyncRoot; }
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> に対して反復処理を行う列挙子を取得する。
		/// </summary>
		/// <returns><see cref="KeyFrameCollection&lt;T&gt;"/> 用の <see cref="T:System.Collections.IEnumerator"/>。</returns>
		public IEnumerator GetEnumerator()
		{
			return _keyFrames.GetEnumerator();
		}

		/// <summary>
		/// インデックス位置にある、<see cref="KeyFrameCollection&lt;T&gt;"/> の要素を取得または設定します。
		/// </summary>
		/// <param name="index">
		///  0 から <see cref="KeyFrameCollection&lt;T&gt;"/> の終了までの、ゼロから始まるインデックス番号。
		/// </param>
		/// <exception cref="System.ArgumentOutOfRangeException">インデックスが 0 未満の場合。または<paramref name="index"/> が
		/// <see cref="P:KeyFrameCollection&lt;T&gt;.Count"/> と等しいかこれを超えている場合。</exception>
		public T this[int index]
		{
			get { return _keyFrames[index]; }
			set { _keyFrames[index] = value; }
		}

		/// <summary>
		/// <see cref="KeyFrameCollection&lt;T&gt;"/> の末尾に要素を追加する。
		/// </summary>
		/// <param name="item">追加されるオブジェクト。</param>
		/// <returns>キー フレームが挿入されているインデックス。</returns>
		public int Add(T item)
		{
			return ((IList)_keyFrames).Add(item);
		}
	}
}
