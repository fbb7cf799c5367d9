/*
 * Holds an owner's ModelProperty objects keyed by name. Count, lookups, adds, removals and
 * enumeration lock the dictionary while they use it. Properties can nest: a property whose Value
 * is another ModelPropertyCollection is reached through the two-name indexer. Enumeration copies
 * the values into a list under the lock, so later changes do not affect an enumeration already in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace WpfApplicationFramework.Model
{
	public sealed class ModelPropertyCollection : IEnumerable<ModelProperty>
	{
		private readonly Dictionary<string, ModelProperty> _props = new Dictionary<string, ModelProperty>();
		
		internal ModelPropertyCollection(IModel owner)
		{
			Owner = owner;
		}

		public IModel Owner { get; private set; }

		public int Count
		{
			get
			{
				lock( _props )
				{
					return _props.Count;
				}
			}
		}

		public ModelProperty this[ string name ]
		{
			get
			{
				ModelProperty result;

				lock( _props )
				{
					// A missing name leaves result null, so the indexer returns null instead of
					// throwing.
					_props.TryGetValue( name, out result );
					return result;
				}

			}
		}

		public ModelProperty this[ string name, string subName ]
		{
			get
			{
				ModelProperty result;
				ModelPropertyCollection childs;

				lock( _props )
				{
					result = null;

					// Example: this["a","b"] returns property b of the collection stored as a's
					// Value. If a is missing, if its value is not a collection, or if b is
					// missing, the result is null.
					if( _props.TryGetValue( name, out result ) )
					{
						childs = result.Value as ModelPropertyCollection;

						if( childs != null )
						{
							childs._props.TryGetValue( subName, out result );
						}
						else
						{
							result = null;
						}
					}

					return result;
				}

			}
		}

		internal void Add( ModelProperty prop)
		{
			lock( _props )
			{
				// Dictionary.Add throws ArgumentException on a duplicate name.
				_props.Add( prop.Name, prop );
			}
		}

		internal void Add( PropertyInfo propInfo )
		{

			lock( _props )
			{
				// The nested lock taken in Add(ModelProperty) is re-entrant on the same thread, so
				// it does not deadlock.
				this.Add( new ModelProperty( this.Owner, propInfo ) );
			}
		}

		internal void Add( PropertyInfo propInfo, string name )
		{
			lock( _props )
			{
				this.Add( new ModelProperty( this.Owner, propInfo, name ) );
			}
		}

		internal void Clear()
		{
			lock( _props )
			{
				_props.Clear();
			}
		}

		public bool Contains( string name )
		{
			lock( _props )
			{
				return _props.ContainsKey( name );
			}
		}

		internal bool Remove( string name )
		{
			lock( _props )
			{
				return _props.Remove( name );
			}
		}

		public bool TryGet( string name, out ModelProperty prop )
		{
			lock( _props )
			{
				return _props.TryGetValue( name, out prop );
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			lock( _props )
			{
				return ( this as IEnumerable<ModelProperty> ).GetEnumerator();
			}
		}

		IEnumerator<ModelProperty> IEnumerable<ModelProperty>.GetEnumerator()
		{
			lock( _props )
			{
				List<ModelProperty> result;

				result = new List<ModelProperty>( _props.Count );

				foreach( var p in _props )
				{
					result.Add( p.Value );
				}

				return result.GetEnumerator();
			}
		}
	}

}
