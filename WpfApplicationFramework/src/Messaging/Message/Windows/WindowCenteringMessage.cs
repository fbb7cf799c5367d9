/*
 * Message asking that a given native window be centred. The window travels in a dependency
 * property, and the caller reads a bool? response that the handling action, such as
 * WindowCenteringAction, sets from the centring call's result.
 */
using System.Windows;
using System.Windows.Interop;

namespace WpfApplicationFramework.Messaging.Message.Windows
{
    public class WindowCenteringMessage :
        ResponsiveInteractionMessage<bool?>
    {
        #region 依存プロパティ

        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register( "Window",
                typeof( IWin32Window ), typeof( WindowCenteringMessage ),
                new UIPropertyMetadata( null ) );

        #endregion

        #region コンストラクタ

        public WindowCenteringMessage( IWin32Window window )
            : this( window, null )
        {
        }

        public WindowCenteringMessage( IWin32Window window, string messageKey )
            : base( messageKey )
        {
            Window = window;
        }

        #endregion

        #region プロパティ

        public IWin32Window Window
        {
            get
            {
                return (IWin32Window)GetValue( WindowProperty );
            }
            set
            {
                SetValue( WindowProperty, value );
            }
        }

        #endregion

        #region Freezable メソッド

        /// <summary>
        /// A Freezable clone starts from this new instance, which is built from the current Window
        /// and MessageKey.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new WindowCenteringMessage( Window, MessageKey );
        }

        #endregion
    }
}
