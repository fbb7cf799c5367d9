/*
 * Fires the trigger's actions when a routed event is raised on the attached element. The event is
 * either given directly as a RoutedEvent or resolved by name through reflection over the loaded
 * assemblies. Setting EventName resolves and stores a RoutedEvent, and a change of RoutedEvent
 * moves the handler from the old event to the new one. OnAttached resolves a pending name and adds
 * the handler, and OnDetaching removes it. Every raise goes through RoutedEventRaised into
 * OnEvent, where the base class runs the actions.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace WpfApplicationFramework.View
{
	/// <summary>
	/// RoutedEventトリガーを表すクラスです。
	/// </summary>
	public class RoutedEventTrigger : EventTriggerBase<DependencyObject>
	{
		/// <summary>
		/// RoutedEvent依存関係プロパティです。
		/// </summary>
		public static readonly DependencyProperty RoutedEventProperty =
			DependencyProperty.Register("RoutedEvent", typeof(RoutedEvent), typeof(RoutedEventTrigger),
										new UIPropertyMetadata(null, OnRoutedEventPropertyChanged));

		/// <summary>
		/// EventName依存関係プロパティです。
		/// </summary>
		public static readonly DependencyProperty EventNameProperty =
			DependencyProperty.Register("EventName", typeof(string), typeof(RoutedEventTrigger),
										new UIPropertyMetadata(null, OnEventNamePropertyChanged));

		#region Constructors
		/// <summary>
		/// 新しいインスタンスを生成します。
		/// </summary>
		public RoutedEventTrigger() : base()
		{
		}
		/// <summary>
		/// 新しいインスタンスを生成します。
		/// </summary>
		/// <param name="routedEvent">ルーティングイベント情報です。</param>
		public RoutedEventTrigger(RoutedEvent routedEvent)
			: this()
		{
			this.RoutedEvent = routedEvent;
		}
		/// <summary>
		/// 新しいインスタンスを生成します。
		/// </summary>
		/// <param name="eventName">ルーティングイベント名です。</param>
		public RoutedEventTrigger(string eventName)
			: this()
		{
			this.EventName = eventName;
		}
		#endregion

		#region Overrides of EventTriggerBase<DependencyObject>
		/// <summary>
		/// このインスタンスに指定された EventName の EventId を返します。
		/// この項目を表すには、_Event 接尾辞を使用しないでください。
		/// たとえば、Button オブジェクトで Loaded イベントをキャプチャするには、
		/// Loaded ではなく Load を使用します。
		/// </summary>
		protected override string GetEventName()
		{
			// A RoutedEvent that is set or resolved wins over EventName, so the base class gets
			// that event's own Name.
			return ((this.RoutedEvent != null) ? this.RoutedEvent.Name : this.EventName);
		}
		/// <summary>
		/// アタッチされたオブジェクトに変更が加えられた直後に呼び出されます。
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();

			// The trigger may sit on a Behavior, in which case the element behind that behavior is
			// the one that gets the handler.
			FrameworkElement element = this.GetFrameworkElement();
			if (element != null)
			{
				// A plain name can only be resolved against the attached object's type, so
				// resolution is retried here once that object exists.
				if (this.RoutedEvent == null)
				{
					this.RoutedEvent = this.GetRoutedEvent(this.EventName);
					if (this.AssociatedObject is UIElement)
					{
						return;
					}
				}
				if (this.RoutedEvent != null)
				{
					element.AddHandler(this.RoutedEvent, new RoutedEventHandler(this.RoutedEventRaised));
				}
			}
		}
		/// <summary>
		/// アタッチされたオブジェクトから動作が切り離される直前に呼び出されます。
		/// </summary>
		protected override void OnDetaching()
		{
			base.OnDetaching();

			FrameworkElement element = this.GetFrameworkElement();
			if ((element != null) && (this.RoutedEvent != null))
			{
				// A new delegate to the same instance method compares equal to the one added, so
				// RemoveHandler finds and removes it.
				element.RemoveHandler(this.RoutedEvent, new RoutedEventHandler(this.RoutedEventRaised));
			}
		}
		private void RoutedEventRaised(object sender, RoutedEventArgs e)
		{
			// Hands the routed event args to the base class, which runs the attached actions.
			this.OnEvent(e);
		}
		#endregion

		#region Properties
		/// <summary>
		/// イベントにバインドするルーティングイベント情報を取得または設定します。
		/// </summary>
		public RoutedEvent RoutedEvent
		{
			get { return ((RoutedEvent)GetValue(RoutedEventProperty)); }
			set { SetValue(RoutedEventProperty, value); }
		}
		private static void OnRoutedEventPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Runs whenever RoutedEvent changes, including from the EventName callback and from
			// OnAttached. If the trigger is attached, the handler is taken off the old event and
			// put on the new one.
			RoutedEventTrigger trigger = d as RoutedEventTrigger;
			RoutedEvent oldRoutedEvent = (RoutedEvent)e.OldValue;
			RoutedEvent newRoutedEvent = (RoutedEvent)e.NewValue;

			UIElement element = trigger.AssociatedObject as UIElement;
			if ((element != null) && (oldRoutedEvent != null))
			{
				element.RemoveHandler(oldRoutedEvent, new RoutedEventHandler(trigger.RoutedEventRaised));
			}
			if ((element != null) && (newRoutedEvent != null))
			{
				element.AddHandler(newRoutedEvent, new RoutedEventHandler(trigger.RoutedEventRaised));
			}
		}
		/// <summary>
		/// イベントにバインドするルーティングイベント名を取得または設定します。
		/// </summary>
		public string EventName
		{
			get{ return (string)GetValue(EventNameProperty); }
			set{ SetValue(EventNameProperty, value); }
		}
		private static void OnEventNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RoutedEventTrigger trigger = d as RoutedEventTrigger;
			string newEventName = (string)e.NewValue;

			// Setting EventName replaces RoutedEvent with the lookup result, which may be null.
			// That assignment runs OnRoutedEventPropertyChanged to rewire the handler.
			trigger.RoutedEvent = trigger.GetRoutedEvent(newEventName);
		}
		#endregion

		FrameworkElement GetFrameworkElement()
		{
			Behavior	behavior = this.AssociatedObject as Behavior;

			// A behavior's attached object is read through the IAttachedObject interface.
			return ((behavior != null) ? ((IAttachedObject)behavior).AssociatedObject as FrameworkElement : this.AssociatedObject as FrameworkElement);
		}

		RoutedEvent GetRoutedEvent(string eventName)
		{
			// A name rejected by this check yields no event, so no handler is added.
			if (eventName.IsNullOrWhiteSpace())
			{
				return (null);
			}

			try
			{
				RoutedEvent	retVal    = null;
				string		className = null;
				Type		classType = null;
				// For "System.Windows.Controls.Button.Click" the split gives five parts. The type
				// name becomes "System.Windows.Controls.Button" and the event name "Click". A
				// single part such as "Click" uses the full type name of the attached object.
				string[]	splits    = eventName.Split('.');

				if (splits.Length == 1)
				{
					className = this.AssociatedObject.GetType().FullName;
				}
				else if (2 <= splits.Length)
				{
					for (int nIndex = 0;nIndex < splits.Length - 1;nIndex++)
					{
						// The dot goes only between parts, never before the first.
						if (!className.IsNullOrWhiteSpace())
						{
							className += ".";
						}
						className += splits[nIndex];
					}
					eventName = splits[splits.Length - 1];
				}
				// The first loaded assembly that defines the type wins, so the type's assembly
				// must already be loaded.
				System.Reflection.Assembly[] asmblies = AppDomain.CurrentDomain.GetAssemblies();
				foreach (System.Reflection.Assembly asmbly in asmblies)
				{
					classType = asmbly.GetType(className);
					if (classType != null)
					{
						break;
					}
				}
				if (classType != null)
				{
					// Routed events are looked up in the WPF field convention, the event name plus
					// "Event" as a public static field, so "Click" looks for "ClickEvent".
					var fieldInfo = classType.GetField(eventName + "Event", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
					if (fieldInfo != null)
					{
						// The "as" cast yields null when the field holds something other than a
						// RoutedEvent.
						retVal = (fieldInfo.GetValue(null) as RoutedEvent);
					}
				}

				return(retVal);
			}
			catch (Exception)
			{
				// Any failure during lookup is reported as no event, so the trigger simply stays
				// unhooked.
				return (null);
			}
		}
	}
}
