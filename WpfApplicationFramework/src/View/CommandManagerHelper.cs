/*
 * Static helpers that keep a list of weak references to EventHandler delegates, used by
 * DelegateCommand to track its CanExecuteChanged subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WpfApplicationFramework.View
{
    internal class CommandManagerHelper
    {
        internal static void AddWeakReferenceHandler(
            List<WeakReference> handlers, EventHandler handler )
        {
            handlers.Add( new WeakReference( handler ) );
        }

        internal static void RemoveWeakReferenceHandler(
            List<WeakReference> handlers, EventHandler handler )
        {
            // Walks backwards so that RemoveAt does not shift items not yet visited. It removes
            // every entry equal to the handler, compared by target and method, and every dead
            // entry.
            for ( int i = handlers.Count - 1; i >= 0; i-- )
            {
                EventHandler reference = handlers[i].Target as EventHandler;
                if ( ( reference == null ) || ( reference == handler ) )
                {
                    handlers.RemoveAt( i );
                }
            }
        }

        internal static void AddHandlersToRequerySuggested(
            List<WeakReference> handlers )
        {
            // Dead references are skipped here but left in the list.
            foreach ( WeakReference handlerRef in handlers )
            {
                EventHandler handler = handlerRef.Target as EventHandler;
                if ( handler != null )
                {
                    CommandManager.RequerySuggested += handler;
                }
            }
        }

        internal static void RemoveHandlersFromRequerySuggested(
            List<WeakReference> handlers )
        {
            foreach ( WeakReference handlerRef in handlers )
            {
                EventHandler handler = handlerRef.Target as EventHandler;
                if ( handler != null )
                {
                    CommandManager.RequerySuggested -= handler;
                }
            }
        }

        internal static void CallWeakReferenceHandlers(
            List<WeakReference> handlers, Object sender )
        {
            // Collects the live handlers first and calls them afterwards, so a handler that adds
            // or removes subscribers during the call does not disturb the loop. Because collection
            // runs from the end, calls happen in reverse order of subscription: for the list A,
            // dead B, C the calls are C then A, and B is removed.
            EventHandler[] callees = new EventHandler[handlers.Count];
            int count = 0;

            for ( int i = handlers.Count - 1; i >= 0; i-- )
            {
                WeakReference reference = handlers[i];
                EventHandler handler = reference.Target as EventHandler;

                if ( handler == null )
                {
                    handlers.RemoveAt( i );
                }
                else
                {
                    callees[count++] = handler;
                }
            }

            for ( int i = 0; i < count; i++ )
            {
                callees[i]( sender, EventArgs.Empty );
            }
        }
    }
}
