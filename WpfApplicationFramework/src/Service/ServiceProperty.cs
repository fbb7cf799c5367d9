/*
 * Describes one property of a service and reads or writes it on the owning service through an
 * accessor built from the property's PropertyInfo.
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.Service
{
	public class ServiceProperty
	{
		readonly IPropertyAccessor _accessor;

		internal ServiceProperty( IService owner, PropertyInfo propInfo )
			: this( owner, propInfo, null )
		{
		}

		internal ServiceProperty( IService owner, PropertyInfo propInfo, string name )
		{
			Owner = owner;
			// A null or empty name falls back to the reflected name, so a null name for a property
			// Count gives Name Count. ActualName always keeps the reflected name.
			Name = string.IsNullOrEmpty( name ) ? propInfo.Name : name;
			ActualName = propInfo.Name;

			ComponentType = propInfo.DeclaringType;
			PropertyType = propInfo.PropertyType;

			_accessor = PropertyAccessorFactory.CreateAccessor( propInfo );
		}

		public IService Owner { get; private set; }

		public string Name { get; private set; }

		public string ActualName { get; private set; }

		public object Value
		{
			get
			{
				// Access is serialized per property by locking the accessor. A missing get or set
				// accessor throws NotSupportedException before the accessor is called.
				lock( _accessor )
				{
					if( !_accessor.HasGetAccessor )
					{
						throw new NotSupportedException( "Get accessor is null." );
					}

					return _accessor.GetValue( Owner );
				}
			}

			set
			{
				lock( _accessor )
				{
					if( !_accessor.HasSetAccessor )
					{
						throw new NotSupportedException( "Set accessor is null." );
					}

					_accessor.SetValue( Owner, value );
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				if( !_accessor.HasSetAccessor )
				{
					return true;
				}

				return false;
			}
		}

		public Type ComponentType { get; private set; }

		public Type PropertyType { get; private set; }

	}
}
