/*
 * Carries the settings for a wait dialog: the text and caption to show, an action to run with its
 * parameter, and options for window placement and thread apartment. As a Freezable
 * InteractionMessage, it keeps every setting in a dependency property, and CreateInstanceCore
 * returns a new instance preloaded with this one's values. All constructor overloads end in the
 * seven-argument one, which sets the six basic settings. OwnerWindowBounds, PositionOffset and
 * ThreadApartmentState can be set only through their properties.
 */
using System;
using WpfApplicationFramework.Messaging;
using System.Windows;
using System.Threading;

namespace WpfApplicationFramework.Messaging.Message
{
	public class WaitMessage : InteractionMessage
	{
		/// <summary>
		/// Used by CreateInstanceCore; every property keeps its registered default until it is
		/// assigned.
		/// </summary>
		public WaitMessage() : base() { }

		public WaitMessage(string messageKey)
			: base(messageKey)
		{
		}

		#region コンストラクタ

		/// <summary>
		/// Passes null for both the parameter and the message key. Through the five-argument
		/// overload this also gives ShowInTaskbar false and CenterOwner.
		/// </summary>
		public WaitMessage(string text, string caption, Action<object> execMethod)
			: this(text, caption, execMethod, null, null) { }

		public WaitMessage(string text, string caption, Action<object> execMethod, object execParam)
			: this(text, caption, execMethod, execParam, null) { }

		public WaitMessage(string text, string caption, Action<object> execMethod, object execParam, bool showInTaskbar, WindowStartupLocation startupLocation)
			: this(text, caption, execMethod, execParam, showInTaskbar, startupLocation, null) { }

		public WaitMessage(string text, string caption, Action<object> execMethod, string messageKey) : this(text, caption, execMethod, null, messageKey) { }
		/// <summary>
		/// Supplies the defaults that the shorter overloads rely on: the dialog is not shown in the
		/// taskbar and is centred on its owner.
		/// </summary>
		public WaitMessage(string text, string caption, Action<object> execMethod, object execParam, string messageKey) : this(text, caption, execMethod, execParam, false, WindowStartupLocation.CenterOwner, messageKey) { }

		/// <summary>
		/// The only constructor that assigns settings. Only MessageKey goes to the base class.
		/// </summary>
		public WaitMessage(string text, string caption, Action<object> execMethod, object execParam, bool showInTaskbar, WindowStartupLocation startupLocation, string messageKey)
			: base(messageKey)
		{
			this.Text = text;
			this.Caption = caption;
			this.Execute = execMethod;
			this.ExecuteParameter = execParam;
			this.ShowInTaskbar = showInTaskbar;
			this.StartupLocation = startupLocation;
		}

		#endregion

		protected override Freezable CreateInstanceCore()
		{
			// Copies every property declared in this class, including the three that no
			// constructor sets, along with MessageKey.
			return new WaitMessage()
			{
				Text = this.Text,
				Caption = this.Caption,
				Execute = this.Execute,
				ExecuteParameter = this.ExecuteParameter,
				ShowInTaskbar = this.ShowInTaskbar,
				StartupLocation = this.StartupLocation,
				OwnerWindowBounds = this.OwnerWindowBounds,
				PositionOffset = this.PositionOffset,
				ThreadApartmentState = this.ThreadApartmentState,
				MessageKey = this.MessageKey
			};
		}

		#region 依存関係プロパティ

		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(WaitMessage), new UIPropertyMetadata(null));
		public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(WaitMessage), new UIPropertyMetadata(null));
		public static readonly DependencyProperty ExecuteProperty = DependencyProperty.Register("Execute", typeof(Action<object>), typeof(WaitMessage), new UIPropertyMetadata(null));
		public static readonly DependencyProperty ExecuteParameterProperty = DependencyProperty.Register("ExecuteParameter", typeof(object), typeof(WaitMessage), new UIPropertyMetadata(null));
		/// <summary>
		/// The defaults false and CenterOwner match the constructor defaults, so the parameterless
		/// constructor and the short overloads give the same placement.
		/// </summary>
		public static readonly DependencyProperty ShowInTaskbarProperty = DependencyProperty.Register("ShowInTaskbar", typeof(bool), typeof(WaitMessage), new UIPropertyMetadata(false));
		public static readonly DependencyProperty StartupLocationProperty = DependencyProperty.Register("StartupLocation", typeof(WindowStartupLocation), typeof(WaitMessage), new UIPropertyMetadata(WindowStartupLocation.CenterOwner));
		/// <summary>
		/// Null by default, which keeps an unset value distinct from an empty Rect or a zero
		/// Vector.
		/// </summary>
		public static readonly DependencyProperty OwnerWindowBoundsProperty = DependencyProperty.Register("OwnerWindowBounds", typeof(Rect?), typeof(WaitMessage), new UIPropertyMetadata(null));
		public static readonly DependencyProperty PositionOffsetProperty = DependencyProperty.Register("PositionOffset", typeof(Vector?), typeof(WaitMessage), new UIPropertyMetadata(null));
		/// <summary>
		/// Defaults to ApartmentState.Unknown; only an explicit assignment to the property changes
		/// it.
		/// </summary>
		public static readonly DependencyProperty ThreadApartmentStateProperty = DependencyProperty.Register("ThreadApartmentState", typeof(ApartmentState), typeof(WaitMessage), new UIPropertyMetadata(ApartmentState.Unknown));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string Caption
		{
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}

		public Action<object> Execute
		{
			get { return (Action<object>)GetValue(ExecuteProperty); }
			set { SetValue(ExecuteProperty, value); }
		}

		public object ExecuteParameter
		{
			get { return (object)GetValue(ExecuteParameterProperty); }
			set { SetValue(ExecuteParameterProperty, value); }
		}

		public bool ShowInTaskbar
		{
			get { return (bool)GetValue(ShowInTaskbarProperty); }
			set { SetValue(ShowInTaskbarProperty, value); }
		}

		public WindowStartupLocation StartupLocation
		{
			get { return (WindowStartupLocation)GetValue(StartupLocationProperty); }
			set { SetValue(StartupLocationProperty, value); }
		}

		public Rect? OwnerWindowBounds
		{
			get { return (Rect?)GetValue(OwnerWindowBoundsProperty); }
			set { SetValue(OwnerWindowBoundsProperty, value); }
		}

		public Vector? PositionOffset
		{
			get { return (Vector?)GetValue(PositionOffsetProperty); }
			set { SetValue(PositionOffsetProperty, value); }
		}

		public ApartmentState ThreadApartmentState
		{
			get { return (ApartmentState)GetValue(ThreadApartmentStateProperty); }
			set { SetValue(ThreadApartmentStateProperty, value); }
		}

		#endregion
	}
}
