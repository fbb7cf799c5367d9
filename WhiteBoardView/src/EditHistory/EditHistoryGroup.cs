/*
 * A list of edit entries that is itself an entry of type Group, so EditHistoryManager can undo or
 * redo several edits as one unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

using WpfApplicationFramework;

using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View.EditHistory
{
	class EditHistoryGroup : Collection<IEditHistoryEntry>, IEditHistoryEntry
	{
		public EditHistoryGroup()
		{
			Type = EditHistoryType.Group;
		}
		public EditHistoryGroup(IList<IEditHistoryEntry> entries) : base(entries)
		{
			Type = EditHistoryType.Group;
		}

		#region IEditHistoryEntry member

		public EditHistoryType Type
		{
			get;
			private set;
		}

		#endregion

		/// <summary>
		/// 描画オブジェクトのプロパティ値を変更して履歴も追加する
		/// </summary>
		/// <typeparam name="T">変更するプロパティの型</typeparam>
		/// <param name="obj">描画オブジェクトの参照</param>
		/// <param name="propExpression">変更するプロパティのラムダ式</param>
		/// <param name="newValue">新しい値</param>
		public void SetDrawingObjectProperty<T>( DrawingObjectViewModel obj, Expression<Func<T>> propExpression, T newValue )
		{
			string propName = PropertySupport.ExtractPropertyName<T>(propExpression);
			var prop = obj.GetType().GetProperty( propName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic );
			// The old value is read before the entry is added and the new value set, so the record
			// captures the state before the change; the property must exist on obj's runtime type,
			// public or not.
			var oldValue = prop.GetValue( obj, null );
			this.Add( new ModifyPropertyEditHistoryEntry(obj, propName, oldValue, newValue) );

			prop.SetValue( obj, newValue, null );
		}
	}
}
