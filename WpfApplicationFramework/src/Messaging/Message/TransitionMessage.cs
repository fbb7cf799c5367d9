/*
 * Message that asks the view to carry out a window transition described by a Mode, an optional
 * view model and an IsOwned flag. All three are dependency properties, so they can be set from
 * XAML as well as through the constructors, which all chain into the three-argument one. Mode
 * defaults to None, ViewModel to null and IsOwned to true.
 */
using System.Windows;
using WpfApplicationFramework.View;

using ModeEnum = WpfApplicationFramework.Messaging.Message.TransitionMode;

namespace WpfApplicationFramework.Messaging.Message
{
    public class TransitionMessage : InteractionMessage
    {
        #region 依存プロパティ

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register( "Mode",
                typeof( ModeEnum ), typeof( TransitionMessage ),
                new UIPropertyMetadata( ModeEnum.None ) );

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register( "ViewModel",
                typeof( IViewModel ), typeof( TransitionMessage ),
                new UIPropertyMetadata( null ) );

        /// <summary>
        /// Defaults to true; no constructor takes it, so it changes only through the property
        /// setter.
        /// </summary>
        public static readonly DependencyProperty IsOwnedProperty =
            DependencyProperty.Register( "IsOwned",
                typeof( bool ), typeof( TransitionMessage ),
                new UIPropertyMetadata( true ) );

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Parameterless form for XAML; it leaves every property at its default and passes no
        /// message key to the base.
        /// </summary>
        public TransitionMessage()
        {
        }

        public TransitionMessage( ModeEnum mode )
            : this( mode, null, null )
        {
        }

        public TransitionMessage( ModeEnum mode, IViewModel viewModel )
            : this( mode, viewModel, null )
        {
        }

        public TransitionMessage( ModeEnum mode, string messageKey )
            : this( mode, null, messageKey )
        {
        }

        /// <summary>
        /// Null viewModel and messageKey are stored as they are.
        /// </summary>
        public TransitionMessage( ModeEnum mode, IViewModel viewModel,
            string messageKey )
            : base( messageKey )
        {
            Mode = mode;
            ViewModel = viewModel;
        }

        #endregion

        #region プロパティ

        public ModeEnum Mode
        {
            get
            {
                return (ModeEnum)GetValue( ModeProperty );
            }
            set
            {
                SetValue( ModeProperty, value );
            }
        }

        public IViewModel ViewModel
        {
            get
            {
                return (IViewModel)GetValue( ViewModelProperty );
            }
            set
            {
                SetValue( ViewModelProperty, value );
            }
        }

        public bool IsOwned
        {
            get
            {
                return (bool)GetValue( IsOwnedProperty );
            }
            set
            {
                SetValue( IsOwnedProperty, value );
            }
        }

        #endregion

        #region Freezable メソッド

        /// <summary>
        /// Builds the new instance from Mode, ViewModel and MessageKey; IsOwned is not passed, so
        /// in the new instance it starts at true.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new TransitionMessage( Mode, ViewModel, MessageKey );
        }

        #endregion
    }
}
