/*
 * Keeps a list of entries, each pairing a listener with a source and a handler. Add appends an
 * entry, Remove deletes every entry for a listener, and GetListeners returns the listeners
 * registered for one source and handler pair.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace WpfApplicationFramework.Event
{
	public sealed class WeakEventListenerCollection
	{
		List<WeakEventListenerInformation> _listenerInfos = new List<WeakEventListenerInformation>();

		internal WeakEventListenerCollection()
		{
		}

		public void Add( IWeakEventListener listener, object eventSource, Delegate handler )
		{
			_listenerInfos.Add( new WeakEventListenerInformation( eventSource, handler, listener ) );
		}

		public void Remove( IWeakEventListener listener )
		{
			int i;

			// Walking backwards keeps the indexes valid while RemoveAt shifts later entries, so
			// every duplicate of the listener is removed.
			for( i = _listenerInfos.Count - 1; i >= 0; i-- )
			{
				if( _listenerInfos[i].Listener == listener )
				{
					_listenerInfos.RemoveAt( i );
				}
			}
		}

		public IEnumerable<IWeakEventListener> GetListeners( object eventSource, Delegate handler )
		{
			List<IWeakEventListener> result;
			object target;

			result = new List<IWeakEventListener>();

			// Entries whose source was collected are dropped before the search.
			_listenerInfos.RemoveAll( info => info.Source.Target == null );

			foreach( WeakEventListenerInformation removeTarget in _listenerInfos )
			{
				target = removeTarget.Source.Target;

				// The source is compared by reference. Handlers are compared with delegate
				// equality, so a handler with the same target and method matches.
				if( target == eventSource && handler == removeTarget.Handler )
				{
					result.Add( removeTarget.Listener );
				}
			}

			// Returns null rather than an empty sequence when nothing matches, so callers must
			// check for null.
			if( result.Count <= 0 )
			{
				return null;
			}

			return result;
		}
	}
}
