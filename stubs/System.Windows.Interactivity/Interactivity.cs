/*
 * Stand-in for the Blend SDK library System.Windows.Interactivity (not served by any package registry).
 * Holds only the members the project calls: triggers that attach to an element and run their actions,
 * trigger actions, the Interaction.Triggers attached collection, and the Behavior base that
 * RoutedEventTrigger looks through. The objects are Freezables kept in Freezable collections so that
 * bindings set on a trigger or action resolve against the DataContext of the element they sit on.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/interactivity", "i")]

namespace System.Windows.Interactivity
{
	/// <summary>
	/// An object that can be attached to one element.
	/// </summary>
	public interface IAttachedObject
	{
		DependencyObject AssociatedObject { get; }
		void Attach(DependencyObject dependencyObject);
		void Detach();
	}

	/// <summary>
	/// Base of the attachable Freezables: keeps the element it is attached to.
	/// </summary>
	public abstract class AttachableObject : Freezable, IAttachedObject
	{
		DependencyObject _associatedObject;

		internal AttachableObject(Type associatedType)
		{
			this.AssociatedType = associatedType;
		}

		/// <summary>The type the attached element must have.</summary>
		protected Type AssociatedType { get; private set; }

		protected DependencyObject AssociatedObject
		{
			get { return this._associatedObject; }
		}

		DependencyObject IAttachedObject.AssociatedObject
		{
			get { return this._associatedObject; }
		}

		public void Attach(DependencyObject dependencyObject)
		{
			if (dependencyObject == this._associatedObject)
			{
				return;
			}
			if (this._associatedObject != null)
			{
				throw new InvalidOperationException(this.GetType().Name + " is already attached to another element.");
			}
			if (dependencyObject != null && !this.AssociatedType.IsInstanceOfType(dependencyObject))
			{
				throw new InvalidOperationException(this.GetType().Name + " can only be attached to " + this.AssociatedType.Name + ".");
			}
			this._associatedObject = dependencyObject;
			this.OnAttachedCore();
			this.OnAttached();
		}

		public void Detach()
		{
			this.OnDetaching();
			this.OnDetachingCore();
			this._associatedObject = null;
		}

		internal virtual void OnAttachedCore()
		{
		}

		internal virtual void OnDetachingCore()
		{
		}

		protected virtual void OnAttached()
		{
		}

		protected virtual void OnDetaching()
		{
		}

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(this.GetType());
		}
	}

	/// <summary>
	/// A collection of attachable objects that attaches its items to the element the collection is attached to.
	/// </summary>
	public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
		where T : DependencyObject, IAttachedObject
	{
		DependencyObject _associatedObject;

		internal AttachableCollection()
		{
			((INotifyCollectionChanged)this).CollectionChanged += this.OnCollectionChanged;
		}

		protected DependencyObject AssociatedObject
		{
			get { return this._associatedObject; }
		}

		DependencyObject IAttachedObject.AssociatedObject
		{
			get { return this._associatedObject; }
		}

		public void Attach(DependencyObject dependencyObject)
		{
			if (dependencyObject == this._associatedObject)
			{
				return;
			}
			if (this._associatedObject != null)
			{
				throw new InvalidOperationException("The collection is already attached to another element.");
			}
			this._associatedObject = dependencyObject;
			foreach (T item in this)
			{
				item.Attach(dependencyObject);
			}
		}

		public void Detach()
		{
			foreach (T item in this)
			{
				item.Detach();
			}
			this._associatedObject = null;
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (T item in e.OldItems)
				{
					item.Detach();
				}
			}
			if (e.NewItems != null && this._associatedObject != null)
			{
				foreach (T item in e.NewItems)
				{
					item.Attach(this._associatedObject);
				}
			}
		}
	}

	/// <summary>
	/// An action that a trigger runs.
	/// </summary>
	public abstract class TriggerAction : AttachableObject
	{
		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.Register("IsEnabled", typeof(bool), typeof(TriggerAction), new PropertyMetadata(true));

		internal TriggerAction(Type associatedType)
			: base(associatedType)
		{
		}

		public bool IsEnabled
		{
			get { return (bool)this.GetValue(IsEnabledProperty); }
			set { this.SetValue(IsEnabledProperty, value); }
		}

		internal void CallInvoke(object parameter)
		{
			if (this.IsEnabled)
			{
				this.Invoke(parameter);
			}
		}

		protected abstract void Invoke(object parameter);
	}

	/// <summary>
	/// An action that a trigger runs, attached to an element of type <typeparamref name="T"/>.
	/// </summary>
	public abstract class TriggerAction<T> : TriggerAction
		where T : DependencyObject
	{
		protected TriggerAction()
			: base(typeof(T))
		{
		}

		protected new T AssociatedObject
		{
			get { return (T)base.AssociatedObject; }
		}
	}

	/// <summary>
	/// The actions of one trigger.
	/// </summary>
	public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
	{
		internal TriggerActionCollection()
		{
		}

		protected override Freezable CreateInstanceCore()
		{
			return new TriggerActionCollection();
		}
	}

	/// <summary>
	/// A trigger: runs its actions when <see cref="InvokeActions"/> is called.
	/// </summary>
	[ContentProperty("Actions")]
	public abstract class TriggerBase : AttachableObject
	{
		// The actions are the value of a dependency property, so that bindings on them see the
		// DataContext of the element the trigger sits on.
		static readonly DependencyPropertyKey ActionsPropertyKey =
			DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

		internal TriggerBase(Type associatedType)
			: base(associatedType)
		{
			this.SetValue(ActionsPropertyKey, new TriggerActionCollection());
		}

		public TriggerActionCollection Actions
		{
			get { return (TriggerActionCollection)this.GetValue(ActionsPropertyKey.DependencyProperty); }
		}

		protected void InvokeActions(object parameter)
		{
			foreach (TriggerAction action in this.Actions)
			{
				action.CallInvoke(parameter);
			}
		}

		internal override void OnAttachedCore()
		{
			this.Actions.Attach(this.AssociatedObject);
		}

		internal override void OnDetachingCore()
		{
			this.Actions.Detach();
		}
	}

	/// <summary>
	/// A trigger attached to an element of type <typeparamref name="T"/>.
	/// </summary>
	public abstract class TriggerBase<T> : TriggerBase
		where T : DependencyObject
	{
		protected TriggerBase()
			: base(typeof(T))
		{
		}

		protected new T AssociatedObject
		{
			get { return (T)base.AssociatedObject; }
		}
	}

	/// <summary>
	/// A trigger that runs its actions for each raise of an event; the derived class names the event,
	/// hooks it and hands each raise to <see cref="OnEvent"/>.
	/// </summary>
	public abstract class EventTriggerBase<T> : TriggerBase<T>
		where T : DependencyObject
	{
		protected abstract string GetEventName();

		protected virtual void OnEvent(EventArgs eventArgs)
		{
			this.InvokeActions(eventArgs);
		}
	}

	/// <summary>
	/// The triggers of one element.
	/// </summary>
	public sealed class TriggerCollection : AttachableCollection<TriggerBase>
	{
		internal TriggerCollection()
		{
		}

		protected override Freezable CreateInstanceCore()
		{
			return new TriggerCollection();
		}
	}

	/// <summary>
	/// A behaviour attached to an element.
	/// </summary>
	public abstract class Behavior : AttachableObject
	{
		internal Behavior(Type associatedType)
			: base(associatedType)
		{
		}
	}

	/// <summary>
	/// Holds the attached Triggers collection of an element.
	/// </summary>
	public static class Interaction
	{
		static readonly DependencyProperty TriggersProperty =
			DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

		/// <summary>
		/// Gets the triggers of an element, creating and attaching the collection on first use.
		/// </summary>
		public static TriggerCollection GetTriggers(DependencyObject obj)
		{
			TriggerCollection triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
			if (triggers == null)
			{
				triggers = new TriggerCollection();
				obj.SetValue(TriggersProperty, triggers);
				triggers.Attach(obj);
			}
			return triggers;
		}
	}
}
