/*
 * Wraps a source object and a typed handler as a listener that WeakEventTriggeredManager delivers
 * events to. ReceiveWeakEvent forwards only events coming from that manager, and Dispose or the
 * finalizer calls the manager's static cleanup methods.
 */
using System;
using System.Windows;

namespace WpfApplicationFramework.Event
{
	public abstract class WeakEventListenerBase< TSource, TEventArgs > : IWeakEventListener, IDisposable
		where TSource : class, IEventSource< TEventArgs >
		where TEventArgs : EventArgs
	{
		bool _disposed;

		TSource _source;
		EventHandler< TEventArgs > _handler;

		public WeakEventListenerBase( TSource source, EventHandler< TEventArgs > handler )
		{
			_source = source;
			_handler = handler;
		}

		/// <summary>
		/// Runs Dispose(false), which skips the RemoveListener call, then passes the stored source
		/// to RemoveNullReferenceListener.
		/// </summary>
		~WeakEventListenerBase()
		{
			Dispose( false );
			WeakEventTriggeredManager< TSource, TEventArgs >.RemoveNullReferenceListener( _source );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}


		#region IWeakEventListener メンバ

		public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			// Returns false for any other manager type or a null handler. The cast throws
			// InvalidCastException if e is not a TEventArgs.
			if( managerType == typeof( WeakEventTriggeredManager< TSource, TEventArgs > ) &&
				_handler != null )
			{
				_handler( sender, (TEventArgs)e );
				return true;
			}
			else
			{
				return false;
			}
		}

		#endregion

		protected virtual void Dispose( bool disposing )
		{
			// _disposed turns repeat calls into no-ops, so RemoveListener runs at most once, and
			// only from the explicit Dispose path.
			lock( this )
			{
				if( !_disposed )
				{
					if( disposing )
					{
						WeakEventTriggeredManager< TSource, TEventArgs >.RemoveListener( this );
					}

					_disposed = true;
				}
			}
		}
	}
}
