/*
 * Weak event manager of IEventSource.Triggered: listeners (WeakEventListenerBase) receive the
 * event without the source keeping them alive. A listener removes itself when disposed, and a
 * collected listener's entry is cleaned up when its finalizer asks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace WpfApplicationFramework.Event
{
	public class WeakEventTriggeredManager<TSource, TEventArgs> : WeakEventManager
		where TSource : class, IEventSource<TEventArgs>
		where TEventArgs : EventArgs
	{
		// The source each listener was added for, so that RemoveListener needs the listener alone.
		static readonly ConditionalWeakTable<IWeakEventListener, WeakReference> _sources =
			new ConditionalWeakTable<IWeakEventListener, WeakReference>();

		WeakEventTriggeredManager()
		{
		}

		static WeakEventTriggeredManager<TSource, TEventArgs> CurrentManager
		{
			get
			{
				var managerType = typeof(WeakEventTriggeredManager<TSource, TEventArgs>);
				var manager = GetCurrentManager(managerType) as WeakEventTriggeredManager<TSource, TEventArgs>;
				if (manager == null)
				{
					manager = new WeakEventTriggeredManager<TSource, TEventArgs>();
					SetCurrentManager(managerType, manager);
				}
				return manager;
			}
		}

		public static void AddListener(TSource source, IWeakEventListener listener)
		{
			lock (_sources)
			{
				_sources.Remove(listener);
				_sources.Add(listener, new WeakReference(source));
			}
			CurrentManager.ProtectedAddListener(source, listener);
		}

		public static void RemoveListener(IWeakEventListener listener)
		{
			WeakReference sourceRef;
			lock (_sources)
			{
				if (!_sources.TryGetValue(listener, out sourceRef))
				{
					return;
				}
				_sources.Remove(listener);
			}
			var source = sourceRef.Target as TSource;
			if (source != null)
			{
				CurrentManager.ProtectedRemoveListener(source, listener);
			}
		}

		public static void RemoveNullReferenceListener(TSource source)
		{
			if (source != null)
			{
				CurrentManager.ScheduleCleanup();
			}
		}

		protected override void StartListening(object source)
		{
			((TSource)source).Triggered += OnTriggered;
		}

		protected override void StopListening(object source)
		{
			((TSource)source).Triggered -= OnTriggered;
		}

		void OnTriggered(object sender, TEventArgs e)
		{
			DeliverEvent(sender, e);
		}
	}
}
