/*
 * Keeps an event whose handler list changes without locks. Raised add and remove replace the
 * stored delegate in a compare-and-swap retry loop. Raise takes one atomic snapshot of the
 * delegate and calls every handler synchronously on the calling thread, with the notificator as
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace WpfApplicationFramework.Event
{
    public class EventNotificator<T> where T : EventArgs
    {
        private EventHandler<T> _raised;
    
        public event EventHandler<T> Raised
        {
            add
            {
                EventHandler<T> prev = _raised;
                EventHandler<T> curr;

                do
                {
                    curr = prev;
                    EventHandler<T> next = (EventHandler<T>)Delegate.Combine(curr, value);
                    // The combined delegate is stored only if no other thread changed _raised
                    // since it was read. Otherwise the newer value returned here becomes the base
                    // of the next attempt.
                    prev = Interlocked.CompareExchange(ref _raised, next, curr);
                } while((object)prev != (object)curr);
            }
            remove
            {
                EventHandler<T> prev = _raised;
                EventHandler<T> curr;

                do
                {
                    curr = prev;
                    EventHandler<T> next = (EventHandler<T>)Delegate.Remove(curr, value);
                    prev = Interlocked.CompareExchange(ref _raised, next, curr);
                } while((object)prev != (object)curr);
            }
        }

        public void Raise(T e)
        {
            // Comparing with null and swapping in null leaves the field unchanged, so the call
            // serves only as a fresh read.
            EventHandler<T> handler = Interlocked.CompareExchange(ref this._raised, null, null);
            if(handler != null)
                handler(this, e);
        }
    }
}
