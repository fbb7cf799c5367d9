/*
 * Raises an event of any EventArgs type from one shared object, so that code can raise it without
 * owning the event. Subscribers attach to Raised, and each call to Raise passes this notificator
 * as the sender.
 */
using System;
using System.Threading;

namespace WpfApplicationFramework.Event
{
    /// <summary>
    /// イベントの管理を行うクラスです。
    /// </summary>
    /// <typeparam name="T">イベントの引数のタイプです。</typeparam>
    public class EventNotificator<T>
        where T : EventArgs
    {
        /// <summary>
        /// イベントを通知します。
        /// </summary>
        /// <param name="e">イベント引数</param>
        public void Raise(T e)
        {
            // The exchange only swaps in null when the field is already null, so the field never
            // changes. It reads the current delegate into a local, so an unsubscribe on another
            // thread cannot null it between the check and the call.
            EventHandler<T> raised = Interlocked.CompareExchange(ref Raised, null, null);
            if (raised != null)
            {
                raised(this, e);
            }
        }

        /// <summary>
        /// イベント通知登録
        /// </summary>
        public event EventHandler<T> Raised;
    }
}
