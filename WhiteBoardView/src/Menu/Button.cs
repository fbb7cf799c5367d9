/*
 * Adds four settable boolean dependency properties to a button subclass, each registered against
 * this type with a default of false. Each CLR property reads and writes its own registered
 * property through GetValue and SetValue. These are independent of the base button's own mouse and
 * press state, so templates or bindings set them directly. IsChecked is nullable and can hold a
 * third state.
 */
using System.Windows;

namespace WhiteBoard.View.Menu
{
    class Button : System.Windows.Controls.Button
    {
        /// <summary>
        /// Registered under the name "IsMouseOver" on this class, so it is a separate entry from
        /// the base control's mouse state and is changed only through this property's setter.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(Button),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register("IsPressed", typeof(bool), typeof(Button),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Typed as bool? so null can be stored as an indeterminate state next to true and false;
        /// the default is false.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(Button),
            new UIPropertyMetadata((object)false));
        
        public static readonly DependencyProperty IsMouseOverFocusProperty =
            DependencyProperty.Register("IsMouseOverFocus", typeof(bool), typeof(Button),
            new UIPropertyMetadata(false));

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public Button()
        {
        }

        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            set { SetValue(IsMouseOverProperty, value); }
        }

        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        /// <summary>
        /// The cast to bool? works for all three stored states, including null.
        /// </summary>
        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool IsMouseOverFocus
        {
            get { return (bool)GetValue(IsMouseOverFocusProperty); }
            set { SetValue(IsMouseOverFocusProperty, value); }
        }
    }
}
