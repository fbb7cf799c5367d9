/*
 * Reacts to a transition message by choosing a show mode, building a window of the configured type
 * through the first constructor that matches, attaching the view model and an optional owner, and
 * then showing it. For the mode, the message's setting wins over the action's, while ownership
 * needs both the message and the action to allow it. False is returned when the message is of
 * another kind, the type is not a Window subclass, or no supported constructor exists.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;
using WpfApplicationFramework.Messaging.Message;

namespace WpfApplicationFramework.Messaging.Actions
{
    /// <summary>
    /// タイトル : 画面遷移インタラクションメッセージの定義クラス
    /// </summary>
    public class TransitionInteractionMessageAction : InteractionMessageAction<FrameworkElement>
    {
        #region Fields

        public static readonly DependencyProperty WindowTypeProperty
               = DependencyProperty.Register(
               "WindowType",
               typeof(Type),
               typeof(TransitionInteractionMessageAction),
               new UIPropertyMetadata(null));

        public static readonly DependencyProperty ModeProperty
               = DependencyProperty.Register(
               "Mode",
               typeof(TransitionMode),
               typeof(TransitionInteractionMessageAction),
               new UIPropertyMetadata(TransitionMode.None));

        /// <summary>
        /// Defaults to true, so the host window owns new windows unless this is turned off here or
        /// in the message.
        /// </summary>
        public static readonly DependencyProperty IsOwnedProperty
               = DependencyProperty.Register(
               "IsOwned",
               typeof(bool),
               typeof(TransitionInteractionMessageAction),
               new UIPropertyMetadata(true));

        #endregion

        public TransitionInteractionMessageAction()
        {
        }

        protected override bool InvokeAction(InteractionMessage message)
        {
            var transitMessage = message as TransitionMessage;
            if (transitMessage == null)
            {
                return false;
            }
            // For example, a message with None and an action set to a modal mode yields the
            // action's mode.
            var mode = (transitMessage.Mode != TransitionMode.None) ? transitMessage.Mode : this.Mode;
            if (mode == TransitionMode.None)
            {
                // When both are None nothing is shown, yet the message still counts as handled.
                return true;
            }
            if (!this.IsValidWindowType(WindowType))
            {
                return false;
            }
            Window window = null;
            // Window.GetWindow finds the window hosting the associated element.
            var owner = (transitMessage.IsOwned && this.IsOwned) ? Window.GetWindow(this.AssociatedObject) : null;
            // Constructors are tried in this order: (object), (Window), (Window, object), then
            // parameterless, and the first one found is used.
            var constructor = WindowType.GetConstructor(new Type[] { typeof(object) });
            if (constructor != null)
            {
                window = (Window)constructor.Invoke(new object[] { transitMessage.ViewModel });
                window.Owner = owner;
            }
            if (window == null)
            {
                // Here the owner goes to the constructor and the view model is set as DataContext
                // afterwards.
                constructor = WindowType.GetConstructor(new Type[] { typeof(Window) });
                if (constructor != null)
                {
                    window = (Window)constructor.Invoke(new object[] { owner });
                    window.DataContext = transitMessage.ViewModel;
                }
            }
            if (window == null)
            {
                constructor = WindowType.GetConstructor(new Type[] { typeof(Window), typeof(object) });
                if (constructor != null)
                {
                    // Neither Owner nor DataContext is set afterwards, so this constructor must
                    // apply both itself.
                    window = (Window)constructor.Invoke(new object[] { owner, transitMessage.ViewModel });
                }
            }
            if (window == null)
            {
                constructor = WindowType.GetConstructor(Type.EmptyTypes);
                if (constructor != null)
                {
                    window = (Window)constructor.Invoke(null);
                    window.Owner = owner;
                    window.DataContext = transitMessage.ViewModel;
                }
            }
            if (window == null)
            {
                return false;
            }
            // Any mode other than Normal opens the window modally, and ShowDialog blocks until it
            // closes.
            if (mode == TransitionMode.Normal)
            {
                window.Show();
            }
            else
            {
                window.ShowDialog();
            }
            return true;
        }
        public Type WindowType
        {
            get { return (Type)this.GetValue(WindowTypeProperty); }
            set { this.SetValue(WindowTypeProperty, value); }
        }
        public TransitionMode Mode
        {
            get { return (TransitionMode)this.GetValue(ModeProperty); }
            set { this.SetValue(ModeProperty, value); }
        }
        public bool IsOwned
        {
            get { return (bool)this.GetValue(IsOwnedProperty); }
            set { this.SetValue(IsOwnedProperty, value); }
        }
        private bool IsValidWindowType(Type type)
        {
            // IsSubclassOf is false for Window itself, so a plain Window type is rejected, as is
            // null.
            if (type != null && type.IsSubclassOf(typeof(Window)))
            {
                return true;
            }
            return false;
        }
    }
}
