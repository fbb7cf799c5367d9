/*
 * Wraps one command property of a view model so the command can be read by name from its owner.
 * The constructor builds a property accessor once from the PropertyInfo. Each read of Command
 * checks that the accessor can get, then pulls the ICommand from Owner.
 */
using System;
using System.Reflection;
using System.Windows.Input;

namespace WpfApplicationFramework.View
{
	/// <summary>
	/// ViewModelのコマンドを表すクラスです。
	/// </summary>
	public class ViewModelCommand
	{
		#region Fields
		readonly IPropertyAccessor _accessor;
		#endregion

		#region Constructors
		internal ViewModelCommand(IViewModel owner, PropertyInfo propInfo)
			: this(owner, propInfo, null)
		{
		}
		internal ViewModelCommand(IViewModel owner, PropertyInfo propInfo, string name)
		{
			this.Owner      = owner;
			// An empty or null name falls back to the property name, while ActualName always keeps
			// it: name "Save" on property "SaveCommand" gives Name "Save" and ActualName
			// "SaveCommand".
			this.Name       = (!String.IsNullOrEmpty(name)) ? name : propInfo.Name;
			this.ActualName = propInfo.Name;

			_accessor = PropertyAccessorFactory.CreateAccessor(propInfo);
		}
		#endregion

		#region Properties
		/// <summary>
		/// このコマンドの所有者を取得します。
		/// </summary>
		public IViewModel Owner { get; private set; }
		/// <summary>
		/// このコマンドの名前を取得します。
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// このコマンドの実際の名前を取得します。
		/// </summary>
		public string ActualName { get; private set; }
		/// <summary>
		/// このコマンドを取得します。
		/// </summary>
		public ICommand Command
		{
			get
			{
				// Reads through the shared accessor are serialized by locking it. The value must
				// be an ICommand or the cast throws, and a null value comes back as null.
				lock (_accessor)
				{
					if (!_accessor.HasGetAccessor)
					{
						throw new NotSupportedException("Get accessor is null.");
					}
					return (ICommand)_accessor.GetValue(this.Owner);
				}
			}
		}
		#endregion
	}
}
